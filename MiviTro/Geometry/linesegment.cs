using System;
using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A straight segment from mp1 to mp2.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(ILineSegment))]
	public class linesegment : ILineSegment, ICloneable
	{
		public gPoint mp1 = new gPoint();
		public gPoint mp2 = new gPoint();

		public linesegment() { }

		/// <summary>
		/// A segment between copies of p1 and p2.
		/// </summary>
		/// <summary>An object the segment carries for its user (the item it was made from).</summary>
		public object customObj;

		public linesegment(gPoint p1, gPoint p2, object customObject)
			: this(p1, p2)
		{
			customObj = customObject;
		}

		/// <summary>A copy transformed by mat (customObj kept).</summary>
		public linesegment GetTransoformCopy(Matrix mat)
		{
			return new linesegment(mat.Transform(mp1), mat.Transform(mp2), customObj);
		}

		/// <summary>A segment between copies of p1 and p2; a null end is left unset (null), as a run of visible pixels starts.</summary>
		public linesegment(gPoint p1, gPoint p2)
		{
			mp1 = p1 == null ? null : new gPoint(p1);
			mp2 = p2 == null ? null : new gPoint(p2);
		}

		public gPoint StartPoint { get { return mp1; } }
		public gPoint EndPoint { get { return mp2; } }
		public gPoint getStartPoint() { return mp1; }
		public gPoint getEndPoint() { return mp2; }

		/// <summary>
		/// A segment is in world coordinates, so its ECS is the identity.
		/// </summary>
		public Matrix ECSMatrix { get { return new Matrix(); } }

		public double length { get { return mp1.Distance3D(mp2); } }

		/// <summary>
		/// The xy angle from mp1 to mp2.
		/// </summary>
		public double Angle { get { return Globals.GetAngle(mp1, mp2); } }

		public void Reverse()
		{
			gPoint t = mp1; mp1 = mp2; mp2 = t;
		}

		/// <summary>
		/// True if both segments join the same two points (in either direction) within equality.
		/// </summary>
		public bool AreEqual(linesegment seg, double equality)
		{
			if (seg == null) return false;
			return (mp1.AreEqual(seg.mp1, equality) && mp2.AreEqual(seg.mp2, equality)) ||
				(mp1.AreEqual(seg.mp2, equality) && mp2.AreEqual(seg.mp1, equality));
		}

		public bool AreSegmentEqual(object obj)
		{
			return AreEqual(obj as linesegment, Globals.DefaultPointEquality);
		}

		public bool PointOnThis(gPoint pt, bool IsInECS)
		{
			return Globals.PointOnLine3d(mp1, mp2, pt, Globals.DefaultLinearEquality);
		}

		public void Transformby(Matrix mat)
		{
			mp1 = mat.Transform(mp1);
			mp2 = mat.Transform(mp2);
		}

		public virtual object Clone()
		{
			linesegment ret = (linesegment)MemberwiseClone();
			ret.mp1 = new gPoint(mp1);
			ret.mp2 = new gPoint(mp2);
			return ret;
		}

		public override string ToString()
		{
			return mp1.ToString() + ";" + mp2.ToString();
		}
	}
}
