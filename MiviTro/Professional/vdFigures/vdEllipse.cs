/*
 * Models an ellipse or elliptical arc as a drawing entity whose geometry lives in a local frame.
 * ECSMatrix rotates by MajorAngle, applies the extrusion and moves to Center, so the local origin
 * is the center and the local x axis is the major axis. Points come from the eccentric angle t as
 * (MajorLength·cos t, MinorLength·sin t) and are then mapped to world space by that matrix.
 * Length, distances, arc area, nearest point, offset, explode, mesh and drawing work on evenly
 * spaced parameter samples rather than closed forms. Public setters go through the modify events
 * and history, while MatchProperties, DeSerialize and fixMajorMinorLength write the fields
 * directly.
 */
using System;
using System.Collections.Generic;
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
    /// An ellipse (or elliptical arc from StartAngle to EndAngle; equal angles give the whole ellipse) around Center,
    /// with its major axis at MajorAngle. Its parameter is the eccentric angle.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdEllipse))]
    [Guid("6F1A2B3C-4D5E-4F60-8A71-92B3C4D5E6F7")]
    public class vdEllipse : vdCurve, IvdEllipse
    {
        /// <summary>
        /// Created on first read of Center, and code here reads it through that property, so it is
        /// not dereferenced while null.
        /// </summary>
        gPoint mCenter;
        double mMajorAngle;
        /// <summary>
        /// Semi-axis: EcsPointAt multiplies cos t by it directly, so the full extent along the
        /// major axis is twice this value.
        /// </summary>
        double mMajorLength;
        double mMinorLength;
        /// <summary>
        /// StartAngle and EndAngle are eccentric-angle parameters, not polar angles of the end
        /// points: for a=2, b=1 and t=π/4 the point is (1.414, 0.707), whose polar angle is about
        /// 0.46.
        /// </summary>
        double mStartAngle;
        double mEndAngle;
        vdHatchProperties mHatchProperties;

        public vdEllipse() { }

        /// <summary>
        /// Links the entity to doc and applies its defaults; the parameterless constructor leaves
        /// every length and angle at zero, which Sweep treats as a whole ellipse with zero axes.
        /// </summary>
        public vdEllipse(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        #region properties
        public gPoint Center
        {
            get
            {
                if (mCenter == null) mCenter = new gPoint();
                return mCenter;
            }
            set
            {
                // Compared within DefaultPointEquality, so a move smaller than that tolerance
                // raises no events and records no history.
                if (Center.AreEqual(value, Globals.DefaultPointEquality)) return;
                if (!RaiseOnBeforeModify("Center", value)) return;
                AddHistory("Center", value);
                // The value is written into the existing point through CopyFrom rather than
                // storing the caller's reference.
                Center.CopyFrom(value);
                RaiseOnAfterModify("Center");
            }
        }

        /// <summary>
        /// Shared gate for the double setters: returns oldvalue when the value is unchanged or a
        /// before-modify handler vetoes it, otherwise records history and returns the new value;
        /// the caller assigns and raises the after-modify event only when the result differs from
        /// the field.
        /// </summary>
        double Set(string name, double oldvalue, double value)
        {
            if (oldvalue == value || !RaiseOnBeforeModify(name, value)) return oldvalue;
            AddHistory(name, value);
            return value;
        }

        public double MajorAngle
        {
            get { return mMajorAngle; }
            set { double v = Set("MajorAngle", mMajorAngle, value); if (v != mMajorAngle) { mMajorAngle = v; RaiseOnAfterModify("MajorAngle"); } }
        }

        public double MajorLength
        {
            get { return mMajorLength; }
            set { double v = Set("MajorLength", mMajorLength, value); if (v != mMajorLength) { mMajorLength = v; RaiseOnAfterModify("MajorLength"); } }
        }

        public double MinorLength
        {
            get { return mMinorLength; }
            set { double v = Set("MinorLength", mMinorLength, value); if (v != mMinorLength) { mMinorLength = v; RaiseOnAfterModify("MinorLength"); } }
        }

        public double StartAngle
        {
            get { return mStartAngle; }
            set { double v = Set("StartAngle", mStartAngle, value); if (v != mStartAngle) { mStartAngle = v; RaiseOnAfterModify("StartAngle"); } }
        }

        public double EndAngle
        {
            get { return mEndAngle; }
            set { double v = Set("EndAngle", mEndAngle, value); if (v != mEndAngle) { mEndAngle = v; RaiseOnAfterModify("EndAngle"); } }
        }

        public vdHatchProperties HatchProperties
        {
            get { return mHatchProperties; }
            set
            {
                // Unlike the numeric setters there is no equality test, so assigning the same
                // object again still raises events and records history; null is accepted, and
                // Serialize then writes no hatch.
                if (!RaiseOnBeforeModify("HatchProperties", value)) return;
                AddHistory("HatchProperties", value);
                mHatchProperties = value;
                if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this);
                RaiseOnAfterModify("HatchProperties");
            }
        }

        double Sweep
        {
            get
            {
                // Span from StartAngle to EndAngle through FixAngle, e.g. start 0.5 and end 2.0
                // give 1.5. A span within DefaultAngularEquality of zero, equal angles included,
                // means a whole ellipse, so a zero sweep never comes out.
                double s = Globals.FixAngle(mEndAngle - mStartAngle);
                return s <= Globals.DefaultAngularEquality ? Globals.TwoPI : s;
            }
        }

        bool IsFull
        {
            // Tolerance compare, so a sweep of 2π less rounding noise still counts as full.
            get { return Sweep >= Globals.TwoPI - Globals.DefaultAngularEquality; }
        }

        /// <summary>True for a whole ellipse (not an arc).</summary>
        public bool isClosed()
        {
            return IsFull;
        }

        public override Matrix ECSMatrix
        {
            get
            {
                // Order matters: rotating first makes the local x axis the major axis, the
                // extrusion then orients the plane, and the translation last puts the local origin
                // at Center, which is why EcsCenter is the origin.
                Matrix m = new Matrix();
                m.RotateZMatrix(mMajorAngle);
                m.ApplyECS2WCS(ExtrusionVector);
                m.TranslateMatrix(Center.x, Center.y, Center.z);
                return m;
            }
        }

        gPoint EcsCenter
        {
            // The local origin, because ECSMatrix translates it to Center.
            get { return new gPoint(); }
        }

        public override Box BoundingBox
        {
            get { return SampledBoundingBox(); }
        }
        #endregion

        #region geometry
        /// <summary>Makes MajorLength the longer axis (turning MajorAngle and the angles by a quarter when swapped).</summary>
        public void fixMajorMinorLength()
        {
            // Returns at once when the major axis is already the longer one or the axes are equal,
            // so repeated calls change nothing.
            if (mMinorLength <= mMajorLength) return;
            double t = mMajorLength;
            mMajorLength = mMinorLength;
            mMinorLength = t;
            // Turning the frame by +π/2 shifts every eccentric angle by −π/2 so the curve stays
            // put: old a=1, b=2, start 0 is point (1,0); the new a=2, b=1, start −π/2 gives local
            // (0,−1), which the turned frame maps back to (1,0).
            mMajorAngle = Globals.FixAngle(mMajorAngle + Globals.HALF_PI);
            mStartAngle = Globals.FixAngle(mStartAngle - Globals.HALF_PI);
            mEndAngle = Globals.FixAngle(mEndAngle - Globals.HALF_PI);
            // Fields are written directly, so no modify events or history entries are raised;
            // Invalidate is called instead.
            Invalidate();
        }

        gPoint EcsPointAt(double param)
        {
            return new gPoint(mMajorLength * Math.Cos(param), mMinorLength * Math.Sin(param), 0.0);
        }

        /// <summary>
        /// A whole ellipse starts at 0; an arc starts at StartAngle and ends at start plus Sweep,
        /// so the end can exceed 2π, e.g. start 5.5 with sweep 1.5 ends at 7.0.
        /// </summary>
        public override double getStartParam() { return IsFull ? 0.0 : mStartAngle; }

        public override double getEndParam() { return getStartParam() + Sweep; }

        public override gPoint getPointAtParam(double param)
        {
            return ECSMatrix.Transform(EcsPointAt(param));
        }

        public override double getParamAtPoint(gPoint pt)
        {
            // Maps the world point to local coordinates; atan2 on the coordinates divided by the
            // semi-axes recovers t exactly for a point on the ellipse, and a zero axis gives that
            // coordinate 0 instead of dividing by zero.
            gPoint p = ECSMatrix.GetInvertion().Transform(pt);
            double lx = p.x, ly = p.y;
            double t = Math.Atan2(mMinorLength == 0 ? 0 : ly / mMinorLength, mMajorLength == 0 ? 0 : lx / mMajorLength);
            // Re-expressed from the start parameter through FixAngle so it can be compared with
            // the getStartParam to getEndParam range used by Break and the sampling.
            return getStartParam() + Globals.FixAngle(t - getStartParam());
        }

        public override double getDistAtParam(double param)
        {
            // 64 equal parameter steps from the start to param, summed as chords in local
            // coordinates.
            gPoints pts = SamplesBetween(getStartParam(), param, 64);
            return pts.Length();
        }

        public override double getParamAtDist(double dist)
        {
            // Walks the same 256-resolution samples as Length and stops in the segment where the
            // running length reaches dist, interpolating the parameter linearly inside it.
            gPoints pts = GetSamplePoints(256, 0);
            double done = 0;
            for (int i = 0; i < pts.Count - 1; i++)
            {
                double l = pts[i].Distance3D(pts[i + 1]);
                if (done + l >= dist)
                    return getStartParam() + Sweep * (i + (l == 0 ? 0 : (dist - done) / l)) / (pts.Count - 1);
                done += l;
            }
            // A dist beyond the sampled length clamps to the end parameter.
            return getEndParam();
        }

        public override double Length()
        {
            // Sum of chords over the samples, so it comes out slightly below the true perimeter.
            return GetSamplePoints(256, 0).Length();
        }

        public override double Area()
        {
            // Exact πab for a whole ellipse; an arc uses the area of the sampled polygon, made
            // positive by Abs so the sample direction does not matter.
            if (IsFull) return Math.PI * mMajorLength * mMinorLength;
            return Math.Abs(GetSamplePoints(256, 0).Area());
        }

        public override bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            gPoint w = IsInECS ? ECSMatrix.Transform(pt) : pt;
            double param = getParamAtPoint(w);
            // The tolerance grows with the major length (1e-9 of it) so large ellipses are not
            // rejected over rounding; for a point off the curve the stretched-angle projection
            // only serves to measure a nonzero gap.
            return getPointAtParam(param).Distance3D(w) <= Math.Max(Globals.DefaultLinearEquality, mMajorLength * 1e-9);
        }

        public override gPoint getClosestPointTo(gPoint givenPoint)
        {
            gPoints pts = GetSamplePoints(256, 0);
            // Samples are moved to world space first because givenPoint and the result are world
            // points; accuracy is limited to the chords.
            ECSMatrix.Transform(pts);
            return ClosestOnSegments(pts, givenPoint);
        }

        public override double TestOffsetSide(gPoint pt)
        {
            gPoint p = ECSMatrix.GetInvertion().Transform(pt);
            // 1 when the point lies strictly inside the ellipse in its local frame, otherwise −1;
            // e.g. local (a/2, 0) gives 0.25, so 1.
            return Math.Pow(p.x / mMajorLength, 2) + Math.Pow(p.y / mMinorLength, 2) < 1 ? 1 : -1;
        }

        public override vdCurves getOffsetCurve(double offsetDist)
        {
            // An offset of an ellipse is not an ellipse, so it is taken from a world-space
            // polyline through the default-resolution samples.
            gPoints pts = GetSamplePoints(0, 0);
            ECSMatrix.Transform(pts);
            vdPolyline pl = new vdPolyline(Document, new Vertexes(pts));
            pl.MatchProperties(this, Document);
            return pl.getOffsetCurve(offsetDist);
        }

        gPoints SamplesBetween(double from, double to, int n)
        {
            gPoints pts = new gPoints(n + 1);
            // n+1 points including both ends, evenly spaced in parameter; the callers here pass n
            // of at least 8.
            for (int i = 0; i <= n; i++) pts.Add(EcsPointAt(from + (to - from) * i / n));
            return pts;
        }

        public override gPoints GetSamplePoints(int CurveResolution, double PixelSize)
        {
            // A resolution of 0 or less means 64 samples per full turn; an arc gets a proportional
            // share with a floor of 8, e.g. res 64 over a quarter arc gives 16 segments (17
            // points) and a 0.1 rad arc gives 8.
            int res = CurveResolution > 0 ? CurveResolution : 64;
            int n = Math.Max(8, (int)Math.Ceiling(res * Sweep / Globals.TwoPI));
            return SamplesBetween(getStartParam(), getEndParam(), n);
        }

        /// <summary>Removes the part between p1 and p2 (from p1 counterclockwise to p2 on a whole ellipse); an arc keeps its first part and newEntity gets the last.</summary>
        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            if (p1 == null || p2 == null) return false;
            // Both parameters are measured from the start parameter, so after sorting a lies
            // before b along an arc.
            double a = getParamAtPoint(p1), b = getParamAtPoint(p2);
            if (IsFull)
            {
                // On a whole ellipse the kept arc runs from p2 around to p1, which removes the
                // part from p1 to p2 in increasing parameter; these setters raise the usual
                // events.
                StartAngle = b;
                EndAngle = a;
                Update();
                return true;
            }
            if (a > b) { double t = a; a = b; b = t; }
            // Read before EndAngle changes, because getEndParam depends on it.
            double ea = getEndParam();
            vdEllipse second = new vdEllipse();
            second.SetUnRegisterDocument(Document);
            // MatchProperties copies this ellipse's angles, so the new arc's angles must be set
            // after it.
            second.MatchProperties(this, Document);
            second.StartAngle = b;
            second.EndAngle = ea;
            EndAngle = a;
            Update();
            // The remainder is returned and added to the owning collection only when it has
            // nonzero extent; otherwise the part after p2 is dropped and true is still returned.
            if (ea - b > Globals.DefaultAngularEquality)
            {
                newEntity = second;
                vdEntities owner = Owner as vdEntities;
                if (owner != null) owner.AddItem(second);
            }
            return true;
        }

        public override gPoints GetGripPoints()
        {
            // Rebuilt on each call; a handler of the grip event may supply its own points and skip
            // the default ones.
            mGipPoints = new gPoints();
            if (RaiseOnGetGripPoints(mGipPoints)) return mGipPoints;
            mGipPoints.Add(EcsCenter);
            // Indexes 1 to 4 are the axis ends at t = 0, π/2, π and 3π/2, so 1 and 3 lie on the
            // major axis and 2 and 4 on the minor; index 0 is the center.
            for (int i = 0; i < 4; i++) mGipPoints.Add(EcsPointAt(i * Globals.HALF_PI));
            ECSMatrix.Transform(mGipPoints);
            return mGipPoints;
        }

        public override int GetValidGripPointsItems() { return 5; }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            // When the center-grip helper reports the move handled, nothing else changes;
            // otherwise only the first index is used.
            if (MoveWholeAtCenterGrip(Indexes, dx, dy, dz)) return;
            gPoints g = GetGripPoints();
            int i = Indexes[0];
            // The new semi-axis is the plane distance from the center to the dragged grip, so
            // sideways drags also lengthen it: center (0,0), grip 1 at (10,0) moved by dy=5 gives
            // MajorLength √125 ≈ 11.18.
            double d = g[0].Distance2D(g[i] + new gPoint(dx, dy, dz));
            if (i == 1 || i == 3) MajorLength = d; else MinorLength = d;
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix()) return;
            // Axis ends are taken in world space and transformed before Center and the base
            // properties change, because ECSMatrix is rebuilt from those afterwards.
            gPoint major = mat.Transform(getPointAtParam(0));
            gPoint minor = mat.Transform(getPointAtParam(Globals.HALF_PI));
            // A negative determinant means a mirror, which reverses the direction of travel along
            // the curve.
            bool mirror = mat.Determinant() < 0;
            Center = mat.Transform(Center);
            base.Transformby(mat);
            // The new frame still carries the old MajorAngle, so the angle of the transformed
            // major end in it is a change added to MajorAngle, and distances from the local origin
            // give the new semi-axes.
            Matrix inv = ECSMatrix.GetInvertion();
            gPoint c = EcsCenter;
            gPoint ma = inv.Transform(major), mi = inv.Transform(minor);
            MajorAngle = Globals.FixAngle(mMajorAngle + c.GetAngle(ma));
            MajorLength = c.Distance2D(ma);
            MinorLength = c.Distance2D(mi);
            // Only arcs need the swap: mirroring maps t to −t, so start 0.5 and end 1.0 become
            // start FixAngle(−1.0) and end FixAngle(−0.5); the old start is saved because setting
            // StartAngle overwrites it.
            if (mirror && !IsFull)
            {
                double sa = mStartAngle;
                StartAngle = Globals.FixAngle(-mEndAngle);
                EndAngle = Globals.FixAngle(-sa);
            }
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            // Default-resolution samples moved to world space; for a whole ellipse the first and
            // last points coincide, since the samples run from 0 to 2π.
            gPoints pts = GetSamplePoints(0, 0);
            ECSMatrix.Transform(pts);
            vdPolyline pl = new vdPolyline(Document);
            pl.MatchProperties(this, Document);
            // Replaces the extrusion copied by MatchProperties, because the vertices are already
            // world coordinates.
            pl.ExtrusionVector = new Vector();
            pl.VertexList = new Vertexes(pts);
            ret.AddItem(pl);
            return ret;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // Remembers the count so the result tells whether this call added any snap points.
            int start = osnaps.Count;
            IvdRenderViewProperties rp = osnaps.RenderingObject as IvdRenderViewProperties;
            switch (mode)
            {
                case OsnapMode.CEN:
                    osnaps.AddItem(new OsnapPoint(EcsCenter, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    break;
                case OsnapMode.END:
                    // A whole ellipse has no end points, so only arcs give end snaps.
                    if (!IsFull)
                    {
                        osnaps.AddItem(new OsnapPoint(EcsPointAt(getStartParam()), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                        osnaps.AddItem(new OsnapPoint(EcsPointAt(getEndParam()), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    }
                    break;
                case OsnapMode.QUA:
                    // The four axis ends, added whatever the arc range.
                    for (int i = 0; i < 4; i++)
                        osnaps.AddItem(new OsnapPoint(EcsPointAt(i * Globals.HALF_PI), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    break;
                case OsnapMode.NEA:
                    // The pick point goes from view to local coordinates and then to world,
                    // because getClosestPointTo works in world space; hence this point is marked
                    // WCS.
                    if (pickPoi != null)
                        osnaps.AddItem(new OsnapPoint(getClosestPointTo(ECSMatrix.Transform(object2viewcs.GetInvertion().Transform(pickPoi))), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.WCS, this, rp));
                    break;
                case OsnapMode.PER:
                case OsnapMode.TANG:
                    if (LastPoi != null)
                    {
                        // the last point is in the view, as the cursor; TANG gives the points a line from it touches (those of the unit circle the ellipse
                        // is stretched from), PER the feet of the normals through it, where (l - P(t)).P'(t) changes sign
                        gPoint l = object2viewcs.GetInvertion().Transform(LastPoi);
                        // u is the distance of the last point in the stretched unit-circle space
                        // and ut its angle there; e.g. l = (2a, 0) gives u = 2 and ut = 0.
                        double a = mMajorLength, b = mMinorLength, u = Math.Sqrt(l.x * l.x / (a * a) + l.y * l.y / (b * b)), ut = Math.Atan2(l.y / b, l.x / a), step = Globals.TwoPI / 64;
                        // g(t) is (l − P(t))·P′(t) written out for P(t) = (a cos t, b sin t).
                        Func<double, double> g = t => -l.x * a * Math.Sin(t) + l.y * b * Math.Cos(t) + (a * a - b * b) * Math.Sin(t) * Math.Cos(t);
                        List<double> ts = new List<double>();
                        // Tangent lines exist only from outside (u > 1); the touch points are ut ±
                        // acos(1/u), so l = (2a, 0) touches at t = ±π/3, i.e. (a/2, ±b√3/2).
                        if (mode == OsnapMode.TANG && u > 1) ts.AddRange(new[] { ut + Math.Acos(1 / u), ut - Math.Acos(1 / u) });
                        for (int i = 0; mode == OsnapMode.PER && i < 64; i++)
                        {
                            double lo = i * step, hi = lo + step;
                            // Scans 64 equal intervals for a sign change; an interval ending
                            // exactly on a root is skipped so that root is found once, from the
                            // next interval whose g(lo) is zero.
                            if (g(lo) * g(hi) > 0 || g(hi) == 0) continue;
                            // Sixty halvings shrink an interval of about 0.098 far below double
                            // precision.
                            for (int k = 0; k < 60; k++) { double m = (lo + hi) / 2; if (g(lo) * g(m) <= 0) hi = m; else lo = m; }
                            ts.Add(lo);
                        }
                        // Keeps parameters lying within Sweep measured from StartAngle, unless the
                        // ellipse is whole.
                        foreach (double t in ts)
                            if (IsFull || Globals.FixAngle(t - mStartAngle) <= Sweep) osnaps.AddItem(new OsnapPoint(EcsPointAt(t), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    }
                    break;
            }
            return osnaps.Count > start;
        }

        public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            return IntersectLineOrSampled(pEntity, intersectOption, intPoints);
        }

        public override vdPolyface ToMesh(int CurveResolution)
        {
            return SampledMesh(CurveResolution, IsFull);
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            return DrawSampled(render, mHatchProperties);
        }
        #endregion

        #region properties copy and serialize
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Matching with itself returns at once.
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdEllipse from = _from as vdEllipse;
            // Other figure types receive only the base properties.
            if (from == null) return;
            // A new point keeps the two ellipses from sharing one Center object; fields are set
            // directly, without events or history, and the hatch is not copied.
            mCenter = new gPoint(from.Center);
            mMajorAngle = from.mMajorAngle;
            mMajorLength = from.mMajorLength;
            mMinorLength = from.mMinorLength;
            mStartAngle = from.mStartAngle;
            mEndAngle = from.mEndAngle;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Center, "Center");
            serializer.Serialize(mMajorAngle, "MajorAngle");
            serializer.Serialize(mMajorLength, "MajorLength");
            serializer.Serialize(mMinorLength, "MinorLength");
            serializer.Serialize(mStartAngle, "StartAngle");
            serializer.Serialize(mEndAngle, "EndAngle");
            // The hatch is written only when it fills something, so a null or fill-mode-none hatch
            // leaves HatchProperties as it was on reading back.
            if (mHatchProperties != null && mHatchProperties.FillMode != VdConstFill.VdFillModeNone)
                serializer.Serialize(mHatchProperties, "HatchProperties");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets each field first; fields read here are assigned directly,
            // without events or history.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Center": mCenter = (gPoint)value; return true;
                case "MajorAngle": mMajorAngle = (double)value; return true;
                case "MajorLength": mMajorLength = (double)value; return true;
                case "MinorLength": mMinorLength = (double)value; return true;
                case "StartAngle": mStartAngle = (double)value; return true;
                case "EndAngle": mEndAngle = (double)value; return true;
                // Restores the owner link just as the HatchProperties setter does.
                case "HatchProperties": mHatchProperties = (vdHatchProperties)value; if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this); return true;
            }
            // Unknown names return false for the caller to handle.
            return false;
        }

        public override int GetCompareHash()
        {
            // Combines type, center, both lengths and MajorAngle, with doubles rounded to
            // CompareDecimalPrecision so tiny differences hash alike; start and end angles are
            // left out, so arcs differing only there share a hash.
            int hash = 17;
            hash = hash * 23 + GetType().GetHashCode();
            hash = hash * 23 + Globals.GetCompareHash(Center);
            hash = hash * 23 + Math.Round(mMajorLength, Globals.CompareDecimalPrecision).GetHashCode();
            hash = hash * 23 + Math.Round(mMinorLength, Globals.CompareDecimalPrecision).GetHashCode();
            hash = hash * 23 + Math.Round(mMajorAngle, Globals.CompareDecimalPrecision).GetHashCode();
            return hash;
        }
        #endregion
    }
}
