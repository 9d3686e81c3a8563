/*
 * Base for timer-driven view animations run as a modal action. On Start it saves the current view
 * to undo and turns off undo recording, screen painting and events. It also hooks the document's
 * draw-over-all event; End undoes these steps in reverse. Each timer tick measures the
 * milliseconds since the previous tick into Period, calls drawscene so a subclass can move the
 * view, and invalidates the render. While that overlay event runs, render state is switched to
 * plain true-color fill around the subclass's drawoverall and then restored. Activation starts the
 * timer and deactivation stops it.
 */
using System;
using System.Windows.Forms;

using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.WinMessages;
using MiviTro.Generics;
using MiviTro.DrawElements;

using MiviTro.Professional.ActionUtility.SpaceNavigator;

namespace MiviTro.Professional.ActionUtility
{
	public abstract class AnimationAction : BaseAction
	{
		#region Variables
		vdDocument mDocument;
		/// <summary>
		/// WinForms timer: its Tick runs on the UI thread, so drawscene and the redraw run there.
		/// </summary>
		System.Windows.Forms.Timer mTimer=new System.Windows.Forms.Timer(); 
        int period;
        int starttick;
		#endregion

        #region Properties
		public vdDocument document
		{
			get
			{
				return mDocument;
			}
		}
		public bool IsPaused
		{
            get 
            {
            	return !mTimer.Enabled;
            }
		}
        public int Period
        {
            get
            {
                return period;
            }
        }
        #endregion

        public AnimationAction(vdDocument doc, int timerInterval)
		{
			mDocument=doc;
			FixPointLocation = MiviTro.Actions.BaseAction.FixPointLocationEnum.flCurrentMouseLocation;
            // A WinForms Timer rejects an Interval of zero or less, so the value is kept at 1 ms
            // or more.
            mTimer.Interval = Math.Max(1, timerInterval);
            mTimer.Tick += new EventHandler(mTimer_Tick);
            ValueTypeProp |= valueType.Custom | valueType.Point | valueType.Continuous;
		}

        /// <summary>
        /// Does nothing while the timer is already running. Resetting period and starttick makes
        /// the next tick only record a start time, so the first frame after a pause gets no stale
        /// period.
        /// </summary>
        public void Play()
        {
            if (!IsPaused) return;
        	if(this.IsStarted) this.Render.control.Focus();
            period = 0;
            starttick = 0;
            mTimer.Enabled = true;
        }

        /// <summary>
        /// Sets Period to 0 while stopped; subclasses that divide by Period see this value until
        /// two more ticks have passed after Play.
        /// </summary>
        public void Pause()
        {
        	period=0;
        	mTimer.Enabled=false;
        }

        public override void WndProc(MessageManager.MSG m)
        {
            // Only space-navigator mouse events are tracked; when one is found and Result is still
            // zero, Result is set to 1.
            SiApp.SiSpwEvent e = SiApp.TrackMouseEvents(m);
            if (e != null && m.Result == IntPtr.Zero)
                m.Result = new IntPtr(1);
        }

		public override bool Activated()
        {
			bool res = base.Activated();
			if(res)
            {
                Play();
            }			
			return res;
        }

		/// <summary>
		/// Clears the screen before the base deactivation, then stops the timer and invalidates
		/// without erasing only if deactivation succeeds.
		/// </summary>
		public override bool DeActivated()
        {
			if(this.Render!=null)
            {
				this.Render.ClearScreen();
            }

			bool res= base.DeActivated();		
			if(res)
            {
				Pause();
                Render.Invalidate(false);                
			}			
            return res;
        }

		public override void Show()
        {
            base.Show();
            ShowCursor(Cursors.Default);
        }
		
		#region Properties Overriden Methods

		/// <summary>
		/// The view matrix, centre and size are stored in one undo group before undo is turned off,
		/// so one undo puts back the view from before the animation.
		/// </summary>
		public override void Start()
		{

			document.UndoHistory.StoreUndoGroup(true, "AnimationAction");
			document.UndoHistory.Store(document,"World2ViewMatrix",document.World2ViewMatrix);
			document.UndoHistory.Store(document,"ViewCenter",document.ViewCenter);
			document.UndoHistory.Store(document,"ViewSize",document.ViewSize);
			document.UndoHistory.StoreUndoGroup(false, "AnimationAction");					

            // PushEnable(false) must be matched by the PopEnable in End, or undo recording would
            // stay off after the action.
            document.UndoHistory.PushEnable(false);


            FreezeEvents = true;			
			document.ActiveLayOut.SetDisableScreenPaint(true);		
			document.OnDrawOverAll+=new vdDocument.DrawOverAllEventHandler(document_OnDrawOverAll);
			base.Start();
		}

		/// <summary>
		/// Reverses Start: it unhooks the overlay handler, turns screen painting back on and
		/// restores undo recording. The unhook works because a new delegate for the same instance
		/// method compares equal to the one added.
		/// </summary>
		protected override  void End()
		{
			base.End();
			document.OnDrawOverAll-=new vdDocument.DrawOverAllEventHandler(document_OnDrawOverAll);
			document.ActiveLayOut.SetDisableScreenPaint(false);
			FreezeEvents = false;

            document.UndoHistory.PopEnable();
		}

		public override void KeyDown(KeyEventArgs e)
		{
			// Key code 27 is Escape; pressing it finishes the action.
			if (e.KeyValue==27) 
            {
				FinishAction(this as MiviTro.Actions.BaseAction);
            }
		}

		/// <summary>
		/// Other actions cannot take over while the animation runs; it ends through FinishAction.
		/// </summary>
		public override bool AllowDeactivateFromAction(MiviTro.Actions.BaseAction newAction)
		{
			return false;
		}

		public override bool SendKeyEvents
		{
			get
			{
				return false;		
			}
		}

		public override bool ShowOnPaint
		{
			get
			{
				return false;
			}
		}

		public override bool UsesDraw
		{
			get
			{
				return false;
			}
		}


		#endregion



		public virtual void drawscene(vdRender render)
		{
		}

		public virtual void drawoverall(vdRender render, ref bool cancel)
		{
		}

		private void mTimer_Tick(object sender, EventArgs e)
		{
            if (!IsStarted||this.Render==null) return;			

            // A starttick of zero means no tick has been recorded yet, so the first tick only
            // records the time. Play resets the field, so the paused time is not counted in the
            // next period.
            if (starttick == 0)
            {                
				starttick = Environment.TickCount;
            }
            else
            {
				period = Math.Max(1, Environment.TickCount - starttick);               
				starttick = Environment.TickCount;
            }	

			redraw();
		}
		
		/// <summary>
		/// Saves each render flag, switches off coordinate correction, depth, id buffer, lighting
		/// and texture, and switches on color and fill. After drawoverall it restores the saved
		/// values, so the overlay draws flat without changing later drawing.
		/// </summary>
		private void document_OnDrawOverAll(object sender, vdRender render, ref bool cancel)
		{
			bool curr = render.EnableCoordCorrection(false);		
			bool depth = render.EnableDepthBuffer(false);
			bool bufferid = render.EnableBufferId(false);
			bool lighting = render.EnableLighting(false);
			bool color = render.EnableColorBuffer(true);					
			bool texture = render.EnableTexture(false);
            MiviTro.Render.vdRender.PolygonModeEnum poly = render.PolygonMode;
            render.PolygonMode = MiviTro.Render.vdRender.PolygonModeEnum.FillMode;

			MiviTro.Render.vdRender.ColorDisplay colorpal = render.ColorPalette;
			render.ColorPalette = MiviTro.Render.vdRender.ColorDisplay.TrueColor;

            render.BreakOnMessage = MessageManager.BreakMessageMethod.None;

			drawoverall(render, ref cancel);

			render.ColorPalette = colorpal;
            render.PolygonMode = poly;

			render.EnableTexture(texture);			
			render.EnableColorBuffer(color);
			render.EnableLighting(lighting);			
			render.EnableDepthBuffer(depth);
			render.EnableBufferId(bufferid);
			render.EnableCoordCorrection(curr);			
		}

		/// <summary>
		/// BreakOnMessage is set to break on a waiting paint message only during the invalidate,
		/// then set back to None.
		/// </summary>
		private void redraw()
		{
			drawscene(this.Render);
            this.Render.ControlRender.BreakOnMessage = MessageManager.BreakMessageMethod.OnPeakPaintMessage;
            this.Render.Invalidate(true);
            this.Render.ControlRender.BreakOnMessage = MessageManager.BreakMessageMethod.None;
		}
	}    
}
