using System;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;

namespace MiviTro.SolidModel
{
    /// <summary>
    /// A set of static functions that performing Solid Modeling operations
    /// </summary>
    public static class ClippingOperations
    {

        /// <summary>
        /// <see cref="MiviTro.Professional.ComponentModel.vdFigure.vdFigureSerializeFlags.UseParallelFor"/> support.
        /// </summary>
        internal static bool UseParallelFor
        {
            get
            {
                // True only when the UseParallelFor bit is set in the global render flags.
                return ((int)vdRenderGlobalProperties.globalParallelFor & (int)vdFigure.vdFigureSerializeFlags.UseParallelFor) == (int)vdFigure.vdFigureSerializeFlags.UseParallelFor;
            }
        }

        /// <summary>
        /// Default General purpose tolerance. 
        /// The vertexes within the tolerance are considered as same point.
        /// </summary>
        public static double DefaultEquality = 1e-8;
        /// <summary>
        /// Tolerance to consider a face plane as one with 0 normal.
        /// (Normal Face Area)
        /// </summary>
        internal static double NormalEquality = 1e-8;
        /// <summary>
        /// Default tolerance to consider a value not capable of dividing.
        /// (zero)
        /// </summary>
        internal static double DivisionByZeroEquality = 1e-9;         

        /// <summary>
        /// Default tolerance to join 3d curves when performing boolean operations or slicing.
        /// User can manually join 3D curves using <see cref="DefaultEquality"/>
        /// </summary>
        public static double JoinCurvesEquality = 1e-5;


        /// <summary>
        /// Joining tolerance is never below JoinCurvesEquality. For example, equality 1e-8 gives
        /// 1e-5.
        /// </summary>
        internal static double JoinsEquality(double equality)
        {
            return Math.Max(equality, JoinCurvesEquality);
        }


#region Public Functions

        /// <summary>
        /// returns an array containing all the faces that are cut by a plane.
        /// Theis function can be used for section views.
        /// </summary>
        /// <param name="pface">Input Mesh.</param>
        /// <param name="origin">A point on the plane.</param>
        /// <param name="direction">A direction normal to the plane.</param>
        /// <param name="progress"></param>
        /// <param name="equality">tolerance.</param>
        /// <returns>Polygons that are cut by the plane.</returns>
        public static MiviTro.Generics.vdArray<gPoints> GetSlicedPolygons(IPolyface pface, gPoint origin, Vector direction, ProgressMeter progress, double equality)
        {
            // A zero tolerance means DefaultEquality.
            if (equality == 0) equality = DefaultEquality;
            return Pface3pt.frompolyface(pface).GetSlicedPolygons(origin, direction, progress, equality);
        }

        /// <summary>
        /// Cuts an input mesh with a plane and returns the same.
        /// </summary>
        /// <param name="result">Input polygon where the plane will cut.</param>
        /// <param name="origin">A point on the plane.</param>
        /// <param name="direction">A direction normal to the plane.</param>
        /// <param name="CreateCoverFaces">If true, planar faces will be created on the border of the cut.</param>
        /// <param name="progress"></param>
        /// <param name="equality">tolerance.</param>
        /// <param name="RejectedPolyface">will output the rejected mesh after cut.</param>
        /// <param name="newEdgesVisibility">If true the new created edges are visible.</param>
        public static void Slice(IPolyface result, gPoint origin, Vector direction, bool CreateCoverFaces, ProgressMeter progress, double equality, IPolyface RejectedPolyface, bool newEdgesVisibility)
        {
            
            if (equality == 0.0)
                equality = DefaultEquality;
            // The mesh is cut in its internal form, which holds the kept part. cutpolyface holds
            // the removed part, and it is only built when RejectedPolyface is requested.
            Pface3pt inpolyface = Pface3pt.frompolyface(result);
            Pface3pt cutpolyface = inpolyface.Slice(origin, direction, CreateCoverFaces, progress, equality, RejectedPolyface != null, newEdgesVisibility);
            // The vertex and face lists of result are replaced after slicing and the kept part is
            // written back. Texture coordinates are dropped.
            result.VertexList = new gPoints();
            result.FaceList = new Int32Array();
            result.TexCoords = null;
            inpolyface.AddToPolyFace(result, equality);
            if (RejectedPolyface != null)
                cutpolyface.AddToPolyFace(RejectedPolyface, equality);
            return;
        }

        /// <summary>
        /// Boolean operations
        /// </summary>
        /// <param name="result">output polyface.</param>
        /// <param name="A">Mesh A.</param>
        /// <param name="B">Mesh B.</param>
        /// <param name="operation">The operation that will be performed.</param>
        /// <param name="progress"></param>
        /// <param name="equality">Tolerance.</param>
        /// <param name="newEdgesVisibility">If true the new created edges are visible.</param>
        public static void Combine(IPolyface result, IPolyface A, IPolyface B, BooleanOperation operation, ProgressMeter progress, double equality, bool newEdgesVisibility)
        {

            if (equality == 0.0)
                equality = DefaultEquality;
            // polyfaceA is modified in place to hold the boolean result, which is then written to
            // result with the colour of A.
            Pface3pt polyfaceA = Pface3pt.frompolyface(A);
            Pface3pt polyfaceB = Pface3pt.frompolyface(B);
            polyfaceA.Combine(polyfaceB, operation, progress, equality, newEdgesVisibility);
            polyfaceA.AddToPolyFace(result, equality);
            result.MatchColor(A);
        

        }
        #endregion

        #region Private Functions
        //calculates the intersection between a plane and a triangle face in 3D space.
        internal static int Intersection3DTriangleHorizontalPlane(double equality, gPoint Tp1, gPoint Tp2, gPoint Tp3, Vector planeNormal, gPoint PlanePoint, out gPoint p1, out int i1, out gPoint p2, out int i2, out int onplaneflag)
        {
            double PlaneZ = PlanePoint.z;
            p1 = null;
            p2 = null;
            i1 = -1;
            i2 = -1;
            onplaneflag = 0;
            gPoint[] points = new gPoint[3] { Tp1, Tp2, Tp3 };
            List<int> onupside = new List<int>();
            List<int> ondownside = new List<int>();
            List<int> onplane = new List<int>();
            double dist1 = Tp1.z - PlaneZ;
            if (IsEqual(dist1, 0.0, equality))
                onplane.Add(0);
            else if (dist1 > 0.0)
                onupside.Add(0);
            else if (dist1 < 0.0)
                ondownside.Add(0);
            double dist2 = Tp2.z - PlaneZ;
            if (IsEqual(dist2, 0.0, equality))
                onplane.Add(1);
            else if (dist2 > 0.0)
                onupside.Add(1);
            else if (dist2 < 0.0)
                ondownside.Add(1);
            double dist3 = Tp3.z - PlaneZ;
            if (IsEqual(dist3, 0.0, equality))
                onplane.Add(2);
            else if (dist3 > 0.0)
                onupside.Add(2);
            else if (dist3 < 0.0)
                ondownside.Add(2);
            //triangle is on the one side of the plane, no intersection will exist
            if (onupside.Count == 3 || ondownside.Count == 3)
                return 0;
            //all triangle points is on the plane, the triangle is pararel to the plane 
            if (onplane.Count == 3)
                return 3;
            //if only 2 points are on the plane these are the intersection points      
            if (onplane.Count == 2)
            {
                p1 = new gPoint(points[onplane[0]]);
                p2 = new gPoint(points[onplane[1]]);
                i1 = onplane[0];
                onplaneflag |= 1;
                i2 = onplane[1];
                onplaneflag |= 2;
                return 1;
            }
            //if only one point is on the plane, and there is no triangle line that crosses the plane
            //one intersection point will be the one that is on the plane
            if (onplane.Count == 1 && (onupside.Count == 0 || ondownside.Count == 0))
            {
                p1 = new gPoint(points[onplane[0]]);
                p2 = new gPoint(points[onplane[0]]);
                i1 = onplane[0];
                onplaneflag |= 1;
                i2 = onplane[0];
                onplaneflag |= 2;
                return 2;
            }
            //Get Intersection points from the lines that crosses the plane
            gPoints intersections = new gPoints();
            MiviTro.Generics.vdArray<int> sidepointsmatch = new MiviTro.Generics.vdArray<int>();
            foreach (int i_up in onupside)
            {
                foreach (int i_down in ondownside)
                {
                    gPoint ip;
                    if (Intersection3DSegmentHorizontalPlane(equality, points[i_up], points[i_down], PlaneZ, true, out ip) == 1)
                    {
                        // Tags each crossing with the edge it lies on, by that edge's start
                        // vertex: edge 0-1 gives 0, edge 1-2 gives 1, edge 2-0 gives 2.
                        int ippointmatch = -1;
                        if (i_up == 1 || i_down == 1)
                            ippointmatch = Math.Min(i_up, i_down);
                        else
                            ippointmatch = Math.Max(i_up, i_down);
                        intersections.Add(ip);
                        sidepointsmatch.AddItem(ippointmatch);
                    }

                }
            }
            //if one of three points are on the plane, we go 
            //here to add this point to the generated result
            if (onplane.Count == 1)
            {
                intersections.Add(new gPoint(points[onplane[0]]));
                sidepointsmatch.AddItem(onplane[0]);
                onplaneflag |= 2;
            }

            // Anything other than exactly two points, for example when rounding misses a crossing,
            // counts as no cut.
            if (intersections.Count != 2)
                return 0;
            p1 = intersections[0];
            p2 = intersections[1];
            i1 = sidepointsmatch[0];
            i2 = sidepointsmatch[1];

            return 1;
        }

        //calculates the intersection between a plane and a triangle face in 3D space.
        internal static int Intersection3DTrianglePlane(double equality, gPoint Tp1, gPoint Tp2, gPoint Tp3, Vector planeNormal, gPoint PlanePoint, out gPoint p1, out int i1, out gPoint p2, out int i2, out int onplaneflag)
        {
            Vector normal = planeNormal;
            p1 = null;
            p2 = null;
            i1 = -1;
            i2 = -1;
            onplaneflag = 0;
            gPoint[] points = new gPoint[3] { Tp1, Tp2, Tp3 };
            List<int> onupside = new List<int>();
            List<int> ondownside = new List<int>();
            List<int> onplane = new List<int>();
            double dist1 = DistancePointToPlane(Tp1, normal, PlanePoint);
            if (IsEqual(dist1, 0.0, equality))
                onplane.Add(0);
            else if (dist1 > 0.0)
                onupside.Add(0);
            else if (dist1 < 0.0)
                ondownside.Add(0);
            double dist2 = DistancePointToPlane(Tp2, normal, PlanePoint);
            if (IsEqual(dist2, 0.0, equality))
                onplane.Add(1);
            else if (dist2 > 0.0)
                onupside.Add(1);
            else if (dist2 < 0.0)
                ondownside.Add(1);
            double dist3 = DistancePointToPlane(Tp3, normal, PlanePoint);
            if (IsEqual(dist3, 0.0, equality))
                onplane.Add(2);
            else if (dist3 > 0.0)
                onupside.Add(2);
            else if (dist3 < 0.0)
                ondownside.Add(2);
            //triangle is on the one side of the plane, no intersection will exist
            if (onupside.Count == 3 || ondownside.Count == 3)
                return 0;
            //all triangle points is on the plane, the triangle is pararel to the plane 
            if (onplane.Count == 3)
                return 3;
            //if only 2 points are on the plane these are the intersection points      
            if (onplane.Count == 2)
            {
                p1 = new gPoint(points[onplane[0]]);
                p2 = new gPoint(points[onplane[1]]);
                i1 = onplane[0];
                onplaneflag |= 1;
                i2 = onplane[1];
                onplaneflag |= 2;
                return 1;
            }
            //if only one point is on the plane, and there is no triangle line that crosses the plane
            //one intersection point will be the one that is on the plane
            if (onplane.Count == 1 && (onupside.Count == 0 || ondownside.Count == 0))
            {
                p1 = new gPoint(points[onplane[0]]);
                p2 = new gPoint(points[onplane[0]]);
                i1 = onplane[0];
                onplaneflag |= 1;
                i2 = onplane[0];
                onplaneflag |= 2;
                return 2;
            }
            //Get Intersection points from the lines that crosses the plane
            gPoints intersections = new gPoints();
            MiviTro.Generics.vdArray<int> sidepointsmatch = new MiviTro.Generics.vdArray<int>();
            foreach (int i_up in onupside)
            {
                foreach (int i_down in ondownside)
                {
                    gPoint ip;
                    if (Intersection3DSegmentPlane(equality, points[i_up], points[i_down], normal, PlanePoint, true, out ip) == 1)
                    {
                        int ippointmatch = -1;
                        if (i_up == 1 || i_down == 1)
                            ippointmatch = Math.Min(i_up, i_down);
                        else
                            ippointmatch = Math.Max(i_up, i_down);
                        intersections.Add(ip);
                        sidepointsmatch.AddItem(ippointmatch);
                    }

                }
            }
            //if one of three points are on the plane, we go 
            //here to add this point to the generated result
            if (onplane.Count == 1)
            {
                intersections.Add(new gPoint(points[onplane[0]]));
                sidepointsmatch.AddItem(onplane[0]);
                onplaneflag |= 2;
            }

            if (intersections.Count != 2)
                return 0;
            p1 = intersections[0];
            p2 = intersections[1];
            i1 = sidepointsmatch[0];
            i2 = sidepointsmatch[1];

            return 1;
        }

        internal delegate int Intersection3DTrianglePlaneDelegate(double equality, gPoint Tp1, gPoint Tp2, gPoint Tp3, Vector planeNormal, gPoint PlanePoint, out gPoint p1, out int i1, out gPoint p2, out int i2, out int onplaneflag);


        internal static int Intersection3DSegmentHorizontalPlane(double equality, gPoint LinePoint1, gPoint LinePoint2, double PlaneZ, bool bInsideLine, out gPoint I)
        {
            I = null;
            double lineX = LinePoint2.x - LinePoint1.x;
            double lineY = LinePoint2.y - LinePoint1.y;
            double lineZ = LinePoint2.z - LinePoint1.z;
            double planeClineX = LinePoint1.z - PlaneZ;
            double d = lineZ;
            double n = -planeClineX;
            if (IsEqual(d, 0.0, equality))
            {
                if (IsEqual(n, 0.0, equality))
                    return 2;
                return 0;
            }
            // u is the segment parameter of the hit. For example, z from 0 to 4 with PlaneZ 1
            // gives u = 0.25 and the hit point at z = 1.
            double u = n / d;
            if (bInsideLine)
            {
                if (IsEqual(u, 0.0, equality))
                {
                    I = LinePoint1.Clone() as gPoint;
                    return 1;
                }
                if (IsEqual(u, 1.0, equality))
                {
                    I = LinePoint2.Clone() as gPoint;
                    return 1;
                }
                if ((u < 0.0) || (u > 1.0))
                    return 0;
            }
            I = new gPoint(LinePoint1.x + (lineX * u),
                            LinePoint1.y + (lineY * u),
                            LinePoint1.z + (lineZ * u));
            return 1;
        }

        /// <summary>
        /// Same return codes as the horizontal version. d is the normal component of the segment
        /// direction, and n is the negated signed offset of LinePoint1 from the plane.
        /// </summary>
        internal static int Intersection3DSegmentPlane(double equality, gPoint LinePoint1, gPoint LinePoint2,
                                                    Vector planeNormal, gPoint PlanePoint, bool bInsideLine,
                                                    out gPoint I)
        {
            I = null;
            double lineX = LinePoint2.x - LinePoint1.x;
            double lineY = LinePoint2.y - LinePoint1.y;
            double lineZ = LinePoint2.z - LinePoint1.z;
            double planePointWLineX = LinePoint1.x - PlanePoint.x;
            double planePointWLineY = LinePoint1.y - PlanePoint.y;
            double planePointWLineZ = LinePoint1.z - PlanePoint.z;
            double d = planeNormal.x * lineX + planeNormal.y * lineY + planeNormal.z * lineZ;
            double n = -(planeNormal.x * planePointWLineX + planeNormal.y * planePointWLineY + planeNormal.z * planePointWLineZ);
            // Direction parallel to the plane: the segment is either in the plane (2) or never
            // meets it (0).
            if (IsEqual(d, 0.0, equality))
            {
                if (IsEqual(n, 0.0, equality))
                    return 2;
                return 0;
            }
            double u = n / d;
            if (bInsideLine)
            {
                if (IsEqual(u, 0.0, equality))
                {
                    I = LinePoint1.Clone() as gPoint;
                    return 1;
                }
                if (IsEqual(u, 1.0, equality))
                {
                    I = LinePoint2.Clone() as gPoint;
                    return 1;
                }
                if ((u < 0.0) || (u > 1.0))
                    return 0;
            }
            I = new gPoint(LinePoint1.x + (lineX * u),
                            LinePoint1.y + (lineY * u),
                            LinePoint1.z + (lineZ * u));
            return 1;
        }

        /// <summary>
        /// Returns false for collinear or coincident points, with v left as the unnormalized cross
        /// product. Otherwise v is the unit normal of (p2-p1)x(p3-p1).
        /// </summary>
        internal static bool CalculateNormal3P(double equality, gPoint p1, gPoint p2, gPoint p3, out Vector v)
        {
            double ax = p2.x - p1.x;
            double ay = p2.y - p1.y;
            double az = p2.z - p1.z;

            double bx = p3.x - p1.x;
            double by = p3.y - p1.y;
            double bz = p3.z - p1.z;

            v = new Vector(ay * bz - by * az, az * bx - bz * ax, ax * by - bx * ay);

            double m = v.Length;
            if (IsEqual(m, 0.0, NormalEquality))
                return false;

            v.x /= m;
            v.y /= m;
            v.z /= m;


            return true;
        }

        /// <summary>
        /// Normal of (p1-p2)x(p3-p2). Degenerate triangles get (0,0,1) and return 0.
        /// </summary>
        internal static int getnormal(gPoint p1, gPoint p2, gPoint p3, out Vector n)
        {
            n = new Vector();
            double ax = p1.x - p2.x;
            double ay = p1.y - p2.y;
            double az = p1.z - p2.z;

            double bx = p3.x - p2.x;
            double by = p3.y - p2.y;
            double bz = p3.z - p2.z;

            n.x = ay * bz - by * az;
            n.y = az * bx - bz * ax;
            n.z = ax * by - bx * ay;

            double m = Math.Sqrt(n.Dot(n));
            if (IsEqual(m, 0.0, NormalEquality))
            {
                n.x = 0;
                n.y = 0;
                n.z = 1;
                return 0;
            }

            n.x /= m;
            n.y /= m;
            n.z /= m;

            double flen = ay * bz - by * az;
            double sqlen = az * bx - bz * ax;
            double tlen = ax * by - bx * ay;

            double xl = flen * flen + sqlen * sqlen + tlen * tlen;
            if (-double.Epsilon < xl && xl < double.Epsilon)
                return 0;

            double val = (flen * n.x) + (sqlen * n.y) + (tlen * n.z);
            if ((val * 0.5) < 0.0)
                return -1;
            else
                return 1;
        }

        /// <summary>
        /// Each box is widened by equality, so boxes that touch or are within equality overlap.
        /// With as2d, z is ignored.
        /// </summary>
        internal static bool BoxIntersect(double equality, Box b1, Box b2, bool as2d = false)
        {
            if (b1.Max.x + equality < b2.Min.x) return false;
            if (b1.Max.y + equality < b2.Min.y) return false;
            if (!as2d && b1.Max.z + equality < b2.Min.z) return false;

            if (b1.Min.x - equality > b2.Max.x) return false;
            if (b1.Min.y - equality > b2.Max.y) return false;
            if (!as2d && b1.Min.z - equality > b2.Max.z) return false;

            return true;
        }

        /// <summary>
        /// For example, min 2, max 6 and gradient 0.25 give 3.
        /// </summary>
        internal static double interpolate(double min, double max, double gradient)
        {
            return min + (max - min) * gradient;
        }

        internal static double gradient(gPoint pt1, gPoint pt2, gPoint ipt)
        {
            double lenx, leny, lenz;
            lenx = pt2.x - pt1.x;
            leny = pt2.y - pt1.y;
            lenz = pt2.z - pt1.z;

            // Divides by the largest component of the segment to keep precision. A zero-length
            // segment divides zero by zero.
            if (Math.Abs(leny) >= Math.Abs(lenx) && Math.Abs(leny) >= Math.Abs(lenz))//check which component offers the most precision
                return (ipt.y - pt1.y) / leny;
            if (Math.Abs(lenz) >= Math.Abs(lenx) && Math.Abs(lenz) >= Math.Abs(leny))
                return (ipt.z - pt1.z) / lenz;
            return (ipt.x - pt1.x) / lenx;

        }

        internal static bool IsPointOnSegment2D(gPoint p, gPoint a, gPoint b, double equality)
        {
            // The tolerance is compared with a cross product, which is the distance times the
            // segment length. For a segment of length 10 and equality 1e-8, the point may be at
            // most 1e-9 off the line.
            if (Math.Abs((p.y - a.y) * (b.x - a.x) - (p.x - a.x) * (b.y - a.y)) > equality)
                return false;
            double num = (p.x - a.x) * (b.x - a.x) + (p.y - a.y) * (b.y - a.y);
            if (num < 0.0)
                return false;
            double den = (b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y);
            if (num > den)
                return false;
            return true;
        }

        /// <summary>
        /// Uses the triangle inequality: a point lies on a segment when its distances to both ends
        /// add up to the segment length. True if b1 or b2 lies on a, or a1 or a2 lies on b.
        /// </summary>
        internal static bool IntSectionLines(double equality, gPoint a1, gPoint a2, gPoint b1, gPoint b2)
        {
            //there are 4 ways to check if two lines are on the same Line,
            double origlen = a1.Distance3D(a2);
            double len1 = b1.Distance3D(a1);
            double len2 = b1.Distance3D(a2);
            if (IsEqual(origlen - len1 - len2, 0.0, equality))
                return true;
            double len3 = b2.Distance3D(a1);
            double len4 = b2.Distance3D(a2);
            if (IsEqual(origlen - len3 - len4, 0.0, equality))
                return true;
            double a_b = b1.Distance3D(b2);
            if (IsEqual(a_b - len1 - len3, 0.0, equality))
                return true;
            if (IsEqual(a_b - len2 - len4, 0.0, equality))
                return true;
            return false;
        }

        /// <summary>
        /// Assumes the segments are collinear. b is first turned to run the same way as a. b's ends
        /// are placed as signed distances along a, and the overlap is clipped to [0, |a|]. For
        /// example, a from 0 to 10 and b from 4 to 15 give b1 and a2.
        /// </summary>
        internal static bool getIntersectLine(double equality, gPoint a1, gPoint a2, gPoint b1, gPoint b2, out gPoint p1, out gPoint p2)
        {
            p1 = null;
            p2 = null;
            //the two segments are already in the same line
            Vector avect = new Vector(a2 - a1);
            Vector bvect = new Vector(b2 - b1);
            if (avect.Dot(bvect) < 0)
            {
                gPoint ptemp = b1;
                b1 = b2;
                b2 = ptemp;
            }
            Vector tempa = new Vector(b1 - a1);
            Vector tempb = new Vector(b2 - a1);
            double test1 = 0;
            double test2 = avect.Length;
            double test3 = tempa.Length * (tempa.Dot(avect) > 0 ? 1 : -1);
            double test4 = tempb.Length * (tempb.Dot(avect) > 0 ? 1 : -1);
            // Snaps positions within equality to the ends of a, so touching segments count as
            // overlapping.
            if (IsEqual(test3, test1, equality)) test3 = test1;
            if (IsEqual(test3, test2, equality)) test3 = test2;
            if (IsEqual(test4, test1, equality)) test4 = test1;
            if (IsEqual(test4, test2, equality)) test4 = test2;
            if (test3 >= test1 && test3 <= test2)
            {
                if (test4 >= test1 && test4 <= test2)
                {
                    p1 = b1;
                    p2 = b2;
                }
                else
                {
                    p1 = b1;
                    p2 = a2;
                }
            }
            else if (test4 >= test1 && test4 <= test2)
            {
                p1 = a1;
                p2 = b2;
            }
            else
            {
                // b encloses a on both ends, so the overlap is all of a. Otherwise there is no
                // overlap and it returns false.
                if (test1 >= test3 && test1 <= test4 && test2 >= test3 && test2 <= test4)
                {
                    p1 = a1;
                    p2 = a2;
                }
            }
            return (p1 != null && p2 != null);
        }


        /// <summary>
        /// Signed distance, positive on the side the normal points to. It is a true length only for
        /// a unit normal.
        /// </summary>
        internal static double DistancePointToPlane(gPoint point, Vector PlaneNormal, gPoint PlanePoint)
        {
            return (point.x - PlanePoint.x) * PlaneNormal.x + 
                    (point.y - PlanePoint.y) * PlaneNormal.y + 
                    (point.z - PlanePoint.z) * PlaneNormal.z;

        }

        /// <summary>
        /// Inclusive: a difference exactly equal to equality counts as equal.
        /// </summary>
        internal static bool IsEqual(double v1, double v2, double equality) { return Math.Abs(v1 - v2) <= equality; }

        internal class Rayintersections
        {  
            public MiviTro.Generics.vdArray<double> positives = new MiviTro.Generics.vdArray<double>();
            public MiviTro.Generics.vdArray<double> negatives = new MiviTro.Generics.vdArray<double>();            
            public System.Collections.Generic.Dictionary<int, OnEdgeItems> onedestest = new System.Collections.Generic.Dictionary<int, OnEdgeItems>();
            public int                                  status = 0;
            public int                                  zeroes = 0;

            /// <summary>
            /// called after evaluating the results to update the positives and the negatives list
            /// </summary>
            public void UpdateValues()
            {
                // Sorts each merged on-edge distance by sign into the same lists as the direct
                // hits.
                if(onedestest.Count > 0)
                {      
                    foreach(var o in onedestest)
                    {
                        if(o.Value.distance < 0.0) negatives.AddItem(o.Value.distance);
                        else if(o.Value.distance > 0.0) positives.AddItem(o.Value.distance);
                        else zeroes++;
                    }
                }
            }
            internal struct OnEdgeItems
            {
                public double distance;
                public int items;

                /// <summary>
                /// generates the hash for the distance by rounding it to 8 decimals and hashing the rounded value
                /// </summary>                
                public static int getdistanceHash(double distance)
                { return Math.Round(distance, 8).GetHashCode(); }
            }
        }

        internal class GetRayIntersectionsId : MiviTro.Advanced.Render.ObjectForId
        {           
            MiviTro.Generics.vdArray<triangle> triangles;
            gPoint     point;
            Vector     raynormal;
            double equality;
            Rayintersections ret;
            int       items;    
            public bool checkonedges;   

            public GetRayIntersectionsId(Rayintersections _ret, MiviTro.Generics.vdArray<triangle> _triangles, gPoint _point, Vector _raynormal, double _equality)
            {
                ret            = _ret;
                triangles       = _triangles;
                point           = _point;
                raynormal       = _raynormal;
                equality       = _equality;  
                items           = triangles.Count;                
            }


        
            public override int  NItems
            {
                get
                {
                    return items;
                }
            }
            /// <summary>
            /// Runs once per triangle, possibly on several threads. All writes to the shared result
            /// are made under lock(ret).
            /// </summary>
            public override MiviTro.Advanced.Render.ObjectForIdResult Evaluate(int ii)
            {         
                triangle tri = triangles[ii];
                if(tri.deleted == true) return MiviTro.Advanced.Render.ObjectForIdResult.Continue;
                int onedge = 0;
                double val = tri.RayIntersect(point, raynormal, equality, checkonedges, ref onedge);
                // MaxValue means the ray misses this triangle.
                if (val == Double.MaxValue)
                    return MiviTro.Advanced.Render.ObjectForIdResult.Skip;  
                    
                lock (ret)
                {
                    // MinValue with edge checking on sets status 2, and Break stops further
                    // evaluation. The lists are then incomplete.
                    if (val == Double.MinValue && checkonedges)
                    {
                        ret.status = 2;
                        return MiviTro.Advanced.Render.ObjectForIdResult.Break;      
                    }                    
                    if(onedge != 0)
                    {                                               
                         int dhash = Rayintersections.OnEdgeItems.getdistanceHash(val);
                        if(ret.onedestest.ContainsKey(dhash)) { //already exists, just increase the items
                             Rayintersections.OnEdgeItems item = ret.onedestest[dhash];
                             item.items ++;
                             ret.onedestest[dhash] = item;
                        }
                        else { //the hash doesnt exist
                             Rayintersections.OnEdgeItems item = new Rayintersections.OnEdgeItems() { distance = val, items = 1 };
                             ret.onedestest.Add(dhash, item);
                        }
                    
                    }
                    else
                    {
                        if (val == 0.0)
                            ret.zeroes ++;
                        else if (val < 0.0)
                            ret.negatives.AddItem(val);
                        else
                            ret.positives.AddItem(val);
                    }
                }
                
                return MiviTro.Advanced.Render.ObjectForIdResult.Continue;  
            }               
        }


        //collects the distances where a ray from the point intersects the triangles.
        internal static Rayintersections GetRayIntersections(MiviTro.Generics.vdArray<triangle> triangles, gPoint point, Vector raynormal, double equality, bool checkonedges = false)
        {
            Rayintersections ret = new Rayintersections();   
            var icO2Id = new GetRayIntersectionsId(ret, triangles, point, raynormal, equality)         
            { 
                checkonedges = checkonedges
            };
            icO2Id.Evaluate_For(UseParallelFor); // <- using ForParallel, hence needs more lock{}
            // On-edge hits are merged into the lists only here, after evaluation ends, so each
            // distance key contributes exactly one value.
            ret.UpdateValues();
            return ret;
        }

        /// <summary>
        /// Calculates the Centroid of a 2d Polygon in XY Plane.
        /// Area must be defined.
        /// </summary>
        internal static gPoint Centroid(gPoints marr, double area, double equality)
        {
            // The closing edge from the last point back to the first is added after the loop. The
            // list must not repeat the first point at the end, although a repeated point only adds
            // a zero term.
            if (marr.Count == 0) return null;  if (IsEqual(area, 0.0, equality)) return null;
            double CentroidX = 0.0;
            double CentroidY = 0.0;
            int j = 0;
            double x1, x2, y1, y2;
            double factor = 0.0;

            int Count = marr.Count - 1;
            for (j = 0; j < Count; j++)
            {//get the centroid
                x1 = marr[j].x;
                y1 = marr[j].y;
                x2 = marr[j+1].x;
                y2 = marr[j+1].y;

                factor = (x1*y2 - x2*y1);
                CentroidX = CentroidX + (x1 + x2)*factor;
                CentroidY = CentroidY + (y1 + y2) * factor;
            }
            x1 = marr[Count].x;
            y1 = marr[Count].y;
            x2 = marr[0].x;
            y2 = marr[0].y;
            factor = (x1 * y2 - x2 * y1);
            CentroidX = CentroidX + (x1 + x2) * factor;
            CentroidY = CentroidY + (y1 + y2) * factor;

            // The shoelace sum is twice the counter-clockwise signed area. Dividing by -6*area
            // means area must carry the opposite sign. Unit square (0,0),(1,0),(1,1),(0,1): the x
            // sum is 3, so area must be -1 to give x = 0.5.
            CentroidX /= (-6 * area);
            CentroidY /= (-6 * area);
            // The result takes z from the first vertex, since the polygon is assumed to lie in a
            // plane of constant z.
            return new gPoint(CentroidX, CentroidY, marr[0].z);

        }


#endregion
    }
}
