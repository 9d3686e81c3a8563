/*
 * Represents a circular arc stored as center, radius and start and end angles, the angles measured
 * in its own coordinate system (ECS), which ECSMatrix orients by ExtrusionVector and centers on
 * Center. Geometry is worked out in the ECS around the origin (EcsCenter) and taken to world
 * coordinates through ECSMatrix, or back through its inverse. SweepAngle turns the two stored
 * angles into a counterclockwise span, and the parameter of a point is its angle, running from
 * StartAngle to StartAngle plus SweepAngle. Property setters raise modify events and record
 * history, while MatchProperties, DeSerialize and FromBulge write the fields directly.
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
    /// A circular arc counterclockwise from StartAngle to EndAngle (radians, in its ECS) around Center.
    /// Its parameter is the angle.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdArc))]
    [Guid("B5B3C4E2-6A0D-4E0F-8F7E-1D2C3B4A5F61")]
    public class vdArc : vdCurve, IvdArc, IvdFillet
    {
        gPoint mCenter;
        double mRadius;
        double mStartAngle;
        double mEndAngle;
        /// <summary>
        /// Optional fill; serialized only when its fill mode is not none.
        /// </summary>
        vdHatchProperties mHatchProperties;

        public vdArc() { }

        public vdArc(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public vdArc(vdDocument doc, gPoint center, double radius, double startAngle, double endAngle) : this(doc)
        {
            // The center is copied; the angles are taken as given, in radians.
            mCenter = new gPoint(center);
            mRadius = radius;
            mStartAngle = startAngle;
            mEndAngle = endAngle;
        }

        /// <summary>The arc of a polyline segment from p1 to p2 with the bulge (tan of a quarter of the included angle).</summary>
        internal static vdArc FromBulge(gPoint p1, gPoint p2, double bulge)
        {
            // d is the chord length; with bulge b the center lies d/2·(1 − b²)/(2b) from the chord
            // midpoint, along the perpendicular to the left of p1→p2. For p1 (0,0), p2 (2,0) and b
            // = 1 that distance is 0, giving center (1,0) and radius 1.
            double d = p1.Distance2D(p2);
            gPoint mid = gPoint.MidPoint(p1, p2);
            double ang = p1.GetAngle(p2) + Globals.HALF_PI;
            gPoint c = mid.Polar(ang, d / 2.0 * (1.0 - bulge * bulge) / (2.0 * bulge));
            // The center takes p1's height, and the arc is built without a document.
            c.z = p1.z;
            vdArc a = new vdArc();
            a.mCenter = c;
            a.mRadius = c.Distance2D(p1);
            // A positive bulge runs counterclockwise from p1 to p2; for a negative one the angles
            // are swapped so the stored arc still runs counterclockwise, from p2 to p1.
            a.mStartAngle = bulge > 0 ? c.GetAngle(p1) : c.GetAngle(p2);
            a.mEndAngle = bulge > 0 ? c.GetAngle(p2) : c.GetAngle(p1);
            return a;
        }

        /// <summary>The arc as two polyline vertexes (start with its bulge, end).</summary>
        internal Vertexes AsVertexes()
        {
            Vertexes v = new Vertexes();
            // The bulge is tan of a quarter of the sweep: a half circle gives tan(π/4) = 1.
            v.Add(new Vertex(getStartPoint(), Math.Tan(SweepAngle / 4.0)));
            v.Add(getEndPoint());
            return v;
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
                // A value equal to the current center within tolerance is ignored; otherwise the
                // existing point is updated in place with CopyFrom rather than replaced.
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
                // Exact equality returns early, so an unchanged radius raises no event and records
                // no history.
                if (mRadius == value) return;
                if (!RaiseOnBeforeModify("Radius", value)) return;
                AddHistory("Radius", value);
                mRadius = value;
                RaiseOnAfterModify("Radius");
            }
        }

        public double StartAngle
        {
            get { return mStartAngle; }
            set
            {
                if (mStartAngle == value) return;
                if (!RaiseOnBeforeModify("StartAngle", value)) return;
                AddHistory("StartAngle", value);
                mStartAngle = value;
                RaiseOnAfterModify("StartAngle");
            }
        }

        public double EndAngle
        {
            get { return mEndAngle; }
            set
            {
                if (mEndAngle == value) return;
                if (!RaiseOnBeforeModify("EndAngle", value)) return;
                AddHistory("EndAngle", value);
                mEndAngle = value;
                RaiseOnAfterModify("EndAngle");
            }
        }

        /// <summary>The included angle, in (0, 2PI].</summary>
        public double SweepAngle
        {
            get
            {
                // The difference end minus start is folded by FixAngle; a result within angular
                // tolerance of zero counts as a full turn, so equal start and end angles, such as
                // 1 and 1, give 2π.
                double s = Globals.FixAngle(mEndAngle - mStartAngle);
                return s <= Globals.DefaultAngularEquality ? Globals.TwoPI : s;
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
                // The new hatch properties are tied to this arc as owner before the after-modify
                // event fires.
                if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this);
                RaiseOnAfterModify("HatchProperties");
            }
        }

        public override Matrix ECSMatrix
        {
            get
            {
                // The matrix maps ECS to WCS by orienting to the extrusion, then moving the origin
                // to Center, which is why the center in the ECS is the origin.
                Matrix m = new Matrix();
                m.ApplyECS2WCS(ExtrusionVector);
                m.TranslateMatrix(Center.x, Center.y, Center.z);
                return m;
            }
        }

        /// <summary>The center in the ECS.</summary>
        gPoint EcsCenter
        {
            // Always the origin, because ECSMatrix already carries the translation to Center; a
            // fresh point is returned on each call.
            get { return new gPoint(); }
        }

        public override Box BoundingBox
        {
            get { return SampledBoundingBox(); }
        }
        #endregion

        #region geometry
        public override double getStartParam() { return mStartAngle; }

        /// <summary>
        /// Start plus sweep, so the end parameter is above the start even when EndAngle is
        /// numerically smaller: start 3π/2 and end π/2 give sweep π and end parameter 5π/2.
        /// </summary>
        public override double getEndParam() { return mStartAngle + SweepAngle; }

        public override gPoint getPointAtParam(double param)
        {
            // The point at angle param on the ECS circle, mapped to world coordinates.
            return ECSMatrix.Transform(EcsCenter.Polar(param, mRadius));
        }

        public override double getParamAtPoint(gPoint pt)
        {
            gPoint p = ECSMatrix.GetInvertion().Transform(pt);
            // The point is taken into the ECS so the angle is measured in the arc's plane; folding
            // it relative to the start places the result at or after StartAngle.
            double a = Globals.FixAngle(EcsCenter.GetAngle(p) - mStartAngle);
            return mStartAngle + a;
        }

        public override double getDistAtParam(double param)
        {
            // Arc length is radius times angle: radius 2 and a param π/2 past the start give π.
            return mRadius * (param - mStartAngle);
        }

        public override double getParamAtDist(double dist)
        {
            // A zero radius maps every distance to the start.
            return mRadius == 0 ? mStartAngle : mStartAngle + dist / mRadius;
        }

        public override double Length()
        {
            return mRadius * SweepAngle;
        }

        /// <summary>The area of the circular segment between the arc and its chord.</summary>
        public override double Area()
        {
            double s = SweepAngle;
            // Segment area ½r²(s − sin s): r = 1 and s = π give π/2, half the disk.
            return 0.5 * mRadius * mRadius * (s - Math.Sin(s));
        }

        public override bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            gPoint p = IsInECS ? pt : ECSMatrix.GetInvertion().Transform(pt);
            gPoint c = EcsCenter;
            // A point off the circle by more than the linear tolerance fails before the angle is
            // checked; the angle past the start must then lie within the sweep, allowing for
            // angular tolerance.
            if (!Globals.AreEqual(c.Distance2D(p), mRadius, Globals.DefaultLinearEquality)) return false;
            return Globals.FixAngle(c.GetAngle(p) - mStartAngle) <= SweepAngle + Globals.DefaultAngularEquality;
        }

        public override gPoint getClosestPointTo(gPoint givenPoint)
        {
            gPoint p = ECSMatrix.GetInvertion().Transform(givenPoint);
            gPoint c = EcsCenter;
            // a is the angle past the start. Outside the sweep, the nearer end is picked by angle:
            // with start 0, sweep π/2 and a point at angle π, a − sweep = π/2 is less than 2π − a
            // = π, so the end point is returned.
            double a = Globals.FixAngle(c.GetAngle(p) - mStartAngle);
            if (a > SweepAngle)
                return a - SweepAngle < Globals.TwoPI - a ? getEndPoint() : getStartPoint();
            return getPointAtParam(mStartAngle + a);
        }

        public override double TestOffsetSide(gPoint pt)
        {
            // 1 for points strictly inside the circle, −1 otherwise.
            return EcsCenter.Distance2D(ECSMatrix.GetInvertion().Transform(pt)) < mRadius ? 1 : -1;
        }

        public override gPoints GetSamplePoints(int CurveResolution, double PixelSize)
        {
            // The resolution defaults to 64 segments per full turn, with at least 4 segments: a
            // sweep of π at 64 gives 32 segments and 33 points. The points stay in ECS.
            int res = CurveResolution > 0 ? CurveResolution : 64;
            int n = Math.Max(4, (int)Math.Ceiling(res * SweepAngle / Globals.TwoPI));
            gPoints pts = new gPoints(n + 1);
            gPoint c = EcsCenter;
            for (int i = 0; i <= n; i++) pts.Add(c.Polar(mStartAngle + SweepAngle * i / n, mRadius));
            return pts;
        }

        /// <summary>Removes the part between p1 and p2: this keeps the first part and newEntity gets the last.</summary>
        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            if (p1 == null || p2 == null) return false;
            // Both picks are first moved onto the arc and turned into angles, then ordered so that
            // a ≤ b.
            double a = getParamAtPoint(getClosestPointTo(p1)), b = getParamAtPoint(getClosestPointTo(p2));
            if (a > b) { double t = a; a = b; b = t; }
            double ea = mStartAngle + SweepAngle;
            // The part from b to the old end is a copy of this arc with new angles; this arc is
            // cut to end at a.
            vdArc second = new vdArc();
            second.SetUnRegisterDocument(Document);
            second.MatchProperties(this, Document);
            second.StartAngle = b;
            second.EndAngle = ea;
            EndAngle = a;
            Update();
            // The second part is returned and added to the same entity list only when it spans
            // more than the angular tolerance.
            if (ea - b > Globals.DefaultAngularEquality)
            {
                newEntity = second;
                vdEntities owner = Owner as vdEntities;
                if (owner != null) owner.AddItem(second);
            }
            // When the first part is empty, as in a break from the start, this arc is marked
            // deleted, yet the call still reports success.
            if (a - mStartAngle <= Globals.DefaultAngularEquality) Deleted = true;
            return true;
        }

        /// <summary>
        /// Rounds the corner with a line (the line's Fillet, which trims both) or with an arc in the
        /// same plane; the picked points keep their curves' sides. False when no arc fits.
        /// </summary>
        public bool Fillet(double Radius, ref vdCurve withObject, gPoint pointOnThis, gPoint pointOnWithObject, out vdArc arc)
        {
            arc = null;
            vdCurve me = this;
            // The line case is handed to the line's Fillet, with the two curves and picked points
            // swapped.
            if (withObject is vdLine) return ((vdLine)withObject).Fillet(Radius, ref me, pointOnWithObject, pointOnThis, out arc);
            vdArc other = withObject as vdArc;
            // Only another arc with the same extrusion can be filleted here.
            if (other == null || !other.ExtrusionVector.Equals(ExtrusionVector, Globals.DefaultPointEquality)) return false;
            Matrix mat = ECSMatrix.GetInvertion();
            // The other center is taken into this arc's ECS; a nonzero height there means the arcs
            // lie in different planes.
            gPoint c2 = mat.Transform(other.Center);
            if (!Globals.AreEqual(c2.z, 0, Globals.DefaultPointEquality)) return false;//not on same plane
            double sa1 = mStartAngle, ea1 = mEndAngle, sa2 = other.StartAngle, ea2 = other.EndAngle, r, sa, ea;
            gPoint center;
            // The solver trims both angle pairs in place and gives the rounding arc in this ECS;
            // the trimmed angles are then written through the setters.
            if (!Geometry.Fillet.FilletArcArc(Radius, EcsCenter, mRadius, ref sa1, ref ea1, c2, other.Radius, ref sa2, ref ea2,
                mat.Transform(pointOnThis), mat.Transform(pointOnWithObject), out center, out r, out sa, out ea)) return false;
            StartAngle = sa1; EndAngle = ea1; Update();
            other.StartAngle = sa2; other.EndAngle = ea2; other.Update();
            // A zero radius yields no rounding arc; the two arcs are only trimmed to meet.
            if (r != 0)
            {
                arc = new vdArc();
                arc.SetUnRegisterDocument(Document);
                // The new arc copies the other arc's properties, and its center is taken from this
                // ECS to world coordinates.
                arc.MatchProperties(other, null);
                arc.Center = ECSMatrix.Transform(center);
                arc.Radius = r;
                arc.StartAngle = sa;
                arc.EndAngle = ea;
                arc.ExtrusionVector = ExtrusionVector;
                arc.Update();
            }
            return true;
        }

        public vdEllipse AsEllipse()
        {
            vdEllipse e = new vdEllipse(Document);
            e.MatchProperties(this, Document);
            e.Center = Center;
            // Equal major and minor lengths with major angle 0 reproduce the circle, so the arc's
            // angles carry over unchanged.
            e.MajorLength = mRadius;
            e.MinorLength = mRadius;
            e.MajorAngle = 0;
            e.StartAngle = mStartAngle;
            e.EndAngle = mEndAngle;
            return e;
        }

        public vdPolyline AsPolyline()
        {
            vdPolyline pl = new vdPolyline(Document);
            pl.MatchProperties(this, Document);
            pl.VertexList = AsVertexes();
            return pl;
        }

        public override gPoints GetGripPoints()
        {
            // Grips are 0 center, 1 start, 2 end and 3 middle of the sweep, built in ECS and then
            // moved to world together. A handler returning true supplies its own grips.
            mGipPoints = new gPoints();
            if (RaiseOnGetGripPoints(mGipPoints)) return mGipPoints;
            gPoint c = EcsCenter;
            mGipPoints.Add(c);
            mGipPoints.Add(c.Polar(mStartAngle, mRadius));
            mGipPoints.Add(c.Polar(mStartAngle + SweepAngle, mRadius));
            mGipPoints.Add(c.Polar(mStartAngle + SweepAngle / 2.0, mRadius));
            ECSMatrix.Transform(mGipPoints);
            return mGipPoints;
        }

        public override int GetValidGripPointsItems()
        {
            return 4;
        }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            // World grip positions are captured before the move so each index moves from where it
            // was.
            gPoints g = GetGripPoints();
            gPoint d = new gPoint(dx, dy, dz);
            // When MoveWholeAtCenterGrip handles the move, nothing else changes here.
            if (MoveWholeAtCenterGrip(Indexes, dx, dy, dz)) return;
            gPoint c = EcsCenter;
            Matrix inv = ECSMatrix.GetInvertion();
            foreach (int i in Indexes)
            {
                // The start and end grips set the angle of the moved point as seen from the center
                // in ECS; the middle grip sets the radius to its distance from the center, leaving
                // the angles unchanged.
                if (i == 1) StartAngle = c.GetAngle(inv.Transform(g[1] + d));
                else if (i == 2) EndAngle = c.GetAngle(inv.Transform(g[2] + d));
                else if (i == 3) Radius = c.Distance2D(inv.Transform(g[3] + d));
            }
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix()) return;
            // The end points are taken before any change, so their transformed positions define
            // the new angles.
            gPoint sp = getStartPoint(), ep = getEndPoint();
            // A negative determinant mirrors and reverses the direction of travel, so start and
            // end are swapped to keep the arc counterclockwise.
            bool mirror = mat.Determinant() < 0;
            Center = mat.Transform(Center);
            // The radius scales by the absolute XY scale of the matrix.
            Radius = mRadius * Math.Abs(mat.Properties.GetScaleXY());
            base.Transformby(mat);
            // The inverse is taken after base.Transformby so the angles are measured in the ECS as
            // it stands after the transform.
            Matrix inv = ECSMatrix.GetInvertion();
            gPoint c = EcsCenter;
            double sa = c.GetAngle(inv.Transform(mat.Transform(sp)));
            double ea = c.GetAngle(inv.Transform(mat.Transform(ep)));
            StartAngle = mirror ? ea : sa;
            EndAngle = mirror ? sa : ea;
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            ret.AddItem(AsPolyline());
            return ret;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            int start = osnaps.Count;
            IvdRenderViewProperties rp = osnaps.RenderingObject as IvdRenderViewProperties;
            gPoint c = EcsCenter;
            Action<gPoint> add = p => osnaps.AddItem(new OsnapPoint(p, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
            switch (mode)
            {
                case OsnapMode.END:
                    add(c.Polar(mStartAngle, mRadius));
                    add(c.Polar(mStartAngle + SweepAngle, mRadius));
                    break;
                case OsnapMode.MID:
                    add(c.Polar(mStartAngle + SweepAngle / 2.0, mRadius));
                    break;
                case OsnapMode.CEN:
                    add(c);
                    break;
                case OsnapMode.QUA:
                    for (int i = 0; i < 4; i++)
                        if (Globals.FixAngle(i * Globals.HALF_PI - mStartAngle) <= SweepAngle) add(c.Polar(i * Globals.HALF_PI, mRadius));
                    break;
                case OsnapMode.NEA:
                    if (pickPoi != null)
                    {
                        // The pick point goes from view to world before the nearest arc point is
                        // found, and that point is added as a world coordinate.
                        gPoint p = getClosestPointTo(ECSMatrix.Transform(object2viewcs.GetInvertion().Transform(pickPoi)));
                        if (p != null) osnaps.AddItem(new OsnapPoint(p, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.WCS, this, rp));
                    }
                    break;
                case OsnapMode.PER:
                case OsnapMode.TANG:
                    if (LastPoi != null)
                        foreach (double a in vdCircle.PerTangAngles(mode, c, mRadius, object2viewcs.GetInvertion().Transform(LastPoi)))
                            if (Globals.FixAngle(a - mStartAngle) <= SweepAngle) add(c.Polar(a, mRadius));
                    break;
            }
            return osnaps.Count > start;
        }

        public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            return IntersectLineOrSampled(pEntity, intersectOption, intPoints);
        }

        public override vdCurves getOffsetCurve(double offsetDist)
        {
            vdCurves ret = new vdCurves();
            // A positive offset shrinks the radius: radius 5 with offset 2 gives 3, and an offset
            // of 5 or more gives an empty result.
            if (mRadius - offsetDist <= 0) return ret;
            vdArc a = new vdArc(Document);
            a.MatchProperties(this, Document);
            a.Radius = mRadius - offsetDist;
            ret.AddItem(a);
            return ret;
        }

        public override vdPolyface ToMesh(int CurveResolution)
        {
            return SampledMesh(CurveResolution, false);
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
            vdArc from = _from as vdArc;
            if (from == null) return;
            mCenter = new gPoint(from.Center);
            mRadius = from.mRadius;
            mStartAngle = from.mStartAngle;
            mEndAngle = from.mEndAngle;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Center, "Center");
            serializer.Serialize(mRadius, "Radius");
            serializer.Serialize(mStartAngle, "StartAngle");
            serializer.Serialize(mEndAngle, "EndAngle");
            // The hatch is written only when it fills.
            if (mHatchProperties != null && mHatchProperties.FillMode != VdConstFill.VdFillModeNone)
                serializer.Serialize(mHatchProperties, "HatchProperties");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Center": mCenter = (gPoint)value; return true;
                case "Radius": mRadius = (double)value; return true;
                case "StartAngle": mStartAngle = (double)value; return true;
                case "EndAngle": mEndAngle = (double)value; return true;
                // Ownership is restored on load, as the setter does.
                case "HatchProperties": mHatchProperties = (vdHatchProperties)value; if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this); return true;
            }
            return false;
        }

        public override int GetCompareHash()
        {
            int hash = 17;
            hash = hash * 23 + GetType().GetHashCode();
            hash = hash * 23 + Globals.GetCompareHash(Center);
            // Values are rounded to CompareDecimalPrecision, so arcs that differ by less than that
            // hash alike.
            hash = hash * 23 + Math.Round(mRadius, Globals.CompareDecimalPrecision).GetHashCode();
            hash = hash * 23 + Math.Round(mStartAngle, Globals.CompareDecimalPrecision).GetHashCode();
            hash = hash * 23 + Math.Round(mEndAngle, Globals.CompareDecimalPrecision).GetHashCode();
            return hash;
        }
        #endregion
    }
}
