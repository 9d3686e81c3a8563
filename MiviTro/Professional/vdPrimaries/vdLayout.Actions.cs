using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// The actions of a layout: a stack whose first item is the startup action (the one that
    /// runs while no command runs); the window messages of the control go to the top one.
    /// </summary>
    public partial class vdLayout
    {
        ActionCollection mActions = new ActionCollection();
        ActionWrapperRender mActionRender;
        MiviTro.Professional.ActionUtility.Utility mActionUtility;
        // the points tracked from the object snaps the cursor passed, for every action of the layout
        OsnapTrackingList mOsnapTracking = new OsnapTrackingList((int)BaseAction.OsnapTrakingMarksMarksCount);

        // Implemented beside the parts of the layout they use (vdLayout.ActionSupport.cs).
        partial void CreateStartUpAction(ref BaseAction action);
        partial void FixActionPoint(BaseAction action, ref gPoint cursor, ref gPoint ortho);
        partial void GetActionOsnaps(BaseAction action, Point location, gPoint cursor, ref OsnapPoints points);

        void EnsureStartUpAction()
        {
            if (mActions.Count > 0) return;
            BaseAction startup = null;
            CreateStartUpAction(ref startup);
            if (startup == null) return;
            startup.IsStartUpAction = true;
            AddActionToStack(startup);
        }

        /// <summary>The actions running, the startup action first.</summary>
        public ActionCollection OverAllActiveActions
        {
            get { EnsureStartUpAction(); return mActions; }
        }

        /// <summary>The action the messages of the control go to: the last added.</summary>
        public BaseAction OverAllActiveAction
        {
            get
            {
                ActionCollection actions = OverAllActiveActions;
                return actions.Count == 0 ? null : actions[actions.Count - 1];
            }
        }

        public BaseAction ActiveAction { get { return OverAllActiveAction; } }

        /// <summary>The render the layout draws with: the one of its active viewport when the viewport is being worked in.</summary>
        public vdRender ActiveRender
        {
            get
            {
                // the layout draws on the control of its document, through the document's global render properties
                vdRender r = Render;
                if (Document != null && r.GlobalProperties != Document.GlobalRenderProperties) r.GlobalProperties = Document.GlobalRenderProperties;
                // and through the render that they name, made again when the name changes
                if (r.GlobalProperties.CustomRenderTypeName != mCustomRenderTypeName)
                {
                    mCustomRenderTypeName = r.GlobalProperties.CustomRenderTypeName;
                    mRender.RenderType = CustomRenderType(mCustomRenderTypeName);
                }
                return r.ActiveRender;
            }
        }
        string mCustomRenderTypeName = "";

        /// <summary>
        /// The type of the render that CustomRenderTypeName names: "nolist" and "nolist_2d" the renders without lists,
        /// "type#dll" the type of that dll; null ("" or a type not found) for the layout's own render.
        /// </summary>
        static Type CustomRenderType(string name)
        {
            if (name == "nolist") return typeof(vdrawglRender_nolist);
            if (name == "nolist_2d") return typeof(vdrawglRender_nolist_2d);
            string[] parts = name.Split('#');
            System.Reflection.Assembly asm = parts.Length == 2 ? MiviTro.Serialize.Activator.LoadAssembly(parts[1]) : null;
            return asm != null ? asm.GetType(parts[0], false) : null;
        }

        /// <summary>The render the actions draw their rubber graphics with, over the drawing of ActiveRender.</summary>
        public ActionWrapperRender ActiveActionRender
        {
            get
            {
                vdRender active = ActiveRender;
                if (mActionRender == null || mActionRender.LayoutRender != active)
                {
                    mActionRender = new ActionWrapperRender(active);
                    foreach (BaseAction a in mActions) a.Render = mActionRender;
                }
                return mActionRender;
            }
        }

        // the view last given to the action render
        double mActionViewSize;
        gPoint mActionViewCenter;
        Matrix mActionViewMatrix;

        /// <summary>
        /// The action render takes the view and the size of the render it draws over (they change with zooms and resizes);
        /// a view that the running action moved on the action render (a walk, a rotation) is first taken by the layout.
        /// </summary>
        void SyncActionRender()
        {
            ActionWrapperRender ar = ActiveActionRender;
            vdRender r = ar.LayoutRender;
            if (r == null) return;
            if (mActionViewMatrix != null)
            {
                if (ar.ViewSize != mActionViewSize) ViewSize = ar.ViewSize;
                if (!ar.ViewCenter.AreEqual(mActionViewCenter)) ViewCenter = ar.ViewCenter;
                if (!ar.CurrentMatrix.IsEqualMatrix(mActionViewMatrix, Globals.DefaultPointEquality)) World2ViewMatrix = ar.CurrentMatrix;
            }
            ar.UpperLeft = r.UpperLeft;
            ar.Width = r.Width;
            ar.Height = r.Height;
            ar.ViewCenter = r.ViewCenter;
            ar.ViewSize = r.ViewSize;
            ar.CurrentMatrix = r.CurrentMatrix;
            ar.GlobalProperties = r.GlobalProperties;
            ar.Palette = r.Palette;
            mActionViewSize = ar.ViewSize;
            mActionViewCenter = new gPoint(ar.ViewCenter);
            mActionViewMatrix = new Matrix(ar.CurrentMatrix);
        }

        /// <summary>The methods that ask the user for points, distances, entities and strings.</summary>
        public MiviTro.Professional.ActionUtility.Utility ActionUtility
        {
            get
            {
                if (mActionUtility == null) mActionUtility = new MiviTro.Professional.ActionUtility.Utility(this);
                return mActionUtility;
            }
        }

        void AddActionToStack(BaseAction action)
        {
            action.Owner = this;
            action.Render = ActiveActionRender;
            if (Document != null) action.SetUnits(Document.lunits, Document.aunits);
            action.OnWorldToUserMatrix += action_OnWorldToUserMatrix;
            action.OnGetOsnapPoints += action_OnGetOsnapPoints;
            action.OnMouseLeave += action_OnMouseLeave;
            action.OnFinish += action_Ended;
            action.OnCancel += action_Ended;
            action.OsnapTracking = mOsnapTracking;
            mActions.Add(action);
            action.Start();
        }

        /// <summary>Puts action over the running ones and starts it.</summary>
        public void ActionAdd(BaseAction action)
        {
            if (action == null) return;
            EnsureStartUpAction();
            BaseAction top = OverAllActiveAction;
            if (top != null)
            {
                if (!top.AllowDeactivateFromAction(action)) return;
                top.DeActivated();
            }
            AddActionToStack(action);
            action.Activated();
            // the document's ActionStart sees the running action by its class name; a cancel there cancels it
            if (Document != null && Document.RaiseActionStart(action.GetType().Name) && !action.IsFinish) action.CancelAction(action);
        }

        void action_Ended(BaseAction action)
        {
            RemoveAction(action);
        }

        void RemoveAction(BaseAction action)
        {
            int index = mActions.IndexOf(action);
            if (index < 0) return;
            // the user system stays known to the action: its callers read its point Value in user coordinates after it ends
            action.OnGetOsnapPoints -= action_OnGetOsnapPoints;
            action.OnMouseLeave -= action_OnMouseLeave;
            action.OnFinish -= action_Ended;
            action.OnCancel -= action_Ended;
            mActions.RemoveAt(index);
            // the points tracked while the actions over the startup action ran are dropped with them
            if (mActions.Count == 1) mOsnapTracking.Clear();
            if (index == mActions.Count && mActions.Count > 0) mActions[mActions.Count - 1].Activated();
        }

        /// <summary>Removes the last added action; cancels it first unless finalize is false.</summary>
        public void ActionRemoveLast(bool finalize = true)
        {
            if (mActions.Count == 0) return;
            BaseAction last = mActions[mActions.Count - 1];
            if (last.IsStartUpAction) return;
            if (finalize && !last.IsFinish) last.CancelAction(last);
            RemoveAction(last);
        }

        /// <summary>Cancels every action over the startup action; with clearGrips the grips of the startup action go too.</summary>
        public void ActionRemoveAll(bool clearGrips, bool redraw)
        {
            while (mActions.Count > 0 && !mActions[mActions.Count - 1].IsStartUpAction)
                ActionRemoveLast(true);
            if (clearGrips) ClearActionManagerGrips();
            if (redraw) Redraw(true);
        }

        partial void ClearStartUpGrips();
        partial void GetStartUpGripSelection(ref vdSelection selection);

        /// <summary>Clears the grips the startup action shows.</summary>
        public void ClearActionManagerGrips()
        {
            ClearStartUpGrips();
        }

        /// <summary>The figures the startup action shows grips on.</summary>
        public vdSelection GetGripSelection()
        {
            vdSelection sel = null;
            GetStartUpGripSelection(ref sel);
            return sel;
        }

        /// <summary>Waits until action ends, running the messages of the application (each goes first to the document's OnActionJobLoop events); returns how it ended.</summary>
        public StatusCode ActionWaitToFinish(BaseAction action)
        {
            if (action == null) return StatusCode.Cancel;
            ActionJobLoopFilter filter = new ActionJobLoopFilter(this, action);
            Application.AddMessageFilter(filter);
            while (!action.IsFinish && action.IsStarted)
            {
                Application.DoEvents();
                action.OnIdle();
                System.Threading.Thread.Sleep(1);
            }
            Application.RemoveMessageFilter(filter);
            return action.Status;
        }

        /// <summary>Gives the window messages run while an action waits on top of the layout to the document's OnActionJobLoop events; a cancel there keeps the message from its window.</summary>
        sealed class ActionJobLoopFilter : IMessageFilter
        {
            readonly vdLayout mLayout;
            readonly BaseAction mAction;
            internal ActionJobLoopFilter(vdLayout layout, BaseAction action) { mLayout = layout; mAction = action; }
            public bool PreFilterMessage(ref Message m)
            {
                return mLayout.Document != null && mLayout.OverAllActiveAction == mAction
                    && mLayout.Document.RaiseOnActionJobLoop(mAction, MiviTro.WinMessages.MessageManager.MSG.Create(m.HWnd, m.Msg, m.WParam, m.LParam));
            }
        }

        void action_OnWorldToUserMatrix(BaseAction sender, ref Matrix world2user)
        {
            world2user = new Matrix(World2UserMatrix);
        }

        void action_OnGetOsnapPoints(BaseAction sender, Point location, gPoint cursor, ref OsnapPoints points)
        {
            GetActionOsnaps(sender, location, cursor, ref points);
        }

        internal virtual void action_OnMouseLeave(BaseAction.BaseActionMouseEventArgs args)
        {
        }

        #region window messages
        /// <summary>
        /// The action a window message goes to; null when the layout has no action or no render. The mouse over the document's
        /// screen block (the view cube) goes to the block, or to the action it starts, unless a pan or a rotation runs (it keeps the
        /// mouse it drags); leaving the block, the running action takes the mouse again.
        /// </summary>
        internal BaseAction GetActionForWindowMessage(object sender, MessageType msgType, EventArgs args)
        {
            BaseAction action = OverAllActiveAction;
            if (action == null) return null;
            if (action.Render == null) action.Render = ActiveActionRender;
            SyncActionRender();
            vdScreenCube3D screen = Document != null ? Document.getScreenBlock() : null;
            MouseEventArgs e = args as MouseEventArgs;
            if (screen == null || e == null || action is MiviTro.Professional.ActionUtility.ActionPan || action is MiviTro.Professional.ActionUtility.ActionUserDynamicRot) return action;
            screen.Owner = this;
            screen.Render = ActiveActionRender;
            if (Document.ViewCube.ContainsMouse(e.X, e.Y))
            {
                BaseAction taken = screen.SetLayoutAction(this, action, msgType, args);
                if (taken == screen && !screen.IsFocused) screen.Activated();
                return taken;
            }
            if (screen.IsFocused && screen.DeActivated()) action.Activated();
            return action;
        }

        /// <summary>Gives a mouse down to the startup action before another action takes it.</summary>
        internal void PreMouseDownAction(object sender, BaseAction action, MouseEventArgs e)
        {
            BaseAction startup = mActions.Count > 0 ? mActions[0] : null;
            if (startup != null && startup != action) startup.MouseDown(e);
        }

        /// <summary>Sets the cursor of the control; null the default cursor.</summary>
        public void ShowCursor(Cursor cursor)
        {
            System.Windows.Forms.Control control = ActiveActionRender.control;
            if (control == null) return;
            control.Cursor = cursor != null ? cursor : Cursors.Default;
        }

        /// <summary>Shows the finished drawing and the actions on control (null: the layout's own) again.</summary>
        public void RefreshGraphicsControl(System.Windows.Forms.Control control)
        {
            if (control == null) control = ActiveActionRender.control;
            if (control == null || control.IsDisposed) return;
            control.Invalidate();
            control.Update();
        }

        /// <summary>The control the layout draws on changed: the actions draw on the new one.</summary>
        public void UpdateActionControl(System.Windows.Forms.Control control)
        {
            mActionRender = null;
            foreach (BaseAction a in mActions) a.Render = ActiveActionRender;
        }

        /// <summary>Sets the render of the layout up for a drawing on its control: the size of the control and the view of the layout.</summary>
        internal virtual void PrepareRenderStartDraw()
        {
            // the render that draws for the layout's render takes the same
            vdRender active = ActiveRender;
            PrepareRenderStartDraw(Render);
            if (active != Render) PrepareRenderStartDraw(active);
        }

        void PrepareRenderStartDraw(vdRender r)
        {
            BitmapWrapper context = r.GraphicsContext;
            System.Windows.Forms.Control control = context != null ? context.control : null;
            if (control != null)
            {
                r.UpperLeft = new Point(0, 0);
                r.Width = control.ClientSize.Width;
                r.Height = control.ClientSize.Height;
            }
            r.ViewCenter = ViewCenter;
            r.ViewSize = ViewSize;
            r.CurrentMatrix = World2ViewMatrix;
            r.RenderMode = RenderMode;
            r.BkColor = vdRender.IsColorEmpty(BkColorEx) && Document != null ? Document.Palette.Background : BkColorEx;
            if (Document != null) r.Palette = Document.Palette.AsSystemPalette();
        }

        /// <summary>The world point under a pixel of the control, as the action would take it.</summary>
        internal bool GetActiveActionMousePotionInWcs(BaseAction action, Point location, ref gPoint mainPoint, ref gPoint wcs)
        {
            if (action == null) return false;
            mainPoint = action.PixelToWorld(location);
            wcs = new gPoint(mainPoint);
            gPoint ortho = new gPoint(mainPoint);
            FixActionPoint(action, ref wcs, ref ortho);
            return true;
        }

        /// <summary>Zooms by a wheel step around the point under the mouse.</summary>
        public void DoMouseWheelZoom(MouseEventArgs e)
        {
            BaseAction action = OverAllActiveAction;
            double scale = Document != null ? Document.MouseWheelZoomScale : 1.2;
            if (action == null || e.Delta == 0 || scale == 1.0) return;
            double factor = e.Delta > 0 ? 1.0 / scale : scale;
            gPoint view = ActiveActionRender.View2PixelMatrix.GetInvertion().Transform(new gPoint(e.X, e.Y, 0.0));
            gPoint center = ViewCenter;
            ViewCenter = new gPoint(view.x + (center.x - view.x) * factor, view.y + (center.y - view.y) * factor, center.z);
            ViewSize = ViewSize * factor;
            Redraw(true);
        }

        public virtual void MouseMove(object sender, MouseEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseMove, e);
            if (action == null) return;
            // the cursor is the point of the user plane under the pixel, as a pick in a turned view lands on it
            gPoint cursor = User2WorldMatrix.Transform(RealWorldToRealUCSPoint(action.PixelToWorld(new Point(e.X, e.Y))));
            gPoint ortho = new gPoint(cursor);
            FixActionPoint(action, ref cursor, ref ortho);
            // the action gets the entities under the cursor; the startup action shows the tool tip or link of one
            BaseAction.BaseActionMouseEventArgs args = new BaseAction.BaseActionMouseEventArgs(action, e);
            RenderSelect.RenterSelectObjectArray selected;
            // the action's snaps are searched in these entities (GetOsnapPoints), so while it takes snaps they are taken in the osnap box where that is the larger
            OsnapMode snaps = action.SupportOsnaps && Document != null ? Document.ActionOsnapMode(action) : OsnapMode.NONE;
            int size = snaps != OsnapMode.NONE && snaps != OsnapMode.NONE_OVERRIDE ? System.Math.Max(PickSizePixels, ActiveRender.GlobalProperties.OsnapSizeScaled) : PickSizePixels;
            args.EntityDrawStatus = Select3d(true, vdglTypes.ScanFlag.NoMode, OsnapMode.NONE, null, vdDocument.LockLayerMethodEnum.EnableAll, new Point(e.X, e.Y), size, false, out selected);
            args.SelectedEntities = args.InnerEntityTree = selected;
            MiviTro.Professional.Actions.ActionManager manager = action as MiviTro.Professional.Actions.ActionManager;
            if (manager != null) manager.UpdateToolTipUrl(args);
            action.MouseMove(args, cursor, ortho);
        }

        public virtual void MouseDown(object sender, MouseEventArgs e)
        {
            // the keys held now, as the action's MouseDown reads them: a key let go over a dialog or pressed in the command line never reached the drawing
            BaseAction.PressedKeyCode = System.Windows.Forms.Control.ModifierKeys;
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseDown, e);
            if (action == null) return;
            // the document's osnap dialog key held with its button opens the object snap dialog
            if (Document != null && e.Button == Document.OsnapDialogButton && (BaseAction.PressedKeyCode & Document.OsnapDialogKey) == Document.OsnapDialogKey)
            {
                new MiviTro.Professional.Dialogs.FenberelDialogs(Document, Document.ActiveActionControl).GetOsnapDialog();
                return;
            }
            // the document's orbit key with its button starts a rotation of the view over the running action, as the pan button starts a pan
            if (Document != null && Document.OrbitActionKey.IsPressed(BaseAction.PressedKeyCode, e.Button) && !(action is MiviTro.Professional.ActionUtility.ActionUserDynamicRot))
            {
                MiviTro.Professional.ActionUtility.ActionDynamicRot rot = new MiviTro.Professional.ActionUtility.ActionDynamicRot(new Point(e.X, e.Y), this, e.Button);
                ActionAdd(rot);
                if (rot.IsStarted) { rot.MouseDown(e); return; }
            }
            // the document's pan button starts a pan over the running action (one that pans on its scene itself excepted)
            if (Document != null && e.Button != MouseButtons.None && e.Button == (MouseButtons)Document.PanMouseButton
                && !(action is MiviTro.Professional.ActionUtility.ActionPan) && (action.ValueTypeProp & BaseAction.valueType.panOnSceneAllowed) == 0)
            {
                MiviTro.Professional.ActionUtility.ActionPan pan = new MiviTro.Professional.ActionUtility.ActionPan(new Point(e.X, e.Y), this);
                ActionAdd(pan);
                if (pan.IsStarted) { pan.MouseDown(e); return; }
            }
            action.MouseDown(e);
        }

        public virtual void MouseUp(object sender, MouseEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseUp, e);
            if (action != null) action.MouseUp(e);
        }

        public virtual void MouseWheel(object sender, MouseEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseWheel, e);
            if (action == null) return;
            action.MouseWheel(e);
            // the dynamic rotation zooms by itself and the walk moves the camera on the wheel
            if (!(action is MiviTro.Professional.ActionUtility.ActionUserDynamicRot) && !(action is MiviTro.Professional.ActionUtility.WalkThroughAction)) DoMouseWheelZoom(e);
        }

        public virtual void MouseDoubleClick(object sender, MouseEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseDoubleClick, e);
            if (action != null) action.MouseDoubleClick(e);
        }

        public virtual void MouseEnter(object sender, EventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseEnter, e);
            if (action != null) action.MouseEnter();
        }

        public virtual void MouseLeave(object sender, EventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.MouseLeave, e);
            if (action != null) action.MouseLeave();
        }

        /// <summary>The drop of the layout: drawing data dragged over it and drawing files dropped on it.</summary>
        internal MiviTro.Professional.DragDrop.DropTarget DropImplement { get { return mDropImplement; } }

        public virtual void KeyDown(object sender, KeyEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.KeyDown, e);
            if (action != null) action.KeyDown(e);
        }

        public virtual void KeyUp(object sender, KeyEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.KeyUp, e);
            if (action != null) action.KeyUp(e);
        }

        public virtual void KeyPress(object sender, KeyPressEventArgs e)
        {
            BaseAction action = GetActionForWindowMessage(sender, MessageType.KeyPress, e);
            if (action != null) action.KeyPress(e);
        }

        /// <summary>Draws the layout on the memory image of its control, shows it, then what the actions paint on the screen and the action over it.</summary>
        public virtual void Paint(object sender, PaintEventArgs e)
        {
            vdRender r = ActiveRender;
            BitmapWrapper context = r.GraphicsContext;
            if (context == null || context.MemoryBitmap == null)
                return;
            SyncActionRender();
            PrepareRenderStartDraw();
            r.graphics = context.MemoryGraphics;
            r.MemoryBitmap = context.MemoryBitmap;
            r.StartDraw(true);
            if (r.Started)
            {
                DrawLayout(r);
                r.EndDraw();
            }
            r.graphics = null;
            r.MemoryBitmap = null;
            e.Graphics.DrawImageUnscaled(context.MemoryBitmap, 0, 0);
            SyncActionRender();
            ScreenPaint(ActiveActionRender);
            BaseAction action = OverAllActiveAction;
            if (action != null && action.ShowOnPaint) action.Draw();
        }

        public virtual void SizeChanged(object sender, EventArgs e)
        {
            foreach (BaseAction a in mActions) a.Resize();
        }
        #endregion
    }
}
