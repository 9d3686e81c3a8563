/*
 * Rotation actions built on ActionUserDynamicRot. ActionDynamicRot starts from a supplied screen
 * point and finishes on the first mouse release. ActionDynamicRotScreenCube always drags with the
 * left button and sets the rotation type it is given.
 */
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Resources;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Generics;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionDynamicRotScreenCube : ActionDynamicRot
    {
        public ActionDynamicRotScreenCube(System.Drawing.Point basePoint, vdLayout layout, ActionUserDynamicRot.RotationTypeFlag flag)
            : base(basePoint, layout, MouseButtons.Left)
        {
            Rotationtype = flag;
        }
    }

    internal class ActionDynamicRot : ActionUserDynamicRot
    {
        #region Member

        private Point mStartPos;

        #endregion Member

        #region Constructor

        public ActionDynamicRot(Point basePoint, vdLayout layout, MouseButtons mouseMoveButton)
            : base(layout, false, mouseMoveButton)
        {
            mStartPos = basePoint;
            // Adds RuleResult to the base value-type flags instead of replacing them.
            this.ValueTypeProp |= valueType.RuleResult;
        }

        #endregion Constructor

        #region Override

        public override void Start()
        {
            base.Start();
            // The base point from the constructor is applied only after base.Start has run, and
            // then the reference properties are updated.
            this.GdiMouseLocation = mStartPos;
            UpdateReferenceProperties();
        }

        public override void MouseUp(MouseEventArgs e)
        {
            base.MouseUp(e);

            // Any button release ends the action, so one press-drag-release is one rotation.
            FinishAction(this);
        }

        #endregion Override
    }
}
