/*
 * Collects a freehand lasso in view space and decides how it selects. Start seeds retpts with the
 * reference point mapped through Render.CurrentMatrix. Each MouseMove then appends a vertex once
 * the cursor is more than mDistance from the last one. The drag direction of the first segment
 * picks the mode, and Space cycles through the three modes afterwards. DrawItems fills the lasso
 * in window and crossing modes, then draws its outline in XOR.
 */
namespace MiviTro.Actions
{
	using System.Drawing;
	using MiviTro.Geometry;
	using MiviTro.Render;
	///////////////////////////////////////////////////////////////////////
	/// <summary>Represents the ActionGetLassoFromPointSelectDCS class. </summary>
	///////////////////////////////////////////////////////////////////////
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
	[System.Runtime.InteropServices.Guid("6D4A0E42-535A-4088-8C1F-9027CD25CDDC")]
	public class ActionGetLassoFromPointSelectDCS:
		ActionGetRectFromPointDCS
	{
		public enum ModeEnum
		{
			SelectingCross,
			SelectingWindow,
			Fence
		}

		/// <summary>
		/// Lasso vertices, already in view space; the first is the seed from Start and the last is
		/// the anchor for the next distance check.
		/// </summary>
		public gPoints retpts;
		internal bool mUseTransparentFill;

		/// <summary>
		/// Minimum spacing between vertices, in view units; smaller moves add nothing.
		/// </summary>
		public double mDistance = 0.2;
		/// <summary>
		/// Left at its default (SelectingCross) until the second vertex sets it.
		/// </summary>
		public ModeEnum Mode;

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Constructor.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
        public ActionGetLassoFromPointSelectDCS(bool UseTransparentFill)
		{
            mUseTransparentFill = UseTransparentFill;
			retpts = new gPoints();
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Defines if this is a selecting crossing or Selecting window state.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public virtual bool IsCrossing
		{
			get
			{
				return Mode == ModeEnum.SelectingCross;
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Returns the last point added, null if none.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		gPoint getCurrentPoint()
		{
			// Callers read null as "no vertex yet", whether the list is missing or empty.
			if (retpts == null)
			{
				return null;
			}
			if (retpts.Count == 0)
			{
				return null;
			}
			return retpts.Last();
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Returns the distance between current point And Last point of retpts
		/// </summary>
		/// <returns></returns>
		///////////////////////////////////////////////////////////////////////
		double getCurrentDistance()
		{
			gPoint ptt = getCurrentPoint();
			if (ptt == null)
			{
				return 0;
			}
			// Planar distance from the last vertex to the cursor, with the cursor first mapped
			// into the same view space as the stored vertices.
			return ptt.Distance2D((Render.CurrentMatrix.Transform(MouseLocation)));
		}

		gPoint FixPoint(gPoint point, double distance)
		{
			gPoint ret = new gPoint();
			gPoint lastPoint = getCurrentPoint();
			// Needs a last vertex, so it must not run before Start; MouseMove guards this.
			point = Render.CurrentMatrix.Transform(point);
			double angle = lastPoint.GetAngle(point);
			// The caller passes the measured distance itself, so the new vertex lands at the
			// cursor's own planar distance along the direction toward it.
			ret = lastPoint.Polar(angle, distance);
			return ret;
		}

		/// <summary>
		/// The drag direction of the first segment sets the mode: moving left or straight up or
		/// down gives crossing, moving right gives window. The stored points are already in view
		/// space and are compared as they are.
		/// </summary>
		void SelectMode()
		{
			// Only called when the list first reaches two points.
			if (retpts.Count < 2)
			{
				return;
			}
			gPoint pt0 = retpts[0];
			gPoint pt1 = retpts[1];
			// Example: pt0.x = 5 and pt1.x = 3 gives crossing, and equal x also gives crossing.
			if (pt0.x >= pt1.x)
			{
				Mode = ModeEnum.SelectingCross;
			}
			else
			{
				Mode = ModeEnum.SelectingWindow;
			}
		}

		public override void MouseMove(System.Windows.Forms.MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
		{
			base.MouseMove(e, cursorpos, orthoPoint);
			gPoint current = getCurrentPoint();
			// Nothing is collected until Start has seeded the first vertex.
			if (current == null)
			{
				return;
			}
			double dist = getCurrentDistance();
			if (dist > mDistance)
			{
				retpts.Add(FixPoint(MouseLocation, dist));
				// The mode is chosen only once, at the second vertex; later vertices never change
				// it, so only Space can switch it afterwards.
				if (retpts.Count == 2)
				{
					SelectMode();
				}
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Processes a keyboard event.
		/// <para> Overrides: miviTro.Action.BaseAction.KeyDown(KeyEventArgs)</para>
		/// </summary>
		/// <param name="e">Provides data for the Vector::miviTro::Control::KeyDown event.</param>
		///////////////////////////////////////////////////////////////////////
		public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.KeyDown(e);
			if (e.KeyCode == System.Windows.Forms.Keys.Space)
			{
				// Cycles Window, then Crossing, then Fence, then Window again, and redraws so the
				// new style shows at once.
				if (Mode == ModeEnum.SelectingWindow)
				{
					Mode = ModeEnum.SelectingCross;
				}
				else if (Mode == ModeEnum.SelectingCross)
				{
					Mode = ModeEnum.Fence;
				}
				else if (Mode == ModeEnum.Fence)
				{
					Mode = ModeEnum.SelectingWindow;
				}
				this.Draw();
			}
		}

		public override void Start()
		{
			base.Start();
			// Without this seed vertex getCurrentPoint stays null and MouseMove never adds points.
			retpts.Add(Render.CurrentMatrix.Transform(ReferencePoint));
		}

		/// <summary>
		/// Reports that the straight rubber line from the reference point is not wanted; the lasso
		/// outline stands in its place.
		/// </summary>
		public override bool HideRubberLine
		{
			get
			{
				return true;
			}
		}

		protected override void PureDraw()
		{
			DrawItems();
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary> Draws the lasso outline and, for window and crossing modes, its transparent fill.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		protected virtual void DrawItems()
		{
			bool iscrossing = this.IsCrossing;
			System.Drawing.Color renderColor;
			renderColor = iscrossing ? Render.GlobalProperties.SelectingCrossColor : Render.GlobalProperties.SelectingWindowColor;
			// Stored vertices are in view space and are drawn under the view matrix, which
			// PopMatrix restores below.
			Render.PushToViewMatrix();
			System.Drawing.Color rubberColor = Render.GlobalProperties.RubberBandColor;
			if (mUseTransparentFill && !vdRender.IsColorEmpty(renderColor))
			{
                if (renderColor.ToArgb() != this.Render.BkColor.ToArgb())
                {
                    // At least three vertices are needed to enclose an area; fence mode never
                    // fills.
                    if (retpts.Count > 2)
                    {
                        if (Mode == ModeEnum.SelectingCross || Mode == ModeEnum.SelectingWindow)
                        {
                            Render.PushPenstyle(new vdGdiPenStyle(renderColor, 92));
                            Render.DrawSolidPolygon(this, retpts, vdRender.PolygonType.Complex);
                            Render.PopPenstyle();
                            // The outline then takes the fill colour so the two match.
                            rubberColor = renderColor;
                        }
                    }
                }
			}
			// The previous mix mode is kept and restored as the last step.
			var cmode = Render.SetColorMixMode(vdglTypes.COLOR_MIX.GL_XOR);
			// Crossing and fence draw a dashed outline and window a solid one.
			Render.PushPenstyle(new vdGdiPenStyle(Render.GetVisibleColor(rubberColor), (Mode == ModeEnum.SelectingCross || Mode == ModeEnum.Fence) ? LineType.DPI_Hidden : null, 1.0));
			if (retpts.Count > 1)
			{
				Render.DrawPLine(this, retpts);
			}
			Render.PopPenstyle();
			// Pops before the axis, pick box and cross are drawn, so those use the outer matrix.
			Render.PopMatrix();
			DrawAxis();
			DrawPick();
			DrawCross(ReferencePoint);
			Render.SetColorMixMode(cmode);
		}
	}
}
