/*
 * Previews the offset of a curve while the user moves the cursor to choose the side. Each position
 * change maps the cursor into the curve's own plane, tests which side it lies on and signs the
 * offset distance to match. The offset curves are rebuilt in the draw pass only when the side has
 * changed, or on the first position change; otherwise the cached curves are drawn again.
 */
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.WinMessages;
using MiviTro.DrawElements;

namespace MiviTro.Professional.ActionUtility
{
    class ActionOffset : ActionGetPoint
    {
        #region Variables
        vdCurve mOffsetFigure;
        vdLayout mlayout;
        double mDistance;
        double mOffsetDistance;

		/// <summary>
		/// mPrevSide starts at 0, so the first position change always marks the preview as changed
		/// and builds the curves.
		/// </summary>
		double mPrevSide;
		double mSide;

		bool changed;

		/// <summary>
		/// Curves from the most recent getOffsetCurve call, kept between draws. They stay null
		/// until a position change has set changed.
		/// </summary>
		vdCurves curves;
        #endregion

        #region Constructors

        public ActionOffset(vdLayout layout, vdCurve OffsetFigure,double distance)
        {
			base.ValueTypeProp |= valueType.Point | valueType.Custom;
			ValuePointCS = MiviTro.Actions.ValuePointCoordinateSystem.UCS;
            mOffsetFigure = OffsetFigure;
            mlayout = layout;
            mDistance = distance;
        }
        #endregion

        #region Methods

        void DrawFigs()
		{
            // The distance's size is fixed and only its sign follows the side, so the curves need
            // rebuilding only when the side flips.
            if (changed)
            {
                curves = mOffsetFigure.getOffsetCurve(mOffsetDistance);
            }

			if (curves == null) return;

            Render.PushHighLightFilter(MiviTro.Render.vdRender.HighLightFilter.Select);
            foreach (vdCurve xf in curves)
            {
                if (!xf.Deleted)
                {
                    xf.Draw(Render);                    
                }
            }
            Render.PopHighLightFilter();
        }

        protected override void PureDraw()
        {
            base.PureDraw();

            DrawFigs();
        }
    	
        /// <summary>
        /// Projects the cursor into the curve's ECS plane by zeroing its ECS z. It then returns the
        /// point to world space, so the side test ignores any height above or below the curve.
        /// </summary>
        protected override void OnPositionChanged(gPoint newPosition)
        {
            gPoint pt = mlayout.Document.User2WorldMatrix.Transform(newPosition);
            Matrix mat1 = mOffsetFigure.ECSMatrix;
            Matrix mat=mat1.GetInvertion();
            gPoint pt1 = vdLayout.WorldToRealECSPoint(pt, mat);
            pt1.z = 0.0;


            pt=mat1.Transform(pt1);

            mSide=mOffsetFigure.TestOffsetSide(pt);

			// A negative product means the sign of the side changed between two moves, so the
			// offset must be rebuilt on the other side.
			if(mSide*mPrevSide<0)
				changed=true;
			else
				changed=false;		
				
			// TestOffsetSide returning 0 also leaves mPrevSide at 0, so the next move rebuilds the
			// curves again.
			if(mPrevSide==0)
				changed=true;

            mOffsetDistance = mDistance * mSide;

			mPrevSide=mSide;
		}
        #endregion
    }
}
