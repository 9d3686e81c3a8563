using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// The vertexes of a polyline; the bulge of each vertex makes the segment to the next one an arc.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IVertexes))]
	public class Vertexes : vdArray<Vertex>, IVertexes, IVDSerialise, Professional.vdPrimaries.ICompareHash
	{
		public Vertexes() { }

		public Vertexes(int capacity) : base(capacity) { }

		/// <summary>The given vertexes (the same objects).</summary>
		public Vertexes(Vertex[] items) : base(items) { }

		/// <summary>
		/// The vertexes of the points, with no bulges.
		/// </summary>
		public Vertexes(gPoints pts)
		{
			AddRange(pts);
		}

		/// <summary>
		/// A copy of verts (new vertex objects).
		/// </summary>
		public Vertexes(Vertexes verts)
		{
			if (verts == null) return;
			EnsureCapacity(verts.Count);
			foreach (Vertex v in verts) AddItem(new Vertex(v.x, v.y, v.z, v.Bulge));
		}

		public void Add(gPoint value) { AddItem(new Vertex(value.x, value.y, value.z)); }

		public void Add(Vertex value) { AddItem(value); }

		public void Add(double x, double y, double z, double bulge) { AddItem(new Vertex(x, y, z, bulge)); }

		public void AddRange(gPoints c)
		{
			if (c == null) return;
			foreach (gPoint p in c) Add(p);
		}

		public void AddRange(Vertexes c)
		{
			if (c == null) return;
			for (int i = 0; i < c.Count; i++) AddItem(c[i]);
		}

		public override object Clone()
		{
			return new Vertexes(this);
		}

		public Vertex Last() { return Count == 0 ? null : this[Count - 1]; }

		/// <summary>
		/// The index of the first vertex at pt (DefaultPointEquality), or -1.
		/// </summary>
		public int FindVertexPoint(gPoint pt)
		{
			for (int i = 0; i < Count; i++) if (this[i].AreEqual(pt, Globals.DefaultPointEquality)) return i;
			return -1;
		}

		public bool IsClosed()
		{
			return IsClosed(Globals.DefaultPointEquality);
		}

		/// <summary>
		/// True if the first and last vertexes are at the same point within equality.
		/// </summary>
		public bool IsClosed(double equality)
		{
			if (Count < 2) return false;
			return ((gPoint)this[0]).AreEqual(this[Count - 1], equality);
		}

		public void makeClosed()
		{
			if (Count < 2 || IsClosed()) return;
			Add(new Vertex(this[0].x, this[0].y, this[0].z, 0.0));
		}

		public bool HasBulges()
		{
			foreach (Vertex v in this) if (!Globals.AreEqual(v.Bulge, 0.0, Globals.DefaultBulgeEquality)) return true;
			return false;
		}

		/// <summary>
		/// The length of the path; bulged segments count their arc length.
		/// </summary>
		public double Length()
		{
			double l = 0.0;
			for (int i = 1; i < Count; i++)
			{
				Vertex v1 = this[i - 1], v2 = this[i];
				double c = v1.Distance3D(v2);
				double b = v1.Bulge;
				if (b == 0.0 || c == 0.0) { l += c; continue; }
				double theta = 4.0 * Math.Atan(Math.Abs(b));
				double r = c / (2.0 * Math.Sin(theta / 2.0));
				l += r * theta;
			}
			return l;
		}

		/// <summary>
		/// The signed xy area (positive counter clockwise) of the closed path, arcs included.
		/// </summary>
		public double Area()
		{
			int n = Count;
			if (n < 2) return 0.0;
			double s = 0.0;
			for (int i = 0; i < n; i++)
			{
				Vertex p1 = this[i], p2 = this[(i + 1) % n];
				s += (p1.x * p2.y - p2.x * p1.y) / 2.0;
				if (p1.Bulge == 0.0) continue;
				double c = p1.Distance2D(p2);
				if (c == 0.0) continue;
				double theta = 4.0 * Math.Atan(Math.Abs(p1.Bulge));
				double r = c / (2.0 * Math.Sin(theta / 2.0));
				s += Math.Sign(p1.Bulge) * r * r / 2.0 * (theta - Math.Sin(theta));
			}
			return s;
		}

		public Box GetBox()
		{
			Box b = new Box();
			b.AddPoints(GetSamplePoints(0, 0.0));
			return b;
		}

		/// <summary>
		/// Removes each vertex equal to the one before it; the previous vertex takes the removed vertex's bulge,
		/// as the bulge of the zero length segment between them draws nothing.
		/// </summary>
		public void RemoveEqualPoints()
		{
			RemoveEqualPoints(Globals.DefaultPointEquality);
		}

		public void RemoveEqualPoints(double equality)
		{
			for (int i = Count - 1; i > 0; i--)
			{
				if (((gPoint)this[i]).AreEqual(this[i - 1], equality))
				{
					this[i - 1].Bulge = this[i].Bulge;
					RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Removes the vertexes between two straight collinear segments; returns how many were removed.
		/// </summary>
		public int RemoveInLinePoints()
		{
			return RemoveInLinePoints(Globals.DefaultLinearEquality);
		}

		public int RemoveInLinePoints(double equality)
		{
			int removed = 0;
			int i = 1;
			while (i < Count - 1)
			{
				Vertex p0 = this[i - 1], p1 = this[i], p2 = this[i + 1];
				if (Globals.AreEqual(p0.Bulge, 0.0, Globals.DefaultBulgeEquality) && Globals.AreEqual(p1.Bulge, 0.0, Globals.DefaultBulgeEquality) &&
					!((gPoint)p0).AreEqual(p2, equality) && Globals.distPointFromLine(p1, p0, p2, false) <= equality &&
					(p1.x - p0.x) * (p2.x - p1.x) + (p1.y - p0.y) * (p2.y - p1.y) + (p1.z - p0.z) * (p2.z - p1.z) >= 0.0)
				{
					RemoveAt(i);
					removed++;
				}
				else i++;
			}
			return removed;
		}

		/// <summary>
		/// Reverses the path; bulges move to the new start vertex of their segment and change sign.
		/// </summary>
		public new void Reverse()
		{
			int n = Count;
			if (n < 2) return;
			double[] b = new double[n];
			for (int i = 0; i < n; i++) b[i] = this[i].Bulge;
			base.Reverse();
			for (int k = 0; k < n - 1; k++) this[k].Bulge = -b[n - 2 - k];
			this[n - 1].Bulge = -b[n - 1];
		}

		/// <summary>
		/// Divides bulges that sweep more than a half circle so every arc segment sweeps at most 180 degrees.
		/// </summary>
		public void NormalizeBulges()
		{
			for (int i = 0; i < Count - 1; i++)
			{
				Vertex v1 = this[i], v2 = this[i + 1];
				if (Math.Abs(v1.Bulge) <= 1.0 + Globals.DefaultBulgeEquality) continue;
				gPoint center; double rad, sa, ea;
				if (!Globals.Bulge2Arc(v1, v2, out center, out rad, out sa, out ea)) continue;
				double sweep = 4.0 * Math.Atan(Math.Abs(v1.Bulge));
				double half = sweep / 2.0;
				double ang = Globals.GetAngle(center, v1) + Math.Sign(v1.Bulge) * half;
				gPoint mid = center.Polar(ang, rad);
				double nb = Math.Tan(half / 4.0) * Math.Sign(v1.Bulge);
				v1.Bulge = nb;
				InsertAt(i + 1, new Vertex(mid.x, mid.y, v1.z + (v2.z - v1.z) / 2.0, nb));
				i--;
			}
		}

		/// <summary>
		/// A new path made of v1 and v2 when an end of one meets an end of the other (DefaultPointEquality), else null.
		/// </summary>
		public static Vertexes Join(Vertexes v1, Vertexes v2)
		{
			if (v1 == null) return null;
			Vertexes ret = (Vertexes)v1.Clone();
			if (ret.Count == 0 || !ret.JoinWith(v2, Globals.DefaultPointEquality)) return null;
			return ret;
		}

		bool JoinWith(Vertexes verts, double equality)
		{
			if (verts == null || verts.Count == 0) return false;
			Vertexes other = (Vertexes)verts.Clone();
			if (((gPoint)this[0]).AreEqual(other.Last(), equality) && !((gPoint)Last()).AreEqual(other[0], equality))
			{
				// other comes first: append this to other and take the result
				Vertexes mine = (Vertexes)Clone();
				RemoveAll();
				AddRange(other);
				other = mine;
			}
			else if (((gPoint)Last()).AreEqual(other[0], equality)) { }
			else if (((gPoint)Last()).AreEqual(other.Last(), equality)) other.Reverse();
			else if (((gPoint)this[0]).AreEqual(other[0], equality)) Reverse();
			else return false;
			Last().Bulge = other[0].Bulge;
			for (int i = 1; i < other.Count; i++) AddItem(other[i]);
			return true;
		}

		/// <summary>
		/// True if two segments of the (sampled) path cross, other than neighbours at their common vertex.
		/// </summary>
		public bool SelfIntersect()
		{
			gPoints pts = GetSamplePoints(16, 0.0);
			int n = pts.Count;
			bool closed = pts.IsClosed();
			for (int i = 1; i < n; i++)
			{
				for (int j = i + 2; j < n; j++)
				{
					if (closed && i == 1 && j == n - 1) continue;
					gPoint ip = new gPoint();
					if (Globals.IntersectionLL2D(pts[i - 1], pts[i], pts[j - 1], pts[j], ip) != 0 &&
						Globals.PointOnLine(pts[i - 1], pts[i], ip) && Globals.PointOnLine(pts[j - 1], pts[j], ip))
						return true;
				}
			}
			return false;
		}

		public bool Is2D(double equality)
		{
			Vector n = GetNormal();
			return n == null || Is2D(equality, n);
		}

		public bool Is2D(double equality, Vector planeNormal)
		{
			gPoints pts = new gPoints(Count);
			foreach (Vertex v in this) pts.Add(v);
			return pts.Is2D(equality, planeNormal);
		}

		public Vector GetNormal()
		{
			gPoints pts = new gPoints(Count);
			foreach (Vertex v in this) pts.Add(v);
			return pts.GetNormal();
		}

		/// <summary>
		/// The points of the path with every arc divided into segments
		/// (Globals.getArcNumSegments, or curveResolution segments when pixelSize is 0).
		/// </summary>
		public gPoints GetSamplePoints(int curveResolution, double pixelSize)
		{
			gPoints ret = new gPoints(Count);
			for (int i = 0; i < Count; i++)
			{
				Vertex v1 = this[i];
				ret.Add(new gPoint(v1));
				if (i == Count - 1 || Globals.AreEqual(v1.Bulge, 0.0, Globals.DefaultBulgeEquality)) continue;
				Vertex v2 = this[i + 1];
				gPoint center; double rad, sa, ea;
				if (!Globals.Bulge2Arc(v1, v2, out center, out rad, out sa, out ea)) continue;
				double sweep = 4.0 * Math.Atan(Math.Abs(v1.Bulge));
				int nseg;
				if (pixelSize == 0.0) nseg = curveResolution > 0 ? curveResolution : 16;
				else nseg = Globals.getArcNumSegments(curveResolution, pixelSize, rad, sweep);
				nseg = Math.Max(nseg, 2);
				double start = Globals.GetAngle(center, v1);
				double step = Math.Sign(v1.Bulge) * sweep / nseg;
				for (int k = 1; k < nseg; k++)
				{
					gPoint p = center.Polar(start + step * k, rad);
					p.z = v1.z + (v2.z - v1.z) * k / nseg;
					ret.Add(p);
				}
			}
			return ret;
		}

		/// <summary>
		/// A transformed copy; this collection is unchanged.
		/// </summary>
		public Vertexes GetTransformCopy(Matrix m)
		{
			Vertexes ret = (Vertexes)Clone();
			m.Transform(ret);
			return ret;
		}

		/// <summary>
		/// The triangles of the sampled polygon on the plane of normal.
		/// </summary>
		public gTriangles Triangulate(Vector normal)
		{
			return GetSamplePoints(16, 0.0).Triangulate(normal);
		}

		public int GetCompareHashCode()
		{
			if (Globals.CompareCollectionLimit > 0 && Count > Globals.CompareCollectionLimit) return 0;
			unchecked
			{
				int ret = 17;
				foreach (Vertex v in this) ret = (ret * 31 + Globals.GetCompareHash(v)) * 31 + v.Bulge.GetHashCode();
				return ret;
			}
		}

		public override string ToString()
		{
			return Count.ToString() + " Items";
		}
	}
}
