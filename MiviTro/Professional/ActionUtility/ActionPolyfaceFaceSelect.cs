/*
 * Lets the user pick faces of one polyface by clicking and keeps them as face ids that are drawn
 * as filled polygons in screen mode. SelectFaces hit-tests only the polyface's model faces and
 * returns the UserId of the first hit, or -1. Left clicks add, toggle or replace ids in
 * mDefaultSelection; a right click finishes the action and Escape cancels it. In single-select
 * mode the face under the cursor is tracked on every move and drawn by PureDraw, and the first
 * successful click finishes the action.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Professional.vdCollections;
using static MiviTro.Render.RenderSelect;

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// Face-picking action for a single polyface; ids in mDefaultSelection stay unique because each
    /// one is checked with ContainsPos before it is added.
    /// </summary>
    internal class ActionPolyfaceFaceSelect : BaseAction
    {
        vdPolyface mPolyface;
        vdLayout mLayout;

        /// <summary>
        /// Selected face ids as returned by SelectFaces; each one is passed to getSegmentPoints
        /// when drawing.
        /// </summary>
        Int32Array mDefaultSelection;

        /// <summary>
        /// When true, the face under the cursor is tracked while the mouse moves and one successful
        /// click ends the action.
        /// </summary>
        bool mSelectOne = false;

        public ActionPolyfaceFaceSelect(vdLayout layout, vdPolyface pface)
        {
            mPolyface = pface;
            mLayout = layout;

            mDefaultSelection = new Int32Array();

        }

        internal ActionPolyfaceFaceSelect(vdLayout layout, vdPolyface pface, bool selectone)
            : this(layout, pface)
        {
            mSelectOne = selectone;
        }

        public override bool UserWaiting
        {
            get
            {
                return true;
            }
        }
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            return false;
        }

        /// <summary>
        /// Returns a copy of the selected ids, so callers cannot change the action's own list.
        /// </summary>
        public override object Value
        {
            get
            {
                Int32Array ret = new Int32Array();
                foreach (int item in mDefaultSelection)
                {
                    ret.Add(item);
                }
                return ret;
            }
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);

            if (e.KeyValue == 27)
                CancelAction(this);
        }

        public override bool ShowOnPaint
        {
            get
            {
                return false;
            }
        }

        public override bool ContainsScreenPaints
        {
            get
            {
                return mDefaultSelection != null && mDefaultSelection.Count > 0;
            }
        }

        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (!IsStarted) return;
            base.ScreenPaint(render);
            DrawSelection(render);
        }

        protected void DrawItems(vdRender render)
        {
            if ((mDefaultSelection != null) && (mLayout != null) && (mLayout.Document != null) && (mDefaultSelection.Count > 0))
            {
                mPolyface.PrepareBeforeDraw(render);
                foreach (int item in mDefaultSelection)
                {
                    // Each selected id is turned into its outline points and drawn as a solid
                    // polygon.
                    gPoint[] pts = mPolyface.getSegmentPoints(item, false);
                    render.DrawSolidPolygon(this, pts, vdRender.PolygonType.None);
                    pts = null;
                    if (render.StatusDraw == vdRender.DrawStatus.UserInterrupt) break;
                }
                mPolyface.AfterDraw(render);
            }
        }

        public override bool DeActivated()
        {
            if (!base.DeActivated()) return false;
            mLayout.RefreshGraphicsControl(Render.control);
            return true;
        }

        public override void Start()
        {
            base.Start();
        }

        protected override void End()
        {
            base.End();
            mLayout.RefreshGraphicsControl(Render.control);
        }
        protected void DrawSelection(ActionWrapperRender render)
        {
            bool started = render.Started;
            bool screenMode = render.SetScreenMode(true);

            if (!started)
            {
                render.StartDraw(true);
            }

            if (render.Started)
            {
                mLayout.Document.PushFreezeActionsTrue();
                render.PushHighLightFilter(MiviTro.Render.vdRender.HighLightFilter.None);
                mLayout.Document.PushLayoutFrozenLayers(mLayout.ActiveViewPort);

                DrawItems(render);

                mLayout.Document.PopLayoutFrozenLayers();
                render.PopHighLightFilter();

                mLayout.Document.PopFreezeActions();

                if (!started)
                    render.EndDraw();
            }

            render.SetScreenMode(screenMode);

        }

        /// <summary>
        /// Face under the cursor in single-select mode, or -1 when the cursor is over no face of
        /// this polyface.
        /// </summary>
        int mActiveFace = -1;
        /// <summary>
        /// Returns -1 when the filtered hit list is empty or when its first hit belongs to another
        /// entity.
        /// </summary>
        private int SelectFaces(System.Drawing.Point pt)
        {
            RenterSelectObjectArray selEnts = null;
            vdEntities collection = new vdEntities();
            collection.AddItem(mPolyface);
            vdRender.DrawStatus txtsel = mLayout.Select3d(true, MiviTro.Render.vdglTypes.ScanFlag.SCAN_MODEL_FACES,
                Geometry.OsnapMode.NONE, collection, Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableModifyEntity,
                pt, mLayout.Render.GlobalProperties.PickSizeScaled, false, out selEnts);
            selEnts = mLayout.getFilterSelect(selEnts, Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableModifyEntity, Professional.Constants.VdConstFilterFig.FILTERFIG_POLYFACE_FACE_SELECT);

            if (selEnts == null || selEnts.Count == 0)
                return -1;

            vdPolyface pface = selEnts[0].Outer() as vdPolyface;
            if (pface != mPolyface)
                return -1;
            return selEnts[0].UserId;
        }

        /// <summary>
        /// Only single-select mode updates the hover face; otherwise mActiveFace stays -1 and
        /// PureDraw draws nothing extra.
        /// </summary>
        protected override void OnPositionChanged(gPoint newPosition)
        {
            if (!mSelectOne) return;
            mActiveFace = SelectFaces(GdiMouseLocation);
        }

        /// <summary>
        /// Draws the hover face with highlighting turned off, inside PrepareBeforeDraw and
        /// AfterDraw, then pops the highlight filter it pushed.
        /// </summary>
        protected override void PureDraw()
        {
            base.PureDraw();
            if (mActiveFace == -1) return;

            Render.PushHighLightFilter(vdRender.HighLightFilter.None);

            mPolyface.PrepareBeforeDraw(Render);
            gPoint[] pts = mPolyface.getSegmentPoints(mActiveFace, false);
            Render.DrawSolidPolygon(this, pts, vdRender.PolygonType.None);
            mPolyface.AfterDraw(Render);
            Render.PopHighLightFilter();
        }
        public override void MouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (!IsStarted) return;
            if (!m_Visible) Show();
            if (!m_Visible) return;

            if (e.Button == MouseButtons.Right)
            {
                FinishAction(this);
                return;
            }

            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            bool pickAddPresssed = (PressedKeyCode & Render.GlobalProperties.SelectActionKey) == Render.GlobalProperties.SelectActionKey;

            int ret = SelectFaces(GdiMouseLocation);
            // A click that hits no face of this polyface leaves the selection as it is, even when
            // it would otherwise be cleared.
            if (ret == -1)
                return;


            // Without the select key held and without global PickAdd, the new face replaces the
            // current selection.
            if (!pickAddPresssed && !Render.GlobalProperties.PickAdd)
                mDefaultSelection.RemoveAll();

            bool found = false;
            int pos = 0;
            pos = mDefaultSelection.ContainsPos(ret);
            found = (pos != -1);

            // With the key held, a face that is already selected is removed and a new one is
            // added; without it, faces are only added.
            if (pickAddPresssed)
            {
                if (found)
                    mDefaultSelection.RemoveAt(pos);
                else
                    mDefaultSelection.AddItem(ret);
            }
            else
            {
                if (!found)
                    mDefaultSelection.AddItem(ret);
            }

            // In single-select mode the first successful click finishes the action, even if it
            // removed the face from the selection.
            if (mSelectOne)
            {
                FinishAction(this);
                return;
            }
            // Toggling or replacing can remove faces, so the whole control is refreshed; a pure
            // add under PickAdd only draws the selection on top.
            if (pickAddPresssed || !Render.GlobalProperties.PickAdd)
            {
                mLayout.RefreshGraphicsControl(null);
                return;
            }

            DrawSelection(Render);

        }

    }
}
