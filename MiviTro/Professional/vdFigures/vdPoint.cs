/*
 * A single-point figure: InsertionPoint holds its location and ExtrusionVector its plane. Draw
 * renders the mark set by the owning document's point style mode and size, not by anything stored
 * on the point. Property setters run the modify events and history before they change state.
 * Grips, osnaps, transforms and property matching all act on that one insertion point. The
 * bounding box is built lazily from the point plus half the pen width, under the same lock on the
 * instance that Draw takes.
 */
using System;
using System.Runtime.InteropServices;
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
    /// A point at InsertionPoint, drawn as a small cross of a few pixels.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdPoint))]
    [Guid("7C9E1A3B-5D7F-4091-A2B4-C6D8E0F1A3B5")]
    public class vdPoint : vdFigure, IvdPoint
    {
        /// <summary>
        /// Created on first read of InsertionPoint, so the property never returns null; the setter
        /// copies into this object instead of replacing it.
        /// </summary>
        gPoint mInsertionPoint;
        /// <summary>
        /// Created lazily as a default Vector; Serialize skips it while Is001 is true.
        /// </summary>
        Vector mExtrusionVector;

        public vdPoint() { }

        public vdPoint(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public vdPoint(vdDocument doc, gPoint insertionPoint) : this(doc)
        {
            // Stores a new gPoint built from the argument rather than the caller's object.
            mInsertionPoint = new gPoint(insertionPoint);
        }

        public gPoint InsertionPoint
        {
            get
            {
                if (mInsertionPoint == null) mInsertionPoint = new gPoint();
                return mInsertionPoint;
            }
            set
            {
                // Setting a point equal within Globals.DefaultPointEquality does nothing: no
                // events and no history entry.
                if (InsertionPoint.AreEqual(value, Globals.DefaultPointEquality)) return;
                // A before-modify handler that returns false cancels the change.
                if (!RaiseOnBeforeModify("InsertionPoint", value)) return;
                AddHistory("InsertionPoint", value);
                // Copies into the existing point, so references already taken from the getter see
                // the new coordinates.
                InsertionPoint.CopyFrom(value);
                RaiseOnAfterModify("InsertionPoint");
            }
        }

        public Vector ExtrusionVector
        {
            get
            {
                if (mExtrusionVector == null) mExtrusionVector = new Vector();
                return mExtrusionVector;
            }
            set
            {
                // Unlike InsertionPoint there is no equality check, so assigning the same vector
                // still raises the events and records history.
                if (!RaiseOnBeforeModify("ExtrusionVector", value)) return;
                AddHistory("ExtrusionVector", value);
                // Keeps the caller's vector itself, and drops the cached mEcsMatrix because it
                // depends on the extrusion.
                mExtrusionVector = value;
                mEcsMatrix = null;
                RaiseOnAfterModify("ExtrusionVector");
            }
        }

        /// <summary>The point cross is drawn in the view plane.</summary>
        public bool AlignToView { get; set; }

        /// <summary>With AlignToView, the size of the cross in pixels (0: the default).</summary>
        public int AlignToViewSize { get; set; }

        public override Box BoundingBox
        {
            get
            {
                lock (this)
                {
                    // Built only while the box is empty; it grows by PenWidth / 2, for example 0.2
                    // for a pen width of 0.4.
                    if (mBoundBox.IsEmpty)
                    {
                        mBoundBox.AddPoint(InsertionPoint);
                        mBoundBox.AddWidth(PenWidth / 2.0);
                    }
                    return mBoundBox;
                }
            }
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                // If ListStart returns true, the render status is returned at once and nothing
                // else runs, not even AfterDraw.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus ret = base.Draw(render);
                // The mark is drawn only when the base draw succeeded; AfterDraw still runs on any
                // other status.
                if (ret == vdRender.DrawStatus.Successed)
                {
                    // The document's point style: mode 0 dot, 1 nothing, 2 plus, 3 cross, 4 tick, +32 circle, +64 square;
                    // a size above zero is in drawing units, else a percent of the view height (0 gives 5%).
                    int mode = Document != null ? Document.PointStyleMode : 0;
                    double size = Document != null ? Document.PointStyleSize : 0.0;
                    // d is the half-size of the mark. With ViewSize 200, size 0 gives 200 * 5 /
                    // 100 / 2 = 5, size -10 gives 10, and size 4 gives 2.
                    double d = (size > 0.0 ? size : render.ViewSize * (size < 0.0 ? -size : 5.0) / 100.0) / 2.0;
                    gPoint p = InsertionPoint;
                    // Only the low three bits pick the shape; 1, 5, 6 and 7 match no case and draw
                    // no shape, while bits 32 and 64 can still add a circle or square.
                    switch (mode & 7)
                    {
                        case 0: render.DrawPoint(this, p); break;
                        case 2: render.DrawLine(this, new gPoint(p.x - d, p.y, p.z), new gPoint(p.x + d, p.y, p.z)); render.DrawLine(this, new gPoint(p.x, p.y - d, p.z), new gPoint(p.x, p.y + d, p.z)); break;
                        case 3: render.DrawLine(this, new gPoint(p.x - d, p.y - d, p.z), new gPoint(p.x + d, p.y + d, p.z)); render.DrawLine(this, new gPoint(p.x - d, p.y + d, p.z), new gPoint(p.x + d, p.y - d, p.z)); break;
                        // The tick runs from the point upward by d only.
                        case 4: render.DrawLine(this, p, new gPoint(p.x, p.y + d, p.z)); break;
                    }
                    if ((mode & 32) != 0) render.DrawArc(this, p, 0.0, Globals.TwoPI, d);
                    // The square is a five-point polyline that returns to its first corner, with
                    // half-side d around the point.
                    if ((mode & 64) != 0) render.DrawPLine(this, new gPoints(new gPoint[] { new gPoint(p.x - d, p.y - d, p.z), new gPoint(p.x + d, p.y - d, p.z), new gPoint(p.x + d, p.y + d, p.z), new gPoint(p.x - d, p.y + d, p.z), new gPoint(p.x - d, p.y - d, p.z) }));
                    ret = render.StatusDraw;
                }
                AfterDraw(render);
                if (ListEnd(render)) return render.StatusDraw;
                return ret;
            }
        }

        public override gPoints GetGripPoints()
        {
            mGipPoints = new gPoints();
            // A handler that returns true supplies the grips itself, and the default single grip
            // is not added.
            if (RaiseOnGetGripPoints(mGipPoints)) return mGipPoints;
            mGipPoints.Add(new gPoint(InsertionPoint));
            return mGipPoints;
        }

        public override int GetValidGripPointsItems()
        {
            return 1;
        }

        public override void MoveGripPointsAt(MiviTro.Geometry.Int32Array Indexes, double dx, double dy, double dz)
        {
            // Any nonempty index list moves the one point; empty lists and zero offsets do
            // nothing.
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            // Goes through the setter, so the modify events and history apply.
            InsertionPoint = InsertionPoint + new gPoint(dx, dy, dz);
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            // An identity matrix is skipped entirely, including base.Transformby.
            if (mat.IsUnitMatrix()) return;
            InsertionPoint = mat.Transform(InsertionPoint);
            base.Transformby(mat);
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // Only NODE and END snaps are offered, both at the insertion point.
            if (mode != OsnapMode.NODE && mode != OsnapMode.END) return false;
            osnaps.AddItem(new OsnapPoint(InsertionPoint, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
            return true;
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdPoint from = _from as vdPoint;
            if (from == null) return;
            // New objects are built so the two figures do not share their point or vector.
            mInsertionPoint = new gPoint(from.InsertionPoint);
            mExtrusionVector = new Vector(from.ExtrusionVector);
            AlignToView = from.AlignToView;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(InsertionPoint, "InsertionPoint");
            // The extrusion is written only when it exists and Is001 is false; if it is absent on
            // load, the field stays null and the getter supplies a default Vector.
            if (mExtrusionVector != null && !mExtrusionVector.Is001()) serializer.Serialize(mExtrusionVector, "ExtrusionVector");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields the base class recognises are consumed there first.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "InsertionPoint": mInsertionPoint = (gPoint)value; return true;
                case "ExtrusionVector": mExtrusionVector = (Vector)value; return true;
            }
            return false;
        }

        public override int GetCompareHash()
        {
            // Only the type and the insertion point take part, so points that differ only in
            // extrusion or draw settings hash alike.
            return (17 * 23 + GetType().GetHashCode()) * 23 + Globals.GetCompareHash(InsertionPoint);
        }
    }
}
