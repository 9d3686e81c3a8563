/*
 * Splits a set of 3D triangles into flat regions and returns, for each plane, the outline
 * polylines of the area those triangles cover. getPlaneRegions sorts the triangles by a hash of
 * their rounded plane (normal plus elevation) and walks them in that order, closing a group
 * whenever the hash changes. CalcPerigram_FromTriangles maps each group into the plane's own
 * coordinates and sends every edge through CalcPerigram_AddSpecialSegment, which hides shared
 * edges and trims overlapping parts. It then joins the visible segments into curves and maps them
 * back to world coordinates. The sort and the grouping both get their plane data from
 * CalcTrianglePlane and GetTrianglePlaneHashCode.
 */
using System.Collections.Generic;
using MiviTro.Generics;
using System.Collections;
using System;
using MiviTro.Professional.Utilities;

namespace MiviTro.Geometry
{
    /// <summary>
    /// Static class holding methods to get planar regions from triangles.
    /// </summary>
    public static class TrianglesRegions
    {
        /// <summary>
        /// Result for one plane: the outline polylines found on it and the normal used to build
        /// them; enumerating it yields the gPoints outlines in the order they were added.
        /// </summary>
        public class PlaneRegions : System.Collections.IEnumerable
        {
            
            private  Vector mPlaneNormal = null;

            private  MiviTro.Generics.vdArray<gPoints> mList = new MiviTro.Generics.vdArray<gPoints>();
            public PlaneRegions()
            {
            }
            public PlaneRegions(MiviTro.Generics.vdArray<gPoints> regions, Vector planeNormal)
            {
                this.mList = regions;
                this.mPlaneNormal = planeNormal;
            }
            public Vector PlaneNormal
            {
                get
                {
                    return this.mPlaneNormal;
                }
                set
                {
                    this.mPlaneNormal = value;
                }
            }
            public void AddItem(gPoints pts)
            {
                this.mList.AddItem(pts);
            }
            public gPoints this[int index]
            {
                get
                {
                    return this.mList[index];
                }
            }
           
            public int Count
            {
                get
                {
                    return this.mList.Count;
                }
            }
            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.mList.GetEnumerator();
            }
            public void RemoveAll()
            {
                this.mList.RemoveAll();
            }
        }
        /// <summary>
        /// Tolerance for comparing directions, derived from VectorPrecision: with the value 6 it is
        /// 1/10^6 = 1e-6.
        /// </summary>
        static double VectorEquality { get { return 1/Math.Pow(10, VectorPrecision); } }
        /// <summary>
        /// Gets the planar regions of the provided triangles.
        /// </summary>
        /// <param name="triangles">The triangles.</param>
        /// <param name="realprecision">The actual precision in space units between two points. Since a triangle carries a double precision, two points might be the same
        ///even if their coordinates differ by less than 10^-7. The actual precision is used in comparisons.</param>
        /// <returns>The planar regions.</returns>
        public static MiviTro.Generics.vdArray<TrianglesRegions.PlaneRegions> getPlaneRegions(gTriangles triangles, double realprecision, MiviTro.Professional.Utilities.ProgressMeter progress)
        {
            MiviTro.Generics.vdArray<TrianglesRegions.PlaneRegions> allRegions = new MiviTro.Generics.vdArray<TrianglesRegions.PlaneRegions>();

            if (progress != null)
                progress.start("Calculate Regions", triangles.Count);
            // Any exception stops the work silently; the regions collected up to then are still
            // returned and the progress meter is still stopped.
            try
            {
                #region Sort

                //  Sort triangles by planes.
                triangles.Sort(new gTrianglePlaneComparer());

                #endregion
                gTriangles sameTriangles = new gTriangles();   // triangles with the same plane.
                // Starts at 0, but it is only compared once sameTriangles holds a triangle, so the
                // first usable triangle never closes an empty group.
                int lastPlaneHashCode = 0;    // keeps the hash code of the common plane
                Vector lastNormal = null;       // keeps the normal of the common plane
                double lastElevation = 0;     // keeps the elevation of the common plane

                for (int i = 0; i < triangles.Count; i++)
                {
                    if (progress != null) progress.Progress();
                    //  detect common planes.
                    Vector normal; double elevation;
                    // Triangles for which no normal can be computed are skipped and never join any
                    // group.
                    if (CalcTrianglePlane(triangles[i], out normal, out elevation))
                    {
                        //  get the corresponding hascode for this triangle.
                        int planeHashCode = GetTrianglePlaneHashCode(triangles[i]);

                        //  if this is a new plane archive the current triangles and continue with the remaining ones.
                        if (sameTriangles.Count > 0 && lastPlaneHashCode != planeHashCode)
                        {
                            //  calculate a perigram for the identified shape and archive it, than reset the triangles.
                            MiviTro.Generics.vdArray<gPoints> perigram = CalcPerigram_FromTriangles(sameTriangles, lastNormal, lastElevation, realprecision);
                            // lastNormal and lastElevation still describe the group being closed,
                            // because they are overwritten only after the current triangle is
                            // handled.
                            allRegions.AddItem( new PlaneRegions(perigram, lastNormal));

                            //  reset triangles.
                            sameTriangles = new gTriangles();
                        }

                        sameTriangles.AddItem(triangles[i]);

                        //  set new values for the hash code and the normal for the next cycle.
                        lastNormal = normal;
                        lastElevation = elevation;
                        lastPlaneHashCode = planeHashCode;
                    }
                }

                //  archive the remaining triangles.
                {
                    //  calculate a perigram for the identified shape and archive it.
                    MiviTro.Generics.vdArray<gPoints> perigram = CalcPerigram_FromTriangles(sameTriangles, lastNormal, lastElevation, realprecision);
                    // The last group is closed here; with no usable triangle at all this still
                    // adds one PlaneRegions holding no outlines and a null normal.
                    allRegions.AddItem(new PlaneRegions(perigram, lastNormal));
                }
            }
            catch { }
            if (progress != null)
                progress.stop();

            return allRegions;
        }

        /// <summary>
        /// Orders triangles only by GetTrianglePlaneHashCode, so triangles on the same rounded
        /// plane form one uninterrupted run after sorting, which the grouping loop depends on.
        /// </summary>
        private class gTrianglePlaneComparer : System.Collections.Generic.IComparer<gTriangle>
        {
            public gTrianglePlaneComparer()
            {
            }
            /// <summary>
            /// compare two triangles depending on their plane properties.
            /// </summary>
            public int Compare(gTriangle x, gTriangle y)
            {
                if (x == y) return 0;

                
                return GetTrianglePlaneHashCode(x).CompareTo(GetTrianglePlaneHashCode(y));
            }
        }

        /// <summary>
        /// Edge segment with a flag; IsInvisible is set when the edge is shared by two triangles or
        /// covered by another edge, and such segments are left out of the outline.
        /// </summary>
        private class linesegmentWithVisibility : MiviTro.Geometry.linesegment
        {
            public bool IsInvisible;
            public linesegmentWithVisibility(gPoint p1, gPoint p2) : base(p1, p2) { }
        }
        /// <summary>
        /// Adds the triangle's three edges in P1→P2→P3→P1 order, each checked against the segments
        /// already collected.
        /// </summary>
        private static void CalcPerigram_AddTriangle(linesegments segs, gTriangle seg, double equality)
        {
            
            CalcPerigram_AddSpecialSegment(segs, new linesegmentWithVisibility(seg.P1, seg.P2), equality);
            CalcPerigram_AddSpecialSegment(segs, new linesegmentWithVisibility(seg.P2, seg.P3), equality);
            CalcPerigram_AddSpecialSegment(segs, new linesegmentWithVisibility(seg.P3, seg.P1), equality);
        }
        /// <summary>
        /// Returns an empty array for no triangles, otherwise the joined curves of non-zero area in
        /// world coordinates; v and elev must describe the plane shared by all trigs, since the 2D
        /// work happens after transforming by m.
        /// </summary>
        private static MiviTro.Generics.vdArray<gPoints> CalcPerigram_FromTriangles(gTriangles trigs, Vector v, double elev, double equality)
        {
            if(trigs.Count == 0)
            {
                return new Generics.vdArray<gPoints>();
            }
            MiviTro.Geometry.linesegments segs = new linesegments();
            MiviTro.Geometry.Matrix m = new Matrix();
            // m maps world points into the plane's coordinate system; m2 is its inverse, used at
            // the end to bring the joined curves back.
            m.ApplyWCS2ECS(v);
            m.TranslateMatrix(0.0, 0.0, elev);
            MiviTro.Geometry.Matrix m2 = m.GetInvertion();
            foreach (gTriangle trfg in trigs)
            {
                MiviTro.Geometry.gPoint v1 = m.Transform(trfg.P1);
                MiviTro.Geometry.gPoint v2 = m.Transform(trfg.P2);
                MiviTro.Geometry.gPoint v3 = m.Transform(trfg.P3);
                CalcPerigram_AddTriangle(segs, new gTriangle(v1, v2, v3), equality);
            }
            MiviTro.Generics.vdArray<MiviTro.Geometry.linesegment> rr = new vdArray<linesegment>();
            // The cast holds because every segment in segs is created as linesegmentWithVisibility
            // by the methods below.
            foreach (linesegmentWithVisibility seg in segs)
            {
                // Only visible segments longer than the tolerance survive; segs is then refilled
                // with them so getJoinCurves sees nothing else.
                if (!seg.IsInvisible && !Globals.AreEqual(seg.length, 0, equality))
                    rr.AddItem(seg); ;
            }
            segs.RemoveAll();
            foreach (MiviTro.Geometry.linesegment v3 in rr)
                segs.AddItem(v3);

            MiviTro.Generics.vdArray<MiviTro.Geometry.gPoints> r0 = segs.getJoinCurves(equality);
            MiviTro.Generics.vdArray<gPoints> r = new vdArray<gPoints>();
            foreach (MiviTro.Geometry.gPoints rit in r0)
            {
                // Curves whose area is within AreaEquality of zero are dropped; the kept ones have
                // their points transformed back in place.
                if (!Globals.AreEqual(rit.Area(), 0, AreaEquality))
                {
                    for (int i = 0; i < rit.Count; i++)
                        rit[i] = m2.Transform(rit[i]);
                    r.AddItem(rit);
                }
            }
            return r;
        }

        /// <summary>
        /// Re-adds the uncovered tail of a split segment, carrying the visibility of the segment it
        /// came from.
        /// </summary>
        private static void CalcPerigram_AddTrigSeg(linesegments segs, MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint p2, bool visible, double equality)
        {
            linesegmentWithVisibility seg = new linesegmentWithVisibility(p1, p2);
            seg.IsInvisible = !visible;
            CalcPerigram_AddTrigSeg(segs, seg, equality);
        }
        private static void CalcPerigram_AddTrigSeg(MiviTro.Geometry.linesegments segs, linesegmentWithVisibility seg, double equality)
        {
            if (Globals.AreEqual(seg.length,0, equality)) return;
            segs.AddItem(seg);
        }

        /// <summary>
        /// Sets both the decimals used when hashing planes and, through VectorEquality, the
        /// tolerance for parallel directions.
        /// </summary>
        private static ushort VectorPrecision = 6;
        private static double AreaEquality = 1e-6;
        /// <summary>
        /// Inserts one edge so that parts covered twice cancel out: an equal existing segment is
        /// hidden and the new one dropped, while a parallel overlapping one has the common part
        /// trimmed from both or is split. Whatever remains of seg after the loop is appended.
        /// </summary>
        private static void CalcPerigram_AddSpecialSegment(linesegments segs, linesegmentWithVisibility seg, double equality)
        {
            double VectorEq = VectorEquality;
            if (Globals.AreEqual(seg.length,0,equality)) return;
            for (int i = 0; i < segs.Count; i++)
            {
                linesegmentWithVisibility vseg = (linesegmentWithVisibility)segs[i];
                bool visible = !vseg.IsInvisible;
                // Two triangles share this edge, so it lies inside the region: the existing copy
                // is hidden and the new copy is never added.
                if (vseg.AreEqual(seg, equality))
                {
                    vseg.IsInvisible = true;
                    return;
                }

                ///use VectorEq instead of equality to differenciate @dir to 0 and 180
                Vector a = new Vector(vseg.Angle);
                // v1 near zero marks opposite directions, v2 near zero the same direction.
                Vector b = new Vector(seg.Angle);
                Double v1 = (a + b).Length;
                Double v2 = (a - b).Length;
                // Segments trimmed to nothing by earlier steps are skipped, since their angle
                // gives no usable direction.
                if (Globals.AreEqual(vseg.length, 0, Globals.DefaultLinearEquality) || Globals.AreEqual(seg.length, 0, Globals.DefaultLinearEquality)) continue;
                if (Globals.AreEqual(v1, 0, VectorEq) || Globals.AreEqual(v2, 0, VectorEq))
                {
                    if (Globals.AreEqual(v1, 0, VectorEq))
                    {
                        // seg is reversed to run the same way as vseg, so the start and end tests
                        // below compare matching ends.
                        seg.Reverse();
                    }
                    int parameter = 0;
                    int inter = 0;
                    // inter records which ends of seg lie on vseg (1 start, 2 end, 3 both) and
                    // parameter which ends of vseg lie on seg; parallel segments on different
                    // lines score 0 and are left alone.
                    if (Globals.PointOnLine(vseg.StartPoint, vseg.EndPoint, seg.StartPoint, equality)) inter += 1;
                    if (Globals.PointOnLine(vseg.StartPoint, vseg.EndPoint, seg.EndPoint, equality)) inter += 2;
                    if (Globals.PointOnLine(seg.StartPoint, seg.EndPoint, vseg.StartPoint, equality)) parameter += 1;
                    if (Globals.PointOnLine(seg.StartPoint, seg.EndPoint, vseg.EndPoint, equality)) parameter += 2;
                    // Partial overlap with seg in front: the shared stretch is cut from both. On
                    // the x-axis, seg 0→5 and vseg 3→8 become seg 0→3 and vseg 5→8.
                    if (inter == 2 && parameter == 1)
                    {
                        gPoint pt = seg.mp2;
                        seg.mp2 = vseg.mp1;
                        vseg.mp1 = pt;
                    }
                    else if (inter == 1 && parameter == 2)
                    {
                        // Mirror case with seg behind: seg 3→8 and vseg 0→5 become seg 5→8 and
                        // vseg 0→3.
                        gPoint pt = seg.mp1;
                        seg.mp1 = vseg.mp2;
                        vseg.mp2 = pt;
                    }
                    else if (inter == 3)
                    {
                        // seg lies inside vseg, so vseg is split around it and seg itself is not
                        // added: for vseg 0→10 and seg 3→6, a new 6→10 keeps vseg's visibility and
                        // vseg becomes 0→3.
                        CalcPerigram_AddTrigSeg(segs, seg.mp2, vseg.mp2, visible, equality);
                        vseg.mp2 = seg.mp1;
                        return;

                    }
                    else if (parameter == 3)
                    {
                        // vseg lies inside seg: vseg is hidden, the part of seg beyond vseg is
                        // inserted recursively, and seg is cut back to where vseg starts before
                        // the loop goes on. For seg 0→10 and vseg 3→6 this leaves 0→3 and 6→10.
                        vseg.IsInvisible = true;
                        CalcPerigram_AddSpecialSegment(segs, new linesegmentWithVisibility(vseg.mp2, seg.mp2), equality);
                        seg.mp2 = vseg.mp1;
                    }
                }

            }
            CalcPerigram_AddTrigSeg(segs, seg, equality);
        }
        /// <summary>
        /// Returns false when no normal can be found; otherwise the normal is negated when the
        /// triangle's signed area measured against it is positive, and elevation is the z of P1 in
        /// the coordinate system built from that normal.
        /// </summary>
        private static bool CalcTrianglePlane(gTriangle trig, out Vector v, out double elevation)
        {
            v = null;
            elevation = 0;
            if (!MiviTro.Geometry.Vector.CalculateNormal3P(trig.P1, trig.P2, trig.P3, out v)) return false;
            gPoints points = new gPoints(new gPoint[] { trig.P1, trig.P2, trig.P3 });
            double val = points.Area3D(v);
            if (val > 0)
                v *= -1;
            Matrix m = new Matrix();
            m.ApplyWCS2ECS(v);
            gPoint p1 = m.Transform(trig.P1);
            elevation = p1.z;
            return true;
        }
        private static int GetTrianglePlaneHashCode(gTriangle trig)
        {
            Vector v; double dSide;
            bool ret = CalcTrianglePlane(trig, out v, out dSide);
            if (!ret) return 0;
            // Gives "0.000000" for VectorPrecision 6, so normal and elevation are rounded to six
            // decimals before hashing and planes differing by less hash alike; triangles without a
            // normal all hash to 0.
            string dig = string.Format("0.{0}", new string('0', VectorPrecision));
            return( v.ToString(dig).GetHashCode() + dSide.ToString(dig).GetHashCode());
        }

    }
}
