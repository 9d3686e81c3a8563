/*
 * Lets the user pick edges of one polyface by clicking, and keeps those edges as line segments
 * that are drawn in screen mode. The constructor seeds the selection from a first screen point,
 * and each left click calls SelectEdges again to hit-test the polyface and add, toggle or replace
 * edges. A right click finishes the action and Escape cancels it. Value hands back the stored
 * FaceList positions of the selected edges. DrawSelection wraps DrawItems in balanced render and
 * document push/pop calls, so it works whether or not a draw pass is already running.
 */
using System;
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
    /// Pairs an edge's line segment with the FaceList position that SelectEdges computed for the
    /// edge's start vertex; that position is the key used to find duplicates and to toggle edges.
    /// </summary>
    internal class LineSegmentColorFaceIndex
    {
        linesegment mLine;
        int mFaceIndex;

        public LineSegmentColorFaceIndex()
        {
        }

        public LineSegmentColorFaceIndex(linesegment line, int faceindex)
        {
            mLine = line;
            mFaceIndex = faceindex;
        }

        public linesegment Line
        {
            get { return mLine; }
            set { mLine = value; }
        }

        public int FaceIndex
        {
            get { return mFaceIndex; }
            set { mFaceIndex = value; }
        }
    }


    /// <summary>
    /// Edge-picking action for a single polyface; the selection lives in mDefaultSelection, where
    /// each FaceIndex value appears at most once because every add is checked with contains first.
    /// </summary>
    internal class ActionPolyfaceEdgeSelect : BaseAction
    {
        vdPolyface mPolyface;
        vdLayout mLayout;

        vdArray<LineSegmentColorFaceIndex> mDefaultSelection;
        /// <summary>
        /// The initial selection is whatever SelectEdges finds at firstedge; an empty result simply
        /// starts the action with nothing selected.
        /// </summary>
        public ActionPolyfaceEdgeSelect(vdLayout layout, vdPolyface pface, Point firstedge)
        {
            ValueTypeProp |= valueType.SELECTEDPOSTION;

            mPolyface = pface;
            mLayout = layout;
            mDefaultSelection = new vdArray<LineSegmentColorFaceIndex>();
            mDefaultSelection = SelectEdges(firstedge);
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
        /// Builds a new Int32Array on each read, holding one FaceList position per selected edge in
        /// selection order, so callers never get the internal list.
        /// </summary>
        public override object Value
        {
            get
            {
                Int32Array ret = new Int32Array();
                foreach (LineSegmentColorFaceIndex item in mDefaultSelection)
                {
                    ret.Add(item.FaceIndex);
                }
                return ret;
            }
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);

            // Key value 27 is Escape, which cancels the action instead of finishing it.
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

        /// <summary>
        /// Screen painting is only requested while at least one edge is selected.
        /// </summary>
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


        /// <summary>
        /// Linear search by FaceIndex that returns the list position of the first match, or -1 when
        /// there is none.
        /// </summary>
        private int contains(vdArray<LineSegmentColorFaceIndex> ret, int FaceIndex)
        {
            int i = 0;
            foreach (LineSegmentColorFaceIndex item in ret)
            {
                if (FaceIndex == item.FaceIndex)
                    return i;
                i++;
            }

            return -1;
        }

        /// <summary>
        /// Hit-tests only this polyface at screen point pt and turns every edge hit into a segment,
        /// skipping edges whose FaceIndex is already in the result; any miss returns an empty
        /// array, never null.
        /// </summary>
        private vdArray<LineSegmentColorFaceIndex> SelectEdges(System.Drawing.Point pt)
        {
            vdArray<LineSegmentColorFaceIndex> ret = new vdArray<LineSegmentColorFaceIndex>();
            RenterSelectObjectArray selEnts = null;
            vdEntities collection = new vdEntities();
            collection.AddItem(mPolyface);
            vdRender.DrawStatus txtsel = mLayout.Select3d(true, MiviTro.Render.vdglTypes.ScanFlag.SCAN_EVERYTHING,
                Geometry.OsnapMode.NONE, collection, Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableModifyEntity,
                pt, mLayout.Render.GlobalProperties.PickSizeScaled, false, out selEnts);
            // The raw hits are filtered with the polyface edge-select filter before they are read.
            selEnts = mLayout.getFilterSelect(selEnts, Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableModifyEntity, Professional.Constants.VdConstFilterFig.FILTERFIG_POLYFACE_EDGE_SELECT);

            if (selEnts == null || selEnts.Count == 0)
                return ret;

            // Only the owner of the first hit is checked; if it is not this polyface, nothing is
            // selected.
            vdPolyface pface = selEnts[0].Outer() as vdPolyface;
            if (pface != mPolyface)
                return ret;

            for (int i = 0; i < selEnts.Count; i++)
            {
                for (int j = 0; j < selEnts[i].segments.Count; j++)
                {
                    int segmentid = selEnts[i].segments[j].segmentIndex;
                    // A segment index of -1 carries no edge and is skipped.
                    if (segmentid == -1)
                        continue;

                    // Each face takes five FaceList slots and a segment index holds four edges per
                    // face, so segment 6 gives mod 2 and position 1*5+2 = 7, the third vertex slot
                    // of the second face.
                    int modsegment = (segmentid % 4);
                    int faceindex = ((segmentid / 4) * 5) + (modsegment);
                    // Positions at or past the last FaceList entry are dropped, which keeps the
                    // faceindex + 1 read below inside the list.
                    if (faceindex < (mPolyface.FaceList.Count - 1))
                    {
                        if (contains(ret, faceindex) != -1)
                            continue;
                        // FaceList stores 1-based vertex indices; Abs drops any sign and -1 makes
                        // them 0-based for VertexList.
                        gPoint p1 = mPolyface.VertexList[System.Math.Abs(mPolyface.FaceList[faceindex]) - 1];
                        gPoint p2;
                        // Edges 0 to 2 run to the next vertex slot; edge 3 closes the face back to
                        // its first slot, so position 8 pairs with FaceList[5].
                        if (modsegment < 3)
                            p2 = mPolyface.VertexList[System.Math.Abs(mPolyface.FaceList[faceindex + 1]) - 1];
                        else
                            p2 = mPolyface.VertexList[System.Math.Abs(mPolyface.FaceList[faceindex - 3]) - 1];
                        ret.AddItem(new LineSegmentColorFaceIndex(new linesegment(p1, p2), faceindex));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// A right click ends the action with the current selection, and any button other than left
        /// is ignored.
        /// </summary>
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

            // True only when every bit of the configured select key is held in PressedKeyCode.
            bool pickAddPresssed = (PressedKeyCode & Render.GlobalProperties.SelectActionKey) == Render.GlobalProperties.SelectActionKey;

            vdArray<LineSegmentColorFaceIndex> ret = SelectEdges(GdiMouseLocation);

            // Without the held key and without global PickAdd, each click replaces the selection,
            // so it is cleared before the new hits are merged in.
            if (!pickAddPresssed && !Render.GlobalProperties.PickAdd)
                mDefaultSelection.RemoveAll();

            bool found = false;
            int pos = 0;
            foreach (LineSegmentColorFaceIndex ss in ret)
            {         
                pos = contains(mDefaultSelection, ss.FaceIndex);
                found = (pos != -1);

                // With the key held, a hit edge that is already selected is removed and a new one
                // is added; without the key, edges are only ever added.
                if (pickAddPresssed)
                {
                    if (found)
                        mDefaultSelection.RemoveAt(pos);
                    else
                        mDefaultSelection.AddItem(ss);
                }
                else
                {
                    if (!found)
                        mDefaultSelection.AddItem(ss);
                }
            }

            // Toggling or replacing can remove edges, so the view is fully refreshed; a pure add
            // under PickAdd only draws the selection on top.
            if (pickAddPresssed || !Render.GlobalProperties.PickAdd)
            {
                mLayout.RefreshGraphicsControl(null);
                return;
            }

            DrawSelection(Render);


        }

        protected void DrawItems(vdRender render)
        {
            // Draws nothing unless there is a selection, a layout and a document; every segment is
            // drawn between the polyface's PrepareBeforeDraw and AfterDraw calls.
            if ((mDefaultSelection != null) && (mLayout != null) && (mLayout.Document != null) && (mDefaultSelection.Count > 0))
            {
                mPolyface.PrepareBeforeDraw(render);

                foreach (LineSegmentColorFaceIndex index in mDefaultSelection)
                {
                    render.DrawLine(this, index.Line.StartPoint, index.Line.EndPoint);
                    // Stops drawing edges as soon as the render reports a user interrupt, but
                    // AfterDraw still runs.
                    if (render.StatusDraw == vdRender.DrawStatus.UserInterrupt) break;
                }
                mPolyface.AfterDraw(render);
            }
        }

        public override bool DeActivated()
        {
            if (!base.DeActivated()) return false;
            // After a successful base deactivation the graphics control is refreshed, which clears
            // the screen-mode overlay.
            mLayout.RefreshGraphicsControl(Render.control);
            return true;
        }

        public override void Start()
        {
            base.Start();
            // Draws the edges chosen by the constructor as soon as the action starts.
            DrawSelection(Render);
        }

        protected override void End()
        {
            base.End();
            mLayout.RefreshGraphicsControl(Render.control);
        }


        /// <summary>
        /// Draws the selection in screen mode and restores the render's previous screen mode
        /// afterwards.
        /// </summary>
        protected void DrawSelection(ActionWrapperRender render)
        {
            bool started = render.Started;
            bool screenMode = render.SetScreenMode(true);

            // Starts a draw pass only when none is running, and the matching EndDraw below runs
            // only in that case, so an outer pass is left open.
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

                // The document and render states are popped in the reverse order of the pushes so
                // the stacks stay balanced.
                mLayout.Document.PopLayoutFrozenLayers();
                render.PopHighLightFilter();

                mLayout.Document.PopFreezeActions();

                if (!started)
                    render.EndDraw();
            }

            render.SetScreenMode(screenMode);
        }
    }
}
