/*
 * Builds a selection set interactively from mouse picks, drag windows, typed keywords and entity
 * handles, and shows the selected figures highlighted. The highlights are drawn into an offscreen
 * bitmap render that is created on demand at the size of the view and copied onto the screen after
 * each change. Drawing the selection stops as soon as a window message is waiting, and the
 * unfinished state is kept in mIsBreakScreenPaint so that OnIdle can redraw later through
 * RefreshScreen. Every selection boundary is kept, and when ShowSelectedGrips is on, the grip
 * points that fall inside those boundaries are drawn as osnap markers over the highlights.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using MiviTro;
using MiviTro.Geometry;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Render;
using MiviTro.WinMessages;
using MiviTro.Generics;

namespace MiviTro.Professional.ActionUtility
{

	/// <summary>
	/// Value returns the selection built up here unless a user value has been set.
	/// </summary>
	internal class ActionSelectEntitiesFast: BaseAction
	{
		#region "Selection Rendering"

		/// <summary>
		/// Offscreen render with its own Bitmap and Graphics. It is null until CreateRender runs
		/// and is set back to null by DestroyRender.
		/// </summary>
		protected BitmapRenderEx mRender;
		/// <summary>
		/// Set to 0 on creation and to mRender's hash code by DrawSelection. RefreshScreen rebuilds
		/// the bitmap whenever this differs from the hash code of the action's Render.
		/// </summary>
		protected int mRenderCode;

		/// <summary>
		/// Set when the last selection draw was interrupted, or after a mouse wheel event. OnIdle
		/// checks it to retry the paint.
		/// </summary>
		protected bool mIsBreakScreenPaint = false;

		vdLayout mLayout;

        /// <summary>
        /// Disposes the bitmap and graphics before destroying the render. It runs on Resize, on End
        /// and before each rebuild, so a bitmap of the old size is never drawn into again.
        /// </summary>
        private void DestroyRender()
        {
            if (mRender != null)
            {
                mRender.MemoryBitmap.Dispose();
                mRender.MemoryBitmap = null;
                mRender.graphics.Dispose();
                mRender.graphics = null;
                mRender.Destroy(false);
            }
            mRender = null;
        }

		/// <summary>
		/// Dropping the render here makes the next CreateRender allocate a bitmap at the new size.
		/// </summary>
		public override void Resize()
		{
			base.Resize ();
			DestroyRender();
		}	
		
		/// <summary>
		/// Keeps the existing render when its width and height match the action's Render; for
		/// example, an 800x600 Render with an 800x600 mRender returns at once. Otherwise the render
		/// is rebuilt, sized to LayoutRender when one exists and to Render otherwise.
		/// </summary>
		protected void CreateRender()
		{
            if (mRender != null && mRender.Width == this.Render.Width && mRender.Height == this.Render.Height)
            {
				return;
            }

			DestroyRender();
			mRenderCode=0;
            mRender = new BitmapRenderEx(Render);
            mRender.UseDifferentGraphics = true;

            if(this.Render.LayoutRender!=null)
                mRender.MemoryBitmap = new Bitmap(this.Render.LayoutRender.Width, this.Render.LayoutRender.Height);
            else
                mRender.MemoryBitmap = new Bitmap(this.Render.Width, this.Render.Height);

            mRender.graphics = Graphics.FromImage(mRender.MemoryBitmap);
            BitmapWrapper.ApplyRenderQuality(mRender.graphics, vdRender.RenderingQualityMode.NormalQuality);
            // Pending messages may interrupt drawing from the start, which lets the loop in
            // DrawSelection stop early.
            mRender.BreakOnMessage = MessageManager.BreakMessageMethod.FromStartDraw;
		}

        /// <summary>
        /// Timer callback during a long selection draw: copies what has been drawn so far to the
        /// screen. The render is unlocked and the timer stopped for the copy, then both are
        /// restored.
        /// </summary>
        protected void mRender_OnTimerPassed(Object sedner)
        {
            vdRender t = sedner as vdRender;

            t.InitTimer(false);
            bool _IsLock = t.IsLock;
			if (_IsLock )
                t.UnLock();
            t.Refresh(Render.graphics);
			if (_IsLock )
                t.Lock();

            t.InitTimer(true);
        }

        /// <summary>
        /// Erases earlier highlights by copying the layout's memory bitmap over the offscreen
        /// bitmap, then shows the result. It does nothing when no render exists.
        /// </summary>
        protected void ClearRender(bool doScreenPaint)
        {
			if(mRender==null)return;
			

			vdRender.DrawImageUnscaled(mRender.graphics ,mLayout.MemoryBitmap,0,0);


			mRender.Refresh(Render.graphics);		
			if (IsVisible)Draw(false);
			if(doScreenPaint)mLayout.ScreenPaint(null);
        }

        /// <summary>
        /// Repaints the highlights onto the screen. The bitmap is rebuilt from the layout image
        /// only when the hash codes differ or an earlier draw broke off; otherwise the existing
        /// bitmap is just copied to the screen.
        /// </summary>
        private void RefreshScreen(bool isFromIdle)
        {
			if(mRender==null)return;
			
			// From idle, the layout render breaks only at the end of drawing.
			if(isFromIdle) 
				mLayout.ActiveRender.BreakOnMessage = MessageManager.BreakMessageMethod.FromEndDraw;

			if(mRenderCode !=this.Render.GetHashCode() || mIsBreakScreenPaint)
			{
				// A stale layout bitmap is redrawn first so that the copy below is current.
				// Outside idle, that redraw may be interrupted from its start.
				if(mLayout.mMemoryBitmapClass.NeedRedraw)
				{
					if(!isFromIdle)
						mLayout.ActiveRender.BreakOnMessage = MessageManager.BreakMessageMethod.FromStartDraw;

					mLayout.Document.Redraw(true);	
				}

				vdRender.DrawImageUnscaled(mRender.graphics, mLayout.MemoryBitmap,0,0);
				
				if(isFromIdle)
					mRender.BreakOnMessage = MessageManager.BreakMessageMethod.FromEndDraw;

				DrawSelection(true);

				// Restores the start-of-draw break mode so that later draws started by input
				// handlers can still be interrupted.
				mRender.BreakOnMessage = MessageManager.BreakMessageMethod.FromStartDraw;
			}
			mRender.Refresh(Render.graphics);				
			if (IsVisible)Draw(false);			
			mLayout.ScreenPaint(null);
        }

		/// <summary>
		/// Nothing happens before the action starts. After that, a paint that was interrupted is
		/// finished here.
		/// </summary>
		public override void OnIdle()
		{
			if(!IsStarted)return;
			base.OnIdle ();

			if(mIsBreakScreenPaint)
				RefreshScreen(true);
		}

		/// <summary>
		/// Makes sure a render of the right size exists and paints the current selection when the
		/// action is shown.
		/// </summary>
		public override void Show()
		{
			base.Show ();
		
			CreateRender();
			RefreshScreen(false);
		}

		/// <summary>
		/// Does the same as Show on activation and passes on the base result.
		/// </summary>
		public override bool Activated()
		{
			bool ret = base.Activated ();

			CreateRender();
			RefreshScreen(false);
			return ret;
		}		

		/// <summary>
		/// Only flags the highlight bitmap as stale; the next OnIdle rebuilds it.
		/// </summary>
		public override void MouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			base.MouseWheel (e);
			mIsBreakScreenPaint = true;
		}

		/// <summary>
		/// Frees the offscreen bitmap and graphics when the action ends.
		/// </summary>
		protected override void End()
		{
			base.End ();
			DestroyRender();
		}
		/// <summary>
		/// Repaints the layout after the base action finishes.
		/// </summary>
		public override void FinishAction(BaseAction Action)
		{
			base.FinishAction (Action);
			mLayout.ScreenPaint(null);
		}
		/// <summary>
		/// Repaints the layout after the base action is cancelled.
		/// </summary>
		public override void CancelAction(BaseAction Action)
		{
			base.CancelAction (Action);
			mLayout.ScreenPaint(null);
		}
		#endregion

		/// <summary>
		/// Every window, polygon or drag boundary used so far. Items are only appended in this
		/// class, and AddOsnaps rescans all of them each time.
		/// </summary>
		private vdArray<gPoints> mSelectionPolygon = new vdArray<gPoints>();

		/// <summary>
		/// Osnap markers rebuilt by AddOsnaps and drawn by DrawOsnaps. A non-zero count makes
		/// DrawSelection draw even when the selection is empty.
		/// </summary>
		private OsnapPoints tempOsnaps = new OsnapPoints();
		/// <summary>
		/// Starts with an empty selection whose events are frozen and which is tied to the layout's
		/// document through SetUnRegisterDocument.
		/// </summary>
		public ActionSelectEntitiesFast(vdLayout layout)
		{
			this.ValueTypeProp = BaseAction.valueType.Select;
			mLayout = layout;
			mDefaultSelection= new vdSelection();
            mDefaultSelection.FreezeEvents = true;
            mDefaultSelection.SetUnRegisterDocument(mLayout.Document);
            
		}

		/// <summary>
		/// The selection created by this(layout) is replaced by the caller's set, so figures are
		/// added to selset directly.
		/// </summary>
		public ActionSelectEntitiesFast(vdLayout layout ,vdSelection selset): this(layout)
		{
			mDefaultSelection = selset;
		}

		bool mShowSelectedGrips = false;

		public bool ShowSelectedGrips
		{
			get { return mShowSelectedGrips; }
			set { mShowSelectedGrips = value; }
		}

		public vdArray<gPoints> SelectionPolygon
		{
			get { return mSelectionPolygon; }
		}

		/// <summary>
		/// Always reports that the action is waiting on the user.
		/// </summary>
		public override bool UserWaiting 
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// A value set by the user takes precedence over the accumulated selection.
		/// </summary>
		public override object Value 
		{
			get
			{
				if (mUserValue != null) return mUserValue;
				return mDefaultSelection;
			}
		}

#region Parse All parameter

		/// <summary>
		/// Handles typed input without regard to case, and only once the action has started. Empty
		/// input or input the base class accepts ends the action. The keywords add to the selection
		/// and leave the action running. Unknown input, a failed handle lookup and an empty grip
		/// selection return false.
		/// </summary>
		public override bool Parse (string value, MiviTro.Geometry.Matrix user2world, LUnits lunits, AUnits aunits)
		{
			if (!m_Started) return false;
			
			int count =0;
			
			// An empty entry such as a bare Enter ends the action with the current selection.
			if (string.Compare (value, "", true) == 0)
			{
				mIsParsed = true;
				FinishAction (this);			
				return true; 
			}
			else  if (base.Parse (value, user2world, lunits, aunits))
			{
				mIsParsed = true;
				FinishAction (this);
				return true; 
			}
			else if (string.Compare (value, "all", true) == 0)  // All;
			{	

				// The count is taken before selecting so that a redraw happens only when the
				// selection actually changed.
				count = mDefaultSelection.Count; 
				mDefaultSelection.Select (MiviTro.Render.RenderSelect.SelectingMode.SelectAll, null);

				if (mDefaultSelection.Count != count)	DrawSelection(true);
				mIsParsed = true;
				
				return true;
			}
			
			 
			else if (string.Compare (value, "prev", true) == 0) // prev;
			{
				count = mDefaultSelection.Count;
              
				// Gets the document selection with this name through Add. If that is the same
				// object as the working selection, nothing is added, so the set is never added
				// into itself.
				vdSelection previeousSel=mLayout.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
				
				if(! System.Object.ReferenceEquals(previeousSel ,mDefaultSelection))
					mDefaultSelection.AddRange(previeousSel, vdSelection.AddItemCheck.Nochecking);

				if (mDefaultSelection.Count != count) DrawSelection(true); 
				mIsParsed = true;

				return true;
				
			}


			//handle
		    else if (value.StartsWith("h_", StringComparison.InvariantCultureIgnoreCase))
			{
				vdEntities entities = mLayout.LayoutOrViewPortEntities();
				if (entities.Count == 0) return false;

				long handleValue;
				if (!Int64.TryParse(value.Substring(2), out handleValue)) return false;
				vdFigure figure = this.mLayout.Document.FindFromHandle(new vdHandle((ulong)handleValue), typeof(vdFigure)) as vdFigure;

				// The figure must belong to the current layout or viewport entities and be
				// visible. A figure that is already selected is not added again, but the result is
				// still true.
				if (!entities.FindItem(figure)) return false;

				Boolean fig_visible = true;
				if (!(figure.IsVisible())) fig_visible = false;
				if (!fig_visible) return false;
				if (!mDefaultSelection.FindItem(figure)) 
				{
					mDefaultSelection.AddItem(figure, false, vdSelection.AddItemCheck.Nochecking);
					DrawSelectedFigure(figure,true);
				}

				mIsParsed = true;

				return true;
			}

			
			else if (string.Compare (value, "last", true) == 0)
			{
				// Takes the last item of the layout or viewport entities. It returns false when
				// that collection is empty or the item is hidden.
				vdEntities entities = mLayout.LayoutOrViewPortEntities();
				if (entities.Count == 0) return false;
				vdFigure figure = entities[entities.Count - 1];
				Boolean fig_visible = true;
				if (!(figure.IsVisible())) fig_visible = false;
				if (!fig_visible) return false;
				if (!mDefaultSelection.FindItem(figure))
				{
					mDefaultSelection.AddItem(figure, false, vdSelection.AddItemCheck.Nochecking);
					DrawSelectedFigure(figure,true);
				}

				mIsParsed = true;

				return true;
			}

		
			else if (string.Compare (value, "w", true) == 0)
			{

				count = mDefaultSelection.Count;
				Box  box = null;
				// Asks for a rectangle in view coordinates, turns it into a boundary and selects
				// in window mode. The "c" branch below differs only by using crossing mode.
				mLayout.Document.Prompt("Pick Window Points:");
				mLayout.ActionUtility.getUserRectViewCS(null, out box);
				mLayout.Document.Prompt(null);



				gPoints boundary = new gPoints();

				boundary.AddRange(box);

				bool bResult = mDefaultSelection.Select(MiviTro.Render.RenderSelect.SelectingMode.WindowSelection, boundary);

				if (mDefaultSelection.Count != count)	DrawSelection(true);
				mIsParsed = bResult;

				// The box is kept as a boundary, and the osnaps are recomputed from all
				// boundaries.
				AddSelectionPolygon(box);
				AddOsnaps();

				return bResult;

			}//w

			
			else if (string.Compare (value, "c", true) == 0)
			{
				count = mDefaultSelection.Count;
				Box  box = null;
				mLayout.Document.Prompt("Pick Window Points:");
				mLayout.ActionUtility.getUserRectViewCS(null, out box);
				mLayout.Document.Prompt(null);

				gPoints boundary = new gPoints();

				boundary.AddRange(box);

				bool bResult = mDefaultSelection.Select(MiviTro.Render.RenderSelect.SelectingMode.CrossingSelection, boundary);

				if (mDefaultSelection.Count != count)	DrawSelection(true);
				mIsParsed = bResult;

				AddSelectionPolygon(box);
				AddOsnaps();

				return bResult;
			}//C


			else if (string.Compare (value, "wp", true) == 0)
			{
				count = mDefaultSelection.Count;
				mLayout.Document.Prompt("Pick Polygon Points:");
				// The "wp", "cp" and "fp" branches ask for a polygon with different arguments to
				// getUserPerigramViewCS and select with polygon, crossing or fence mode.
				gPoints boundary = mLayout.ActionUtility.getUserPerigramViewCS(true, false);
				mLayout.Document.Prompt(null);

				bool bResult = mDefaultSelection.Select(MiviTro.Render.RenderSelect.SelectingMode.PolygonSelect, boundary);

				if (mDefaultSelection.Count != count)	DrawSelection(true);
				mIsParsed = bResult;

				AddSelectionPolygon(boundary);
				AddOsnaps();

				return bResult;
			}//wp


			else if (string.Compare (value, "cp", true) == 0)
			{
				count = mDefaultSelection.Count;
				mLayout.Document.Prompt("Pick Polygon Points:");
				gPoints boundary = mLayout.ActionUtility.getUserPerigramViewCS(true, true);
				mLayout.Document.Prompt(null);

				bool bResult = mDefaultSelection.Select(MiviTro.Render.RenderSelect.SelectingMode.CrossingSelect, boundary);

				if (mDefaultSelection.Count != count)	DrawSelection(true);
				mIsParsed = bResult;

				AddSelectionPolygon(boundary);
				AddOsnaps();

				return bResult;
			}//cp

			else if (string.Compare (value, "fp", true) == 0)
			{
				count = mDefaultSelection.Count;
				mLayout.Document.Prompt("Pick Polygon Points:");
				gPoints boundary = mLayout.ActionUtility.getUserPerigramViewCS(false, true);
				mLayout.Document.Prompt(null);

				bool bResult = mDefaultSelection.Select(MiviTro.Render.RenderSelect.SelectingMode.FencePolygonSelect, boundary);

				if (mDefaultSelection.Count != count)	DrawSelection(true);
				mIsParsed = bResult;

				AddSelectionPolygon(boundary);
				AddOsnaps();

				return bResult;
			}//fp

			else if (string.Compare (value, "grip", true) == 0)
			{
				// Replaces the whole selection with the document's grip selection. When that is
				// null or empty, control falls through to return false.
				vdSelection gripSel = mLayout.Document.GetGripSelection();
				if (gripSel != null && gripSel.Count > 0)
				{
					mDefaultSelection.RemoveAll();
					mDefaultSelection.AddRange(gripSel, vdSelection.AddItemCheck.Nochecking);

					DrawSelection(true);
					mIsParsed = true;
					return mIsParsed;
				}
			}//grip 
			return false;  
			 }
#endregion 
		
		public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.KeyDown (e);
			// Escape cancels the action.
			if (e.KeyValue == (int)Keys.Escape)
				CancelAction(this);
		}

		/// <summary>
		/// The action never asks for a point.
		/// </summary>
		public override bool WaitingPoint 
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Rebuilds the osnap markers from scratch over every stored boundary and always returns
		/// true.
		/// </summary>
		private bool AddOsnaps()
		{
			tempOsnaps.RemoveAll();

			foreach(gPoints gpnts in mSelectionPolygon)
				AddSelectedOsnaps(gpnts);

			return true;
		}

		/// <summary>
		/// Returns false when grips are hidden or the boundary is neither a Box nor gPoints. A Box
		/// becomes four corners: lower right, lower left at ZMin, upper left, and upper right at
		/// ZMax. Each selected figure's grip points are transformed by Render.CurrentMatrix for the
		/// inside test, but the untransformed point is the one stored.
		/// </summary>
		private bool AddSelectedOsnaps(object selectionBoundary)
		{
			if (!mShowSelectedGrips) return false;

			gPoints osnaps = null;
			if (selectionBoundary is Box)
			{
				osnaps = new gPoints();
				Box box = selectionBoundary as Box;

				osnaps.Add(new gPoint(box.LowerRight));
				osnaps.Add(new gPoint(box.Left, box.Bottom, box.ZMin));
				osnaps.Add(new gPoint(box.UpperLeft));
				osnaps.Add(new gPoint(box.Right, box.Top, box.ZMax));
			}
			else if (selectionBoundary is gPoints)
				osnaps = selectionBoundary as gPoints;
			else return false;

			foreach (vdFigure fig in Value as vdSelection)
			{
				gPoints points = fig.GetGripPoints();

				foreach (gPoint pnt in points)
				{
					gPoint testpnt = Render.CurrentMatrix.Transform(pnt);
					if (osnaps.IsPointInside(testpnt))
					{
						Matrix invMatrix = fig.ECSMatrix.GetInvertion();
						OsnapPoint osnpnt = new OsnapPoint();
						osnpnt.SetValue(pnt.x, pnt.y, pnt.z);
						tempOsnaps.AddItem(osnpnt);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Converts a Box into the same four corners used by AddSelectedOsnaps. gPoints are stored
		/// as they are, and any other type adds an empty polygon.
		/// </summary>
		private void AddSelectionPolygon(object selectionBoundary)
		{
			gPoints selspoly = new gPoints();
			if (selectionBoundary is Box)
			{
				Box box = selectionBoundary as Box;

				selspoly.Add(new gPoint(box.LowerRight));
				selspoly.Add(new gPoint(box.Left, box.Bottom, box.ZMin));
				selspoly.Add(new gPoint(box.UpperLeft));
				selspoly.Add(new gPoint(box.Right, box.Top, box.ZMax));
			}
			else if (selectionBoundary is gPoints)
				selspoly = selectionBoundary as gPoints;

			mSelectionPolygon.AddItem(selspoly);
		}

		/// <summary>
		/// A right click finishes the action, and buttons other than left are ignored. A left click
		/// takes the entity already under the cursor or picks one at the pixel position within
		/// PickSize. When nothing is hit, a window selection starts, and a status other than
		/// Running cancels the action.
		/// </summary>
		public override void MouseDown(MouseEventArgs e)
		{
			base.MouseDown (e);

			if (e.Button == MouseButtons.Right)
			{
				FinishAction(this);
				return;
			}
			else if (e.Button != MouseButtons.Left) return; 

			System.Drawing.Point screenp = this.Render.World2Pixelmatrix.Transform2GDIPoint(MouseLocation);

			Boolean bRight = false;

			vdFigure figure = SelectedEntity as vdFigure;
			if (figure == null)
				figure = mLayout.GetEntityFromPoint(screenp, this.Render.GlobalProperties.PickSize, false, vdDocument.LockLayerMethodEnum.EnableAddToSelections);

            // True only when every bit of SelectActionKey is set in the pressed key code.
            Boolean shiftKey = ((BaseAction.PressedKeyCode & mLayout.Document.GlobalRenderProperties.SelectActionKey) == mLayout.Document.GlobalRenderProperties.SelectActionKey);

            vdSelection selset = null;
			
			if (figure == null) 
			{
				if (mLayout.ActionUtility.getUserStartWindowSelection(screenp, out selset)!= StatusCode.Running) 
				{
					CancelAction(this);
					return ;
				}
			} 
			
			// Layout frozen layers are pushed here and popped at the end of the method.
			mLayout.Document.PushLayoutFrozenLayers(mLayout);
			if (figure != null)
			{
                selset = new vdSelection();
                selset.SetUnRegisterDocument(mLayout.Document);
                selset.AddItem(figure,false, vdSelection.AddItemCheck.RemoveInVisibleEntities);
			}

            int count = 0;
            // Without the select key and without PickAdd, each pick starts a new selection, and
            // any old highlights are wiped from the bitmap.
            if (!shiftKey && !this.Render.GlobalProperties.PickAdd)
            {
                count = mDefaultSelection.Count;
                mDefaultSelection.RemoveAll();
                if (count > 0)
                {
                    ClearRender(true);
                    mIsBreakScreenPaint = false;
                }
            }
            
            vdSelection selsetMarkAsSelected = new vdSelection();
            selsetMarkAsSelected.SetUnRegisterDocument(mLayout.Document);
            vdSelection selsetMarkAsUnselected = new vdSelection();
            selsetMarkAsUnselected.SetUnRegisterDocument(mLayout.Document);
            
            // Groups are ignored while toggling so that each figure is handled on its own. All
            // three sets are switched back afterwards.
            selsetMarkAsSelected.IgnoreGroups = true;
            selsetMarkAsUnselected.IgnoreGroups = true;

            this.mDefaultSelection.IgnoreGroups = true;
            
            foreach (vdFigure fig in selset)
			{
				bRight = mDefaultSelection.FindItem(fig);
                // With the select key, a pick toggles: figures already selected are removed and
                // collected in selsetMarkAsSelected, and new ones are added and collected in
                // selsetMarkAsUnselected. Without the key, only new figures are added.
                if (shiftKey)
				{
                    if (bRight)
                    {
                        mDefaultSelection.RemoveItem(fig);
                        selsetMarkAsSelected.AddItem(fig, true, vdSelection.AddItemCheck.RemoveInVisibleEntities);
                    }
                    else
                    {
                        mDefaultSelection.AddItem(fig, false ,vdSelection.AddItemCheck.RemoveInVisibleEntities);
                        selsetMarkAsUnselected.AddItem(fig, false, vdSelection.AddItemCheck.RemoveInVisibleEntities);


                    }
				}
                else if ( !bRight)
                {
                    mDefaultSelection.AddItem(fig, false, vdSelection.AddItemCheck.RemoveInVisibleEntities);                    
                    selsetMarkAsUnselected.AddItem(fig, false, vdSelection.AddItemCheck.RemoveInVisibleEntities);
                }
			}

            selsetMarkAsSelected.IgnoreGroups = false;
            selsetMarkAsUnselected.IgnoreGroups = false;
            this.mDefaultSelection.IgnoreGroups =  false;

            // The box spans the mouse-down position to the current cursor, both in view
            // coordinates. It is stored as a boundary only when the two points differ, which is a
            // drag rather than a click.
            Box box = new Box();

            gPoint spos = mLayout.Document.World2ViewMatrix.Transform(MouseLocation);
            gPoint ep = mLayout.Document.CCS_CursorPos();
            ep = mLayout.Document.User2WorldMatrix.Transform(new gPoint(ep));
            ep = mLayout.Document.World2ViewMatrix.Transform(new gPoint(ep));


            box.AddPoint(spos);
            box.AddPoint(ep);
            if (!spos.AreEqual(ep, Globals.DefaultPointOnPlaneEquality))
                AddSelectionPolygon(box);

            AddOsnaps();
            // A removal means highlights must disappear, so the bitmap is cleared and the whole
            // selection is redrawn. Otherwise only the newly added figures are drawn on top.
            if (selsetMarkAsSelected.Count > 0)
            {
                ClearRender(true);
                mIsBreakScreenPaint = false;
                DrawSelection(true);
            }
            else
                DrawSelection(selsetMarkAsUnselected, true);


            selset.RemoveAll();
            mLayout.Document.PopLayoutFrozenLayers();
		}

		public override bool ShowOnPaint 
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Draws the entire working selection.
		/// </summary>
		protected virtual void DrawSelection(bool highlight)
		{
			DrawSelection(mDefaultSelection, highlight);
		}

		/// <summary>
		/// Expands the figure to its group members before drawing, leaving out invisible entities.
		/// </summary>
		protected virtual void DrawSelectedFigure(vdFigure fig, Boolean highlight)
		{
			vdSelection selGroupfigures = new vdSelection();
            selGroupfigures.SetUnRegisterDocument(fig.Document);
			fig.GetGroupEntities(ref selGroupfigures , vdSelection.AddItemCheck.RemoveInVisibleEntities);
			DrawSelection(selGroupfigures, highlight);
		}

		/// <summary>
		/// Draws every osnap marker in the osnap colour with highlighting turned off, but only
		/// while grips are shown.
		/// </summary>
		private void DrawOsnaps(vdRender render)
		{
			if (!this.mShowSelectedGrips)
				return;

			Matrix m2dMatrix = render.CurrentMatrix;

			render.PushPenstyle(render.GlobalProperties.OsnapColor, 0d);
			render.PushHighLightFilter(vdRender.HighLightFilter.NoHighLight);

            foreach (OsnapPoint item in tempOsnaps)
				DrawOsnap(item, render);
			
			render.PopHighLightFilter();
			render.PopPenstyle();
		}

		/// <summary>
		/// Draws a plus-shaped marker in view coordinates. Radius is PixelSize * OsnapSize / 2, so
		/// an OsnapSize of 10 gives arms 5 pixels long on each side of the point.
		/// </summary>
		private void DrawOsnap(OsnapPoint item, vdRender render)
		{
			gPoint pos = render.WorldToView(item);

			render.PushToViewMatrix();
			double Radius = render.PixelSize * render.GlobalProperties.OsnapSize / 2.0;

			gPoints pnts = new gPoints();

			pnts.Add(new gPoint(pos.x, pos.y + Radius));
			pnts.Add(new gPoint(pos.x, pos.y - Radius));

            render.DrawPLine(this, pnts);
            
            pnts.RemoveAll();
            pnts.Add(new gPoint(pos.x + Radius, pos.y));
            pnts.Add(new gPoint(pos.x - Radius, pos.y));

            render.DrawPLine(this, pnts); 
			render.PopMatrix();

		}

        /// <summary>
        /// Draws the given figures into the offscreen bitmap and copies it to the screen. It does
        /// nothing when there are no figures and no osnaps, or when no layout or document exists.
        /// The flag is cleared first and set again only when the draw does not complete.
        /// </summary>
        protected virtual void DrawSelection(vdSelection selset , Boolean highlight)
		{
			

			mIsBreakScreenPaint = false;
            if (mLayout == null || mLayout.Document == null)
                return;

            if ((selset != null && selset.Count > 0) || tempOsnaps.Count > 0)
            {
                CreateRender();

                if (mRender == null) return;
                mRenderCode=mRender.GetHashCode();

                // Draws in normal quality and restores the caller's quality after EndDraw.
                vdRender.RenderingQualityMode rendQuality  = mRender.GlobalProperties.RenderingQuality;
                mRender.GlobalProperties.RenderingQuality =  vdRender.RenderingQualityMode.NormalQuality;

                mLayout.Document.PushFreezeActionsTrue();
                mRender.StartDraw(false);

                
                Boolean isLock = true;
                // When ActionHighLightQuality is LessQuality, the render is unlocked for this draw
                // and locked again afterwards.
                if (this.Render.GlobalProperties.ActionHighLightQuality == vdRender.RenderingQualityMode.LessQuality)
                {
                    mRender.UnLock();
                    isLock = false;
                }
                // The timer handler shows partial results during a long draw and is detached
                // before EndDraw.
                mRender.InitTimer(true);
                mRender.OnTimerPassed += new vdRender.TimerPassed(mRender_OnTimerPassed);
                mRender.PushHighLightFilter(highlight ? vdRender.HighLightFilter.ItemsVisible : vdRender.HighLightFilter.NoHighLight);

                mLayout.Document.MeterProgress.start("Rendering Selection", selset.Count);
                vdRender.DrawStatus _status  = vdRender.DrawStatus.Completed ;


                mLayout.Document.PushLayoutFrozenLayers(mLayout);
                foreach (vdFigure item in selset)
                {
                    mLayout.Document.MeterProgress.Progress();
                    // Any pending message stops the loop with a Break status.
                    if (!mRender.IsMessageQueEmpty())
                    {
                        _status = vdRender.DrawStatus.Break;
                        break;
                    }
                    if (item.IsVisible())
                    {
                        // Only visible figures for which IsBoundaryClip accepts the bounding box
                        // are drawn, and a Break returned by a figure also ends the loop.
                        if(mRender.IsBoundaryClip(item.BoundingBox))
                            _status = item.Draw(mRender);

                        if (_status == vdRender.DrawStatus.Break)
                            break;
                    }
                }
                mLayout.Document.PopLayoutFrozenLayers();

                // Any status other than Completed leaves the flag set so that OnIdle repaints
                // later.
                mIsBreakScreenPaint =  !(_status == vdRender.DrawStatus.Completed );

                mLayout.Document.MeterProgress.stop();

                mRender.PopHighLightFilter();
                // Osnap markers are drawn after the figures, so they lie on top.
                DrawOsnaps(mRender);

                mRender.InitTimer(false);
                mRender.OnTimerPassed -= new vdRender.TimerPassed(mRender_OnTimerPassed);
                if (!isLock)
                {
                    mRender.Lock();
                }


                mRender.EndDraw();  
                mRender.Refresh(this.Render.graphics);
                mRender.GlobalProperties.RenderingQuality = rendQuality;
                    if (IsVisible)Draw(false);			
                 mLayout.ScreenPaint(null);


                mLayout.Document.PopFreezeActions();
            }
			 	
		}//private void DrawSelection		
		
#region "variables"
		
		private vdSelection mDefaultSelection;		

#endregion
	}
}
