/*
 * Orbits the render's view with the mouse. Each drag step turns the current matrix around a pivot
 * point. Two fields hold the state: oldPos is the last mouse position, with Empty meaning none
 * yet, and org is the pivot, with null meaning it is computed again. Hide, deactivation and the
 * mouse wheel clear that state, so the next move only records a position. Escape or a right click
 * finishes the action. On finish, the owner object is told that World2ViewMatrix changed.
 */
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Resources;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionDynamicRotEx : BaseAction
    {
        /// <summary>
        /// Empty acts as the "no previous position" marker, so the first move after a reset records
        /// the point and does not rotate.
        /// </summary>
        private System.Drawing.Point oldPos = System.Drawing.Point.Empty;
        /// <summary>
        /// Computed lazily by GetOrigin and cleared by Update.
        /// </summary>
        private gPoint org;

        public ActionDynamicRotEx()
        {
            ValueTypeProp |= valueType.Sysvar;
            ValueTypeProp |= valueType.RuleResult;
            FixPointLocation = FixPointLocationEnum.Unused;
        }

        public override void KeyDown(KeyEventArgs e)
        {
            // Escape finishes and does not cancel, so the rotation already applied is kept;
            // base.KeyDown is not called.
            if (e.KeyValue == (int)Keys.Escape)
            {
                FinishAction(this);
            }
        }

        public override void MouseDown(MouseEventArgs e)
        {
            // A right click finishes before the base sees the event.
            if (e.Button == MouseButtons.Right)
            {
                FinishAction(this);
                return;
            }
            base.MouseDown(e);
        }

        public override void Hide()
        {
            base.Hide();
            oldPos = System.Drawing.Point.Empty;
        }

        public override bool DeActivated()
        {
            bool ret = base.DeActivated();
            Update();
            return ret;
        }

        public override bool ShowOnPaint => false;

        public override bool UsesDraw => false;

        public override void Show()
        {
            base.Show();
            ShowCursor(ResourcesEx.rot3d);
        }

        public override void MouseWheel(MouseEventArgs e)
        {
            base.MouseWheel(e);
            // The wheel is handled by the base first, then the position and pivot are cleared so
            // the next drag computes the pivot again.
            Update();
        }

        /// <summary>
        /// The pivot starts at the view center. In perspective mode, the drawing extents are moved
        /// into view space. If the extents span the center's z, the pivot z becomes half of ZMin.
        /// If they lie wholly below it, the extents' midpoint is used. For example, with center z
        /// 10 and extents z from -20 to 30, pivot z is -10. With extents from -20 to 5, the
        /// midpoint is used.
        /// </summary>
        private void GetOrigin()
        {
            if (org != null)
            {
                return;
            }

            if (Render == null)
            {
                return;
            }

            org = new gPoint(Render.ViewCenter);
            if (Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.Perspective)
            {
                Box extents = new Box(Render.DrawingExtents);
                extents.TransformBy(Render.CurrentMatrix);
                if (extents.ZMin < org.z)
                {
                    if (extents.ZMax > org.z)
                    {
                        org.z = extents.ZMin * 0.5;
                    }
                    else
                    {
                        org = extents.MidPoint;
                    }
                }
            }
        }

        public override void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
            if (this.Render == null)
            {
                return;
            }

            if (!ContainsMouse(e))
            {
                return;
            }

            base.MouseMove(e, cursorpos, orthoPoint);
            System.Drawing.Point p = GdiMouseLocation;

            if (oldPos.IsEmpty)
            {
                oldPos = p;
                return;
            }

            GetOrigin();
            if (org == null)
            {
                return;
            }

            // The sign of the speed is dropped, and zero is treated as 1 so the drag still
            // rotates.
            double RotSpeed = System.Math.Abs(this.Render.GlobalProperties.SceneRotationSpeed);
            if (RotSpeed == 0)
            {
                RotSpeed = 1;
            }

            double dx = ((double)(p.X - oldPos.X));
            double dy = ((double)(p.Y - oldPos.Y));
            oldPos = p;

            if (dx == 0 && dy == 0)
            {
                return;
            }

            // A drag across the full width turns 2π times the speed about Y, and the full height
            // turns π times the speed about X. For example, with speed 1, width 800 and dx 200,
            // the turn is π/2.
            dx = RotSpeed * 6.2831853071796 * dx / Render.Width;
            dy = RotSpeed * 3.1415926535898 * dy / Render.Height;
            // The pivot is moved to the origin, rotated about Y then X, and moved back, so the
            // view turns around org and not around the world origin.
            Matrix original = new Matrix(this.Render.CurrentMatrix);
            Matrix mat = new Matrix();
            mat.Multiply(original);
            mat.TranslateMatrix(org * -1.0);
            mat.RotateYMatrix(dx);
            mat.RotateXMatrix(dy);
            mat.TranslateMatrix(org);
            this.Render.CurrentMatrix = mat;

            // Redraws may be interrupted by user messages, so fast drags stay responsive.
            this.Render.BreakOnMessage = WinMessages.MessageManager.BreakMessageMethod.UserBreak;
            this.Render.Invalidate(true);
        }

        private void Update()
        {
            oldPos = System.Drawing.Point.Empty;
            org = null;
        }

        protected override void OnFinishAction()
        {
            base.OnFinishAction();
            // The change is reported only when the render's owner is a vdBaseObject.
            vdBaseObject ownerObject = this.Render.OwnerObject as vdBaseObject;
            if (ownerObject != null)
            {
                ownerObject.RaiseOnAfterModify("World2ViewMatrix");
            }
        }
    }
}
