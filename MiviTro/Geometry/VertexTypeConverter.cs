/*
 * Converts Vertex values to and from comma-separated text "x,y,z,bulge", writing and reading the
 * three coordinates through a length-units object and formatting the bulge to four decimals. The
 * units come from the edited object (context.Instance, or the first element of a multi-selection
 * array) when it implements IUnits with non-null lunits; otherwise LUnits.DefaultTypeConverter is
 * used. Both directions pass the chosen units through the overridable getLunits. Conversion
 * failures surface as ArgumentException toward text and NotSupportedException from text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Globalization;
using MiviTro.Serialize;
namespace MiviTro.Geometry
{
	public class VertexTypeConverter:TypeConverter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public VertexTypeConverter():base()
		{

		}
		/// <summary>
		/// Gets the drawing units
		/// </summary>
		/// <param name="inputUnits">the drawing units</param>
		/// <returns>the lenght units</returns>
		protected virtual LUnits getLunits(LUnits inputUnits)
		{
			// Returns the units unchanged; a subclass can override this to substitute other length
			// units for both ConvertTo and ConvertFrom.
			return inputUnits;
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			// Without a context, string support is reported as unavailable, even though ConvertTo
			// itself accepts a null context.
			if (context == null)
			{
				return false;
			}
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
		{
			if (value is Vertex)
			{
				
				try 
				{
					Vertex v=(Vertex)value;
					
					IUnits units=null;
					if (context!=null)
					{
						// With several objects selected, the instance is an array, and only its
						// first element supplies the units.
						if (context.Instance is Array )
						{
							units=((object[])context.Instance)[0] as IUnits;
						}
						else
						{
							units=context.Instance as IUnits;
						}
					}
					string str;
					if (units!=null && units.lunits!=null)
					{
						LUnits lunits=this.getLunits(units.lunits);
						// For example, vertex (1,2,0) with bulge 0.5 gives four comma-joined
						// fields: three lengths formatted by the units, then the bulge at
						// precision 4.
						str=lunits.FormatLength(v.x)+","+lunits.FormatLength(v.y)+","+lunits.FormatLength(v.z)+","+lunits.FormatDecimalPrecision(v.Bulge,(short)4);
					}
					else
					{
						LUnits lunits=this.getLunits(LUnits.DefaultTypeConverter);
						str=lunits.FormatLength(v.x)+","+lunits.FormatLength(v.y)+","+lunits.FormatLength(v.z)+","+lunits.FormatDecimalPrecision(v.Bulge,(short)4);
					}
					
					return str;
				} 
				catch 
				{
					// Any failure during formatting is rethrown as ArgumentException, and the
					// original exception is not kept.
					throw new ArgumentException("Can not convert '" + value + "' to type Vertex");
				}
			}
			// Values that are not a Vertex go to the base converter.
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (context == null)
			{
				return false;
			}
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) 
		{
			if (value is string)
			{
				
				try 
				{
					Vertex res=new Vertex();
						
					IUnits units=null;
					// The units are chosen the same way as in ConvertTo.
					if (context.Instance is Array )
					{
						units=((object[])context.Instance)[0] as IUnits;
					}
					else
					{
						units=context.Instance as IUnits;
					}
					if (units!=null && units.lunits!=null)
					{
						LUnits lunits=this.getLunits(units.lunits);
						string entStr  = (string)value;
						// Split always returns at least one element. Missing trailing fields keep
						// the new Vertex's defaults, so "1,2" sets only x and y, and fields after
						// the fourth are ignored.
						string[] listStr=entStr.Split(',');
						if (listStr.Length>0)	
							res.x=lunits.LengthFromString(listStr[0]);
						if (listStr.Length>1) 
							res.y=lunits.LengthFromString(listStr[1]);
						if (listStr.Length>2)
							res.z=lunits.LengthFromString(listStr[2]);
						// The bulge is parsed as a plain number with the shared number format, not
						// through the length units.
						if (listStr.Length>3)
							res.Bulge=double.Parse(listStr[3],MiviTro.Serialize.Activator.GetNumberFormat());
					}
					else
					{
						LUnits lunits=this.getLunits(LUnits.DefaultTypeConverter);
						string entStr  = (string)value;
						string[] listStr=entStr.Split(',');
						if (listStr.Length>0)	
							res.x=lunits.LengthFromString(listStr[0]);
						if (listStr.Length>1) 
							res.y=lunits.LengthFromString(listStr[1]);
						if (listStr.Length>2)
							res.z=lunits.LengthFromString(listStr[2]);
						if (listStr.Length>3)
							res.Bulge=double.Parse(listStr[3],MiviTro.Serialize.Activator.GetNumberFormat());
					}
					return res;
				} 
				catch 
				{
					// Any parse failure becomes NotSupportedException.
					throw new NotSupportedException("Can not convert '" + (string)value + "' to type Vertex");
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
	
}
