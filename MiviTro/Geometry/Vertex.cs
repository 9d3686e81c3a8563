/*
 * Extends gPoint with a bulge, so a vertex is a point plus the arc shape of the segment that
 * starts at it. Every copy, comparison, hash, text and serializer path adds the bulge after the
 * base point handles x, y and z. Text uses "x,y,z,bulge", and serialization writes the field named
 * "Bulge".
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A polyline vertex: a point and the bulge of the segment that starts at it
	/// (the tangent of a quarter of the arc sweep; positive for counter clockwise arcs, 0 for a line).
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(VertexTypeConverter))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IVertex))]
	public class Vertex : gPoint, IVertex
	{
		double mBulge;

		public Vertex() { }

		public Vertex(double x, double y, double z) : base(x, y, z) { }

		public Vertex(double x, double y, double z, double bulge) : base(x, y, z) { mBulge = bulge; }

		/// <summary>
		/// The bulge is copied only when pt is itself a Vertex; a plain gPoint gives bulge 0.
		/// </summary>
		public Vertex(gPoint pt) : base(pt) { Vertex v = pt as Vertex; if (v != null) mBulge = v.mBulge; }

		public Vertex(gPoint pt, double bulge) : base(pt) { mBulge = bulge; }

		public double Bulge { get { return mBulge; } set { mBulge = value; } }

		/// <summary>
		/// This vertex as its point.
		/// </summary>
		public gPoint VertexPoint { get { return this; } }

		public void SetValue(double Xvalue, double Yvalue, double Zvalue, double bulge)
		{
			SetValue(Xvalue, Yvalue, Zvalue);
			mBulge = bulge;
		}

		public void CopyFrom(Vertex p1)
		{
			base.CopyFrom(p1);
			mBulge = p1.mBulge;
		}

		public override object Clone() { return new Vertex(x, y, z, mBulge); }

		public bool AreEqual(Vertex pt, double Equality)
		{
			// The same tolerance covers the coordinates and the bulge: with Equality 0.001, bulges
			// 0.5 and 0.5005 are equal.
			return base.AreEqual(pt, Equality) && Math.Abs(mBulge - pt.mBulge) <= Equality;
		}

		public bool Equals(Vertex p)
		{
			// This is an exact comparison of all four values, matching GetHashCode, which mixes
			// the bulge into the point hash.
			return base.Equals(p) && mBulge == p.mBulge;
		}

		public override bool Equals(object obj)
		{
			Vertex v = obj as Vertex;
			if (v != null) return Equals(v);
			// Any other object goes to the point comparison, so a plain gPoint at the same
			// coordinates compares by x, y and z alone.
			return base.Equals(obj);
		}

		public override int GetHashCode() { return base.GetHashCode() ^ mBulge.GetHashCode(); }

		public gPoint AsgPoint() { return new gPoint(x, y, z); }

		public override string ToString()
		{
			// Gives "1.000000,2.000000,0.000000,0.500000" for point (1,2,0) with bulge 0.5.
			return base.ToString() + "," + mBulge.ToString("0.000000", CultureInfo.InvariantCulture);
		}

		public override string ToString(Serializer serializer)
		{
			return base.ToString(serializer) + "," + Serializer.DoubleToString(mBulge, serializer.DoublePrecisionFormat);
		}

		/// <summary>
		/// Reads "x,y,z,bulge".
		/// </summary>
		public override void FromString(string str)
		{
			// The base reads the first three fields and ignores the rest; the bulge is the fourth
			// field and stays unchanged when there are only three.
			base.FromString(str);
			if (str == null) return;
			string[] values = str.Split(',');
			if (values.Length > 3) mBulge = double.Parse(values[3], CultureInfo.InvariantCulture);
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mBulge, "Bulge");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// The base claims x, y and z first; only "Bulge" is handled here, and false lets the
			// caller try elsewhere.
			if (base.DeSerialize(deserializer, fieldname, value)) return true;
			if (fieldname == "Bulge")
			{
				mBulge = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}
	}
}
