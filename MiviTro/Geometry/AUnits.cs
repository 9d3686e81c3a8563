using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
	/// <summary>
	/// How angles are written and read. Angles are held in radians, counter clockwise from the x axis;
	/// written angles are measured from AngleBase in the Direction.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IAUnits))]
	public class AUnits : IAUnits, ICloneable
	{
		/// <summary>
		/// The angle formats (the drawing AUNITS values).
		/// </summary>
		public enum AUnitType
		{
			/// <summary>45.5</summary>
			au_DecimalDegrees = 0,
			/// <summary>45d30'0"</summary>
			au_DegreesMinutesSeconds = 1,
			/// <summary>50.5g</summary>
			au_Gradians = 2,
			/// <summary>0.7854r</summary>
			au_Radians = 3,
			/// <summary>N 45d30'0" E</summary>
			au_Surveyor = 4,
		}

		/// <summary>
		/// Which zeros are left out of a written angle.
		/// </summary>
		[Flags]
		public enum AZeroSuppression
		{
			eAZAdd = 0,
			Leading = 1,
			Trailing = 2,
		}

		public enum AngleDirection
		{
			COUNTER_CLOCKWISE = 0,
			CLOCKWISE = 1,
		}

		AUnitType mUType = AUnitType.au_DecimalDegrees;
		AZeroSuppression mZeros = AZeroSuppression.eAZAdd;
		short mPrecision = 4;
		double mAngleBase = 0.0;
		AngleDirection mDirection = AngleDirection.COUNTER_CLOCKWISE;

		public AUnits() { }

		public AUnits(AUnitType type, short precision, AZeroSuppression zeros)
		{
			mUType = type;
			mPrecision = precision;
			mZeros = zeros;
		}

		static AUnits mDefault = new AUnits();

		/// <summary>
		/// The units the type converters use when the edited object gives none: decimal degrees, 4 digits.
		/// </summary>
		public static AUnits DefaultTypeConverter { get { return mDefault; } }

		public AUnitType UType { get { return mUType; } set { mUType = value; } }

		public AZeroSuppression ZerosSuppression { get { return mZeros; } set { mZeros = value; } }

		public short Precision { get { return mPrecision; } set { mPrecision = value; } }

		/// <summary>
		/// The direction (radians) of the written zero angle.
		/// </summary>
		public double AngleBase { get { return mAngleBase; } set { mAngleBase = value; } }

		public AngleDirection Direction { get { return mDirection; } set { mDirection = value; } }

		public object Clone()
		{
			AUnits ret = new AUnits(mUType, mPrecision, mZeros);
			ret.mAngleBase = mAngleBase;
			ret.mDirection = mDirection;
			return ret;
		}

		/// <summary>
		/// The angle (radians) written in these units.
		/// </summary>
		public string FormatAngle(double length)
		{
			return FormatAngle(length, mPrecision, mZeros);
		}

		public string FormatAngle(double angle, int precision, AZeroSuppression zeros)
		{
			double a = mDirection == AngleDirection.CLOCKWISE ? mAngleBase - angle : angle - mAngleBase;
			a = Globals.FixAngle(a);
			switch (mUType)
			{
				case AUnitType.au_DegreesMinutesSeconds:
					return FormatDMS(Globals.RadiansToDegrees(a), precision, zeros);
				case AUnitType.au_Gradians:
					return FormatNumber(a * 200.0 / Math.PI, precision, zeros) + "g";
				case AUnitType.au_Radians:
					return FormatNumber(a, precision, zeros) + "r";
				case AUnitType.au_Surveyor:
					{
						// the bearing of the true (not based) angle
						double deg = Globals.RadiansToDegrees(Globals.FixAngle(angle));
						if (Math.Abs(deg - 90.0) < 1e-9) return "N";
						if (Math.Abs(deg - 270.0) < 1e-9) return "S";
						if (Math.Abs(deg) < 1e-9 || Math.Abs(deg - 360.0) < 1e-9) return "E";
						if (Math.Abs(deg - 180.0) < 1e-9) return "W";
						string ns = deg < 180.0 ? "N" : "S";
						string ew = (deg < 90.0 || deg > 270.0) ? "E" : "W";
						double b = deg < 180.0 ? Math.Abs(90.0 - deg) : Math.Abs(270.0 - deg);
						return ns + " " + FormatDMS(b, precision, zeros) + " " + ew;
					}
				default:
					return FormatNumber(Globals.RadiansToDegrees(a), precision, zeros);
			}
		}

		static string FormatNumber(double v, int precision, AZeroSuppression zeros)
		{
			if (precision < 0) precision = 0;
			if (precision > 15) precision = 15;
			string s = Math.Round(v, precision).ToString("F" + precision.ToString(), CultureInfo.InvariantCulture);
			if ((zeros & AZeroSuppression.Trailing) != 0 && s.IndexOf('.') >= 0) s = s.TrimEnd('0').TrimEnd('.');
			if ((zeros & AZeroSuppression.Leading) != 0 && s.StartsWith("0.")) s = s.Substring(1);
			if (s == "" || s == "." || s == "-0") s = "0";
			return s;
		}

		/// <summary>
		/// Degrees as 45d30'15": precision 0 gives degrees only, 1-2 add minutes, 3-4 seconds, more give second decimals.
		/// </summary>
		static string FormatDMS(double deg, int precision, AZeroSuppression zeros)
		{
			if (precision <= 0) return Math.Round(deg).ToString(CultureInfo.InvariantCulture) + "d";
			if (precision <= 2)
			{
				double totalmin = Math.Round(deg * 60.0);
				long d = (long)(totalmin / 60.0);
				long m = (long)(totalmin - d * 60);
				return d.ToString(CultureInfo.InvariantCulture) + "d" + m.ToString(CultureInfo.InvariantCulture) + "'";
			}
			int secdec = Math.Max(0, precision - 4);
			double totalsec = Math.Round(deg * 3600.0, secdec);
			long dd = (long)Math.Floor(totalsec / 3600.0);
			long mm = (long)Math.Floor((totalsec - dd * 3600.0) / 60.0);
			double ss = totalsec - dd * 3600.0 - mm * 60.0;
			return dd.ToString(CultureInfo.InvariantCulture) + "d" + mm.ToString(CultureInfo.InvariantCulture) + "'" + FormatNumber(ss, secdec, zeros) + "\"";
		}

		/// <summary>
		/// Reads an angle written in any of the formats (45.5, 45d30'15", 50g, 0.78r, N45d30'E)
		/// and returns it in radians, with AngleBase and Direction applied (surveyor bearings are absolute).
		/// A number without a suffix is in the units of UType.
		/// </summary>
		public double AngleFromString(string str)
		{
			if (str == null) throw new ArgumentNullException("str");
			string s = str.Trim().Replace(" ", "");
			if (s.Length == 0) throw new FormatException("Empty angle");
			string up = s.ToUpperInvariant();
			if (up == "N") return Globals.HalfPI;
			if (up == "S") return 3.0 * Globals.HalfPI;
			if (up == "E") return 0.0;
			if (up == "W") return Math.PI;
			if ((up[0] == 'N' || up[0] == 'S') && (up.EndsWith("E") || up.EndsWith("W")))
			{
				double b = ParseDegrees(s.Substring(1, s.Length - 2));
				double deg;
				if (up[0] == 'N') deg = up.EndsWith("E") ? 90.0 - b : 90.0 + b;
				else deg = up.EndsWith("E") ? 270.0 + b : 270.0 - b;
				return Globals.FixAngle(Globals.DegreesToRadians(deg));
			}
			double rad;
			char last = char.ToLowerInvariant(s[s.Length - 1]);
			if (last == 'g') rad = ParseDouble(s.Substring(0, s.Length - 1)) * Math.PI / 200.0;
			else if (last == 'r') rad = ParseDouble(s.Substring(0, s.Length - 1));
			else if (s.IndexOfAny(new char[] { 'd', 'D', '°', '\'', '"' }) >= 0) rad = Globals.DegreesToRadians(ParseDegrees(s));
			else
			{
				double v = ParseDouble(s);
				switch (mUType)
				{
					case AUnitType.au_Gradians: rad = v * Math.PI / 200.0; break;
					case AUnitType.au_Radians: rad = v; break;
					default: rad = Globals.DegreesToRadians(v); break;
				}
			}
			return mDirection == AngleDirection.CLOCKWISE ? mAngleBase - rad : mAngleBase + rad;
		}

		static double ParseDouble(string s)
		{
			return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Degrees from "45d30'15"", "45°30'", "45.5".
		/// </summary>
		static double ParseDegrees(string s)
		{
			double sign = 1.0;
			if (s.StartsWith("-")) { sign = -1.0; s = s.Substring(1); }
			double deg = 0.0, min = 0.0, sec = 0.0;
			int id = s.IndexOfAny(new char[] { 'd', 'D', '°' });
			if (id >= 0) { deg = id == 0 ? 0.0 : ParseDouble(s.Substring(0, id)); s = s.Substring(id + 1); }
			int im = s.IndexOf('\'');
			if (im >= 0) { min = im == 0 ? 0.0 : ParseDouble(s.Substring(0, im)); s = s.Substring(im + 1); }
			int isec = s.IndexOf('"');
			if (isec >= 0) { sec = isec == 0 ? 0.0 : ParseDouble(s.Substring(0, isec)); s = s.Substring(isec + 1); }
			if (s.Length > 0)
			{
				if (id < 0 && im < 0 && isec < 0) deg = ParseDouble(s);
				else throw new FormatException("Bad angle " + s);
			}
			return sign * (deg + min / 60.0 + sec / 3600.0);
		}

		public override string ToString()
		{
			return mUType.ToString() + "," + mPrecision.ToString(CultureInfo.InvariantCulture);
		}
	}
}
