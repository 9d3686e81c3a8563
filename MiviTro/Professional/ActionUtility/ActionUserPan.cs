/*
 * Lets the user drag a layout's view with the left mouse button. Enter, an empty command or Parse
 * finishes the action; Escape or a right click cancels it. In a flat or 2D-wire view, each mouse
 * move scrolls the active render by the pixel step converted to world units. In perspective mode,
 * MouseDown folds the view centre into the current matrix, keeps a copy of it and samples the
 * depth under the cursor. MouseMove then unprojects the start pixel and the current pixel at that
 * depth and rebuilds the view matrix from the copy, shifted by their difference. A full redraw
 * runs on mouse up and on End, but only when the memory bitmap is flagged as needing one.
 */
using System;
using System.Drawing;
using MiviTro.Actions;
using MiviTro.Professional.Resources;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.WinMessages;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtility
{
    #region	ActionUserPan
    /// <summary>
    /// Hand pan action internaly used from drawing environment.
    /// </summary>
    internal class ActionUserPan : BaseAction
    {
        #region Variables
        /// <summary>
        /// Hold the active layout that this action will act onto.
        /// </summary>
        private MiviTro.Professional.vdPrimaries.vdLayout mLayout;
        #endregion
        #region Properties
        /// <summary>
        /// A flag to suppress OnPaint event overwhelming.
        /// </summary>
        public override bool ShowOnPaint
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Support wait on user idle
        /// </summary>
        public override bool UserWaiting
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Mark this action as no-support wait on user idle
        /// </summary>
        public override bool WaitingPoint
        {
            get
            {
                return false;
            }
        }
        #endregion
        #region	Contructor
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="layout"></param>
        public ActionUserPan(MiviTro.Professional.vdPrimaries.vdLayout layout)
        {
            mLayout = layout;
            // The bitwise or adds BASEPOINT_ONLY and keeps any value flags the base class has
            // already set.
            base.ValueTypeProp = base.ValueTypeProp | BaseAction.valueType.BASEPOINT_ONLY;
        }
        #endregion

        /// <summary>
        /// Pixel where the perspective drag began. Every perspective move is measured from here,
        /// not from the previous event.
        /// </summary>
        private Point startpt;
        /// <summary>
        /// Copy of the view matrix taken on a perspective MouseDown. While it is null, perspective
        /// moves change nothing.
        /// </summary>
        private Matrix startMat;

        private void SetCursor()
        {
            this.ShowCursor(ResourcesEx.handpan);
        }
        /// <summary>
        /// Projected depth of the point under the cursor. Each perspective MouseDown resets it to
        /// 1.0, and it stays 1.0 when no 3D pixel is found.
        /// </summary>
        private double ZValue = 1.0;
        #region "Overrides"
        /// <summary>
        /// The user can draw in this action.
        /// </summary>
        public override void Start()
        {
            base.Start();

            this.SetCursor();

        }
        /// <summary>
        /// Related to Action workflow.For internal use.
        /// </summary>
        /// <param name="hide"></param>
        /// <returns></returns>
        public override bool Draw(bool hide)
        {
            return true;
        }
        /// <summary>
        /// This action will not parse any commandline.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="user2world"></param>
        /// <param name="lunits"></param>
        /// <param name="aunits"></param>
        /// <returns></returns>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            // Only empty input is accepted: it marks the action parsed and finishes it. Any other
            // text returns false.
            if (value == "")
            {
                mIsParsed = true;
                this.FinishAction(this);
                return true;
            }
            return false;
        }
        /// <summary>
        /// KeyDown event
        /// </summary>
        /// <param name="e"></param>
        public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.KeyDown(e);
            // Both keys are checked after the base handler has run.
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Enter)
                this.FinishAction(this);
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
                this.CancelAction(this);
        }
        /// <summary>
        /// Deactivate event
        /// </summary>
        public override bool DeActivated()
        {
            return base.DeActivated();
        }
        /// <summary>
        /// End event
        /// </summary>
        protected override void End()
        {
            // Runs any pending full redraw before the base end logic.
            this.RefreshDrawing();
            base.End();
        }

        /// <summary>
        /// FinishAction event
        /// </summary>
        /// <param name="Action"></param>
        public override void FinishAction(BaseAction Action)
        {
            base.FinishAction(Action);
            // Repaints the layout screen after the base finish so the final view is shown.
            mLayout.ScreenPaint(null);
          
        }
        /// <summary>
        /// CancelAction event
        /// </summary>
        /// <param name="Action"></param>
        public override void CancelAction(BaseAction Action)
        {
            // Repaints the same way on cancel.
            base.CancelAction(Action);
            mLayout.ScreenPaint(null);

        }

        private void RefreshDrawing()
        {
            // Skips the costly redraw when the memory bitmap is not flagged.
            if (!mLayout.mMemoryBitmapClass.NeedRedraw)
                return;
            // The redraw runs with the pan/zoom break mode set.
            mLayout.ActiveRender.BreakOnMessage = MessageManager.BreakMessageMethod.OnPanZoom;
            mLayout.Document.Redraw(true);
        }
        /// <summary>
        /// MouseDown Event
        /// </summary>
        /// <param name="e"></param>
        public override void MouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.MouseDown(e);
            // A right click cancels, yet execution still falls through to the perspective block
            // below.
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.CancelAction(this);
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Only a left press records a new location. For other buttons, the perspective
                // block reuses the last stored one.
                GdiMouseLocation = new Point(e.X, e.Y);
            }

            if ((Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.Enabled) && !mLayout.ActiveRender.IsWire2d)
            {
                // Moves the view centre translation into the matrix and zeroes the centre, so the
                // snapshot alone describes the view.
                Matrix m = new Matrix(Render.CurrentMatrix);
                m.TranslateMatrix(-Render.ViewCenter);
                Render.CurrentMatrix = m;
                Render.ViewCenter = new gPoint();
                this.startMat = new Matrix(Render.CurrentMatrix);
                Matrix imf = Render.GetProjectionMatrix();
                gPoint pt = null;
                this.ZValue = 1.0;
                this.startpt = new Point(GdiMouseLocation.X, GdiMouseLocation.Y);
                if (this.Render.ControlRender != null)
                {
                    // pt stays null when there is no control render or no 3D pixel is returned. In
                    // that case ZValue remains 1.0.
                    pt = this.Render.ControlRender.GetPixel3dProjection(startpt, -1);
                }
                if (pt != null)
                {
                    // The z of the picked point after projection is used as the depth for both
                    // drag ends, so that point follows the cursor.
                    ZValue = Render.ProjectTransform(pt, Render.CurrentMatrix, imf).z;
                }
            }    
        }
        /// <summary>
        /// MouseUp event
        /// </summary>
        /// <param name="e"></param>
        public override void MouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.MouseUp(e);
            this.RefreshDrawing();
        }
        /// <summary>
        /// MouseMove Event
        /// </summary>
        /// <param name="e"></param>
        /// <param name="cursorpos"></param>
        /// <param name="orthoPoint"></param>
        public override void MouseMove(System.Windows.Forms.MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
            // Ignores moves before Start, with no render, or outside the control.
            if (!this.m_Started)
                return;
            if (Render == null)
                return;
            if (!this.ContainsMouse(e))
                return;

            bool firsttime = false;
            // A null MouseLocation marks the first move. That event only lets the base record the
            // position and does not pan.
            if (MouseLocation == null)
                firsttime = true;

            // Deltas are taken from GdiMouseLocation before the base call runs.
            int dX = e.X - GdiMouseLocation.X;
            int dY = (e.Y - GdiMouseLocation.Y);

            base.MouseMove(e, cursorpos , orthoPoint);

            if (firsttime)
                return;
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                double dx = ((double)Render.PixelSize) * dX;
                double dy = ((double)Render.PixelSize) * dY * -1;

                // A zero step returns before any redraw is requested.
                if (dX == 0 && dY == 0)
                    return;
                mLayout.ActiveRender.BreakOnMessage = MessageManager.BreakMessageMethod.OnPanZoom;
                if ((Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.Enabled) && !mLayout.ActiveRender.IsWire2d)
                {
                    if (startMat != null)
                    {
                        Matrix proj = Render.GetProjectionMatrix();
                        // Both ends share ZValue, so their difference is a pure screen-plane shift
                        // at the picked depth.
                        gPoint start = new gPoint(startpt.X, startpt.Y, ZValue);
                        gPoint end = new gPoint(e.X, e.Y, ZValue);

                        gPoint p = Render.UnProjectTransform(start, null, proj);
                        gPoint p2 = Render.UnProjectTransform(end, null, proj);

                        gPoint movement = p2 - p;
                        dx = movement.x;
                        dy = movement.y;
                        
                         // Starting from the copy rather than the current matrix keeps the pan
                         // relative to startpt, so steps do not accumulate.
                         Matrix m = new Matrix(this.startMat);
                        m.TranslateMatrix(dx, 0.0, 0.0);
                        m.TranslateMatrix(0.0, dy, 0.0);
                        this.mLayout.Document.World2ViewMatrix = m;
                        this.mLayout.Document.Redraw(true);
                    }                    
                }
                else
                {
                    // Scrolls by the negated world delta.
                    this.mLayout.Document.ScrollActiveActionRenderView(-dx, -dy, true);
                }
            }
        }

        #endregion
    }
    #endregion
}
