/*
 * Stores a polyline as vertexes with bulges and a closed bit, or as the control or fitting points
 * of a spline, and derives all geometry from a working vertex list built by Segs. That list is the
 * stored vertexes or the sampled spline, plus a copy of the first vertex when the polyline is
 * closed. SegmentFigure turns each adjacent pair into a temporary line or arc, and polyline
 * parameter i..i+1 maps onto segment i. Length, parameter, distance, closest-point, snapping,
 * exploding, break, trim and fillet all walk those segments. Most edits build a new Vertexes and
 * assign it through the VertexList setter, which raises the modify events and records history.
 * Boolean operations run on sampled xy points through Clipper2 and give closed straight-segment
 * polylines.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A polyline of vertexes with bulges (arc segments), optionally a spline through or over its vertexes.
    /// Its parameter runs from 0 at the first vertex to 1 at the second and so on.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdPolyline))]
    [Guid("4D8B1F1E-5E3B-4C63-9F0B-6B2C1D5A7E11")]
    public class vdPolyline : vdCurve, IvdPolyline, IvdFillet
    {
        /// <summary>How Combine joins two closed curves.</summary>
        public enum CombineMode
        {
            /// <summary>
            /// Combine maps these to Clipper2 clip types: Intersect to Intersection, Subtract to
            /// Difference, and any other value to Union.
            /// </summary>
            Union = 0,
            Intersect = 1,
            Subtract = 2,
        }

        /// <summary>Drawing options of a polyline.</summary>
        [Flags]
        public enum PLineDrawFlags
        {
            Default = 0,
            DrawVertexes = 1,
        }

        /// <summary>
        /// May stay null until first read; the VertexList getter then creates an empty list, so
        /// code other than the constructors, MatchProperties and DeSerialize reads it through the
        /// property.
        /// </summary>
        Vertexes mVertexList;
        /// <summary>
        /// Only the PlFlagCLOSE bit is tested. The closing segment is not stored; Segs and
        /// GetSamplePoints append a copy of the first vertex unless the last vertex already equals
        /// it.
        /// </summary>
        VdConstPlineFlag mFlag = VdConstPlineFlag.PlFlagOPEN;
        /// <summary>
        /// SFlagSTANDARD means straight or bulged segments. SFlagFITTING gives a Catmull-Rom curve
        /// through the vertexes. Any other value gives a clamped B-spline over them, of degree 2
        /// when the QUADRATIC bit is set and degree 3 otherwise.
        /// </summary>
        VdConstSplineFlag mSPlineFlag = VdConstSplineFlag.SFlagSTANDARD;
        /// <summary>
        /// Stored, copied, serialized and handed out by getSplineData; SplinePoints does not read
        /// the weights.
        /// </summary>
        DoubleArray mWeights;
        /// <summary>
        /// Returned as-is by CalculateKnots when set. SplinePoints always builds its own clamped
        /// uniform knots.
        /// </summary>
        DoubleArray mKnots;
        /// <summary>
        /// Two entries per vertex: the start width at 2*i and the end width at 2*i+1, as
        /// setWidthsAt lays them out.
        /// </summary>
        DoubleArray mWidths;
        /// <summary>
        /// Read only by the FITTING branch of SplinePoints, where each tangent sets the curve
        /// direction at its end.
        /// </summary>
        Vector mStartTangent;
        Vector mEndTangent;
        PLineDrawFlags mPLineDrawFlag = PLineDrawFlags.Default;
        /// <summary>
        /// Passed to DrawSampled for filling. It is written out only when its fill mode is not
        /// none.
        /// </summary>
        vdHatchProperties mHatchProperties;

        public vdPolyline() { }

        public vdPolyline(vdDocument doc) : this()
        {
            // The document is attached before setDocumentDefaults runs, so the defaults are
            // applied with doc already set.
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public vdPolyline(vdDocument doc, Vertexes vertexes) : this(doc)
        {
            // A null argument leaves the field null; the VertexList getter then supplies an empty
            // list.
            if (vertexes != null) mVertexList = new Vertexes(vertexes);
        }

        public vdPolyline(vdDocument doc, gPoints points) : this(doc)
        {
            if (points != null) mVertexList = new Vertexes(points);
        }

        #region properties
        [Editor(typeof(MiviTro.Professional.PropertyList.gPointsTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vertexes VertexList
        {
            get
            {
                // The getter never returns null, but a first read on a list-less polyline assigns
                // a new list without raising events.
                if (mVertexList == null) mVertexList = new Vertexes();
                return mVertexList;
            }
            set
            {
                // The setter does no equality check. A before-modify handler returning false
                // cancels the change, and AddHistory records the new value before it is assigned.
                if (!RaiseOnBeforeModify("VertexList", value)) return;
                AddHistory("VertexList", value);
                mVertexList = value;
                RaiseOnAfterModify("VertexList");
            }
        }

        public VdConstPlineFlag Flag
        {
            get { return mFlag; }
            set
            {
                // Setting the current value returns early, with no events and no history entry.
                if (mFlag == value) return;
                if (!RaiseOnBeforeModify("Flag", value)) return;
                AddHistory("Flag", value);
                mFlag = value;
                RaiseOnAfterModify("Flag");
            }
        }

        public VdConstSplineFlag SPlineFlag
        {
            get { return mSPlineFlag; }
            set
            {
                if (mSPlineFlag == value) return;
                if (!RaiseOnBeforeModify("SPlineFlag", value)) return;
                AddHistory("SPlineFlag", value);
                mSPlineFlag = value;
                RaiseOnAfterModify("SPlineFlag");
            }
        }

        /// <summary>
        /// Plain setters: no modify events, no history and no invalidation.
        /// </summary>
        public DoubleArray Weights { get { return mWeights; } set { mWeights = value; } }
        public DoubleArray Knots { get { return mKnots; } set { mKnots = value; } }
        public DoubleArray Widths { get { return mWidths; } set { mWidths = value; } }
        public Vector StartTangent { get { return mStartTangent; } set { mStartTangent = value; } }
        public Vector EndTangent { get { return mEndTangent; } set { mEndTangent = value; } }
        public PLineDrawFlags PLineDrawFlag { get { return mPLineDrawFlag; } set { mPLineDrawFlag = value; } }

        public vdHatchProperties HatchProperties
        {
            get { return mHatchProperties; }
            set
            {
                if (!RaiseOnBeforeModify("HatchProperties", value)) return;
                AddHistory("HatchProperties", value);
                mHatchProperties = value;
                // The hatch is given this polyline as its owner; DeSerialize does the same when it
                // reads the hatch back.
                if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this);
                RaiseOnAfterModify("HatchProperties");
            }
        }

        bool IsClosedFlag
        {
            // A bit test, so other flag bits may be set alongside the close bit.
            get { return (mFlag & VdConstPlineFlag.PlFlagCLOSE) != 0; }
        }

        public override Matrix ECSMatrix
        {
            get
            {
                // An extrusion of 0,0,1 means the entity frame is the world frame, so the identity
                // is returned and nothing is cached.
                if (ExtrusionVector.Is001()) return Matrix.Identity;
                // Otherwise the matrix is built once from ExtrusionVector and reused on later
                // reads.
                if (mEcsMatrix == null)
                {
                    mEcsMatrix = new Matrix();
                    mEcsMatrix.ApplyECS2WCS(ExtrusionVector);
                }
                return mEcsMatrix;
            }
        }

        public override Box BoundingBox
        {
            // Recomputed from sampled points on each read.
            get { return SampledBoundingBox(); }
        }
        #endregion

        #region geometry
        /// <summary>The vertexes the parameter functions walk: the vertex list, or the sampled spline.</summary>
        Vertexes Segs()
        {
            Vertexes v;
            // For a spline, the sampled points become the vertexes, so parameters count sample
            // chords rather than control vertexes. For example, three open fitting points at 16
            // steps give 33 points and an end parameter of 32.
            if (mSPlineFlag == VdConstSplineFlag.SFlagSTANDARD) v = new Vertexes(VertexList);
            else v = new Vertexes(SplinePoints(0));
            // For a closed polyline A,B,C, the list becomes A,B,C,A, and the closing segment C to
            // A takes C's bulge. Nothing is added when the ends already coincide or when there is
            // a single vertex.
            if (IsClosedFlag && v.Count > 1 && !v[0].AreEqual(v[v.Count - 1], Globals.DefaultPointEquality))
                v.Add(new Vertex(v[0]));
            return v;
        }

        /// <summary>Points of the spline over (control points) or through (fitting) the vertexes.</summary>
        gPoints SplinePoints(int resolution)
        {
            gPoints ctrl = new gPoints();
            foreach (Vertex v in VertexList) ctrl.Add(new gPoint(v));
            // A closed spline repeats the first control point, but only when there are at least
            // three points.
            if (IsClosedFlag && ctrl.Count > 2) ctrl.Add(new gPoint(ctrl[0]));
            // A resolution of zero or less falls back to 16 samples per span.
            int steps = resolution > 0 ? resolution : 16;
            gPoints ret = new gPoints();
            // With fewer than three points, the points are returned unchanged, which is a straight
            // polyline.
            if (ctrl.Count < 3) { ret.AddRange(ctrl); return ret; }
            if (mSPlineFlag == VdConstSplineFlag.SFlagFITTING)
            {
                // Catmull-Rom through the points; a start or end tangent sets the direction at its end.
                for (int i = 0; i < ctrl.Count - 1; i++)
                {
                    // At the ends, the neighbor indexes are clamped, so p0 equals p1 on the first
                    // span and p3 equals p2 on the last.
                    gPoint p0 = ctrl[Math.Max(i - 1, 0)], p1 = ctrl[i], p2 = ctrl[i + 1], p3 = ctrl[Math.Min(i + 2, ctrl.Count - 1)];
                    // The Catmull-Rom tangent at p1 is (p2-p0)/2. Putting p0 at p2 minus twice the
                    // chord length d along the start tangent T makes that tangent d*T: the chord
                    // length in the given direction.
                    if (i == 0 && mStartTangent != null) p0 = p2 - 2.0 * p1.Distance3D(p2) * mStartTangent;
                    // Mirrors the start case: the tangent at p2 is (p3-p1)/2, which equals d times
                    // the end tangent.
                    if (i == ctrl.Count - 2 && mEndTangent != null) p3 = p1 + 2.0 * p1.Distance3D(p2) * mEndTangent;
                    for (int s = 0; s < steps; s++)
                    {
                        // t runs from 0 to (steps-1)/steps. t=1 is left out because it equals the
                        // next span's t=0 point, so each span adds exactly steps points.
                        double t = (double)s / steps, t2 = t * t, t3 = t2 * t;
                        ret.Add(0.5 * ((2 * p1) + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3));
                    }
                }
                // The last point is appended explicitly so the curve ends exactly on the last
                // control point.
                ret.Add(new gPoint(ctrl[ctrl.Count - 1]));
                return ret;
            }
            // Clamped uniform B-spline over the control points (de Boor).
            int p = (mSPlineFlag & VdConstSplineFlag.SFlagQUADRATIC) != 0 ? 2 : 3;
            int n = ctrl.Count - 1;
            // With n+1 control points, the degree cannot exceed n. For example, three points (n=2)
            // drop a cubic to degree 2.
            if (p > n) p = n;
            double[] knots = new double[n + p + 2];
            // Clamped uniform knots: p+1 zeros, the inner values 1..n-p, then p+1 copies of n-p+1.
            // With n=4 and p=3 this gives 0,0,0,0,1,2,2,2,2.
            for (int i = 0; i < knots.Length; i++) knots[i] = i <= p ? 0 : (i > n ? n - p + 1 : i - p);
            double tmax = n - p + 1;
            // steps samples per span, plus one to include t=tmax. With n=4, p=3 and 16 steps, that
            // is 2 spans, count 32 and 33 points.
            int count = steps * (n - p + 1);
            for (int s = 0; s <= count; s++)
            {
                double t = tmax * s / count;
                // Finds the span k with knots[k] <= t < knots[k+1], capped at n so that t=tmax
                // uses the last span. With the knots above and t=2, k stops at 4.
                int k = p;
                while (k < n && t >= knots[k + 1]) k++;
                gPoint[] d = new gPoint[p + 1];
                // The p+1 control points that affect span k.
                for (int j = 0; j <= p; j++) d[j] = new gPoint(ctrl[j + k - p]);
                for (int r = 1; r <= p; r++)
                    for (int j = p; j >= r; j--)
                    {
                        // De Boor step: alpha is (t - u[j+k-p]) / (u[j+1+k-r] - u[j+k-p]). A
                        // zero-length knot interval gives alpha 0. After p rounds, d[p] is the
                        // curve point.
                        double den = knots[j + 1 + k - r] - knots[j + k - p];
                        double a = den == 0 ? 0 : (t - knots[j + k - p]) / den;
                        d[j] = (1.0 - a) * d[j - 1] + a * d[j];
                    }
                ret.Add(d[p]);
            }
            return ret;
        }

        public override gPoints GetSamplePoints(int CurveResolution, double PixelSize)
        {
            gPoints pts;
            // Spline sampling uses only the resolution and ignores PixelSize.
            if (mSPlineFlag != VdConstSplineFlag.SFlagSTANDARD) pts = SplinePoints(CurveResolution);
            else
            {
                Vertexes v = new Vertexes(VertexList);
                if (IsClosedFlag && v.Count > 1 && !v[0].AreEqual(v[v.Count - 1], Globals.DefaultPointEquality))
                    v.Add(new Vertex(v[0]));
                pts = v.GetSamplePoints(CurveResolution, PixelSize);
            }
            // With a non-default extrusion, the points are transformed by the inverse of
            // ECSMatrix. GetBulgeSamplePoints and Combine apply ECSMatrix to the result again.
            if (!ExtrusionVector.Is001()) ECSMatrix.GetInvertion().Transform(pts);
            return pts;
        }

        /// <summary>The segment after vertex index as a vdLine or a vdArc (for a bulge); null out of range.</summary>
        public vdCurve GetFigureAtSegmentIndex(int index)
        {
            return SegmentFigure(Segs(), index);
        }

        vdCurve SegmentFigure(Vertexes v, int index)
        {
            // Valid indexes are 0..Count-2 of the working list, so a polyline with fewer than two
            // vertexes has no segments.
            if (index < 0 || index >= v.Count - 1) return null;
            Vertex p1 = v[index], p2 = v[index + 1];
            vdCurve ret;
            // A bulge within equality of zero gives a line; otherwise the arc is built from the
            // two vertexes and the start vertex's bulge.
            if (Globals.AreEqual(p1.Bulge, 0.0, Globals.DefaultBulgeEquality)) ret = new vdLine(new gPoint(p1), new gPoint(p2));
            else ret = vdArc.FromBulge(p1, p2, p1.Bulge);
            ret.SetUnRegisterDocument(Document);
            ret.MatchProperties(this, Document);
            // The segment gets a new Vector as its extrusion rather than keeping what
            // MatchProperties copied from the polyline.
            ret.ExtrusionVector = new Vector();
            return ret;
        }

        public override double getStartParam() { return 0.0; }

        /// <summary>
        /// Equals the segment count, and 0 when empty. A closed triangle has 4 working vertexes and
        /// end parameter 3.
        /// </summary>
        public override double getEndParam() { return Math.Max(0, Segs().Count - 1); }

        public override gPoint getPointAtParam(double param)
        {
            Vertexes v = Segs();
            if (v.Count == 0) return null;
            if (v.Count == 1) return new gPoint(v[0]);
            // The segment index is clamped to the existing segments, but the fraction param - i is
            // not. For example, param 2.25 gives segment 2 at fraction 0.25.
            int i = Math.Max(0, Math.Min(v.Count - 2, (int)Math.Floor(param)));
            vdCurve seg = SegmentFigure(v, i);
            // For an arc from a negative bulge, the fraction is flipped, as the code takes that
            // arc's own parameter to run from the segment's end vertex back to its start.
            double f = seg is vdArc && v[i].Bulge < 0 ? 1.0 - (param - i) : param - i;
            // The fraction is mapped linearly onto the segment's own parameter range.
            return seg.getPointAtParam(seg.getStartParam() + (seg.getEndParam() - seg.getStartParam()) * f);
        }

        public override double getParamAtPoint(gPoint pt)
        {
            Vertexes v = Segs();
            // The first segment holding the point wins. A point on the vertex shared by segments i
            // and i+1 therefore returns i+1 from the end of segment i. The result is -1 when the
            // point lies on no segment.
            for (int i = 0; i < v.Count - 1; i++)
            {
                vdCurve seg = SegmentFigure(v, i);
                if (!seg.PointOnCurve(pt, false)) continue;
                double range = seg.getEndParam() - seg.getStartParam();
                // A segment with a zero parameter range returns its start index.
                if (range == 0) return i;
                double f = (seg.getParamAtPoint(pt) - seg.getStartParam()) / range;
                return i + (seg is vdArc && v[i].Bulge < 0 ? 1.0 - f : f);
            }
            return -1.0;
        }

        public override double getDistAtParam(double param)
        {
            Vertexes v = Segs();
            double dist = 0;
            for (int i = 0; i < v.Count - 1; i++)
            {
                vdCurve seg = SegmentFigure(v, i);
                // Whole segment lengths before the segment containing param are summed. For two
                // straight segments of lengths 3 and 4, param 1.5 gives 3 + 2 = 5. Params past the
                // end return the total length.
                if (param <= i + 1)
                {
                    // Only the lower side is clamped, which matters for a negative param on the
                    // first segment.
                    double f = Math.Max(0, param - i);
                    return dist + seg.getDistAtParam(seg.getStartParam() + (seg.getEndParam() - seg.getStartParam()) * f);
                }
                dist += seg.Length();
            }
            return dist;
        }

        public override double getParamAtDist(double dist)
        {
            Vertexes v = Segs();
            double done = 0;
            for (int i = 0; i < v.Count - 1; i++)
            {
                vdCurve seg = SegmentFigure(v, i);
                double l = seg.Length();
                // The last segment takes any remaining distance, and the fraction is capped at 1,
                // so distances past the length return the end parameter. With lengths 3 and 4,
                // dist 5 gives 1 + 2/4 = 1.5.
                if (dist <= done + l || i == v.Count - 2)
                    return l == 0 ? i : i + Math.Min(1.0, (dist - done) / l);
                done += l;
            }
            return 0.0;
        }

        public override double Length()
        {
            Vertexes v = Segs();
            double l = 0;
            // For splines, this sums the chord lengths of the sampled points.
            for (int i = 0; i < v.Count - 1; i++) l += SegmentFigure(v, i).Length();
            return l;
        }

        public override double Area()
        {
            // Uses GetSamplePoints, so arcs and splines count by their sampled chords, and the
            // closing vertex is included when the polyline is closed.
            gPoints pts = GetSamplePoints(0, 0);
            return Math.Abs(pts.Area());
        }

        public double Area(bool CheckSelfIntersect)
        {
            return Area();
        }

        public override bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            // An entity-frame point is first taken through ECSMatrix and then tested against the
            // segments.
            gPoint p = IsInECS ? ECSMatrix.Transform(pt) : pt;
            Vertexes v = Segs();
            for (int i = 0; i < v.Count - 1; i++)
                if (SegmentFigure(v, i).PointOnCurve(p, false)) return true;
            return false;
        }

        public override gPoint getClosestPointTo(gPoint givenPoint)
        {
            Vertexes v = Segs();
            gPoint best = null;
            double bestd = double.MaxValue;
            for (int i = 0; i < v.Count - 1; i++)
            {
                gPoint c = SegmentFigure(v, i).getClosestPointTo(givenPoint);
                if (c == null) continue;
                double d = c.Distance3D(givenPoint);
                // Strict less-than keeps the earlier segment on ties. The result is null when
                // there are no segments.
                if (d < bestd) { bestd = d; best = c; }
            }
            return best;
        }

        public override double TestOffsetSide(gPoint pt)
        {
            gPoint c = getClosestPointTo(pt);
            if (c == null) return 0;
            double param = getParamAtPoint(c);
            // Samples the curve 0.01 parameter either side of the closest point, clamped to the
            // ends, to get the local direction there.
            gPoint a = getPointAtParam(Math.Max(getStartParam(), param - 0.01));
            gPoint b = getPointAtParam(Math.Min(getEndParam(), param + 0.01));
            // The xy cross product of that direction with the vector to pt: a negative value gives
            // -1, otherwise 1. The result is 0 when there are no segments.
            return (b.x - a.x) * (pt.y - a.y) - (b.y - a.y) * (pt.x - a.x) < 0 ? -1 : 1;
        }

        public bool Is2D()
        {
            return VertexList.Is2D(Globals.DefaultPointOnPlaneEquality);
        }

        public bool HasBulges()
        {
            return VertexList.HasBulges();
        }

        public bool HasWidths()
        {
            if (mWidths == null) return false;
            // An array holding only zero widths counts as having no widths.
            foreach (double w in mWidths) if (w != 0) return true;
            return false;
        }

        public void setWidthsAt(int index, double StartWidth, double EndWidth)
        {
            if (mWidths == null) mWidths = new DoubleArray();
            while (mWidths.Count < VertexList.Count * 2) mWidths.Add(0.0);
            mWidths[index * 2] = StartWidth;
            mWidths[index * 2 + 1] = EndWidth;
        }

        public bool IsClockwise()
        {
            return GetSamplePoints(0, 0).IsClockWise();
        }

        public void Reverse()
        {
            Vertexes v = new Vertexes(VertexList);
            // The order of the copy is reversed and assigned through the setter; each bulge stays
            // with its vertex object.
            v.Reverse();
            VertexList = v;
        }

        public bool AppendVertex(Vertex point)
        {
            if (point == null) return false;
            // Adds directly to the list, so no modify events or history are raised; Invalidate
            // then marks the entity for redraw.
            VertexList.Add(new Vertex(point));
            Invalidate();
            return true;
        }

        public void InsertVertex(int IndexAfter, Vertex vertex)
        {
            // The vertex goes after IndexAfter, so -1 inserts it at the front.
            VertexList.InsertAt(IndexAfter + 1, new Vertex(vertex));
            Invalidate();
        }

        public bool InsertPointAtParam(double param)
        {
            // Whole-number params are existing vertexes and are rejected, as are params that
            // IsParamValid refuses.
            if (!IsParamValid(param) || param == Math.Floor(param)) return false;
            gPoint p = getPointAtParam(param);
            int i = (int)Math.Floor(param);
            // The split segment's bulge is cleared, so an arc becomes two straight segments
            // through the new point. For example, param 1.5 inserts the midpoint of segment 1 at
            // index 2.
            VertexList[i].Bulge = 0;
            InsertVertex(i, new Vertex(p));
            return true;
        }

        public bool BulgeAtParam(double param, out double bulge, out double PreviousBulge)
        {
            bulge = 0; PreviousBulge = 0;
            int i = (int)Math.Floor(param);
            // Returns the bulge of the vertex starting the segment and of the vertex before it (0
            // at the first vertex).
            if (i < 0 || i >= VertexList.Count) return false;
            bulge = VertexList[i].Bulge;
            if (i > 0) PreviousBulge = VertexList[i - 1].Bulge;
            return true;
        }

        public int SegmentIndexFromParam(double param)
        {
            if (!IsParamValid(param)) return -1;
            // The index is capped at the last segment, so the end parameter reports the last
            // segment instead of one past it.
            return Math.Min((int)Math.Floor(param), Math.Max(0, Segs().Count - 2));
        }

        public int SegmentIndexFromPoint(gPoint point)
        {
            // The tolerance is kept at least 1e-9, so a zero default equality still matches points
            // on a segment.
            return SegmentIndexFromPoint(point, Math.Max(Globals.DefaultPointEquality, 1e-9));
        }

        /// <summary>The first segment within equality of the point, else the nearest one (a picked point lies a little beside it); -1 with no segments.</summary>
        public int SegmentIndexFromPoint(gPoint point, double equality)
        {
            Vertexes v = Segs();
            int ret = -1;
            double best = double.MaxValue;
            for (int i = 0; i < v.Count - 1; i++)
            {
                vdCurve seg = SegmentFigure(v, i);
                gPoint c = seg.getClosestPointTo(point);
                if (c == null) continue;
                double d = c.Distance3D(point);
                // A segment within equality returns immediately; otherwise the nearest segment
                // seen is kept.
                if (d <= equality) return i;
                if (d < best) { best = d; ret = i; }
            }
            return ret;
        }

        public gPoints CalculateControlPoints()
        {
            gPoints ret = new gPoints();
            foreach (Vertex v in VertexList) ret.Add(new gPoint(v));
            return ret;
        }

        public DoubleArray CalculateKnots()
        {
            // Stored knots win. Otherwise a clamped uniform cubic vector is built as in
            // SplinePoints; for 5 vertexes that is 0,0,0,0,1,2,2,2,2.
            if (mKnots != null) return mKnots;
            int n = VertexList.Count - 1, p = 3;
            DoubleArray k = new DoubleArray();
            // Fewer than four vertexes give an empty knot list.
            if (n < p) return k;
            for (int i = 0; i < n + p + 2; i++) k.Add(i <= p ? 0 : (i > n ? n - p + 1 : i - p));
            return k;
        }

        public void getSplineData(out gPoints controlpoints, out DoubleArray knots, out DoubleArray weights, out Vector startTangent, out Vector endTangent)
        {
            gPoints fitting;
            getSplineData(out controlpoints, out knots, out weights, out startTangent, out endTangent, out fitting);
        }

        public void getSplineData(out gPoints controlpoints, out DoubleArray knots, out DoubleArray weights, out Vector startTangent, out Vector endTangent, out gPoints FittingPoints)
        {
            int degree;
            getSplineData(out degree, out controlpoints, out knots, out weights, out startTangent, out endTangent, out FittingPoints);
        }

        public void getSplineData(out int degree, out gPoints controlpoints, out DoubleArray knots, out DoubleArray weights, out Vector startTangent, out Vector endTangent, out gPoints FittingPoints)
        {
            degree = (mSPlineFlag & VdConstSplineFlag.SFlagQUADRATIC) != 0 ? 2 : 3;
            controlpoints = CalculateControlPoints();
            knots = CalculateKnots();
            weights = mWeights;
            startTangent = mStartTangent;
            endTangent = mEndTangent;
            // Fitting points exist only for a FITTING spline and equal the vertexes there.
            FittingPoints = mSPlineFlag == VdConstSplineFlag.SFlagFITTING ? CalculateControlPoints() : null;
        }

        /// <summary>Rounds every corner with the radius (those at the first and last vertex too when the polyline is closed).</summary>
        public void FilletRadius(double Radius)
        {
            // Runs from the last corner down. Each fillet replaces one vertex with two, which
            // shifts the later indexes but not the lower ones still to visit.
            for (int i = VertexList.Count - (IsClosedFlag ? 1 : 2); i >= (IsClosedFlag ? 0 : 1); i--) FilletRadiusAtIndex(Radius, i);
        }

        /// <summary>Rounds the corner at the vertex index with an arc of the radius; a closed polyline has corners at its first and last vertex too.</summary>
        public bool FilletRadiusAtIndex(double Radius, int Index)
        {
            int n = VertexList.Count, end = IsClosedFlag ? 0 : 1;
            // An open polyline has no corner at its end vertexes. A closed one wraps with modulo,
            // so index 0 uses the last vertex as its predecessor.
            if (Index < end || Index >= n - end || Radius <= 0) return false;
            Vertex p0 = VertexList[(Index + n - 1) % n], p1 = VertexList[Index], p2 = VertexList[(Index + 1) % n];
            // Only corners between two straight segments are rounded: p0's bulge is the incoming
            // segment and p1's is the outgoing one.
            if (p0.Bulge != 0 || p1.Bulge != 0) return false;
            double a1 = p1.GetAngle(p0), a2 = p1.GetAngle(p2);
            double half = Globals.FixAngle(a2 - a1);
            // half becomes half of the interior angle, in 0..π/2. At a right angle, the difference
            // of π/2 gives half = π/4.
            if (half > Math.PI) half = Globals.TwoPI - half;
            half /= 2.0;
            // A zero interior angle, where the segments fold back on each other, has no fillet.
            if (Globals.AreEqual(Math.Sin(half), 0, Globals.DefaultAngularEquality)) return false;
            // The tangent points lie R/tan(half) from the corner. For a right angle and R=2, that
            // distance is 2.
            double cut = Radius / Math.Tan(half);
            // Fails when a tangent point would fall beyond a neighboring vertex.
            if (cut > p1.Distance3D(p0) || cut > p1.Distance3D(p2)) return false;
            gPoint s = p1.Polar(a1, cut), e = p1.Polar(a2, cut);
            // The z of the cross product of the two segment directions: a positive value is a left
            // (counterclockwise) turn.
            double turn = (p1.x - p0.x) * (p2.y - p1.y) - (p1.y - p0.y) * (p2.x - p1.x);
            // The arc sweeps the turning angle π - 2*half, and its bulge is tan(sweep/4), signed
            // by the turn. A right-angle corner gives tan(π/8), about 0.414.
            double bulge = Math.Tan((Math.PI - 2.0 * half) / 4.0) * (turn > 0 ? 1 : -1);
            Vertexes v = new Vertexes(VertexList);
            // The corner vertex is removed. Inserting e and then s at the same index leaves the
            // order s (carrying the bulge), e.
            v.RemoveAt(Index);
            v.InsertAt(Index, new Vertex(e));
            v.InsertAt(Index, new Vertex(s, bulge));
            VertexList = v;
            return true;
        }

        /// <summary>Appends the curve when one of its ends meets one of this polyline's ends.</summary>
        public bool JoinEntity(vdCurve figure, double equality)
        {
            return JoinEntity(figure, equality, false);
        }

        public bool JoinEntity(vdCurve _figure, double equality, bool use2dcompare)
        {
            if (_figure == null || _figure == this) return false;
            Vertexes other;
            vdPolyline pl = _figure as vdPolyline;
            // A standard polyline contributes its vertexes. Splines and any other curve fall
            // through to sampled points.
            if (pl != null && pl.SPlineFlag == VdConstSplineFlag.SFlagSTANDARD) other = new Vertexes(pl.VertexList);
            else if (_figure is vdLine) { other = new Vertexes(); other.Add(((vdLine)_figure).StartPoint); other.Add(((vdLine)_figure).EndPoint); }
            else if (_figure is vdArc) other = ((vdArc)_figure).AsVertexes();
            else other = new Vertexes(_figure.GetSamplePoints(0, 0));
            if (other.Count == 0) return false;
            // An empty polyline simply takes the other curve's vertexes.
            if (VertexList.Count == 0) { VertexList = other; return true; }
            Func<gPoint, gPoint, bool> eq = (a, b) => use2dcompare ? a.Distance2D(b) <= equality : a.Distance3D(b) <= equality;
            Vertexes mine = new Vertexes(VertexList);
            // The first matching end pair wins, in this order: end to start appends; end to end
            // reverses the other; start to end swaps the lists so the other comes first; start to
            // start reverses this one.
            if (eq(mine.Last(), other[0])) { }
            else if (eq(mine.Last(), other.Last())) other.Reverse();
            else if (eq(mine[0], other.Last())) { Vertexes t = mine; mine = other; other = t; }
            else if (eq(mine[0], other[0])) mine.Reverse();
            else return false;
            // other[0] duplicates the meeting point, so it is dropped, and its bulge moves to the
            // shared vertex because the next segment belongs to the other curve. The closed flag
            // is not changed.
            mine.Last().Bulge = other[0].Bulge;
            for (int i = 1; i < other.Count; i++) mine.Add(new Vertex(other[i]));
            VertexList = mine;
            return true;
        }

        /// <summary>The vertexes of the part from param p1 to param p2 (p1 before p2), arcs cut to size.</summary>
        Vertexes SubVertexes(Vertexes v, double p1, double p2)
        {
            Vertexes ret = new Vertexes();
            int i1 = Math.Max(0, Math.Min(v.Count - 2, (int)Math.Floor(p1)));
            // i2 is the last segment that p2 reaches, using Ceiling-1 so that a whole-number p2 of
            // k ends in segment k-1. For example, p1=0.5 and p2=2 give segments 0 and 1.
            int i2 = Math.Max(0, Math.Min(v.Count - 2, (int)Math.Ceiling(p2) - 1));
            for (int i = i1; i <= i2; i++)
            {
                double a = Math.Max(p1, i) - i, b = Math.Min(p2, i + 1) - i;
                // Empty pieces are skipped, except the first, which still supplies the start
                // point.
                if (b - a <= 0 && i != i1) continue;
                gPoint start = i == i1 ? PointOnSegment(v, i, a) : new gPoint(v[i]);
                // A bulge is tan of a quarter of the arc's sweep, so a part covering fraction b-a
                // gets tan(atan(bulge)*(b-a)). Half of a bulge-1 semicircle gives tan(π/8), about
                // 0.414.
                ret.Add(new Vertex(start, Math.Tan(Math.Atan(v[i].Bulge) * (b - a))));
            }
            // The end vertex is the point at p2 inside segment i2.
            ret.Add(new Vertex(PointOnSegment(v, i2, Math.Min(p2, i2 + 1) - i2)));
            return ret;
        }

        gPoint PointOnSegment(Vertexes v, int i, double f)
        {
            vdCurve seg = SegmentFigure(v, i);
            // Same negative-bulge flip as getPointAtParam, so both map fractions the same way.
            if (seg is vdArc && v[i].Bulge < 0) f = 1.0 - f;
            return seg.getPointAtParam(seg.getStartParam() + (seg.getEndParam() - seg.getStartParam()) * f);
        }

        /// <summary>Removes the part between p1 and p2; an open polyline keeps its first part and newEntity gets the last.</summary>
        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            gPoint c1 = getClosestPointTo(p1), c2 = getClosestPointTo(p2);
            if (c1 == null || c2 == null) return false;
            double a = getParamAtPoint(c1), b = getParamAtPoint(c2);
            if (a < 0 || b < 0) return false;
            if (a > b) { double t = a; a = b; b = t; }
            Vertexes v = Segs();
            double end = v.Count - 1;
            // A closed polyline stays one entity: it runs from b to the old end, then from the
            // start to a, and becomes open.
            if (IsClosedFlag)
            {
                Vertexes keep = SubVertexes(v, b, end);
                Vertexes first = SubVertexes(v, 0, a);
                // first[0] duplicates keep's last point because the working list ends on a copy of
                // the start. It is dropped, and its bulge is moved over.
                keep.Last().Bulge = first[0].Bulge;
                for (int i = 1; i < first.Count; i++) keep.Add(first[i]);
                Flag = VdConstPlineFlag.PlFlagOPEN;
                VertexList = keep;
                Update();
                return true;
            }
            vdPolyline second = new vdPolyline();
            second.SetUnRegisterDocument(Document);
            second.MatchProperties(this, Document);
            // Open: the part after b becomes a new polyline, and this polyline keeps 0..a.
            second.VertexList = SubVertexes(v, b, end);
            VertexList = SubVertexes(v, 0, a);
            Update();
            // The new part is returned and added to the owner only when it has length. This
            // polyline is marked deleted when its kept part has none, as when the break starts at
            // its start.
            if (second.Length() > Globals.DefaultLinearEquality)
            {
                newEntity = second;
                vdEntities owner = Owner as vdEntities;
                if (owner != null) owner.AddItem(second);
            }
            if (Length() <= Globals.DefaultLinearEquality) Deleted = true;
            return true;
        }

        /// <summary>Removes the part between the cut params v1 and v2 that holds the pick param (a closed polyline opens).</summary>
        public bool Trim(double v1, double v2, double pick, out vdFigure newEntity)
        {
            newEntity = null;
            if (v1 > v2) { double t = v1; v1 = v2; v2 = t; }
            Vertexes v = Segs();
            Vertexes keep;
            // A pick between the cuts removes that middle piece: the kept list is v2 to the end
            // followed by the start to v1, joined as in Break. Otherwise only the part between the
            // cuts is kept. Either way the result is open.
            if (pick > v1 && pick < v2)
            {
                keep = SubVertexes(v, v2, v.Count - 1);
                Vertexes first = SubVertexes(v, 0, v1);
                keep.Last().Bulge = first[0].Bulge;
                for (int i = 1; i < first.Count; i++) keep.Add(first[i]);
            }
            else keep = SubVertexes(v, v1, v2);
            Flag = VdConstPlineFlag.PlFlagOPEN;
            VertexList = keep;
            Update();
            return true;
        }

        /// <summary>The number of segments (closed: with the closing one when withClosing).</summary>
        public int GetNumOfSubEntities(bool withClosing)
        {
            int n = Math.Max(0, VertexList.Count - 1);
            // The closing segment counts only when the ends differ.
            if (IsClosedFlag && withClosing && VertexList.Count > 1 && !VertexList[0].AreEqual(VertexList.Last(), Globals.DefaultPointEquality)) n++;
            return n;
        }

        /// <summary>The sampled points (world), arcs with curveResolution segments a circle.</summary>
        public gPoints GetBulgeSamplePoints(int curveResolution, double pixelSize)
        {
            gPoints pts = GetSamplePoints(curveResolution, pixelSize);
            // Applying ECSMatrix undoes the inverse taken in GetSamplePoints.
            ECSMatrix.Transform(pts);
            return pts;
        }

        /// <summary>The segment (line or arc) the point lies on or is nearest to; null when the polyline has none.</summary>
        public vdCurve GetSegmentAtPoint(gPoint point)
        {
            return GetFigureAtSegmentIndex(SegmentIndexFromPoint(point, Math.Max(Globals.DefaultLinearEquality, 1e-9)));
        }

        /// <summary>The xy points where segments of the polyline that are not neighbors cross.</summary>
        public gPoints SelfIntersectPoints()
        {
            gPoints pts = GetBulgeSamplePoints(0, 0), ret = new gPoints();
            // Compares sampled chords in xy only. j starts at i+2, so neighboring chords, which
            // always share a point, are not tested.
            for (int i = 0; i < pts.Count - 1; i++)
                for (int j = i + 2; j < pts.Count - 1; j++)
                {
                    // For a closed sample, the first and last chords share the closing point and
                    // are skipped as neighbors.
                    if (i == 0 && j == pts.Count - 2 && pts[0].AreEqual(pts.Last(), Globals.DefaultPointEquality)) continue;
                    gPoint ip = new gPoint();
                    // AddUnique merges crossings that coincide within equality.
                    if (Globals.IntersOnBoth2D(pts[i], pts[i + 1], pts[j], pts[j + 1], ip)) ret.AddUnique(ip, Globals.DefaultPointEquality);
                }
            return ret;
        }

        /// <summary>Cuts the closed curve out of this closed polyline; false when they do not overlap.</summary>
        public bool SubtractSimple(vdCurve curve, double equality)
        {
            double before = Area();
            vdCurves res = Combine(curve, CombineMode.Subtract);
            // Exactly one resulting region is required. An unchanged area means the curve did not
            // overlap, and nothing is written.
            if (res == null || res.Count != 1) return false;
            vdPolyline first = (vdPolyline)res[0];
            if (Math.Abs(first.Area() - before) <= Math.Max(equality, 1e-9)) return false;
            // The result is made of straight sampled vertexes, so bulges become chords.
            VertexList = first.VertexList;
            Flag = VdConstPlineFlag.PlFlagCLOSE;
            Update();
            return true;
        }

        /// <summary>Makes the segment from start to end an arc through mid; false when no such segment.</summary>
        public bool CreateBulge(gPoint start, gPoint end, gPoint mid)
        {
            Vertexes v = new Vertexes(VertexList);
            double eq = Math.Max(Globals.DefaultPointEquality, 1e-9);
            for (int i = 0; i < v.Count - 1; i++)
            {
                // The first segment whose ends match start and end within equality gets the arc.
                if (!v[i].AreEqual(start, eq) || !v[i + 1].AreEqual(end, eq)) continue;
                double bulge;
                if (!BulgeFrom3Points(v[i], v[i + 1], mid, out bulge)) return false;
                v[i].Bulge = bulge;
                VertexList = v;
                Update();
                return true;
            }
            return false;
        }

        static bool BulgeFrom3Points(gPoint sp, gPoint ep, gPoint mp, out double bulge)
        {
            bulge = 0;
            gPoint c = new gPoint();
            if (!Globals.getCircleCenFrom3Pts(sp, mp, ep, c)) return false;
            // s is the counterclockwise sweep from start to end around the centre. If mid lies
            // inside it, the arc is counterclockwise with bulge tan(s/4). Otherwise it is
            // clockwise over 2π - s, with a negative bulge. Start (1,0), end (-1,0) and mid (0,1)
            // give a bulge of 1.
            double a1 = c.GetAngle(sp), s = Globals.FixAngle(c.GetAngle(ep) - a1);
            if (Globals.FixAngle(c.GetAngle(mp) - a1) < s) bulge = Math.Tan(s / 4.0);
            else bulge = -Math.Tan((Globals.TwoPI - s) / 4.0);
            return true;
        }

        /// <summary>Replaces runs of straight segments that lie within tolerance of a circle by arcs; returns how many arcs were made.</summary>
        public int AutoBulge(double tolerance)
        {
            Vertexes v = new Vertexes(VertexList), ret = new Vertexes();
            int count = 0, i = 0;
            while (i < v.Count - 1)
            {
                int best = -1;
                double bestBulge = 0;
                // j starts two vertexes ahead, so an arc replaces at least two segments. The run
                // grows only while the segments before v[j] are straight.
                for (int j = i + 2; j < v.Count && v[j - 1].Bulge == 0 && v[j - 2].Bulge == 0; j++)
                {
                    double bulge;
                    gPoint c = new gPoint();
                    // The trial circle passes through v[i], the middle vertex of the run and v[j].
                    if (!BulgeFrom3Points(v[i], v[j], v[(i + j) / 2], out bulge) || !Globals.getCircleCenFrom3Pts(v[i], v[(i + j) / 2], v[j], c)) break;
                    double r = c.Distance2D(v[i]);
                    bool fits = true;
                    // Every inner vertex must lie within tolerance of the radius. The first
                    // failure stops the search, so the longest run fitting from i is kept.
                    for (int k = i + 1; k < j && fits; k++) fits = Math.Abs(c.Distance2D(v[k]) - r) <= tolerance;
                    if (!fits) break;
                    best = j;
                    bestBulge = bulge;
                }
                if (best > 0)
                {
                    ret.Add(new Vertex(v[i], bestBulge));
                    count++;
                    i = best;
                }
                else
                {
                    ret.Add(new Vertex(v[i]));
                    i++;
                }
            }
            // The final vertex is added unchanged. Nothing is written when no arc was made.
            if (v.Count > 0) ret.Add(new Vertex(v.Last()));
            if (count > 0) { VertexList = ret; Update(); }
            return count;
        }

        /// <summary>
        /// Rounds the corner between the segments at pointOnThis and pointOnWithObject with an arc of Radius;
        /// withObject (another curve meeting this one) is joined first and set to null. arc is the new arc.
        /// </summary>
        public bool Fillet(double Radius, ref vdCurve withObject, gPoint pointOnThis, gPoint pointOnWithObject, out vdArc arc)
        {
            arc = null;
            if (withObject != null && withObject != this)
            {
                // The other curve is joined first, with an equality of at least 1e-6. withObject
                // is then cleared, which tells the caller it was absorbed.
                if (!JoinEntity(withObject, Math.Max(Globals.DefaultPointEquality, 1e-6))) return false;
                withObject = null;
            }
            int s1 = NearestSegment(pointOnThis), s2 = NearestSegment(pointOnWithObject);
            // The two picks must land on adjacent segments; the corner is at the higher index.
            if (s1 < 0 || s2 < 0 || Math.Abs(s1 - s2) != 1) return false;
            int index = Math.Max(s1, s2);
            if (!FilletRadiusAtIndex(Radius, index)) return false;
            // The new arc begins at index, where FilletRadiusAtIndex put the tangent vertex
            // carrying the bulge.
            arc = GetFigureAtSegmentIndex(index) as vdArc;
            return true;
        }

        int NearestSegment(gPoint pt)
        {
            if (pt == null) return -1;
            Vertexes v = Segs();
            int best = -1;
            double bestd = double.MaxValue;
            for (int i = 0; i < v.Count - 1; i++)
            {
                gPoint c = SegmentFigure(v, i).getClosestPointTo(pt);
                if (c == null) continue;
                // Measures in xy, unlike SegmentIndexFromPoint, which uses 3D distance.
                double d = c.Distance2D(pt);
                if (d < bestd) { bestd = d; best = i; }
            }
            return best;
        }

        /// <summary>Joins as many of the curves of the selection as meet end to end into this polyline.</summary>
        public vdEntities JoinEntities(vdSelection entities, double equality)
        {
            return JoinEntities(entities, equality, false);
        }

        /// <summary>As JoinEntities; the last flag is not used.</summary>
        public vdEntities JoinEntities(vdSelection entities, double equality, bool use2dcompare, bool flag)
        {
            return JoinEntities(entities, equality, use2dcompare);
        }

        public vdEntities JoinEntities(vdSelection entities, double equality, bool use2dcompare)
        {
            vdEntities joined = new vdEntities();
            bool any = true;
            // Passes repeat until one joins nothing, so curves that meet only after others are
            // joined are still taken. The joined list keeps any curve from being added twice.
            while (any)
            {
                any = false;
                foreach (vdFigure f in entities)
                {
                    vdCurve c = f as vdCurve;
                    if (c == null || joined.FindItem(c) || !JoinEntity(c, equality, use2dcompare)) continue;
                    joined.AddItem(c);
                    any = true;
                }
            }
            return joined;
        }

        /// <summary>Unites with the closed curve (a closed polyline), or joins the open curve meeting one of the ends.</summary>
        public bool Union(vdFigure withFigure)
        {
            return UnionEx(withFigure, false);
        }

        public bool UnionEx(vdFigure withFigure, bool useSamplePoints)
        {
            vdCurve c = withFigure as vdCurve;
            if (c == null) return false;
            // When either curve is open, this falls back to joining end to end.
            if (!IsClosedFlag || !c.GetSamplePoints(0, 0).IsClosed()) return JoinEntity(c, Globals.DefaultPointEquality);
            vdCurves res = Combine(c, CombineMode.Union);
            if (res == null || res.Count != 1) return false;
            // One resulting region is required. Its straight sampled vertexes replace this
            // polyline's vertexes.
            VertexList = ((vdPolyline)res[0]).VertexList;
            Update();
            return true;
        }

        /// <summary>The closed curves of the boolean operation of this closed polyline with the closed curve (xy); null when none.</summary>
        public vdCurves Combine(vdCurve curve, CombineMode combineMode)
        {
            if (curve == null) return null;
            gPoints a = GetSamplePoints(0, 0);
            // Both sample sets are taken to world coordinates before clipping.
            ECSMatrix.Transform(a);
            gPoints b = curve.GetSamplePoints(0, 0);
            curve.ECSMatrix.Transform(b);
            Clipper2Lib.ClipType op = combineMode == CombineMode.Intersect ? Clipper2Lib.ClipType.Intersection
                : (combineMode == CombineMode.Subtract ? Clipper2Lib.ClipType.Difference : Clipper2Lib.ClipType.Union);
            Func<gPoints, Clipper2Lib.PathsD> path = pts =>
            {
                Clipper2Lib.PathD d = new Clipper2Lib.PathD();
                foreach (gPoint p in pts) d.Add(new Clipper2Lib.PointD(p.x, p.y));
                return new Clipper2Lib.PathsD { d };
            };
            // NonZero fill, with the Clipper2 precision in decimal places clamped to 0..8.
            Clipper2Lib.PathsD res = Clipper2Lib.Clipper.BooleanOp(op, path(a), path(b), Clipper2Lib.FillRule.NonZero, Math.Max(0, Math.Min(8, Globals.PolygonClipperPrecision)));
            if (res == null || res.Count == 0) return null;
            vdCurves ret = new vdCurves();
            // Clipping is in xy only; every output vertex takes the z of this polyline's first
            // sample.
            double z = a.Count > 0 ? a[0].z : 0.0;
            foreach (Clipper2Lib.PathD d in res)
            {
                vdPolyline pl = new vdPolyline(Document);
                pl.MatchProperties(this, Document);
                pl.ExtrusionVector = new Vector();
                Vertexes v = new Vertexes();
                foreach (Clipper2Lib.PointD p in d) v.Add(new Vertex(p.x, p.y, z, 0));
                pl.VertexList = v;
                pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
                ret.AddItem(pl);
            }
            return ret;
        }

        public override gPoints GetGripPoints()
        {
            return GripPointsOf(VertexList);
        }

        public override int GetValidGripPointsItems()
        {
            return VertexList.Count;
        }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            // An empty index list or a zero move does nothing. A handler returning true marks the
            // move as already handled.
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            Vertexes v = new Vertexes(VertexList);
            foreach (int index in Indexes)
            {
                // Out-of-range indexes are skipped.
                if (index < 0 || index >= v.Count) continue;
                v[index].x += dx; v[index].y += dy; v[index].z += dz;
            }
            VertexList = v;
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix()) return;
            Vertexes v = new Vertexes(VertexList);
            // A negative determinant of the matrix's xy part mirrors the drawing, which reverses
            // each arc's direction, so bulge signs are negated.
            bool mirror = mat.Xdir.x * mat.Ydir.y - mat.Xdir.y * mat.Ydir.x < 0;
            for (int i = 0; i < v.Count; i++)
            {
                gPoint p = mat.Transform(v[i]);
                v[i].SetValue(p.x, p.y, p.z, mirror ? -v[i].Bulge : v[i].Bulge);
            }
            VertexList = v;
            // The base transform runs after the vertexes are set.
            base.Transformby(mat);
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            Vertexes v = Segs();
            // The segments carry the reset extrusion from SegmentFigure, include the closing
            // segment, and for a spline are the sample chords.
            for (int i = 0; i < v.Count - 1; i++) ret.AddItem(SegmentFigure(v, i));
            return ret;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            if (mode == OsnapMode.NONE) return false;
            int start = osnaps.Count;
            Vertexes v = Segs();
            for (int i = 0; i < v.Count - 1; i++)
            {
                // A SegCount of 0 or more restricts snapping to that one segment.
                if (SegCount >= 0 && SegCount != i) continue;
                // a segment's own coordinates go to the polyline's under its ECSMatrix (an arc's is at its centre)
                vdCurve seg = SegmentFigure(v, i);
                seg.getOsnapPoints(seg.ECSMatrix * object2viewcs, mode, pickPoi, LastPoi, -1, osnaps);
            }
            // True when any snap point was added.
            return osnaps.Count > start;
        }

        public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            // Intersections are computed on sampled points.
            return IntersectSampled(pEntity, intPoints);
        }

        public override vdCurves getOffsetCurve(double offsetDist)
        {
            vdCurves ret = new vdCurves();
            // Offsets the working list, including the closing vertex. The result may be several
            // pieces, and each keeps this polyline's Flag.
            vdArray<Vertexes> offsets = MiviTro.Geometry.Offset.OffsetStatic.Offset(Segs(), offsetDist);
            if (offsets == null) return ret;
            foreach (Vertexes nv in offsets)
            {
                vdPolyline pl = new vdPolyline(Document);
                pl.MatchProperties(this, Document);
                pl.VertexList = nv;
                pl.Flag = Flag;
                ret.AddItem(pl);
            }
            return ret;
        }

        public override vdPolyface ToMesh(int CurveResolution)
        {
            // The closed flag decides whether the mesh is built as closed.
            return SampledMesh(CurveResolution, IsClosedFlag);
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            return DrawSampled(render, mHatchProperties);
        }
        #endregion

        #region properties copy and serialize
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdPolyline from = _from as vdPolyline;
            if (from == null) return;
            // The vertex list is rebuilt with new Vertexes. The arrays and tangents are assigned
            // by reference, so both polylines hold the same objects.
            mVertexList = new Vertexes(from.VertexList);
            mFlag = from.mFlag;
            mSPlineFlag = from.mSPlineFlag;
            mWeights = from.mWeights;
            mKnots = from.mKnots;
            mWidths = from.mWidths;
            mStartTangent = from.mStartTangent;
            mEndTangent = from.mEndTangent;
            mPLineDrawFlag = from.mPLineDrawFlag;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(VertexList, "VertexList");
            serializer.Serialize((int)mFlag, "Flag");
            serializer.Serialize((int)mSPlineFlag, "SPlineFlag");
            // Optional fields are written only when set, so a reader can see them absent.
            if (mWeights != null) serializer.Serialize(mWeights, "Weights");
            if (mKnots != null) serializer.Serialize(mKnots, "Knots");
            if (mWidths != null) serializer.Serialize(mWidths, "Widths");
            if (mStartTangent != null) serializer.Serialize(mStartTangent, "StartTangent");
            if (mEndTangent != null) serializer.Serialize(mEndTangent, "EndTangent");
            if (mHatchProperties != null && mHatchProperties.FillMode != VdConstFill.VdFillModeNone)
                serializer.Serialize(mHatchProperties, "HatchProperties");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets the first chance at each field. The names below must match those
            // written in Serialize.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "VertexList": mVertexList = (Vertexes)value; return true;
                // The flags were written as int, so the boxed value is unboxed as int before the
                // enum cast.
                case "Flag": mFlag = (VdConstPlineFlag)(int)value; return true;
                case "SPlineFlag": mSPlineFlag = (VdConstSplineFlag)(int)value; return true;
                case "Weights": mWeights = (DoubleArray)value; return true;
                case "Knots": mKnots = (DoubleArray)value; return true;
                case "Widths": mWidths = (DoubleArray)value; return true;
                case "StartTangent": mStartTangent = (Vector)value; return true;
                case "EndTangent": mEndTangent = (Vector)value; return true;
                case "HatchProperties": mHatchProperties = (vdHatchProperties)value; if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this); return true;
            }
            return false;
        }

        public override int GetCompareHash()
        {
            // Only the type, the vertexes and the flag feed the hash. Spline data, widths and
            // hatch do not change it.
            int hash = 17;
            hash = hash * 23 + GetType().GetHashCode();
            hash = hash * 23 + VertexList.GetCompareHashCode();
            hash = hash * 23 + (int)mFlag;
            return hash;
        }
        #endregion
    }
}
