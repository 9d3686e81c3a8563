/*
 * Converts a gPoint to and from comma-separated "x,y,z" text, formatting and parsing each
 * coordinate as a length through an LUnits object. The units come from the context's instance when
 * it is an IUnits, or from the first element when the instance is an object array. Otherwise
 * LUnits.DefaultTypeConverter is used. Both directions pass the chosen units through getLunits, so
 * a derived converter can substitute its own units in one place.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// It is used for the serialization-deserialization of a gPoint to string representation.
	/// </summary>
	public class gPointTypeConverter:TypeConverter
	{
		/// <summary>
		/// Returns the given units unchanged; an override can replace them for both formatting and
		/// parsing.
		/// </summary>
		protected virtual LUnits getLunits(LUnits inputUnits)
		{
			return inputUnits;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{ 
			// Without a context there is no instance to take units from, so string conversion is
			// refused.
			if (context == null) 
				return false;
			
			if (destinationType == typeof(string)) 
				return true; 

			return base.CanConvertTo(context, destinationType); 
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
		{ 
			if (value is gPoint) 
			{ 
				try
				{
					string str;
					gPoint pt=(gPoint)value; 
					IUnits units;
					// When several objects are selected, context.Instance is an array and the
					// units of the first selected object are used.
					if (context.Instance is System.Array)
						units=(context.Instance as object[])[0] as IUnits;
					else units=context.Instance as IUnits;
					// An instance that is not an IUnits, or that has no units, falls back to the
					// default converter units.
					if (units!=null && units.lunits!=null)
					{	LUnits lu=getLunits(units.lunits);
						str = lu.FormatLength(pt.x) + "," + 
							lu.FormatLength(pt.y) + "," + 
							lu.FormatLength(pt.z);
					}
					else 
					{	LUnits lu=getLunits(LUnits.DefaultTypeConverter);
						str = lu.FormatLength(pt.x) + "," + 
							lu.FormatLength(pt.y) + "," +
							lu.FormatLength(pt.z);						
					}					
					return str;
				}
				catch
				{	throw new System.ArgumentException("Can not convert '" + value.ToString() +"' to type gPoint");
				}
			}
			// Values that are not a gPoint are passed to the base TypeConverter.
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (context == null) 
				return false;
			
			if (sourceType == typeof(string)) 
				return true; 
	
			return base.CanConvertFrom(context, sourceType); 
		}
		
		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{ 
			if (value is string)
			{
				try
				{
					// Blank or whitespace-only text yields null rather than a point.
					if (value==null || value.ToString().Trim().Equals(""))return null;									
					gPoint pt=new gPoint ();
					IUnits units;
					if (context.Instance is System.Array)
						units=(context.Instance as object[])[0] as IUnits;
					else units=context.Instance as IUnits;
					if (units!=null && units.lunits!=null)
					{	LUnits lu=getLunits(units.lunits);
						string str=(string)value;
						// Coordinates with no matching part keep the value of the new gPoint, and
						// parts after the third are ignored; for example "5,7" sets only x and y.
						string [] values=str.Split(new char[]{','});
						if (values.Length>0)pt.x=lu.LengthFromString(values[0]);
						if (values.Length>1)pt.y=lu.LengthFromString(values[1]);
						if (values.Length>2)pt.z=lu.LengthFromString(values[2]);
					}
					else 
					{	LUnits lu=getLunits(LUnits.DefaultTypeConverter);
						string str=(string)value;
						string [] values=str.Split(new char[]{','});
						if (values.Length>0)pt.x=lu.LengthFromString(values[0]);
						if (values.Length>1)pt.y=lu.LengthFromString(values[1]);
						if (values.Length>2)pt.z=lu.LengthFromString(values[2]);
					}
					return pt;
				}
				catch
				{	throw new System.NotSupportedException("Can not convert '" + (string)value +"' to type gPoint");
				}
			} 
			return base.ConvertFrom(context, culture, value);
		}
	}
}
