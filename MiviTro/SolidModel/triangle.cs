/*
 * Represents one triangle of a mesh face. The triangle refers to its corners by signed 1-based
 * indices into the owner's vertex list, and it carries texture coordinates and colors for each
 * corner. UpdateValues loads the corner points from the owner and turns the winding to match the
 * global front-face setting. It also caches the normal, the edge vectors and dot products, the
 * bounding box and a mid point, and Update marks that cache stale. Area, RayIntersect and the
 * point-in-triangle tests read the cache. slice copies the pieces cut by a plane into other faces.
 * split and both Split overloads cut the triangle in place and add new vertices and triangles to
 * its own owner. SplitTrianglesWithLineId runs the line split for each triangle index of a face.
 */
using System;

using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Advanced.Render;


namespace MiviTro.SolidModel
{
    /// <summary>
    /// A new instance has no points or normal. owner, i1, i2 and i3 must be set before UpdateValues
    /// runs, because UpdateValues loads p1..p3 from owner and fills normal, bbox and mid. Every
    /// query method then works from those cached values until Update marks them stale.
    /// </summary>
    public class triangle
    {
        #region gPoint Property

        /// <summary>
        /// Set by UpdateValues to ((p2+p3)/2 + p1)/2, which is p1/2 + p2/4 + p3/4 and not the
        /// centroid. For example, p1=(0,0,0), p2=(4,0,0), p3=(0,4,0) give (1,1,0), while the
        /// centroid would be (4/3,4/3,0).
        /// </summary>
        private gPoint mid;

        /// <summary>
        /// Returns the first point of triangle
        /// </summary>
        public gPoint P1 { get { return p1; } }

        /// <summary>
        /// Returns the second point of triangle
        /// </summary>
        public gPoint P2 { get { return p2; } }

        /// <summary>
        /// Returns the third point of triangle
        /// </summary>
        public gPoint P3 { get { return p3; } }

        /// <summary>
        /// Returns the same Box instance each time. UpdateValues empties and refills it, so a
        /// caller that keeps the reference sees its contents change after the next recomputation.
        /// </summary>
        public Box BBox { get { return bbox; } }
        /// <summary>
        /// Returns the normal Vector of triangle
        /// </summary>
        public Vector Normal { get { return normal; } }
        public gPoint Mid { get { return mid; } }

        /// <summary>
        /// The face whose vertexlist the three indices point into. Its hasTexCoords and hasColors
        /// flags decide whether slicing and splitting carry texture coordinates and colors into the
        /// pieces. split adds its new vertices and triangles to this same face.
        /// </summary>
        internal Pface3pt owner;

        /// <summary>
        /// Stores one (x,y) pair per corner, in corner order. When the winding is flipped, pairs 1
        /// and 3 are swapped together with p1 and p3, so each pair stays with its point. This does
        /// not mark the cache stale.
        /// </summary>
        public void SetTextures(double t1x, double t1y, double t2x, double t2y, double t3x, double t3y)
        {
            this.t1x = t1x; this.t1y = t1y;
            this.t2x = t2x; this.t2y = t2y;
            this.t3x = t3x; this.t3y = t3y;
        }
        /// <summary>
        /// Stores one r,g,b triple per corner, in corner order. Like the texture pairs, triples 1
        /// and 3 are swapped whenever p1 and p3 are swapped. Slicing and splitting interpolate
        /// these values to the cut points along the edge being cut.
        /// </summary>
        public void SetColors(double c1r, double c1g, double c1b, double c2r, double c2g, double c2b, double c3r, double c3g, double c3b)
        {
            this.c1r = c1r;
            this.c1g = c1g;
            this.c1b = c1b;
            this.c2r = c2r;
            this.c2g = c2g;
            this.c2b = c2b;
            this.c3r = c3r;
            this.c3g = c3g;
            this.c3b = c3b;
        }
        #endregion

        /// <summary>
        /// The indices are 1-based, since the lookup is owner.vertexlist[Math.Abs(i)-1]. The sign
        /// belongs to the edge that starts at this corner: i1 for p1→p2, i2 for p2→p3 and i3 for
        /// p3→p1. Winding flips move each sign with its edge. Pieces of a cut edge take the parent
        /// edge's sign. The hidden diagonal inside a cut quad is always made negative, and some cut
        /// edges take their sign from newEdgesVisibility.
        /// </summary>
        internal int i1;
        /// <summary>
        /// vresponinding vertex index of p1 gPoint
        /// </summary>
        public int I1 { get { return i1; } }

        internal int i2;
        /// <summary>
        /// vresponinding vertex index of p2 gPoint
        /// </summary>
        public int I2 { get { return i2; } }

        internal int i3;
        /// <summary>
        /// vresponinding vertex index of p3 gPoint
        /// </summary>
        public int I3 { get { return i3; } }

        /// <summary>
        /// Texture coordinates for each corner. They stay 0.0 unless set, and slicing copies them
        /// into pieces only when owner.hasTexCoords is true.
        /// </summary>
        internal double t1x;
        internal double t1y;
        internal double t2x;
        internal double t2y;
        internal double t3x;
        internal double t3y;

        /// <summary>
        /// Defaults to -1. Every piece made by slice, split or clone receives this value unchanged,
        /// and no other code in this class reads it.
        /// </summary>
        internal int colorindex = -1;

        /// <summary>
        /// r,g,b for corners 1, 2 and 3. They are used by slicing only when owner.hasColors is
        /// true.
        /// </summary>
        internal double c1r;
        internal double c1g;
        internal double c1b;
        internal double c2r;
        internal double c2g;
        internal double c2b;
        internal double c3r;
        internal double c3g;
        internal double c3b;

        public bool deleted; //!!! used to exclude the element in triangle result

        /// <summary>
        /// Comes from ClippingOperations.getnormal and is negated whenever the winding is flipped.
        /// It is set to the zero vector for an invalid triangle. With p1 it defines this triangle's
        /// plane for RayIntersect and for the other triangle in intersectwith.
        /// </summary>
        internal Vector normal;
        /// <summary>
        /// Set false when getnormal reports collinear corners, or when dot_area is within
        /// DivisionByZeroEquality of zero. Both point-in-triangle tests return 0 for an invalid
        /// triangle, which also keeps them from dividing by a zero dot_area.
        /// </summary>
        internal bool isvalid;
        /// <summary>
        /// gPoint is a reference type (it is used in lock statements), so these fields hold the
        /// owner's own vertex objects rather than copies. Moving a vertex in the owner's list
        /// changes these points, but the cached normal and dot products stay stale until Update is
        /// called.
        /// </summary>
        internal gPoint p1;
        internal gPoint p2;
        internal gPoint p3;

        /// <summary>
        /// The cache fields are v0 = p3 - p1, v1 = p2 - p1, dot00 = |v0|², dot01 = v0·v1 and dot11
        /// = |v1|². dot_area = dot00·dot11 - dot01², which equals |v0×v1|², or four times the
        /// squared area. For v0=(2,0,0) and v1=(0,2,0) it is 4·4 - 0 = 16 and the area is 2.
        /// </summary>
        private double v0x;
        private double v0y;
        private double v0z;
        private double v1x;
        private double v1y;
        private double v1z;
        private double dot00;
        private double dot01;
        private double dot11;
        private double dot_area;

        /// <summary>
        /// Writes the three signed indices right-aligned to width 5, each followed by a comma. For
        /// example, 1, -2, 30 give "    1,   -2,   30,".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0,5},{1,5},{2,5},", i1, i2, i3);
        }
        /// <summary>
        /// Returns 0.0 for a deleted or invalid triangle. Otherwise it returns half the length of
        /// the cross product of the cached edge vectors.
        /// </summary>
        public double Area()
        {
            // UpdateValues must run first, because the edge vectors used below are only filled
            // there.
            if (UpdateValues(ClippingOperations.DefaultEquality) && isvalid)
            {
                // a, b and c are the components of v1×v0, whose length is the area of the
                // parallelogram. For v0=(2,0,0) and v1=(0,2,0): a=0, b=0, c=0·0-2·2=-4, so the
                // result is 0.5·√16 = 2.
                double a = v1y * v0z - v1z * v0y;
                double b = v1z * v0x - v1x * v0z;
                double c = v1x * v0y - v1y * v0x;
                return 0.5 * Math.Sqrt(a * a + b * b + c * c);
            }
            return 0.0;
        }
        #region SignedVolumeOfTriangleScalar
        ///<remarks>
        /// done to resolve the cross product orientation of SolidCheckN with the normal of each vertex.
        /// if the normal is aligned with signedVacleu above faces point outwards from solid. 
        /// </remarks>
        internal static double SignedVolumeOfTriangleScalar(gPoint p1, gPoint p2, gPoint p3)
        {
            // The scalar triple product p1·(p2×p3), which is six times the signed volume of the
            // tetrahedron formed by the three points and the origin. Its sign changes when two
            // points are swapped. For p1=(1,0,0), p2=(0,1,0), p3=(0,0,1) the result is 1·(1·1-0·0)
            // = 1.
            return p1.x * (p2.y * p3.z - p2.z * p3.y) + p1.y * (p2.z * p3.x - p2.x * p3.z) + p1.z * (p2.x * p3.y - p2.y * p3.x);
        }
        #endregion


        /// <summary>
        /// Flips the winding unconditionally, using the same swap that UpdateValues applies. It
        /// reads p1..p3, so UpdateValues must already have loaded them. needupdate and isvalid are
        /// left as they are. After a later Update, the next UpdateValues checks the winding against
        /// the global setting again and turns it back if the two disagree.
        /// </summary>
        internal void reverseOrientation()
        {
            normal *= -1;

            gPoint pp = p1;
            p1 = p3;
            p3 = pp;

            // Records which indices were negative before their absolute values are rearranged: bit
            // 1 for i1, bit 2 for i2, bit 4 for i3.
            int flag = 0;
            if (i1 < 0) flag |= 1;
            if (i2 < 0) flag |= 2;
            if (i3 < 0) flag |= 4;



            // Reversing p1,p2,p3 to p3,p2,p1 turns edge p2→p3 into the new first edge and p1→p2
            // into the new second edge, while p3→p1 stays third. So the sign of old i2 moves to
            // i1, the sign of old i1 moves to i2, and the sign of i3 stays. For example, (-5,6,7)
            // becomes (7,-6,5).
            int ip = Math.Abs(i1);
            i1 = Math.Abs(i3);
            i3 = ip;
            i2 = Math.Abs(i2);

            if (flag != 0)
            {
                if ((flag & 4) != 0) i3 *= -1;
                if ((flag & 1) != 0) i2 *= -1;
                if ((flag & 2) != 0) i1 *= -1;
            }


            // Swaps the texture pairs and colors of corners 1 and 3 so they stay with the points
            // that moved.
            double dp = t1x;
            t1x = t3x;
            t3x = dp;
            dp = t1y;
            t1y = t3y;
            t3y = dp;

            dp = c1r;
            c1r = c3r;
            c3r = dp;

            dp = c1g;
            c1g = c3g;
            c3g = dp;

            dp = c1b;
            c1b = c3b;
            c3b = dp;


            // Recomputes the edge vectors and dot products from the swapped points, because the
            // point tests measure from p1. dot_area keeps its value, but v0, v1, dot01 and dot11
            // change.
            v0x = p3.x - p1.x;
            v0y = p3.y - p1.y;
            v0z = p3.z - p1.z;
            v1x = p2.x - p1.x;
            v1y = p2.y - p1.y;
            v1z = p2.z - p1.z;

            dot00 = v0x * v0x + v0y * v0y + v0z * v0z;
            dot01 = v0x * v1x + v0y * v1y + v0z * v1z;
            dot11 = v1x * v1x + v1y * v1y + v1z * v1z;
            dot_area = (dot00 * dot11 - dot01 * dot01);
        }

        /// <summary>
        /// Starts true so the first UpdateValues call loads the points. Update sets it back to
        /// true.
        /// </summary>
        private bool needupdate = true;

        /// <summary>
        /// Created once and refilled by every recomputation, so BBox always returns this same
        /// object.
        /// </summary>
        private Box bbox = new Box();

        /// <summary>
        /// Refreshes the cache under a lock on this triangle and returns whether the triangle can
        /// be used. A deleted triangle returns false. A cached result returns isvalid. A fresh
        /// recomputation returns true even if it has just set isvalid to false. The equality
        /// argument is not read here.
        /// </summary>
        public bool UpdateValues(double equality)
        {
            lock (this)
            {
                // A deleted triangle is neither refreshed nor reported as usable, so every caller
                // that checks this result skips it.
                if (deleted) return false;
                if (!needupdate) return isvalid;
                
                // An index of 0 would become position -1 here. Every index must therefore be a
                // nonzero, signed 1-based position inside owner.vertexlist.
                p1 = owner.vertexlist[Math.Abs(i1) - 1];
                p2 = owner.vertexlist[Math.Abs(i2) - 1];
                p3 = owner.vertexlist[Math.Abs(i3) - 1];
                
                // getnormal returns 0 for collinear corners. Otherwise its sign gives the winding
                // that the checks below compare with IsFrontFaceClockWise (negative for clockwise,
                // positive for anti-clockwise).
                int retFlag = ClippingOperations.getnormal(p1, p2, p3, out normal);
                isvalid = true;
                if (retFlag == 0) //collinear
                    isvalid = false;

                // When the winding disagrees with the global front-face setting, the corners are
                // reordered. Afterwards every recomputed triangle follows that setting. The
                // setting is read on each recomputation, so changing it affects only triangles
                // refreshed afterwards.
                if ((vdRenderGlobalProperties.IsFrontFaceClockWise && retFlag < 0) ||//clockwise
                    (!vdRenderGlobalProperties.IsFrontFaceClockWise && retFlag > 0))//anti-clockwise
                {
   
                    normal *= -1;

                    gPoint pp = p1;
                    p1 = p3;
                    p3 = pp;



                    // The same sign rotation as in reverseOrientation. Sign bits are recorded
                    // first, then positions 1 and 3 are swapped, then each sign is reapplied to
                    // the position where its edge now begins.
                    int flag1 = 0;
                    if (i1 < 0) flag1 |= 1;
                    if (i2 < 0) flag1 |= 2;
                    if (i3 < 0) flag1 |= 4;



                    int ip = Math.Abs(i1);
                    i1 = Math.Abs(i3);
                    i3 = ip;
                    i2 = Math.Abs(i2);

                    if (flag1 != 0)
                    {
                        if ((flag1 & 4) != 0) i3 *= -1;
                        if ((flag1 & 1) != 0) i2 *= -1;
                        if ((flag1 & 2) != 0) i1 *= -1;
                    }


                    double dp = t1x;
                    t1x = t3x;
                    t3x = dp;
                    dp = t1y;
                    t1y = t3y;
                    t3y = dp;

                    dp = c1r;
                    c1r = c3r;
                    c3r = dp;

                    dp = c1g;
                    c1g = c3g;
                    c3g = dp;

                    dp = c1b;
                    c1b = c3b;
                    c3b = dp;
                }

                // The cached vectors are filled only for triangles whose corners are not
                // collinear. dot_area is then tested again, because it is the divisor in the
                // barycentric tests and a nearly flat triangle can pass getnormal.
                if (isvalid)
                {
                        v0x = p3.x - p1.x;
                        v0y = p3.y - p1.y;
                        v0z = p3.z - p1.z;
                        v1x = p2.x - p1.x;
                        v1y = p2.y - p1.y;
                        v1z = p2.z - p1.z;

                        dot00 = v0x * v0x + v0y * v0y + v0z * v0z;
                        dot01 = v0x * v1x + v0y * v1y + v0z * v1z;
                        dot11 = v1x * v1x + v1y * v1y + v1z * v1z;
                        dot_area = (dot00 * dot11 - dot01 * dot01);

                    if (isvalid && ClippingOperations.IsEqual(dot_area, 0.0, ClippingOperations.DivisionByZeroEquality))
                    {
                        isvalid = false;
                    }
                }
                else
                {
                    // A zero normal and zeroed cache make RayIntersect see a zero denominator, and
                    // the point tests return 0 early.
                    normal = new Vector();
                    v0x=v0y=v0z=v1x=v1y=v1z=dot00=dot01=dot11=dot_area=0.0;
                }


                // The box and mid point are built even for an invalid triangle, so bounding-box
                // prefilters still see its extent.
                bbox.Empty();
                bbox.AddPoint(p1);
                bbox.AddPoint(p2);
                bbox.AddPoint(p3);

                mid = new gPoint(((p2.x + p3.x) / 2 + p1.x) / 2, 
                    ((p2.y + p3.y) / 2 + p1.y) / 2, 
                    ((p2.z + p3.z) / 2 + p1.z) / 2);

                // Cleared only after every cached value is written, so another caller taking the
                // lock never sees a partly filled cache marked current.
                needupdate = false;


                return true;
            }
        }

        /// <summary>
        /// Returns the ray parameter t, where the hit is point + t·RayNormal. t can be negative,
        /// and it is scaled by the length of RayNormal. The result is Double.MaxValue for a deleted
        /// triangle, a ray parallel to the plane, or a miss. It is Double.MinValue for an exact
        /// edge or vertex hit when checkonedges is true, and 0 when |t| is within equality.
        /// </summary>
        public double RayIntersect(gPoint point, gPoint RayNormal, double equality, bool checkonedges, ref int isonedge)
        {
            isonedge = 0;
            // An equality of zero means "use the default tolerance", so callers can pass 0 instead
            // of naming the constant.
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            if (UpdateValues(equality))
            {
                double x0 = point.x - p1.x;
                double y0 = point.y - p1.y;
                double z0 = point.z - p1.z;

                // den is normal·RayNormal and n is the signed offset of point from the plane,
                // scaled by the normal, so the ratio t = n/den does not depend on the normal's
                // length or sign. For example, p1=(0,0,0), normal (0,0,1), point (0.5,0.5,3) and
                // RayNormal (0,0,-1) give den=-1, n=-3 and t=3, with the hit at (0.5,0.5,0).
                double den = normal.x * RayNormal.x + normal.y * RayNormal.y + normal.z * RayNormal.z;
                double n = -(normal.x * x0 + normal.y * y0 + normal.z * z0);
                if (ClippingOperations.IsEqual(den, 0.0, ClippingOperations.DivisionByZeroEquality))
                {
                    return Double.MaxValue;
                }

                double t = n / den;

                double cx = (point.x + RayNormal.x * t);
                double cy = (point.y + RayNormal.y * t);
                double cz = (point.z + RayNormal.z * t);

                // PointInTriangle3D does not read its checkonedges argument. The edge handling
                // depends only on the checks below.
                int ret = PointInTriangle3D(cx, cy, cz, equality, checkonedges);
                // Double.MinValue is kept apart from MaxValue so a caller can tell an exact edge
                // or vertex hit from a miss.
                if (ret == 2 && checkonedges) return Double.MinValue; // vertex
                if (ret != 0 )
                {
                    // isonedge becomes 1 only for an exact edge hit when checkonedges is false.
                    // Every other hit leaves it at 0.
                    isonedge = (ret == 2) ? 1 : 0;
                    if (ClippingOperations.IsEqual(t, 0.0, equality)) return 0;
                    return t;
                }
            }
            return Double.MaxValue;
        }

        #region Clone
        /// <summary>
        /// Copies indices, texture coordinates, colors, colorindex and deleted. owner, the points,
        /// the normal and the box are not copied. The copy starts with needupdate true, so the
        /// caller must set owner before the copy's first UpdateValues.
        /// </summary>
        internal triangle clone()
        {
            return new triangle()
            {
                i1 = i1,
                i2 = i2,
                i3 = i3,
                t1x = t1x,
                t1y = t1y,
                t2x = t2x,
                t2y = t2y,
                t3x = t3x,
                t3y = t3y,
                colorindex = colorindex,
                c1r = c1r,
                c1g = c1g,
                c1b = c1b,
                c2r = c2r,
                c2g = c2g,
                c2b = c2b,
                c3r = c3r,
                c3g = c3g,
                c3b = c3b,
                deleted = deleted
            };
        }
        #endregion

        /// <summary>
        /// Must be called after the indices change or the owner's vertices move, so that the next
        /// UpdateValues reloads the points and checks the winding again. split calls it on this
        /// triangle after rewriting it.
        /// </summary>
        internal void Update()
        {
            lock (this)
                needupdate = true;
        }


        #region triangle PointInTriangle3D
        /// <summary>
        /// Requires a current cache from UpdateValues. Because u and v come from dot products with
        /// v0 and v1, a point off the plane is judged by its perpendicular projection onto the
        /// plane. The test returns 2 when u or v is exactly 0 or u+v is exactly 1 while inside the
        /// triangle, 1 when inside within tolerance, and 0 otherwise.
        /// </summary>
        internal int PointInTriangle3D(double x, double y, double z, double equality, bool checkonedges)
        {
            if (!isvalid) return 0;
            double x0 = x - p1.x;
            double y0 = y - p1.y;
            double z0 = z - p1.z;

            // dot02 and dot12 project the offset from p1 onto v0 (toward p3) and v1 (toward p2).
            double dot02 = v0x * x0 + v0y * y0 + v0z * z0;
            double dot12 = v1x * x0 + v1y * y0 + v1z * z0;


            // Compute barycentric coordinates
            double invDenom = 1.0 / dot_area;
            // u is the weight of v0 and v the weight of v1. With v0=(2,0,0), v1=(0,2,0) and the
            // point (0.5,0.5,0): dot02=1, dot12=1, so u=(4·1-0)/16=0.25 and v=0.25. The point
            // (1,1,0) gives u=v=0.5, so u+v is exactly 1 and the result is 2.
            double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            // Check if point is in triangle
            if ((u == 0.0 || v == 0.0 || u+v == 1.0) && u >= 0.0 && v >= 0.0 && u+v <= 1.0) return 2;
            // equality is a tolerance on the barycentric fractions, not a distance. For example,
            // equality 0.01 still accepts u = -0.005.
            if (u >= -equality && v >= -equality && (u + v) <= 1.0+equality) return 1;

            return 0;
        }
        #endregion

        #region Slicing with plane
        /// <summary>
        /// Cuts the triangle with a plane and distributes the resulting pieces to the sliced and rejected faces.
        /// </summary>
        internal bool slice(double equality, bool newEdgesVisibility, gPoint planepoint, Vector planenormal, out gPoint t1, out gPoint t2, Pface3pt sliced, Pface3pt Rejected)
        {
            // Leaves this triangle unchanged and adds new vertex copies and triangles to sliced
            // and Rejected. The side is chosen by the negated distance of a corner from the plane:
            // positive goes to sliced, otherwise to Rejected. A null Rejected discards that side.
            // t1 and t2 return the crossing points in edge order. The method returns false if
            // UpdateValues fails, no piece is placed, or an unhandled pair of edges is reported.
            triangle tr1 = null;
            t1 = null;
            t2 = null;
            Pface3pt part1 = null;
            Pface3pt part2 = null;
            int _i1 = 0;
            int _i2 = 0;
            int onplaneflag = 0;
            int vi1, vi2, vi3;
            double dist = 0.0;

            if (!UpdateValues(equality))
                return false;

            // A result of 1 means the plane crosses two edges. 0, 2 and 3 send the whole triangle
            // to one face, and any other result places nothing and returns false.
            int ret = ClippingOperations.Intersection3DTrianglePlane(equality, p1, p2, p3, planenormal, planepoint,
                out t1, out _i1, out t2, out _i2, out onplaneflag);
            if (ret == 1)
            {
                double tx1 = 0.0;
                double ty1 = 0.0;
                double tx2 = 0.0;
                double ty2 = 0.0;

                double cr1 = 0.0;
                double cg1 = 0.0;
                double cb1 = 0.0;
                double cr2 = 0.0;
                double cg2 = 0.0;
                double cb2 = 0.0;

                // These flags belong to t1 and t2 and are swapped with them below, so each flag
                // stays with its point.
                bool if1 = (onplaneflag & 1) == 1;
                bool if2 = (onplaneflag & 2) == 2;

                // Orders the two cut edges so that _i1 < _i2. The edges are numbered 0 for p1-p2,
                // 1 for p2-p3 and 2 for p3-p1, as the gradient calls below show, which leaves
                // three cases: (0,1), (0,2) and (1,2).
                if (_i1 > _i2)
                {
                    int p = _i1;
                    _i1 = _i2;
                    _i2 = p;

                    gPoint pp = t1;
                    t1 = t2;
                    t2 = pp;

                    bool bp = if1;
                    if1 = if2;
                    if2 = bp;
                }

                // Edges p1-p2 and p2-p3 are cut, so p2 is the corner alone on one side. part1
                // receives the quad p1,t1,t2,p3 as two triangles, and part2 receives the triangle
                // t1,p2,t2.
                if (_i1 == 0 && _i2 == 1)
                {
                    // The lone corner p2 decides which face gets which piece. If p2 lies on the
                    // plane within equality, no cut is made and p3 decides where the whole
                    // triangle goes.
                    dist = ClippingOperations.DistancePointToPlane(p2, planenormal, planepoint) * -1.0;
                    if (ClippingOperations.IsEqual(dist, 0.0, equality))
                    {
                        dist = ClippingOperations.DistancePointToPlane(p3, planenormal, planepoint) * -1.0;
                        if (dist > 0.0) sliced.merge(this, equality);
                        else if (Rejected != null) Rejected.merge(this, equality);
                        return true;
                    }
                    if (dist > 0.0)
                    {
                        part1 = Rejected;
                        part2 = sliced;
                    }
                    else
                    {
                        part1 = sliced;
                        part2 = Rejected;
                    }

                    // The texture coordinate at t1 is interpolated along p1-p2 from corners 1 and
                    // 2, and the one at t2 along p2-p3 from corners 2 and 3.
                    if (owner.hasTexCoords)
                    {
                        double d = ClippingOperations.gradient(p1, p2, t1);
                        tx1 = ClippingOperations.interpolate(this.t1x, this.t2x, d);
                        ty1 = ClippingOperations.interpolate(this.t1y, this.t2y, d);

                        d = ClippingOperations.gradient(p2, p3, t2);
                        tx2 = ClippingOperations.interpolate(this.t2x, this.t3x, d);
                        ty2 = ClippingOperations.interpolate(this.t2y, this.t3y, d);
                    }
                    if (owner.hasColors)
                    {
                        double d = ClippingOperations.gradient(p1, p2, t1);
                        cr1 = ClippingOperations.interpolate(this.c1r, this.c2r, d);
                        cg1 = ClippingOperations.interpolate(this.c1g, this.c2g, d);
                        cb1 = ClippingOperations.interpolate(this.c1b, this.c2b, d);

                        d = ClippingOperations.gradient(p2, p3, t2);
                        cr2 = ClippingOperations.interpolate(this.c2r, this.c3r, d);
                        cg2 = ClippingOperations.interpolate(this.c2g, this.c3g, d);
                        cb2 = ClippingOperations.interpolate(this.c2b, this.c3b, d);
                    }

                    // New vertices are appended without looking for existing ones, and each index
                    // is the list count after the add, so it is 1-based. For example, a list of 10
                    // gives t1=11, t2=12, p1=13 and p3=14.
                    if (part1 != null)
                    {
                        part1.vertexlist.AddItem(new gPoint(t1));
                        _i1 = part1.vertexlist.Count;
                        part1.vertexlist.AddItem(new gPoint(t2));
                        _i2 = part1.vertexlist.Count;
                        part1.vertexlist.AddItem(new gPoint(p1));
                        vi1 = part1.vertexlist.Count * (this.i1 < 0 ? -1 : 1);
                        part1.vertexlist.AddItem(new gPoint(p3));
                        vi3 = part1.vertexlist.Count * (this.i3 < 0 ? -1 : 1);

                        // The triangle p1,t1,p3 is emitted only when t1's on-plane flag is clear.
                        // The second quad triangle is always added.
                        if (!if1)
                        {
                            tr1 = new triangle();
                            tr1.owner = part1;
                            tr1.i1 = vi1;
                            // The edge t1→p3 is the diagonal shared with the next triangle. Here
                            // it takes its sign from newEdgesVisibility, while the next triangle
                            // marks the same edge (p3→t1) negative.
                            tr1.i2 = _i1 * (newEdgesVisibility ? 1 : -1);
                            tr1.i3 = vi3;
                            tr1.colorindex = this.colorindex;
                            if (owner.hasTexCoords)
                            {
                                tr1.t1x = this.t1x;
                                tr1.t1y = this.t1y;
                                tr1.t2x = tx1;
                                tr1.t2y = ty1;
                                tr1.t3x = this.t3x;
                                tr1.t3y = this.t3y;
                            }
                            if (owner.hasColors)
                            {
                                tr1.c1r = this.c1r;
                                tr1.c1g = this.c1g;
                                tr1.c1b = this.c1b;
                                tr1.c2r = cr1;
                                tr1.c2g = cg1;
                                tr1.c2b = cb1;
                                tr1.c3r = this.c3r;
                                tr1.c3g = this.c3g;
                                tr1.c3b = this.c3b;
                            }
                            part1.triangles.AddItem(tr1);
                        }

                        // The triangle t1,t2,p3 has the cut edge t1→t2 signed by
                        // newEdgesVisibility, the part of old edge p2→p3 signed like i2, and the
                        // diagonal forced negative.
                        tr1 = new triangle();
                        tr1.owner = part1;
                        tr1.i1 = _i1 * (newEdgesVisibility ? 1 : -1);
                        tr1.i2 = _i2 * (this.i2 < 0 ? -1 : 1);
                        tr1.i3 = Math.Abs(vi3) * -1;
                        tr1.colorindex = this.colorindex;
                        if (owner.hasTexCoords)
                        {
                            tr1.t1x = tx1;
                            tr1.t1y = ty1;
                            tr1.t2x = tx2;
                            tr1.t2y = ty2;
                            tr1.t3x = this.t3x;
                            tr1.t3y = this.t3y;
                        }
                        if (owner.hasColors)
                        {
                            tr1.c1r = cr1;
                            tr1.c1g = cg1;
                            tr1.c1b = cb1;
                            tr1.c2r = cr2;
                            tr1.c2g = cg2;
                            tr1.c2b = cb2;
                            tr1.c3r = this.c3r;
                            tr1.c3g = this.c3g;
                            tr1.c3b = this.c3b;
                        }
                        part1.triangles.AddItem(tr1);
                    }

                    // The lone-corner piece starts as a clone, so colorindex, deleted and the lone
                    // corner's texture and color carry over. Only the two cut corners are
                    // replaced.
                    if (part2 != null)
                    {
                        part2.vertexlist.AddItem(new gPoint(t1));
                        _i1 = part2.vertexlist.Count;
                        part2.vertexlist.AddItem(new gPoint(t2));
                        _i2 = part2.vertexlist.Count;
                        part2.vertexlist.AddItem(new gPoint(p2));
                        vi2 = part2.vertexlist.Count * (this.i2 < 0 ? -1 : 1);

                        tr1 = clone();
                        tr1.owner = part2;
                        tr1.i1 = _i1 * (this.i1 < 0 ? -1 : 1);
                        tr1.i3 = _i2 * (newEdgesVisibility ? 1 : -1);
                        tr1.i2 = vi2;
                        if (owner.hasTexCoords)
                        {
                            tr1.t1x = tx1;
                            tr1.t1y = ty1;
                            tr1.t3x = tx2;
                            tr1.t3y = ty2;
                        }
                        if (owner.hasColors)
                        {
                            tr1.c1r = cr1;
                            tr1.c1g = cg1;
                            tr1.c1b = cb1;
                            tr1.c3r = cr2;
                            tr1.c3g = cg2;
                            tr1.c3b = cb2;
                        }
                        part2.triangles.AddItem(tr1);
                    }
                }
                else if (_i1 == 0 && _i2 == 2)
                {
                    // The lone corner p1 decides the sides. If p1 lies on the plane within
                    // equality, p2 decides where the whole triangle goes.
                    dist = ClippingOperations.DistancePointToPlane(p1, planenormal, planepoint) * -1.0;
                    if (ClippingOperations.IsEqual(dist, 0.0, equality))
                    {
                        dist = ClippingOperations.DistancePointToPlane(p2, planenormal, planepoint) * -1.0;
                        if (dist > 0.0) sliced.merge(this, equality);
                        else if (Rejected != null) Rejected.merge(this, equality);
                        return true;
                    }
                    if (dist > 0.0)
                    {
                        part1 = Rejected;
                        part2 = sliced;
                    }
                    else
                    {
                        part1 = sliced;
                        part2 = Rejected;
                    }

                    if (owner.hasTexCoords)
                    {
                        double d = ClippingOperations.gradient(p1, p2, t1);
                        tx1 = ClippingOperations.interpolate(this.t1x, this.t2x, d);
                        ty1 = ClippingOperations.interpolate(this.t1y, this.t2y, d);

                        // t2 lies on the edge p3-p1, so its values are interpolated from corner 3
                        // toward corner 1.
                        d = ClippingOperations.gradient(p3, p1, t2);
                        tx2 = ClippingOperations.interpolate(this.t3x, this.t1x, d);
                        ty2 = ClippingOperations.interpolate(this.t3y, this.t1y, d);
                    }
                    if (owner.hasColors)
                    {
                        double d = ClippingOperations.gradient(p1, p2, t1);
                        cr1 = ClippingOperations.interpolate(this.c1r, this.c2r, d);
                        cg1 = ClippingOperations.interpolate(this.c1g, this.c2g, d);
                        cb1 = ClippingOperations.interpolate(this.c1b, this.c2b, d);

                        d = ClippingOperations.gradient(p3, p1, t2);
                        cr2 = ClippingOperations.interpolate(this.c3r, this.c1r, d);
                        cg2 = ClippingOperations.interpolate(this.c3g, this.c1g, d);
                        cb2 = ClippingOperations.interpolate(this.c3b, this.c1b, d);
                    }

                    if (part1 != null)
                    {
                        part1.vertexlist.AddItem(new gPoint(t1));
                        _i1 = part1.vertexlist.Count;
                        part1.vertexlist.AddItem(new gPoint(t2));
                        _i2 = part1.vertexlist.Count;
                        part1.vertexlist.AddItem(new gPoint(p2));
                        vi2 = part1.vertexlist.Count * (this.i2 < 0 ? -1 : 1);
                        part1.vertexlist.AddItem(new gPoint(p3));
                        vi3 = part1.vertexlist.Count * (this.i3 < 0 ? -1 : 1);

                        // This case uses t2's flag, because the optional triangle p3,t2,p2 is the
                        // one that borders t2.
                        if (!if2)
                        {
                            tr1 = new triangle();
                            tr1.owner = part1;
                            tr1.i1 = vi3;
                            tr1.i2 = _i2 * (newEdgesVisibility ? 1 : -1);
                            tr1.i3 = vi2;
                            tr1.colorindex = this.colorindex;
                            if (owner.hasTexCoords)
                            {
                                tr1.t1x = this.t3x;
                                tr1.t1y = this.t3y;
                                tr1.t2x = tx2;
                                tr1.t2y = ty2;
                                tr1.t3x = this.t2x;
                                tr1.t3y = this.t2y;
                            }
                            if (owner.hasColors)
                            {
                                tr1.c1r = this.c3r;
                                tr1.c1g = this.c3g;
                                tr1.c1b = this.c3b;
                                tr1.c2r = cr2;
                                tr1.c2g = cg2;
                                tr1.c2b = cb2;
                                tr1.c3r = this.c2r;
                                tr1.c3g = this.c2g;
                                tr1.c3b = this.c2b;
                            }
                            part1.triangles.AddItem(tr1);
                        }

                        tr1 = new triangle();
                        tr1.owner = part1;
                        tr1.i1 = _i2 * (newEdgesVisibility ? 1 : -1);
                        tr1.i2 = _i1 * (this.i1 < 0 ? -1 : 1);
                        tr1.i3 = Math.Abs(vi2) * -1;
                        tr1.colorindex = this.colorindex;
                        if (owner.hasTexCoords)
                        {
                            tr1.t1x = tx2;
                            tr1.t1y = ty2;
                            tr1.t2x = tx1;
                            tr1.t2y = ty1;
                            tr1.t3x = this.t2x;
                            tr1.t3y = this.t2y;
                        }
                        if (owner.hasColors)
                        {
                            tr1.c1r = cr2;
                            tr1.c1g = cg2;
                            tr1.c1b = cb2;
                            tr1.c2r = cr1;
                            tr1.c2g = cg1;
                            tr1.c2b = cb1;
                            tr1.c3r = this.c2r;
                            tr1.c3g = this.c2g;
                            tr1.c3b = this.c2b;
                        }
                        part1.triangles.AddItem(tr1);
                    }

                    if (part2 != null)
                    {
                        part2.vertexlist.AddItem(new gPoint(t1));
                        _i1 = part2.vertexlist.Count;
                        part2.vertexlist.AddItem(new gPoint(t2));
                        _i2 = part2.vertexlist.Count;
                        part2.vertexlist.AddItem(new gPoint(p1));
                        vi1 = part2.vertexlist.Count * (this.i1 < 0 ? -1 : 1);

                        tr1 = clone();
                        tr1.owner = part2;
                        tr1.i2 = _i1 * (newEdgesVisibility ? 1 : -1);
                        tr1.i3 = _i2 * (this.i3 < 0 ? -1 : 1);
                        tr1.i1 = vi1;
                        if (owner.hasTexCoords)
                        {
                            tr1.t2x = tx1;
                            tr1.t2y = ty1;
                            tr1.t3x = tx2;
                            tr1.t3y = ty2;
                        }
                        if (owner.hasColors)
                        {
                            tr1.c2r = cr1;
                            tr1.c2g = cg1;
                            tr1.c2b = cb1;
                            tr1.c3r = cr2;
                            tr1.c3g = cg2;
                            tr1.c3b = cb2;
                        }
                        part2.triangles.AddItem(tr1);
                    }
                }
                else if (_i1 == 1 && _i2 == 2)
                {
                    // The lone corner p3 decides the sides. If p3 lies on the plane within
                    // equality, p1 decides where the whole triangle goes.
                    dist = ClippingOperations.DistancePointToPlane(p3, planenormal, planepoint) * -1.0;
                    if (ClippingOperations.IsEqual(dist, 0.0, equality))
                    {
                        dist = ClippingOperations.DistancePointToPlane(p1, planenormal, planepoint) * -1.0;
                        if (dist > 0.0) sliced.merge(this, equality);
                        else if (Rejected != null) Rejected.merge(this, equality);
                        return true;
                    }
                    if (dist > 0.0)
                    {
                        part1 = Rejected;
                        part2 = sliced;
                    }
                    else
                    {
                        part1 = sliced;
                        part2 = Rejected;
                    }

                    if (owner.hasTexCoords)
                    {
                        double d = ClippingOperations.gradient(p2, p3, t1);
                        tx1 = ClippingOperations.interpolate(this.t2x, this.t3x, d);
                        ty1 = ClippingOperations.interpolate(this.t2y, this.t3y, d);

                        d = ClippingOperations.gradient(p3, p1, t2);
                        tx2 = ClippingOperations.interpolate(this.t3x, this.t1x, d);
                        ty2 = ClippingOperations.interpolate(this.t3y, this.t1y, d);
                    }
                    if (owner.hasColors)
                    {
                        double d = ClippingOperations.gradient(p2, p3, t1);
                        cr1 = ClippingOperations.interpolate(this.c2r, this.c3r, d);
                        cg1 = ClippingOperations.interpolate(this.c2g, this.c3g, d);
                        cb1 = ClippingOperations.interpolate(this.c2b, this.c3b, d);

                        d = ClippingOperations.gradient(p3, p1, t2);
                        cr2 = ClippingOperations.interpolate(this.c3r, this.c1r, d);
                        cg2 = ClippingOperations.interpolate(this.c3g, this.c1g, d);
                        cb2 = ClippingOperations.interpolate(this.c3b, this.c1b, d);
                    }

                    if (part1 != null)
                    {
                        part1.vertexlist.AddItem(new gPoint(t1));
                        _i1 = part1.vertexlist.Count;
                        part1.vertexlist.AddItem(new gPoint(t2));
                        _i2 = part1.vertexlist.Count;
                        part1.vertexlist.AddItem(new gPoint(p1));
                        vi1 = part1.vertexlist.Count * (this.i1 < 0 ? -1 : 1);
                        part1.vertexlist.AddItem(new gPoint(p2));
                        vi2 = part1.vertexlist.Count * (this.i2 < 0 ? -1 : 1);

                        if (!if1)
                        {
                            tr1 = new triangle();
                            tr1.owner = part1;
                            tr1.i1 = vi2;
                            tr1.i2 = _i1 * (newEdgesVisibility ? 1 : -1);
                            tr1.i3 = vi1;
                            tr1.colorindex = this.colorindex;
                            if (owner.hasTexCoords)
                            {
                                tr1.t1x = this.t2x;
                                tr1.t1y = this.t2y;
                                tr1.t2x = tx1;
                                tr1.t2y = ty1;
                                tr1.t3x = this.t1x;
                                tr1.t3y = this.t1y;
                            }
                            if (owner.hasColors)
                            {
                                tr1.c1r = this.c2r;
                                tr1.c1g = this.c2g;
                                tr1.c1b = this.c2b;
                                tr1.c2r = cr1;
                                tr1.c2g = cg1;
                                tr1.c2b = cb1;
                                tr1.c3r = this.c1r;
                                tr1.c3g = this.c1g;
                                tr1.c3b = this.c1b;
                            }
                            part1.triangles.AddItem(tr1);
                        }

                        tr1 = new triangle();
                        tr1.owner = part1;
                        tr1.i1 = _i1 * (newEdgesVisibility ? 1 : -1);
                        // The edge t2→p1 is the remaining part of old edge p3→p1, so it takes the
                        // sign of i3.
                        tr1.i2 = _i2 * (this.i3 < 0 ? -1 : 1);
                        tr1.i3 = Math.Abs(vi1) * -1;
                        tr1.colorindex = this.colorindex;
                        if (owner.hasTexCoords)
                        {
                            tr1.t1x = tx1;
                            tr1.t1y = ty1;
                            tr1.t2x = tx2;
                            tr1.t2y = ty2;
                            tr1.t3x = this.t1x;
                            tr1.t3y = this.t1y;
                        }
                        if (owner.hasColors)
                        {
                            tr1.c1r = cr1;
                            tr1.c1g = cg1;
                            tr1.c1b = cb1;
                            tr1.c2r = cr2;
                            tr1.c2g = cg2;
                            tr1.c2b = cb2;
                            tr1.c3r = this.c1r;
                            tr1.c3g = this.c1g;
                            tr1.c3b = this.c1b;
                        }
                        part1.triangles.AddItem(tr1);
                    }

                    if (part2 != null)
                    {
                        part2.vertexlist.AddItem(new gPoint(t1));
                        _i1 = part2.vertexlist.Count;
                        part2.vertexlist.AddItem(new gPoint(t2));
                        _i2 = part2.vertexlist.Count;
                        part2.vertexlist.AddItem(new gPoint(p3));
                        vi3 = part2.vertexlist.Count * (this.i3 < 0 ? -1 : 1);

                        tr1 = clone();
                        tr1.owner = part2;
                        tr1.i1 = _i1 * (this.i2 < 0 ? -1 : 1);
                        tr1.i2 = vi3;
                        tr1.i3 = _i2 * (newEdgesVisibility ? 1 : -1);
                        if (owner.hasTexCoords)
                        {
                            tr1.t1x = tx1;
                            tr1.t1y = ty1;
                            tr1.t2x = this.t3x;
                            tr1.t2y = this.t3y;
                            tr1.t3x = tx2;
                            tr1.t3y = ty2;
                        }
                        if (owner.hasColors)
                        {
                            tr1.c1r = cr1;
                            tr1.c1g = cg1;
                            tr1.c1b = cb1;
                            tr1.c2r = this.c3r;
                            tr1.c2g = this.c3g;
                            tr1.c2b = this.c3b;
                            tr1.c3r = cr2;
                            tr1.c3g = cg2;
                            tr1.c3b = cb2;
                        }
                        part2.triangles.AddItem(tr1);
                    }
                }
                else
                {
                    // Any other edge pair, such as two equal edge numbers, adds nothing.
                    return false;
                }
            }
            else
            {
                // For the non-crossing results the whole triangle is merged unchanged into a
                // single face.
                if (ret == 3)
                {
                    part1 = sliced;
                }
                else if (ret == 0)
                {
                    // For result 0, corner p1 decides the side.
                    dist = ClippingOperations.DistancePointToPlane(p1, planenormal, planepoint) * -1.0;
                    if (dist > 0.0) part1 = sliced;
                    else part1 = Rejected;
                }
                else if (ret == 2)
                {
                    // For result 2, the corner at the end of edge _i1 decides the side: p2 for 0,
                    // p3 for 1, p1 for 2. For any other _i1, dist stays 0.0 and the triangle goes
                    // to Rejected.
                    if (_i1 == 0) dist = ClippingOperations.DistancePointToPlane(p2, planenormal, planepoint) * -1.0;
                    else if (_i1 == 1) dist = ClippingOperations.DistancePointToPlane(p3, planenormal, planepoint) * -1.0;
                    else if (_i1 == 2) dist = ClippingOperations.DistancePointToPlane(p1, planenormal, planepoint) * -1.0;

                    if (dist > 0.0) part1 = sliced;
                    else part1 = Rejected;
                }
                // With a null Rejected chosen, nothing is placed and false is returned.
                if (part1 != null)
                {
                    part1.merge(this, equality);
                    return true;
                }
                return false;
            }
            return true;
        }
        #endregion

        #region Slicing
        ///<remarks>
        /// if (t1,t2) intersects the triangle , which means that they are not coplanar,
        /// If the point in t1 is with i1 and t2 with i2 , the onplaneflag is the flag which is composed of
        /// onplaneflag = 0 means no point is on triangle plane. (filter a)
        /// onplaneflag =SIGN(1)|SIGN(2)  means t1 is on the plane with i1, t2 with i2. (filter b)
        /// onplaneflag =SIGN(0)|SIGN(2)  means t1 is on the plane with i3, t2 with i2. (filter c)
        /// onplaneflag =SIGN(0)|SIGN(1)  means t1 is on the plane with i1, t2 with i3. (filter d)
        ///    
        /// now for example of filter a maybe we do have the following possibilities
        /// ii1
        /// —————
        /// (p1,i1),(p2,i2),(p3,i3) →  q   => 
        /// q1=i1,q2=i2,q3=i3
        /// <para/>
        /// (p1,i1),(p3,i3),(p2,i2) →  q    => 
        /// q1=i1,q2=i3,q3=i2
        /// <para/>
        /// (p2,i2),(p1,i1),(p3,i3) →  q    =>
        /// q1=i2,q2=i1,q3=i3
        /// <para/>
        /// (p2,i2),(p3,i3),(p1,i1) →  q    => 
        /// q1=i2,q2=i3,q3=i1
        /// <para/>
        /// (p3,i3),(p1,i1),(p2,i2) →  q    =>
        /// q1=i3,q2=i1,q3=i2
        /// <para/>
        /// (p3,i3),(p2,i2),(p1,i1) →  q    =>
        /// q1=i3,q2=i2,q3=i1
        /// 
        /// </remarks>
        private void split(gPoint t1, gPoint t2, int _i1, int _i2, int onplaneflag, bool newEdgesVisibility)
        {
            // Cuts this triangle in place along t1-t2. Every piece stays in owner: up to two new
            // triangles cover the quad, and this triangle is rewritten as the piece around the
            // lone corner. It reads p1..p3 for interpolation, so the cache must be current. When
            // both on-plane bits are set, nothing changes.
            if ((onplaneflag & 3) == 3)
                return; // no slicing, because the line of intersection is on original triangle's edge
            
            // These locals have the same names as the texture and color fields. In this method the
            // unqualified names are the interpolated values, and this.-qualified names are the
            // fields.
            double t1x = 0.0;
            double t1y = 0.0;
            double t2x = 0.0;
            double t2y = 0.0;

            double c1r = 0.0;
            double c1g = 0.0;
            double c1b = 0.0;
            double c2r = 0.0;
            double c2g = 0.0;
            double c2b = 0.0;

            bool if1 = (onplaneflag & 1) == 1;
            bool if2 = (onplaneflag & 2) == 2;
            

            // The same ordering as in slice: _i1 < _i2, with points and flags swapped together.
            if (_i1 > _i2)
            {
                int p = _i1;
                _i1 = _i2;
                _i2 = p;

                gPoint pp = t1;
                t1 = t2;
                t2 = pp;

                bool bp = if1;
                if1 = if2;
                if2 = bp;
            }

            triangle tr1 = null;

            // Edges p1-p2 and p2-p3 are cut, and p2 is the lone corner.
            if (_i1 == 0 && _i2 == 1)
            {
                if (owner.hasTexCoords)
                {
                    double d = ClippingOperations.gradient(p1, p2, t1);
                    t1x = ClippingOperations.interpolate( this.t1x, this.t2x, d);
                    t1y = ClippingOperations.interpolate( this.t1y, this.t2y, d);

                    d = ClippingOperations.gradient(p2, p3, t2);
                    t2x = ClippingOperations.interpolate( this.t2x, this.t3x, d);
                    t2y = ClippingOperations.interpolate( this.t2y, this.t3y, d);
                }
                if (owner.hasColors)
                {
                    double d = ClippingOperations.gradient(p1, p2, t1);
                    c1r = ClippingOperations.interpolate( this.c1r, this.c2r, d);
                    c1g = ClippingOperations.interpolate( this.c1g, this.c2g, d);
                    c1b = ClippingOperations.interpolate( this.c1b, this.c2b, d);

                    d = ClippingOperations.gradient(p2, p3, t2);
                    c2r = ClippingOperations.interpolate( this.c2r, this.c3r, d);
                    c2g = ClippingOperations.interpolate( this.c2g, this.c3g, d);
                    c2b = ClippingOperations.interpolate( this.c2b, this.c3b, d);

                }

                // The owner's vertex and triangle lists are shared by every triangle of the face,
                // so additions are made under a lock on owner. The indices that AddVertex returns
                // are used directly.
                lock (owner)
                {
                    _i1 = owner.AddVertex(t1);
                    _i2 = owner.AddVertex(t2);
                }
                // The triangle p1,t1,p3 is skipped when t1's flag is set. Its diagonal t1→p3 takes
                // its sign from newEdgesVisibility.
                if (!if1)
                {
                    tr1 = new triangle();
                    tr1.owner = owner;
                    tr1.i1 = this.i1;
                    tr1.i2 = _i1 * (newEdgesVisibility ? 1 : -1);
                    tr1.i3 = this.i3;
                    tr1.colorindex = this.colorindex;
                    if (owner.hasTexCoords)
                    {
                        tr1.t1x = this.t1x;
                        tr1.t1y = this.t1y;
                        tr1.t2x = t1x;
                        tr1.t2y = t1y;
                        tr1.t3x = this.t3x;
                        tr1.t3y = this.t3y;
                    }
                    if (owner.hasColors)
                    {
                        tr1.c1r = this.c1r;
                        tr1.c1g = this.c1g;
                        tr1.c1b = this.c1b;
                        tr1.c2r = c1r;
                        tr1.c2g = c1g;
                        tr1.c2b = c1b;
                        tr1.c3r = this.c3r;
                        tr1.c3g = this.c3g;
                        tr1.c3b = this.c3b;
                    }
                    lock (owner)
                        owner.AddTriangle(tr1);
                    
                }


                // The triangle t1,t2,p3 uses the returned index of t1 unchanged for the cut edge
                // t1→t2, and marks the diagonal p3→t1 negative.
                tr1 = new triangle();
                tr1.owner = owner;
                tr1.i1 = _i1;
                tr1.i2 = _i2 * (i2 < 0 ? -1 : 1);
                tr1.i3 = Math.Abs(this.i3) * -1;
                tr1.colorindex = this.colorindex;
                if (owner.hasTexCoords)
                {
                    tr1.t1x = t1x;
                    tr1.t1y = t1y;
                    tr1.t2x = t2x;
                    tr1.t2y = t2y;
                    tr1.t3x = this.t3x;
                    tr1.t3y = this.t3y;
                }
                if (owner.hasColors)
                {
                    tr1.c1r = c1r;
                    tr1.c1g = c1g;
                    tr1.c1b = c1b;
                    tr1.c2r = c2r;
                    tr1.c2g = c2g;
                    tr1.c2b = c2b;
                    tr1.c3r = this.c3r;
                    tr1.c3g = this.c3g;
                    tr1.c3b = this.c3b;
                }
                lock (owner)
                owner.AddTriangle(tr1);
                
                 
                
                // This triangle becomes t1,p2,t2. i2 is kept, i1 takes the sign of the old p1→p2
                // edge, and the cut edge t2→t1 keeps the returned index.
                this.i1 = _i1 * (this.i1 < 0 ? -1 : 1);
                this.i3 = _i2;

                if (owner.hasTexCoords)
                {
                    this.t1x = t1x;
                    this.t1y = t1y;
                    this.t3x = t2x;
                    this.t3y = t2y;
                }
                if (owner.hasColors)
                {
                    this.c1r = c1r;
                    this.c1g = c1g;
                    this.c1b = c1b;
                    this.c3r = c2r;
                    this.c3g = c2g;
                    this.c3b = c2b;
                }
                // Until the next UpdateValues, p1..p3 and the cached values still describe the
                // original uncut triangle.
                Update();
            }
            else if (_i1 == 0 && _i2 == 2)
            {
                // Edges p1-p2 and p3-p1 are cut, and p1 is the lone corner. t2's values run from
                // corner 3 toward corner 1.
                if (owner.hasTexCoords)
                {
                    double d = ClippingOperations.gradient(p1, p2, t1);
                    t1x = ClippingOperations.interpolate( this.t1x, this.t2x, d);
                    t1y = ClippingOperations.interpolate( this.t1y, this.t2y, d);

                    d = ClippingOperations.gradient(p3, p1, t2);
                    t2x = ClippingOperations.interpolate( this.t3x, this.t1x, d);
                    t2y = ClippingOperations.interpolate( this.t3y, this.t1y, d);
                }
                if (owner.hasColors)
                {
                    double d = ClippingOperations.gradient(p1, p2, t1);
                    c1r = ClippingOperations.interpolate( this.c1r, this.c2r, d);
                    c1g = ClippingOperations.interpolate( this.c1g, this.c2g, d);
                    c1b = ClippingOperations.interpolate( this.c1b, this.c2b, d);

                    d = ClippingOperations.gradient(p3, p1, t2);
                    c2r = ClippingOperations.interpolate( this.c3r, this.c1r, d);
                    c2g = ClippingOperations.interpolate( this.c3g, this.c1g, d);
                    c2b = ClippingOperations.interpolate( this.c3b, this.c1b, d);
                }


                lock (owner)
                {
                    _i1 = owner.AddVertex(t1);
                    _i2 = owner.AddVertex(t2);
                }

                // The triangle p3,t2,p2 is skipped when t2's flag is set.
                if (!if2)
                {
                    tr1 = new triangle();
                    tr1.owner = owner;
                    tr1.i1 = this.i3;
                    tr1.i2 = _i2 * (newEdgesVisibility ? 1 : -1);
                    tr1.i3 = this.i2;
                    tr1.colorindex = this.colorindex;
                    if (owner.hasTexCoords)
                    {
                        tr1.t1x = this.t3x;
                        tr1.t1y = this.t3y;
                        tr1.t2x = t2x;
                        tr1.t2y = t2y;
                        tr1.t3x = this.t2x;
                        tr1.t3y = this.t2y;
                    }
                    if (owner.hasColors)
                    {
                        tr1.c1r = this.c3r;
                        tr1.c1g = this.c3g;
                        tr1.c1b = this.c3b;
                        tr1.c2r = c2r;
                        tr1.c2g = c2g;
                        tr1.c2b = c2b;
                        tr1.c3r = this.c2r;
                        tr1.c3g = this.c2g;
                        tr1.c3b = this.c2b;
                    }
                    lock (owner)
                        owner.AddTriangle(tr1);
                    
                }

                // The triangle t2,t1,p2 uses the returned index of t2 unchanged for the cut edge,
                // gives t1→p2 the sign of old i1, and marks the diagonal negative.
                tr1 = new triangle();
                tr1.owner = owner;
                tr1.i1 = _i2;
                tr1.i2 = _i1 * (this.i1 < 0 ? -1 : 1);
                tr1.i3 = Math.Abs(this.i2) * -1;
                tr1.colorindex = this.colorindex;
                if (owner.hasTexCoords)
                {
                    tr1.t1x = t2x;
                    tr1.t1y = t2y;
                    tr1.t2x = t1x;
                    tr1.t2y = t1y;
                    tr1.t3x = this.t2x;
                    tr1.t3y = this.t2y;
                }
                if (owner.hasColors)
                {
                    tr1.c1r = c2r;
                    tr1.c1g = c2g;
                    tr1.c1b = c2b;
                    tr1.c2r = c1r;
                    tr1.c2g = c1g;
                    tr1.c2b = c1b;
                    tr1.c3r = this.c2r;
                    tr1.c3g = this.c2g;
                    tr1.c3b = this.c2b;
                }
                lock (owner)
                    owner.AddTriangle(tr1);
                

                // This triangle becomes p1,t1,t2. Corner 1 and its texture and color stay as they
                // were.
                this.i2 = _i1;
                this.i3 = _i2 * (this.i3 < 0 ? -1 : 1);
                if (owner.hasTexCoords)
                {
                    this.t2x = t1x;
                    this.t2y = t1y;
                    this.t3x = t2x;
                    this.t3y = t2y;
                }
                if (owner.hasColors)
                {
                    this.c2r = c1r;
                    this.c2g = c1g;
                    this.c2b = c1b;
                    this.c3r = c2r;
                    this.c3g = c2g;
                    this.c3b = c2b;
                }
                Update();
            }
            else if (_i1 == 1 && _i2 == 2)
            {
                // Edges p2-p3 and p3-p1 are cut, and p3 is the lone corner.
                if (owner.hasTexCoords)
                {
                    double d = ClippingOperations.gradient(p2, p3, t1);
                    t1x = ClippingOperations.interpolate( this.t2x, this.t3x, d);
                    t1y = ClippingOperations.interpolate( this.t2y, this.t3y, d);

                    d = ClippingOperations.gradient(p3, p1, t2);
                    t2x = ClippingOperations.interpolate( this.t3x, this.t1x, d);
                    t2y = ClippingOperations.interpolate( this.t3y, this.t1y, d);
                }
                if (owner.hasColors)
                {
                    double d = ClippingOperations.gradient(p2, p3, t1);
                    c1r = ClippingOperations.interpolate( this.c2r, this.c3r, d);
                    c1g = ClippingOperations.interpolate( this.c2g, this.c3g, d);
                    c1b = ClippingOperations.interpolate( this.c2b, this.c3b, d);

                    d = ClippingOperations.gradient(p3, p1, t2);
                    c2r = ClippingOperations.interpolate( this.c3r, this.c1r, d);
                    c2g = ClippingOperations.interpolate( this.c3g, this.c1g, d);
                    c2b = ClippingOperations.interpolate( this.c3b, this.c1b, d);
                }

                lock (owner)
                {
                    _i1 = owner.AddVertex(t1);
                    _i2 = owner.AddVertex(t2);
                }

                if (!if1)
                {
                    tr1 = new triangle();
                    tr1.owner = owner;
                    tr1.i1 = this.i2;
                    tr1.i2 = _i1 * (newEdgesVisibility ? 1 : -1);
                    tr1.i3 = this.i1;
                    tr1.colorindex = this.colorindex;
                    if (owner.hasTexCoords)
                    {
                        tr1.t1x = this.t2x;
                        tr1.t1y = this.t2y;
                        tr1.t2x = t1x;
                        tr1.t2y = t1y;
                        tr1.t3x = this.t1x;
                        tr1.t3y = this.t1y;
                    }
                    if (owner.hasColors)
                    {
                        tr1.c1r = this.c2r;
                        tr1.c1g = this.c2g;
                        tr1.c1b = this.c2b;
                        tr1.c2r = c1r;
                        tr1.c2g = c1g;
                        tr1.c2b = c1b;
                        tr1.c3r = this.c1r;
                        tr1.c3g = this.c1g;
                        tr1.c3b = this.c1b;
                    }
                    lock (owner)
                        owner.AddTriangle(tr1);
                    
                }

                tr1 = new triangle();
                tr1.owner = owner;
                tr1.i1 = _i1;
                tr1.i2 = _i2 * (this.i3 < 0 ? -1 : 1);
                tr1.i3 = Math.Abs(this.i1) * -1;
                tr1.colorindex = this.colorindex;
                if (owner.hasTexCoords)
                {
                    tr1.t1x = t1x;
                    tr1.t1y = t1y;
                    tr1.t2x = t2x;
                    tr1.t2y = t2y;
                    tr1.t3x = this.t1x;
                    tr1.t3y = this.t1y;
                }
                if (owner.hasColors)
                {
                    tr1.c1r = c1r;
                    tr1.c1g = c1g;
                    tr1.c1b = c1b;
                    tr1.c2r = c2r;
                    tr1.c2g = c2g;
                    tr1.c2b = c2b;
                    tr1.c3r = this.c1r;
                    tr1.c3g = this.c1g;
                    tr1.c3b = this.c1b;
                }
                lock (owner)
                    owner.AddTriangle(tr1);

                // This triangle becomes t1,p3,t2. The order of these assignments matters: i1 reads
                // the sign of the old i2 before i2 is overwritten with the old i3. Likewise,
                // corner 2's texture and color take corner 3's values before corner 3's values are
                // replaced.
                this.i1 = _i1 * (this.i2 < 0 ? -1 : 1);
                this.i2 = this.i3;
                this.i3 = _i2;
                if (owner.hasTexCoords)
                {
                    this.t1x = t1x;
                    this.t1y = t1y;
                    this.t2x = this.t3x;
                    this.t2y = this.t3y;
                    this.t3x = t2x;
                    this.t3y = t2y;
                }
                if (owner.hasColors)
                {
                    this.c1r = c1r;
                    this.c1g = c1g;
                    this.c1b = c1b;
                    this.c2r = this.c3r;
                    this.c2g = this.c3g;
                    this.c2b = this.c3b;
                    this.c3r = c2r;
                    this.c3g = c2g;
                    this.c3b = c2b;
                }
                Update();
            }
        }
        #endregion

        #region Intersection

        ///<remarks>
        /// The intersection between 2 triangles will be a line if any.
        /// This method calculates this line.
        /// 1.) Find the two lines of intersection between the first triangle and the plane of the second.
        /// 2.) Find the line of intersection between the second triangle and the plane of the first.
        /// 3.) - If no cases 2 lines are found then there is no intersection
        /// 	- If 1 line is found in both cases then intersect those lines
        /// 	- If 2 lines are found in both cases then only the cross-intersection region is required.
        ///</remarks>
        internal bool intersectwith(triangle with, double equality, out gPoint i1, out gPoint i2)
        {
            // The out parameters i1 and i2 hide the index fields of the same names, so in this
            // method they mean the returned line ends. Neither triangle is refreshed here, so both
            // must already have a current normal and p1. The method returns true only when each
            // triangle crosses the other's plane and getIntersectLine succeeds.
            i1 = null;
            i2 = null;
            gPoint q1, q2;


            int ii1, ii2;
            int onplaneflag;
            // First cuts this triangle with the plane of with, which passes through with.p1 and
            // has with.normal as its normal.
            if (ClippingOperations.Intersection3DTrianglePlane(equality,
                p1, p2, p3,
                with.normal,
                with.p1,
                out q1, out ii1, out q2, out ii2, out onplaneflag) == 1)
            {
                // Going to reverse order of triangles also to ensure symmetry

                gPoint q3, q4;


                int ii3, ii4;
                int onplaneflag1;
                // Then cuts with by this triangle's plane, so both crossing segments are known.
                if (ClippingOperations.Intersection3DTrianglePlane(equality,
                    with.p1, with.p2, with.p3,
                    normal,
                    p1,
                    out q3, out ii3, out q4, out ii4, out onplaneflag1) == 1)
                {
                    if (ClippingOperations.getIntersectLine(equality, q1, q2, q3, q4, out i1, out i2))
                    {
                        // The lines of intersection are found cut off the lines with each other and the original primitive
                        return true;
                    }
                    return false;
                }
                else return false;
            }
            return false;
        }

        /// <summary>
        /// Returns 1 when each triangle crosses the other's plane and IntSectionLines accepts the
        /// two segments, and 0 when the segments are rejected. Otherwise it returns the non-1 code
        /// of whichever plane test failed first.
        /// </summary>
        private int intersectwith(double equality, triangle with,
            out gPoint thisint1, out int _i1, out gPoint thisint2, out int _i2, out int onplaneflag,
            out gPoint withint1, out int _wi1, out gPoint withint2, out int _wi2, out int withonplaneflag)
        {

            // Gives the outs for the second triangle defined values in case the first plane test
            // fails and the second test never runs.
            withint1 = null;
            _wi1 = -1;
            withint2 = null;
            _wi2 = -1;
            withonplaneflag = 0;

            int ret = ClippingOperations.Intersection3DTrianglePlane(equality,
                p1, p2, p3,
                with.normal,
                with.p1,
                out thisint1, out _i1, out thisint2, out _i2, out onplaneflag);
            if (ret == 1)
            {
                ret = ClippingOperations.Intersection3DTrianglePlane(equality,
                    with.p1, with.p2, with.p3,
                    normal,
                    p1,
                    out withint1, out _wi1, out withint2, out _wi2, out withonplaneflag);
                if (ret == 1)
                {
                    if (ClippingOperations.IntSectionLines(equality, thisint1, thisint2, withint1, withint2))
                    {
                        return ret;
                    }
                    return 0;
                }
            }
            return ret;
        }
        /// <summary>
        /// Refreshes only this triangle, so with must already be current, since its BBox, normal
        /// and points are read. After the box prefilter, only this triangle's crossing points reach
        /// split. The other triangle's points are used only for the overlap test. The method
        /// returns true after calling split, even when split leaves the triangle unchanged.
        /// </summary>
        internal bool Split(triangle with, double equality, bool newEdgesVisibility)
        {

            if (!UpdateValues(equality))
                return false;

            if (!ClippingOperations.BoxIntersect(equality, with.BBox, BBox, false))
            {
                return false;
            }


            gPoint t1, q1, t2, q2;
            int ii1, ii2;
            int iii1, iii2, f, wf;


            if (intersectwith(equality, with, out q1, out ii1, out q2, out ii2, out f,out t1, out iii1, out t2, out iii2, out wf) == 1)
            {
                split(q1, q2, ii1, ii2, f, newEdgesVisibility);
                return true;
            }
            return false;

        }

        /// <summary>
        /// A test in the XY plane: the query's offset from p1 uses only x and y, but dot00, dot01,
        /// dot11 and dot_area are the 3D values cached by UpdateValues. Unlike PointInTriangle3D,
        /// any u or v exactly 0, or u+v exactly 1, returns 2 without a range check.
        /// </summary>
        internal int PointInTriangle2D(double x, double y, double equality )
        {
            if (!isvalid) return 0;
            double x0 = x - p1.x;
            double y0 = y - p1.y;

            double dot02 = v0x * x0 + v0y * y0;
            double dot12 = v1x * x0 + v1y * y0;


            // Compute barycentric coordinates
            double invDenom = 1.0 / dot_area;
            double u = (dot11 * dot02 - dot01 * dot12) * invDenom;
            double v = (dot00 * dot12 - dot01 * dot02) * invDenom;

            // Check if point is in triangle
            if (u == 0 || v == 0 || u+v==1) return 2;
            if (u >= -equality && v >= -equality && (u + v) <= 1.0 +equality) return 1;

            return 0;
        }
        
        /// <summary>
        /// Cuts this triangle with the plane through pt1 that has the given normal, and adds the
        /// points found to retpts. It returns false if the triangle is not usable, its box misses
        /// withbox, the plane misses it, or neither segment end falls inside and neither crossing
        /// point lies on the segment.
        /// </summary>
        internal bool Split( gPoint pt1, gPoint pt2,Vector normal,Box withbox, double equality, bool newEdgesVisibility, gPoints retpts)
        {
            if (!UpdateValues(equality))
                return false;

            if (!ClippingOperations.BoxIntersect(equality, withbox, BBox, true))
            {
                return false;
            }

            gPoint q1, q2;
            int ii1, ii2, onplaneflag;


            // q1 and q2 are where the plane meets the triangle's edges, and ii1 and ii2 are the
            // numbers of the edges that were cut.
            if (ClippingOperations.Intersection3DTrianglePlane(equality, p1, p2, p3, normal, pt1,
                out q1, out ii1, out q2, out ii2, out onplaneflag) == 1)
            {
                // Bit 1 is set when pt1 falls in the triangle in XY, and bit 2 when pt2 does.
                int f = 0;
                f|= PointInTriangle2D(pt1.x, pt1.y, equality) !=0 ? 1 : 0;
                f|= PointInTriangle2D(pt2.x, pt2.y, equality) !=0 ? 2 : 0;

                // Checks in XY whether each crossing point lies on the segment pt1-pt2.
                bool iflowerend=ClippingOperations.IsPointOnSegment2D( q1, pt1, pt2, equality);
                bool ifupperend=ClippingOperations.IsPointOnSegment2D( q2, pt1, pt2, equality);

                // A line that only touches the triangle's plane outside the segment leaves the
                // triangle whole.
                if (f==0 && !iflowerend && !ifupperend) return false;
                // retpts is shared by all triangles split with this line, so additions are made
                // under its lock. Nothing here removes a point that another triangle has already
                // added.
                lock (retpts)
                {
                    if (iflowerend) retpts.Add(q1);
                    if (ifupperend) retpts.Add(q2);

                    if ((f&1)!=0)
                    {
                        // The same pt1 object is passed for every triangle, so it is locked while
                        // getLineZatXY updates it from the line q1-q2.
                        lock (pt1) Globals.getLineZatXY(q1, q2, pt1);
                        retpts.Add(pt1);
                    }
                    if ((f&2)!=0)
                    {
                        lock (pt2) Globals.getLineZatXY(q1, q2, pt2);
                        retpts.Add(pt2);
                    }
                }
                // Splits in place along q1-q2, which can add triangles to owner and rewrite this
                // triangle.
                split(q1, q2, ii1, ii2, onplaneflag, newEdgesVisibility);
                return true;
            }
            return false;

        }
        #endregion

        #region Nested type: SplitTrianglesWithLineId

        /// <summary>
        /// Runs Split with one line for the face's triangles, each addressed by index through
        /// Evaluate. SetWithLine must be called before evaluation so that the line, its box and its
        /// plane normal are set.
        /// </summary>
        internal class SplitTrianglesWithLineId : ObjectForId
        {
            private double equality;
            private bool newEdgesVisibility;
            private gPoint pt1, pt2;
            private Box withbox;
            private Vector normal;


            private gPoints retpts;
            private Pface3pt thispface;
            /// <summary>
            /// A snapshot of the triangle count, so triangles added by splits during a pass are not
            /// evaluated in that pass.
            /// </summary>
            private int nitems;

            /// <summary>
            /// Sets the line for the next pass and takes a new count, so triangles created by an
            /// earlier line are included.
            /// </summary>
            public void SetWithLine(gPoint p1, gPoint p2)
            {
                nitems=thispface.triangles.Count;
                	pt1=p1;
		            pt2=p2;
                    withbox=new Box(pt1,pt2);
                    // Turns the angle that GetAngle returns for pt1→pt2 by about π/2 to build the
                    // cutting plane's normal used by Split.
                    normal=new Vector(pt1.GetAngle(pt2)+1.5707963267948);
            }

            public SplitTrianglesWithLineId(Pface3pt _thispface, double _equality, bool _newEdgesVisibility,gPoints pts)
            {
                thispface = _thispface;
                this.nitems=thispface.triangles.Count;
                equality = _equality;
                newEdgesVisibility = _newEdgesVisibility;
                // Reserves room for three times the current triangles and vertices before
                // splitting adds to both lists.
                thispface.triangles.EnsureCapacity(thispface.triangles.Count*3);
                thispface.vertexlist.EnsureCapacity(thispface.vertexlist.Count*3);
                retpts=pts;
            }

            public override int NItems
            {
                get
                {
                    return nitems;
                }
            }

            /// <summary>
            /// Always returns NoAction. The work is done as side effects on thispface's lists and
            /// on retpts. Deleted triangles, and triangles whose cached state is invalid, are
            /// skipped.
            /// </summary>
            public override ObjectForIdResult Evaluate(int ii)
            {
                triangle tri = thispface.triangles[ii];
                
                if (!tri.UpdateValues(equality))
                    return ObjectForIdResult.NoAction;

                tri.Split(pt1 , pt2, normal, withbox, equality, newEdgesVisibility, retpts);

                return ObjectForIdResult.NoAction;
            }
        }

        #endregion
    }
}
