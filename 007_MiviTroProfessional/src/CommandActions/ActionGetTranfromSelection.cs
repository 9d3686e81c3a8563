using System;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// Asks for the point that moves, scales or turns a selection around a base point, and shows
    /// the selection so transformed while the mouse moves. Its value is the picked point (world),
    /// a typed number or a key word.
    /// </summary>
    public class ActionGetTranfromSelection : BaseAction, IBaseActionMatrix
    {
        /// <summary>How a scale is read: the distance from the base point, or that distance over a reference length.</summary>
        public enum ScaleModeFlag
        {
            Default = 0,
            FitToUserDefine = 1,
        }

        vdLayout mLayout;
        vdSelection mSelection;
        ActionTransformParameter mParameter;
        double mRefValue = 1.0;
        double mRefAngle = 0.0;
        ScaleModeFlag mScaleMode = ScaleModeFlag.Default;
        object mBounding;

        public ActionGetTranfromSelection(gPoint basePoint, vdLayout layout, vdSelection selection, ActionTransformParameter parameter)
        {
            mLayout = layout;
            mSelection = selection;
            mParameter = parameter;
            if (basePoint != null) ReferencePoint = new gPoint(basePoint);
            ValueTypeProp = valueType.REFPOINT | valueType.useDouble;
        }

        /// <summary>refAngle: the angle a RotationRef turn is measured from.</summary>
        public ActionGetTranfromSelection(gPoint basePoint, vdLayout layout, vdSelection selection, ActionTransformParameter parameter, double refAngle)
            : this(basePoint, layout, selection, parameter)
        {
            mRefAngle = refAngle;
        }

        /// <summary>direction: the axis (its angle in the xy plane) a one-axis scale works along.</summary>
        public ActionGetTranfromSelection(gPoint basePoint, vdLayout layout, vdSelection selection, ActionTransformParameter parameter, Vector direction)
            : this(basePoint, layout, selection, parameter)
        {
            if (direction != null) mRefAngle = Math.Atan2(direction.y, direction.x);
        }

        public override bool UserWaiting { get { return true; } }
        public override bool WaitingPoint { get { return true; } }

        public void SetScaleMode(ScaleModeFlag mode, double refValue)
        {
            mScaleMode = mode;
            mRefValue = refValue == 0.0 ? 1.0 : refValue;
        }

        /// <summary>An action that keeps the moved selection inside a bounding curve.</summary>
        public void SetBoundingAction(object boundingAction)
        {
            mBounding = boundingAction;
        }

        /// <summary>The matrix that takes the selection from the base point to the point under the cursor.</summary>
        public Matrix GetMatrix()
        {
            Matrix m = new Matrix();
            gPoint rp = ReferencePoint;
            gPoint p = OsnapOrthoMouseLocation;
            if (rp == null || p == null) return m;
            double dist = rp.Distance2D(p);
            double angle = Globals.GetAngle(rp, p);
            double scale = mScaleMode == ScaleModeFlag.FitToUserDefine ? dist / mRefValue : dist;
            if (scale == 0.0) scale = 1.0;
            switch (mParameter)
            {
                case ActionTransformParameter.Translation:
                    m.TranslateMatrix(p.x - rp.x, p.y - rp.y, p.z - rp.z);
                    return m;
                case ActionTransformParameter.ScaleXY:
                    m.TranslateMatrix(-rp.x, -rp.y, -rp.z);
                    m.ScaleMatrix(scale, scale, scale);
                    break;
                case ActionTransformParameter.ScaleX:
                case ActionTransformParameter.ScaleY:
                    m.TranslateMatrix(-rp.x, -rp.y, -rp.z);
                    m.RotateZMatrix(-mRefAngle);
                    if (mParameter == ActionTransformParameter.ScaleX) m.ScaleMatrix(scale, 1.0, 1.0);
                    else m.ScaleMatrix(1.0, scale, 1.0);
                    m.RotateZMatrix(mRefAngle);
                    break;
                case ActionTransformParameter.Mirror:
                    m.TranslateMatrix(-rp.x, -rp.y, -rp.z);
                    m.RotateZMatrix(-angle);
                    m.ScaleMatrix(1.0, -1.0, 1.0);
                    m.RotateZMatrix(angle);
                    break;
                default:
                    m.TranslateMatrix(-rp.x, -rp.y, -rp.z);
                    m.RotateZMatrix(angle - mRefAngle);
                    break;
            }
            m.TranslateMatrix(rp.x, rp.y, rp.z);
            return m;
        }

        protected override void PureDraw()
        {
            if (Render != null && mSelection != null && ReferencePoint != null)
            {
                Render.PushMatrix(GetMatrix());
                foreach (vdFigure fig in mSelection)
                    if (!fig.Deleted) fig.Draw(Render);
                Render.PopMatrix();
                Render.DrawLine(this, ReferencePoint, OsnapOrthoMouseLocation);
            }
            base.PureDraw();
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            if (e.Button == MouseButtons.Left) FinishAction(this);
            else if (e.Button == MouseButtons.Right)
            {
                if (mDefaultValue != null)
                {
                    mUserValue = mDefaultValue;
                    FinishAction(this);
                }
                else CancelAction(this);
            }
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            if (e.KeyCode == Keys.Escape) CancelAction(this);
            else if (e.KeyCode == Keys.Enter && mDefaultValue != null)
            {
                mUserValue = mDefaultValue;
                FinishAction(this);
            }
        }

        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!base.Parse(value, user2world, lunits, aunits)) return false;
            mIsParsed = true;
            FinishAction(this);
            return true;
        }
    }
}
