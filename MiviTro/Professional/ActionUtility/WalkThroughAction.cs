/*
 * Runs an interactive first-person camera walk or fly through the active layout. Start records the
 * view for undo, and InitStart moves the view center into the matrix and picks a step size. While
 * the action is active and focused, EnableTimer swaps in faster document timer settings, and each
 * OnIdle call runs Navigate. Navigate turns the camera by the cursor's offset from the viewport
 * center and moves it according to the keys held in keysPressed. Leaving the view or losing focus
 * calls DisableTimer, which restores the saved timer values. Escape or right-click finishes the
 * action.
 */
using System;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.ActionUtility;
using MiviTro.Generics;
using System.Drawing.Design;

namespace MiviTro.Professional.ActionUtility
{
    internal class WalkThroughAction : BaseAction
    {
        /// <summary>
        /// A value of -1 means InitStart derives the step from the near and far heights.
        /// </summary>
        double mStepMovement = -1;
        private bool flyMode = false;
        vdLayout mLayout = null;

        /// <summary>
        /// Indexed by key code. An entry stays true from KeyDown until KeyUp or ClearAllKeys.
        /// </summary>
        bool[] keysPressed = new bool[256];
        /// <summary>
        /// Overwritten in the constructor with the document's interval and restored by
        /// DisableTimer.
        /// </summary>
        int saveTimerInterval = 200;
        /// <summary>
        /// Zero means the timer is not enabled. Any other value is the saved TimerBreakForDraw to
        /// restore.
        /// </summary>
        int saveTimeBreakForDraw = 0;
        vdDocument document { get { return mLayout.Document; } }
        vdDocument.WalkThroughKeysClass WalkThroughKeys { get { return document.WalkThroughKeys; } }

        public WalkThroughAction(vdLayout layout, double stepMovement)
        {
            mLayout = layout;
            saveTimerInterval = document.TimerInterval;
            this.mStepMovement = stepMovement;
            base.ValueTypeProp |= valueType.eLayout | valueType.eDocument | valueType.eRender | valueType.eMdiControl;
            FixPointLocation = FixPointLocationEnum.eNone;
        }

        /// <summary>
        /// Gives the render's TimerBreakForDraw for a non-OpenGL render. It gives 0 with no render
        /// or with OpenGL. EnableTimer uses it both as the document timer interval and as the
        /// break-for-draw value.
        /// </summary>
        public int timerInterval
        {
            get
            {
                if (Render != null && !Render.ControlRender.ActiveRender.IsOpenGLRender)
                    return Render.GlobalProperties.TimerBreakForDraw;
                return 0;
            }
        }
        public int timerBreakForDraw
        {
            get
            {
                return timerInterval;
            }
        }
        void InitStart()
        {
            // Folds the view center into the matrix and resets the center to the origin, so later
            // translations act on the camera matrix alone.
            Render.CurrentMatrix.TranslateMatrix(Render.ViewCenter * -1);
            Render.ViewCenter = new gPoint();
            var near_far = Render.GetNearFarHeight();
            var nf = near_far.x - near_far.y;
            // For example, near 100 and far 20 give nf 80, so the step becomes 0.8.
            if (mStepMovement == -1)
                mStepMovement = nf * 0.01;
            // Cleared again in FinishAction and CancelAction.
            FreezeEvents = true;

        }
        void Redraw()
        {
            // Nothing is invalidated when neither movement nor a pending redraw asked for it.
            if (!Render.GraphicsContext.NeedRedraw) return;
            mLayout.ActiveRender.BreakOnMessage = WinMessages.MessageManager.BreakMessageMethod.eHandle;
            Render.Invalidate(true);
        }
        void ClearAllKeys()
        {
            for (int i = 0; i < keysPressed.GetLength(0); i++)
                keysPressed[i] = false;
        }
        void EnableTimer()
        {

            if (saveTimeBreakForDraw == 0)
            {

                // Centering the cursor first keeps RotateCamera from turning on the first tick.
                // Focus is taken so that key events reach the action.
                Cursor.Position = MidPoint;
                if (Render != null && Render.control != null && !Render.control.Focused)
                {
                    Render.control.Focus();
                }
                if (saveTimeBreakForDraw != 0) return;
                document.TimerInterval = timerInterval;
                // The current break-for-draw is saved before it is overwritten. DisableTimer
                // relies on that saved value.
                saveTimeBreakForDraw = document.GlobalRenderProperties.TimerBreakForDraw;
                document.GlobalRenderProperties.TimerBreakForDraw = timerBreakForDraw;
            }
        }
        void DisableTimer()
        {
            if (saveTimeBreakForDraw != 0)
            {
                // Clearing the keys stops the camera from moving on keys that were released while
                // the view was inactive.
                ClearAllKeys();
                document.GlobalRenderProperties.TimerBreakForDraw = saveTimeBreakForDraw;
                document.TimerInterval = saveTimerInterval;
                saveTimeBreakForDraw = 0;
            }
        }

        System.Drawing.Point MidPoint
        {
            get
            {
                return Render.control.PointToScreen(new System.Drawing.Point(Render.UpperLeft.X + Render.Width / 2, Render.UpperLeft.Y + Render.Height / 2));
            }
        }
        bool IsPerspective
        {
            get
            {
                return Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.ePerspective;
            }
        }

        void Navigate()
        {
            if (!this.IsFocused)
                return;
            // A redraw already pending is kept even when no key is held.
            bool NeedRedraw = Render.GraphicsContext.NeedRedraw;
            int factor = 1;
            NeedRedraw = RotateCamera() || NeedRedraw;
            // Holding Shift triples each perspective step. The orthographic zoom ignores this
            // factor.
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0) factor = 3;

            // Forward is checked before Backward, so with both held only Forward applies.
            // Left/right and down/up pairs behave the same way.
            if (keysPressed[(int)WalkThroughKeys.Forward])
            {
                if (!IsPerspective)
                {
                    // Without perspective, forward movement shrinks ViewSize by one step, which
                    // zooms in.
                    Render.ViewSize += -mStepMovement;
                }
                else
                {
                    if (flyMode)
                    {
                        Render.CurrentMatrix.TranslateMatrix(0, 0, mStepMovement * factor);
                    }
                    else
                    {
                        Vector view_m = new Vector(0, 0, 1);
                        Render.View2Worldmatrix.TransformVector(view_m);
                        // Walk mode clears the world z part so movement stays level. The vector is
                        // not renormalized, so a steeper view gives a shorter step.
                        view_m.z = 0;
                        Render.CurrentMatrix.TransformVector(view_m);
                        view_m *= mStepMovement * factor;
                        Render.CurrentMatrix.TranslateMatrix(view_m.x, view_m.y, view_m.z);
                    }
                }
                NeedRedraw = true;
            }

            else if (keysPressed[(int)WalkThroughKeys.Backward])
            {
                if (!IsPerspective)
                {
                    Render.ViewSize += mStepMovement;
                }
                else
                {
                    if (flyMode)
                    {
                        Render.CurrentMatrix.TranslateMatrix(0, 0, -mStepMovement * factor);
                    }
                    else
                    {
                        Vector view_m = new Vector(0, 0, 1);
                        Render.View2Worldmatrix.TransformVector(view_m);
                        view_m.z = 0;
                        Render.CurrentMatrix.TransformVector(view_m);
                        view_m *= -mStepMovement * factor;
                        Render.CurrentMatrix.TranslateMatrix(view_m.x, view_m.y, view_m.z);
                    }
                }
                NeedRedraw = true;
            }
            if (keysPressed[(int)WalkThroughKeys.SidestepLeft])
            {
                Render.CurrentMatrix.TranslateMatrix(mStepMovement * factor, 0, 0);
                NeedRedraw = true;
            }
            else if (keysPressed[(int)WalkThroughKeys.SidestepRight])
            {
                Render.CurrentMatrix.TranslateMatrix(-mStepMovement * factor, 0, 0);
                NeedRedraw = true;
            }

            // Down also answers to PageUp, and Up to PageDown. In walk mode only the z part of the
            // view's up direction is kept, so the camera moves straight up or down.
            if (keysPressed[(int)WalkThroughKeys.Down] || keysPressed[(int)Keys.PageUp])
            {
                if (flyMode)
                {
                    Render.CurrentMatrix.TranslateMatrix(0, -mStepMovement * factor, 0);
                    NeedRedraw = true;
                }
                else
                {
                    Vector view_m = new Vector(0, 1, 0);
                    Render.View2Worldmatrix.TransformVector(view_m);
                    view_m.y = 0;
                    view_m.x = 0;
                    Render.CurrentMatrix.TransformVector(view_m);
                    view_m *= -mStepMovement * factor;
                    Render.CurrentMatrix.TranslateMatrix(view_m.x, view_m.y, view_m.z);
                    NeedRedraw = true;
                }
            }
            else if (keysPressed[(int)WalkThroughKeys.Up] || keysPressed[(int)Keys.PageDown])
            {
                if (flyMode)
                {
                    Render.CurrentMatrix.TranslateMatrix(0, mStepMovement * factor, 0);
                    NeedRedraw = true;
                }
                else
                {
                    Vector view_m = new Vector(0, 1, 0);
                    Render.View2Worldmatrix.TransformVector(view_m);
                    view_m.y = 0;
                    view_m.x = 0;
                    Render.CurrentMatrix.TransformVector(view_m);
                    view_m *= mStepMovement * factor;
                    Render.CurrentMatrix.TranslateMatrix(view_m.x, view_m.y, view_m.z);
                    NeedRedraw = true;
                }
            }
            Render.GraphicsContext.NeedRedraw = NeedRedraw;
            Redraw();
        }
        bool RotateCamera()
        {
            System.Drawing.Point mid = MidPoint;

            System.Drawing.Point pos = Cursor.Position;

            // The camera does not turn while the cursor sits exactly at the viewport center.
            if (Math.Abs(mid.X - pos.X) == 0 && Math.Abs(mid.Y - pos.Y) == 0)
                return false;

            double lensangle = Render.LensAngle;
            double hlensangle = Render.HorizontalLensAngle;


            // A pixel offset is scaled by lens angle per pixel. For example, width 800, horizontal
            // angle 60 and an offset of 40 pixels give 3 degrees.
            double dAngleX = ((mid.X - pos.X) * hlensangle) / Render.Width;
            double dAngleY = ((mid.Y - pos.Y) * lensangle) / Render.Height;

            Render.CurrentMatrix.RotateAboutAxis(Render.CurrentMatrix.Zdir, Globals.DegreesToRadians(-dAngleX));
            Render.CurrentMatrix.RotateXMatrix(Globals.DegreesToRadians(-dAngleY));

            // Re-centering the cursor makes each tick's turn relative to the last one.
            Cursor.Position = mid;
            return true;

        }
        public override void Start()
        {
            base.Start();
            // The three view values are stored inside one undo group, so the whole walk can be
            // undone in a single step.
            document.UndoHistory.StoreUndoGroup(true, "WalkThrough");
            document.UndoHistory.Store(document, "World2ViewMatrix", document.World2ViewMatrix);
            document.UndoHistory.Store(document, "ViewCenter", document.ViewCenter);
            document.UndoHistory.Store(document, "ViewSize", document.ViewSize);
            document.UndoHistory.StoreUndoGroup(false, "WalkThrough");
            InitStart();
        }

        public override bool Activated()
        {
            if (!base.Activated())
                return false;
            EnableTimer();
            return true;
        }
        public override bool DeActivated()
        {
            // Timer values are restored before the base call, even when the base then returns
            // false.
            DisableTimer();
            if (!base.DeActivated())
                return false;
            return true;
        }
        public override void MouseEnter()
        {
            base.MouseEnter();
            EnableTimer();

        }
        public override void MouseLeave()
        {
            DisableTimer();
            base.MouseLeave();
        }

        public override void GotFocus()
        {
            base.GotFocus();
            EnableTimer();
        }

        public override void LostFocus()
        {
            DisableTimer();
            base.LostFocus();
        }

        public override void OnIdle()
        {
            // Navigate returns at once when the action is not focused.
            Navigate();
        }
        public override void FinishAction(BaseAction Action)
        {
            FreezeEvents = false;
            base.FinishAction(Action);
        }
        public override void CancelAction(BaseAction Action)
        {
            FreezeEvents = false;
            base.CancelAction(Action);
        }
        protected override void End()
        {
            base.End();
        }

        public override bool KeepFocus
        {
            get
            {
                return true;
            }
        }
        public override bool SendKeyEvents
        {
            get
            {
                return false;
            }
        }
        public override bool ShowOnPaint
        {
            get
            {
                return false;
            }
        }
        public override bool UsesDraw
        {
            get
            {
                return false;
            }
        }
        public override void MouseClick(MouseEventArgs e)
        {
            base.MouseClick(e);
            if (e.Button == MouseButtons.Right)
                this.FinishAction(this);
        }

        public override void KeyDown(KeyEventArgs e)
        {
            int code = (int)e.KeyCode;
            // Repeated KeyDown events for a key already held are ignored.
            if (keysPressed[code])
                return;
            // Escape finishes the action, and execution still continues into the chain below.
            if (e.KeyData == Keys.Escape)
                this.FinishAction(this);
            // A step of 0.8 becomes 1.04 after an increase, or 0.56 after a decrease. The two
            // changes do not cancel each other.
            if (e.KeyData == WalkThroughKeys.MovementSpeedIncrease)
                mStepMovement *= 1.3;
            else if (e.KeyData == WalkThroughKeys.MovementSpeedDecrease)
                mStepMovement *= 0.7;
            else if (e.KeyData == WalkThroughKeys.Fly)
            {
                if (this.flyMode)
                    flyMode = false;
                else
                    flyMode = true;
            }
            else
                keysPressed[code] = true;
        }
        public override void KeyUp(KeyEventArgs e)
        {
            int code = (int)e.KeyCode;
            keysPressed[code] = false;
        }
        public override void MouseWheel(MouseEventArgs e)
        {
            base.MouseWheel(e);
            if (!ContainsMouse(e))
                return;
            // The condition is evaluated as ((-step)*Delta < 0). With a positive step, a positive
            // Delta moves by -step and a negative Delta by +step. The wheel amount only chooses
            // the sign.
            Render.CurrentMatrix.TranslateMatrix(0, (-mStepMovement) * e.Delta < 0 ? -mStepMovement : mStepMovement, 0);
            Render.GraphicsContext.NeedRedraw = true;
            Redraw();
        }
        public override void MouseMove(MouseEventArgs e, gPoint cursorpos, MiviTro.Geometry.gPoint orthoPoint)
        {
            base.MouseMove(e, cursorpos, orthoPoint);
        }
    }
}
