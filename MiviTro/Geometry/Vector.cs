using System;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A 3d vector (direction).
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IVector))]
	public class Vector : gPoint, IVector
	{
		/// <summary>
		/// The default vector is the z axis (0,0,1), the extrusion of 2d objects.
		/// </summary>
		public Vector() : base(0, 0, 1) { }

		public Vector(double x, double y, double z) : base(x, y, z) { }

		/// <summary>
		/// The unit vector of the given xy angle (radians).
		/// </summary>
		public Vector(double angle) : base(Math.Cos(angle), Math.Sin(angle), 0) { }

		/// <summary>
		/// The vector from the origin to pt.
		/// </summary>
		public Vector(gPoint pt) : base(pt) { }

		/// <summary>
		/// The unit vector from p1 to p2.
		/// </summary>
		public Vector(gPoint p1, gPoint p2) { CalculateFrom2Points(p1, p2); }

		/// <summary>
		/// Gets a new (0,0,1) vector.
		/// </summary>
		public static Vector v001 { get { return new Vector(0, 0, 1); } }

		public override object Clone() { return new Vector(x, y, z); }

		public double Length { get { return Math.Sqrt(x * x + y * y + z * z); } }

		public double SquaredLenght() { return x * x + y * y + z * z; }

		/// <summary>
		/// The xy angle of the vector in radians (0 to 2PI).
		/// </summary>
		public double Angle2DDirection()
		{
			return Globals.FixAngle(Math.Atan2(y, x));
		}

		/// <summary>
		/// Makes this vector this × other.
		/// </summary>
		public void Cross(Vector other)
		{
			double cx = y * other.z - z * other.y;
			double cy = z * other.x - x * other.z;
			double cz = x * other.y - y * other.x;
			SetValue(cx, cy, cz);
		}

		public static Vector CrossProduct(Vector a, Vector b)
		{
			Vector v = new Vector(a);
			v.Cross(b);
			return v;
		}

		public double Dot(Vector other) { return x * other.x + y * other.y + z * other.z; }

		public bool Equals(double x1, double y1, double z1, double equality)
		{
			return Math.Abs(x - x1) <= equality && Math.Abs(y - y1) <= equality && Math.Abs(z - z1) <= equality;
		}

		public bool Equals(Vector other, double equality)
		{
			if ((object)other == null) return false;
			return Equals(other.x, other.y, other.z, equality);
		}

		public bool Equals(Vector other)
		{
			return base.Equals(other);
		}

		/// <summary>
		/// True for (0,0,1) within the default vector equality.
		/// </summary>
		public bool Is001() { return Equals(0, 0, 1, Globals.DefaultVectorEquality); }

		public bool isUnitLength() { return Globals.AreEqual(Length, 1.0, Globals.DefaultVectorEquality); }

		/// <summary>
		/// Makes this a unit vector; false (unchanged) for a zero vector.
		/// </summary>
		public bool Normalize()
		{
			double l = Length;
			if (l == 0.0 || double.IsNaN(l)) return false;
			SetValue(x / l, y / l, z / l);
			return true;
		}

		/// <summary>
		/// Makes this the unit vector from p1 to p2 (zero when they are the same point).
		/// </summary>
		public void CalculateFrom2Points(gPoint p1, gPoint p2)
		{
			SetValue(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z);
			Normalize();
		}

		/// <summary>
		/// The unit normal of the plane through p1,p2,p3: (p2-p1)×(p3-p1).
		/// </summary>
		public void CalculateFrom3Points(gPoint p1, gPoint p2, gPoint p3)
		{
			CalculateFrom2Points(p1, p2);
			Cross(new Vector(p1, p3));
			Normalize();
		}

		public void CalculateExtrution(gPoint p1, gPoint p2, gPoint p3)
		{
			CalculateFrom3Points(p1, p2, p3);
		}

		/// <summary>
		/// The unit vector from p1 to p2.
		/// </summary>
		public static Vector CreateExtrusion(gPoint p1, gPoint p2)
		{
			Vector v = new Vector(p1, p2);
			v.Normalize();
			return v;
		}

		/// <summary>
		/// The unit normal of the plane through three points; false if they are on a line.
		/// </summary>
		public static bool CalculateNormal3P(gPoint p1, gPoint p2, gPoint p3, out Vector normal)
		{
			normal = new Vector(p1, p2);
			normal.Cross(new Vector(p1, p3));
			return normal.Normalize();
		}

		public static Vector NormalVector(gPoint p1, gPoint p2, gPoint p3)
		{
			Vector v;
			CalculateNormal3P(p1, p2, p3, out v);
			return v;
		}

		public static bool NormalVector(gPoint p1, gPoint p2, gPoint p3, ref Vector normal)
		{
			Vector v;
			bool ret = CalculateNormal3P(p1, p2, p3, out v);
			if (normal == null) normal = v; else normal.CopyFrom(v);
			return ret;
		}

		public static Vector operator +(Vector a, Vector b) { return new Vector(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector operator -(Vector a, Vector b) { return new Vector(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector operator -(Vector a) { return new Vector(-a.x, -a.y, -a.z); }
		public static Vector operator *(Vector a, double d) { return new Vector(a.x * d, a.y * d, a.z * d); }
		public static Vector operator *(double d, Vector a) { return new Vector(a.x * d, a.y * d, a.z * d); }
		public static Vector operator /(Vector a, double d) { return new Vector(a.x / d, a.y / d, a.z / d); }
	}
}
