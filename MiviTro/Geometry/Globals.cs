using System;

namespace MiviTro.Geometry
{
	/// <summary>
	/// Geometry constants, tolerances and the plane/space calculations the geometry classes share.
	/// Angles are in radians and measured counter clockwise from the x axis.
	/// </summary>
	public static class Globals
	{
		#region constants
		public const double PI = Math.PI;
		public const double Pi = Math.PI;
		public const double HalfPI = Math.PI / 2.0;
		public const double HALF_PI = Math.PI / 2.0;
		public const double TwoPI = Math.PI * 2.0;
		public const double TwoPai = Math.PI * 2.0;
		/// <summary>
		/// Degrees to radians factor.
		/// </summary>
		public const double CTDR = Math.PI / 180.0;
		#endregion

		#region tolerances
		public static double DefaultPointEquality = 1e-10;
		public static double DefaultLinearEquality = 1e-10;
		public static double DefaultAngularEquality = 1e-10;
		public static double DefaultVectorEquality = 1e-10;
		public static double DefaultBulgeEquality = 1e-10;
		public static double DefaultAreaEquality = 1e-10;
		public static double DefaultScaleEquality = 1e-10;
		public static double DefaultIntersectEquality = 1e-8;
		public static double DefaultPointOnPlaneEquality = 1e-8;
		public static double Default2DMatrixEquality = 1e-10;
		public static double DefaultCompareZEquality = 1e-10;
		/// <summary>
		/// Collections with more items than this hash to 0 in GetCompareHashCode; 0 or less turns the limit off.
		/// </summary>
		public static int CompareCollectionLimit = 10000;
		/// <summary>
		/// Decimal digits kept by GetCompareHash.
		/// </summary>
		public static int CompareDecimalPrecision = 6;
		/// <summary>
		/// Decimal digits the polygon clipper rounds its input coordinates to.
		/// </summary>
		public static int PolygonClipperPrecision = 10;
		/// <summary>
		/// When true an arc whose start and end angles are equal is a full circle.
		/// </summary>
		public static bool mEnableFullCircleArc = true;
		#endregion

		#region comparisons
		public static bool AreEqual(this double d1, double d2, double equality)
		{
			return Math.Abs(d1 - d2) <= equality;
		}

		public static bool AreEqual(this double d1, double d2)
		{
			return AreEqual(d1, d2, DefaultLinearEquality);
		}

		public static bool AreEqualLength(double d1, double d2)
		{
			return AreEqual(d1, d2, DefaultLinearEquality);
		}

		public static bool AreEqualScale(double d1, double d2)
		{
			return AreEqual(d1, d2, DefaultScaleEquality);
		}

		/// <summary>
		/// True if the angles point the same way (2PI apart angles are equal).
		/// </summary>
		public static bool AreEqualAngle(double a1, double a2)
		{
			double d = FixAngle(a1 - a2);
			return d <= DefaultAngularEquality || TwoPI - d <= DefaultAngularEquality;
		}

		public static bool AreEqualPoint(gPoint p1, gPoint p2)
		{
			return p1.AreEqual(p2, DefaultPointEquality);
		}

		/// <summary>
		/// True when both pixel coordinates differ by no more than equality.
		/// </summary>
		public static bool AreEqual(System.Drawing.Point p1, System.Drawing.Point p2, double equality)
		{
			return Math.Abs(p1.X - p2.X) <= equality && Math.Abs(p1.Y - p2.Y) <= equality;
		}

		/// <summary>
		/// True when both pixel points are the same.
		/// </summary>
		public static bool AreEqual(System.Drawing.Point p1, System.Drawing.Point p2)
		{
			return AreEqual(p1, p2, 0.0);
		}

		/// <summary>
		/// A hash of the point rounded to CompareDecimalPrecision digits, so nearly equal points hash alike.
		/// </summary>
		public static int GetCompareHash(this gPoint p)
		{
			unchecked
			{
				int h = 17;
				h = h * 23 + Math.Round(p.x, CompareDecimalPrecision).GetHashCode();
				h = h * 23 + Math.Round(p.y, CompareDecimalPrecision).GetHashCode();
				h = h * 23 + Math.Round(p.z, CompareDecimalPrecision).GetHashCode();
				return h;
			}
		}
		#endregion

		#region angles
		public static double DegreesToRadians(double degrees) { return degrees * CTDR; }

		public static double RadiansToDegrees(double rads) { return rads / CTDR; }

		/// <summary>
		/// Sin that gives exact 0 and ±1 at the multiples of PI/2.
		/// </summary>
		public static double Sin(double angle)
		{
			double s = Math.Sin(angle);
			if (Math.Abs(s) < 1e-15) return 0.0;
			if (Math.Abs(Math.Abs(s) - 1.0) < 1e-15) return Math.Sign(s);
			return s;
		}

		public static double Cos(double angle)
		{
			double c = Math.Cos(angle);
			if (Math.Abs(c) < 1e-15) return 0.0;
			if (Math.Abs(Math.Abs(c) - 1.0) < 1e-15) return Math.Sign(c);
			return c;
		}

		/// <summary>
		/// The angle brought into [0, 2PI).
		/// </summary>
		public static double FixAngle(double angle)
		{
			if (double.IsNaN(angle) || double.IsInfinity(angle)) return angle;
			angle = angle % TwoPI;
			if (angle < 0.0) angle += TwoPI;
			if (angle >= TwoPI) angle -= TwoPI;
			return angle;
		}

		/// <summary>
		/// The angle brought into [0, 2PI); with snapToZero an angle within equality of 2PI becomes 0.
		/// </summary>
		public static double FixAngle(double angle, double equality, bool snapToZero)
		{
			angle = FixAngle(angle);
			if (snapToZero && (TwoPI - angle <= equality || angle <= equality)) return 0.0;
			return angle;
		}

		/// <summary>
		/// The xy angle of the direction from p1 to p2, in [0, 2PI).
		/// </summary>
		public static double GetAngle(gPoint p1, gPoint p2)
		{
			return FixAngle(Math.Atan2(p2.y - p1.y, p2.x - p1.x));
		}

		/// <summary>
		/// The counter clockwise angle at center from the direction of p1 to the direction of p2, in [0, 2PI).
		/// </summary>
		public static double IncludedAngle(gPoint p1, gPoint center, gPoint p2)
		{
			return FixAngle(GetAngle(center, p2) - GetAngle(center, p1));
		}
		#endregion

		#region points and lines
		/// <summary>
		/// The point of the line p1-p2 closest to pt; with bounded the point is kept on the segment.
		/// </summary>
		public static gPoint LineNearestTo(gPoint p1, gPoint p2, gPoint pt, bool bounded)
		{
			return LineNearestTo(p1, p2, pt, bounded, false);
		}

		/// <summary>
		/// As LineNearestTo; with use2d the z is ignored in the search and the result takes the line z there.
		/// </summary>
		/// <summary>
		/// As the 5-argument form; with keepZ the result takes the z of pt.
		/// </summary>
		public static gPoint LineNearestTo(gPoint p1, gPoint p2, gPoint pt, bool bounded, bool use2d, bool keepZ)
		{
			gPoint ret = LineNearestTo(p1, p2, pt, bounded, use2d);
			if (keepZ) ret.z = pt.z;
			return ret;
		}

		/// <summary>
		/// An object to lock on while the shared static state below is changed.
		/// </summary>
		public static readonly object ThreadSafeStaticObject = new object();

		/// <summary>
		/// The view matrix the intersection snaps are computed in (null: world).
		/// </summary>
		public static Matrix IntersectionViewMatrix { get; set; }

		public static bool AreEqualAngle(double a1, double a2, double equality)
		{
			double d = FixAngle(a1 - a2);
			return d <= equality || TwoPI - d <= equality;
		}

		public static bool PointOnLine3d(gPoint p1, gPoint p2, gPoint pt)
		{
			return PointOnLine3d(p1, p2, pt, DefaultPointEquality);
		}

		/// <summary>
		/// Where pt lies from the line p1 to p2 in xy: positive on the left, negative on the right, 0 on it.
		/// </summary>
		public static double isLeft(gPoint p1, gPoint p2, gPoint pt)
		{
			return (p2.x - p1.x) * (pt.y - p1.y) - (pt.x - p1.x) * (p2.y - p1.y);
		}

		/// <summary>
		/// The signed distance of p from the plane through planePoint with normal.
		/// </summary>
		public static double DistancePointToPlane(gPoint p, Vector normal, gPoint planePoint)
		{
			double len = normal.Length;
			if (len == 0.0) return 0.0;
			return ((p.x - planePoint.x) * normal.x + (p.y - planePoint.y) * normal.y + (p.z - planePoint.z) * normal.z) / len;
		}

		/// <summary>
		/// True if pt lies (within equality) on the plane of the triangle and inside it; ecs is not used.
		/// </summary>
		public static bool PointInTriangle3D(gPoint pt, gPoint p1, gPoint p2, gPoint p3, double equality, Vector normal, Matrix ecs)
		{
			Vector n = (normal != null && normal.Length > 0) ? normal : Vector.NormalVector(p1, p2, p3);
			if (n == null || n.Length == 0.0) return false;
			if (Math.Abs(DistancePointToPlane(pt, n, p1)) > equality) return false;
			gPoint[] v = { p1, p2, p3 };
			for (int i = 0; i < 3; i++)
			{
				gPoint a = v[i], b = v[(i + 1) % 3];
				Vector e = new Vector(b.x - a.x, b.y - a.y, b.z - a.z);
				Vector c = Vector.CrossProduct(e, new Vector(pt.x - a.x, pt.y - a.y, pt.z - a.z));
				if (c.Dot(n) < -equality * e.Length) return false;
			}
			return true;
		}

		/// <summary>
		/// The xy intersection of the segments p1-p2 and p3-p4 into result; false when they do not cross.
		/// </summary>
		public static bool IntersOnBoth2D(gPoint p1, gPoint p2, gPoint p3, gPoint p4, gPoint result)
		{
			gPoint ip = new gPoint();
			if (IntersectionLL2D(p1, p2, p3, p4, ip) == 0) return false;
			if (!PointOnLine(p1, p2, ip, DefaultIntersectEquality) || !PointOnLine(p3, p4, ip, DefaultIntersectEquality)) return false;
			result.CopyFrom(ip);
			return true;
		}

		/// <summary>
		/// The xy intersections of the line through p1, p2 with the ellipse of semi axes a (x) and b (y)
		/// around the origin; returns how many (0, 1 or 2).
		/// </summary>
		public static int IntersectionLE2D(gPoint p1, gPoint p2, double a, double b, gPoint ip1, gPoint ip2)
		{
			if (a == 0.0 || b == 0.0) return 0;
			double dx = p2.x - p1.x, dy = p2.y - p1.y;
			double A = dx * dx / (a * a) + dy * dy / (b * b);
			double B = 2.0 * (p1.x * dx / (a * a) + p1.y * dy / (b * b));
			double C = p1.x * p1.x / (a * a) + p1.y * p1.y / (b * b) - 1.0;
			if (A == 0.0) return 0;
			double disc = B * B - 4.0 * A * C;
			if (disc < 0.0) return 0;
			double sq = Math.Sqrt(disc);
			double t1 = (-B - sq) / (2.0 * A), t2 = (-B + sq) / (2.0 * A);
			ip1.SetValue(p1.x + dx * t1, p1.y + dy * t1, p1.z + (p2.z - p1.z) * t1);
			ip2.SetValue(p1.x + dx * t2, p1.y + dy * t2, p1.z + (p2.z - p1.z) * t2);
			return disc == 0.0 ? 1 : 2;
		}

		/// <summary>
		/// True if pt (on the ellipse of semi axes a, b around the origin) lies on its arc from
		/// startAngle to endAngle (eccentric angles, counterclockwise; equal angles: the whole ellipse).
		/// </summary>
		public static bool PointOnEllipticArc(double a, double b, double startAngle, double endAngle, gPoint pt)
		{
			if (AreEqualAngle(startAngle, endAngle, DefaultAngularEquality)) return true;
			double t = Math.Atan2(b == 0 ? 0 : pt.y / b, a == 0 ? 0 : pt.x / a);
			double sweep = FixAngle(endAngle - startAngle);
			return FixAngle(t - startAngle) <= sweep + DefaultAngularEquality;
		}

		public static int GetCompareHashAngle(double angle, int decimals)
		{
			return GetCompareHash(FixAngle(angle), decimals);
		}

		/// <summary>
		/// numPoints+1 points of a helix around the z axis from startAngle: the radius goes from
		/// baseRadius to topRadius and z from 0 to height over the turns.
		/// </summary>
		public static gPoints GetHelixSamplePoints(int numPoints, double baseRadius, double topRadius, double height, double turns, bool clockwise, double startAngle)
		{
			gPoints pts = new gPoints(numPoints + 1);
			if (numPoints < 1) numPoints = 1;
			for (int i = 0; i <= numPoints; i++)
			{
				double f = (double)i / numPoints;
				double ang = startAngle + (clockwise ? -1.0 : 1.0) * TwoPI * turns * f;
				double r = baseRadius + (topRadius - baseRadius) * f;
				pts.Add(new gPoint(r * Math.Cos(ang), r * Math.Sin(ang), height * f));
			}
			return pts;
		}

		/// <summary>The angle (0 to 2PI) of the direction x, y.</summary>
		public static double getAngleDir(double x, double y)
		{
			return FixAngle(Math.Atan2(y, x));
		}

		/// <summary>The xy area of the triangle (positive when counterclockwise).</summary>
		public static double GetAreaFrom3Pts(gPoint p1, gPoint p2, gPoint p3)
		{
			return isLeft(p1, p2, p3) / 2.0;
		}

		public static int GetCompareHash(Matrix m)
		{
			int hash = 17;
			foreach (double v in new double[] { m.A00, m.A01, m.A02, m.A03, m.A10, m.A11, m.A12, m.A13, m.A20, m.A21, m.A22, m.A23, m.A30, m.A31, m.A32, m.A33 })
				hash = hash * 23 + GetCompareHash(v, -1);
			return hash;
		}

		public static int GetCompareHash(double value, int decimals)
		{
			return Math.Round(value, decimals < 0 ? CompareDecimalPrecision : decimals).GetHashCode();
		}

		/// <summary>A hash of the value rounded to CompareDecimalPrecision digits.</summary>
		public static int GetCompareHash(this double value)
		{
			return GetCompareHash(value, -1);
		}

		/// <summary>A hash of the angle made 0..2pi first, so angles that FixAngle treats as the same hash alike.</summary>
		public static int GetCompareHashAngle(this double angle)
		{
			return GetCompareHash(FixAngle(angle), -1);
		}

		public static gPoint LineNearestTo(gPoint p1, gPoint p2, gPoint pt, bool bounded, bool use2d)
		{
			double dx = p2.x - p1.x, dy = p2.y - p1.y, dz = use2d ? 0.0 : p2.z - p1.z;
			double l2 = dx * dx + dy * dy + dz * dz;
			if (l2 == 0.0) return new gPoint(p1);
			double t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy + (use2d ? 0.0 : (pt.z - p1.z) * dz)) / l2;
			if (bounded) t = Math.Max(0.0, Math.Min(1.0, t));
			return new gPoint(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t, p1.z + (p2.z - p1.z) * t);
		}

		/// <summary>
		/// The distance of pt from the whole line through p1 and p2 (past the points too); with use2d measured in xy.
		/// </summary>
		public static double distPointFromLine(gPoint pt, gPoint p1, gPoint p2, bool use2d)
		{
			gPoint nearest = LineNearestTo(p1, p2, pt, false, use2d);
			return use2d ? nearest.Distance2D(pt) : nearest.Distance3D(pt);
		}

		/// <summary>
		/// True if pt lies on the xy segment p1-p2 (within DefaultLinearEquality).
		/// </summary>
		public static bool PointOnLine(gPoint p1, gPoint p2, gPoint pt)
		{
			return LineNearestTo(p1, p2, pt, true, true).Distance2D(pt) <= Math.Max(DefaultLinearEquality, DefaultIntersectEquality);
		}

		/// <summary>
		/// True if pt lies on the xy segment p1-p2 within equality.
		/// </summary>
		public static bool PointOnLine(gPoint p1, gPoint p2, gPoint pt, double equality)
		{
			return LineNearestTo(p1, p2, pt, true, true).Distance2D(pt) <= equality;
		}

		/// <summary>
		/// True if pt lies on the 3d segment p1-p2 within equality.
		/// </summary>
		public static bool PointOnLine3d(gPoint p1, gPoint p2, gPoint pt, double equality)
		{
			return LineNearestTo(p1, p2, pt, true).Distance3D(pt) <= equality;
		}

		/// <summary>
		/// True if pt is at distance rad from center and its angle is in the counter clockwise arc from sa to ea.
		/// </summary>
		public static bool PointOnArc(gPoint center, double rad, double sa, double ea, gPoint pt)
		{
			double eq = Math.Max(DefaultLinearEquality, DefaultIntersectEquality);
			if (Math.Abs(center.Distance2D(pt) - rad) > eq) return false;
			double sweep = FixAngle(ea - sa);
			if (sweep == 0.0 && mEnableFullCircleArc) return true;
			double a = FixAngle(GetAngle(center, pt) - sa);
			double angeq = rad > 0.0 ? eq / rad : DefaultAngularEquality;
			return a <= sweep + angeq || TwoPI - a <= angeq;
		}

		/// <summary>
		/// Sets pt.z to the z of the line p1-p2 at the xy of pt.
		/// </summary>
		public static double getLineZatXY(gPoint p1, gPoint p2, gPoint pt)
		{
			double dx = p2.x - p1.x, dy = p2.y - p1.y;
			double l2 = dx * dx + dy * dy;
			if (l2 == 0.0) { pt.z = p1.z; return pt.z; }
			double t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy) / l2;
			pt.z = p1.z + (p2.z - p1.z) * t;
			return pt.z;
		}

		/// <summary>
		/// The point with the xy of p on the plane z of the system m (m maps that system to the world).
		/// </summary>
		public static gPoint getPlaneZatXY(Matrix m, gPoint p, double z)
		{
			gPoint o = m.Transform(0, 0, z);
			Vector n = m.Zdir;
			if (AreEqual(n.z, 0.0, DefaultVectorEquality)) return new gPoint(p);
			double zz = o.z - (n.x * (p.x - o.x) + n.y * (p.y - o.y)) / n.z;
			return new gPoint(p.x, p.y, zz);
		}

		/// <summary>
		/// The xy intersection of the lines p1-p2 and p3-p4 (z from the first line) in result;
		/// returns 0 for parallel lines, else 1.
		/// </summary>
		public static int IntersectionLL2D(gPoint p1, gPoint p2, gPoint p3, gPoint p4, gPoint result)
		{
			double d1x = p2.x - p1.x, d1y = p2.y - p1.y, d2x = p4.x - p3.x, d2y = p4.y - p3.y;
			double den = d1x * d2y - d1y * d2x;
			double l = Math.Sqrt((d1x * d1x + d1y * d1y) * (d2x * d2x + d2y * d2y));
			if (l == 0.0 || Math.Abs(den) <= l * 1e-12) return 0;
			double t = ((p3.x - p1.x) * d2y - (p3.y - p1.y) * d2x) / den;
			result.SetValue(p1.x + d1x * t, p1.y + d1y * t, p1.z + (p2.z - p1.z) * t);
			return 1;
		}

		/// <summary>
		/// The xy intersections of the line p1-p2 with the circle; returns how many (0, 1 for a tangent, 2).
		/// </summary>
		public static int IntersectionLC2D(gPoint p1, gPoint p2, gPoint center, double rad, gPoint ip1, gPoint ip2)
		{
			gPoint foot = LineNearestTo(p1, p2, center, false, true);
			double d = foot.Distance2D(center);
			double eq = Math.Max(DefaultLinearEquality, DefaultIntersectEquality);
			if (d > rad + eq) return 0;
			double l = p1.Distance2D(p2);
			if (l == 0.0) return 0;
			if (Math.Abs(d - rad) <= eq)
			{
				ip1.SetValue(foot.x, foot.y, foot.z);
				ip2.SetValue(foot.x, foot.y, foot.z);
				return 1;
			}
			double h = Math.Sqrt(rad * rad - d * d);
			double ux = (p2.x - p1.x) / l, uy = (p2.y - p1.y) / l;
			ip1.SetValue(foot.x - ux * h, foot.y - uy * h, foot.z);
			ip2.SetValue(foot.x + ux * h, foot.y + uy * h, foot.z);
			getLineZatXY(p1, p2, ip1);
			getLineZatXY(p1, p2, ip2);
			return 2;
		}

		/// <summary>
		/// The xy intersections of two circles; returns how many (0, 1 for tangent circles, 2).
		/// </summary>
		public static int IntersectionCC2D(gPoint c1, double r1, gPoint c2, double r2, gPoint ip1, gPoint ip2)
		{
			double d = c1.Distance2D(c2);
			double eq = Math.Max(DefaultLinearEquality, DefaultIntersectEquality);
			if (d <= eq) return 0;
			if (d > r1 + r2 + eq || d < Math.Abs(r1 - r2) - eq) return 0;
			double a = (r1 * r1 - r2 * r2 + d * d) / (2.0 * d);
			double h2 = r1 * r1 - a * a;
			double ux = (c2.x - c1.x) / d, uy = (c2.y - c1.y) / d;
			double mx = c1.x + ux * a, my = c1.y + uy * a;
			if (h2 <= eq * Math.Max(1.0, r1) || Math.Abs(d - (r1 + r2)) <= eq || Math.Abs(d - Math.Abs(r1 - r2)) <= eq)
			{
				ip1.SetValue(mx, my, c1.z);
				ip2.SetValue(mx, my, c1.z);
				return 1;
			}
			double h = Math.Sqrt(h2);
			ip1.SetValue(mx - uy * h, my + ux * h, c1.z);
			ip2.SetValue(mx + uy * h, my - ux * h, c1.z);
			return 2;
		}

		/// <summary>
		/// The point of the 3d line p1-p2 closest to the line p3-p4 (their intersection when they meet);
		/// returns 0 for parallel lines, else 1.
		/// </summary>
		public static int IntersectionLL3D(gPoint p1, gPoint p2, gPoint p3, gPoint p4, gPoint result)
		{
			Vector u = new Vector(p2 - p1), v = new Vector(p4 - p3), w = new Vector(p1 - p3);
			double a = u.Dot(u), b = u.Dot(v), c = v.Dot(v), d = u.Dot(w), e = v.Dot(w);
			double den = a * c - b * b;
			if (a == 0.0 || c == 0.0 || Math.Abs(den) <= 1e-12 * a * c) return 0;
			double s = (b * e - c * d) / den;
			result.SetValue(p1.x + u.x * s, p1.y + u.y * s, p1.z + u.z * s);
			return 1;
		}

		/// <summary>
		/// The intersection of the segment p1-p2 with a plane: 1 if the segment crosses it between its ends,
		/// 2 if only its extension does, 3 if the segment lies on the plane, 0 if parallel.
		/// </summary>
		public static int Intersection3DSegmentPlane(gPoint p1, gPoint p2, Vector planeNormal, gPoint planePoint, out gPoint pint)
		{
			return Intersection3DSegmentPlane(p1, p2, planeNormal, planePoint, true, out pint);
		}

		/// <summary>
		/// As above; when bounded is false the whole line counts, so any crossing gives 1.
		/// </summary>
		public static int Intersection3DSegmentPlane(gPoint p1, gPoint p2, Vector planeNormal, gPoint planePoint, bool bounded, out gPoint pint)
		{
			pint = new gPoint();
			Vector n = new Vector(planeNormal);
			if (!n.Normalize()) return 0;
			double d1 = (p1.x - planePoint.x) * n.x + (p1.y - planePoint.y) * n.y + (p1.z - planePoint.z) * n.z;
			double d2 = (p2.x - planePoint.x) * n.x + (p2.y - planePoint.y) * n.y + (p2.z - planePoint.z) * n.z;
			double eq = DefaultPointOnPlaneEquality;
			if (Math.Abs(d1) <= eq && Math.Abs(d2) <= eq) { pint.CopyFrom(p1); return 3; }
			if (d1 == d2) return 0;
			double t = d1 / (d1 - d2);
			pint.SetValue(p1.x + (p2.x - p1.x) * t, p1.y + (p2.y - p1.y) * t, p1.z + (p2.z - p1.z) * t);
			if (!bounded) return 1;
			if (Math.Abs(d1) > eq && Math.Abs(d2) > eq && t > 0.0 && t < 1.0) return 1;
			return 2;
		}

		/// <summary>
		/// The segment where a plane cuts the triangle p1,p2,p3: returns 1 and its ends, else 0.
		/// </summary>
		public static int Intersection3DTrianglePlane(gPoint p1, gPoint p2, gPoint p3, Vector planeNormal, gPoint planePoint, out gPoint o1, out gPoint o2)
		{
			o1 = null; o2 = null;
			Vector n = new Vector(planeNormal);
			if (!n.Normalize()) return 0;
			gPoint[] p = new gPoint[] { p1, p2, p3 };
			double[] d = new double[3];
			double eq = DefaultPointOnPlaneEquality;
			for (int i = 0; i < 3; i++)
			{
				d[i] = (p[i].x - planePoint.x) * n.x + (p[i].y - planePoint.y) * n.y + (p[i].z - planePoint.z) * n.z;
				if (Math.Abs(d[i]) <= eq) d[i] = 0.0;
			}
			gPoints found = new gPoints();
			for (int i = 0; i < 3; i++)
			{
				int j = (i + 1) % 3;
				if (d[i] == 0.0) found.AddUnique(new gPoint(p[i]), eq);
				if (d[i] * d[j] < 0.0)
				{
					double t = d[i] / (d[i] - d[j]);
					found.AddUnique(new gPoint(p[i].x + (p[j].x - p[i].x) * t, p[i].y + (p[j].y - p[i].y) * t, p[i].z + (p[j].z - p[i].z) * t), eq);
				}
			}
			if (found.Count != 2) return 0;
			o1 = found[0]; o2 = found[1];
			return 1;
		}
		#endregion

		#region triangles and circles
		/// <summary>
		/// True if the xy of pt is inside or on the triangle a,b,c.
		/// </summary>
		public static bool PointInTriangle(gPoint pt, gPoint a, gPoint b, gPoint c)
		{
			double d1 = (pt.x - b.x) * (a.y - b.y) - (a.x - b.x) * (pt.y - b.y);
			double d2 = (pt.x - c.x) * (b.y - c.y) - (b.x - c.x) * (pt.y - c.y);
			double d3 = (pt.x - a.x) * (c.y - a.y) - (c.x - a.x) * (pt.y - a.y);
			bool neg = d1 < 0 || d2 < 0 || d3 < 0;
			bool pos = d1 > 0 || d2 > 0 || d3 > 0;
			return !(neg && pos);
		}

		/// <summary>
		/// The z of the triangle plane at the xy of pt (in z); returns true if pt is inside the triangle.
		/// </summary>
		public static bool InterpolatePointInTriangle(gPoint pt, gPoint p1, gPoint p2, gPoint p3, ref double z)
		{
			z = InterpolatePointInTriangle(pt, p1, p2, p3);
			return PointInTriangle(pt, p1, p2, p3);
		}

		public static double InterpolatePointInTriangle(gPoint pt, gPoint p1, gPoint p2, gPoint p3)
		{
			Vector n = new Vector(p1, p2);
			n.Cross(new Vector(p1, p3));
			if (n.z == 0.0) return p1.z;
			return p1.z - (n.x * (pt.x - p1.x) + n.y * (pt.y - p1.y)) / n.z;
		}

		/// <summary>The center of the circle through the 3 points; p1 (a circle of radius 0) when they are on a line, as its callers take a point.</summary>
		public static gPoint getCircleCenFrom3Pts(gPoint p1, gPoint p2, gPoint p3)
		{
			gPoint c = new gPoint(p1);
			getCircleCenFrom3Pts(p1, p2, p3, c);
			return c;
		}

		/// <summary>
		/// The center of the circle through three xy points; false if they are on a line.
		/// </summary>
		public static bool getCircleCenFrom3Pts(gPoint p1, gPoint p2, gPoint p3, gPoint center)
		{
			double ax = p2.x - p1.x, ay = p2.y - p1.y, bx = p3.x - p1.x, by = p3.y - p1.y;
			double d = 2.0 * (ax * by - ay * bx);
			if (Math.Abs(d) <= 1e-14 * (ax * ax + ay * ay + bx * bx + by * by)) return false;
			double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by;
			center.SetValue(p1.x + (by * a2 - ay * b2) / d, p1.y + (ax * b2 - bx * a2) / d, p1.z);
			return true;
		}

		/// <summary>
		/// The arc from sp to ep through mp: center, radius and the counter clockwise start/end angles.
		/// </summary>
		public static bool ArcFrom3Points(gPoint sp, gPoint ep, gPoint mp, out gPoint center, out double rad, out double sa, out double ea)
		{
			center = new gPoint();
			rad = 0.0; sa = 0.0; ea = 0.0;
			if (!getCircleCenFrom3Pts(sp, mp, ep, center)) return false;
			rad = center.Distance2D(sp);
			double a1 = GetAngle(center, sp), a2 = GetAngle(center, ep), am = GetAngle(center, mp);
			if (FixAngle(am - a1) <= FixAngle(a2 - a1)) { sa = a1; ea = a2; }
			else { sa = a2; ea = a1; }
			return true;
		}

		/// <summary>
		/// The arc of the segment from v1 with v1.Bulge to p2: center, radius and the counter clockwise
		/// start/end angles (for a negative bulge the arc runs from p2 to v1). False for no bulge or equal points.
		/// </summary>
		public static bool Bulge2Arc(Vertex v1, gPoint p2, out gPoint center, out double rad, out double sa, out double ea)
		{
			center = new gPoint();
			rad = 0.0; sa = 0.0; ea = 0.0;
			double b = v1.Bulge;
			double c = v1.Distance2D(p2);
			if (b == 0.0 || c == 0.0) return false;
			double ux = (p2.x - v1.x) / c, uy = (p2.y - v1.y) / c;
			double off = c * (1.0 - b * b) / (4.0 * b);
			center.SetValue((v1.x + p2.x) / 2.0 - uy * off, (v1.y + p2.y) / 2.0 + ux * off, v1.z);
			rad = c * (1.0 + b * b) / (4.0 * Math.Abs(b));
			if (b > 0.0) { sa = GetAngle(center, v1); ea = GetAngle(center, p2); }
			else { sa = GetAngle(center, p2); ea = GetAngle(center, v1); }
			return true;
		}

		/// <summary>
		/// The (positive) bulge of the counter clockwise arc from sa to ea.
		/// </summary>
		public static double Arc2Bulge(gPoint center, double rad, double sa, double ea)
		{
			return Math.Tan(FixAngle(ea - sa) / 4.0);
		}

		/// <summary>
		/// How many segments draw an arc of radius rad and sweep so that no chord is further than
		/// pixelSize from it; at most curveResolution when that is positive, at least 1.
		/// </summary>
		public static int getArcNumSegments(int curveResolution, double pixelSize, double rad, double sweep)
		{
			sweep = Math.Abs(sweep);
			if (sweep == 0.0) sweep = TwoPI;
			int n;
			if (pixelSize <= 0.0 || rad <= pixelSize) n = curveResolution > 0 ? curveResolution : 16;
			else
			{
				double step = 2.0 * Math.Acos(1.0 - pixelSize / rad);
				n = (int)Math.Ceiling(sweep / step);
				if (curveResolution > 0) n = Math.Min(n, curveResolution);
			}
			return Math.Max(n, 1);
		}

		/// <summary>
		/// n points on the circle of radius rad about the origin from angle sa towards ea
		/// (counter clockwise), the end point excluded.
		/// </summary>
		public static gPoints GetArcSamplePoints(int n, double rad, double sa, double ea)
		{
			gPoints ret = new gPoints(n + 1);
			double sweep = FixAngle(ea - sa);
			if (sweep == 0.0) sweep = TwoPI;
			if (n < 1) n = 1;
			double step = sweep / n;
			for (int i = 0; i < n; i++) ret.Add(new gPoint(rad * Math.Cos(sa + step * i), rad * Math.Sin(sa + step * i), 0.0));
			return ret;
		}
		#endregion
	}
}
