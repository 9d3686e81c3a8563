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
    /// the selection so transformed while the mouse moves. The base point is given and the picked point
    /// (its value, or a typed number or a key word) comes back in user coordinates.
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
            if (basePoint != null) ReferencePoint = layout.Document.User2WorldMatrix.Transform(basePoint);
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

        public override object Value
        {
            get
            {
                gPoint p = base.Value as gPoint;
                return p != null ? RaiseOnWorldToUserMatrix().Transform(p) : base.Value;
            }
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

        /// <summary>The matrix that takes the selection from the base point to the point under the cursor (turned, scaled and mirrored in the user system).</summary>
        public Matrix GetMatrix()
        {
            Matrix m = new Matrix();
            Matrix w2u = RaiseOnWorldToUserMatrix();
            gPoint rp = ReferencePoint;
            gPoint p = OsnapOrthoMouseLocation;
            if (rp == null || p == null) return m;
            rp = w2u.Transform(rp);
            p = w2u.Transform(p);
            m.Multiply(w2u);
            double dist = rp.Distance2D(p);
            double angle = Globals.GetAngle(rp, p);
            double scale = mScaleMode == ScaleModeFlag.FitToUserDefine ? dist / mRefValue : dist;
            if (scale == 0.0) scale = 1.0;
            switch (mParameter)
            {
                case ActionTransformParameter.Translation:
                    m.TranslateMatrix(p.x - rp.x, p.y - rp.y, p.z - rp.z);
                    m.Multiply(w2u.GetInvertion());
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
            m.Multiply(w2u.GetInvertion());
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

        /// <summary>
        /// Reads typed input: a point ("x,y[,z]", or "@dx,dy[,dz]" and "@length&lt;angle" from the
        /// base point, in user coordinates) is taken as a picked one; a number is an angle in the
        /// document's angle units when the selection turns, a length toward the cursor when it moves
        /// from a reference point, else the number itself; Enter and key words as the base reads them.
        /// </summary>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!IsStarted || value == null) return false;
            string text = value.Trim();
            if (text.StartsWith("@") || text.IndexOf(',') >= 0)
            {
                gPoint p = ParsePoint(text, user2world, lunits, aunits);
                if (p == null) return false;
                Hide();
                SetOsnapPoints(null, null);
                MouseLocation = p;
                OrthoPoint = new gPoint(p);
            }
            else if (text != "" && AcceptedKeyword(text) == null && (mParameter == ActionTransformParameter.Rotation || mParameter == ActionTransformParameter.RotationRef || mParameter == ActionTransformParameter.Direction))
                mUserValue = aunits.AngleFromString(text);
            else if (text != "" && AcceptedKeyword(text) == null && mParameter == ActionTransformParameter.Translation && (ValueTypeProp & valueType.REFPOINT) != 0 && ReferencePoint != null)
            {
                // a length goes that far from the base point toward the cursor
                Hide();
                MouseLocation = ReferencePoint + new Vector(ReferencePoint, OrthoPoint) * lunits.LengthFromString(text);
                OrthoPoint = new gPoint(MouseLocation);
                SetOsnapPoints(null, null);
            }
            else if (!base.Parse(value, user2world, lunits, aunits)) return false;
            mIsParsed = true;
            FinishAction(this);
            return true;
        }

        /// <summary>The world point text gives (see Parse); null when it is no point.</summary>
        gPoint ParsePoint(string text, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            bool relative = text.StartsWith("@");
            if (relative) text = text.Substring(1);
            string[] polar = text.Split('<');
            string[] vals = text.Split(',');
            gPoint p;
            if (relative && polar.Length == 2)
            {
                double l = lunits.LengthFromString(polar[0]);
                double a = aunits.AngleFromString(polar[1]);
                p = new gPoint(Globals.Cos(a) * l, Globals.Sin(a) * l, 0.0);
            }
            else if (polar.Length == 1 && (vals.Length == 2 || vals.Length == 3))
                p = new gPoint(lunits.LengthFromString(vals[0]), lunits.LengthFromString(vals[1]), vals.Length > 2 ? lunits.LengthFromString(vals[2]) : 0.0);
            else return null;
            if (relative && ReferencePoint != null) p = user2world.GetInvertion().Transform(ReferencePoint) + p;
            return user2world.Transform(p);
        }
    }
}
