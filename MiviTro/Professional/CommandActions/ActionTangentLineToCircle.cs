/*
 * Builds a line that runs from a tangent point on a given circle to the action's position,
 * choosing whichever of the two tangent points is nearer the first point. Each position is mapped
 * into the circle's own plane, where the tangent points are found with plane trigonometry and then
 * mapped back to world space. The line is created only on the first position outside the circle,
 * so Entity returns null until then.
 */
using System;
using MiviTro.Professional.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Actions;


namespace MiviTro.Professional.CommandActions
{
   public class ActionTangentLineToCircle : ActionEntity
    {
        private vdCircle mCircle;
        private MiviTro.Geometry.gPoint mFirstPoint;
        private vdLine mLine;
        private Matrix mObjectToView;

        public ActionTangentLineToCircle(vdFigures.vdCircle FirstCircle, MiviTro.Geometry.gPoint FirstPoint, MiviTro.Professional.vdPrimaries.vdLayout layout)
            :base(FirstPoint,layout)
        {
            ValueTypeProp |= valueType.RefPoint;
            mCircle = FirstCircle;
            mFirstPoint = FirstPoint;
            // The circle's ECS matrix carries points from the circle's plane to world space, and
            // its inverse brings them back. The code treats the origin of that plane as the
            // circle's centre.
            mObjectToView = mCircle.ECSMatrix;
        }


        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }

        public override MiviTro.Professional.vdPrimaries.vdFigure Entity
        {
            get { return mLine; }
        }

        #region Overrides
        protected override void OnMyPositionChanged(MiviTro.Geometry.gPoint newPosition)
        {
            if (newPosition == null) return;
            gPoint cViewPos = this.Layout.Document.User2WorldMatrix.Transform(newPosition);
            gPoint PointOnViewPlanZ0 = Globals.getPlaneZatXY(mObjectToView, cViewPos, 0);
            gPoint newPosInObjectPlane = mObjectToView.GetInvertion().Transform(PointOnViewPlanZ0);
            gPoint origin = new gPoint();
            double dist = origin.Distance3D(newPosInObjectPlane);
            double ang = Globals.GetAngle(origin, newPosInObjectPlane);
            double curSqDist = Math.Pow(dist, 2);
            double rSq = Math.Pow(mCircle.Radius, 2);
            // A position inside the circle has no tangent, so the method returns early and leaves
            // the line and reference point unchanged.
            if ((curSqDist - rSq) < 0)
                return;
            double Alfa = Math.Sqrt(curSqDist - rSq);
            // With radius 3 and the point at distance 5, Alfa is the tangent length 4 and beta =
            // atan(4/3), about 53.13 degrees. Beta is the angle at the centre between the point's
            // direction and each tangent point.
            double beta = Math.Atan(Alfa / mCircle.Radius);

            gPoint o1 = origin.Polar(ang + beta, mCircle.Radius);
            gPoint o2 = origin.Polar(ang - beta, mCircle.Radius);
            o1 = this.mObjectToView.Transform(o1);
            o2 = this.mObjectToView.Transform(o2);
            double d1 = this.mFirstPoint.Distance3D(o1);
            double d2 = this.mFirstPoint.Distance3D(o2);
            gPoint retPoint = null;
            // On equal distances, o1 is chosen.
            if (d1 > d2)
                retPoint = o2;
            else
                retPoint = o1;

            if (this.mLine == null)
                this.mLine = new vdLine(this.Layout.Document);
            // The reference point moves to the chosen tangent point. Both line ends are converted
            // with the layout's World2UserMatrix: the start from the tangent point and the end
            // from the world-space position.
            ReferencePoint = retPoint;
            mLine.StartPoint = this.Layout.World2UserMatrix.Transform(retPoint);
            mLine.EndPoint = this.Layout.World2UserMatrix.Transform(cViewPos);
        }
        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }


        #endregion
    }
}
