/*
 * Extends entity selection so that each selection boundary the user supplies, either a box or a
 * point list, is kept as a polygon. After every parsed input, the osnap list is rebuilt from the
 * grip points of the selected figures that fall inside any of the kept polygons. DrawItems draws
 * the base items first and then draws those osnaps as boxes.
 */
using MiviTro.Geometry;
using MiviTro.Actions;
using System.Windows.Forms;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Generics;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionSelectEntitiesWithGrips : ActionSelectEntities
    {
        /// <summary>
        /// Polygons are only added here, never removed, so osnaps cover every boundary given during
        /// the action.
        /// </summary>
        vdArray<gPoints> mSelectionPolygon = new vdArray<gPoints>();
        /// <summary>
        /// Cleared and refilled on each AddOsnaps call. It holds the grip points in their
        /// untransformed coordinates.
        /// </summary>
        OsnapPoints tempOsnaps = new OsnapPoints((gPoint)null);

        public ActionSelectEntitiesWithGrips(vdLayout layout, vdSelection selset)
            : base(layout, selset, false)
        {
        }
        public vdArray<gPoints> SelectionPolygon
        {
            get
            {
                return mSelectionPolygon;
            }
        }
        protected override void OnGetUserParsed(gPoints pts)
        {
            // A null boundary adds no polygon but still rebuilds the osnaps against the polygons
            // already kept.
            if (pts != null)
                AddSelectionPolygon(pts);
            AddOsnaps();
        }
        bool AddOsnaps()
        {
            tempOsnaps.RemoveAll();
            foreach (gPoints selectionPolygon in mSelectionPolygon)
            {
                AddSelectedOsnaps(selectionPolygon);
            }
            return true;
        }

        bool AddSelectedOsnaps(gPoints pts)
        {
            // A polygon with zero area contributes no osnaps.
            if (pts == null || Globals.AreEqual(pts.Area(), 0, Globals.DefaultAreaEquality))
                return false;

            foreach (vdFigure ent in Value as vdSelection)
            {
                gPoints gpts = ent.GetGripPoints();

                foreach (gPoint pt in gpts)
                {
                    // Only the inside test uses the point transformed by CurrentMatrix. The stored
                    // osnap keeps the original grip coordinates.
                    gPoint point = Render.CurrentMatrix.Transform(pt);
                    if (pts.IsPointInside(point))
                    {
                        OsnapPoint osnap = new OsnapPoint();
                        osnap.SetValue(pt.x, pt.y, pt.z);
                        tempOsnaps.AddItem(osnap);
                    }
                }
            }
            return true;
        }
        void AddSelectionPolygon(object selectionBoundary)
        {
            gPoints roi = new gPoints();
            // A box becomes four corners in this order: lower-right, lower-left at ZMin,
            // upper-left, and upper-right at ZMax.
            if (selectionBoundary is Box)
            {
                Box selectionBox = selectionBoundary as Box;
                roi.Add(new gPoint(selectionBox.LowerRight));
                roi.Add(new gPoint(selectionBox.Left, selectionBox.Bottom, selectionBox.ZMin));
                roi.Add(new gPoint(selectionBox.UpperLeft));
                roi.Add(new gPoint(selectionBox.Right, selectionBox.Top, selectionBox.ZMax));
            }
            else if (selectionBoundary is gPoints)
            {
                roi = selectionBoundary as gPoints;
            }
            // A boundary of any other type still adds an empty point list.
            mSelectionPolygon.AddItem(roi);

        }
        void DrawOsnaps()
        {
            Matrix CurrentMatrix = Render.CurrentMatrix;
            // The pen style and highlight filter are pushed, then popped in reverse order, so
            // later drawing does not inherit the osnap color.
            Render.PushPenstyle(Render.GlobalProperties.OsnapColor, 0);
            Render.PushHighLightFilter(vdRender.HighLightFilter.eAlways);
            foreach (OsnapPoint osnap in tempOsnaps)
            {
                DrawOsnap(osnap);
            }
            Render.PopHighLightFilter();
            Render.PopPenstyle();
        }
        void DrawOsnap(OsnapPoint item)
        {
            gPoint pixel = Render.World2Pixelmatrix.projectTransform(item);

            // The projected pixel is truncated to whole pixels for the GDI box of size
            // OsnapSizeScaled.
            Render.DrawGdiBox(new System.Drawing.Point((int)pixel.x, (int)pixel.y),
                            Render.GlobalProperties.OsnapSizeScaled);
        }

        protected override vdRender.DrawStatus DrawItems(BaseAction action, vdRender vportRender = null)
        {
            var status = base.DrawItems(action, vportRender);
            // The osnaps are drawn after the base items.
            DrawOsnaps();
            return status;
        }
    }
}
