/*
 * Lets the user pick a point while the selected figures follow the cursor as a live preview. A
 * SubDrawAction owns the temporary drawing, and Start subscribes to its two draw events. Its
 * graphics event calls BreakDraw, which redraws each visible, on-screen figure of the selection
 * under the matrix from GetMatrix. Its after-draw event runs the base action's own drawing. A draw
 * pass can be cut short by a break, and OnIdle then redraws until a pass covers every figure. End
 * removes both handlers.
 */
using System;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>
	/// Summary description for ActionGetPointSelection.
	/// </summary>
internal class ActionGetPointSelection : MiviTro.Actions.ActionGetPoint
{
	MiviTro.Actions.SubDrawAction msubAction;
	MiviTro.Geometry.gPoint basePt=new MiviTro.Geometry.gPoint();
	MiviTro.Professional.vdPrimaries.vdLayout mLayout;
	MiviTro.Professional.vdCollections.vdSelection mSelection;
	MiviTro.Geometry.Vector mAxis;
		
	public ActionGetPointSelection(MiviTro.Professional.vdPrimaries.vdLayout layout, MiviTro.Professional.vdCollections.vdSelection selection, MiviTro.Geometry.gPoint basepoint)
	{
		msubAction=new MiviTro.Actions.SubDrawAction();
		mLayout=layout;
		mSelection=selection;
		// A new gPoint is built from the caller's point rather than keeping the caller's
		// reference.
		this.basePt=new MiviTro.Geometry.gPoint(basepoint);
		// Links the sub action back to this action before any drawing starts.
		msubAction.SetBaseAction(this);
	}

	public ActionGetPointSelection(MiviTro.Professional.vdPrimaries.vdLayout layout, MiviTro.Professional.vdCollections.vdSelection selection, MiviTro.Geometry.gPoint basepoint,MiviTro.Geometry.Vector axis): this(layout,selection,basepoint)
	{
		mAxis=axis;
	}
		
	public MiviTro.Professional.vdPrimaries.vdLayout Layout
	{
		get
		{
			return mLayout;
		}
	}

	#region IDrawAction Members
	public override void Show()
	{
		// The sub action is shown and break mode started before base.Show, and only while the
		// cursor is inside the render area.
		if (IsStarted && Render != null && Render.ContainsMouse() && !base.IsVisible)
		{
			msubAction.Show();
			Render.StartBreak();
			base.Show();
		}
	}

	public override void Hide()
	{
		if (base.IsVisible)
		{
			Render.EndBreak();
			bool loc_shown = base.IsVisible;
			base.Hide ();
			if (loc_shown)
				msubAction.Hide();
		}
	}


		public override object Value 
		{
			get 
			{
				// A null or non-point base value is returned as null. An unparsed point without a
				// Z value is converted through the layout's UCS conversion. Every other point goes
				// through World2UserMatrix.
				MiviTro.Geometry.gPoint pt=base.Value as MiviTro.Geometry.gPoint;
				if (pt==null) return pt;
				if (!base.HasPointZValue)
				{
					if (base.IsParsed)
						return this.Layout.Document.World2UserMatrix.Transform(pt) ;
					else
						return Layout.RealWorldToRealUCSPoint(pt);
				}
				else
					return this.Layout.Document.World2UserMatrix.Transform(pt);
			}
		}

		public override MiviTro.Actions.ValuePointCoordinateSystem ValuePointCS
		{
			get
			{
				return MiviTro.Actions.ValuePointCoordinateSystem.UCSSystem;
			}
		}


		public virtual MiviTro.Geometry.Matrix GetMatrix()
	{
		// The offset is measured in user coordinates. With the base at (0,0,0) and the cursor at
		// (5,2,0), the translation is (5,2,0). It is applied between world-to-user and
		// user-to-world, so figures move along the UCS axes.
		MiviTro.Geometry.gPoint ptMouseReal = Layout.Document.World2UserMatrix.Transform(this.basePt);
		MiviTro.Geometry.gPoint ptMouse = Layout.RealWorldToRealUCSPoint(this.OrthoPoint);
		double dx = ptMouse.x - ptMouseReal.x;
		double dy = ptMouse.y - ptMouseReal.y;
		double dz = ptMouse.z - ptMouseReal.z;
		MiviTro.Geometry.Matrix mat=new MiviTro.Geometry.Matrix();
		mat.Multiply(Layout.Document.World2UserMatrix);
		mat.TranslateMatrix(dx,dy,dz);
		mat.Multiply(Layout.Document.User2WorldMatrix);
		return mat;
	}
		
	private void BreakDraw(System.Drawing.Graphics gr)
	{
		MiviTro.Geometry.Matrix mat=this.GetMatrix();
		// Undo recording is switched off for the preview and restored by PopEnable at the end.
		Layout.Document.UndoHistory.PushEnable(false);
		Render.PushMatrix(mat);
		isalldraw = true;

		Render.BeginBreakCount(MiviTro.WinMessages.MessageManager.BreakMessageMethod.ActionDraw);
		// A locked render is unlocked for drawing and locked again afterwards.
		bool loc_islock = Render.IsLock;
		if (loc_islock) 
			Render.UnLock();

		Render.AttributeGraphics = gr;
		
		int loc_oldTick = System.Environment.TickCount;

		foreach(MiviTro.Professional.vdPrimaries.vdFigure fig in this.mSelection)
		{
			if (fig.IsVisible() && this.Render.IsBoundaryClip(fig.BoundingBox))
			{
				fig.Draw(Render);
				// A requested break stops the loop and leaves isalldraw false, so OnIdle draws
				// again.
				if (Render.IsBreakCount())
				{
					isalldraw = false;
					break;
				}
				int i = System.Environment.TickCount;
				// Whenever more than twice mTimerBreakForDraw ticks pass, the graphics are
				// refreshed so a long pass shows progress.
				if (i - loc_oldTick > MiviTro.Render.vdRenderGlobalProperties.mTimerBreakForDraw*2)
				{
					msubAction.RefreshGraphics();
					loc_oldTick = i;
				}
			}
		}
		
		Render.AttributeGraphics = null;
		if (loc_islock) 
			Render.Lock();

		Render.EndBreakCount();
		Render.PopMatrix();
		Layout.Document.UndoHistory.PopEnable();
	}

	protected override void PureDraw()
	{
		msubAction.PureDraw(false);
	}

	/// <summary>
	/// False when the last BreakDraw pass was interrupted before all figures were drawn.
	/// </summary>
	bool isalldraw=true;
	#endregion

		public override void OnIdle()
		{
			base.OnIdle (); 
			// Only redraws while the preview is shown and the previous pass did not finish.
			if (base.IsVisible && m_Started && Render!=null && Render.ContainsMouse() && !isalldraw)
			{
				this.Draw(true);
				this.Draw(false);
			}
		}

		public override void Start()
		{
			// Handlers are attached and the sub action started before the base action starts.
			InitSubActionEvents();
			base.Start ();
		}

		protected override void End()
		{
			base.End ();
			msubAction.End();
			// Detaching the handlers stops the sub action from calling back into this ended
			// action.
			msubAction.OnDrawGraphics -= new MiviTro.Actions.SubDrawAction.DrawGraphicsDelegate(msubAction_OnDrawGraphics);
			msubAction.OnDrawAfter -= new MiviTro.Actions.SubDrawAction.DrawAfter(msubAction_OnDrawAfter);
		}

		private void InitSubActionEvents()
		{
			msubAction.Start();
			msubAction.OnDrawGraphics += new MiviTro.Actions.SubDrawAction.DrawGraphicsDelegate(msubAction_OnDrawGraphics);
			msubAction.OnDrawAfter += new MiviTro.Actions.SubDrawAction.DrawAfter(msubAction_OnDrawAfter);
		}

		private void msubAction_OnDrawGraphics(System.Drawing.Graphics gr)
		{
			BreakDraw(gr);
		}

		private void msubAction_OnDrawAfter()
		{
			// Same unlock and relock pattern as BreakDraw, around the base drawing.
			bool loc_islock = Render.IsLock;
			if (loc_islock) 
				Render.UnLock();
			base.PureDraw();
			if (loc_islock) 
				Render.Lock();
		}
}
}
