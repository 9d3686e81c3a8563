/*
 * Builds offset geometry for bulge polylines by turning each vertex pair into a line or
 * circular-arc segment object, shifting those segments sideways and re-joining neighbours at their
 * intersections. getPolyWidth offsets every segment to both sides by half its width and returns
 * one sampled outline per segment. getOffsetArcs moves all segments by one signed distance and
 * rebuilds a vertex list with bulges. The nested oLine and oArc classes share the oSegment
 * contract, so the joining code calls offset, intersectWith and the start/end point setters
 * without checking the segment kind. Both entry methods narrow the global point and linear
 * tolerances for the call and put the saved values back before returning.
 */
using System;
using MiviTro.Serialize;
using MiviTro.Geometry;

namespace MiviTro.Geometry.Offset
{
    internal static class OffsetArcs
    {
        /// <summary>
        /// Returns one gPoints per source segment, in segment order. A segment with width gets a
        /// closed outline (left offset samples, then the right offset samples reversed), a
        /// zero-width segment gets its plain centreline samples, and a degenerate span gets an
        /// empty list. widths holds a start/end pair per segment, so segment i reads widths[2i] and
        /// widths[2i+1]. SegmentsFlag receives one entry per segment: 1 when it has width, 0 when
        /// it is zero-width or degenerate.
        /// </summary>
        internal static MiviTro.Generics.vdArray<gPoints> getPolyWidth(Vertexes _verts, bool isClosed, double constantWidth, DoubleArray widths, int curveResolution, double pixelSize, out MiviTro.Generics.vdArray<int> SegmentsFlag)
        {
            var curvePoints = new MiviTro.Generics.vdArray<gPoints>();
            SegmentsFlag = new MiviTro.Generics.vdArray<int>();
            var save_def_po = Globals.DefaultPointEquality;
            var save_def_li = Globals.DefaultLinearEquality;
            // Both tolerances are global and read by every Globals comparison below, so they are
            // set for the whole method and restored just before each return.
            Globals.DefaultPointEquality = 0.0001;
            Globals.DefaultLinearEquality = 0.0001;
            // Works on a copy so the caller's vertices are never changed; for a closed polyline a
            // copy of the first vertex is appended, so the loop below also builds the closing span
            // from the last vertex back to the first.
            var verts = new Vertexes(_verts);
            if (isClosed)
                verts.Add(new Vertex(_verts[0]));
            var cnt1 = verts.Count;
            // A single vertex yields no span, so an empty list is returned after the tolerances
            // are restored.
            if (cnt1 == 1)
            {
                Globals.DefaultPointEquality = save_def_po;
                Globals.DefaultLinearEquality = save_def_li;
                return curvePoints;
            }
            var segments = new MiviTro.Generics.vdArray<oSegment>();
            // Span i runs from verts[i] to verts[i+1] and uses the bulge of verts[i], so segment
            // indices match vertex-pair indices.
            for (int i = 0; i < cnt1 - 1; i++)
            {
                // An arc is kept only when the bulge is non-zero, Bulge2Arc succeeds and the arc
                // has non-zero length; every other case falls through to the straight-line block
                // below.
                if (!Globals.AreEqual(verts[i].Bulge, 0.0, Globals.DefaultBulgeEquality))
                {
                    var arc = new oArc();
                    arc.Index = i;
                    if (Globals.Bulge2Arc(verts[i], verts[i + 1], out arc.center, out arc.rad, out arc.msa, out arc.mea))
                    {
                        // Dividing the bulge by its magnitude leaves just its sign, +1 or -1,
                        // which oArc uses to decide which stored angle is the traversal start.
                        arc.bulgeDir = verts[i].Bulge / Math.Abs(verts[i].Bulge);
                        if (!Globals.AreEqualLength(arc.length, 0.0))
                        {
                            segments.AddItem(arc);
                            continue;
                        }
                    }
                }
                {
                    var line = new oLine();
                    line.Index = i;
                    line.p1 = new gPoint(verts[i].VertexPoint);
                    line.p2 = new gPoint(verts[i + 1].VertexPoint);
                    if (!Globals.AreEqualLength(line.length, 0.0))
                    {
                        segments.AddItem(line);
                    }
                    else
                    {
                        // A null placeholder stands in for a zero-length span so that segments,
                        // widths and the returned curves stay indexed by vertex pair.
                        segments.AddItem(null);
                    }
                }
            }
            // This equals the number of vertices again and bounds the sampling loop at the end.
            cnt1 = segments.Count + 1;
            var pline_l = new MiviTro.Generics.vdArray<oSegment>();
            var pline_r = new MiviTro.Generics.vdArray<oSegment>();
            // resetFinal becomes the largest width seen, starting from constantWidth; three times
            // it limits how far from a vertex a join intersection may lie.
            double resetFinal = constantWidth;
            for (int i = 0; i < segments.Count; i++)
            {
                var pLi = segments[i];
                if (pLi == null)
                {
                    SegmentsFlag.AddItem(0);
                    pline_l.AddItem(null);
                    pline_r.AddItem(null);
                    continue;
                }
                double startWidth = -1.0;
                double endWidth = -1.0;

                // Example: with widths {2, 4} and constantWidth 1, segment 0 gets start 2 and end
                // 4, while segment 1 finds no entries and uses 1 for both ends. A negative entry
                // also falls back to constantWidth.
                if (widths.Count > i * 2)
                    startWidth = widths[i * 2 + 0];
                if (startWidth < 0.0)
                    startWidth = constantWidth;
                if (widths.Count > i * 2 + 1)
                    endWidth = widths[i * 2 + 1];
                if (endWidth < 0.0)
                    endWidth = constantWidth;

                resetFinal = Math.Max(resetFinal, startWidth);
                resetFinal = Math.Max(resetFinal, endWidth);
                // The flag is 0 only when both end widths are zero within tolerance; a taper from
                // 0 to 2 still counts as having width.
                int ZeroWidth = Globals.AreEqualLength(startWidth, 0.0) && Globals.AreEqualLength(endWidth, 0.0) ? 0 : 1;

                int st_flag = 0;
                // Each side gets half the width: start 2 and end 4 become offsets of 1 and 2 from
                // the centreline.
                startWidth *= 0.5;
                endWidth *= 0.5;
                st_flag = ZeroWidth;
                
                // Each side works on its own clone, so the left and right copies can be trimmed
                // independently while segments keeps the centreline used as the reference vertex.
                pline_l.AddItem((oSegment)pLi.clone());
                pline_l[i].offset(startWidth, endWidth);

                SegmentsFlag.AddItem(st_flag);
                // Negating the half-widths sends the second clone to the opposite side of the
                // centreline.
                startWidth *= -1.0;
                endWidth *= -1.0;
                pline_r.AddItem((oSegment)pLi.clone());
                pline_r[i].offset(startWidth, endWidth);
            }
            // Joins each offset segment to its successor on both sides by trimming or extending
            // their shared ends; null placeholders are skipped.
            for (int i = 0; i < segments.Count; i++)
            {
                var pLi = segments[i];
                var pL = pline_l[i];
                var pR = pline_r[i];
                if (pLi == null)
                    continue;
                // The centreline end is the vertex shared with the next segment; intersection
                // candidates are picked relative to it.
                gPoint pApLi = pLi.endPoint;
                oSegment nextpLi = null;
                oSegment nextpL = null;
                oSegment nextpR = null;
                int next = i + 1;
                // On an open polyline the last segment has no successor, so joining stops; on a
                // closed one it wraps to segment 0.
                if (i == segments.Count - 1)
                {
                    if (!isClosed)
                        break;
                    next = 0;
                    nextpLi = segments[0];
                    nextpL = pline_l[0];
                    nextpR = pline_r[0];
                }
                else
                {
                    nextpLi = segments[i + 1];
                    nextpL = pline_l[i + 1];
                    nextpR = pline_r[i + 1];
                }
                // Joins happen only when both segments have width; a zero-width or null neighbour
                // (flag 0) leaves the ends as offset.
                if (SegmentsFlag[i] != 0 && SegmentsFlag[next] != 0)
                {
                    gPoint intersec = null;

                    // vtx_line crosses the vertex from this segment's left end to its right end.
                    // Where the next segment's offset, extended, meets this bounded cross line,
                    // only the next segment's start moves there and this segment's end stays put.
                    var vtx_line = new oLine();
                    vtx_line.Index = pLi.Index;
                    vtx_line.p1 = pL.endPoint.Clone() as gPoint;
                    vtx_line.p2 = pR.endPoint.Clone() as gPoint;
                    intersec = vtx_line.intersectWith(nextpL, IntersectOption.ExtendArg, pApLi, 0);
                    if (intersec == null)
                    {
                        // Fallback: both offsets are extended and the candidate is taken relative
                        // to the vertex, no farther than three times the widest width (widest 4
                        // gives a limit of 12). If none qualifies, pL gets an extra end point at
                        // the next segment's start, so its samples bridge the gap.
                        intersec = pL.intersectWith(nextpL, IntersectOption.ExtendBoth, pApLi, resetFinal * 3.0);
                        if (intersec != null)
                        {
                            // A line end is moved only when the point lies forward from its start;
                            // for arcs this test accepts every point.
                            if (pL.IsPointAfterStart(intersec))
                                pL.endPoint = intersec;
                            if (nextpL.IsPointBeforeEnd(intersec))
                                nextpL.startPoint = intersec;
                        }
                        else
                            pL.extra_endPoint = nextpL.startPoint;
                    }
                    else
                        nextpL.startPoint = intersec;


                    intersec = null;

                    // Repeats the same two-step join for the right side, reusing the same cross
                    // line.
                    intersec = vtx_line.intersectWith(nextpR, IntersectOption.ExtendArg, pApLi, 0);
                    if (intersec == null)
                    {
                        intersec = pR.intersectWith(nextpR, IntersectOption.ExtendBoth, pApLi, resetFinal * 3.0);
                        if (intersec != null)
                        {
                            if (pR.IsPointAfterStart(intersec))
                                pR.endPoint = intersec;
                            if (nextpR.IsPointBeforeEnd(intersec))
                                nextpR.startPoint = intersec;
                        }
                        else
                            pR.extra_endPoint = nextpR.startPoint;
                    }
                    else
                        nextpR.startPoint = intersec;


                }
            }
            // Produces exactly one entry per segment, so the result lines up with segment indices
            // and SegmentsFlag.
            for (int i = 0; i < cnt1 - 1; i++)
            {
                var pL = pline_l[i];
                var pR = pline_r[i];
                // Degenerate spans get an empty point list instead of being skipped, keeping
                // positions aligned.
                if (pL == null || pR == null)
                {
                    var crv = new gPoints();
                    curvePoints.AddItem(crv);
                    continue;
                }
                // For a zero-width segment only these left samples are returned; the left clone
                // was never offset or joined, so they are the centreline.
                var crv2 = pL.getSamplePoints(curveResolution, pixelSize);
                if (SegmentsFlag[i] != 0)
                {
                    var pts = pR.getSamplePoints(curveResolution, pixelSize);
                    // Appending the right samples in reverse makes the outline run forward along
                    // one side and back along the other; SegmentPoints gets one index per added
                    // point to stay parallel to the points.
                    for (int j = pts.Count - 1; j >= 0; j--)
                    {
                        crv2.Add(pts[j]);
                        if (crv2.SegmentPoints != null)
                            crv2.SegmentPoints.AddItem(pR.Index);
                    }
                    crv2.makeClosed();
                }
                curvePoints.AddItem(crv2);
            }
            // Puts back the tolerances saved on entry before the normal return.
            Globals.DefaultPointEquality = save_def_po;
            Globals.DefaultLinearEquality = save_def_li;
            return curvePoints;
        }
        /// <summary>
        /// Selects which of the two segments in intersectWith may be treated as unbounded when
        /// accepting an intersection point.
        /// </summary>
        enum IntersectOption
        {
            /// <summary>
            /// Both segments are bounded: the point must lie on each.
            /// </summary>
            ExtendNone,
            /// <summary>
            /// Neither segment is bounded: every intersection of the underlying line or circle is
            /// accepted.
            /// </summary>
            ExtendBoth,
            /// <summary>
            /// The calling segment is bounded and the argument segment is treated as unbounded.
            /// </summary>
            ExtendArg,
            /// <summary>
            /// The argument segment is bounded and the calling segment is treated as unbounded.
            /// </summary>
            ExtendThis,
        }

        /// <summary>
        /// Common contract for straight and arc segments, so joining code can offset, intersect and
        /// trim them without knowing their kind. startPoint and endPoint follow traversal order,
        /// not stored angle order.
        /// </summary>
        interface oSegment
        {
            /// <summary>
            /// Index of the source span; sampling copies it into SegmentPoints for every produced
            /// point.
            /// </summary>
            int Index { get; set; }
            void offset(double dist);
            double length { get;}
            /// <summary>
            /// Moves the segment sideways by sdist at its start and edist at its end; the sign
            /// chooses the side.
            /// </summary>
            void offset(double sdist, double edist);

            oSegment clone();

            /// <summary>
            /// Returns at most one intersection with seg, chosen relative to vertexPoint, or null;
            /// a positive maxDistFromVertex rejects a point farther than that from vertexPoint.
            /// </summary>
            gPoint intersectWith(oSegment seg, IntersectOption option, gPoint vertexPoint, double maxDistFromVertex);
            gPoint startPoint { get; set; }
            gPoint endPoint { get; set; }
            Vector startDir { get; }
            Vector endDir { get; }

            /// <summary>
            /// Optional point appended to the samples at the traversal end, used to bridge a join
            /// that found no intersection.
            /// </summary>
            gPoint extra_endPoint { get; set; }
            bool IsPointAfterStart(gPoint pt);
            bool IsPointBeforeEnd(gPoint pt);
            gPoints getSamplePoints(int curveResolution, double pixelSize /*if pixelSize == 0 then curveResolution will be used for all arcs*/);
    
        }

        /// <summary>
        /// Straight segment from p1 to p2, with p1 as the traversal start.
        /// </summary>
        private class oLine : oSegment
        {
            private int mIndex = -1;
            public int Index
            {
                get { return mIndex; }
                set { mIndex = value; }
            }
           
            /// <summary>
            /// Copies every point into a new instance, so offsetting or trimming the clone never
            /// moves the original.
            /// </summary>
            public oSegment clone()
            {
                var res = new oLine();
                if (p1 != null)
                    res.p1 = new gPoint(p1);
                if (p2 != null)
                    res.p2 = new gPoint(p2);
                if (m_extra_endPoint != null)
                    res.m_extra_endPoint = new gPoint(m_extra_endPoint);
                res.mIndex = mIndex;
                return res;
            }

            public gPoint p1;
            public gPoint p2;

            /// <summary>
            /// Set by getPolyWidth when no join intersection was found; the setter stores the given
            /// instance without copying it.
            /// </summary>
            public gPoint m_extra_endPoint;
            public gPoint extra_endPoint 
            {
                get {
                    return m_extra_endPoint;
                }
                set
                {
                    m_extra_endPoint = value;
                }
            }

            /// <summary>
            /// Returns p1, p2 and the optional extra end point; a line needs no subdivision, so
            /// both resolution arguments are ignored. Every point is tagged with Index.
            /// </summary>
            public gPoints getSamplePoints(int curveResolution, double pixelSize)
            {
                var res = new gPoints(new gPoint[] { p1, p2 });
                if (extra_endPoint != null)
                    res.Add(extra_endPoint);
          
                res.SegmentPoints = new Int32Array();
                for (int i = 0; i < res.Count; i++)
                    res.SegmentPoints.AddItem(mIndex);

                return res;
            }

            /// <summary>
            /// True when pt lies on the ray from p1 through p2. Example: p1 (0,0) and p2 (10,0)
            /// give true for (12,0) and false for (-1,0).
            /// </summary>
            public bool IsPointAfterStart(gPoint pt)
            {
                return Globals.AreEqualAngle(p1.GetAngle(pt), p1.GetAngle(p2));
            }
            /// <summary>
            /// Mirror of IsPointAfterStart: true when pt lies on the ray from p2 back through p1.
            /// </summary>
            public bool IsPointBeforeEnd(gPoint pt)
            {
                return Globals.AreEqualAngle(p2.GetAngle(pt), p2.GetAngle(p1));
            }

            /// <summary>
            /// The getter hands out the stored instance, while the setter copies the value so the
            /// line never shares a caller's point.
            /// </summary>
            public gPoint startPoint
            {
                get
                {
                    return p1;
                }
                set
                {
                    p1 = new gPoint(value);
                }
            }
            public gPoint endPoint
            {
                get
                {
                    return p2;
                }
                set
                {
                    p2 = new gPoint(value);
                }
            }

            /// <summary>
            /// Gathers candidates from a line-line or line-circle intersection, filters them by the
            /// option's bounds, orders them with shortByPointOrigin2d around vertexPoint and
            /// returns the first. An arc argument is bounded by its stored sa and ea angles.
            /// </summary>
            public gPoint intersectWith(oSegment seg, IntersectOption option, gPoint vertexPoint, double maxDistFromVertex)
            {
                var res = new gPoints();
                if (seg is oLine)
                {
                    var o = seg as oLine;
                    gPoint ip = new gPoint();
                    var cnt = Globals.IntersectionLL2D(p1, p2, o.p1, o.p2, ip);
                    if (cnt != 0)
                    {
                        switch (option)
                        {
                            case IntersectOption.ExtendNone:
                                if (Globals.PointOnLine(p1, p2, ip) && Globals.PointOnLine(o.p1, o.p2, ip))
                                    res.Add(ip);
                                
                                break;
                            case IntersectOption.ExtendBoth:
                                res.Add(ip);
                                break;
                            case IntersectOption.ExtendArg:
                                if (Globals.PointOnLine(p1, p2, ip))
                                    res.Add(ip);
                                break;
                            case IntersectOption.ExtendThis:
                                if (Globals.PointOnLine(o.p1, o.p2, ip))
                                    res.Add(ip);
                                break;
                        }
                    }

                }
                {
                    if (seg is oArc)
                    {
                        var o = seg as oArc;
                        gPoint ip1 = new gPoint();
                        gPoint ip2 = new gPoint();
                        var cnt = Globals.IntersectionLC2D(p1, p2, o.center, o.rad, ip1, ip2);
                        if (cnt != 0)
                        {
                            switch (option)
                            {
                                case IntersectOption.ExtendNone:
                                    if (Globals.PointOnLine(p1, p2, ip1) && Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip1))
                                        res.Add(ip1);
                                    if (cnt > 1)
                                        if (Globals.PointOnLine(p1, p2, ip2) && Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip2))
                                            res.Add(ip2);
                                    break;
                                case IntersectOption.ExtendBoth:
                                    res.Add(ip1);
                                    if (cnt > 1)
                                        res.Add(ip2);
                                    break;
                                case IntersectOption.ExtendArg:
                                    if (Globals.PointOnLine(p1, p2, ip1))
                                        res.Add(ip1);
                                    if (cnt > 1)
                                        if (Globals.PointOnLine(p1, p2, ip2))
                                            res.Add(ip2);
                                    break;
                                case IntersectOption.ExtendThis:
                                    if (Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip1))
                                        res.Add(ip1);
                                    if (cnt > 1)
                                        if (Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip2))
                                            res.Add(ip2);
                                    break;
                            }
                        }
                    }

                }

                // No accepted candidate gives null, which callers treat as no join found.
                if (res.Count == 0)
                    return null;
                res.shortByPointOrigin2d(vertexPoint);
                if(res.Count == 2)
                    res.RemoveLast();
                // Zero disables the distance check. Example: with a limit of 12, a candidate 15
                // units from the vertex is rejected and null is returned.
                if (maxDistFromVertex > 0.0 && res[0].Distance2D(vertexPoint) > maxDistFromVertex)
                    return null;
                return res[0];
            }

            /// <summary>
            /// Direction from start toward end; endDir is the opposite direction, from the end back
            /// toward the start.
            /// </summary>
            public Vector startDir
            {
                get
                {
                    return new Vector(Globals.GetAngle(startPoint, endPoint));
                }
            }
            public Vector endDir
            {
                get
                {
                    return new Vector(Globals.GetAngle(endPoint, startPoint));
                }
            }
           
            /// <summary>
            /// Example: for (0,0)-(10,0), offset(1, 2) turns the direction angle 0 by a quarter
            /// turn and gives (0,1)-(10,2), a tapered parallel.
            /// </summary>
            public void offset(double sdist, double edist)
            {
                if (Globals.AreEqualLength(sdist, 0.0) && Globals.AreEqualLength(edist, 0.0))
                    return;

                // The side comes from the sign of sdist, or of edist when sdist is exactly zero;
                // both ends then move the magnitude of their own distance along that same
                // perpendicular.
                double dir = 1;
                if (sdist != 0.0)
                    dir = sdist / Math.Abs(sdist);
                else if (edist != 0.0)
                    dir = edist / Math.Abs(edist);

                var ag = Globals.GetAngle(p1, p2);

                // 1.5707963267948 is a quarter turn in radians, so the direction is rotated
                // perpendicular to the segment before FixAngle is applied.
                ag = Globals.FixAngle(ag + (dir * 1.5707963267948));

                p1 = gPoint.Polar(p1, ag, Math.Abs(sdist));
                p2 = gPoint.Polar(p2, ag, Math.Abs(edist));
            }
            public void offset(double dist)
            {
                offset(dist, dist);
            }
            /// <summary>
            /// Uses the 3D distance, while intersections and offsets here work in 2D.
            /// </summary>
            public double length
            {
                get
                {
                    return p1.Distance3D(p2);
                }
            }

        }
        /// <summary>
        /// Arc stored as center, radius and the angles msa to mea, with bulgeDir holding the sign
        /// of the source bulge. For bulgeDir &gt; 0 traversal starts at the msa point; for bulgeDir
        /// &lt; 0 it starts at the mea point.
        /// </summary>
        private class oArc : oSegment
        {
            private int mIndex = -1;
            public int Index
            {
                get { return mIndex; }
                set { mIndex = value; }
            }
            
            /// <summary>
            /// Copies center and the extra point into new instances and the numeric fields by
            /// value, so the clone can be offset or trimmed independently.
            /// </summary>
            public oSegment clone()
            {
                var res = new oArc();
                if (center != null)
                    res.center = new gPoint(center);
                res.rad = rad;
                res.msa = msa;
                res.mea = mea;
                res.bulgeDir = bulgeDir;
                
                if (m_extra_endPoint != null)
                    res.m_extra_endPoint = new gPoint(m_extra_endPoint);
                    res.mIndex = mIndex;
                return res;
            }

            public gPoint center;
            public double rad;
            public double msa;
            public double mea;
            /// <summary>
            /// Set by callers to bulge divided by its magnitude, so it holds +1 or -1.
            /// </summary>
            public double bulgeDir;

            public gPoint m_extra_endPoint;
            public gPoint extra_endPoint
            {
                get
                {
                    return m_extra_endPoint;
                }
                set
                {
                    m_extra_endPoint = value;
                }
            }

            /// <summary>
            /// Samples the arc from sa to ea, with pixelSize 0 and a positive curveResolution
            /// giving a fixed segment count; otherwise getArcNumSegments chooses the count from
            /// radius and sweep. Every point is tagged with Index.
            /// </summary>
            public gPoints getSamplePoints(int curveResolution, double pixelSize)
            {
                // The initial 8 is replaced in both branches below.
                int max = 8;
                if (pixelSize == 0.0 && curveResolution > 0)
                    max = curveResolution;
                else
                    max = Globals.getArcNumSegments(curveResolution, pixelSize, rad, Globals.FixAngle(ea) - Globals.FixAngle(sa));

                // Samples are generated around the origin; the ea point is added explicitly, then
                // every point is shifted to the centre and its z set to the centre's z.
                var res = Globals.GetArcSamplePoints(max, rad, sa, ea);
                res.Add(gPoint.Polar(new gPoint(), ea, rad));

                foreach (var pt in res)
                {
                    pt.x += center.x;
                    pt.y += center.y;
                    pt.z = center.z;
                }
                // Samples run from sa to ea, which is against traversal for a negative bulge, so
                // the bridging point goes first there and last otherwise, landing at the traversal
                // end either way.
                if (extra_endPoint != null)
                {
                    if (bulgeDir < 0)
                        res.InsertAt(0, extra_endPoint);
                    else
                        res.Add(extra_endPoint);
                }
                res.SegmentPoints = new Int32Array();
                for (int i = 0; i < res.Count; i++)
                    res.SegmentPoints.AddItem(mIndex);

                return res;
            }

            /// <summary>
            /// Returns true for every point, so getPolyWidth moves an arc's end to any join
            /// intersection it finds.
            /// </summary>
            public bool IsPointAfterStart(gPoint pt)
            {
                return true;
            }
            public bool IsPointBeforeEnd(gPoint pt)
            {
                return true;
            }

            /// <summary>
            /// Tangent at the traversal start: the radius angle turned a quarter turn in the bulge
            /// direction. endDir turns the other way, pointing back along the arc.
            /// </summary>
            public Vector startDir
            {
                get
                {
                    return new Vector(Globals.GetAngle(center, startPoint) + (1.5707963267948 * bulgeDir));
                }
            }
            public Vector endDir
            {
                get
                {
                    return new Vector(Globals.GetAngle(center, endPoint) + (1.5707963267948 * bulgeDir * -1.0));
                }
            }
           
            /// <summary>
            /// With equal distances only the radius changes. Example: rad 5 and bulgeDir +1 give 4
            /// for offset(1, 1) and 6 for offset(-1, -1). A radius driven below zero is clamped to
            /// 0, which makes length 0 so callers see a collapsed arc.
            /// </summary>
            public void offset(double sdist, double edist)
            {
                if (Globals.AreEqualLength(sdist, 0.0) && Globals.AreEqualLength(edist, 0.0))
                    return;
                if (Globals.AreEqual(sdist, edist, Globals.DefaultLinearEquality))
                {
                    double dir = 1;
                    if (sdist != 0.0)
                        dir = sdist / Math.Abs(sdist);
                    else if (edist != 0.0)
                        dir = edist / Math.Abs(edist);

                    if (dir == bulgeDir)
                        rad -= Math.Abs(sdist);
                    else
                        rad += Math.Abs(sdist);


                    if (rad < 0.0)
                    {
                        rad = 0.0;
                        return;
                    }
                }
                else
                {
                    // Unequal distances give a different radius at each stored angle. For a
                    // negative bulge, traversal starts at ea, so sdist applies at ea and edist at
                    // sa. Example: rad 10, bulgeDir +1, sdist 1, edist 3 give srad 9 and erad 7.
                    double srad = rad;
                    double erad = rad;
                    if (bulgeDir > 0.0)
                    { srad += -sdist; erad += -edist; }
                    else
                    { srad += edist; erad += sdist; }

                    if (srad < 0 || erad < 0.0)
                    {
                        rad = 0.0;
                        return;
                    }
                    var sp = gPoint.Polar(center, sa, srad);
                    var ep = gPoint.Polar(center, ea, erad);
                    // The third point lies at half the sweep with the mean radius (8 in the
                    // example). ArcFrom3Points replaces center, rad, msa and mea with the fitted
                    // arc, and a failed fit leaves rad at 0.
                    var mp = gPoint.Polar(center, sa + (Globals.FixAngle(ea - sa) / 2.0), (srad + erad) / 2.0);
                    var res = Globals.ArcFrom3Points(sp, ep, mp, out center, out rad, out msa, out mea);
                    if (!res)
                        rad = 0.0;
                }
            }
            /// <summary>
            /// A line argument is handled by the line's own method, with ExtendArg and ExtendThis
            /// swapped so the bounded side still refers to the same segment. Two arcs use a
            /// circle-circle intersection filtered the same way as in oLine.
            /// </summary>
            public gPoint intersectWith(oSegment seg, IntersectOption option, gPoint vertexPoint, double maxDistFromVertex)
            {
                var res = new gPoints();
                if (seg is oLine)
                {
                    if (option == IntersectOption.ExtendArg)
                        option = IntersectOption.ExtendThis;
                    else if (option == IntersectOption.ExtendThis)
                        option = IntersectOption.ExtendArg;
                    return seg.intersectWith(this, option, vertexPoint, maxDistFromVertex);
                }

                if (seg is oArc)
                {
                    var o = seg as oArc;
                    gPoint ip1 = new gPoint();
                    gPoint ip2 = new gPoint();
                    var cnt = Globals.IntersectionCC2D(center, rad, o.center, o.rad, ip1, ip2);
                    if (cnt != 0)
                    {
                        switch (option)
                        {
                            case IntersectOption.ExtendNone:
                                if (Globals.PointOnArc(center, rad, sa, ea, ip1) && Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip1))
                                    res.Add(ip1);
                                if (cnt > 1)
                                    if (Globals.PointOnArc(center, rad, sa, ea, ip2) && Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip2))
                                        res.Add(ip2);
                                break;
                            case IntersectOption.ExtendBoth:
                                res.Add(ip1);
                                if (cnt > 1)
                                    res.Add(ip2);
                                break;
                            case IntersectOption.ExtendArg:
                                if (Globals.PointOnArc(center, rad, sa, ea, ip1))
                                    res.Add(ip1);
                                if (cnt > 1)
                                    if (Globals.PointOnArc(center, rad, sa, ea, ip2))
                                        res.Add(ip2);
                                break;
                            case IntersectOption.ExtendThis:
                                if (Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip1))
                                    res.Add(ip1);
                                if (cnt > 1)
                                    if (Globals.PointOnArc(o.center, o.rad, o.sa, o.ea, ip2))
                                        res.Add(ip2);
                                break;
                        }
                    }
                }

                if (res.Count == 0)
                    return null;
                res.shortByPointOrigin2d(vertexPoint);
                if (res.Count == 2)
                    res.RemoveLast();
                if (maxDistFromVertex > 0.0 && res[0].Distance2D(vertexPoint) > maxDistFromVertex)
                    return null;
                return res[0];

            }

            /// <summary>
            /// The getter builds a new point each call, so changing it does not move the arc. The
            /// setter changes only the traversal-start angle, projecting value onto the circle by
            /// its direction from the centre and keeping the radius.
            /// </summary>
            public gPoint startPoint
            {
                get
                {
                    if (bulgeDir < 0)
                        return EAnglePoint;
                    return SAnglePoint;
                }
                set
                {
                    if (bulgeDir < 0)
                        ea = center.GetAngle(value);
                    else
                        sa = center.GetAngle(value);
                }
            }
            /// <summary>
            /// Same as startPoint for the traversal end: sa for a negative bulge, ea otherwise.
            /// </summary>
            public gPoint endPoint
            {
                get
                {
                    if (bulgeDir < 0)
                        return SAnglePoint;
                    return EAnglePoint;
                }
                set
                {
                    if (bulgeDir < 0)
                        sa = center.GetAngle(value);
                    else
                        ea = center.GetAngle(value);
                }
            }


            public double sa
            {
                get
                {
                    return msa;
                }
                set
                {
                    msa = value;
                }
            }
            public double ea
            {
                get
                {
                    return mea;
                }
                set
                {
                    mea = value;
                }
            }
            /// <summary>
            /// Point at msa regardless of bulge direction; EAnglePoint likewise uses mea.
            /// </summary>
            public gPoint SAnglePoint
            {
                get
                {
                    return gPoint.Polar(center, msa, rad);
                }
            }
            public gPoint EAnglePoint
            {
                get
                {
                    return gPoint.Polar(center, mea, rad);
                }
            }

            public void offset(double dist)
            {
                offset(dist, dist);
            }


            /// <summary>
            /// Radius times the sweep from sa to ea after FixAngle; a radius of 0 gives 0.
            /// </summary>
            public double length
            {
                get
                {
                    return rad * Globals.FixAngle(ea - sa);
                }
            }

        }


        /// <summary>
        /// Offsets every segment by one signed distance, re-joins neighbours and returns the result
        /// as vertices with bulges. The result is empty when the joined vertex count does not match
        /// the expected count.
        /// </summary>
        internal static Vertexes getOffsetArcs(Vertexes _verts, double offset)
        {
            var save_def_po = Globals.DefaultPointEquality;
            var save_def_li = Globals.DefaultLinearEquality;
            Globals.DefaultPointEquality = 0.0001;
            Globals.DefaultLinearEquality = 0.0001;
            var verts = new Vertexes(_verts);
            
            // Duplicates are removed on the copy before segments are built, so spans come from
            // distinct consecutive vertices.
            verts.RemoveEqualPoints();
            var segments = new MiviTro.Generics.vdArray<oSegment>();
            for (int i = 0; i < verts.Count - 1; i++)
            {
                // Zero-bulge spans always become lines, while a bulged span whose Bulge2Arc fails
                // adds nothing; that leaves one segment short, and the final count check then
                // returns an empty list.
                if (Globals.AreEqual(verts[i].Bulge, 0.0, Globals.DefaultBulgeEquality))
                {
                    var line = new oLine();
                    line.p1 = new gPoint(verts[i].VertexPoint);
                    line.p2 = new gPoint(verts[i + 1].VertexPoint);
                    segments.AddItem(line);
                }
                else
                {
                    var arc = new oArc();
                    if (Globals.Bulge2Arc(verts[i], verts[i + 1], out arc.center, out arc.rad, out arc.msa, out arc.mea))
                    {
                        arc.bulgeDir = verts[i].Bulge / Math.Abs(verts[i].Bulge);
                        segments.AddItem(arc);
                    }
                }
            }
            var res = new Vertexes();
            if (segments.Count > 0)
            {
                // Expected output vertex count; it is lowered only when a segment is dropped for
                // having zero length.
                int cnt1 = verts.Count;
                foreach (oSegment seg in segments)
                {
                    seg.offset(offset);
                }
                // index is the last kept segment and index2 the candidate successor; a successful
                // join advances both, while a dropped segment keeps the positions and re-tests the
                // new pair.
                int index = 0;
                int index2 = 1;
                while (index2 < segments.Count)
                {
                    // verts[index2] is the reference vertex at which the two segments meet.
                    int cnt = CalculateIntersections(segments[index], segments[index2], verts[index2]);
                    if (cnt >= 0)
                    {
                        // Result 0 drops the first segment and 1 the second; a drop caused by a
                        // missing intersection leaves cnt1 unchanged, so the final count check
                        // empties the result.
                        if (cnt == 0)
                        {
                            if (Globals.AreEqualLength(segments[index].length, 0.0))
                                cnt1--;
                            segments.RemoveAt(index);
                        }
                        else if (cnt == 1)
                        {
                            if (Globals.AreEqualLength(segments[index2].length, 0.0))
                                cnt1--;
                            segments.RemoveAt(index2);
                        }
                    }
                    else
                    {
                        index = index2;
                        index2++;
                    }
                }
                // For a closed polyline the last segment is joined to the first at vertex 0. Any
                // non-negative result removes the last segment, and a second call then trims the
                // new last segment against the first.
                if (verts.IsClosed())
                {
                    int cnt = CalculateIntersections(segments[segments.Count - 1], segments[0], verts[0]);
                    if (cnt >= 0)
                    {
                        if (Globals.AreEqualLength(segments[segments.Count - 1].length, 0.0))
                            cnt1--;
                        segments.RemoveLast();
                        if (segments.Count > 0)
                            cnt = CalculateIntersections(segments[segments.Count - 1], segments[0], verts[0]);
                    }
                }
                gPoint last = null;

                // Each segment adds its traversal-start vertex, and the final traversal end is
                // added after the loop. Example: three segments give four vertices.
                foreach (oSegment seg in segments)
                {
                    if (seg is oLine)
                    {
                        var lnseg = (oLine)seg;
                        res.Add(lnseg.p1);
                        last = new gPoint(lnseg.p2);
                    }
                    else
                    {
                        var arcseg = (oArc)seg;
                        // Arc2Bulge is multiplied by bulgeDir to restore the original turning
                        // sign; the bulge goes on the start vertex because a vertex's bulge
                        // describes the span that follows it.
                        double bulge = Globals.Arc2Bulge(arcseg.center, arcseg.rad, arcseg.sa, arcseg.ea) * arcseg.bulgeDir;
                        if (arcseg.bulgeDir > 0.0)
                        {
                            res.Add(arcseg.SAnglePoint);
                            last = new gPoint(arcseg.EAnglePoint);
                        }
                        else
                        {
                            res.Add(arcseg.EAnglePoint);
                            last = new gPoint(arcseg.SAnglePoint);
                        }
                        res.Last().Bulge = bulge;
                    }

                }
                if (last != null)
                    res.Add(last);
                // Example: four input vertices give three segments and cnt1 4; if one segment is
                // dropped for lack of an intersection, only three vertices come out and the result
                // is cleared.
                if (res.Count != cnt1)
                    res.RemoveAll();
                res.RemoveEqualPoints();
            }
            Globals.DefaultPointEquality = save_def_po;
            Globals.DefaultLinearEquality = save_def_li;
            return res;
            
            
        }
        
        /// <summary>
        /// Trims seg1's traversal end and seg2's traversal start to a shared point near
        /// vertexpoint. Returns -1 when the pair is kept, 0 to drop seg1 and 1 to drop seg2;
        /// zero-length segments are reported before any intersection is tried.
        /// </summary>
        private static int CalculateIntersections(oSegment seg1, oSegment seg2, gPoint vertexpoint)
        {
            if (Globals.AreEqualLength(seg1.length, 0.0))
                return 0;
            if (Globals.AreEqualLength(seg2.length, 0.0))
                return 1;
            if (seg1 is oLine && seg2 is oLine)
            {
                var ln1 = (oLine)seg1;
                var ln2 = (oLine)seg2;
                // When both ends of the first line lie on the second line within tolerance, the
                // lines are collinear and are kept without trimming.
                if (!Globals.AreEqual(Globals.distPointFromLine(ln2.p1, ln2.p2, ln1.p1, false), 0.0, Globals.DefaultLinearEquality)
                    || !Globals.AreEqual(Globals.distPointFromLine(ln2.p1, ln2.p2, ln1.p2, false), 0.0, Globals.DefaultLinearEquality))
                {
                    gPoint ip;
                    ip = new gPoint();
                    int cnt = Globals.IntersectionLL2D(ln1.p1, ln1.p2, ln2.p1, ln2.p2, ip);
                    // Parallel lines that are not collinear have no meeting point, so the second
                    // segment is dropped.
                    if (cnt == 0)
                        return 1;
                    // Both lines now hold the same gPoint instance, so changing one end afterwards
                    // changes the other.
                    ln1.p2 = ip;
                    ln2.p1 = ip;
                }
            }
            else if (seg1 is oLine && seg2 is oArc)
            {
                var ln1 = (oLine)seg1;
                var arc1 = (oArc)seg2;
                gPoint ip1 = new gPoint();
                gPoint ip2 = new gPoint();
                // A line that misses the arc's circle drops the arc. With two hits, ip2 wins when
                // it lies on both bounded segments; otherwise the hit nearer the vertex is used.
                int cnt = Globals.IntersectionLC2D(ln1.p1, ln1.p2, arc1.center, arc1.rad, ip1, ip2);
                if (cnt == 0)
                    return 1;
                else if (cnt == 2)
                {
                    if (Globals.PointOnArc(arc1.center, arc1.rad, arc1.sa, arc1.ea, ip2) && Globals.PointOnLine(ln1.p1, ln1.p2, ip2))
                        ip1 = ip2;
                    else if (vertexpoint.Distance2D(ip2) < vertexpoint.Distance2D(ip1))
                        ip1 = ip2;
                }
                ln1.p2 = ip1;
                // The arc's traversal start is ea for a negative bulge and sa otherwise, and that
                // angle is moved to the meeting point.
                if(arc1.bulgeDir < 0)
                    arc1.ea = Globals.GetAngle(arc1.center, ip1);
                else
                    arc1.sa = Globals.GetAngle(arc1.center, ip1);
            }
            else if (seg1 is oArc && seg2 is oLine)
            {
                var arc1 = (oArc)seg1;
                var ln1 = (oLine)seg2;
                gPoint ip1 = new gPoint();
                gPoint ip2 = new gPoint();
                // An arc whose circle misses the line is seg1 here, so it is the segment dropped.
                int cnt = Globals.IntersectionLC2D(ln1.p1, ln1.p2, arc1.center, arc1.rad, ip1, ip2);
                if (cnt == 0)
                    return 0;
                else if(cnt == 2)
                {
                    if (Globals.PointOnArc(arc1.center, arc1.rad, arc1.sa, arc1.ea, ip2) && Globals.PointOnLine(ln1.p1, ln1.p2, ip2))
                        ip1 = ip2;
                    else if (vertexpoint.Distance2D(ip2) < vertexpoint.Distance2D(ip1))
                        ip1 = ip2;
                }
                // The line's start and the arc's traversal end move to the meeting point, with the
                // end angle being sa for a negative bulge.
                ln1.p1 = ip1;
                if(arc1.bulgeDir < 0)
                    arc1.sa = Globals.GetAngle(arc1.center, ip1);
                else
                    arc1.ea = Globals.GetAngle(arc1.center, ip1);
            }
            else if (seg1 is oArc && seg2 is oArc)
            {
                var arc1 = (oArc)seg1;
                var arc2 = (oArc)seg2;
                gPoint p1 = new gPoint();
                gPoint p2 = new gPoint();
                gPoint p = null;
                // When the circles do not cross, matching end points of the two arcs are used as
                // meeting points, up to two of them; with none the second arc is dropped.
                int cnt = Globals.IntersectionCC2D(arc1.center, arc1.rad, arc2.center, arc2.rad, p1, p2);
                if (cnt == 0)
                {
                    if (Globals.AreEqualPoint(arc1.SAnglePoint, arc2.SAnglePoint))
                    { p1 = new gPoint(arc1.SAnglePoint); cnt += 1; }
                    else if (Globals.AreEqualPoint(arc1.SAnglePoint, arc2.EAnglePoint))
                    { p1 = new gPoint(arc1.SAnglePoint); cnt += 1; }

                    if (Globals.AreEqualPoint(arc1.EAnglePoint, arc2.SAnglePoint))
                    {
                        p = new gPoint(arc1.EAnglePoint);
                        if (cnt == 0)
                            p1 = p;
                        else
                            p2 = p;
                        cnt += 1;
                    }
                    else if (Globals.AreEqualPoint(arc1.EAnglePoint, arc2.EAnglePoint))
                    {
                        p = new gPoint(arc1.EAnglePoint);
                        if (cnt == 0)
                            p1 = p;
                        else
                            p2 = p;
                        cnt += 1;
                    }
                    if (cnt == 0)
                        return 1;
                }
                // The first candidate is used unless there are two and the second lies nearer the
                // vertex.
                p = p1;
                if (cnt == 2 && vertexpoint.Distance2D(p2) < vertexpoint.Distance2D(p1))
                    p = p2;

                // Arc1's traversal end and arc2's traversal start are both set to the angle of the
                // chosen point on their own circles.
                if(arc1.bulgeDir < 0)
                    arc1.sa = Globals.GetAngle(arc1.center, p);
                else
                    arc1.ea = Globals.GetAngle(arc1.center, p);


                if(arc2.bulgeDir < 0)
                    arc2.ea = Globals.GetAngle(arc2.center, p);
                else
                    arc2.sa = Globals.GetAngle(arc2.center, p);
            }
            // -1 tells the caller the pair is joined and both segments stay.
            return -1;
        }

    }
}
