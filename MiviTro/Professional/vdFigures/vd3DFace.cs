/*
 * Represents a face whose corners are held in a point list, with a bit mask deciding which edges
 * are drawn. Grip moves, transforms and Reverse each work on a clone of the corner list and assign
 * it back through the VertexList setter, so the modify events and undo history see one change.
 * Drawing, exploding and object snaps walk the corners as a closed loop, edge k running from
 * corner k to corner (k + 1) modulo the count.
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
    /// A face of three or four corners in 3D. Bit k of EdgeVisibility set hides the edge that starts at corner k.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(Ivd3DFace))]
    [Guid("2B4D6F80-1A3C-4E5F-8B7D-9C0E1F2A3B4C")]
    public class vd3DFace : vdFigure, Ivd3DFace
    {
        /// <summary>
        /// Corners in order; created empty on first read of VertexList, so that property never
        /// returns null.
        /// </summary>
        gPoints mVertexList;
        /// <summary>
        /// Bit k set hides edge k, from corner k to the next. For four corners the value 5 (bits 0
        /// and 2) hides edges 0→1 and 2→3.
        /// </summary>
        int mEdgeVisibility;

        public vd3DFace() { }

        public vd3DFace(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public vd3DFace(vdDocument doc, gPoint p1, gPoint p2, gPoint p3, gPoint p4, int edgeVisibility) : this(doc)
        {
            // Each point is copied, so later changes to the caller's points do not move the face.
            mVertexList = new gPoints();
            mVertexList.Add(new gPoint(p1));
            mVertexList.Add(new gPoint(p2));
            mVertexList.Add(new gPoint(p3));
            mVertexList.Add(new gPoint(p4));
            mEdgeVisibility = edgeVisibility;
        }

        public gPoints VertexList
        {
            get
            {
                if (mVertexList == null) mVertexList = new gPoints();
                return mVertexList;
            }
            set
            {
                // When a before-modify handler refuses, nothing is recorded or changed.
                if (!RaiseOnBeforeModify("VertexList", value)) return;
                AddHistory("VertexList", value);
                mVertexList = value;
                RaiseOnAfterModify("VertexList");
            }
        }

        public int EdgeVisibility
        {
            get { return mEdgeVisibility; }
            set
            {
                // An unchanged value returns early, so no event or history entry is produced.
                if (mEdgeVisibility == value) return;
                if (!RaiseOnBeforeModify("EdgeVisibility", value)) return;
                AddHistory("EdgeVisibility", value);
                mEdgeVisibility = value;
                RaiseOnAfterModify("EdgeVisibility");
            }
        }

        public override Box BoundingBox
        {
            get
            {
                lock (this)
                {
                    // The box is filled from the corners only while it is empty and is reused as
                    // long as it is not.
                    if (mBoundBox.IsEmpty) mBoundBox.AddPoints(VertexList);
                    return mBoundBox;
                }
            }
        }

        public double Area()
        {
            gPoints p = (gPoints)VertexList.Clone();
            // Fewer than three corners cannot span a plane, so the area is 0.
            if (p.Count < 3) return 0;
            // The normal comes from the first three corners; Area3D measures the polygon against
            // it and the sign, which follows the winding, is dropped.
            Vector n = Vector.NormalVector(p[0], p[1], p[2]);
            return Math.Abs(p.Area3D(n));
        }

        public void Reverse()
        {
            gPoints p = (gPoints)VertexList.Clone();
            // Reversing the corner order flips the winding; the new list goes through the setter.
            p.Reverse();
            VertexList = p;
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                // When ListStart reports true, the render's status is returned without drawing the
                // face.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus ret = base.Draw(render);
                // Geometry is drawn only when the base draw succeeded and there are at least three
                // corners.
                if (ret == vdRender.DrawStatus.Successed && VertexList.Count >= 3)
                {
                    // Wire modes draw only the visible edges as lines; every other mode fills the
                    // whole polygon, where the edge bits have no effect.
                    bool wire = render.RenderMode == vdRender.Mode.Wire2d || render.RenderMode == vdRender.Mode.Wire3d || render.RenderMode == vdRender.Mode.Wire2dGdiPlus;
                    if (wire)
                    {
                        for (int k = 0; k < VertexList.Count; k++)
                            if ((mEdgeVisibility & (1 << k)) == 0)
                                render.DrawLine(this, VertexList[k], VertexList[(k + 1) % VertexList.Count]);
                    }
                    else render.DrawSolidPolygon(this, VertexList, vdRender.PolygonType.polygonNormal);
                    // After drawing the face, the render's own status becomes the result.
                    ret = render.StatusDraw;
                }
                AfterDraw(render);
                if (ListEnd(render)) return render.StatusDraw;
                return ret;
            }
        }

        public override gPoints GetGripPoints()
        {
            return GripPointsOf(VertexList);
        }

        public override int GetValidGripPointsItems()
        {
            return VertexList.Count;
        }

        public override void MoveGripPointsAt(MiviTro.Geometry.Int32Array Indexes, double dx, double dy, double dz)
        {
            // An empty index list or a zero move changes nothing and raises no event.
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            // A handler that returns true has handled the move itself.
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            gPoints p = (gPoints)VertexList.Clone();
            foreach (int i in Indexes)
            {
                // Indexes outside the corner list are skipped: with four corners, 4 or -1 is
                // ignored.
                if (i < 0 || i >= p.Count) continue;
                p[i].x += dx; p[i].y += dy; p[i].z += dz;
            }
            VertexList = p;
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            // A unit matrix leaves the face unchanged, so no history entry is made.
            if (mat.IsUnitMatrix()) return;
            gPoints p = (gPoints)VertexList.Clone();
            mat.Transform(p);
            VertexList = p;
            base.Transformby(mat);
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            for (int k = 0; k < VertexList.Count; k++)
            {
                // Hidden edges produce no line; with EdgeVisibility 0 and four corners four lines
                // result, each matched to this face's properties.
                if ((mEdgeVisibility & (1 << k)) != 0) continue;
                vdLine l = new vdLine(Document, VertexList[k], VertexList[(k + 1) % VertexList.Count]);
                l.MatchProperties(this, Document);
                ret.AddItem(l);
            }
            return ret;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // The count is remembered so the return value reports whether this call added any snap
            // point.
            int start = osnaps.Count;
            IvdRenderViewProperties rp = osnaps.RenderingObject as IvdRenderViewProperties;
            for (int k = 0; k < VertexList.Count; k++)
            {
                gPoint a = VertexList[k], b = VertexList[(k + 1) % VertexList.Count];
                // END snaps to each corner; MID snaps to the midpoint of each edge, skipping edges
                // whose two corners coincide.
                if (mode == OsnapMode.END) osnaps.AddItem(new OsnapPoint(a, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
                else if (mode == OsnapMode.MID && !a.Equals(b)) osnaps.AddItem(new OsnapPoint(gPoint.MidPoint(a, b), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
            }
            return osnaps.Count > start;
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vd3DFace from = _from as vd3DFace;
            if (from == null) return;
            // The corner list is cloned so the two faces do not share points.
            mVertexList = (gPoints)from.VertexList.Clone();
            mEdgeVisibility = from.mEdgeVisibility;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(VertexList, "VertexList");
            serializer.Serialize(mEdgeVisibility, "EdgeVisibility");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                // Stored directly, bypassing the setter, so loading raises no modify events and
                // records no history.
                case "VertexList": mVertexList = (gPoints)value; return true;
                case "EdgeVisibility": mEdgeVisibility = (int)value; return true;
            }
            return false;
        }

        public override int GetCompareHash()
        {
            // Built from the type and the corners only.
            return (17 * 23 + GetType().GetHashCode()) * 23 + VertexList.GetCompareHashCode();
        }
    }
}
