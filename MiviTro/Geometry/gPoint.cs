/*
 * Represents a mutable 3D point with x, y and z in private doubles. The class offers distances in
 * 2D and 3D, polar offsets in the xy plane, arithmetic operators that return new points, equality
 * checks with and without tolerance, and conversion to invariant text and to the Serializer.
 * FromString, Serialize and DeSerialize are virtual and use the field names "x", "y" and "z".
 * Vertex overrides them to append its bulge after these three values.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A point in 3d space.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(gPointTypeConverter))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IgPoint))]
	public class gPoint : IgPoint, IFromString, ICloneable, IVDSerialise
	{
		double mx, my, mz;

		public gPoint() { }

		public gPoint(double x, double y) { mx = x; my = y; }

		public gPoint(double x, double y, double z) { mx = x; my = y; mz = z; }

		/// <summary>
		/// Copies the three coordinates, so later changes to pt don't affect this point; a null pt
		/// throws NullReferenceException.
		/// </summary>
		public gPoint(gPoint pt) { mx = pt.mx; my = pt.my; mz = pt.mz; }
		/// <summary>The x, y of pt with the given z.</summary>
		public gPoint(gPoint pt, double z) { mx = pt.mx; my = pt.my; mz = z; }

		public double x { get { return mx; } set { mx = value; } }
		public double y { get { return my; } set { my = value; } }
		public double z { get { return mz; } set { mz = value; } }

		/// <summary>
		/// Gets a new point at (0,0,0).
		/// </summary>
		public static gPoint Origin { get { return new gPoint(); } }

		public void SetValue(double Xvalue, double Yvalue, double Zvalue) { mx = Xvalue; my = Yvalue; mz = Zvalue; }

		public void CopyFrom(gPoint p1) { mx = p1.mx; my = p1.my; mz = p1.mz; }

		/// <summary>
		/// Virtual so that a Vertex clone keeps its bulge.
		/// </summary>
		public virtual object Clone() { return new gPoint(mx, my, mz); }

		/// <summary>
		/// True when every coordinate differs by no more than Equality.
		/// </summary>
		public bool AreEqual(gPoint pt)
		{
			return AreEqual(pt, Globals.DefaultPointEquality);
		}

		public bool AreEqual(gPoint pt, double Equality)
		{
			// A null point is never equal. Each axis is tested on its own, so the tolerance forms
			// a box, not a sphere: (0,0,0) and (0.001,0.001,0.001) are equal at 0.001 even though
			// they are about 0.0017 apart.
			if (pt == null) return false;
			return Math.Abs(mx - pt.mx) <= Equality && Math.Abs(my - pt.my) <= Equality && Math.Abs(mz - pt.mz) <= Equality;
		}

		public bool Equals(gPoint p)
		{
			// The cast to object makes this a plain reference null test.
			if ((object)p == null) return false;
			return mx == p.mx && my == p.my && mz == p.mz;
		}

		public override bool Equals(object obj)
		{
			// Anything that isn't a gPoint, including null, casts to null and compares false.
			return Equals(obj as gPoint);
		}

		public override int GetHashCode()
		{
			// Equal coordinates always give equal hashes. The shifts make swapped coordinates,
			// such as (1,2,0) and (2,1,0), usually hash apart.
			return mx.GetHashCode() ^ (my.GetHashCode() << 2) ^ (mz.GetHashCode() >> 2);
		}

		/// <summary>
		/// The unit vector from this point towards other (zero if they coincide).
		/// </summary>
		public Vector Direction(gPoint other)
		{
			Vector v = new Vector(other.mx - mx, other.my - my, other.mz - mz);
			v.Normalize();
			return v;
		}

		public double Distance2D(gPoint pt)
		{
			// z is ignored: (0,0,0) to (3,4,10) gives 5.
			double dx = pt.mx - mx, dy = pt.my - my;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		public double Distance3D(gPoint other)
		{
			double dx = other.mx - mx, dy = other.my - my, dz = other.mz - mz;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public static double Distance(gPoint p1, gPoint p2)
		{
			return p1.Distance3D(p2);
		}

		public static double Distance3D(gPoint p1, gPoint p2)
		{
			return p1.Distance3D(p2);
		}

		public static double Distance2D(gPoint p1, gPoint p2)
		{
			return p1.Distance2D(p2);
		}

		/// <summary>
		/// The point at distance dst and angle ang (radians, in the xy plane) from this point; z is kept.
		/// </summary>
		public gPoint Polar(double ang, double dst)
		{
			// The angle is measured in the xy plane and z is kept, so (1,1,5).Polar(PI/2, 2) gives
			// about (1,3,5).
			return new gPoint(mx + dst * Math.Cos(ang), my + dst * Math.Sin(ang), mz);
		}

		public static gPoint Polar(gPoint pt, double ang, double dst)
		{
			return pt.Polar(ang, dst);
		}

		/// <summary>
		/// The xy angle in radians (0 to 2PI) of the direction from this point to pt.
		/// </summary>
		public double GetAngle(gPoint pt)
		{
			return Globals.GetAngle(this, pt);
		}

		public double DistanceFromLine(gPoint p1, gPoint p2)
		{
			return Globals.distPointFromLine(this, p1, p2, false);
		}

		public static gPoint MidPoint(gPoint p1, gPoint p2)
		{
			return new gPoint((p1.mx + p2.mx) / 2.0, (p1.my + p2.my) / 2.0, (p1.mz + p2.mz) / 2.0);
		}

		public static double RadianAngle(double degrees)
		{
			return Globals.DegreesToRadians(degrees);
		}

		/// <summary>
		/// Every operator builds a new point and leaves its operands unchanged; dividing by 0
		/// follows double arithmetic and gives infinity or NaN.
		/// </summary>
		public static gPoint operator +(gPoint p1, gPoint p2) { return new gPoint(p1.mx + p2.mx, p1.my + p2.my, p1.mz + p2.mz); }
		public static gPoint operator -(gPoint p1, gPoint p2) { return new gPoint(p1.mx - p2.mx, p1.my - p2.my, p1.mz - p2.mz); }
		public static gPoint operator -(gPoint p1) { return new gPoint(-p1.mx, -p1.my, -p1.mz); }
		public static gPoint operator *(gPoint p1, double d) { return new gPoint(p1.mx * d, p1.my * d, p1.mz * d); }
		public static gPoint operator *(double d, gPoint p1) { return new gPoint(p1.mx * d, p1.my * d, p1.mz * d); }
		public static gPoint operator /(gPoint p1, double d) { return new gPoint(p1.mx / d, p1.my / d, p1.mz / d); }

		public override string ToString()
		{
			// Six decimals in invariant culture, such as "1.500000,0.000000,-2.000000", whatever
			// the current culture is.
			return ToString("0.000000");
		}

		public string ToString(string format)
		{
			return mx.ToString(format, CultureInfo.InvariantCulture) + "," + my.ToString(format, CultureInfo.InvariantCulture) + "," + mz.ToString(format, CultureInfo.InvariantCulture);
		}

		public virtual string ToString(Serializer serializer)
		{
			return Serializer.DoubleToString(mx, serializer.DoublePrecisionFormat) + "," + Serializer.DoubleToString(my, serializer.DoublePrecisionFormat) + "," + Serializer.DoubleToString(mz, serializer.DoublePrecisionFormat);
		}

		/// <summary>
		/// Reads "x,y,z" (invariant culture); missing values stay unchanged.
		/// </summary>
		public virtual void FromString(string str)
		{
			// A null string leaves the point unchanged. Fields beyond the third are ignored here,
			// and Vertex reads the fourth.
			if (str == null) return;
			string[] values = str.Split(',');
			// Only x may be blank: " ,2,3" keeps x and sets y and z. An empty y or z field, such
			// as "1,,3", makes double.Parse throw FormatException.
			if (values.Length > 0 && values[0].Trim() != "") mx = double.Parse(values[0], CultureInfo.InvariantCulture);
			if (values.Length > 1) my = double.Parse(values[1], CultureInfo.InvariantCulture);
			if (values.Length > 2) mz = double.Parse(values[2], CultureInfo.InvariantCulture);
		}

		public virtual void Serialize(Serializer serializer)
		{
			// These names must match the cases in DeSerialize for a written point to read back.
			serializer.Serialize(mx, "x");
			serializer.Serialize(my, "y");
			serializer.Serialize(mz, "z");
		}

		public virtual bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// Returns true only for x, y and z, so an override can go on to its own fields when
			// the base returns false.
			switch (fieldname)
			{
				case "x": mx = Convert.ToDouble(value, CultureInfo.InvariantCulture); return true;
				case "y": my = Convert.ToDouble(value, CultureInfo.InvariantCulture); return true;
				case "z": mz = Convert.ToDouble(value, CultureInfo.InvariantCulture); return true;
			}
			return false;
		}
	}
}
