/*
 * Models a circle stored as a world-space centre and a radius, with its geometry worked in its
 * entity coordinate system. There ECSMatrix puts the centre at the origin, so EcsCenter is the
 * origin and results are mapped back to world space through ECSMatrix. Parameters are angles from
 * 0 to 2PI, so distance along the curve is radius times angle. The Center, Radius and
 * HatchProperties setters raise a before-modify event that can cancel the change, record history,
 * then raise an after-modify event. Drawing, meshing and intersection go through base helpers that
 * work on sampled points.
 */
using System;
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
    /// A circle of Radius around Center in the plane of its ECS. Its parameter is the angle, 0 to 2PI.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdCircle))]
    [Guid("0C6E2F3A-8B71-4D3E-A9C5-27F1E4B6D803")]
    public class vdCircle : vdCurve, IvdCircle
    {
        gPoint mCenter;
        double mRadius;
        /// <summary>
        /// Optional fill of the circle; it is passed to drawing and written to files only when its
        /// fill mode is not none.
        /// </summary>
        vdHatchProperties mHatchProperties;

        public vdCircle() { }

        public vdCircle(vdDocument doc) : this()
        {
            // Registers the document without adding the circle to it, then applies the document's
            // default properties.
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public vdCircle(vdDocument doc, gPoint center, double radius) : this(doc)
        {
            mCenter = new gPoint(center);
            mRadius = radius;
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
                // A value equal within the default point tolerance is ignored, so no event or
                // history entry is produced.
                if (Center.AreEqual(value, Globals.DefaultPointEquality)) return;
                if (!RaiseOnBeforeModify("Center", value)) return;
                AddHistory("Center", value);
                Center.CopyFrom(value);
                RaiseOnAfterModify("Center");
            }
        }

        public double Radius
        {
            get { return mRadius; }
            set
            {
                // Only an exact change goes on; equal radii raise no events.
                if (mRadius == value) return;
                if (!RaiseOnBeforeModify("Radius", value)) return;
                AddHistory("Radius", value);
                mRadius = value;
                RaiseOnAfterModify("Radius");
            }
        }

        public vdHatchProperties HatchProperties
        {
            get { return mHatchProperties; }
            set
            {
                if (!RaiseOnBeforeModify("HatchProperties", value)) return;
                AddHistory("HatchProperties", value);
                mHatchProperties = value;
                // The hatch is told this circle owns it; a null value clears the fill.
                if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this);
                RaiseOnAfterModify("HatchProperties");
            }
        }

        public override Matrix ECSMatrix
        {
            get
            {
                Matrix m = new Matrix();
                // Rotates into the plane of the extrusion vector and then moves to Center, so the
                // ECS origin is the circle's centre.
                m.ApplyECS2WCS(ExtrusionVector);
                m.TranslateMatrix(Center.x, Center.y, Center.z);
                return m;
            }
        }

        gPoint EcsCenter
        {
            // The centre is always the ECS origin because ECSMatrix already carries the
            // translation to Center.
            get { return new gPoint(); }
        }

        public override Box BoundingBox
        {
            get
            {
                // The cached box is filled only while it is empty, under a lock so two threads do
                // not add points to it at once.
                lock (this)
                {
                    if (mBoundBox.IsEmpty)
                    {
                        gPoint c = EcsCenter;
                        mBoundBox.AddPoint(new gPoint(c.x - mRadius, c.y - mRadius, c.z));
                        mBoundBox.AddPoint(new gPoint(c.x + mRadius, c.y + mRadius, c.z));
                        // Widens by half the larger of pen width and linetype height, so thick or
                        // patterned lines stay inside the box; e.g. pen 0.4 and linetype 1.0 widen
                        // by 0.5.
                        mBoundBox.AddWidth(Math.Max(PenWidth, CurrentLinetypeHeight()) / 2.0);
                        mBoundBox.ExpandBy(Thickness);
                        mBoundBox.TransformBy(ECSMatrix);
                    }
                    return mBoundBox;
                }
            }
        }
        #endregion

        #region geometry
        public override double getStartParam() { return 0.0; }

        public override double getEndParam() { return Globals.TwoPI; }

        public override gPoint getPointAtParam(double param)
        {
            // Polar from the origin gives (r·cos p, r·sin p) in ECS; e.g. radius 2 at PI/2 gives
            // (0, 2) before the transform.
            return ECSMatrix.Transform(EcsCenter.Polar(param, mRadius));
        }

        public override double getParamAtPoint(gPoint pt)
        {
            // The point is brought into ECS so its angle is measured around the origin; FixAngle
            // keeps the result in the 0 to 2PI parameter range.
            gPoint p = ECSMatrix.GetInvertion().Transform(pt);
            return Globals.FixAngle(EcsCenter.GetAngle(p));
        }

        /// <summary>
        /// Arc length equals radius times angle; e.g. radius 3 at PI gives about 9.42.
        /// </summary>
        public override double getDistAtParam(double param) { return mRadius * param; }

        /// <summary>
        /// A zero radius returns 0 instead of dividing by zero.
        /// </summary>
        public override double getParamAtDist(double dist) { return mRadius == 0 ? 0 : dist / mRadius; }

        public override double Length() { return Globals.TwoPI * mRadius; }

        public override double Area() { return Math.PI * mRadius * mRadius; }

        public override bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            gPoint p = IsInECS ? pt : ECSMatrix.GetInvertion().Transform(pt);
            // Only the 2D distance in ECS is checked, so a point off the plane but at the right
            // distance in plan still counts as on the circle.
            return Globals.AreEqual(EcsCenter.Distance2D(p), mRadius, Globals.DefaultLinearEquality);
        }

        public override gPoint getClosestPointTo(gPoint givenPoint)
        {
            // The closest point is the one on the circle at the same angle as the given point.
            return getPointAtParam(getParamAtPoint(givenPoint));
        }

        public override double TestOffsetSide(gPoint pt)
        {
            // Returns 1 for a point inside the circle and -1 for one on or outside it.
            return EcsCenter.Distance2D(ECSMatrix.GetInvertion().Transform(pt)) < mRadius ? 1 : -1;
        }

        public override gPoints GetSamplePoints(int CurveResolution, double PixelSize)
        {
            // The resolution falls back to 64 when not positive, and never drops below 8; e.g. 4
            // gives 8 segments and 9 points, the last repeating the first to close the loop.
            int n = Math.Max(8, CurveResolution > 0 ? CurveResolution : 64);
            gPoints pts = new gPoints(n + 1);
            gPoint c = EcsCenter;
            for (int i = 0; i < n; i++) pts.Add(c.Polar(Globals.TwoPI * i / n, mRadius));
            pts.Add(new gPoint(pts[0]));
            return pts;
        }

        /// <summary>Removes the part from p1 counterclockwise to p2: the circle is replaced by the arc that remains (newEntity).</summary>
        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            if (p1 == null || p2 == null) return false;
            // Both picks are turned into angles; equal angles leave no part to remove, so nothing
            // happens.
            double a = getParamAtPoint(p1), b = getParamAtPoint(p2);
            if (Globals.AreEqualAngle(a, b, Globals.DefaultAngularEquality)) return false;
            vdArc arc = new vdArc();
            arc.SetUnRegisterDocument(Document);
            arc.MatchProperties(this, Document);
            arc.Center = Center;
            arc.Radius = mRadius;
            // The remaining arc runs from p2 round to p1; e.g. picks at 0 and PI/2 leave the arc
            // from PI/2 to 2PI.
            arc.StartAngle = b;
            arc.EndAngle = a;
            newEntity = arc;
            // The arc joins the circle's owning entity list if there is one, and the circle itself
            // is marked deleted.
            vdEntities owner = Owner as vdEntities;
            if (owner != null) owner.AddItem(arc);
            Deleted = true;
            return true;
        }

        public vdPolyline AsPolyline()
        {
            vdPolyline pl = new vdPolyline(Document);
            pl.MatchProperties(this, Document);
            Vertexes v = new Vertexes();
            // Two half circles: bulge 1.0 on each vertex makes a semicircle to the next vertex,
            // and the closing vertex has no bulge.
            v.Add(new Vertex(Center.Polar(0, mRadius), 1.0));
            v.Add(new Vertex(Center.Polar(Math.PI, mRadius), 1.0));
            v.Add(new Vertex(Center.Polar(0, mRadius), 0.0));
            pl.VertexList = v;
            pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
            return pl;
        }

        public vdEllipse AsEllipse()
        {
            vdEllipse e = new vdEllipse(Document);
            e.MatchProperties(this, Document);
            e.Center = Center;
            // Equal major and minor lengths make the ellipse trace the same circle.
            e.MajorLength = mRadius;
            e.MinorLength = mRadius;
            return e;
        }

        public override gPoints GetGripPoints()
        {
            mGipPoints = new gPoints();
            // An event handler can supply the grips and stop the default ones.
            if (RaiseOnGetGripPoints(mGipPoints)) return mGipPoints;
            gPoint c = EcsCenter;
            mGipPoints.Add(c);
            // Grip 0 is the centre and grips 1 to 4 are the quadrant points at 0, 90, 180 and 270
            // degrees, which is why five grips are valid.
            for (int i = 0; i < 4; i++) mGipPoints.Add(c.Polar(i * Globals.HALF_PI, mRadius));
            ECSMatrix.Transform(mGipPoints);
            return mGipPoints;
        }

        public override int GetValidGripPointsItems() { return 5; }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            // Moving the centre grip is handed to the base; any other grip changes only the
            // radius.
            if (MoveWholeAtCenterGrip(Indexes, dx, dy, dz)) return;
            gPoints g = GetGripPoints();
            // The new radius is the plan distance from the centre grip to the moved grip; e.g.
            // grip at (5,0), centre at origin, moved by dx = 1 gives radius 6.
            Radius = g[0].Distance2D(g[Indexes[0]] + new gPoint(dx, dy, dz));
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            // An identity matrix would change nothing, so it returns early.
            if (mat.IsUnitMatrix()) return;
            Center = mat.Transform(Center);
            // The radius is scaled by the absolute XY scale, so a mirroring matrix does not make
            // it negative.
            Radius = mRadius * Math.Abs(mat.Properties.GetScaleXY());
            base.Transformby(mat);
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            ret.AddItem(AsPolyline());
            return ret;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // The count before adding lets the return value tell whether this circle added any
            // snap point.
            int start = osnaps.Count;
            IvdRenderViewProperties rp = osnaps.RenderingObject as IvdRenderViewProperties;
            gPoint c = EcsCenter;
            switch (mode)
            {
                case OsnapMode.CEN:
                    osnaps.AddItem(new OsnapPoint(c, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    break;
                case OsnapMode.QUA:
                    for (int i = 0; i < 4; i++)
                        osnaps.AddItem(new OsnapPoint(c.Polar(i * Globals.HALF_PI, mRadius), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    break;
                case OsnapMode.NEA:
                    if (pickPoi != null)
                        osnaps.AddItem(new OsnapPoint(getClosestPointTo(ECSMatrix.Transform(object2viewcs.GetInvertion().Transform(pickPoi))), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.WCS, this, rp));
                    break;
                case OsnapMode.PER:
                case OsnapMode.TANG:
                    if (LastPoi != null)
                        foreach (double a in PerTangAngles(mode, c, mRadius, object2viewcs.GetInvertion().Transform(LastPoi)))
                            osnaps.AddItem(new OsnapPoint(c.Polar(a, mRadius), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                    break;
            }
            return osnaps.Count > start;
        }

        /// <summary>The angles from the centre c of the PER points (the ends of the diameter through the last point l, which is in the view
        /// as the cursor) or of the TANG points (where a line from l touches) of a circle of radius r.</summary>
        internal static double[] PerTangAngles(OsnapMode mode, gPoint c, double r, gPoint l)
        {
            // PER gives the two ends of the diameter through l. TANG needs l outside the circle:
            // e.g. r = 1, l at (2,0) gives acos(0.5) = PI/3, so tangent angles ±60°; for l on or
            // inside the circle the result is empty.
            double d = c.Distance2D(l), a = c.GetAngle(l);
            return mode == OsnapMode.PER ? new[] { a, a + Math.PI } : d > r ? new[] { a + Math.Acos(r / d), a - Math.Acos(r / d) } : new double[0];
        }

        public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            return IntersectLineOrSampled(pEntity, intersectOption, intPoints);
        }

        public override vdCurves getOffsetCurve(double offsetDist)
        {
            vdCurves ret = new vdCurves();
            // An inward offset reaching the centre leaves no circle; e.g. radius 5 with offset 2
            // gives radius 3, offset 5 gives an empty list.
            if (mRadius - offsetDist <= 0) return ret;
            vdCircle c = new vdCircle(Document);
            c.MatchProperties(this, Document);
            c.Radius = mRadius - offsetDist;
            ret.AddItem(c);
            return ret;
        }

        public override vdPolyface ToMesh(int CurveResolution)
        {
            return SampledMesh(CurveResolution, true);
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            return DrawSampled(render, mHatchProperties);
        }
        #endregion

        #region properties copy and serialize
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying onto itself is skipped.
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdCircle from = _from as vdCircle;
            if (from == null) return;
            // The centre gets a new point object rather than sharing the source's point.
            mCenter = new gPoint(from.Center);
            mRadius = from.mRadius;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Center, "Center");
            serializer.Serialize(mRadius, "Radius");
            if (mHatchProperties != null && mHatchProperties.FillMode != VdConstFill.VdFillModeNone)
                serializer.Serialize(mHatchProperties, "HatchProperties");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                // The centre and radius are assigned to the fields directly, so loading raises no
                // events and records no history.
                case "Center": mCenter = (gPoint)value; return true;
                case "Radius": mRadius = (double)value; return true;
                // Restores the owner link of a loaded hatch, as the HatchProperties setter does.
                case "HatchProperties": mHatchProperties = (vdHatchProperties)value; if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this); return true;
            }
            return false;
        }

        public override int GetCompareHash()
        {
            // Only type, centre and radius count, not the base hash, so circles with the same
            // geometry hash alike.
            int hash = 17;
            hash = hash * 23 + GetType().GetHashCode();
            hash = hash * 23 + Globals.GetCompareHash(Center);
            // Rounding to CompareDecimalPrecision lets radii that differ only by float noise give
            // the same hash.
            hash = hash * 23 + Math.Round(mRadius, Globals.CompareDecimalPrecision).GetHashCode();
            return hash;
        }
        #endregion
    }
}
