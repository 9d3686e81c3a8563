/*
 * Draws the rubber fence for a fence-selection step. The fixed points come from the caller and the
 * live cursor's ortho point is added as the last vertex. When closing is asked, it draws a closed,
 * optionally filled polygon. Its crossing style is fixed at construction rather than taken from
 * the drag, and the points it reports are in world coordinates.
 */
namespace MiviTro.Actions
{
	using MiviTro.Geometry;
	using MiviTro.Render;
	///////////////////////////////////////////////////////////////////////
	/// The class defines the Get Fence Points action.
	///////////////////////////////////////////////////////////////////////
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComDefaultInterface(typeof (IBaseAction))]
	[System.Runtime.InteropServices.Guid("FC7EF11C-EEB6-4e7e-86B8-A04E84FE7041")]
	public class ActionGetRefPointFenceDCS:
		ActionGetRectFromPointSelectDCS
	{
		/// <summary>
		/// Caller's list of fence points so far; drawing works on a clone and never adds to it.
		/// </summary>
		private gPoints mPOINTS;
		/// <summary>
		/// Whether the fence is drawn closed and may be filled.
		/// </summary>
		private bool mbclose;
		/// <summary>
		/// Fixed crossing flag returned by IsCrossing; it picks the colour and the dashed line.
		/// </summary>
		private bool mbiscrossing;

        public ActionGetRefPointFenceDCS(gPoints pts, bool bclose, bool biscrossing, bool UseTransparentFill)
            : base(UseTransparentFill)
		{
			mPOINTS = pts;
			mbclose = bclose;
			mbiscrossing = biscrossing;
			this.mFixPointLocation = FixPointLocationEnum.All;
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Defines if this is a selecting crossing or Selecting window state
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public override bool IsCrossing
		{
			get
			{
				return this.mbiscrossing;
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Defines which coordinate system must accept the value points
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public override ValuePointCoordinateSystem ValuePointCS
		{
			get
			{
				return ValuePointCoordinateSystem.World;
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary> Draws the fence polyline through the collected points up to the current point.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		protected override void DrawItems()
		{
			bool iscrossing = this.IsCrossing;
			System.Drawing.Color renderColor;
			renderColor = iscrossing ? Render.GlobalProperties.SelectingCrossColor : Render.GlobalProperties.SelectingWindowColor;
			System.Drawing.Color rubberColor = Render.GlobalProperties.RubberBandColor;
			// Clones first, so adding the cursor point and closing affect only this drawing.
			gPoints pts = mPOINTS.Clone(false, false);
			// The ortho-corrected cursor point is always the trailing vertex.
			pts.Add(OrthoPoint);
            // Closing needs at least two given points; with two, the cursor makes a triangle.
            if (mbclose && mPOINTS != null && mPOINTS.Count > 1)
			{
                pts.makeClosed();
			}
			// The fill depends only on the close flag, the colour and the background check, not on
			// the vertex count.
			if (this.mUseTransparentFill&&mbclose&& !vdRender.IsColorEmpty(renderColor))
			{
                if(renderColor.ToArgb()!= this.Render.BkColor.ToArgb())
                {
				    Render.PushPenstyle(new vdGdiPenStyle(renderColor, 92));
				    Render.DrawSolidPolygon(this, pts, vdRender.PolygonType.Complex);
				    Render.PopPenstyle();
				    rubberColor = renderColor;
                }
			}
			var cmode = Render.SetColorMixMode(vdglTypes.COLOR_MIX.GL_XOR);
			// Dashed for crossing, solid for window.
			Render.PushPenstyle(new vdGdiPenStyle(Render.GetVisibleColor(rubberColor), iscrossing ? LineType.DPI_Hidden : null, 1.0));
			Render.DrawPLine(this, pts);
			Render.PopPenstyle();
			DrawAxis();
			// Restores the mix mode saved before the XOR drawing.
			Render.SetColorMixMode(cmode);
		}
	}
}
