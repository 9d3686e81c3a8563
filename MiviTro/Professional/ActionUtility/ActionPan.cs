/*
 * Pans a layout's view by mouse drag in two modes. Created with only a layout, it waits for input:
 * a left drag pans, a right click or Escape cancels, and Enter or empty text finishes. Created
 * with a base point, RuleResult is set and the action is transient: it pans with the document's
 * PanMouseButton and finishes on mouse release. Orthographic views scroll by the pixel delta times
 * the pixel size. Perspective views need MouseDown first, because StartPan records the press depth
 * and start matrix that each move works from.
 */
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Resources;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.WinMessages;

namespace MiviTro.Professional.ActionUtility
{
    public sealed class ActionPan : BaseAction
    {
        #region Field

        /// <summary>
        /// Layout whose document view and graphics control the pan changes.
        /// </summary>
        private vdLayout mLayout;

        #endregion Field

        #region Constructor

        public ActionPan(vdLayout layout)
        {
            this.mLayout = layout;
            this.ValueTypeProp |= valueType.Sysvar;
            this.FixPointLocation = FixPointLocationEnum.Unused;
        }

        public ActionPan(System.Drawing.Point basePoint, vdLayout layout)
            : this(layout)
        {
            // Seeds the press location, and the RuleResult flag switches every handler to
            // transient mode.
            this.GdiMouseLocation = new System.Drawing.Point(basePoint.X, basePoint.Y);
            this.ValueTypeProp |= valueType.RuleResult;
        }

        #endregion Constructor

        #region Implementation

        /// <summary>
        /// Parse.
        /// </summary>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            // Empty input finishes the pan; any other text returns false and does not mark the
            // input parsed.
            if (value == "")
            {
                mIsParsed = true;
                FinishAction(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keydown.
        /// </summary>
        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            // Key value 13 is Enter, which finishes the pan.
            if (e.KeyValue == 13)
            {
                this.FinishAction(this);
            }
            else if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                CancelAction(this);
            }
        }

        private void SetCursor()
        {
            ShowCursor(ResourcesEx.handpan);
        }

        public override void Show()
        {
            base.Show();
            this.SetCursor();
        }

        public override bool ShowOnPaint
        {
            get
            {
                return false;
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override bool UsesDraw
        {
            get
            {
                return false;
            }
        }

        public override bool WaitingPoint
        {
            get { return false; }
        }

        /// <summary>
        /// Pixel at press time, scene depth under that pixel, and view matrix at press. startMat
        /// stays null outside perspective mode.
        /// </summary>
        System.Drawing.Point startpt;
        private double ZValue = 1.0;
        private Matrix startMat;

        private void StartPan()
        {
            // Cleared on every press, so perspective panning happens only after StartPan has
            // captured a new matrix.
            startMat = null;
            if (Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.Perspective)
            {
                ZValue = 1;
                startpt = new System.Drawing.Point((int)this.GdiMouseLocation.X, (int)this.GdiMouseLocation.Y);
                // The depth is sampled relative to the render's upper-left corner, so window
                // offsets are removed.
                ZValue = Render.GetDepthAtPixel(startpt.X - Render.UpperLeft.X, startpt.Y - Render.UpperLeft.Y);
                startMat = new Matrix(Render.CurrentMatrix);
            }
        }
        private void scroll(int idx, int idy, MouseEventArgs e)
        {
            // Pixel deltas are scaled to drawing units, and y is negated because screen Y grows
            // downward. For example, with PixelSize 0.5, idx 10 and idy 4, x is 5 and y is -2, and
            // the orthographic scroll receives (-5, 2).
            double x = Render.PixelSize * (double)idx;
            double y = Render.PixelSize * (double)idy * -1.0;
            if (idx == 0 && idy == 0)
            {
                return;
            }
            this.mLayout.ActiveRender.BreakOnMessage = MessageManager.BreakMessageMethod.UserBreak;
            // The modified flag is saved and restored so a pan doesn't mark the document changed.
            // Screen paint stays disabled during the scroll unless grips are shown on actions.
            bool isModified = this.mLayout.Document.IsModified;
            bool disableScreenPaint = this.mLayout.SetDisableScreenPaint(!this.Render.GlobalProperties.ShowGripsOnActions);
            if (Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.Perspective)
            {
                if (startMat != null)
                {
                    // The press pixel and the current pixel are unprojected at the same depth, and
                    // their view-space difference translates a copy of the start matrix. Each move
                    // therefore pans by the total drag since the press, not by the last step.
                    gPoint pt1 = new gPoint((double)startpt.X, (double)startpt.Y, ZValue);
                    gPoint pt2 = new gPoint((double)e.X, (double)e.Y, ZValue);
                    gPoint cs_p1 = Render.UnprojectPixel2View(pt1);
                    gPoint cs_p2 = Render.UnprojectPixel2View(pt2);
                    gPoint pt = cs_p2 - cs_p1;
                    x = pt.x;
                    y = pt.y;
                    var matrix = new Matrix(startMat);
                    matrix.TranslateMatrix(x, 0, 0);
                    matrix.TranslateMatrix(0, y, 0);
                    mLayout.Document.World2ViewMatrix = matrix;
                    Render.Invalidate(true);
                }
            }
            else
            {
                this.mLayout.Document.ScrollActiveActionRenderView(-x, -y, true);
            }

            this.mLayout.SetDisableScreenPaint(disableScreenPaint);
            this.mLayout.Document.IsModified = isModified;
        }

        public override bool DeActivated()
        {
            if (!base.DeActivated())
            {
                return false;
            }

            // Refreshes only when grips were hidden, which matches screen paint having been
            // disabled in scroll.
            if (!Render.GlobalProperties.ShowGripsOnActions)
            {
                this.mLayout.RefreshGraphicsControl(this.Render.control);
            }
            return true;
        }

        protected override void End()
        {
            base.End();
        }

        public override bool UserWaiting
        {
            get
            {
                // A transient pan does not report that it waits for the user.
                if ((ValueTypeProp & valueType.RuleResult) != 0)
                {
                    return false;
                }
                return true;
            }
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            // Press handling runs only in waiting mode. StartPan then runs for every button, even
            // right after a cancel.
            if ((this.ValueTypeProp & valueType.RuleResult) == 0)
            {
                if (e.Button == MouseButtons.Right)
                {
                    this.CancelAction(this);
                }
                if (e.Button == MouseButtons.Left)
                {
                    this.GdiMouseLocation = new System.Drawing.Point(e.X, e.Y);
                }
            }

            StartPan();
        }

        public override void MouseUp(MouseEventArgs e)
        {
            base.MouseUp(e);

            // When the graphics context still needs a redraw after the drag, the user break is
            // lifted and the render is invalidated again.
            if (this.Render.GraphicsContext != null && this.Render.GraphicsContext.NeedRedraw)
            {
                this.mLayout.ActiveRender.BreakOnMessage = MessageManager.BreakMessageMethod.UserUnBreak;
                this.Render.Invalidate(true);
            }

            if ((this.ValueTypeProp & valueType.RuleResult) != 0)
            {
                this.FinishAction(this);
            }
        }

        public override void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
            if (!IsStarted)
            {
                return;
            }

            if (Render == null)
            {
                return;
            }

            // With no mouse location yet, the first move only passes through the base. The deltas
            // are taken from GdiMouseLocation before the base call.
            bool isUnm = this.MouseLocation == null;
            int idx = e.X - this.GdiMouseLocation.X;
            int idy = e.Y - this.GdiMouseLocation.Y;
            base.MouseMove(e, cursorpos, orthoPoint);
            if (!ContainsMouse(e))
            {
                return;
            }

            if (isUnm)
            {
                return;
            }

            // Waiting mode drags with Left. Transient mode uses the document's PanMouseButton
            // masked with 0x700000, and only a move whose Button equals it pans.
            MouseButtons mouseButton = (((int)this.ValueTypeProp & (int)valueType.RuleResult) == 0) ?
                        MouseButtons.Left : (MouseButtons)((int)this.mLayout.Document.PanMouseButton & 0x700000);

            if (e.Button == mouseButton)
            {
                this.scroll(idx, idy, e);
            }

        }
        #endregion
    }
}
