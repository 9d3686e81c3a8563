/*
 * Drags grip points of the selected figures from a reference point to the picked point, drawing a
 * live preview and then applying the move. Start hides the originals without recording undo.
 * PureDraw calls BreakDraw, which draws moved, deep-cloned copies each frame so the real figures
 * stay unchanged. FinishAction restores visibility and applies the real move inside one
 * "MOVEGRIPS" undo group. Grouped figures are translated whole, and other figures move only their
 * listed grips through MoveGripPointsAt. Selection and GripIndexes are parallel by position, and a
 * figure whose ReferenceObj is also selected is skipped in every pass.
 */
using System;
using MiviTro;
using MiviTro.Geometry;
using MiviTro.Professional;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.WinMessages;
using MiviTro.Serialize;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Actions;
using MiviTro.Professional.Utilities;

namespace MiviTro.Professional.ActionUtilities
{
    /// <summary>
    /// Exposed to COM with IBaseAction as its default interface and no generated class interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("7A9432D5-5EB3-4514-9E9B-80F38D33EE7B")]
    public class CmdMoveGripPoints : ActionGetRefPoint
    {
        /// <summary>
        /// Layout whose Document supplies the user/world matrices, undo history, redraw and
        /// group-grip setting used in every pass.
        /// </summary>
        MiviTro.Professional.vdPrimaries.vdLayout mLayout;

        public MiviTro.Professional.vdPrimaries.vdLayout Layout
        {
            get
            {
                return mLayout;
            }
        }
        MiviTro.Professional.vdCollections.vdSelection mSelection;
        /// <summary>
        /// Entry i lists the grip indexes to move on mSelection[i]; entries for figures handled as
        /// group members are never read.
        /// </summary>
        MiviTro.Generics.vdArray<MiviTro.Geometry.Int32Array> mGripIndexes;

        public CmdMoveGripPoints(MiviTro.Geometry.gPoint referencept, MiviTro.Professional.vdPrimaries.vdLayout layout, MiviTro.Professional.vdCollections.vdSelection selection, MiviTro.Generics.vdArray<MiviTro.Geometry.Int32Array> indexes)
        {
            // The reference point arrives in user coordinates but is stored in world coordinates,
            // because both FinishAction and BreakDraw subtract it from a world-transformed Value.
            this.ReferencePoint = layout.Document.User2WorldMatrix.Transform(referencept);
            mLayout=layout;
            mSelection = selection;
            mGripIndexes = indexes;
        }

        public MiviTro.Professional.vdCollections.vdSelection Selection
        {
            get { return mSelection; }
        }

        public MiviTro.Generics.vdArray<MiviTro.Geometry.Int32Array> GripIndexes
        {
            get { return mGripIndexes; }
        }


        /// <summary>
        /// Sets the visibility of each selected figure, or of every member of its non-deleted
        /// groups when group grips apply, and returns true if any figure changed so callers redraw
        /// only then. Undo recording is disabled around the changes so the toggling is not
        /// undoable, and PushEnable/PopEnable must stay paired.
        /// </summary>
        private bool SetSelectionInVisibility(MiviTro.Professional.vdPrimaries.vdFigure.VisibilityEnum visibility)
        {
            bool b = false;
            mLayout.Document.UndoHistory.PushEnable(false);
            for (int i = 0; i < mSelection.Count; i++)
            {
                MiviTro.Professional.vdPrimaries.vdFigure fig = mSelection[i];
                // Group handling applies only when the figure belongs to at least one group and
                // the document's GroupGrips is nonzero.
                bool isInGroup = (fig.BelongsTo != null) && (fig.BelongsTo.Count > 0) && (Layout.Document.GroupGrips != 0);
                bool isRef = fig is IvdReferenceObj && ((IvdReferenceObj)fig).ReferenceObj != null;
                if (isRef)
                {
                    // A figure whose reference object is itself in the selection is skipped, so
                    // the pair is not handled twice.
                    if (mSelection.FindItem(((IvdReferenceObj)fig).ReferenceObj))
                        continue;
                }

                if (isInGroup)
                {
                    foreach (vdGroup gr in fig.BelongsTo)
                    {
                        if (gr.Deleted)
                            continue;

                        foreach (vdFigure fig1 in gr)
                        {
                            if (fig1.visibility == visibility)
                                continue;

                            // When hiding, figure types that TestGripMoveInVisibleType rejects are
                            // left visible during the drag.
                            if (visibility == vdFigure.VisibilityEnum.Invisible && (!Layout.Document.TestGripMoveInVisibleType(fig1.GetType())))
                                continue;

                            fig1.visibility = visibility;
                            b = true;
                        }
                    }

                }
                else
                {
                    if (fig.visibility == visibility)
                        continue;

                    if (visibility == vdFigure.VisibilityEnum.Invisible && (!Layout.Document.TestGripMoveInVisibleType(fig.GetType())))
                        continue;

                    fig.visibility = visibility;
                    b = true;
                }
            }
            mLayout.Document.UndoHistory.PopEnable();
            return b;
        }


        /// <summary>
        /// Hides the originals so that only the moving preview copies are seen while dragging.
        /// </summary>
        public override void Start()
        {
            base.Start();

            if (SetSelectionInVisibility(vdFigure.VisibilityEnum.Invisible))
            {
                Layout.Document.Redraw(true);
            }
        }


        /// <summary>
        /// Restores visibility without moving anything.
        /// </summary>
        public override void CancelAction(MiviTro.Actions.BaseAction Action)
        {
            base.CancelAction(Action);

            if (SetSelectionInVisibility(vdFigure.VisibilityEnum.Visible))
            {
                Layout.Document.Redraw(true);
            }
        }

        public override void FinishAction(MiviTro.Actions.BaseAction Action)
        {
            // The filter event is raised before Value is read, so any change it makes to the
            // action point is used below.
            mLayout.Document.RaiseFilterActionPoint(Action);

            // Visibility is restored before the move, and the result is not checked here.
            SetSelectionInVisibility(vdFigure.VisibilityEnum.Visible);

            gPoint ptValue = (gPoint)Value;
            // ValuePointCS always returns UserCS, so this branch always runs and the delta is
            // taken in world coordinates, e.g. reference (1,1,0) and value (4,5,0) give dx=3,
            // dy=4, dz=0.
            if (ValuePointCS == ValuePointCoordinateSystem.UserCS)
            {
                ptValue = Layout.Document.User2WorldMatrix.Transform(ptValue);
            }
            double dx, dy, dz;
            dx = ptValue.x - ReferencePoint.x;
            dy = ptValue.y - ReferencePoint.y;
            dz = ptValue.z - ReferencePoint.z;

            // MoveGripPointsAt expects both points in user coordinates, so the stored world
            // reference is converted back, while Value is already in user coordinates.
            gPoint referencePt = Layout.Document.World2UserMatrix.Transform(ReferencePoint);
            gPoint valuePointCS = this.Value as gPoint;

            // Paired with the StoreUndoGroup(false) call below, so the whole move undoes as one
            // step.
            mLayout.Document.UndoHistory.StoreUndoGroup(true, "MOVEGRIPS");


            mLayout.Document.PushLayoutFrozenLayers(mLayout.ActiveViewPort);

            // Tracks group members already translated, so a figure reached through several groups
            // or several selected figures moves only once.
            MiviTro.Professional.vdCollections.vdEntities allMoved = new vdEntities();
            MiviTro.Geometry.Box allBox = null;

            for (int i = 0; i < mSelection.Count; i++)
            {
                MiviTro.Professional.vdPrimaries.vdFigure fig = mSelection[i];
                bool isInGroup = (fig.BelongsTo != null) && (fig.BelongsTo.Count > 0) && (Layout.Document.GroupGrips != 0);
                bool isRef = fig is IvdReferenceObj && ((IvdReferenceObj)fig).ReferenceObj != null;

                if (isRef)
                {
                    if (mSelection.FindItem(((IvdReferenceObj)fig).ReferenceObj))
                        continue;
                }


                if (isInGroup)
                {
                    // Group members are translated by the plain world delta rather than by grip.
                    MiviTro.Geometry.Matrix m1 = new MiviTro.Geometry.Matrix();
                    m1.TranslateMatrix(dx, dy, dz);
                    allBox = new MiviTro.Geometry.Box();

                    foreach (vdGroup gr in fig.BelongsTo)
                    {
                        if (gr.Deleted)
                            continue;
                        foreach (vdFigure fig1 in gr)
                        {
                            if (allMoved.FindItem(fig1))
                            {
                                continue;
                            }
                            fig1.Invalidate();
                            fig1.Transformby(m1);
                            fig1.Invalidate();
                            allBox.AddBox(fig1.BoundingBox);
                            allMoved.AddItem(fig1);
                        }
                    }
                }
                else
                {
                    // A figure that is not grouped moves only the grips listed at its own
                    // selection position.
                    MiviTro.Geometry.Int32Array ar = mGripIndexes[i];
                    fig.Invalidate();
                    MoveGripPointsAt(fig, ar, referencePt, valuePointCS, Layout.Document.User2WorldMatrix, this);
                    fig.Invalidate();
                }

            }

            // allBox stays null when no selected figure was handled as a group member.
            if (allBox != null)
            {
                mLayout.Document.ActionLayout.Entities.AddBoxToExtents(allBox);
            }

            // Extents are grown by the selection's bounding box after the move.
            mLayout.Document.ActionLayout.Entities.AddBoxToExtents(mSelection.GetBoundingBox());

            mLayout.Document.PopLayoutFrozenLayers();

            mLayout.Document.UndoHistory.StoreUndoGroup(false, "MOVEGRIPS");
            // The flag is set only while the base FinishAction runs, and any exception from it is
            // swallowed so the flag is always cleared afterwards.
            mLayout.Document.mbFreezeFilterActionPoint = true;
            try
            {
                base.FinishAction(Action);
            }
            catch
            {
            }
            mLayout.Document.mbFreezeFilterActionPoint = false;
        }

        /// <summary>
        /// Value is always reported in user coordinates.
        /// </summary>
        public override ValuePointCoordinateSystem ValuePointCS
        {
            get
            {
                return ValuePointCoordinateSystem.UserCS;
            }
        }

        /// <summary>
        /// Redraws the preview when the last BreakDraw was interrupted, and only while the action
        /// is visible, started, has a render, and the mouse is inside that render.
        /// </summary>
        public override void OnIdle()
        {
            base.OnIdle();

            if (!IsVisible) return;
            if (!IsStarted || this.Render == null) return;
            if (!this.Render.ContainsMouse()) return;
            if (!isalldraw) this.Draw();
        }

        /// <summary>
        /// Converts a user point to world coordinates, and for circles, arcs, ellipses and rects
        /// also projects it onto the figure's ECS plane at z=0. With a render, the projection is
        /// done in view space by combining the ECS with the current matrix and is then mapped back
        /// through the inverse.
        /// </summary>
        static gPoint User2World_FigProjection(Matrix User2WorldMatrix, gPoint UserCSPt, vdFigure fig, BaseAction action = null)
        {
            gPoint newCsPt = User2WorldMatrix.Transform(UserCSPt);
            if (fig is vdCircle || fig is vdArc || fig is vdEllipse || fig is vdRect)
            {
                Matrix eFigCSMatrix = fig.ECSMatrix;
                if (action != null && action.Render != null)
                {
                    Matrix curM = action.Render.CurrentMatrix;
                    Matrix curMInv = curM.GetInvertion();
                    Matrix m1 = eFigCSMatrix * curM;
                    gPoint tmp = curM.Transform(newCsPt);
                    tmp = Globals.getPlaneZatXY(m1, tmp, 0);
                    newCsPt = curMInv.Transform(tmp);
                }
                else
                {
                    newCsPt = Globals.getPlaneZatXY(eFigCSMatrix, newCsPt, 0);
                }
            }
            return newCsPt;
        }

        /// <summary>
        /// Both points are projected as the figure requires. When there is a single grip and a
        /// render is available, the grip's own constraint is applied: a Vector limits the move to
        /// that direction, and a Matrix projects both points onto that plane. The resulting delta
        /// is then passed to the figure.
        /// </summary>
        internal static void MoveGripPointsAt(MiviTro.Professional.vdPrimaries.vdFigure fig, MiviTro.Geometry.Int32Array indexes, gPoint usercs_from, gPoint usercs_to, Matrix User2WorldMatrix, BaseAction action = null)
        {
            usercs_to = User2World_FigProjection(User2WorldMatrix, usercs_to, fig, action);
            usercs_from = User2World_FigProjection(User2WorldMatrix, usercs_from, fig, action);
            if (action != null && action.Render != null)
            {
                object tmpobj = null;
                // A constraint is looked up only when exactly one grip is being moved.
                if (indexes.Count == 1)
                {
                    tmpobj = fig.GripIndexProjection(indexes[0]);
                }
                if (tmpobj != null)
                {
                    if (tmpobj is Vector)
                    {
                        Vector projVect = tmpobj as Vector;

                        Vector m1 = new Vector((Vector)tmpobj);
                        Matrix curM = action.Render.CurrentMatrix;
                        curM.TransformVector(m1, true);

                        // The constraint direction and the drag are compared in screen XY with z
                        // dropped, so the move follows the cursor as seen on screen.
                        gPoint p1 = curM.Transform(usercs_from);
                        gPoint p2 = curM.Transform(usercs_to);

                        gPoint p3 = p1 + (gPoint)m1;
                        gPoint p2_2 = p2;
                        p3.z = p1.z = p2_2.z = 0.0;
                        Vector v1 = new Vector(p3.x - p1.x, p3.y - p1.y, p3.z - p1.z);
                        Vector v2 = new Vector(p2_2.x - p1.x, p2_2.y - p1.y, p2_2.z - p1.z);

                        double product1 = v2.Dot(v1); // cosθ⋅|b|⋅|a|
                        double SquaredLenghtA = v1.SquaredLenght(); // |a|²

                        // If the direction collapses to a point on screen, usercs_to is left
                        // unprojected.
                        if (!Globals.AreEqual(SquaredLenghtA, 0.0, Globals.DefaultVectorEquality))
                        {
                            // Scalar projection of the drag onto the direction, e.g. v1=(2,0,0)
                            // and v2=(3,4,0) give 6/4=1.5, so the target becomes from + 1.5 times
                            // the untransformed world-space projVect.
                            double prosema = product1 / SquaredLenghtA;
                            usercs_to = usercs_from + (gPoint)(projVect * prosema);
                        }
                    }
                    else if (tmpobj is Matrix)
                    {
                        Matrix eFigCSMatrix = tmpobj as Matrix;
                        Matrix eFigCSMatrixInv = eFigCSMatrix.GetInvertion();
                        if (action != null && action.Render != null)
                        {
                            Matrix curM = action.Render.CurrentMatrix;
                            Matrix curMInv = curM.GetInvertion();
                            Matrix m1 = eFigCSMatrix * curM;
                            gPoint tmp = curM.Transform(usercs_from);
                            tmp = Globals.getPlaneZatXY(m1, tmp, 0);
                            usercs_from = curMInv.Transform(tmp);
                            tmp = curM.Transform(usercs_to);
                            tmp = Globals.getPlaneZatXY(m1, tmp, 0);
                            usercs_to = curMInv.Transform(tmp);
                        }
                        else
                        {
                            usercs_from = Globals.getPlaneZatXY(eFigCSMatrix, usercs_from, 0);
                            usercs_to = Globals.getPlaneZatXY(eFigCSMatrix, usercs_to, 0);
                        }
                    }
                }
            }
            // The delta is taken after all projections, so a constrained grip moves only along its
            // allowed direction or plane.
            gPoint dp = usercs_to - usercs_from;
            fig.MoveGripPointsAt(indexes, dp.x, dp.y, dp.z);
        }

        /// <summary>
        /// Set to false when the last preview draw stopped early with BreakDraw; OnIdle uses it to
        /// start another draw.
        /// </summary>
        bool isalldraw = true;
        /// <summary>
        /// Draws the moved preview into the render and returns the last draw status. Each figure is
        /// deep-cloned, moved, drawn and disposed, so the originals are never changed. Undo is
        /// disabled and actions are frozen during the draw, and break counting lets a draw return
        /// BreakDraw, which stops the loop.
        /// </summary>
        private MiviTro.Render.vdRender.DrawStatus BreakDraw(BaseAction action, MiviTro.Render.vdRender vportRender = null)
        {
            // The grip-selection highlight filter is used only when the DynamicResize flag is set.
            bool ishighlight = ((this.Render.GlobalProperties.GripSelectionHighlight & MiviTro.Render.vdRender.GripSelHighlight.DynamicResize) == MiviTro.Render.vdRender.GripSelHighlight.DynamicResize);
            this.mLayout.Document.PushFreezeActionsTrue();

            isalldraw = true;
            mLayout.Document.UndoHistory.PushEnable(false);
            this.Render.BeginBreakCount(MessageManager.BreakMessageMethod.PostMessage);

            gPoint valuePt = new gPoint((gPoint)this.Value);
            if (ValuePointCS == ValuePointCoordinateSystem.UserCS)
            {
                valuePt = Layout.Document.User2WorldMatrix.Transform(valuePt);
            }
            double dx, dy, dz;
            dx = valuePt.x - ReferencePoint.x;
            dy = valuePt.y - ReferencePoint.y;
            dz = valuePt.z - ReferencePoint.z;

            if (ishighlight)
            {
                this.Render.PushHighLightFilter(MiviTro.Render.vdRender.HighLightFilter.highlight_gripselection);
            }

            MiviTro.Render.vdRender.DrawStatus ret = MiviTro.Render.vdRender.DrawStatus.Continue;

            gPoint referencePt = Layout.Document.World2UserMatrix.Transform(ReferencePoint);
            gPoint valuePointCS = this.Value as gPoint;

            Matrix changeMatrix = new Matrix();
            changeMatrix.TranslateMatrix(dx, dy, dz);

            // The current drawing extents are saved here and restored after the loop.
            MiviTro.Geometry.Box drawbox = this.Render.DrawingExtents;

            // Drawing is limited to the selection's bounding box shifted by the drag delta.
            MiviTro.Geometry.Box grefbox = mSelection.GetBoundingBox();
            grefbox.TransformBy(changeMatrix);
            if (this.Render.SetDrawEntities(true, grefbox, vportRender))
            {
                Layout.Document.ActionApplySectionAndLights(this.Render);
            }
            this.Render.InitTimer(true);
            // The handler is attached only for the duration of this draw and removed afterwards;
            // it refreshes the render while it is locked.
            this.Render.OnTimerPassed += Render_OnTimerPassed;



            vdFigure selitem = null;
            for (int i = 0; i < mSelection.Count; i++)
            {
                selitem = mSelection[i];
                bool isInGroup = (selitem.BelongsTo != null) && (selitem.BelongsTo.Count > 0) && (Layout.Document.GroupGrips != 0);

                bool isRef = selitem is IvdReferenceObj && ((IvdReferenceObj)selitem).ReferenceObj != null;

                if (isRef)
                {
                    if (mSelection.FindItem(((IvdReferenceObj)selitem).ReferenceObj))
                        continue;
                }
                if (isInGroup)
                {
                    foreach (vdGroup gr in selitem.BelongsTo)
                    {
                        if (gr.Deleted)
                            continue;
                        foreach (vdFigure fig1 in gr)
                        {
                            // Group members are cloned and translated whole, matching the
                            // translation in FinishAction.
                            vdFigure clonedFigure = fig1.Clone(null, (byte)vdDocument.SerializeTypeEnum.DeepClone) as vdFigure;
                            clonedFigure.visibility = vdFigure.VisibilityEnum.Visible;
                            clonedFigure.Transformby(changeMatrix);
                            ret = clonedFigure.Draw(this.Render);
                            clonedFigure.Dispose();
                            if (ret == MiviTro.Render.vdRender.DrawStatus.BreakDraw)
                            {
                                this.isalldraw = false;
                                break;
                            }
                        }
                        if (ret == MiviTro.Render.vdRender.DrawStatus.BreakDraw)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    MiviTro.Geometry.Int32Array ar = mGripIndexes[i];
                    // Multiline text whose grip move amounts to a transform is drawn in place
                    // under a pushed translation, without cloning, and only when its original
                    // bounding box passes the clip test.
                    if (selitem is vdMText && ((vdMText)selitem).isMoveGripTransformBy(ar))
                    {

                        this.Render.PushMatrix(changeMatrix);
                        if (this.Render.IsBoundaryClip(selitem.BoundingBox))
                        {
                            ret = selitem.Draw(this.Render);
                        }
                        this.Render.PopMatrix();

                    }
                    else
                    {

                        vdFigure clonedFigure = selitem.Clone(null, (byte)vdDocument.SerializeTypeEnum.DeepClone) as vdFigure;
                        clonedFigure.visibility = vdFigure.VisibilityEnum.Visible;
                        if (clonedFigure is vdFigures.vdMText)
                            ((vdFigures.vdMText)clonedFigure).mbreakUpdateWhileMoving += 2;
                        MoveGripPointsAt(clonedFigure, ar, referencePt, valuePointCS, Layout.Document.User2WorldMatrix, this);
                        ret = clonedFigure.Draw(this.Render);
                        clonedFigure.Dispose();
                    }
                }
                if (ret == MiviTro.Render.vdRender.DrawStatus.BreakDraw)
                {
                    this.isalldraw = false;
                    break;
                }
            }

            // Teardown undoes the setup steps so the render, undo and freeze state return to how
            // they were before the draw.
            this.Render.InitTimer(false);
            this.Render.OnTimerPassed -= Render_OnTimerPassed;
            this.Render.SetDrawEntities(false, drawbox, vportRender);

            if (ishighlight)
            {
                this.Render.PopHighLightFilter();
            }
            this.Render.EndBreakCount();
            mLayout.Document.UndoHistory.PopEnable();

            this.mLayout.Document.PopFreezeActions();

            return ret;
        }

        void Render_OnTimerPassed(object sedner)
        {
            if (this.Render.IsLock)
            {
                this.Render.Refresh();
            }
        }

        protected override void PureDraw()
        {
            base.PureDraw();
            // BreakDraw is passed as the draw callback to ActionEntity.MultiViewDraw.
            MiviTro.Professional.Actions.ActionEntity.MultiViewDraw(this, BreakDraw);
        }

        /// <summary>
        /// Keeps the rubber line from the reference point visible.
        /// </summary>
        public override bool HideRubberLine
        {
            get
            {

                return false;
            }
        }





    }
}
