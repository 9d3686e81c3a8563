using MiviTro.Professional.Control;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.PropertyList;
using System.Windows.Forms;
using System.Drawing.Design;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Describes a 2D Curve derived from vdFigure entity with 3D extrusion representation.
    /// </summary>
    [Guid("7A8D648D-EFE4-4D81-8C95-6E354E5FC78E")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdCurve))]
    public abstract class vdCurve:vdFigure,ISupportSmoothAngle,IvdCurve,IvdToMesh
    {
        #region Class Members
        /// <summary>
        /// Holds the sample 3D outline of each curve primitive.
        /// </summary>
        protected gPoints    mSamplePoints;
        /// <summary>
        /// Holds the extrusion vector of a curve primitive.
        /// </summary>
        private Vector mExtrusionVector;
        /// <summary>
        /// Holds the Thickness value of the curve primitive.
        /// </summary>
        internal double mThickness=0;
        /// <summary>
        /// A value of -1 means the smooth angle was never set. Serialize skips writing it in that
        /// case and InitializeProperties restores it.
        /// </summary>
        private double _SmoothAngle = -1;
        #endregion 
        #region Constructors Destructor Initialize
        /// <summary>
        /// Constructor
        /// </summary>
        public vdCurve()
        {

        }
        /// <summary>
        /// Destructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // A curve that still has an owner keeps its extrusion vector after disposal. Only an
            // unowned curve releases it.
            if (this.Owner != null)
                return;

            this.mExtrusionVector = null;

        }
        #endregion 
        #region Properties
        /// <summary>
        /// Get/Set the shadowing smoothing angle for the curve.
        /// </summary>
        [ScriptSerialize(-1)]
        [GlobalizedCategory("Misc"),GlobalizedDisplayName("SmoothAngle"),GlobalizedDescription("Controls the lighting smoothness of the object's neighboring faces.")]
        public double SmoothAngle
        {
            get
            {
                // The stored angle has no upper clamp on set, but readers never see more than 90.
                // The default of -1 passes through unchanged.
                return Math.Min(90, _SmoothAngle);
            }
            set
            {
                // The comparison uses the clamped getter value. Assigning 120 when the field
                // already holds 95 therefore still stores 120, while assigning 90 in that case is
                // ignored.
                if (SmoothAngle.Equals(value))
                    return;

                //fire event 
                if (!this.RaiseOnBeforeModify("SmoothAngle", value))
                    return;

                AddHistory("SmoothAngle", value);
                this._SmoothAngle = value;
                this.RaiseOnAfterModify("SmoothAngle");
            }
        }
        #region Curve Geometry Properties
        /// <summary>
        /// Get/Set the point thickness.It gives a 3D effect.By Default takes the DocumentActiveThickness value.
        /// </summary>
        [ScriptSerialize((double)0)]
        [GlobalizedCategory("Geometry"),GlobalizedDisplayName("Thickness"),GlobalizedDescription("Get/Set the object's thickness in Drawing Units.")]
        [Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(DoubleLinearConverter))]
        public double Thickness
        {
            get
            {
                // A curve nested inside a polyhatch boundary reports the hatch's thickness, not
                // its own. A value set through the setter is stored in mThickness but stays hidden
                // while the curve is owned that way.
                vdPolyhatch polyhatch = PolyHatchOwner;
                if (polyhatch != null)
                    return polyhatch.Thickness;

                return mThickness;
            }
            set
            {
                // The comparison goes through the getter, so for a curve inside a polyhatch it is
                // made against the hatch's thickness.
                if (Globals.AreEqualLength(this.Thickness, value))
                    return;
                if (!RaiseOnBeforeModify("Thickness", value))
                    return;
                AddHistory("Thickness", value);
                mThickness = value;
                this.RaiseOnAfterModify("Thickness");
            }
        }
        /// <summary>
        /// Get/Set the 3D ExtrusionVector property.It is a 3D vector.By Default is 0,0,1.
        /// </summary>
        [ScriptSerialize]
        [GlobalizedCategory("Geometry"),GlobalizedDisplayName("ExtrusionVector"),GlobalizedDescription("Get/Set the 3D vector extrusion direction for the object.")]
        public MiviTro.Geometry.Vector ExtrusionVector
        {
            get
            {
                vdPolyhatch polyhatch = PolyHatchOwner;
                // Inside a polyhatch a fresh 0,0,1 vector is returned on every read. Changing that
                // returned instance has no effect on the curve or the hatch.
                if (polyhatch != null)
                    return new Vector(0, 0, 1);

                // The vector is created lazily, so a curve that was never given an extrusion still
                // returns a usable default instance.
                if (this.mExtrusionVector == null)
                    this.mExtrusionVector = new MiviTro.Geometry.Vector();
                return this.mExtrusionVector;

            }
            set
            {
                if (ExtrusionVector.Equals(value))
                    return;
                if (!RaiseOnBeforeModify("ExtrusionVector", value))
                    return;
                AddHistory("ExtrusionVector", value);
                // The value is copied into the existing instance rather than stored as a
                // reference. Later changes to the caller's vector therefore do not affect the
                // curve.
                this.ExtrusionVector.CopyFrom(value);
                this.RaiseOnAfterModify("ExtrusionVector");
            }
        }
        /// <summary>
        /// This walks exactly three owner levels, vdCurves then vdPolyCurves then vdPolyhatch. Any
        /// other chain, or a null owner at any level, yields null.
        /// </summary>
        internal vdPolyhatch PolyHatchOwner
        {
            get
            {
                vdBaseObject _owner = Owner;

                if (_owner == null)
                    return null;

                if (!(_owner is vdCurves))
                    return null;

                _owner = _owner.Owner;

                if (_owner == null)
                    return null;

                if (!(_owner is vdPolyCurves))
                    return null;

                _owner = _owner.Owner;

                if (_owner == null)
                    return null;

                if (!(_owner is vdPolyhatch))
                    return null;

                return _owner as vdPolyhatch;
            }
        }
        #endregion 
        #endregion 
        #region Methods
        internal override bool InternalsetDocumentDefaults()
        {
            if (!base.InternalsetDocumentDefaults())
                return false;
            // This goes through the Thickness setter, so it raises the modify events and records
            // history. It can also be refused by an OnBeforeModify handler.
            this.Thickness = Document.ActiveThickness;
            
            return true;
        }
        /// <summary>
        /// Gets a gPoints storage class with the points of the nodes of divided curve.
        /// </summary>
        /// <param name="NumSegments">The number of segments to divide the curve.</param>
        /// <returns>Returns a gPoints class with the division points.Return null value if the length is zero.</returns>
        public gPoints Divide(int NumSegments)
        {
            // A count of 0 would divide by zero. Negative counts are treated as their absolute
            // value.
            if(NumSegments==0)
                return null;

           // Because the start point is included, a 10-unit curve divided into 4 gives a spacing
           // of 2.5 and the points 0, 2.5, 5, 7.5 and 10. That is five points, with the end
           // included through the length tolerance in geomMeasure.
           return geomMeasure(Math.Abs(Length())/Math.Abs(NumSegments));
        }
        /// <summary>
        /// Gets a gPoints storage class with the points of the nodes of curve...
        /// </summary>
        /// <param name="length">The length of each segment on curve.</param>
        /// <returns>Returns a gPoints class with the measure points.Return null if the length is greater than the curve length or zero.</returns>
        public gPoints Measure(double length)
        {
            // A negative step is treated as positive. A zero step would never advance the loop
            // below, so it returns null.
            length = Math.Abs(length);
            if (Globals.AreEqual(length, 0, Globals.DefaultLinearEquality))
                return null;
            double clength = Math.Abs(this.Length());
            if (Globals.AreEqual(clength, 0, Globals.DefaultLinearEquality))
                return null;
            if(length>clength)
                return null;
            double num=clength/length;
            // The tolerance is added before Floor so that an exact fit computed slightly low still
            // counts. For example 9.9999999999/2.5 gives 4 segments, not 3.
            num = Math.Floor(num + Globals.DefaultLinearEquality);
            // The leftover length is split evenly between both ends. For a length of 10 and a step
            // of 3, num is 3, rest is 0.5, and the points fall at 0.5, 3.5, 6.5 and 9.5, with the
            // start and end points added around them.
            double rest = (clength - num * length) / 2;
            bool isZero = Globals.AreEqual(rest, 0, Globals.DefaultLinearEquality);
            // When the remainder is within tolerance it is forced to exactly 0. This stops the
            // loop from starting a hair past the start and keeps the endpoints from being added
            // twice.
            if (isZero)
                rest = 0;
            gPoints points = new gPoints();
            if (!isZero)
                points.Add(this.getStartPoint());
            double g=rest;
            // The tolerance check lets the last point at clength be included when the step
            // divides the length exactly, so in that case the end point is still included.
            while (g < clength || Globals.AreEqualLength(g, clength))
            {
                points.Add(this.getPointAtDist(g));
                g += length;
            }
            if (!isZero)
                points.Add(this.getEndPoint());
            return points;
        }

        /// <summary>
        /// Gets a gPoints storage class with the points of the nodes of curve.Unlike Measure has no rest values are added on start and end. 
        /// </summary>
        /// <param name="length">The length of each segment on curve.</param>
        /// <returns>Returns a gPoints class with the measure points.Return null if the length is greater than the curve length or zero.</returns>
        public gPoints geomMeasure(double length)
        {
            length = Math.Abs(length);
            if (Globals.AreEqual(length, 0, Globals.DefaultLinearEquality))
                return null;
            double clength = Math.Abs(this.Length());
            if (Globals.AreEqual(clength, 0, Globals.DefaultLinearEquality))
                return null;
            if (length > clength)
                return null;
            gPoints points = new gPoints();
            double g = 0;
            // The tolerance check lets the final point at exactly the curve length be included
            // even when floating-point accumulation makes g slightly larger than clength.
            while (g < clength || Globals.AreEqualLength(g, clength))
            {
                points.Add(this.getPointAtDist(g));
                g += length;
            }
            return points;
        }
        /// <summary>
        /// Returns the offset side of a curve.
        /// </summary>
        /// <param name="pt">The test point to determine the offset side.</param> 
        /// <returns>Returns the offset side.</returns> 
        public virtual double TestOffsetSide(gPoint pt)
        {
            return 0;
        }
        /// <summary>
        /// Extends the curve till the given point and geometry.
        /// </summary>
        /// <param name="entities">The bounding entities.Supports all curved entities.</param>
        /// <param name="pt">The geometry that determines the direction of the extending.</param>
         /// <returns>Returns the command success status.</returns> 
        public virtual bool Extend(vdSelection entities, gPoint pt)
        {
            return Extend(entities, pt, false);
        }

        /// <summary>
        /// Extends the curve till the given point and geometry.
        /// </summary>
        /// <param name="entities">The bounding entities.Supports all curved entities.</param>
        /// <param name="pt">The geometry that determines the direction of the extending.</param>
        /// <param name="ExtendBoundary">If true extends to the entities</param> 
         /// <returns>Returns the command success status.</returns> 
        public virtual bool Extend(vdSelection entities, gPoint pt, bool ExtendBoundary)
        {
            // Only lines, arcs and polylines are extended. Every other curve type, including
            // subclasses that fall outside these three, returns false.
            if (!(this is vdLine) && !(this is vdArc) && !(this is vdPolyline))
                return false;

            if (this is vdPolyline)
            {
                // A closed polyline has no free end to extend.
                if (((vdPolyline)this).Flag == VdConstPlineFlag.PlFlagCLOSE || ((vdPolyline)this).VertexList.IsClosed())
                    return false;
            }

            bool res;
            gPoint exPt = this.getClosestPointTo(pt);
            if (exPt == null)
                return false;

            // The picked point is compared with the parameter at half the length to decide which
            // half of the curve was picked, and so which end gets extended.
            double g1 = this.getParamAtPoint(exPt);
            gPoint mid = getPointAtDist(Length() / 2);
            double g2 = getParamAtPoint(mid);
            double st = getStartParam();
            vdPolyline plThis = this as vdPolyline;
            vdCurve seg = null;
            if (plThis != null)
            {
                // For a polyline, intersections are computed from the first or last segment only,
                // whichever is on the picked side. This keeps interior segments from producing
                // hits.
                if (plThis.VertexList.Count > 1)
                {
                    if (g1 < g2)
                    {
                        seg = plThis.GetFigureAtSegmentIndex(0);
                    }
                    else
                    {
                        seg = plThis.GetFigureAtSegmentIndex(plThis.VertexList.Count - 2);
                    }
                }
            }
            gPoints points = new gPoints();
            VdConstInters ext;
            foreach (vdFigure ent in entities)
            {
                if (ent != this)
                {
                    gPoints inter = new gPoints();
                    bool can;
                    ext = VdConstInters.VdIntExtendThis;
                    if (ExtendBoundary)
                        ext = VdConstInters.VdIntExtendBoth;
                    vdCurve c = null;
                    vdCurve c1 = null;

                    // Text entities are replaced by a closed rectangle built from their box. The
                    // box is widened by the background mask offset and placed with the text's ECS
                    // matrix, so the curve extends to the visible mask edge.
                    if (ent is vdText || ent is vdMText)
                    {
                        Box box = new Box();
                        if (ent is vdText)
                        {
                            box = new Box((ent as vdText).TextBox);
                            box.AddWidth((ent as vdText).BackGroundMaskOffset);
                        }
                        else if (ent is vdMText)
                        {
                            box = new Box((ent as vdMText).TextBox);
                            box.AddWidth((ent as vdMText).BackGroundMaskOffset);
                        }

                        gPoints gPts = box.TogPoints();
                        if (gPts != null && gPts.Count > 0)
                        {
                            vdPolyline poly = new vdPolyline(this.Document);
                            poly.Flag = VdConstPlineFlag.PlFlagCLOSE;
                            poly.VertexList.AddRange(gPts);
                            poly.Transformby(ent.ECSMatrix);
                            c1 = poly;
                        }
                    }
                    
                    // In View and UCS projection modes, both curves are sampled at resolution 250
                    // and intersected as projected point lists. The hits are then mapped back to
                    // world space, so this works on curves that do not share a plane.
                    if (Document != null && Document.ProjectionTrimExtend == vdDocument.ProjectionTrimExtendEnum.View)
                    {
                        if (c1 != null)
                        {
                            c = c1.Clone(this.Document) as vdCurve;
                        }
                        else
                        {
                            c = ent.Clone(this.Document) as vdCurve;
                        }
                        // A selected entity that cannot be cloned as a curve aborts the whole
                        // extend, not just this entity.
                        if (c == null)
                            return false;
                        gPoints trimP = this.GetSamplePoints(250, 0);
                        ECSMatrix.Transform(trimP);
                        Document.World2ViewMatrix.Transform(trimP);
                        gPoints entP = c.GetSamplePoints(250, 0);
                        c.ECSMatrix.Transform(entP);
                        Document.World2ViewMatrix.Transform(entP);
                        if (seg != null)
                        {
                            gPoints trim1P = seg.GetSamplePoints(250, 0);
                            seg.ECSMatrix.Transform(trim1P);
                            Document.World2ViewMatrix.Transform(trim1P);
                            int inttype = 1;
                            if (ExtendBoundary)
                                inttype = 3;
                            // Integer intersection modes 1 and 3 are passed as they stand. An
                            // infinity line always uses the same mode as ExtendBoundary, even when
                            // ExtendBoundary is false.
                            if (c is vdInfinityLine)
                                inttype = 3;
                            can = trim1P.IntersectWith(entP, ref inter, inttype);
                        }
                        else
                        {
                            int inttype = 1;
                            if (ExtendBoundary)
                                inttype = 3;
                            if (c is vdInfinityLine)
                                inttype = 3;
                            can = trimP.IntersectWith(entP, ref inter, inttype);
                        }
                        if (can)
                        {
                            Document.View2WorldMatrix.Transform(inter);
                            foreach (gPoint p in inter)
                            {
                                // Intersections already lying on the curve are dropped. Only
                                // points beyond the current ends can become extension targets.
                                if (!this.PointOnCurve(p, false))
                                {
                                    points.Add(p);
                                }
                            }
                        }
                    }
                    else if (Document != null && Document.ProjectionTrimExtend == vdDocument.ProjectionTrimExtendEnum.UCS)
                    {
                        if (c1 != null)
                        {
                            c = c1.Clone(this.Document) as vdCurve;
                        }
                        else
                        {
                            c = ent.Clone(this.Document) as vdCurve;
                        }
                        if (c == null)
                            return false;
                        gPoints trimP = this.GetSamplePoints(250, 0);
                        this.ECSMatrix.Transform(trimP);
                        Document.World2UserMatrix.Transform(trimP);
                        gPoints entP = c.GetSamplePoints(250, 0);
                        c.ECSMatrix.Transform(entP);
                        Document.World2UserMatrix.Transform(entP);
                        if (seg != null)
                        {
                            gPoints trim1P = seg.GetSamplePoints(250, 0);
                            seg.ECSMatrix.Transform(trim1P);
                            Document.World2UserMatrix.Transform(trim1P);
                            int inttype = 1;
                            if (ExtendBoundary)
                                inttype = 3;
                            if (c is vdInfinityLine)
                                inttype = 3;
                            can = trim1P.IntersectWith(entP, ref inter, inttype);
                        }
                        else
                        {
                            int inttype = 1;
                            if (ExtendBoundary)
                                inttype = 3;
                            if (c is vdInfinityLine)
                                inttype = 3;
                            can = trimP.IntersectWith(entP, ref inter, inttype);
                        }
                        if (can)
                        {
                            Document.User2WorldMatrix.Transform(inter);
                            foreach (gPoint p in inter)
                            {
                                if (!this.PointOnCurve(p, false))
                                {
                                    points.Add(p);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (c1 != null)
                        {
                            can = this.IntersectWith(c1, ext, inter);
                        }
                        else
                        {
                            if (seg != null)
                            {
                                can = seg.IntersectWith(ent, ext, inter);
                            }
                            else
                            {
                                can = this.IntersectWith(ent, ext, inter);
                            }
                        }
                        if (can)
                        {
                            foreach (gPoint p in inter)
                            {
                                if (!this.PointOnCurve(p, false))
                                {
                                    points.Add(p);
                                }
                            }
                        }
                    }
                }
            }

            if (points.Count == 0)
            {
                res = false;
            }
            else
            {
                gPoint clPt;
                bool isEnd;
                // The end nearer to the picked point is the one that moves. isEnd is true when
                // that end is the start, which is the reverse of what its name suggests.
                if (Math.Abs(g2 - st) > Math.Abs(g1 - st))
                {
                    clPt = this.getStartPoint();
                    isEnd = true;
                }
                else
                {
                    clPt = this.getEndPoint();
                    isEnd = false;
                }

                bool isPolyBulge = false;
                // A bulged first or last polyline segment is an arc, so it has no single tangent
                // direction. The direction filter below is skipped for it.
                if (this is vdPolyline && ((vdPolyline)this).VertexList[0].Bulge != 0 && isEnd)
                {
                    isPolyBulge = true;
                }
                else if (this is vdPolyline && ((vdPolyline)this).VertexList[((vdPolyline)this).VertexList.Count - 2].Bulge != 0 && !isEnd)
                {
                    isPolyBulge = true;
                }
                Vector vecTan = null;
                if (this is vdLine)
                {
                    vecTan = Vector.CreateExtrusion(mid, clPt);
                }
                else if (this is vdPolyline)
                {
                    gPoint midP;
                    if (isEnd)
                        midP = ((vdPolyline)this).VertexList[1].VertexPoint;
                    else
                        midP = ((vdPolyline)this).VertexList[((vdPolyline)this).VertexList.Count - 2].VertexPoint;
                    vecTan = Vector.CreateExtrusion(midP, clPt);
                }

                double min = -1;
                gPoint minPt = null;
                foreach (gPoint p in points)
                {
                    Vector vecX = Vector.CreateExtrusion(clPt, p);
                    bool cond;
                    // For lines and straight polyline ends, a candidate is accepted only if it
                    // lies along the direction pointing away from the curve past the moving end.
                    // For arcs every candidate is accepted and the nearest one wins.
                    if (this is vdArc || isPolyBulge)
                    {
                        cond = true;
                    }
                    else
                    {
                        // For a curve that is neither a line nor a polyline, vecTan is still null
                        // here. This branch relies on the type check at the top of the method
                        // having already returned.
                        cond = vecTan.AreEqual(vecX, Globals.DefaultPointEquality);
                    }

                    if (cond)
                    {
                        double d = clPt.Distance3D(p);
                        if (min < 0 || d < min)
                        {
                            min = d;
                            minPt = p;
                        }
                    }
                }

                if (minPt != null)
                {
                    vdCurve pl=this;
                    // The edit is made on a clone moved into the curve's own ECS, so that arc
                    // angles and vertex points are set in local coordinates. The clone is then
                    // mapped back and copied onto this curve.
                    pl = this.Clone(null) as vdCurve;
                    Matrix m = this.ECSMatrix.GetInvertion();
                    pl.Transformby(m);
                    minPt = m.Transform(minPt);

                    if (isEnd)
                    {
                        if (isPolyBulge)
                        {
                            vdPolyline p = (vdPolyline)pl;
                            vdArc arc = (vdArc)p.GetFigureAtSegmentIndex(0);
                            if (p.VertexList[0].VertexPoint.AreEqual(arc.getStartPoint(), Globals.DefaultPointEquality))
                                arc.StartAngle = Globals.GetAngle(arc.Center, minPt);
                            else
                                arc.EndAngle = Globals.GetAngle(arc.Center, minPt);
                            // The original end vertex is removed and the adjusted arc is joined
                            // back on. The join must match the remaining vertex within point
                            // tolerance.
                            p.VertexList.RemoveAt(0);
                            p.JoinEntity(arc, Globals.DefaultPointEquality);
                        }
                        else if (pl is vdLine)
                        {
                            ((vdLine)pl).StartPoint = minPt;
                        }
                        else if (pl is vdPolyline)
                        {
                            // The vertex list is rebuilt and assigned as a whole, rather than
                            // changed in place, so the polyline's setter takes effect.
                            Vertexes vs = new Vertexes(((vdPolyline)pl).VertexList);
                            vs[0] = new Vertex(minPt);
                            ((vdPolyline)pl).VertexList = vs;
                        }
                        else if (pl is vdArc)
                        {
                            ((vdArc)pl).StartAngle = Globals.GetAngle(((vdArc)pl).Center, minPt);
                        }

                    }
                    else
                    {
                        if (isPolyBulge)
                        {
                            vdPolyline p = (vdPolyline)pl;
                            vdArc arc = (vdArc)p.GetFigureAtSegmentIndex(p.VertexList.Count - 2);
                            if (p.VertexList[p.VertexList.Count - 1].VertexPoint.AreEqual(arc.getEndPoint(), Globals.DefaultPointEquality))
                                arc.EndAngle = Globals.GetAngle(arc.Center, minPt);
                            else
                                arc.StartAngle = Globals.GetAngle(arc.Center, minPt);
                            p.VertexList.RemoveAt(p.VertexList.Count - 1);
                            p.JoinEntity(arc, Globals.DefaultPointEquality);
                        }
                        else if (pl is vdLine)
                        {
                            ((vdLine)pl).EndPoint = minPt;
                        }
                        else if (pl is vdPolyline)
                        {
                            Vertexes vs = new Vertexes(((vdPolyline)pl).VertexList);
                            vs[vs.Count - 1] = new Vertex(minPt);
                            ((vdPolyline)pl).VertexList = vs;
                        }
                        else if (pl is vdArc)
                        {
                            ((vdArc)pl).EndAngle = Globals.GetAngle(((vdArc)pl).Center, minPt);
                        }

                    }
                    pl.Transformby(this.ECSMatrix);
                    if(Document!=null)
                        Document.UndoHistory.StoreUndoGroup(true);
                    this.MatchProperties(pl, Document);
                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(false);
                    this.Update();

                    res = true;
                }
                else
                {
                    res = false;
                }
            }

            return res;

        }
        /// <summary>
        /// Trims the curve between the given (nearest) point and entities intersection points.
        /// </summary>
        /// <param name="entities">The bounding entities.Supports all curved entities.</param>
        /// <param name="pt">The geometry that determines the trim start point.</param>
        /// <param name="newEntity">The outpur vdCurve.</param>
        /// <returns>Returns the command success status.</returns> 
        public virtual bool Trim(vdSelection entities, gPoint pt, out vdCurve newEntity)
        {
            return Trim(entities, pt, out newEntity, false);
        }

        /// <summary>
        /// Trims the curve between the given (nearest) point and entities intersection points.
        /// </summary>
        /// <param name="entities">The bounding entities.Supports all curved entities.</param>
        /// <param name="pt">The geometry that determines the trim start point.</param>
        /// <param name="newEntity">The outpur vdCurve.</param>
        /// <param name="ExtendBoundary">If true extends to the entities.</param> 
        /// <returns>Returns the command success status.</returns> 
        public virtual bool Trim(vdSelection entities, gPoint pt, out vdCurve newEntity, bool ExtendBoundary)
        {
            List<double> parameters = new List<double>();
            newEntity = null;
            foreach (vdFigure ent in entities)
            {
                // A polyline stays in the list even when the entity is this curve itself, so a
                // polyline can be trimmed against its own self-intersections.
                if (ent != this || ent is vdPolyline)
                {
                    gPoints inter = new gPoints();
                    VdConstInters ext = VdConstInters.VdIntOnBothOperands;

                    vdCurve c2 = null;
                        
                    vdCurve entC = null;

                    if (ent is vdText || ent is vdMText)
                    {
                        Box box = new Box(); 
                        if (ent is vdText)
                        {
                            box = new Box((ent as vdText).TextBox);
                            box.AddWidth((ent as vdText).BackGroundMaskOffset);
                        }
                        else if (ent is vdMText)
                        {
                            box = new Box((ent as vdMText).TextBox);
                            box.AddWidth((ent as vdMText).BackGroundMaskOffset);
                        }
                        gPoints gPts = box.TogPoints();
                        if (gPts != null && gPts.Count > 0)
                        {
                            vdPolyline poly = new vdPolyline(this.Document);
                            poly.Flag = VdConstPlineFlag.PlFlagCLOSE;
                            poly.VertexList.AddRange(gPts);
                            poly.Transformby(ent.ECSMatrix);
                            entC = poly;
                        }
                    }

                    if (Document != null && Document.ProjectionTrimExtend == vdDocument.ProjectionTrimExtendEnum.View)
                    {
                        if (entC != null)
                        {
                            c2 = entC.Clone(this.Document) as vdCurve;
                        }
                        else
                        {
                            c2 = ent.Clone(this.Document) as vdCurve;
                        }
                        if (c2 == null)
                            return false;
                        gPoints trimP = this.GetSamplePoints(250, 0);
                        this.ECSMatrix.Transform(trimP);
                        Document.World2ViewMatrix.Transform(trimP);

                        gPoints entP = c2.GetSamplePoints(250, 0);
                        c2.ECSMatrix.Transform(entP);
                        Document.World2ViewMatrix.Transform(entP);

                        int inttype = 0;
                        if (ExtendBoundary)
                            inttype = 2;
                        bool can = trimP.IntersectWith(entP, ref inter, inttype);

                        if (can)
                        {
                            Document.View2WorldMatrix.Transform(inter);
                            foreach (gPoint p in inter)
                            {
                                // Projected hits are snapped back onto this curve before their
                                // parameter is taken. Otherwise getParamAtPoint would receive a
                                // point that lies off the curve.
                                p.CopyFrom(this.getClosestPointTo(p));
                                double g = this.getParamAtPoint(p);
                                parameters.Add(g);
                            }
                        }

                    }
                    else if (Document != null && Document.ProjectionTrimExtend == vdDocument.ProjectionTrimExtendEnum.UCS)
                    {
                        if (entC != null)
                        {
                            c2 = entC.Clone(this.Document) as vdCurve;
                        }
                        else
                        {
                            c2 = ent.Clone(this.Document) as vdCurve;
                        }
                        if (c2 == null)
                            return false;
                        gPoints trimP = this.GetSamplePoints(250, 0);
                        this.ECSMatrix.Transform(trimP);
                        Document.World2UserMatrix.Transform(trimP);

                        gPoints entP = c2.GetSamplePoints(250, 0);
                        c2.ECSMatrix.Transform(entP);
                        Document.World2UserMatrix.Transform(entP);

                        int inttype = 0;
                        if (ExtendBoundary)
                            inttype = 2;
                        bool can = trimP.IntersectWith(entP, ref inter, inttype);

                        if (can)
                        {
                            Document.User2WorldMatrix.Transform(inter);
                            foreach (gPoint p in inter)
                            {
                                p.CopyFrom(this.getClosestPointTo(p));
                                double g = this.getParamAtPoint(p);
                                parameters.Add(g);
                            }
                        }
                    }
                    else
                    {
                        if (ExtendBoundary)
                            ext = VdConstInters.VdIntExtendArg;
                        bool can;
                        if (entC != null)
                        {
                            can = IntersectWith(entC, ext, inter);
                        }
                        else
                        {
                            can = IntersectWith(ent, ext, inter);
                        }
                        if (can)
                        {
                            foreach (gPoint p in inter)
                            {
                                double g = this.getParamAtPoint(p);
                                parameters.Add(g);
                            }
                        }
                    }
                }
            }
            if (parameters.Count == 0)
            {
                return false;
            }
            else
            {

                gPoint trimPoint = this.getClosestPointTo(pt);
                if (trimPoint == null)
                    return false;
                bool res = false;
                double p = this.getParamAtPoint(trimPoint);
                // The pick parameter and both end parameters are sorted in with the cut
                // parameters. The neighbours of the pick then give the piece to remove. For
                // example, with cuts at 2 and 6 and a pick at 4 on the range 0 to 10, the sorted
                // list is 0, 2, 4, 6, 10 and 2 to 6 is removed.
                parameters.Add(p);
                parameters.Add(this.getStartParam());
                parameters.Add(this.getEndParam());
                parameters.Sort();
                // IndexOf finds the first equal value. If a cut coincides with the pick, the
                // earlier entry is used.
                int ind = parameters.IndexOf(p);
                if (ind == 0)
                    ind = 1;
                vdFigure f = null;
                if (this is vdPolyline && this.GetSamplePoints(0, 0).IsClosed())
                {
                    int ind1 = ind - 1;
                    int ind2 = ind + 1;
                    // On a closed shape the neighbours wrap around past the start and end entries.
                    // A pick in the first or last span then removes the span that crosses the
                    // seam.
                    if (ind1 == 0)
                        ind1 = parameters.Count - 2;
                    if (ind2 == parameters.Count - 1)
                        ind2 = 1;
                    res = ((vdPolyline)this).Trim(parameters[ind1], parameters[ind2], parameters[ind], out f);
                }
                else if (this is vdRect)
                {
                    int ind1 = ind - 1;
                    int ind2 = ind + 1;
                    if (ind1 == 0)
                        ind1 = parameters.Count - 2;
                    if (ind2 == parameters.Count - 1)
                        ind2 = 1;
                    vdEntities en = this.Owner as vdEntities;
                    vdPolyline poly = ((vdRect)this).AsPolyline();
                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(true);
                    // A rectangle is swapped for an equal polyline, which is what gets trimmed.
                    // The old rectangle is marked deleted inside the same undo group as the
                    // insert.
                    this.Deleted = true;
                    if (en != null)
                        en.AddItem(poly);
                    res = poly.Trim(parameters[ind1], parameters[ind2], parameters[ind], out f);
                    if (res)
                        f = poly;
                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(false);
                }
                else
                {

                    // For open curves a pick at the end parameter is moved one step inward, so
                    // that index + 1 stays in range.
                    if (ind == parameters.Count-1)
                        ind--;
                    gPoint start = this.getPointAtParam(parameters[ind - 1]);
                    gPoint end = this.getPointAtParam(parameters[ind + 1]);
                    if (this is vdCircle || (this is vdEllipse && this.GetSamplePoints(0, 0).IsClosed()))
                    {
                        int ind1 = ind - 1;
                        int ind2 = ind + 1;
                        if (ind1 == 0)
                            ind1 = parameters.Count - 2;
                        if (ind2 == parameters.Count - 1)
                            ind2 = 1;
                        double val1 = parameters[ind1];
                        double val2 = parameters[ind2];
                        double val = parameters[ind];
                        if (val1 > val2)
                        {
                            double c = val1;
                            val1 = val2;
                            val2 = c;
                        }
                        // On a closed circle or ellipse, a pick outside the span from val1 to val2
                        // means the removed piece runs through the seam. The start and end points
                        // are swapped for that case.
                        if (val < val1 || val > val2)
                        {
                            start = this.getPointAtParam(val2);
                            end = this.getPointAtParam(val1);
                        }
                    }
                    // A break covering the whole curve from start to end is refused, so the curve
                    // is never trimmed away completely.
                    if (this.getStartPoint().AreEqual(start, Globals.DefaultPointEquality) && this.getEndPoint().AreEqual(end, Globals.DefaultPointEquality))
                        return false;
                    res = this.Break(start, end,out f);
                }
                if(f!=null)
                    newEntity = (vdCurve)f;
                return res;

            }
        }
        /// <summary>
        /// checks if input param coincides to curve's start/end parameter.
        /// </summary>
        /// <param name="param">The input parameter to test.</param>
        /// <returns>Returns true only if parameter cointaines the range.</returns>
        public virtual bool IsParamValid(double param)
        {
            double eps = Globals.DefaultLinearEquality;
            // Arc, circle and ellipse parameters are angles, so the angular tolerance is used
            // instead of the linear one.
            if (this is vdArc || this is vdCircle || this is vdEllipse)
                eps = Globals.DefaultAngularEquality;
            return (Globals.AreEqual(param, this.getStartParam(), eps) || Globals.AreEqual(param, this.getEndParam(), eps) || (param >= this.getStartParam() && param <= this.getEndParam()));
        }
        /// <summary>
        /// Returns start 2d/3d point of curve.
        /// </summary>
        /// <returns>Returns the start point.</returns>
        public virtual gPoint getStartPoint()
        {
            return getPointAtParam(this.getStartParam());
        }
        /// <summary>
        /// Returns end 2d/3d point of curve.
        /// </summary>
        /// <returns>Returns the end point.</returns>
        public virtual gPoint getEndPoint()
        {
            return getPointAtParam(this.getEndParam());
        }
        /// <summary>
        /// Returns the distance at param.
        /// </summary>
        /// <param name="param">Curve parameter to get distance.</param>
        /// <returns>Returns the distance.</returns>
        public virtual double getDistAtParam(double param)
        {
            if(!IsParamValid(param))
                throw new vdGeneralException("Wrong input param.");
            // This assumes the distance grows linearly with the parameter. For example, a length
            // of 10 over the parameters 0 to 2 gives 5 at parameter 1. Curves whose parameter does
            // not behave this way must override it.
            return Length() * (param - getStartParam()) / (getEndParam() - getStartParam());
        }
        /// <summary>
        /// Returns the curve parameter at distance.
        /// </summary>
        /// <param name="dist">Distance where to return the parameter.</param>
        /// <returns>Returns the corresponding parameter.</returns>
        public virtual double getParamAtDist(double dist)
        {
            double l = Length();
            // A zero-length curve would divide by zero, so every distance maps to the start
            // parameter.
            if (Globals.AreEqual(l, 0, Globals.DefaultLinearEquality))
                return getStartParam();
            return getStartParam() + (getEndParam() - getStartParam()) * dist / l;
        }
        /// <summary>
        /// Returns the point at distance.
        /// </summary>
        /// <param name="dist">Distance as double.</param>
        /// <returns>Returns the point</returns>
        public virtual gPoint getPointAtDist(double dist)
        {
            double param = getParamAtDist(dist);
            return getPointAtParam(param);
        }
        /// <summary>
        /// Returns the distance from start point at given point.
        /// </summary>
        /// <param name="pt">Input point as gPoint</param>
        /// <returns>Returns the distance</returns>
        public virtual double getDistAtPoint(gPoint pt)
        {
            return getDistAtParam(getParamAtPoint(pt));
        }
        /// <summary>
        /// Returns the first offset parameter at curve start.
        /// </summary>
        /// <returns>Returns the first offset param</returns>
        public virtual double getFirstOffsetParam()
        {
            return 0.0;
        }
        /// <summary>
        /// Test if a given point lies on the curve.
        /// </summary>
        /// <param name="pt">Given test point</param>
        /// <param name="IsInECS">True: If the test point is in ECS mode</param>
        /// <returns>True if point lies on curve</returns>
        public virtual bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            return false;
        }
        /// <summary>
        /// Returns the parameter of the curve at specified point.
        /// </summary>
        /// <param name="pt">Test point</param>
        /// <returns>Returns the parameter</returns>
        public virtual double getParamAtPoint(gPoint pt)
        {
            return 0.0;
        }
        /// <summary>
        /// Gets the point of the specified parameter.
        /// </summary>
        /// <param name="param">Specified parameter</param>
        /// <returns>Returns the point at parameter param</returns>
        public virtual gPoint getPointAtParam(double param)
        {
            return null;
        }

        /// <summary>
        /// The curve tangent at determined pickpoint.
        /// </summary>
        /// <param name="pickPoint">The determined pick point.</param>
        /// <param name="pointOnCurve">The nearest/relative point on curve.</param>
        /// <returns>Returns the tangent.</returns>
        public virtual Vector getTangentAtPoint(gPoint pickPoint,out gPoint pointOnCurve)
        {
            pointOnCurve = null;
            return null;
        }
        /// <summary>
        /// Gets the starting parameter of the curve.
        /// </summary>
        /// <returns>Returns the parameter if it is assigned 0.0</returns>
        public virtual double getStartParam()
        {
            return 0.0;
        }
        /// <summary>
        /// Gets the ending parameter of the curve.
        /// </summary>
        /// <returns>Returns the parameter if it is assigned 0.0</returns>
        public virtual double getEndParam()
        {
            return 0.0;
        }
        /// <summary>
        /// Breaks the curve between 2 points and creates a new one.
        /// </summary>
        /// <param name="p1">The start or end breaked point.</param>
        /// <param name="p2">The end or start  breaked point.</param>
        /// <param name="newEntity">A new breaked entity.</param>
        /// <returns>True if successful.</returns>
        public virtual bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            return false;
        }
        /// <summary>
        /// Spits the entity to 2 pieces with vdSelection.
        /// </summary>
        /// <param name="point">The split point.</param>
        /// <param name="newEntities">The new entities.</param>
        /// <returns>True if successful.</returns>
        public virtual bool Split(gPoint point, vdSelection newEntities)
        {
            newEntities = null;
            return false;
        }
       
        /// <summary>
        /// Gets a offset entity depend on offsetDist.
        /// </summary>
        /// <param name="offsetDist">Offset distance.</param>
        /// <returns>Offseted entity.</returns>
        public virtual vdCurves getOffsetCurve(double offsetDist)
        {
            return null;
        }
        /// <summary>
        /// Gets the closest point on curve to the specified point.
        /// </summary>
        /// <param name="givenPoint">The given point</param>
        /// <returns>Returns the point on curve closest to the input point</returns>
        public override gPoint getClosestPointTo(gPoint givenPoint)
        {
            double val = Globals.DefaultPointEquality;
            double val1 = Globals.DefaultLinearEquality;
            // Both equality tolerances are global statics, so they are tightened to 1e-8 only for
            // this call and restored before returning. Any other reader of Globals during this
            // window sees the tighter values, and an exception thrown here would leave them
            // tightened.
            Globals.DefaultPointEquality = 1e-8;
            Globals.DefaultLinearEquality = 1e-8;
            gPoint p = new gPoint(givenPoint);
            // A point already on the curve is returned as a copy of the input, so the caller never
            // receives the same gPoint instance it passed in.
            if(!this.PointOnCurve(givenPoint,false))
                p = base.getClosestPointTo(givenPoint);
            Globals.DefaultPointEquality = val;
            Globals.DefaultLinearEquality = val1;
            return p;
        }
        /// <summary>
        /// Gets the area of an the shape is surrounded by.
        /// </summary>
        /// <returns>Area as double</returns>
        public virtual double Area()
        {
            return 0.0;
        }
        /// <summary>
        /// Gets the overall length of the entity.
        /// </summary>
        /// <returns>Length as double</returns>
        public virtual double Length()
        {
            return 0.0;
        }
        /// <summary>
        /// Matches the properties of 2 entities
        /// </summary>
        /// <param name="_from">From primary</param>
        /// <param name="thisdocument"></param>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            vdCurve _fromCurve = _from as vdCurve;
            if (_fromCurve == null) return;
            this.Thickness = _fromCurve.Thickness;
            this.ExtrusionVector = _fromCurve.ExtrusionVector;
            // The field is copied directly, so the unclamped value and the -1 sentinel carry over
            // exactly, and no history entry is made.
            this._SmoothAngle = _fromCurve._SmoothAngle;
        }
        /// <summary>
        /// Initializes the special properties of the primitive.
        /// </summary>
        public override void InitializeProperties()
        {
            // The extrusion is reset through CopyFrom on the existing vector. Thickness and angle
            // are written to the fields directly, so no modify events or history entries are
            // produced.
            this.ExtrusionVector.CopyFrom(new MiviTro.Geometry.Vector());
            this.mThickness = 0;
            this._SmoothAngle = -1;
            base.InitializeProperties();
        }
        /// <summary>
        /// Gets the vdPrimitives String().
        /// </summary>
        /// <returns>Depands on the Document Culture Dependance</returns>
        public override string  ToString()
        {
 	        return GlobalizedDictionary.Dictionary[this.GetType().Name];
        }
        /// <summary>
        /// Repaint from primitive.
        /// </summary>
        public override void Update()
        {
            // Any change to a boundary curve must also refresh the owning hatch, which caches
            // geometry derived from its boundaries.
            vdPolyhatch polyhatch = PolyHatchOwner;

            if (polyhatch != null)
                polyhatch.InternalUpdate();

            InternalUpdate();
        }
        /// <summary>
        /// Repaint from primitive.
        /// </summary>
        internal void InternalUpdate()
        {

            // Clearing the cache forces GetSamplePointsThis to resample after geometry changes.
            this.mSamplePoints = null;
            base.Update();
        }

        /// <summary>
        /// Transforms the figure by the given matrix.
        /// </summary>
        /// <param name="mat"></param>
        public override void Transformby(Matrix mat)
        {
            
            MatrixProperties prop = mat.Properties;
            // The thickness scales with the matrix's z scale, so mirroring in z can make it
            // negative.
            this.Thickness *= prop.Scales.z;
            // The vector is transformed as a clone, so the setter sees the change and records
            // history.
            MiviTro.Geometry.Vector v= this.ExtrusionVector.Clone() as  MiviTro.Geometry.Vector;
            mat.TransformVector(v);
            this.ExtrusionVector = v;
            base.Transformby(mat);
        }
        /// <summary>
        /// Gets the sample curve points.
        /// </summary>
        /// <param name="CurveResolution">The quality of curve.If 0 uses default.</param>
        /// <param name="PixelSize">The pixel size to use for optimization of curve resolution.If 0 no optimizion is performed.</param>
        /// <returns>Sample gPoints</returns>
        internal gPoints  GetSamplePointsThis(int CurveResolution,double PixelSize)
        {
            // The cache ignores the arguments. After the first call, any resolution returns the
            // first sampling until Update clears it.
            if( mSamplePoints!=null)
                return mSamplePoints;

            mSamplePoints= GetSamplePoints(CurveResolution,PixelSize);

            return mSamplePoints;
        }

        /// <summary>
        /// Drops the sampled points too.
        /// </summary>
        public override void Invalidate()
        {
            mSamplePoints = null;
            base.Invalidate();
        }

        /// <summary>
        /// The point of the curve nearest to pt (document is not used).
        /// </summary>
        public gPoint getUserPointNearest(vdDocument document, gPoint pt)
        {
            gPoint p = getClosestPointTo(pt);
            return p ?? pt;
        }

        /// <summary>
        /// Draws the figure as its sampled outline under the ECS, with the fill of hatch (if any) and the thickness,
        /// between the start and the end of drawing that every figure has.
        /// </summary>
        internal vdRender.DrawStatus DrawSampled(vdRender render, vdHatchProperties hatch)
        {
            lock (this)
            {
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus ret = base.Draw(render);
                if (ret == vdRender.DrawStatus.Successed)
                {
                    mSamplePoints = GetSamplePointsThis(render.CurveResolution, render.CurveResPixelSize);
                    render.PushMatrix(ECSMatrix);
                    ret = render.StatusDraw;
                    bool boundary = hatch == null || hatch.DrawBoundary || render.Display == vdRender.DisplayMode.Outline;
                    if (hatch != null && render.Display != vdRender.DisplayMode.Outline)
                        ret = hatch.FillRegion(render);
                    if (Thickness != 0 || boundary)
                    {
                        render.DrawPLine(this, mSamplePoints, Thickness, hatch != null && hatch.FillMode != VdConstFill.VdFillModeNone ? vdRender.PolylineFlag.NoMoveOrError : vdRender.PolylineFlag.None);
                        ret = render.StatusDraw;
                    }
                    render.PopMatrix();
                }
                AfterDraw(render);
                if (ListEnd(render)) return render.StatusDraw;
                return ret;
            }
        }

        /// <summary>The box of the sampled outline, widened by the pen and linetype and by the thickness, in world coordinates.</summary>
        internal Box SampledBoundingBox()
        {
            lock (this)
            {
                if (mBoundBox.IsEmpty)
                {
                    mBoundBox.AddPoints(GetSamplePointsThis(0, 0.0));
                    mBoundBox.AddWidth(Math.Max(PenWidth, CurrentLinetypeHeight()) / 2.0);
                    mBoundBox.ExpandBy(Thickness);
                    mBoundBox.TransformBy(ECSMatrix);
                }
                return mBoundBox;
            }
        }

        /// <summary>The mesh of the sampled outline raised by the thickness; closed adds the cover faces.</summary>
        internal vdPolyface SampledMesh(int CurveResolution, bool closed)
        {
            MiviTro.Generics.vdArray<gPoints> regions = new MiviTro.Generics.vdArray<gPoints>();
            regions.AddItem(GetSamplePoints(CurveResolution, 0));
            return vdFigure.ToMesh(this, regions, Thickness, closed, false);
        }

        /// <summary>
        /// The crossings with pEntity of a curve that a line crosses exactly: a line gives them (this and the argument
        /// changing places in the option), another curve those of the sampled outlines.
        /// </summary>
        internal bool IntersectLineOrSampled(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            if (pEntity is vdLine) return ((vdLine)pEntity).IntersectWith(this, intersectOption == VdConstInters.VdIntExtendThis ? VdConstInters.VdIntExtendArg : (intersectOption == VdConstInters.VdIntExtendArg ? VdConstInters.VdIntExtendThis : intersectOption), intPoints);
            return IntersectSampled(pEntity, intPoints);
        }

        /// <summary>Adds the crossings of the sampled outlines of this and pEntity (a curve) in world coordinates, each once; true when any was added.</summary>
        internal bool IntersectSampled(vdFigure pEntity, gPoints intPoints)
        {
            vdCurve c = pEntity as vdCurve;
            if (c == null || intPoints == null) return false;
            int start = intPoints.Count;
            gPoints mine = GetSamplePoints(0, 0);
            ECSMatrix.Transform(mine);
            gPoints other = c.GetSamplePoints(0, 0);
            c.ECSMatrix.Transform(other);
            gPoints ints = new gPoints();
            mine.IntersectWith(other, ref ints);
            foreach (gPoint p in ints) intPoints.AddUnique(p, Globals.DefaultPointEquality);
            return intPoints.Count > start;
        }

        /// <summary>Moves the whole curve by dx, dy, dz when the grips moved hold the centre (index 0) or are all of them; true if it did.</summary>
        internal bool MoveWholeAtCenterGrip(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (!Indexes.Contains(0) && Indexes.Count < GetValidGripPointsItems()) return false;
            Matrix m = new Matrix();
            m.TranslateMatrix(dx, dy, dz);
            Transformby(m);
            return true;
        }

        /// <summary>
        /// Gets the sample curve points.Samples the points depending the CurveResolution and PixelSize double values.
        /// </summary>
        /// <param name="CurveResolution">The quality of curve.If 0 uses default.</param>
        /// <param name="PixelSize">The pixel size to use for optimization of curve resolution.If 0 no optimizion is performed.</param>
        /// <returns>Sample gPoints</returns>
        public virtual gPoints GetSamplePoints(int CurveResolution, double PixelSize)
        {
            return null;
        }
       
        /// <summary>
        /// Converts entity to a mesh primitive vdPolyFace class.
        /// </summary>
        /// <param name="CurveResolution">The tesselation quality of polyface.0 will take precalculated value.</param>
        /// <returns>Returns null if failed.</returns>
        public virtual vdPolyface ToMesh(int CurveResolution)
        {
            return null;
        }
        /// <summary>
        /// Gets the smallest enclosing circle of a primitive.
        /// </summary>
        /// <param name="Center">The smallenst enclosing circle center.</param>
        /// <param name="radius">The smlallenst enclosing circle radius.</param>
        /// <returns>True if operation success else otherwise.</returns>
        public virtual bool FindSmallestEnclosingCircle(out gPoint Center,out double radius)
        {
            Center = null;
            radius = 0;

            gPoints points = GetSamplePoints(0, 0);
            // This assumes that GetSamplePoints(0, 0) returns points. The base implementation
            // returns null.
            return points.FindSmallestEnclosingCircle(ref Center, ref radius);


        }
        /// <summary>
        /// Gets the tranformed OutLine of entity.
        /// </summary>
        /// <returns>Returns the boundary points.</returns>
        public override gPoints GetOutLine()
        {
            // When the extrusion is the default direction, the base outline is enough. Otherwise
            // the outline is taken from the rendered bounds, flattened in ECS and mapped back.
            if (ExtrusionVector.Is001())
                return base.GetOutLine();

            BoundingBoxRender render = new BoundingBoxRender(0.01);
            render.StartDraw(true);//start
            if (render.Started)
            {
                this.Draw(render);
                render.EndDraw();//end
            }
            gPoints pts = render.Points;
            this.ECSMatrix.GetInvertion().Transform(pts);
            pts = pts.GetOutlineBoundary();
            this.ECSMatrix.Transform(pts);
            return pts;
        }
        #endregion 
        #region Serialize Functions
        /// <summary>
        /// Called to serialize class properties.
        /// </summary>
        /// <param name="serializer">Serializing instance</param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The getter is tested but the field is written. Inside a polyhatch the field is saved
            // according to the hatch's thickness, not the curve's own.
            if(this.Thickness!=0)
                serializer.Serialize(this.mThickness, "Thickness");
            if(!this.ExtrusionVector.Is001())
                serializer.Serialize(this.mExtrusionVector, "ExtrusionVector");
            // The clamped value is written, so an angle above 90 is saved as 90.
            if (this.SmoothAngle!=-1)
                serializer.Serialize(this.SmoothAngle, "SmoothAngle");
        }
        /// <summary>
        /// Called to deserialize class properties.
        /// </summary>
        /// <param name="deserializer">DeSerializing instance</param>
        /// <param name="fieldname">The fieldname of datastream</param>
        /// <param name="value">The value of field</param>
        /// <returns>True if successfuly processed</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Base fields are consumed first. The names below are handled only if the base class
            // did not claim them.
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "Thickness")
            {
                this.mThickness =(double) value;
            }
            else if (fieldname == "ExtrusionVector")
            {
                this.mExtrusionVector = (Vector)value;
            }
            else if (fieldname == "SmoothAngle")
            {
                this._SmoothAngle = (double)value;
            }
            else
                return false;

            return true;
        }
        #endregion 
    }
    
}
