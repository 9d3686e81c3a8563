/*
 * Converts Box values to and from comma-separated text of lengths. The lengths are formatted and
 * parsed through the LUnits taken from the object being edited, or a default LUnits when none is
 * found. Writing gives six values (min x, y, z, then max x, y, z), and reading accepts six values
 * or four (x, y only). The words "Empty" and "Infinity" are handled before any length parsing.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MiviTro.Geometry
{
	#region BoxTypeConverter

	public class BoxTypeConverter:TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// A null context refuses conversion before string support is checked.
			if(context == null) return false;
			if(destinationType == typeof(string)) return true;
			return base.CanConvertTo(context, destinationType);
		}

		private LUnits getUnits(ITypeDescriptorContext context)
		{
			LUnits ret =LUnits.DefaultTypeConverter;
			IUnits uni;
			// When the context instance is an array, only its first element's units are used.
			if (context.Instance is System.Array)
			{
				uni = ((object[])context.Instance)[0] as IUnits;
			}
			else
			{
				uni = context.Instance as IUnits;
			}
			// Units are replaced only when the instance implements IUnits and carries non-null
			// lunits.
			if (uni != null && uni.lunits != null) ret = uni.lunits;
			return ret;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is Box)
			{
				try
				{
					string strRet;
					Box pt = (Box)value;
          // Boxes that are not normal skip unit formatting and use Box's own text.
          if (!pt.IsNormal)
          {
            return pt.ToString();
          }
          LUnits workUnit = getUnits(context);
					strRet = workUnit.FormatLength(pt.Min.x) + ',' + workUnit.FormatLength(pt.Min.y) + ',' + workUnit.FormatLength(pt.Min.z) + ',' + workUnit.FormatLength(pt.Max.x) + ',' + workUnit.FormatLength(pt.Max.y) + ',' + workUnit.FormatLength(pt.Max.z);
					return strRet;
				}
				catch
				{
					throw new System.ArgumentException("Can not convert '" + (String)value + "' to type gPoint");
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(context == null) return false;
			if(sourceType == typeof(string)) return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				try
				{
					string valueStr = (string)value;
					Box ret = new Box();
          // Keyword matching ignores case, so "empty" or "INFINITY" also match.
          if (string.Compare(valueStr, "Empty", true) == 0)
          {
            ret.Empty();
            return ret;
          }
          if (string.Compare(valueStr, "Infinity", true) == 0)
          {
            ret.IsInfinity = true;
            return ret;
          }
          LUnits workUnit = getUnits(context);
					string[] strArr = valueStr.Split(',');
					gPoint min = new gPoint();
          gPoint max= new gPoint();
          if (strArr.Length == 6)
          {
            min.x = workUnit.LengthFromString(strArr[0]);
            min.y = workUnit.LengthFromString(strArr[1]);
            min.z = workUnit.LengthFromString(strArr[2]);
            max.x = workUnit.LengthFromString(strArr[3]);
            max.y = workUnit.LengthFromString(strArr[4]);
            max.z = workUnit.LengthFromString(strArr[5]);
          }
          else if (strArr.Length == 4)
          {
            min.x = workUnit.LengthFromString(strArr[0]);
            min.y = workUnit.LengthFromString(strArr[1]);
            max.x = workUnit.LengthFromString(strArr[2]);
            max.y = workUnit.LengthFromString(strArr[3]);
          }
          // The result is built by adding both points to the new Box rather than assigning Min and
          // Max.
          ret.AddPoint(min);
          ret.AddPoint(max);
					return ret;
				}
				catch
				{
					throw new System.NotSupportedException("Can not convert '" + (String)value + "' to type gPoint");
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	#endregion
}
