/*
 * Finds circles tangent to three given objects, where each object is a point, a line or a circle
 * (the Apollonius problem). CCC solves the three-circle case algebraically through
 * FindApollonianCircle and QuadraticSolutions. The other public and internal methods build their
 * answers by ruler-and-compass steps made from the small private helpers for translation,
 * dilation, reflection, rotation, parallels, perpendiculars and intersections. Cases hand off to
 * simpler ones: LLC sends parallel lines to LLCparal and a zero-radius circle to LLP, LCC sends
 * two zero-radius circles to PPL, and PPL ends in PPP. The nested ApolloniusCircle,
 * ApolloniusLine, ApolloniusSegment and ApolloniusRay classes carry inputs and results, and they
 * keep points in gPoint objects they create themselves.
 */
using System;
using System.Linq;
using MiviTro.Generics;


namespace MiviTro.Geometry
{
    // solver class for cases of the Apollonius problem of finding circles that are tangent to three given entities.
    public class Apollonius
    {
        #region private static methods
        /// <summary>
        /// Shifts p by the offset (x, y). LLC uses it to place a point straight above a circle's
        /// centre, and LCC uses it to place one to the right, each at radius distance. Example: p =
        /// (2, 3), x = 0, y = 5 gives (2, 8).
        /// </summary>
        private static gPoint Translation(gPoint p, double x, double y)
        {
            return new gPoint(x, y) + p;
        }
        /// <summary>
        /// Moves p1 by the vector from p2 to p3, laying off that vector's angle and length from p1,
        /// so the result is p1 + (p3 − p2). Example: p1 = (1, 1), p2 = (0, 0), p3 = (3, 4) gives
        /// (4, 5).
        /// </summary>
        private static gPoint VectorTranslation(gPoint p1, gPoint p2, gPoint p3)
        {
            //angle of the vector
            //apply distance to the start point's angle
            gPoint result = p1.Polar(Globals.GetAngle(p2, p3), p2.Distance2D(p3));

            return result;
        }
        /// <summary>
        /// Returns the point at fraction value of the way from StartPoint towards EndPoint. A value
        /// of 0 gives the start, 0.5 the midpoint (LLP uses this) and 1 the end; values above 1
        /// reach past EndPoint in the same direction.
        /// </summary>
        private static gPoint PointOnObject(Apollonius.ApolloniusLine l, double value)
        {
            gPoint result = null;
            result = l.StartPoint.Polar(Globals.GetAngle(l.StartPoint, l.EndPoint), l.StartPoint.Distance2D(l.EndPoint) * value);
            return result;
        }
        /// <summary>
        /// Point at distance Radius from Center in the direction angle.
        /// </summary>
        private static gPoint PointOnObject(Apollonius.ApolloniusCircle c, double angle)
        {
            gPoint result = c.Center.Polar(angle, c.Radius);
            return result;
        }
        /// <summary>
        /// Uses the same fraction rule as the line overload. The ray constructor stores its second
        /// argument as StartPoint, so PointOnObject(new ApolloniusRay(a, b), 1) gives back a.
        /// </summary>
        private static gPoint PointOnObject(Apollonius.ApolloniusRay l, double value)
        {
            gPoint result = null;
            result = l.StartPoint.Polar(Globals.GetAngle(l.StartPoint, l.EndPoint), l.StartPoint.Distance2D(l.EndPoint) * value);
            return result;
        }
        /// <summary>
        /// For a segment the fraction runs from EndPoint back towards StartPoint, so 0 gives
        /// EndPoint and 1 gives StartPoint.
        /// </summary>
        private static gPoint PointOnObject(Apollonius.ApolloniusSegment l, double value)
        {
            gPoint result = null;
            result = l.EndPoint.Polar(Globals.GetAngle(l.EndPoint, l.StartPoint), l.StartPoint.Distance2D(l.EndPoint) * value);
            return result;
        }
        /// <summary>
        /// Builds the line through p a quarter turn (π/2 radians) from the direction of l, with its
        /// second point one unit from p. p need not lie on l.
        /// </summary>
        private static Apollonius.ApolloniusLine Perpendicular(Apollonius.ApolloniusLine l, gPoint p)
        {
            double angle = Globals.GetAngle(l.StartPoint, l.EndPoint) + 1.5707963267948;
            gPoint pt = p.Polar(angle, 1);

            return new Apollonius.ApolloniusLine(p, pt);
        }
        /// <summary>
        /// Intersect1 and Intersect2 return the first or the second output point of the library
        /// line–circle or circle–circle intersection. The count that the call returns is not read
        /// here, so callers always receive a gPoint object.
        /// </summary>
        private static gPoint Intersect1(Apollonius.ApolloniusLine p, Apollonius.ApolloniusCircle c)
        {
            gPoint result = new gPoint();
            gPoint p2 = new gPoint();
            Globals.IntersectionLC2D(p.StartPoint, p.EndPoint, c.Center, c.Radius, result, p2);
            return result;
        }
        /// <summary>
        /// Same call as Intersect1 with the two output slots swapped, so the second point is
        /// returned.
        /// </summary>
        private static gPoint Intersect2(Apollonius.ApolloniusLine p, Apollonius.ApolloniusCircle c)
        {
            gPoint result = new gPoint();
            gPoint p2 = new gPoint();
            Globals.IntersectionLC2D(p.StartPoint, p.EndPoint, c.Center, c.Radius, p2, result);
            return result;
        }
        /// <summary>
        /// Second of the two circle–circle crossing points of c1 and c2.
        /// </summary>
        private static gPoint Intersect2(Apollonius.ApolloniusCircle c1, Apollonius.ApolloniusCircle c2)
        {
            gPoint result = new gPoint();
            gPoint p = new gPoint();
            Globals.IntersectionCC2D(c1.Center, c1.Radius, c2.Center, c2.Radius, p, result);
            return result;
        }
        private static gPoint Intersect1(Apollonius.ApolloniusCircle c1, Apollonius.ApolloniusCircle c2)
        {
            gPoint result = new gPoint();
            gPoint p2 = new gPoint();
            Globals.IntersectionCC2D(c1.Center, c1.Radius, c2.Center, c2.Radius, result, p2);
            return result;
        }
        /// <summary>
        /// Crossing of the two infinite lines. Returns null when Globals.IntersectionLL2D returns
        /// 0, which callers treat as parallel lines; LLC relies on that null to choose LLCparal.
        /// </summary>
        private static gPoint Intersect(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2)
        {
            gPoint result = new gPoint();
            if (Globals.IntersectionLL2D(l1.StartPoint, l1.EndPoint, l2.StartPoint, l2.EndPoint, result) == 0)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// Returns the line parallel to l through p. The foot of p on l gives the offset's
        /// direction and length, and both endpoints of l are moved by that offset. Example: l from
        /// (0,0) to (4,0) and p = (1,3) give the line from (0,3) to (4,3).
        /// </summary>
        private static Apollonius.ApolloniusLine Parallel(Apollonius.ApolloniusLine l, gPoint p)
        {
            gPoint nearestToLine = Globals.LineNearestTo(l.StartPoint, l.EndPoint, p, false);
            double lineAngle = Globals.GetAngle(nearestToLine, p);
            double distance = nearestToLine.Distance2D(p);
            
            return new Apollonius.ApolloniusLine(l.StartPoint.Polar(lineAngle, distance), l.EndPoint.Polar(lineAngle, distance));
        }
        /// <summary>
        /// Builds the midline of two parallel lines. A perpendicular to l1 at its start meets l1
        /// and l2, and the line perpendicular to that one through the midpoint of the two hits is
        /// parallel to both. Example: l1 on y = 0 and l2 on y = 4 give a horizontal line at y = 2.
        /// </summary>
        private static Apollonius.ApolloniusLine MidParallel(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2)
        {
            Apollonius.ApolloniusLine pLine = Perpendicular(l1, l1.StartPoint);   // perpendicular to l1
            gPoint pt1p, pt2p;
            pt1p = new gPoint();
            pt2p = new gPoint();
            // For pt1p and pt2p
            Globals.IntersectionLL2D(l1.StartPoint, l1.EndPoint, pLine.StartPoint, pLine.EndPoint, pt1p);
            Globals.IntersectionLL2D(l2.StartPoint, l2.EndPoint, pLine.StartPoint, pLine.EndPoint, pt2p);
            // midpoint of the two intersection points
            gPoint mPoint = gPoint.MidPoint(pt1p, pt2p);

            return Perpendicular(pLine, mPoint);
        }
        /// <summary>
        /// Scales p1 about the centre p2 by ratio, so the result lies on the ray from p2 through p1
        /// at ratio times their distance. Example: p1 = (4, 0), p2 = (0, 0), ratio 0.5 gives (2,
        /// 0); LCC uses ratio 0.5 to get midpoints.
        /// </summary>
        private static gPoint Dilation(gPoint p1, gPoint p2, double ratio)
        {
            double dist = p1.Distance2D(p2) * ratio;
            
            return p2.Polar(Globals.GetAngle(p2, p1), dist);
        }
        /// <summary>
        /// Scales both endpoints of l about p, so the line keeps its direction.
        /// </summary>
        private static Apollonius.ApolloniusLine Dilation(Apollonius.ApolloniusLine l, gPoint p, double ratio)
        {
            gPoint p1 = Dilation(l.StartPoint, p, ratio);
            gPoint p2 = Dilation(l.EndPoint, p, ratio);
            
            return new Apollonius.ApolloniusLine(p1, p2);
        }
        /// <summary>
        /// Scales p1 about p2 by the ratio |p3 p5| / |p3 p4|. LLC passes p3 = p2 = o, so the factor
        /// carries a point p4 out to the distance of p5 from o, and ip is scaled by that factor. If
        /// p4 coincides with p3, the ratio divides by a zero distance.
        /// </summary>
        private static gPoint Dilation_3PtRatio(gPoint p1, gPoint p2, gPoint p3, gPoint p4, gPoint p5)
        {
            double ratio = p3.Distance2D(p5) / p3.Distance2D(p4);
            
            return Dilation(p1, p2, ratio);
        }
        /// <summary>
        /// Mirrors p in the infinite line l by going from p to its foot on l and carrying on the
        /// same distance beyond it. Example: p = (1, 3) with l on the x-axis gives (1, −3).
        /// </summary>
        private static gPoint Reflection(gPoint p, Apollonius.ApolloniusLine l)
        {
            gPoint nearest = Globals.LineNearestTo(l.StartPoint, l.EndPoint, p, false);
            
            return nearest.Polar(Globals.GetAngle(p, nearest), p.Distance2D(nearest)); 
        }
        /// <summary>
        /// Rotates p1 about p2 by angle radians while keeping its distance from p2. LLC uses it to
        /// turn points on rCircle a quarter turn each way.
        /// </summary>
        private static gPoint Rotation(gPoint p1, gPoint p2, double angle)
        {
            double newAngle = p2.GetAngle(p1) + angle;
            
            return p2.Polar(newAngle, p2.Distance2D(p1));
        }
        /// <summary>
        /// Places a point at distance |p1 p2| from p2, turned from the direction p1.GetAngle(p2) by
        /// Globals.IncludedAngle(p3, p4, p5). LLC calls it with p1 = p3 = n0 and p2 = p4 = ip, so
        /// the result lies on rCircle.
        /// </summary>
        private static gPoint Rotation_MarkedAngle(gPoint p1, gPoint p2, gPoint p3, gPoint p4, gPoint p5)
        {
            double angle = Globals.IncludedAngle(p3, p4, p5) + p1.GetAngle(p2);
            return p2.Polar(angle, p1.Distance2D(p2)); 
        }
        /// <summary>
        /// Runs the same three-circle algebra as FindApollonianCircle, but without reordering the
        /// circles and without the f2 == 0 branch. Any exception ends in a null return.
        /// </summary>
        private static Apollonius.ApolloniusCircle FindApollonianCircle2(Apollonius.ApolloniusCircle c1, Apollonius.ApolloniusCircle c2, Apollonius.ApolloniusCircle c3,
            int s1, int s2, int s3)
        {

            double x, y, r;

            try
            {
                double j1 = c1.Center.x;
                double j2 = c1.Center.y;
                double r1 = c1.Radius;

                double k1 = c2.Center.x;
                double k2 = c2.Center.y;
                double r2 = c2.Radius;

                double l1 = c3.Center.x;
                double l2 = c3.Center.y;
                double r3 = c3.Radius;


                // k, l and m use only the centres and radii of circles 1 and 2, and n adds their
                // sign flags. p, q, u and v follow the same pattern for circles 2 and 3.
                double k = 2 * k1 - 2 * j1;
                double l = 2 * k2 - 2 * j2;
                double m = j1 * j1 - k1 * k1 + j2 * j2 - k2 * k2 - r1 * r1 + r2 * r2;
                double n = 2 * s2 * r2 - 2 * s1 * r1;

                double p = 2 * l1 - 2 * k1;
                double q = 2 * l2 - 2 * k2;
                double u = k1 * k1 - l1 * l1 + k2 * k2 - l2 * l2 - r2 * r2 + r3 * r3;
                double v = 2 * s3 * r3 - 2 * s2 * r2;

                double f1 = l / k;
                double g1 = m / k;
                double h1 = n / k;

                double f2 = q / (p - f1);
                double g2 = u / (p - g1);
                double h2 = v / (p - h1);

                double f3 = -g2 / f2;
                double g3 = h2 / f2;

                double f4 = -f1 * f3 - g1;
                double g4 = h1 - f1 * g3;

                double a = g4 * g4 + g3 * g3 - 1;
                double b = 2 * f4 * g4 - 2 * g4 * j1 + 2 * f3 * g3 - 2 * g3 * j2 + 2 * s1 * r1;
                double c = j1 * j1 + f4 * f4 - 2 * f4 * j1 + f3 * f3 + j2 * j2 - 2 * f3 * j2 - r1 * r1;

                // QuadraticSolutions returns null when there is no real root. arr.Count then
                // throws, and the catch turns that into a null return.
                DoubleArray arr = QuadraticSolutions(a, b, c);

                if (arr.Count < 1)
                {
                    return null;
                }

                // The first root becomes the radius, and the centre follows from x = f4 + g4·r and
                // y = f3 + g3·r. Unlike FindApollonianCircle, a negative r is kept as it is.
                r = arr[0];

                x = f4 + g4 * r;
                y = f3 + g3 * r;
            }
            catch
            {
                return null;
            }

            gPoint center = new gPoint(x, y);
            return new Apollonius.ApolloniusCircle(center, r);
        }
        // real solutions of the quadratic equation a*x^2 + b*x + c = 0, or null if there are none
        private static DoubleArray QuadraticSolutions(double a, double b, double c)
        {
            DoubleArray arr = new DoubleArray();

            // Discriminant b² − 4ac; a negative value means there is no real root.
            double temp = b * b - 4 * a * c;

            if (temp < 0)
            {
                return null;
            }

            // A discriminant below Globals.DefaultLinearEquality first adds the repeated root
            // −b/2a, and both general roots are still added after it. Such input therefore gives
            // three equal or nearly equal entries. Example: a = 1, b = −2, c = 1 gives 1, 1, 1,
            // while a = 1, b = −3, c = 2 gives 2 then 1.
            if (temp < Globals.DefaultLinearEquality)
            {
                arr.Add((-b) / (2 * a));
            }
            // The + root comes first, and both solvers read only arr[0].
            arr.Add(((-b) + Math.Sqrt(temp)) / (2 * a));
            arr.Add(((-b) - Math.Sqrt(temp)) / (2 * a));
            return arr;
        }
        // finds the center of an Apollonius circle that satisfies the conditions given by s1, s2 and s3. 
        // Positive value for any s indicates tangency in the outer side while a negative value indicates tangency in the inner side of the corresponding circle.
        private static Apollonius.ApolloniusCircle FindApollonianCircle(Apollonius.ApolloniusCircle c1, Apollonius.ApolloniusCircle c2, Apollonius.ApolloniusCircle c3,
            int s1, int s2, int s3)
        {
            // Solves for one circle tangent to c1, c2 and c3 with the sense of tangency chosen by
            // the ±1 flags. Pairs of circles give two linear relations, which make the centre a
            // linear function of the radius r. Putting that into circle 1's condition leaves a
            // quadratic in r.
            double r;
            double precision = Globals.DefaultLinearEquality;

            // If circles 1 and 2 share an x or y coordinate within precision, circles 2 and 3
            // trade places together with their flags, so each circle keeps its own tangency sense.
            // The divisor k = 2(k1 − j1) comes from this pair.
            if (Math.Abs(c2.Center.x - c1.Center.x) < precision ||
                Math.Abs(c2.Center.y - c1.Center.y) < precision)
	        {
                Apollonius.ApolloniusCircle temp;
                temp = c2;
                c2 = c3;
                c3 = temp;

                int tempInt = s2;
                s2 = s3;
                s3 = tempInt;
	        }

            // Does the same test for circles 2 and 3, which give the divisor p = 2(l1 − k1), but
            // swaps circles 1 and 2 instead.
            if (Math.Abs(c2.Center.x - c3.Center.x) < precision ||
                Math.Abs(c2.Center.y - c3.Center.y) < precision)
            {
	            Apollonius.ApolloniusCircle temp;
                temp = c2;
                c2 = c1;
                c1 = temp;

                int tempInt = s2;
                s2 = s1;
                s1 = tempInt;
            }
        
	        //store circle center point and radius to local variables
            double j1 = c1.Center.x;
	        double j2 = c1.Center.y;
	        double r1 = c1.Radius;
        
	        double k1 = c2.Center.x;
	        double k2 = c2.Center.y;
	        double r2 = c2.Radius;
        
	        double l1 = c3.Center.x;
	        double l2 = c3.Center.y;
	        double r3 = c3.Radius;
        
	        // k, l and m use only the centres and radii of circles 1 and 2, and n adds their sign
	        // flags; these are differences of the two circles' squared coordinates and radii. p,
	        // q, u and v repeat the pattern for circles 2 and 3.
	        double k = 2 * k1 - 2 * j1;
	        double l = 2 * k2 - 2 * j2;
	        double m = j1 * j1 - k1 * k1 + j2 * j2 - k2 * k2 - r1 * r1 + r2 * r2;
	        double n = 2 * s2 * r2 - 2 * s1 * r1;
	        
	        double p = 2 * l1 - 2 * k1;
	        double q = 2 * l2 - 2 * k2;
	        double u = k1 * k1 - l1 * l1 + k2 * k2 - l2 * l2 - r2 * r2 + r3 * r3;
	        double v = 2 * s3 * r3 - 2 * s2 * r2;
        
	        // f1, g1 and h1 divide the first set by k, and f2, g2 and h2 then divide the second
	        // set by p. These are the divisors that the swaps above try to keep away from zero.
	        double f1 = l / k;
	        double g1 = m / k;
	        double h1 = n / k;
        
	        double f2 = q / p - f1;
	        double g2 = u / p - g1;
	        double h2 = v / p - h1;
        
	        double f3 = -g2 / f2;
	        double g3 = h2 / f2;

            // When f2 is exactly zero, the two divisions above have produced infinities or NaN.
            // This branch replaces them by multiplying g2 and h2 by 100000. Only an exact zero
            // takes the branch.
            if (f2 == 0)
            {

                f3 = -g2 * 100000;
                g3 = h2 * 100000;
            }
        
	        // With y = f3 + g3·r and x = f4 + g4·r, the centre is a linear function of the unknown
	        // radius r.
	        double f4 = -f1 * f3 - g1;
	        double g4 = h1 - f1 * g3;
        
	        // Putting those forms into circle 1's condition gives a·r² + b·r + c = 0. Here c
	        // equals (f4 − j1)² + (f3 − j2)² − r1², the value at r = 0, and the flag s1 enters
	        // only through b.
	        double a = g4 * g4 + g3 * g3 - 1;
	        double b = 2 * f4 * g4 - 2 * g4 * j1 + 2 * f3 * g3 - 2 * g3 * j2 + 2 * s1 * r1;
	        double c = j1 * j1 + f4 * f4 - 2 * f4 * j1 + f3 * f3 + j2 * j2 - 2 * f3 * j2 - r1 * r1;
        
	        DoubleArray arr = QuadraticSolutions(a, b, c);

            // No real root means there is no circle for this flag combination, and CCC skips the
            // null.
            if (arr == null || arr.Count < 1)
            {
                return null;
            }
        
            // Only the first root is used, which is the + square-root root unless the discriminant
            // is near zero. The centre is computed from the signed r, while the stored radius is
            // its absolute value.
            r = arr[0];

            double x = f4 + g4 * r;
            double y = f3 + g3 * r;
            return new Apollonius.ApolloniusCircle(new gPoint(x, y), Math.Abs(r));            
        }
        #endregion
        #region public staic methods

        /// <summary>
        /// Tries all eight combinations of the three ±1 flags, from (−1, −1, −1) to (1, 1, 1), and
        /// keeps each non-null result in that order. Up to eight circles come back, and a
        /// combination with no real root adds nothing.
        /// </summary>
        public static vdArray<ApolloniusCircle> CCC(Apollonius.ApolloniusCircle c1, Apollonius.ApolloniusCircle c2, Apollonius.ApolloniusCircle c3)
        {

            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();

            Apollonius.ApolloniusCircle c;
            c = FindApollonianCircle(c1, c2, c3, -1, -1, -1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, -1, -1, 1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, -1, 1, -1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, -1, 1, 1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, 1, -1, -1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, 1, -1, 1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, 1, 1, -1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            c = FindApollonianCircle(c1, c2, c3, 1, 1, 1);
            if (c != null)
            {
                arr.AddItem(c);
            }

            return arr;

        }
        // creates a collection of circles tangent to three lines
        public static vdArray<ApolloniusCircle> LLL(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2, Apollonius.ApolloniusLine l3)
        {
            // Works pairwise. For each pair of lines that meets, it takes one angle bisector
            // through the meeting point, and a quarter turn about that point gives the other
            // bisector. Centres lie where bisectors from two different vertices cross.
            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();

            // The first pair that meets fills bisector1 and line4, and a later pair fills
            // bisector2 and line3. When all three pairs meet, the l3–l1 pair overwrites the l3–l2
            // one.
            Apollonius.ApolloniusLine bisector1 = null, bisector2 = null, line4 = null, line3 = null;

            gPoint p = new gPoint();

            if (Globals.IntersectionLL2D(l1.StartPoint, l1.EndPoint, l2.StartPoint, l2.EndPoint, p) != 0)
            {
                bisector1 = bisector(l1, l2);
                // line4 is bisector1 turned a quarter turn about the meeting point, which is the
                // other bisector of the l1–l2 angle.
                line4 = Rotate(bisector1, 1.5707963267948, p);
            }
            else
            {
                p = null;
            }

            gPoint p2 = new gPoint();

            // The l3–l2 pair fills the first slot if l1 and l2 did not meet, and the second slot
            // otherwise.
            if (Globals.IntersectionLL2D(l3.StartPoint, l3.EndPoint, l2.StartPoint, l2.EndPoint, p2) != 0)
            {
                if (bisector1 == null)
                {
                    bisector1 = bisector(l3, l2);
                    line4 = Rotate(bisector1, 1.5707963267948, p2);
                }
                else
                {
                    bisector2 = bisector(l3, l2);
                    line3 = Rotate(bisector2, 1.5707963267948, p2);
                }
            }
            else
            {
                p2 = null;
            }

            gPoint l3p = new gPoint();

            // The l3–l1 pair fills whichever slot is still empty, or replaces the second slot.
            if (Globals.IntersectionLL2D(l1.StartPoint, l1.EndPoint, l3.StartPoint, l3.EndPoint, l3p) != 0)
            {
                if (bisector1 == null)
                {
                    bisector1 = bisector(l3, l1);
                    line4 = Rotate(bisector1, 1.5707963267948, l3p);
                }
                else
                {
                    bisector2 = bisector(l3, l1);
                    line3 = Rotate(bisector2, 1.5707963267948, l3p);
                }
            }
            else
            {
                l3p = null;
            }

            // Fewer than two meeting pairs, as with three parallel lines, leave bisector2 null and
            // the result empty.
            if (bisector2 == null)
            {
                return arr;
            }

            // g is reused for every test. The circle constructor writes the centre into its own
            // gPoint, so circles already added do not change when later crossings overwrite g.
            gPoint g = new gPoint();

            // Each candidate centre is where a bisector from one vertex meets a bisector from
            // another. The nearest point on l2 is the foot on l2, and the radius is the distance
            // from the centre to l2.
            if (Globals.IntersectionLL2D(bisector1.StartPoint, bisector1.EndPoint, bisector2.StartPoint, bisector2.EndPoint, g) != 0)
            {

                gPoint closest = Globals.LineNearestTo(l2.StartPoint, l2.EndPoint, g, false);

                arr.AddItem(new Apollonius.ApolloniusCircle(g, closest));

            }
            // The four tests pair each bisector at one vertex with each bisector at the other,
            // giving up to four centres; pairs that do not cross add nothing.
            if (Globals.IntersectionLL2D(line4.StartPoint, line4.EndPoint, bisector2.StartPoint, bisector2.EndPoint, g) != 0)
            {
                gPoint closest = Globals.LineNearestTo(l2.StartPoint, l2.EndPoint, g, false);

                arr.AddItem(new Apollonius.ApolloniusCircle(g, closest));

            }

            if (Globals.IntersectionLL2D(line4.StartPoint, line4.EndPoint, line3.StartPoint, line3.EndPoint, g) != 0)
            {
                gPoint closest = Globals.LineNearestTo(l2.StartPoint, l2.EndPoint, g, false);

                arr.AddItem(new Apollonius.ApolloniusCircle(g, closest));

            }
            if (Globals.IntersectionLL2D(bisector1.StartPoint, bisector1.EndPoint, line3.StartPoint, line3.EndPoint, g) != 0)
            {
                gPoint closest = Globals.LineNearestTo(l2.StartPoint, l2.EndPoint, g, false);
                arr.AddItem(new Apollonius.ApolloniusCircle(g, closest));
            }
            return arr;
        }
        /// <summary>
        /// Turns both endpoints of l by radians about rotPoint. The matrix is built from a shift by
        /// −rotPoint, a Z rotation and a shift back by rotPoint.
        /// </summary>
        private static Apollonius.ApolloniusLine Rotate(Apollonius.ApolloniusLine l, double radians, gPoint rotPoint)
        {
            Matrix mat = new Matrix();
            mat.TranslateMatrix(rotPoint * (-1));
            mat.RotateZMatrix(radians);
            mat.TranslateMatrix(rotPoint);

            gPoint pt1 = mat.Transform(l.StartPoint);
            gPoint pt2 = mat.Transform(l.EndPoint);


            return new Apollonius.ApolloniusLine(pt1, pt2);
        }

        /// <summary>
        /// Returns one angle bisector of two crossing lines, starting at their crossing and one
        /// unit long, or null when they do not meet. The direction is the mean of the two line
        /// directions, so reversing one line's endpoints adds π to its angle and yields the other
        /// bisector. Example: directions 0 and π/2 give π/4.
        /// </summary>
        private static Apollonius.ApolloniusLine bisector(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2)
        {
            gPoint ip = new gPoint();
            if (Globals.IntersectionLL2D(l1.StartPoint, l1.EndPoint, l2.StartPoint, l2.EndPoint, ip) == 0)
            {
                return null;
            }

            double angle = (Globals.GetAngle(l1.StartPoint, l1.EndPoint) + Globals.GetAngle(l2.StartPoint, l2.EndPoint)) / 2;
            return new Apollonius.ApolloniusLine(ip, ip.Polar(angle, 1));
        }
        /// <summary>
        /// Handles two parallel lines and a circle. Every solution has radius dist1, half the gap,
        /// with its centre on the midline pLine. Outer tangency puts the centre dist1 + R from the
        /// circle's centre and inner tangency |dist1 − R|, each reached on pLine at ±sqrt(d² −
        /// dist2²) from ip. Example: lines y = 0 and y = 4 with a circle at (0, 5), R = 2 give
        /// centres (±√7, 2), radius 2, and no inner pair.
        /// </summary>
        internal static vdArray<ApolloniusCircle> LLCparal(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2, Apollonius.ApolloniusCircle cir)
        {

            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();

            Apollonius.ApolloniusLine pLine = MidParallel(l1, l2);

            // distance between pLine and l1
            double dist1 = l1.StartPoint.DistanceFromLine(pLine.StartPoint, pLine.EndPoint);
            // distancee between pLin and cir.Center
            double dist2 = cir.Center.DistanceFromLine(pLine.StartPoint, pLine.EndPoint);

            // compute x value based on dis1 and dist2
            double dist3 = dist1 + cir.Radius;

            // If the circle's centre is farther from the midline than dist1 + R, no outer solution
            // exists, and the empty array returns without testing the inner case.
            if (dist3 < dist2)
            {
                return arr;
            }

            double x = Math.Sqrt(Math.Pow(dist3, 2) - Math.Pow(dist2, 2));

            // ip is the foot of the circle's centre on pLine, and the solution centres lie along
            // pLine on either side of it.
            gPoint ip = Intersect(Perpendicular(pLine, cir.Center), pLine);

            // angle of pLine, same as the angle of l1 & l2
            double pAngle = Globals.GetAngle(pLine.StartPoint, pLine.EndPoint);


            // two externally tangent solutions
            // the centers of the circles lie on pLine
            arr.AddItem(new Apollonius.ApolloniusCircle(ip.Polar(pAngle, x), dist1));
            arr.AddItem(new Apollonius.ApolloniusCircle(ip.Polar(pAngle, -x), dist1));

            // internally tangent solutions, centre at distance |dist1 - radius| from cir.Center
            double dist4 = Math.Abs(dist1 - cir.Radius);
            // Inner tangency needs |dist1 − R| to reach the midline. At equality x2 is 0 and the
            // same circle is added twice.
            if (dist4 >= dist2)
            {
                double x2 = Math.Sqrt(Math.Pow(dist4, 2) - Math.Pow(dist2, 2));
                arr.AddItem(new Apollonius.ApolloniusCircle(ip.Polar(pAngle, x2), dist1));
                arr.AddItem(new Apollonius.ApolloniusCircle(ip.Polar(pAngle, -x2), dist1));
            }

            return arr;
        }
        // circles tangent to two lines and a circle
        public static vdArray<ApolloniusCircle> LLC(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2, Apollonius.ApolloniusCircle c)
        {

            // Builds the answer by construction around ip, the crossing of l1 and l2. It looks for
            // four points o where offset parallels to l1 and l2 cross. For each o, it scales ip
            // about o to fit c's centre, giving a centre, and the radius is measured to l1.
            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();
            // intersection point
            gPoint ip = Intersect(l1, l2);
            // Parallel lines have no crossing and are handled by LLCparal.
            if (ip == null)
            {
                return LLCparal(l1, l2, c);
            }

            // A circle of near-zero radius is treated as the point at its centre.
            if (Globals.AreEqual(c.Radius, 0, Globals.DefaultLinearEquality))
            {
                return LLP(l1, l2, c.Center);
            }

            // point on the line with the same angle as l1
            gPoint p1 = ip.Polar(Globals.GetAngle(l1.StartPoint, l1.EndPoint), 1);

            // point on the line with the same angle as l2
            gPoint p2 = ip.Polar(Globals.GetAngle(l2.StartPoint, l2.EndPoint), 1);

            // line with the angle of l1 and intersecting at ip
            Apollonius.ApolloniusLine f0 = new Apollonius.ApolloniusLine(ip, p1);

            // line with the angle of l2 and intersecting at ip
            Apollonius.ApolloniusLine f1 = new Apollonius.ApolloniusLine(ip, p2);

            // center at the c.center
            gPoint tp1 = c.Center;

            // translated point upword by c.radius
            gPoint tp2 = Translation(tp1, 0, c.Radius);

            // ray based on c.center and translated p2 upword
            Apollonius.ApolloniusRay tr = new Apollonius.ApolloniusRay(tp2, tp1);
            // The ray runs from tp1 towards tp2, so fraction 1 gives back tp2. h0 is therefore one
            // radius straight above c's centre.
            gPoint h0 = PointOnObject(tr, 1);

            // circle centered at c.center with some radius
            Apollonius.ApolloniusCircle theCircle = new Apollonius.ApolloniusCircle(tp1, h0);

            // vector translation from h0 to c.center along ip
            gPoint n0 = VectorTranslation(h0, tp1, ip);

            // circle centered at ip with some radius
            Apollonius.ApolloniusCircle rCircle = new Apollonius.ApolloniusCircle(ip, n0);

            // compute rotation angle based on next point, center point,the circle etc
            gPoint angle1 = Rotation_MarkedAngle(n0, ip, n0, ip, p1);
            // Since n0 − ip equals h0 − tp1, rCircle is c moved to centre ip with the same radius.
            // angle1 and angle2 lie on rCircle because Rotation_MarkedAngle keeps the distance |n0
            // ip|.
            gPoint angle2 = Rotation_MarkedAngle(n0, ip, n0, ip, p2);

            // rotate right
            gPoint angle3_r = Rotation(angle1, ip, Math.PI / 2);
            // rotate left
            gPoint angle3_l = Rotation(angle1, ip, -Math.PI / 2);
            // parallel to f0
            Apollonius.ApolloniusLine fn_f0t1 = Parallel(f0, angle3_r);
            // parallel to f0
            Apollonius.ApolloniusLine fn_f0t2 = Parallel(f0, angle3_l);

            //rotate left
            gPoint angle4_l = Rotation(angle2, ip, -Math.PI / 2);
            //rotate right
            gPoint angle4_r = Rotation(angle2, ip, Math.PI / 2);

            // line angle4_l - angle4_r should parallel to angle3_r - angle3_l
            Apollonius.ApolloniusLine fn_f1t2 = Parallel(f1, angle4_l);
            // fn_f0t1 and fn_f0t2 are parallels to l1 through points a quarter turn either side of
            // angle1 on rCircle. fn_f1t2 and fn_f1t3 do the same for l2 around angle2. Their four
            // crossings o, o1, o2 and o3 each produce two solutions.
            Apollonius.ApolloniusLine fn_f1t3 = Parallel(f1, angle4_r);

            // intersection of fn_f0t1 and fn_f1t2 
            gPoint o = Intersect(fn_f1t2, fn_f0t1);
            // based on o and c.center construe a line
            Apollonius.ApolloniusLine kr = new Apollonius.ApolloniusLine(o, tp1);
            // based on o and ip construe a line
            Apollonius.ApolloniusLine oip = new Apollonius.ApolloniusLine(o, ip);

            // vec(center - o), new center 1

            // intersection point 1 between rCircle and the line kr
            gPoint ip1_1 = Intersect1(kr, rCircle);
            // dilation of ip about o by the ratio of o-c.center to o-ip1_1
            gPoint d1_1 = Dilation_3PtRatio(ip, o, o, ip1_1, tp1);

            // circle centered at d1_1 and passing through c.center
            Apollonius.ApolloniusCircle c1_1 = new Apollonius.ApolloniusCircle(d1_1, tp1);

            // segments from ip to the intersection point and from d1_1 to c.center
            Apollonius.ApolloniusSegment ee1_1 = new Apollonius.ApolloniusSegment(ip, ip1_1);
            Apollonius.ApolloniusSegment ee1_2 = new Apollonius.ApolloniusSegment(d1_1, tp1);

            // perpendicular to f0 through d1_1
            Apollonius.ApolloniusLine per1_1 = Perpendicular(f0, d1_1);

            // foot of the perpendicular on f0
            gPoint pint1_1 = Intersect(per1_1, f0);
            // circle centered at d1_1 and tangent to f0
            Apollonius.ApolloniusCircle re1_1 = new Apollonius.ApolloniusCircle(d1_1, pint1_1);
            // add to new generated circles
            arr.AddItem(re1_1);


            // second intersection point gives center 2
            gPoint ip2_1 = Intersect2(kr, rCircle);
            // Intersect2 takes the other cut of kr with rCircle. Scaling ip about o by |o tp1| /
            // |o ip2_1| gives the second centre for o.
            gPoint d1_2 = Dilation_3PtRatio(ip, o, o, ip2_1, tp1);
            // As with re1_1, the radius runs to the foot on f0, which passes through ip in l1's
            // direction and is therefore l1 itself.
            Apollonius.ApolloniusLine per1_2 = Perpendicular(f0, d1_2);
            gPoint pint1_2 = Intersect(per1_2, f0);
            Apollonius.ApolloniusCircle re1_2 = new Apollonius.ApolloniusCircle(d1_2, pint1_2);
            arr.AddItem(re1_2);


            // o1 is the crossing of fn_f1t2 with fn_f0t2, and the same two steps follow. The
            // method adds eight circles in all, two per crossing, in this order.
            gPoint o1 = Intersect(fn_f1t2, fn_f0t2);
            Apollonius.ApolloniusLine kr1 = new Apollonius.ApolloniusLine(o1, tp1);
            Apollonius.ApolloniusLine oips = new Apollonius.ApolloniusLine(o1, ip);

            gPoint ip3_1 = Intersect1(kr1, rCircle);
            gPoint d2_1 = Dilation_3PtRatio(ip, o1, o1, ip3_1, tp1);
            Apollonius.ApolloniusLine per2_1 = Perpendicular(f0, d2_1);
            gPoint pint2_1 = Intersect(per2_1, f0);
            Apollonius.ApolloniusCircle re2_1 = new Apollonius.ApolloniusCircle(d2_1, pint2_1);
            arr.AddItem(re2_1);

            // vec(c center, ip), center 2
            gPoint ip4_1 = Intersect2(kr1, rCircle);
            // Scaling by the other cut of kr1 with rCircle gives the second centre for o1.
            gPoint d2_2 = Dilation_3PtRatio(ip, o1, o1, ip4_1, tp1);
            Apollonius.ApolloniusLine per2_2 = Perpendicular(f0, d2_2);
            gPoint pint2_2 = Intersect(per2_2, f0);
            Apollonius.ApolloniusCircle re2_2 = new Apollonius.ApolloniusCircle(d2_2, pint2_2);
            arr.AddItem(re2_2);

            // o2 pairs the l2 parallel through angle4_r with the l1 parallel through angle3_r.
            gPoint o2 = Intersect(fn_f1t3, fn_f0t1);
            Apollonius.ApolloniusLine kr2 = new Apollonius.ApolloniusLine(o2, tp1);
            Apollonius.ApolloniusLine opips = new Apollonius.ApolloniusLine(o2, ip);

            // to vec(center, ip), center 1
            gPoint ip5_1 = Intersect1(kr2, rCircle);
            gPoint d3_1 = Dilation_3PtRatio(ip, o2, o2, ip5_1, tp1);
            Apollonius.ApolloniusLine per3_1 = Perpendicular(f0, d3_1);
            gPoint pint3_1 = Intersect(per3_1, f0);
            Apollonius.ApolloniusCircle re3_1 = new Apollonius.ApolloniusCircle(d3_1, pint3_1);
            arr.AddItem(re3_1);


            //to vec(center, ip), center 2
            gPoint ip6_1 = Intersect2(kr2, rCircle);
            gPoint d3_2 = Dilation_3PtRatio(ip, o2, o2, ip6_1, tp1);
            Apollonius.ApolloniusLine per3_2 = Perpendicular(f0, d3_2);
            gPoint pint3_2 = Intersect(per3_2, f0);
            Apollonius.ApolloniusCircle re3_2 = new Apollonius.ApolloniusCircle(d3_2, pint3_2);
            arr.AddItem(re3_2);

            // o3 pairs the remaining two parallels, through angle4_r and angle3_l.
            gPoint o3 = Intersect(fn_f1t3, fn_f0t2);
            Apollonius.ApolloniusLine kr3 = new Apollonius.ApolloniusLine(o3, tp1);
            Apollonius.ApolloniusLine otip = new Apollonius.ApolloniusLine(o3, ip);

            // to vec(center, ip), center 1
            gPoint ip7_1 = Intersect1(kr3, rCircle);
            gPoint d4_1 = Dilation_3PtRatio(ip, o3, o3, ip7_1, tp1);
            Apollonius.ApolloniusLine per4_1 = Perpendicular(f0, d4_1);
            gPoint pint4_1 = Intersect(per4_1, f0);
            Apollonius.ApolloniusCircle re4_1 = new Apollonius.ApolloniusCircle(d4_1, pint4_1);
            arr.AddItem(re4_1);

            //to vec(center, ip), center 2
            gPoint ip8_1 = Intersect2(kr3, rCircle);
            gPoint d4_2 = Dilation_3PtRatio(ip, o3, o3, ip8_1, tp1);
            Apollonius.ApolloniusLine per4_2 = Perpendicular(f0, d4_2);
            gPoint pint4_2 = Intersect(per4_2, f0);
            Apollonius.ApolloniusCircle re4_2 = new Apollonius.ApolloniusCircle(d4_2, pint4_2);
            arr.AddItem(re4_2);
            return arr;
        }
        // circles passing through two points and tangent to a line
        public static vdArray<ApolloniusCircle> PPL(gPoint C, gPoint D, Apollonius.ApolloniusLine AB)
        {
            //compute intersection point
            gPoint IPA = new gPoint();
            // IPA is where the line through C and D meets AB. A zero count from the library marks
            // CD as parallel to AB.
            bool hasIPA = Globals.IntersectionLL2D(C, D, AB.StartPoint, AB.EndPoint, IPA) != 0;

            gPoint mp = gPoint.MidPoint(C, D);

            if (!hasIPA)
            {
                // C-D runs parallel to AB, so the only tangency point is the foot of mp on AB
                vdArray<Apollonius.ApolloniusCircle> single = new vdArray<Apollonius.ApolloniusCircle>();
                single.AddItem(PPP(C, D, Globals.LineNearestTo(AB.StartPoint, AB.EndPoint, mp, false)));
                return single;
            }
                    
            gPoint p1, p2;
            p1 = new gPoint();
            p2 = new gPoint();

            // Center is given by the intersection of the vector dividing the
            // distance between the projection and the given point and the line
            // generated by the projection
            gPoint mp2 = gPoint.MidPoint(IPA, mp);

            // The circle on diameter IPA–mp meets the circle on diameter CD at p1, where a line
            // from IPA touches the CD circle. |IPA p1|² is then |IPA C|·|IPA D|, the squared
            // distance from IPA to each touch point on AB. Example: C = (0, 1), D = (0, 4) with AB
            // on the x-axis give p1 = (1.2, 1.6), distance 2, and touch points (±2, 0).
            Globals.IntersectionCC2D(mp2, mp2.Distance2D(IPA), mp, mp.Distance2D(C), p1, p2);

            gPoint IC1, IC2;

            IC1 = new gPoint();
            IC2 = new gPoint();


            // With Center intersection points are generated
            // Two 3 point circles can be generated now
            Globals.IntersectionLC2D(AB.StartPoint, AB.EndPoint, IPA, IPA.Distance2D(p1), IC1, IC2);

            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();
            // Each touch point on AB, with C and D, fixes one circle through PPP, so two circles
            // come back.
            arr.AddItem(PPP(C, D, IC1));
            arr.AddItem(PPP(C, D, IC2));
            
            return arr;

        }

        /// <summary>
        /// Returns the circle through A, B and C. The perpendicular bisectors of AB and BC, each
        /// given by its midpoint and a point one unit along the quarter-turned direction, cross at
        /// the centre, and the radius is the distance to A. Example: A = (0, 0), B = (2, 0), C =
        /// (0, 2) give centre (1, 1) and radius √2.
        /// </summary>
        public static ApolloniusCircle PPP(gPoint A, gPoint B, gPoint C)
        {
            // midpoints of the two given
            gPoint midpoint1 = gPoint.MidPoint(A, B);
            gPoint midpoint2 = gPoint.MidPoint(B, C);

            gPoint ip = new gPoint();
            // perpendicular line

            double perLine1 = Globals.GetAngle(A, B) + 1.5707963267948;
            double perLine2 = Globals.GetAngle(B, C) + 1.5707963267948;

            Globals.IntersectionLL2D(midpoint1, midpoint1.Polar(perLine1, 1), midpoint2, midpoint2.Polar(perLine2, 1), ip);
            return new Apollonius.ApolloniusCircle(ip, ip.Distance2D(A));

        }

        /// <summary>
        /// Shrinks the larger circle c1 to its centre t1. c2's radius is changed by c1's radius and
        /// the line is offset by c1's radius to each side. Each case then becomes circles through
        /// t1 that touch an offset line (f3 or f3_2) and a resized c2 (c3 or c3_2). Eight circles
        /// are built, each with its radius measured back to the original line.
        /// </summary>
        public static vdArray<ApolloniusCircle> LCC(Apollonius.ApolloniusLine l, Apollonius.ApolloniusCircle c1, Apollonius.ApolloniusCircle c2)
        {

            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();

            // Orders the circles so that c1 has the larger radius; the swap changes only the local
            // references.
            if (c1.Radius < c2.Radius)
            {
                Apollonius.ApolloniusCircle temp;
                temp = c1;
                c1 = c2;
                c2 = temp;
            }

            // Two point-like circles reduce to PPL through their centres.
            if (Globals.AreEqual(c1.Radius, 0, Globals.DefaultLinearEquality) && Globals.AreEqual(c2.Radius, 0, Globals.DefaultLinearEquality))
            {
                return PPL(c1.Center, c2.Center, l);
            }
            // Equal radii are pulled apart by a relative Globals.DefaultLinearEquality. After the
            // swap c1 is not the smaller, so the else branch shrinks c2 unless c1 is larger by
            // less than the tolerance. This sets Radius on the caller's own circle object.
            if (Globals.AreEqual(c1.Radius, c2.Radius, Globals.DefaultLinearEquality))
            {
                if (c1.Radius > c2.Radius)
                {
                    c1.Radius += c1.Radius * Globals.DefaultLinearEquality;
                }
                else
                {
                    c2.Radius -= c2.Radius * Globals.DefaultLinearEquality;
                }
            }
            // t1 and t5 are new points at the two centres. c and c_p are rebuilt from a centre and
            // a point one radius to the right, so they match c1 and c2.
            gPoint t1 = new gPoint(c1.Center.x, c1.Center.y);
            gPoint t2 = Translation(t1, c1.Radius, 0);
            Apollonius.ApolloniusRay tr = new Apollonius.ApolloniusRay(t2, t1);
            gPoint p1 = PointOnObject(tr, 1);
            Apollonius.ApolloniusCircle c = new Apollonius.ApolloniusCircle(t1, p1);
            gPoint t5 = new gPoint(c2.Center.x, c2.Center.y);
            gPoint t6 = Translation(t5, c2.Radius, 0);
            Apollonius.ApolloniusCircle c_p = new Apollonius.ApolloniusCircle(t5, t6);
            // f_c runs through the line's two points in reverse order. It is the same infinite
            // line, and every final radius is measured to it.
            gPoint p3 = new gPoint(l.StartPoint.x, l.StartPoint.y);
            gPoint p4 = new gPoint(l.EndPoint.x, l.EndPoint.y);
            Apollonius.ApolloniusCircle c2_tr = new Apollonius.ApolloniusCircle(p3, p4);
            gPoint t7 = new gPoint(l.EndPoint.x, l.EndPoint.y);
            Apollonius.ApolloniusLine f_c = new Apollonius.ApolloniusLine(t7, p3);
            // n and n2 are the two ends of c1's diameter perpendicular to the line, n4 is t1's
            // foot on the line, and n3 is a point of c2 on its own perpendicular.
            Apollonius.ApolloniusLine f_c_p = Perpendicular(f_c, t1);
            gPoint n = Intersect1(f_c_p, c);
            gPoint n2 = Intersect2(f_c_p, c);
            Apollonius.ApolloniusLine f_c2 = Perpendicular(f_c, t5);
            gPoint n3 = Intersect1(f_c2, c_p);
            gPoint n4 = Intersect(f_c_p, f_c);
            // vec1_to_c is n moved by t1→n3, so its distance from t5 adds two perpendicular
            // offsets of lengths R1 and R2, giving R1 + R2 or |R2 − R1|. Example: R1 = 3 and R2 =
            // 1 give c3 and c3_2 radii of 4 and 2 in some order.
            gPoint vec1_to_c = VectorTranslation(n, t1, n3);
            Apollonius.ApolloniusCircle c3 = new Apollonius.ApolloniusCircle(t5, vec1_to_c);
            // vec2_to_c is n4 shifted by t1 − n, a perpendicular step of length R1, so f3 is the
            // line offset by c1's radius. f3_2 uses n2 and lies on the other side.
            gPoint vec2_to_c = VectorTranslation(t1, n, n4);
            Apollonius.ApolloniusLine f3 = Parallel(f_c, vec2_to_c);
            gPoint vec1_to_c1 = VectorTranslation(n2, t1, n3);
            Apollonius.ApolloniusCircle c3_2 = new Apollonius.ApolloniusCircle(t5, vec1_to_c1);
            gPoint vec2_to_c1 = VectorTranslation(t1, n2, n4);
            Apollonius.ApolloniusLine f3_2 = Parallel(f_c, vec2_to_c1);

            // i3 and i3_2 are c3's points on f_c2, the perpendicular through c2's centre, and i3_3
            // is where f_c2 crosses f3. i3_perp is the perpendicular bisector of t1 and i3_3.
            gPoint i3 = Intersect2(f_c2, c3);
            gPoint i3_2 = Intersect1(f_c2, c3);
            gPoint i3_3 = Intersect(f_c2, f3);
            gPoint mp = Dilation(t1, i3_3, 0.5);
            Apollonius.ApolloniusLine i3_l = new Apollonius.ApolloniusLine(t1, i3_3);
            Apollonius.ApolloniusLine i3_perp = Perpendicular(i3_l, mp);

            // Finds the same three points and bisector for c3_2 and f3_2.
            gPoint i4 = Intersect2(f_c2, c3_2);
            gPoint i4_2 = Intersect1(f_c2, c3_2);
            gPoint i4_3 = Intersect(f_c2, f3_2);
            gPoint mp2 = Dilation(t1, i4_3, 0.5);
            Apollonius.ApolloniusLine i4_l = new Apollonius.ApolloniusLine(t1, i4_3);
            Apollonius.ApolloniusLine i4_perp = Perpendicular(i4_l, mp2);

            // t9 is halfway between i3_2 and i3_3, and l1 is the line through t9 parallel to the
            // given line. t10 lies on both l1 and i3_perp, so it is as far from t1 as from i3_3,
            // and c4 is centred there through t1.
            gPoint t9 = Dilation(i3_2, i3_3, 0.5);
            Apollonius.ApolloniusLine l1 = Perpendicular(f_c2, t9);

            gPoint t10 = Intersect(i3_perp, l1);
            Apollonius.ApolloniusCircle c4 = new Apollonius.ApolloniusCircle(t10, t1);

            // l_c joins t1 to i3 and meets the offset line f3 at l_c_point. l_c_l1, the
            // perpendicular to l_c through t10, is where this group's centres are taken.
            Apollonius.ApolloniusLine l_c = new Apollonius.ApolloniusLine(t1, i3);
            gPoint l_c_point = Intersect(l_c, f3);
            Apollonius.ApolloniusLine l_c_l1 = Perpendicular(l_c, t10);
            gPoint l_c_p_int = Reflection(t1, l_c_l1);
            // r_c is the circle on diameter l_c_point–t10, since l_int is their midpoint. Its
            // second crossing with c4 sets the radius of c_1 about l_c_point, and c_1 cuts f3 at
            // l_c_1 and l_c_2.
            gPoint l_int = Dilation(l_c_point, t10, 0.5);
            Apollonius.ApolloniusCircle r_c = new Apollonius.ApolloniusCircle(l_int, l_c_point);
            gPoint c_el_int = Intersect2(r_c, c4);
            Apollonius.ApolloniusSegment se_c = new Apollonius.ApolloniusSegment(l_c_point, c_el_int);
            Apollonius.ApolloniusCircle c_1 = new Apollonius.ApolloniusCircle(l_c_point, c_el_int);
            gPoint l_c_1 = Intersect1(f3, c_1);
            gPoint l_c_2 = Intersect2(f3, c_1);
            // At each cut point, a perpendicular to f3 meets l_c_l1 at a centre. The radius
            // reaches the foot on f_c, the original line, which is parallel to f3.
            Apollonius.ApolloniusLine l_c_l1_1 = Perpendicular(f3, l_c_1);
            gPoint re_l_c_1 = Intersect(l_c_l1_1, l_c_l1);
            gPoint re_l_c_1_ = Intersect(l_c_l1_1, f_c);
            Apollonius.ApolloniusCircle re_c_p_1 = new Apollonius.ApolloniusCircle(re_l_c_1, re_l_c_1_);
            arr.AddItem(re_c_p_1);

            Apollonius.ApolloniusLine l_c_l_2 = Perpendicular(f3, l_c_2);
            gPoint re_l_c_2 = Intersect(l_c_l_2, l_c_l1);
            gPoint re_l_c_2_ = Intersect(l_c_l_2, f_c);
            Apollonius.ApolloniusCircle re_c_p_2 = new Apollonius.ApolloniusCircle(re_l_c_2, re_l_c_2_);
            arr.AddItem(re_c_p_2);

            // The second group takes t14 halfway from i3 to i4_3, the centre t10_2 on i4_perp, the
            // line from t1 through i3_2 and the offset f3_2. Its steps otherwise match the first
            // group.
            gPoint t14 = Dilation(i3, i4_3, 0.5);
            Apollonius.ApolloniusLine l2 = Perpendicular(f_c2, t14);
            gPoint t10_2 = Intersect(i4_perp, l2);
            Apollonius.ApolloniusCircle c_2 = new Apollonius.ApolloniusCircle(t10_2, t1);

            Apollonius.ApolloniusLine l_c2 = new Apollonius.ApolloniusLine(t1, i3_2);
            gPoint l_c_3 = Intersect(l_c2, f3_2);
            Apollonius.ApolloniusLine l_c2_l2 = Perpendicular(l_c2, t10_2);
            gPoint l_int2 = Dilation(l_c_3, t10_2, 0.5);
            Apollonius.ApolloniusCircle r_c2 = new Apollonius.ApolloniusCircle(l_int2, l_c_3);
            gPoint c2_el_int = Intersect2(r_c2, c_2);
            Apollonius.ApolloniusCircle c_3 = new Apollonius.ApolloniusCircle(l_c_3, c2_el_int);
            gPoint l_c_3_1 = Intersect1(f3_2, c_3);
            gPoint l_c_3_2 = Intersect2(f3_2, c_3);
            Apollonius.ApolloniusLine l_c_l2_1 = Perpendicular(f3_2, l_c_3_1);
            gPoint re_l_c_3 = Intersect(l_c_l2_1, l_c2_l2);
            gPoint re_l_c_3_ = Intersect(l_c_l2_1, f_c);
            Apollonius.ApolloniusCircle re_c_p_3 = new Apollonius.ApolloniusCircle(re_l_c_3, re_l_c_3_);
            arr.AddItem(re_c_p_3);

            Apollonius.ApolloniusLine l_c_l2_2 = Perpendicular(f3_2, l_c_3_2);
            gPoint re_l_c_4 = Intersect(l_c_l2_2, l_c2_l2);
            gPoint re_l_c_4_ = Intersect(l_c_l2_2, f_c);
            Apollonius.ApolloniusCircle re_c_p_4 = new Apollonius.ApolloniusCircle(re_l_c_4, re_l_c_4_);
            arr.AddItem(re_c_p_4);

            // The third group takes t15 between i4_2 and i3_3, a centre on i3_perp, the line from
            // t1 through i4 and the offset f3. Its perpendiculars are drawn to f_c, which has f3's
            // direction.
            gPoint t15 = Dilation(i4_2, i3_3, 0.5);
            Apollonius.ApolloniusLine l3 = Perpendicular(f_c2, t15);
            gPoint t10_3 = Intersect(i3_perp, l3);
            Apollonius.ApolloniusCircle c_4 = new Apollonius.ApolloniusCircle(t10_3, t1);

            Apollonius.ApolloniusLine l_c3 = new Apollonius.ApolloniusLine(t1, i4);
            gPoint l_c_5 = Intersect(l_c3, f3);
            Apollonius.ApolloniusLine l_c3_l3 = Perpendicular(l_c3, t10_3);
            gPoint l_int3 = Dilation(l_c_5, t10_3, 0.5);
            Apollonius.ApolloniusCircle r_c3 = new Apollonius.ApolloniusCircle(l_int3, l_c_5);
            gPoint c3_el_int = Intersect2(r_c3, c_4);
            Apollonius.ApolloniusCircle c_5 = new Apollonius.ApolloniusCircle(l_c_5, c3_el_int);
            gPoint l_c_5_1 = Intersect1(f3, c_5);
            gPoint l_c_5_2 = Intersect2(f3, c_5);
            Apollonius.ApolloniusLine l_c_l3_1 = Perpendicular(f_c, l_c_5_1);
            gPoint re_l_c_5 = Intersect(l_c_l3_1, l_c3_l3);
            gPoint re_l_c_5_ = Intersect(l_c_l3_1, f_c);
            Apollonius.ApolloniusCircle re_c_p_5 = new Apollonius.ApolloniusCircle(re_l_c_5, re_l_c_5_);
            arr.AddItem(re_c_p_5);

            Apollonius.ApolloniusLine l_c_l3_2 = Perpendicular(f_c, l_c_5_2);
            gPoint re_l_c_6 = Intersect(l_c_l3_2, l_c3_l3);
            gPoint re_l_c_6_ = Intersect(l_c_l3_2, f_c);
            Apollonius.ApolloniusCircle re_c_p_6 = new Apollonius.ApolloniusCircle(re_l_c_6, re_l_c_6_);
            arr.AddItem(re_c_p_6);

            // The fourth group takes t16 between i4 and i4_3, a centre on i4_perp, the line from
            // t1 through i4_2 and the offset f3_2.
            gPoint t16 = Dilation(i4, i4_3, 0.5);
            Apollonius.ApolloniusLine l4 = Perpendicular(f_c2, t16);
            gPoint t10_4 = Intersect(i4_perp, l4);
            Apollonius.ApolloniusCircle c_6 = new Apollonius.ApolloniusCircle(t10_4, t1);

            Apollonius.ApolloniusLine l_c4 = new Apollonius.ApolloniusLine(t1, i4_2);
            gPoint l_c_7 = Intersect(l_c4, f3_2);
            Apollonius.ApolloniusLine l_c4_l4 = Perpendicular(l_c4, t10_4);
            gPoint l_int4 = Dilation(l_c_7, t10_4, 0.5);
            Apollonius.ApolloniusCircle r_c4 = new Apollonius.ApolloniusCircle(l_int4, l_c_7);
            gPoint c4_el_int = Intersect2(r_c4, c_6);
            Apollonius.ApolloniusCircle c_7 = new Apollonius.ApolloniusCircle(l_c_7, c4_el_int);
            gPoint l_c_7_1 = Intersect1(f3_2, c_7);
            gPoint l_c_7_2 = Intersect2(f3_2, c_7);
            Apollonius.ApolloniusLine l_c_l4_1 = Perpendicular(f_c, l_c_7_1);
            gPoint re_l_c_7 = Intersect(l_c_l4_1, l_c4_l4);
            gPoint re_l_c_7_ = Intersect(l_c_l4_1, f_c);
            Apollonius.ApolloniusCircle re_c_p_7 = new Apollonius.ApolloniusCircle(re_l_c_7, re_l_c_7_);
            arr.AddItem(re_c_p_7);

            Apollonius.ApolloniusLine l_c_l4_2 = Perpendicular(f_c, l_c_7_2);
            gPoint re_l_c_8 = Intersect(l_c_l4_2, l_c4_l4);
            gPoint re_l_c_8_ = Intersect(l_c_l4_2, f_c);
            Apollonius.ApolloniusCircle re_c_p_8 = new Apollonius.ApolloniusCircle(re_l_c_8, re_l_c_8_);
            arr.AddItem(re_c_p_8);

            // Returns eight circles, two from each group, in group order.
            return arr;

        }
        // recall LLP is invoked only when l1 is not parallel with l2
        internal static vdArray<ApolloniusCircle> LLP(Apollonius.ApolloniusLine l1, Apollonius.ApolloniusLine l2, gPoint p)
        {
            // Works by scaling about the lines' crossing. For each bisector, a helper circle
            // touching both lines is found, and the line from the crossing through p cuts it. The
            // scaling that takes a cut point to p takes the helper's centre to a solution centre.
            vdArray<Apollonius.ApolloniusCircle> arr = new vdArray<Apollonius.ApolloniusCircle>();

            gPoint intersection = Intersect(l1, l2);

            gPoint pt2 = p;
            // line crossing p on intersection point
            Apollonius.ApolloniusLine line = new Apollonius.ApolloniusLine(intersection, pt2);

            // by default the mid point of intersection point and p
            gPoint dp = PointOnObject(line, 0.5);

            // bisector of l1 and l2
            Apollonius.ApolloniusLine bisectorLine = bisector(l1, l2);
            // pbisector, the perpendicular to bisectorLine at the crossing, is the other angle
            // bisector.
            Apollonius.ApolloniusLine pbisector = Perpendicular(bisectorLine, intersection);

            // helper circles tangent to l1 and l2
            vdArray<Apollonius.ApolloniusCircle> sol = new vdArray<Apollonius.ApolloniusCircle>();

            // centers on bisectorLine and pbisector nearest to dp
            gPoint my = Globals.LineNearestTo(bisectorLine.StartPoint, bisectorLine.EndPoint, dp, false);
            // my and my2 are the feet of dp on the two bisectors. A point on a bisector is equally
            // far from l1 and l2, so the radius measured to l1 gives a circle touching both.
            gPoint my2 = Globals.LineNearestTo(pbisector.StartPoint, pbisector.EndPoint, dp, false);
            // my,my2 are circles and both tanget to the two lines l1 and l2, hence computation of 
            // distance between points and lines

            sol.AddItem(new Apollonius.ApolloniusCircle(my, my.DistanceFromLine(l1.StartPoint, l1.EndPoint)));
            sol.AddItem(new Apollonius.ApolloniusCircle(my2, my2.DistanceFromLine(l1.StartPoint, l1.EndPoint)));
            // Each helper circle that the line through p cuts gives two centres, and a miss is
            // skipped, so up to four circles come back. The output points passed in the test are
            // discarded, and only the count is read.
            foreach (Apollonius.ApolloniusCircle thisCircle in sol)
            {
                if (Globals.IntersectionLC2D(line.StartPoint, line.EndPoint, thisCircle.Center, thisCircle.Radius, new gPoint(), new gPoint()) == 0)
                {
                    continue;
                }
                // intersection points of line and the current circle
                gPoint h = Intersect1(line, thisCircle);
                gPoint h2 = Intersect2(line, thisCircle);
                //two centers from point
                Apollonius.ApolloniusLine cline1 = new Apollonius.ApolloniusLine(h, thisCircle.Center);
                // The parallel to each cline through p meets pline, the line from the crossing
                // through the helper centre, at the centre that a scaling about the crossing gives
                // when it maps h or h2 to p.
                Apollonius.ApolloniusLine cline2 = new Apollonius.ApolloniusLine(h2, thisCircle.Center);
                // parallels through p
                Apollonius.ApolloniusLine tLine1 = Parallel(cline1, p);
                Apollonius.ApolloniusLine tLine2 = Parallel(cline2, p);

                // line through the intersection point and the center of the current circle
                Apollonius.ApolloniusLine pline = new Apollonius.ApolloniusLine(intersection, thisCircle.Center);

                // intersection of the parallel line and pline is the center of a resulting circle
                gPoint ncenter = Intersect(tLine1, pline);
                // create some circle
                arr.AddItem(new Apollonius.ApolloniusCircle(ncenter, ncenter.DistanceFromLine(l1.StartPoint, l1.EndPoint)));
                // The radius is again the distance to l1, which equals the distance to l2 because
                // ncenter lies on the bisector through the helper centre.
                ncenter = Intersect(tLine2, pline);
                arr.AddItem(new Apollonius.ApolloniusCircle(ncenter, ncenter.DistanceFromLine(l1.StartPoint, l1.EndPoint)));
            }

            return arr;
        }

        #endregion public methods
        #region small data structure to hold geometry objects within class Apollonius
        // circle objects
        public class ApolloniusCircle
        {
            private double mRadius = new double();
            private gPoint mCenter = new gPoint();
            /// <summary>
            /// Both constructors write the centre into the circle's own gPoint through CopyFrom and
            /// do not keep the caller's object. The second constructor takes the radius as the
            /// distance from center to radPoint.
            /// </summary>
            public ApolloniusCircle(gPoint center, double Radius)
            {
                mCenter.CopyFrom(center);
                mRadius = Radius;
            }
            public ApolloniusCircle(gPoint center, gPoint radPoint)
            {
                mCenter.CopyFrom(center);
                mRadius = center.Distance2D(radPoint);
            }
            /// <summary>
            /// The getter hands out the internal gPoint, so changing the returned point moves the
            /// circle, while the setter writes into that same object.
            /// </summary>
            public gPoint Center
            {
                get { return mCenter; }
                set { mCenter.CopyFrom(value); }
            }
            public double Radius
            {
                // The radius is not checked for sign; LCC assigns it directly to separate equal
                // radii.
                get { return mRadius; }
                set { mRadius = value; }
            }
        }
        // line object
        public class ApolloniusLine
        {
            private gPoint mStartPoint = new gPoint();
            private gPoint mEndPoint = new gPoint();
            /// <summary>
            /// Both points go into gPoints owned by the line. The helpers treat it as an infinite
            /// line through them.
            /// </summary>
            public ApolloniusLine(gPoint startPoint, gPoint endPoint)
            {
                mStartPoint.CopyFrom(startPoint);
                mEndPoint.CopyFrom(endPoint);
            }
            public gPoint StartPoint
            {
                get { return mStartPoint; }
                set { mStartPoint.CopyFrom(value); }
            }
            public gPoint EndPoint
            {
                get { return mEndPoint; }
                set { mEndPoint.CopyFrom(value); }
            }
            /// <summary>
            /// Computed from the two stored points on each read.
            /// </summary>
            public gPoint MidPoint
            {
                get { return gPoint.MidPoint(mStartPoint, mEndPoint); }
            }
        }
        //segment data structure
        internal class ApolloniusSegment
        {
            private gPoint mStartPoint = new gPoint();
            private gPoint mEndPoint = new gPoint();
            /// <summary>
            /// Stores its points the same way as ApolloniusLine. PointOnObject reads it from
            /// EndPoint towards StartPoint.
            /// </summary>
            public ApolloniusSegment(gPoint startPoint, gPoint endPoint)
            {
                mStartPoint.CopyFrom(startPoint);
                mEndPoint.CopyFrom(endPoint);
            }
            public gPoint StartPoint
            {
                get { return mStartPoint; }
                set { mStartPoint.CopyFrom(value); }
            }
            public gPoint EndPoint
            {
                get { return mEndPoint; }
                set { mEndPoint.CopyFrom(value); }
            }
        }
        // ray data structure
        internal class ApolloniusRay
        {
            private gPoint mStartPoint = new gPoint();
            private Vector mDirection = new Vector();
            private gPoint mEndPoint = new gPoint();
            /// <summary>
            /// The second argument becomes StartPoint and the first becomes EndPoint, so the ray
            /// points from p2 towards p1. StartPoint is written into the ray's own gPoint, while
            /// EndPoint holds the caller's p1 object itself. Direction holds what p2.Direction(p1)
            /// returns.
            /// </summary>
            public ApolloniusRay(gPoint p1, gPoint p2)
            {
                // assumption of 3d ray with direction associated with it
                mStartPoint.CopyFrom(p2);
                mDirection = p2.Direction(p1);
                mEndPoint = p1;
            }
            public gPoint StartPoint
            {
                get { return mStartPoint; }
                set { mStartPoint.CopyFrom(value); }
            }
            public Vector Direction
            {
                get { return mDirection; }
                set { mDirection.CopyFrom(value); }
            }
            /// <summary>
            /// PointOnObject measures the ray by StartPoint and EndPoint.
            /// </summary>
            public gPoint EndPoint
            {
                get { return mEndPoint; }
                set { mEndPoint.CopyFrom(value); }
            }
        }
        
        #endregion small data structure to hold geometry objects within class Apollonius
    }
}
