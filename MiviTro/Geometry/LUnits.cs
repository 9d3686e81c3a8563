using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
	/// <summary>
	/// How lengths are written and read: the unit type, the number of decimals and which zeros are left out.
	/// Architectural and engineering lengths are in inches (1'-2" is 14).
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(ILUnits))]
	public class LUnits : ILUnits, ICloneable
	{
		/// <summary>
		/// The length formats (the drawing LUNITS values).
		/// </summary>
		public enum LUnitType
		{
			lu_Scientific = 1,
			lu_Decimal = 2,
			lu_Engineering = 3,
			lu_Architectural = 4,
			lu_Fractional = 5,
		}

		/// <summary>
		/// Which zeros are left out of a written length.
		/// </summary>
		[Flags]
		public enum LZeroSuppression
		{
			/// <summary>
			/// Nothing is left out: zero feet or inches and all decimals are written.
			/// </summary>
			eLZAdd = 0,
			/// <summary>
			/// 0.5 is written .5
			/// </summary>
			DecimalLeading = 4,
			/// <summary>
			/// 1.5000 is written 1.5 and 2.0000 as 2
			/// </summary>
			DecimalTrailing = 8,
			/// <summary>
			/// As many decimals as the value needs, up to the precision.
			/// </summary>
			DSAutomatic = DecimalTrailing,
			/// <summary>
			/// 0'-6" is written 6" and 1'-0" as 1'
			/// </summary>
			FeetInches = 16,
		}

		LUnitType mUType = LUnitType.lu_Decimal;
		LZeroSuppression mZeros = LZeroSuppression.eLZAdd;
		short mPrecision = 4;

		public LUnits() { }

		public LUnits(LUnitType type, short precision, LZeroSuppression zeros)
		{
			mUType = type;
			mPrecision = precision;
			mZeros = zeros;
		}

		static LUnits mDefault = new LUnits();

		/// <summary>
		/// The units the type converters use when the edited object gives none: decimal, 4 digits.
		/// </summary>
		public static LUnits DefaultTypeConverter { get { return mDefault; } }

		public LUnitType UType { get { return mUType; } set { mUType = value; } }

		public LZeroSuppression ZerosSuppression { get { return mZeros; } set { mZeros = value; } }

		/// <summary>
		/// The decimals of decimal lengths; the denominator 2^Precision of fractional ones.
		/// </summary>
		public short Precision { get { return mPrecision; } set { mPrecision = value; } }

		public object Clone() { return new LUnits(mUType, mPrecision, mZeros); }

		/// <summary>
		/// The length as decimal with precision digits and this object's zero suppression.
		/// </summary>
		public string FormatDecimalPrecision(double length, short precision)
		{
			return FormatDecimalPrecision(length, precision, mZeros);
		}

		public string FormatDecimalPrecision(double length, int precision, LZeroSuppression zeros)
		{
			if (precision < 0) precision = 0;
			if (precision > 15) precision = 15;
			string s = Math.Round(length, precision).ToString("F" + precision.ToString(), CultureInfo.InvariantCulture);
			if ((zeros & LZeroSuppression.DecimalTrailing) != 0 && s.IndexOf('.') >= 0)
				s = s.TrimEnd('0').TrimEnd('.');
			if ((zeros & LZeroSuppression.DecimalLeading) != 0)
			{
				if (s.StartsWith("0.")) s = s.Substring(1);
				else if (s.StartsWith("-0.")) s = "-" + s.Substring(2);
			}
			if (s == "-0" || s == "-" || s == "-.") s = "0";
			if (s == "" || s == ".") s = "0";
			return s;
		}

		public string FormatLength(double length)
		{
			switch (mUType)
			{
				case LUnitType.lu_Scientific:
					{
						string fmt = "0." + new string('0', Math.Max((int)mPrecision, 0)) + "E+00";
						if (mPrecision <= 0) fmt = "0E+00";
						return length.ToString(fmt, CultureInfo.InvariantCulture);
					}
				case LUnitType.lu_Engineering:
					return FormatFeetInches(length, false);
				case LUnitType.lu_Architectural:
					return FormatFeetInches(length, true);
				case LUnitType.lu_Fractional:
					return FormatFraction(length);
				default:
					return FormatDecimalPrecision(length, mPrecision, mZeros);
			}
		}

		/// <summary>
		/// A value with its fraction to 1/2^Precision, as "14 1/2".
		/// </summary>
		string FormatFraction(double value)
		{
			string sign = value < 0 ? "-" : "";
			value = Math.Abs(value);
			int den = 1 << Math.Max(0, Math.Min((int)mPrecision, 8));
			long total = (long)Math.Round(value * den);
			long whole = total / den;
			long num = total % den;
			int d = den;
			while (num > 0 && num % 2 == 0) { num /= 2; d /= 2; }
			if (num == 0) return sign + whole.ToString(CultureInfo.InvariantCulture);
			if (whole == 0) return sign + num.ToString(CultureInfo.InvariantCulture) + "/" + d.ToString(CultureInfo.InvariantCulture);
			return sign + whole.ToString(CultureInfo.InvariantCulture) + " " + num.ToString(CultureInfo.InvariantCulture) + "/" + d.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Inches as feet and inches: 1'-2.5" (engineering) or 1'-2 1/2" (architectural).
		/// </summary>
		string FormatFeetInches(double inches, bool fractional)
		{
			string sign = inches < 0 ? "-" : "";
			inches = Math.Abs(inches);
			// round first, so 11.99999 inches carry into the feet
			double step = fractional ? 1.0 / (1 << Math.Max(0, Math.Min((int)mPrecision, 8))) : Math.Pow(10, -Math.Max(0, Math.Min((int)mPrecision, 15)));
			inches = Math.Round(inches / step) * step;
			long feet = (long)Math.Floor(inches / 12.0 + 1e-12);
			double rest = inches - feet * 12.0;
			if (rest < 0) rest = 0;
			string sin = fractional ? FormatFraction(rest) : FormatDecimalPrecision(rest, mPrecision, mZeros & ~LZeroSuppression.DecimalLeading);
			bool supp = (mZeros & LZeroSuppression.FeetInches) != 0;
			if (supp && feet == 0) return sign + sin + "\"";
			if (supp && rest == 0) return sign + feet.ToString(CultureInfo.InvariantCulture) + "'";
			return sign + feet.ToString(CultureInfo.InvariantCulture) + "'-" + sin + "\"";
		}

		/// <summary>
		/// Reads a length written in any of the unit formats: 12.5, 1.25E+01, 14 1/2, 1'-2.5", 1'2-1/2", 3', 6".
		/// Feet-inch values are returned in inches.
		/// </summary>
		public double LengthFromString(string str)
		{
			if (str == null) throw new ArgumentNullException("str");
			string s = str.Trim();
			if (s.Length == 0) throw new FormatException("Empty length");
			double sign = 1.0;
			if (s.StartsWith("-")) { sign = -1.0; s = s.Substring(1).Trim(); }
			else if (s.StartsWith("+")) s = s.Substring(1).Trim();
			int ft = s.IndexOf('\'');
			if (ft >= 0)
			{
				double feet = ParseNumber(s.Substring(0, ft));
				string rest = s.Substring(ft + 1).Trim();
				if (rest.StartsWith("-")) rest = rest.Substring(1).Trim();
				double inches = rest.Length == 0 ? 0.0 : ParseInches(rest);
				return sign * (feet * 12.0 + inches);
			}
			if (s.EndsWith("\"")) return sign * ParseInches(s);
			return sign * ParseNumber(s);
		}

		static double ParseInches(string s)
		{
			s = s.Trim();
			if (s.EndsWith("\"")) s = s.Substring(0, s.Length - 1).Trim();
			if (s.Length == 0) return 0.0;
			return ParseNumber(s);
		}

		/// <summary>
		/// A decimal or scientific number, a fraction "1/2" or a whole number and a fraction "14 1/2" or "14-1/2".
		/// </summary>
		static double ParseNumber(string s)
		{
			s = s.Trim();
			int slash = s.IndexOf('/');
			if (slash < 0) return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
			string left = s.Substring(0, slash).Trim();
			double den = double.Parse(s.Substring(slash + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
			int sep = left.LastIndexOfAny(new char[] { ' ', '-' });
			double whole = 0.0;
			if (sep > 0)
			{
				whole = double.Parse(left.Substring(0, sep).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
				left = left.Substring(sep + 1).Trim();
			}
			double num = double.Parse(left, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (den == 0.0) throw new FormatException("Zero denominator in " + s);
			return whole + num / den;
		}

		public override string ToString()
		{
			return mUType.ToString() + "," + mPrecision.ToString(CultureInfo.InvariantCulture);
		}
	}
}
