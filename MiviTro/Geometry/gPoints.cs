using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// An ordered collection of gPoint, used as a polyline or polygon path.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IgPoints))]
	public class gPoints : vdArray<gPoint>, IgPoints, IVDSerialise, Professional.vdPrimaries.ICompareHash
	{
		public gPoints() { }

		public gPoints(int capacity) : base(capacity) { }

		/// <summary>
		/// A collection that holds the same point objects as pts.
		/// </summary>
		public gPoints(IEnumerable<gPoint> pts)
		{
			AddRange(pts);
		}

		/// <summary>
		/// For a path made from segments of another: the index of the source segment of each point (null when not kept).
		/// </summary>
		public Int32Array SegmentPoints { get; set; }

		#region add
		public void Add(gPoint value) { AddItem(value); }

		public void Add(double x, double y, double z) { AddItem(new gPoint(x, y, z)); }

		public void AddRange(gPoints c)
		{
			if (c == null) return;
			EnsureCapacity(Count + c.Count);
			for (int i = 0; i < c.Count; i++) AddItem(c[i]);
		}

		/// <summary>
		/// Appends the 4 corners of the xy rectangle of the box.
		/// </summary>
		public void AddRange(Box box2d)
		{
			if (box2d == null || box2d.IsEmpty) return;
			AddRange(box2d.TogPoints());
		}

		/// <summary>
		/// Appends pt unless a point within Equality is already there; returns true if added.
		/// </summary>
		public bool AddUnique(gPoint pt, double Equality)
		{
			if (FindItem(pt, Equality) >= 0) return false;
			Add(pt);
			return true;
		}
		#endregion

		/// <summary>What methods do with the points as they are computed.</summary>
		[Flags]
		public enum MethodApplyFlags
		{
			None = 0,
			OnIntersectionPointCalculate = 1,
		}

		public MethodApplyFlags MethodApplyFlag { get; set; }

		/// <summary>
		/// A copy with new point objects; removeEqualPoints drops repeated points and makeClosed closes it.
		/// </summary>
		public gPoints Clone(bool removeEqualPoints, bool makeClosed)
		{
			gPoints ret = (gPoints)Clone();
			if (removeEqualPoints) ret.RemoveEqualPoints();
			if (makeClosed) ret.makeClosed();
			return ret;
		}

		public override object Clone()
		{
			gPoints ret = new gPoints(Count);
			for (int i = 0; i < Count; i++) ret.Add(new gPoint(this[i]));
			return ret;
		}

		public gPoint Last() { return Count == 0 ? null : this[Count - 1]; }

		public int FindItem(gPoint item, double Equality)
		{
			for (int i = 0; i < Count; i++) if (this[i].AreEqual(item, Equality)) return i;
			return -1;
		}

		public gPoint FindClosest(gPoint pt, bool use2dComparing)
		{
			gPoint ret = null;
			double d = double.MaxValue;
			foreach (gPoint p in this)
			{
				double dd = use2dComparing ? p.Distance2D(pt) : p.Distance3D(pt);
				if (dd < d) { d = dd; ret = p; }
			}
			return ret;
		}

		public Box GetBox()
		{
			Box b = new Box();
			foreach (gPoint p in this) b.AddPoint(p);
			return b;
		}

		public void Translate(double dx, double dy, double dz)
		{
			foreach (gPoint p in this) p.SetValue(p.x + dx, p.y + dy, p.z + dz);
		}

		public void Scale(double x, double y, double z)
		{
			foreach (gPoint p in this) p.SetValue(p.x * x, p.y * y, p.z * z);
		}

		#region path
		/// <summary>
		/// True if the first and last of three or more points are equal (DefaultPointEquality); two points close no path.
		/// </summary>
		public bool IsClosed()
		{
			if (Count < 3) return false;
			return this[0].AreEqual(this[Count - 1], Globals.DefaultPointEquality);
		}

		public void makeClosed()
		{
			if (Count < 2 || IsClosed()) return;
			Add(new gPoint(this[0]));
		}

		/// <summary>
		/// The sum of the 2d lengths of the segments.
		/// </summary>
		public double Length()
		{
			double l = 0.0;
			for (int i = 1; i < Count; i++) l += this[i - 1].Distance2D(this[i]);
			return l;
		}

		/// <summary>
		/// The signed xy area (shoelace): positive for counter clockwise paths.
		/// </summary>
		public double Area()
		{
			int n = Count;
			if (n < 3) return 0.0;
			double s = 0.0;
			for (int i = 0; i < n; i++)
			{
				gPoint p1 = this[i], p2 = this[(i + 1) % n];
				s += p1.x * p2.y - p2.x * p1.y;
			}
			return s / 2.0;
		}

		/// <summary>
		/// The signed area of the path on the plane of the given normal: negative when the path turns
		/// counter clockwise about the normal, the sign that Pface3pt's centroid and TrianglesRegions read.
		/// </summary>
		public double Area3D(Vector normal)
		{
			int n = Count;
			if (n < 3 || normal == null) return 0.0;
			Vector nn = new Vector(normal);
			if (!nn.Normalize()) return 0.0;
			double sx = 0, sy = 0, sz = 0;
			for (int i = 0; i < n; i++)
			{
				gPoint p1 = this[i], p2 = this[(i + 1) % n];
				sx += p1.y * p2.z - p1.z * p2.y;
				sy += p1.z * p2.x - p1.x * p2.z;
				sz += p1.x * p2.y - p1.y * p2.x;
			}
			return -(sx * nn.x + sy * nn.y + sz * nn.z) / 2.0;
		}

		public bool IsClockWise() { return Area() < 0.0; }

		/// <summary>
		/// The unit normal of the path plane (Newell's method); null if the points make no area
		/// (the callers then look for the plane in other points).
		/// </summary>
		public Vector GetNormal()
		{
			int n = Count;
			double sx = 0, sy = 0, sz = 0;
			for (int i = 0; i < n; i++)
			{
				gPoint p1 = this[i], p2 = this[(i + 1) % n];
				sx += (p1.y - p2.y) * (p1.z + p2.z);
				sy += (p1.z - p2.z) * (p1.x + p2.x);
				sz += (p1.x - p2.x) * (p1.y + p2.y);
			}
			Vector v = new Vector(sx, sy, sz);
			if (v.Length <= Globals.DefaultAreaEquality || !v.Normalize()) return null;
			return v;
		}

		/// <summary>
		/// The ECS of the path normal placed at the first point.
		/// </summary>
		public Matrix GetPlane()
		{
			Matrix m = new Matrix();
			m.ApplyECS2WCS(GetNormal() ?? new Vector(0, 0, 1));
			if (Count > 0) m.TranslateMatrix(this[0]);
			return m;
		}

		public bool Is2D(double equality)
		{
			Vector n = GetNormal();
			return n == null || Is2D(equality, n);
		}

		/// <summary>
		/// True if every point is within equality of the plane through the first point with planeNormal.
		/// </summary>
		public bool Is2D(double equality, Vector planeNormal)
		{
			if (Count < 3) return true;
			Vector n = new Vector(planeNormal);
			if (!n.Normalize()) return false;
			gPoint o = this[0];
			foreach (gPoint p in this)
			{
				double d = (p.x - o.x) * n.x + (p.y - o.y) * n.y + (p.z - o.z) * n.z;
				if (Math.Abs(d) > equality) return false;
			}
			return true;
		}

		/// <summary>
		/// Removes each point equal to the one before it (DefaultPointEquality).
		/// </summary>
		public void RemoveEqualPoints()
		{
			RemoveEqualPoints(Globals.DefaultPointEquality);
		}

		public void RemoveEqualPoints(double equality)
		{
			for (int i = Count - 1; i > 0; i--)
				if (this[i].AreEqual(this[i - 1], equality)) RemoveAt(i);
		}

		/// <summary>
		/// Removes the points that lie on the line of their neighbours; returns how many were removed.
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
				gPoint p0 = this[i - 1], p1 = this[i], p2 = this[i + 1];
				if (!p0.AreEqual(p2, equality) && Globals.distPointFromLine(p1, p0, p2, false) <= equality &&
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
		/// True if pt lies on a segment of the path (xy).
		/// </summary>
		public bool PointOnThis2d(gPoint pt)
		{
			for (int i = 1; i < Count; i++)
				if (Globals.PointOnLine(this[i - 1], this[i], pt)) return true;
			return false;
		}

		public bool PointOnPerigram(gPoint pt)
		{
			if (PointOnThis2d(pt)) return true;
			return Count > 2 && !IsClosed() && Globals.PointOnLine(this[Count - 1], this[0], pt);
		}

		/// <summary>
		/// True if pt lies on a segment of the path in 3d.
		/// </summary>
		public bool PointOnThis3d(gPoint pt)
		{
			for (int i = 1; i < Count; i++)
				if (Globals.PointOnLine3d(this[i - 1], this[i], pt, Globals.DefaultLinearEquality)) return true;
			return false;
		}

		/// <summary>
		/// True if pt is inside the closed xy polygon of the points (even-odd rule).
		/// </summary>
		public bool IsPointInside(gPoint pt)
		{
			int n = Count;
			if (n < 3) return false;
			bool inside = false;
			for (int i = 0, j = n - 1; i < n; j = i++)
			{
				gPoint pi = this[i], pj = this[j];
				if (((pi.y > pt.y) != (pj.y > pt.y)) &&
					(pt.x < (pj.x - pi.x) * (pt.y - pi.y) / (pj.y - pi.y) + pi.x))
					inside = !inside;
			}
			return inside;
		}

		/// <summary>
		/// The 2d distance along the path to the point of the path closest to pt.
		/// </summary>
		public double getDistAtPoint2d(gPoint pt)
		{
			double best = double.MaxValue, ret = 0.0, acum = 0.0;
			for (int i = 1; i < Count; i++)
			{
				gPoint p1 = this[i - 1], p2 = this[i];
				gPoint near = Globals.LineNearestTo(p1, p2, pt, true);
				double d = near.Distance2D(pt);
				if (d < best)
				{
					best = d;
					ret = acum + p1.Distance2D(near);
				}
				acum += p1.Distance2D(p2);
			}
			return ret;
		}

		/// <summary>
		/// The point at 2d distance dist along the path; null when dist is outside the path.
		/// </summary>
		public gPoint getPointAtDist2d(double dist)
		{
			if (Count == 0 || dist < -Globals.DefaultLinearEquality) return null;
			double acum = 0.0;
			for (int i = 1; i < Count; i++)
			{
				gPoint p1 = this[i - 1], p2 = this[i];
				double l = p1.Distance2D(p2);
				if (acum + l >= dist - Globals.DefaultLinearEquality)
				{
					double t = l == 0.0 ? 0.0 : Math.Max(0.0, Math.Min(1.0, (dist - acum) / l));
					return new gPoint(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t, p1.z + (p2.z - p1.z) * t);
				}
				acum += l;
			}
			return dist <= acum + Globals.DefaultLinearEquality ? new gPoint(this[Count - 1]) : null;
		}

		/// <summary>
		/// Inserts a point at the 2d distance param along the path; returns its index, or -1.
		/// An existing point at that place is not duplicated (its index is returned).
		/// </summary>
		public int InsertPointAtParam(double param)
		{
			if (Count < 2) return -1;
			double acum = 0.0;
			for (int i = 1; i < Count; i++)
			{
				double l = this[i - 1].Distance2D(this[i]);
				if (acum + l >= param - Globals.DefaultLinearEquality)
				{
					gPoint p = getPointAtDist2d(param);
					if (p == null) return -1;
					if (p.AreEqual(this[i - 1], Globals.DefaultPointEquality)) return i - 1;
					if (p.AreEqual(this[i], Globals.DefaultPointEquality)) return i;
					InsertAt(i, p);
					return i;
				}
				acum += l;
			}
			return -1;
		}

		/// <summary>
		/// Keeps only the part of the path between the 2d distances startparam and endparam.
		/// </summary>
		public void Trim(double startparam, double endparam)
		{
			if (Count < 2) return;
			if (startparam > endparam) { double t = startparam; startparam = endparam; endparam = t; }
			int ie = InsertPointAtParam(endparam);
			if (ie >= 0)
				while (Count > ie + 1) RemoveLast();
			int isp = InsertPointAtParam(startparam);
			if (isp > 0)
				for (int i = 0; i < isp; i++) RemoveAt(0);
		}

		/// <summary>
		/// Sorts the points by their 2d distance from origin.
		/// </summary>
		public void shortByPointOrigin2d(gPoint origin)
		{
			Sort(Comparer<gPoint>.Create((a, b) => a.Distance2D(origin).CompareTo(b.Distance2D(origin))));
		}

		public void shortByPointOrigin(gPoint origin)
		{
			Sort(Comparer<gPoint>.Create((a, b) => a.Distance3D(origin).CompareTo(b.Distance3D(origin))));
		}

		/// <summary>
		/// Adds to intPts the xy intersections of the segment p1-p2 with the segments of this path; true if any.
		/// </summary>
		public bool IntersectWith(gPoint p1, gPoint p2, ref gPoints intPts)
		{
			bool ret = false;
			if (intPts == null) intPts = new gPoints();
			for (int i = 1; i < Count; i++)
			{
				gPoint ip = new gPoint();
				if (Globals.IntersectionLL2D(p1, p2, this[i - 1], this[i], ip) != 0 &&
					Globals.PointOnLine(p1, p2, ip) && Globals.PointOnLine(this[i - 1], this[i], ip))
				{
					intPts.Add(ip);
					ret = true;
				}
			}
			return ret;
		}

		/// <summary>
		/// Adds to intPts the xy intersections of the segments of both paths; true if any.
		/// </summary>
		public bool IntersectWith(gPoints other, ref gPoints intPts)
		{
			bool ret = false;
			if (other == null) return false;
			for (int i = 1; i < other.Count; i++)
				ret = IntersectWith(other[i - 1], other[i], ref intPts) || ret;
			return ret;
		}

		/// <summary>
		/// Adds to intPts the xy intersections of this path with other. intType 0 keeps the crossings
		/// on both, 1 extends this path at its ends, 2 extends other, 3 extends both.
		/// </summary>
		public bool IntersectWith(gPoints other, ref gPoints intPts, int intType)
		{
			if (intPts == null) intPts = new gPoints();
			if (other == null) return false;
			bool ret = false;
			bool extThis = (intType & 1) != 0, extOther = (intType & 2) != 0;
			for (int i = 1; i < Count; i++)
				for (int j = 1; j < other.Count; j++)
				{
					gPoint a1 = this[i - 1], a2 = this[i], b1 = other[j - 1], b2 = other[j];
					gPoint ip = new gPoint();
					if (Globals.IntersectionLL2D(a1, a2, b1, b2, ip) == 0) continue;
					if (!OnSegment(a1, a2, ip, extThis && i == 1, extThis && i == Count - 1)) continue;
					if (!OnSegment(b1, b2, ip, extOther && j == 1, extOther && j == other.Count - 1)) continue;
					if (intPts.AddUnique(ip, Globals.DefaultPointEquality)) ret = true;
				}
			return ret;
		}

		static bool OnSegment(gPoint p1, gPoint p2, gPoint ip, bool extendStart, bool extendEnd)
		{
			double dx = p2.x - p1.x, dy = p2.y - p1.y, l2 = dx * dx + dy * dy;
			if (l2 == 0.0) return false;
			double t = ((ip.x - p1.x) * dx + (ip.y - p1.y) * dy) / l2, eps = 1e-9;
			return (extendStart || t >= -eps) && (extendEnd || t <= 1.0 + eps);
		}

		/// <summary>
		/// The convex outline (xy) of the points, counterclockwise and closed.
		/// </summary>
		public gPoints GetOutlineBoundary()
		{
			List<gPoint> pts = new List<gPoint>(this);
			pts.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
			gPoints hull = new gPoints();
			if (pts.Count < 3) { hull.AddRange(pts); return hull; }
			List<gPoint> h = new List<gPoint>();
			for (int pass = 0; pass < 2; pass++)
			{
				int start = h.Count;
				foreach (gPoint p in pts)
				{
					while (h.Count >= start + 2 && Globals.isLeft(h[h.Count - 2], h[h.Count - 1], p) <= 0) h.RemoveAt(h.Count - 1);
					h.Add(p);
				}
				h.RemoveAt(h.Count - 1);
				pts.Reverse();
			}
			foreach (gPoint p in h) hull.Add(new gPoint(p));
			if (hull.Count > 0) hull.Add(new gPoint(hull[0]));
			return hull;
		}

		/// <summary>
		/// The smallest circle (xy) holding all the points; false when there are none.
		/// </summary>
		public bool FindSmallestEnclosingCircle(ref gPoint center, ref double radius)
		{
			if (Count == 0) return false;
			gPoint c = new gPoint(this[0]);
			double r = 0.0, eps = 1e-12;
			for (int i = 1; i < Count; i++)
			{
				if (c.Distance2D(this[i]) <= r + eps) continue;
				c = new gPoint(this[i]); r = 0.0;
				for (int j = 0; j < i; j++)
				{
					if (c.Distance2D(this[j]) <= r + eps) continue;
					c = gPoint.MidPoint(this[i], this[j]); r = c.Distance2D(this[i]);
					for (int k = 0; k < j; k++)
					{
						if (c.Distance2D(this[k]) <= r + eps) continue;
						gPoint cc = new gPoint();
						if (Globals.getCircleCenFrom3Pts(this[i], this[j], this[k], cc)) { c = cc; r = c.Distance2D(this[i]); }
					}
				}
			}
			center = c;
			radius = r;
			return true;
		}

		/// <summary>
		/// The outline of a triangle strip: the even points forward, then the odd points backward.
		/// </summary>
		public static gPoints gPointsFromTriangleStrip(gPoints strip)
		{
			gPoints ret = new gPoints(strip.Count);
			for (int i = 0; i < strip.Count; i += 2) ret.Add(strip[i]);
			int last = strip.Count - 1;
			if (last % 2 == 0) last--;
			for (int i = last; i > 0; i -= 2) ret.Add(strip[i]);
			return ret;
		}
		#endregion

		#region triangulation
		/// <summary>
		/// Triangulates the points on the plane of normal and returns 3 point indexes per triangle.
		/// Scattered points give their Delaunay triangulation; a closed path keeps only the triangles
		/// inside it, and when those do not cover it (a concave outline) it is cut in ears instead.
		/// </summary>
		public Int32Array TriangulateIndex(Vector normal)
		{
			int n = Count;
			bool closed = n > 3 && IsClosed();
			if (closed) n--;
			Int32Array ret = new Int32Array();
			if (n < 3) return ret;
			Vector nrm = normal == null ? GetNormal() : new Vector(normal);
			if (nrm == null || !nrm.Normalize()) nrm = GetNormal() ?? new Vector(0, 0, 1);
			Matrix w2e = new Matrix();
			w2e.ApplyWCS2ECS(nrm);
			gPoints plane = new gPoints(n);
			for (int i = 0; i < n; i++) plane.Add(w2e.Transform(this[i]));

			Int32Array del = Delaunay(plane);
			if (!closed) return del;
			double area = 0.0;
			for (int i = 0; i + 2 < del.Count; i += 3)
			{
				gPoint a = plane[del[i]], b = plane[del[i + 1]], c = plane[del[i + 2]];
				gPoint m = new gPoint((a.x + b.x + c.x) / 3.0, (a.y + b.y + c.y) / 3.0, 0.0);
				if (!plane.IsPointInside(m)) continue;
				ret.AddItem(del[i]); ret.AddItem(del[i + 1]); ret.AddItem(del[i + 2]);
				area += Math.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2.0;
			}
			double full = Math.Abs(plane.Area());
			if (Math.Abs(area - full) <= Math.Max(Globals.DefaultAreaEquality, full * 1e-9)) return ret;
			return EarClip(plane);
		}

		/// <summary>
		/// Bowyer-Watson Delaunay triangulation of the xy of pts (equal points are used once).
		/// </summary>
		static Int32Array Delaunay(gPoints pts)
		{
			int n = pts.Count;
			Int32Array ret = new Int32Array();
			Box box = pts.GetBox();
			double size = Math.Max(box.Width, box.Height);
			if (size == 0.0) return ret;
			double eps = size * 1e-12;
			gPoint mid = box.MidPoint;
			// the work points: the input and the 3 corners of a triangle that holds them all
			gPoints wp = new gPoints(n + 3);
			for (int i = 0; i < n; i++) wp.Add(pts[i]);
			wp.Add(mid.x - 20.0 * size, mid.y - size, 0.0);
			wp.Add(mid.x, mid.y + 20.0 * size, 0.0);
			wp.Add(mid.x + 20.0 * size, mid.y - size, 0.0);
			Triangle super = new Triangle(n, n + 1, n + 2, eps, wp);
			vdArray<Triangle> tris = new vdArray<Triangle>();
			tris.AddItem(super);
			for (int i = 0; i < n; i++)
			{
				gPoint p = wp[i];
				bool dup = false;
				for (int k = 0; k < i; k++) if (wp[k].AreEqual(p, eps)) { dup = true; break; }
				if (dup) continue;
				vdArray<Edge> edges = new vdArray<Edge>();
				for (int t = tris.Count - 1; t >= 0; t--)
				{
					Triangle tr = tris[t];
					if (!tr.InCircle(eps, p.x, p.y)) continue;
					edges.AddItem(new Edge(tr.indexP1, tr.indexP2));
					edges.AddItem(new Edge(tr.indexP2, tr.indexP3));
					edges.AddItem(new Edge(tr.indexP3, tr.indexP1));
					tris.RemoveAt(t);
				}
				// an edge shared by two removed triangles is inside the hole
				for (int e1 = 0; e1 < edges.Count; e1++)
					for (int e2 = e1 + 1; e2 < edges.Count; e2++)
					{
						Edge a = edges[e1], b = edges[e2];
						if ((a.indexP1 == b.indexP2 && a.indexP2 == b.indexP1) || (a.indexP1 == b.indexP1 && a.indexP2 == b.indexP2))
						{
							a.marked = true; b.marked = true;
						}
					}
				foreach (Edge e in edges)
					if (!e.marked) tris.AddItem(new Triangle(e.indexP1, e.indexP2, i, eps, wp));
			}
			foreach (Triangle tr in tris)
			{
				if (tr.IsSupperTriangle(super)) continue;
				ret.AddItem(tr.indexP1); ret.AddItem(tr.indexP2); ret.AddItem(tr.indexP3);
			}
			return ret;
		}

		/// <summary>
		/// Ear clipping of the simple xy polygon pts.
		/// </summary>
		static Int32Array EarClip(gPoints p)
		{
			Int32Array ret = new Int32Array();
			int n = p.Count;
			List<int> idx = new List<int>(n);
			for (int i = 0; i < n; i++) idx.Add(i);
			if (p.Area() < 0.0) idx.Reverse();
			int guard = 0;
			while (idx.Count > 3 && guard < n * n)
			{
				guard++;
				bool clipped = false;
				for (int i = 0; i < idx.Count; i++)
				{
					int i0 = idx[(i + idx.Count - 1) % idx.Count], i1 = idx[i], i2 = idx[(i + 1) % idx.Count];
					double cross = (p[i1].x - p[i0].x) * (p[i2].y - p[i0].y) - (p[i1].y - p[i0].y) * (p[i2].x - p[i0].x);
					if (cross <= 0.0) continue;
					bool ear = true;
					foreach (int k in idx)
					{
						if (k == i0 || k == i1 || k == i2) continue;
						if (Globals.PointInTriangle(p[k], p[i0], p[i1], p[i2])) { ear = false; break; }
					}
					if (!ear) continue;
					ret.AddItem(i0); ret.AddItem(i1); ret.AddItem(i2);
					idx.RemoveAt(i);
					clipped = true;
					break;
				}
				// no ear left: the rest is degenerate (collinear points)
				if (!clipped) idx.RemoveAt(0);
			}
			if (idx.Count == 3)
			{
				double cross = (p[idx[1]].x - p[idx[0]].x) * (p[idx[2]].y - p[idx[0]].y) - (p[idx[1]].y - p[idx[0]].y) * (p[idx[2]].x - p[idx[0]].x);
				if (cross != 0.0) { ret.AddItem(idx[0]); ret.AddItem(idx[1]); ret.AddItem(idx[2]); }
			}
			return ret;
		}

		/// <summary>
		/// The triangles of TriangulateIndex.
		/// </summary>
		public gTriangles Triangulate(Vector normal)
		{
			gTriangles ret = new gTriangles();
			Int32Array idx = TriangulateIndex(normal);
			for (int i = 0; i + 2 < idx.Count; i += 3)
				ret.AddItem(new gTriangle(this[idx[i]], this[idx[i + 1]], this[idx[i + 2]]));
			return ret;
		}
		#endregion

		public int GetCompareHashCode()
		{
			if (Globals.CompareCollectionLimit > 0 && Count > Globals.CompareCollectionLimit) return 0;
			unchecked
			{
				int ret = 17;
				foreach (gPoint p in this) ret = ret * 31 + Globals.GetCompareHash(p);
				return ret;
			}
		}

		public override string ToString()
		{
			return Count.ToString() + " Items";
		}
	}
}
