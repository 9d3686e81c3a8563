using System;

namespace MiviTro.Geometry
{
    public static class Fillet
    {
		/// <summary>
		/// 2D cross product sign: positive when pt lies left of the directed line p1-&gt;p2,
		/// negative when it lies right, and 0 when it is collinear. For p1=(0,0), p2=(1,0),
		/// pt=(0,1) it gives 1.
		/// </summary>
		private static double isLeft(gPoint p1, gPoint p2, gPoint pt)
		{
			return ((p2.x - p1.x) * (pt.y - p1.y) - (pt.x - p1.x) * (p2.y - p1.y));
		}
    	#region : Line Arc
		/// <summary>
		/// Dos a fillet between a arc and a line
		/// </summary>
		/// <param name="filletRad">Fillet radius</param>
		/// <param name="lP1">Line start point, his value changes after execution</param>
		/// <param name="lP2">Line end point, his value changes after execution</param>
		/// <param name="aCenter">Arc center point</param>
		/// <param name="aRad">Arc radius</param>
		/// <param name="aSagle">Arc start angle</param>
		/// <param name="aEangle">Arc end angle</param>
		/// <param name="ptOnLine">A point on the line. It's used to select the proper side if there are more than 1 fillet possible</param>
		/// <param name="ptOnArc">A point on the arc. It's used to select the proper side if there are more than 1 fillet possible</param>
		/// <param name="newCenter">The new created fillet center point</param>
		/// <param name="newRadius">The new created fillet radius</param>
		/// <param name="newStartAngle">The new created fillet start angle</param>
		/// <param name="newEndAngle">The new created fillet end angle</param>
		/// <returns>True if sucessfull else flase in case of any error</returns>
		public static bool FilletLineArc(double filletRad, ref gPoint lP1, ref gPoint lP2, gPoint aCenter, double aRad,
										  ref double aSagle, ref double aEangle, gPoint ptOnLine, gPoint ptOnArc,
										  out gPoint newCenter, out double newRadius, out double newStartAngle,
										  out double newEndAngle)
		{
			newCenter = null;
			newRadius = 0d;
			newStartAngle = 0d;
			newEndAngle = 0d;
			// Arc endpoints, used to detect when a pick point sits on an arc end.
			gPoint P1 = gPoint.Polar(aCenter, aSagle, aRad);
			gPoint P2 = gPoint.Polar(aCenter, aEangle, aRad);
			//Middle angle of the arc
			double filletAngle = Globals.FixAngle(Globals.IncludedAngle(P1, aCenter, P2)/2 + aSagle);
			//Middle point of the arc, used as a fallback point on the arc
			gPoint arc3PtCand = gPoint.Polar(aCenter, filletAngle, aRad);
			gPoint lineArcPt = new gPoint();
			gPoint altSolution = new gPoint();
			// Prefer the second line/circle intersection when it lies on both the arc and the
			// segment, so the corner being rounded is the one actually touched.
			int interpoints = Globals.IntersectionLC2D(lP1, lP2, aCenter, aRad, lineArcPt, altSolution);
			//intersection with two points
			if (interpoints == 2 && Globals.PointOnArc(aCenter, aRad, aSagle, aEangle, altSolution) && 
				Globals.PointOnLine(lP1, lP2, altSolution))
				lineArcPt = altSolution;
			// A pick point that sits at the corner cannot choose a side. It is allowed only when
			// it is also a line endpoint, in which case the line midpoint stands in for it.
			if (lineArcPt.AreEqual(ptOnLine, 1e-8))
			{
				if (ptOnLine.AreEqual(lP1, 1e-8) || ptOnLine.AreEqual(lP2, 1e-8))
				{
					//Create a temp ptOnLine just for the moment
					ptOnLine = gPoint.MidPoint(lP1, lP2);
				}
				else
					return false;
			}
			if (lineArcPt.AreEqual(ptOnArc, 1e-8))
			{
				if (ptOnArc.AreEqual(P1, 1e-8) || ptOnArc.AreEqual(P2, 1e-8))
				{
					//Create a temp ptOnArc just for the moment
					ptOnArc = arc3PtCand;
				}
				else
					return false;
			}
			double lineAngle = Globals.GetAngle(lP1, lP2);
			// Build a perpendicular to the line through ptOnArc; its foot on the line gives the
			// side of the line where the arc lies.
			gPoint arcCross = gPoint.Polar(ptOnArc, lineAngle + Globals.HalfPI, 1);
			gPoint arcLine = new gPoint();
			interpoints = Globals.IntersectionLL2D(lP1, lP2, arcCross, ptOnArc, arcLine);
			Vector PtCal;
			// When ptOnArc lies on the line itself, the foot equals it and the direction would be
			// zero, so the perpendicular direction is used instead.
			if (arcLine.AreEqual(ptOnArc, 1e-8))
				PtCal = Vector.CreateExtrusion(arcLine, arcCross);
			else
				PtCal = Vector.CreateExtrusion(arcLine, ptOnArc);

			double arcdist = aCenter.Distance2D(ptOnLine);
			double savedarcdist = 1;
			bool negativearc = false;
			// Side test: a line pick point outside the arc circle grows the offset circle (aRad +
			// filletRad), and one inside shrinks it (aRad - filletRad).
			if (arcdist >= aRad)
			{
				savedarcdist = 1;
				negativearc = false;
			}
			else
			{
				savedarcdist = -1;
				negativearc = true;
			}
			// A zero-length line has no direction, so no fillet is possible.
			if (Globals.AreEqual(lP1.Distance2D(lP2), 0, 1e-8))
				return false;

			double filR = aRad + filletRad * savedarcdist;

			// Shrinking by more than the arc radius leaves no offset circle. For example, aRad 2
			// with filletRad 3 gives filR -1, and the call fails.
			if (filR <= 0)
				return false;
			// Scales the unit offset direction so the line is shifted by exactly the fillet radius
			// toward the arc.
			PtCal = PtCal * filletRad;
			//Create the offsets
			gPoint lP1c = lP1 + (gPoint)PtCal;
			gPoint lP2c = lP2 + (gPoint)PtCal;

			gPoint cross1 = new gPoint();
			gPoint cross2 = new gPoint();
			gPoint outPoint = new gPoint();

			// The fillet center lies on both the shifted line and the offset circle; with two
			// choices, the one nearer the line pick point wins.
			interpoints = Globals.IntersectionLC2D(lP1c, lP2c, aCenter, filR, cross1, cross2);
			if (interpoints == 1)
				outPoint = cross1;
			else if(interpoints==2)
			{
				if (cross1.Distance2D(ptOnLine) <= cross2.Distance2D(ptOnLine))
					outPoint = cross1;
				else outPoint = cross2;
			}
			else
			{
				return false;
			}
			gPoint finalPoint = new gPoint();
			gPoint fillPoint = new gPoint();
			// The tangent point on the line is the foot of the perpendicular dropped from the
			// fillet center.
			if (Globals.IntersectionLL2D(outPoint, gPoint.Polar(outPoint, Globals.HalfPI + Globals.GetAngle(lP1, lP2),1), lP1, lP2, finalPoint) == 0)
				throw new Exception("Line to fillet arc intersection failed");
			// The tangent point on the arc lies on the ray from the arc center through the fillet
			// center.
			fillPoint = gPoint.Polar(aCenter, Globals.GetAngle(aCenter, outPoint), aRad);
			double sagl = Globals.GetAngle(outPoint, finalPoint);
			double eagl = Globals.GetAngle(outPoint, fillPoint);
			double ang = Globals.FixAngle(sagl - eagl);
			// Keep the sweep at no more than half a turn so the fillet takes the short way between
			// its two tangent points.
			if (ang > Math.PI)
			{
				ang = sagl;
				sagl = eagl;
				eagl = ang;
			}
			newCenter = outPoint;
			newRadius = filletRad;
			newStartAngle = eagl;
			newEndAngle = sagl;

			gPoint perpend = gPoint.Polar(aCenter, lineAngle + Globals.HalfPI, 1);
			gPoint perpend_int = new gPoint();
			interpoints = Globals.IntersectionLL2D(lP1, lP2, perpend, aCenter, perpend_int);
			//Intersections of the line with the arc circle
			gPoint apoint1 = new gPoint();
			gPoint apoint2 = new gPoint();
			// Where the line meets the arc circle, ordered so apoint1 is the one closest to the
			// line pick point; this decides which arc end gets trimmed.
			interpoints = Globals.IntersectionLC2D(lP1, lP2, aCenter, aRad, apoint1, apoint2);
			//Select closest intersection if there are more than 1
			if (interpoints == 2 && ptOnLine.Distance2D(apoint2) < ptOnLine.Distance2D(apoint1))
			{
				gPoint temp = apoint1;
				apoint1 = apoint2;
				apoint2 = temp;
			}
			ang = aCenter.GetAngle(ptOnArc);
			double castAngle = Globals.GetAngle(aCenter, newCenter);
			//Check which endpoint is closest.
			if (Globals.PointOnArc(aCenter, aRad, aSagle, aEangle, apoint1))
			{
				//Select which point is closest
				if (Globals.FixAngle(ang - aSagle) < Globals.FixAngle(castAngle - aSagle))
					aEangle = Globals.GetAngle(aCenter, newCenter);
				else
					aSagle = Globals.GetAngle(aCenter, newCenter);
			}
			else
			{
				if (Globals.FixAngle(ang - aSagle) > Globals.FixAngle(aEangle - aSagle)/2)
					aEangle = Globals.GetAngle(aCenter, newCenter);
				else
					aSagle = Globals.GetAngle(aCenter, newCenter);
			}
			// Decides which line endpoint moves to the tangent point by comparing the line
			// direction with the direction from the arc center's foot to the tangent point, and
			// whether the pick point was inside the arc.
			if (Globals.AreEqual(Globals.GetAngle(lP1, lP2), Globals.GetAngle(perpend_int, finalPoint), 1e-6))
			{
				if (negativearc)
					lP2 = finalPoint;
				else
					lP1 = finalPoint;
			}
			else
			{
				if (!negativearc)
					lP2 = finalPoint;
				else
					lP1 = finalPoint;
			}
			return true;
		}
		#endregion

		#region :: Arc Arc
		internal static bool internalFilletArcArc(double filletRad, gPoint Arc1Center, double Arc1Radius, ref double Arc1Sa, ref double Arc1Ea,
										  gPoint Arc2Center, double Arc2Radius, ref double Arc2Sa, ref double Arc2Ea,
										  out gPoint newCenter, out double newRadius, out double newSa, out double newEa,
										  double arc1sign, double arc2sign, gPoint  CheckPt)
		{
			newCenter = null;
			newRadius = 0d;
			newSa = 0d;
			newEa = 0d;
			bool enableArc1 = false;
			bool enableArc2 = false;
			// A negative sign shrinks the offset circle, so the fillet center lies inside that arc
			// and the fillet touches it from within.
			double nRad1 = Arc1Radius + filletRad * arc1sign;
			if (arc1sign < 0)
				enableArc1 = true;
			double nRad2 = Arc2Radius + filletRad * arc2sign ;
			if (arc2sign < 0)
				enableArc2 = true;
			// If an offset radius is zero or negative there is no fillet center, and nothing is
			// changed.
			if (nRad1 <= 0 || nRad2 <= 0)
				return false;
			gPoint tempCenter = new gPoint();
			gPoint tempCenter2 = new gPoint();
			// The fillet center lies on both offset circles.
			int cnt = Globals.IntersectionCC2D(Arc1Center, nRad1, Arc2Center, nRad2, tempCenter, tempCenter2);
			if (cnt == 1)
				newCenter = tempCenter;
			else if (cnt == 2)
			{
				//Keep the closest second fillet center to the first fillet center;
				if (tempCenter.Distance2D(CheckPt) <= tempCenter2.Distance2D(CheckPt))
					newCenter = tempCenter;
				else
					newCenter = tempCenter2;
			}
			else
				return false;

			newRadius = filletRad;
			//Construct the sweep angles
			if (enableArc1 && !enableArc2)
			{
				if (isLeft(Arc1Center, Arc2Center, newCenter) > 0)
				{
					newEa = Globals.GetAngle(Arc1Center, newCenter);
					newSa = Globals.GetAngle(newCenter, Arc2Center);
				}
				else
				{
					newSa = Globals.GetAngle(Arc1Center, newCenter);
					newEa = Globals.GetAngle(newCenter, Arc2Center);
				}
			}
			if (enableArc2 && !enableArc1)
			{
				if (isLeft(Arc2Center, Arc1Center, newCenter) > 0)
				{
					newEa = Globals.GetAngle(Arc2Center, newCenter);
					newSa = Globals.GetAngle(newCenter, Arc1Center);
				}
				else
				{
					newSa = Globals.GetAngle(Arc2Center, newCenter);
					newEa = Globals.GetAngle(newCenter, Arc1Center);
				}
			}
			if (enableArc1 && enableArc2)
			{
				if (isLeft(Arc1Center, Arc2Center, newCenter) > 0)
				{
					newEa = Globals.GetAngle(Arc2Center, newCenter);
					newSa = Globals.GetAngle(Arc1Center, newCenter);
				}
				else
				{
					newSa = Globals.GetAngle(Arc2Center, newCenter);
					newEa = Globals.GetAngle(Arc1Center, newCenter);
				}
			}
			if (!enableArc1 && !enableArc2)
			{
				if (isLeft(Arc1Center, Arc2Center, newCenter) > 0)
				{
					newSa = Globals.GetAngle(newCenter, Arc1Center);
					newEa = Globals.GetAngle(newCenter, Arc2Center);
				}
				else
				{
					newEa = Globals.GetAngle(newCenter, Arc1Center);
					newSa = Globals.GetAngle(newCenter, Arc2Center);
				}
			}
			//Now modify our arcs to the proper size
			if (isLeft(Arc2Center, Arc1Center, newCenter) >= 0)
			{
				if (enableArc1)
					Arc2Ea = Globals.GetAngle(Arc2Center, newCenter);
				else
					Arc2Sa = Globals.GetAngle(Arc2Center, newCenter);
			}
			else
			{
				if (enableArc1)
					Arc2Sa = Globals.GetAngle(Arc2Center, newCenter);
				else
					Arc2Ea = Globals.GetAngle(Arc2Center, newCenter);
			}
			if (isLeft(Arc1Center, Arc2Center, newCenter) >= 0)
			{
				if (enableArc2)
					Arc1Ea = Globals.GetAngle(Arc1Center, newCenter);
				else
					Arc1Sa = Globals.GetAngle(Arc1Center, newCenter);
			}
			else
			{
				if (enableArc2)
					Arc1Sa = Globals.GetAngle(Arc1Center, newCenter);
				else
					Arc1Ea = Globals.GetAngle(Arc1Center, newCenter);
			}
			return true;
		}
		/// <summary>
		/// Does a fillet between two arcs
		/// </summary>
		/// <param name="filletRad">Fillet radius</param>
		/// <param name="Arc1Center">First arc center point</param>
		/// <param name="Arc1Radius">First arc radius</param>
		/// <param name="Arc1Sa">First arc start angle</param>
		/// <param name="Arc1Ea">First arc end angle</param>
		/// <param name="Arc2Center">Second arc center point</param>
		/// <param name="Arc2Radius">Second arc radius</param>
		/// <param name="Arc2Sa">Second arc start angle</param>
		/// <param name="Arc2Ea">Second arc end angle</param>
		/// <param name="ptOnArc1">A point on the first arc. It's used to select the proper side if there are more than 1 solution.</param>
		/// <param name="ptOnArc2">A point on the second arc. It's used to select the proper side if there are more than 1 solution.</param>
		/// <param name="newCenter">The new created fillet center point</param>
		/// <param name="newRadius">The new created fillet radius</param>
		/// <param name="newSa">The new created fillet start angle</param>
		/// <param name="newEa">The new created fillet end angle</param>
		/// <returns>True if sucessfull else false in case of any error</returns>
		public static bool FilletArcArc(double filletRad, gPoint Arc1Center, double Arc1Radius, ref double Arc1Sa, ref double Arc1Ea,
										  gPoint Arc2Center, double Arc2Radius, ref double Arc2Sa, ref double Arc2Ea, 
										  gPoint ptOnArc1, gPoint ptOnArc2, out gPoint newCenter, out double newRadius, out double newSa, out double newEa)
		{
			double arc1sign;
			// Each arc's sign is +1 when the other arc's pick point is outside it and -1 when it
			// is inside, which chooses between the outer and inner offset circle.
			if (Arc1Center.Distance2D(ptOnArc2) >= Arc1Radius)
				arc1sign = 1;
			else
				arc1sign = -1;
			double arc2sign;
			if (Arc2Center.Distance2D(ptOnArc1) >= Arc2Radius)
				arc2sign = 1;
			else
				arc2sign = -1;
			gPoint CheckPt;
			// With mixed signs, the pick point on the arc whose offset circle grows breaks a
			// two-center tie; otherwise ptOnArc2 is used.
			if (arc1sign > arc2sign)
				CheckPt = ptOnArc1;
			else
				CheckPt = ptOnArc2;
			return internalFilletArcArc(filletRad, Arc1Center, Arc1Radius, ref Arc1Sa, ref Arc1Ea,
										  Arc2Center, Arc2Radius, ref Arc2Sa, ref Arc2Ea,
										  out newCenter, out newRadius, out newSa, out newEa, arc1sign, arc2sign, CheckPt);
		}
		#endregion

		#region ::LineLine
		/// <summary>
		/// Does a fillet between two lines
		/// </summary>
		/// <param name="filletRad">Fillet radius if any of line1 or line2 is zero</param>
		/// <param name="Line1P1">Line1 start point, his value may change after execution</param>
		/// <param name="Line1P2">Line1 end point, his value may change after execution</param>
		/// <param name="Line2P1">Line2 start point, his value may change after execution</param>
		/// <param name="Line2P2">Line2 end point, his value may change after execution</param>
		/// <param name="ptOnLine1">A point on line1. It's used to select the proper intersection point between the two lines if parallel. </param>
		/// <param name="ptOnLine2">A point on line2. It's used to select the proper intersection point between the two lines if parallel.</param>
		/// <param name="newCenter">The new created arc center point. It's value will be null if lines are parallel and the fillet radius is zero.</param>
		/// <param name="newRadius">The new created fillet radius.</param>
		/// <param name="newSa">The new created fillet start angle.</param>
		/// <param name="newEa">The new created fillet end angle.</param>
		/// <returns>True if sucessfull else false in case of any error</returns>
		public static bool FilletLineLine(double filletRad, ref gPoint Line1P1, ref gPoint Line1P2, ref gPoint Line2P1, ref gPoint Line2P2,
										   gPoint ptOnLine1, gPoint ptOnLine2,
										  out gPoint newCenter, out double newRadius, out double newSa, out double newEa)
		{
			newCenter = null;
			newRadius = 0d;
			newSa = 0d;
			newEa = 0d;
			gPoint InsPoint = new gPoint();
			int cnt;
			cnt = Globals.IntersectionLL2D(Line1P1, Line1P2, Line2P1, Line2P2, InsPoint);
			// The lines cross in exactly one point, giving a normal corner; any other count is
			// handled as parallel.
			if (cnt == 1)
			{
				if (InsPoint.AreEqual(ptOnLine1, 1e-8))
				{
					if (ptOnLine1.AreEqual(Line1P1, 1e-8) || ptOnLine1.AreEqual(Line1P2, 1e-8))
					{
						//Create a temp ptOnLine1
						ptOnLine1 = gPoint.MidPoint(Line1P1, Line1P2);
					}
					else
						return false;
				}
				if (InsPoint.AreEqual(ptOnLine2, 1e-8))
				{
					if (ptOnLine2.AreEqual(Line2P1, 1e-8) || ptOnLine2.AreEqual(Line2P2, 1e-8))
					{
						//Create a temp ptOnLine2
						ptOnLine2 = gPoint.MidPoint(Line2P1, Line2P2);
					}
					else
						return false;
				}
				Vector v1 = Vector.CreateExtrusion(InsPoint, ptOnLine1);
				Vector v2 = Vector.CreateExtrusion(InsPoint, ptOnLine2);
				// Average of the two directions toward the pick points; the fillet center lies on
				// this bisector. Both vectors are assumed to have comparable length for it to
				// bisect.
				Vector v3 = (v1 + v2) / 2;
				gPoint pt3 = gPoint.Polar(InsPoint, v3.Angle2DDirection(), 1);
				double incAngle = Globals.IncludedAngle(pt3, InsPoint, ptOnLine1);
				if (incAngle > Math.PI)
				{
					incAngle = Globals.IncludedAngle(ptOnLine1, InsPoint, pt3);
				}
				// incAngle is the half-angle from the bisector to line 1, so len2 = r/tan(half) is
				// the corner-to-tangent distance. For r=1 at a right angle, half = pi/4, len2 = 1
				// and dist = sqrt(2).
				double len2 = filletRad / Math.Tan(incAngle);
				double dist = Math.Sqrt(System.Math.Pow(len2, 2) + System.Math.Pow(filletRad, 2));
				gPoint filC = gPoint.Polar(InsPoint, v3.Angle2DDirection(), dist);
				gPoint filetPt1 = new gPoint();
				gPoint filetPt2 = new gPoint();
				if (Globals.IntersectionLL2D(filC, gPoint.Polar(filC,Globals.HalfPI + Globals.GetAngle(Line1P1, Line1P2),1), Line1P1, Line1P2, filetPt1) == 0)
					return false;
				if (Globals.IntersectionLL2D(filC, gPoint.Polar(filC, Globals.HalfPI + Globals.GetAngle(Line2P1, Line2P2), 1), Line2P1, Line2P2, filetPt2) == 0)
					return false;
				gPoint l1p1 = Line1P1;
				gPoint l1p2 = Line1P2;
				gPoint l2p1 = Line2P1;
				gPoint l2p2 = Line2P2;
				// When the corner is off line 1 or at its start point, the endpoint nearer the
				// corner moves to the tangent point. Otherwise the corner splits the line, and the
				// end on the pick-point side is kept.
				if (!Globals.PointOnLine(Line1P1, Line1P2, InsPoint) ||
					Globals.AreEqualPoint(InsPoint, Line1P1))
				{
					if (Line1P1.Distance2D(InsPoint) < Line1P2.Distance2D(InsPoint))
						l1p1 = filetPt1;
					else
						l1p2 = filetPt1;
				}
				else
				{
					if (Vector.CreateExtrusion(InsPoint, Line1P1).AreEqual((gPoint)v1, 1e-8))
					{
						// A tangent point beyond the kept piece means the radius is too large for
						// this line.
						if (!Globals.PointOnLine(InsPoint, Line1P1, filetPt1))
							return false;
						l1p2 = filetPt1;
					}
					else
					{
						if (!Globals.PointOnLine(InsPoint, Line1P2, filetPt1))
							return false;
						l1p1 = filetPt1;
					}
				}

				if (!Globals.PointOnLine(Line2P1, Line2P2, InsPoint) ||
					Globals.AreEqualPoint(InsPoint, Line2P1))
				{
					if (Line2P1.Distance2D(InsPoint) < Line2P2.Distance2D(InsPoint))
						l2p1 = filetPt2;
					else
						l2p2 = filetPt2;
				}
				else
				{
					if (Vector.CreateExtrusion(InsPoint, Line2P1).AreEqual((gPoint)v2, 1e-8))
					{
						if (!Globals.PointOnLine(InsPoint, Line2P1, filetPt2))
							return false;
						l2p2 = filetPt2;
					}
					else
					{
						if (!Globals.PointOnLine(InsPoint, Line2P2, filetPt2))
							return false;
						l2p1 = filetPt2;
					}
				}
				// Endpoints are written back only after both lines pass their checks, so a failure
				// leaves the caller's lines unchanged.
				Line1P1 = l1p1;
				Line1P2 = l1p2;
				Line2P1 = l2p1;
				Line2P2 = l2p2;
				newCenter = filC;
				newRadius = filletRad;
				newEa = Globals.GetAngle(newCenter, filetPt1);
				newSa = Globals.GetAngle(newCenter, filetPt2);
				// Swap so the sweep is at most half a turn, the short way between tangent points.
				double ang = Globals.FixAngle(newEa - newSa);
				if (ang > Math.PI)
				{
					ang = newEa;
					newEa = newSa;
					newSa = ang;
				}
				return true;
			}
			else
			{
				// For parallel lines the given radius is ignored: a half-circle of half the line
				// spacing joins them. Lines on top of each other fail.
				double init_plane_dist = Globals.distPointFromLine(Line1P1, Line2P1, Line2P2,false);
				if (Globals.AreEqualLength(init_plane_dist, 0))
					return false;
				filletRad = init_plane_dist / 2;
				gPoint insAt;
				if (ptOnLine1.Distance2D(Line1P1) < ptOnLine1.Distance2D(Line1P2))
					insAt = Line1P1;
				else
					insAt = Line1P2;

				double angle = Globals.FixAngle(Globals.GetAngle(Line2P1, Line2P2) + Globals.HalfPI);

				gPoint pt3 = gPoint.Polar(insAt, angle, 1);
				gPoint secInts = new gPoint();
				// Project the end of line 1 nearest its pick point onto line 2; the cap spans from
				// that end to this projection.
				cnt = Globals.IntersectionLL2D(pt3, insAt, Line2P1, Line2P2, secInts);
				Vector newvec = Vector.CreateExtrusion(secInts, insAt);
				gPoint newCenter1 = gPoint.Polar(secInts, newvec.Angle2DDirection(), filletRad);
				double sn = isLeft(ptOnLine1, insAt, secInts);
				// Normalises to a sign of +1 or -1 that is opposite to the pick-point side; a
				// collinear pick point gives 0/0 = NaN here.
				sn = ((sn / System.Math.Abs(sn)) * -1.0);
				double sn0 = isLeft(insAt, secInts, Line2P1);
				sn0 = sn0 / System.Math.Abs(sn0);
				double sn1 = isLeft(insAt, secInts, Line2P2);
				sn1 = sn1 / System.Math.Abs(sn1);
				// If both ends of line 2 are on that side, there is no end of line 2 to trim to
				// the cap, so the call fails.
				if (Globals.AreEqual(sn, sn0, 1e-6) && Globals.AreEqual(sn, sn1, 1e-6))
					return false;
				if (Globals.AreEqual(sn, sn0, 1e-6))
					Line2P1 = secInts;
				else if (Globals.AreEqual(sn, sn1, 1e-6))
					Line2P2 = secInts;
				else if (Line2P1.Distance2D(insAt) < Line2P2.Distance2D(insAt))
					Line2P1 = secInts;
				else
					Line2P2 = secInts;
				newCenter = newCenter1;
				newRadius = filletRad;

				// Orders start/end by which side of line 1 the cap center lies on, so the arc
				// sweeps outward away from the gap between the lines.
				if (isLeft(ptOnLine1, insAt, newCenter1) > 0)
				{
					newSa = Globals.GetAngle(newCenter, insAt);
					newEa = Globals.GetAngle(newCenter, secInts);
				}
				else
				{
					newEa = Globals.GetAngle(newCenter, insAt);
					newSa = Globals.GetAngle(newCenter, secInts);
				}

				return true;
			}
		}
		#endregion
    }
}
