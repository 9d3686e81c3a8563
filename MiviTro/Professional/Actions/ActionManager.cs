/*
 * ActionManager is the default action of a layout. It tracks the figure under the cursor so it can
 * show a tooltip, switch to a hand cursor over a URL and open that URL on a key-held click or a
 * double-click. It also finds and draws the grip points of visible entities. While the document
 * enables auto grips, mouse and key events go to an ActionGripOn helper, whose selection then
 * supplies the grips. The last grip paint result is stored in mScreenPaintStatus: OnIdle repaints
 * when it is not OK, and FixGripPos only snaps the cursor to a grip when it is OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Actions;
using MiviTro.WinMessages;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Resources;


namespace MiviTro.Professional.Actions
{
	/// <summary>
	/// The special action ActionManager.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IBaseAction))]
	[Guid("C3752BF5-56D4-42cf-9C3B-4706353988F0")]
	public sealed class ActionManager : BaseAction
	{
        #region Members

        /// <summary>
        /// Layout this action works on. It supplies the document settings (tooltips, URLs, grip
        /// options) and the entities whose grips are listed; Dispose sets it to null.
        /// </summary>
        private MiviTro.Professional.vdPrimaries.vdLayout mLayout;
        /// <summary>
        /// Grip helper built in the constructor from the same layout and viewport. It receives
        /// events only while EnableAutoGripOn is set.
        /// </summary>
        private ActionGripOn mGripOn;
        /// <summary>
        /// Figure under the cursor that has a non-empty tooltip (while tooltips are enabled) or a
        /// non-empty URL (while URLs are enabled). Null otherwise; it drives the cursor, tooltip
        /// drawing and URL opening.
        /// </summary>
        private vdFigure mToolTipObject;
        /// <summary>
        /// Control cursor held while a tooltip or URL figure is tracked, so it can be put back when
        /// the cursor leaves that figure.
        /// </summary>
        private System.Windows.Forms.Cursor saveUrlCursor;
        /// <summary>
        /// Status of the last grip paint. Aborted or other non-OK values make OnIdle repaint and
        /// make FixGripPos skip snapping.
        /// </summary>
        private vdRender.DrawStatus mScreenPaintStatus;
        /// <summary>
        /// Control cursor replaced in Show by StartUpActionCursor; Hide puts it back.
        /// </summary>
        Cursor msavecursor;


        /// <summary>
        /// Break method given to the render's BreakOnMessage only while DrawGrips runs. ScreenPaint
        /// sets it to AnyMessage for its own paint.
        /// </summary>
        MessageManager.BreakMessageMethod mbreakMethod;
        #endregion


        /// <summary>
        /// Disposes the current object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            mLayout = null;
            // Disposing the helper and dropping the reference makes ClearGrips and the
            // grip-forwarding checks do nothing from then on.
            if (mGripOn != null) mGripOn.Dispose();
            mGripOn = null;
        }



        /// <summary>
        /// Gets or Sets ActionWrapperRender property.
        /// </summary>
        [Browsable(false),ComVisible(false)]
        public override ActionWrapperRender Render
        {
            get
            {
                return base.Render;
            }
            set
            {
                base.Render = value;
                // Keeps the grip helper drawing on the same render as this action.
                if (mGripOn != null)
                    mGripOn.Render = value;
            }
        }
       internal void ClearGrips()
        {
            // After Dispose there is no helper, so nothing is cleared.
            if (mGripOn == null) return;
            mGripOn.ClearAllGrips(null);
        }
        /// <summary>
        /// Constructor Method
        /// </summary>
        /// <param name="layout">vdLayout</param>
        /// <param name="viewPort">vdViewPort</param>
        public ActionManager(MiviTro.Professional.vdPrimaries.vdLayout layout, MiviTro.Professional.vdFigures.vdViewport viewPort)
        {
            mLayout = layout;
            mGripOn = new ActionGripOn(layout, viewPort, this);
            // OR-ing adds mouse-move and double-click to the value type flags and keeps any flags
            // already set.
            ValueTypeProp |= valueType.MouseMove;
            ValueTypeProp |= valueType.MouseDblClk;


        }
        internal bool ContainsToolTip()
        {
            return (mToolTipObject != null);
        }
        internal void UpdateToolTipUrl(BaseActionMouseEventArgs args)
        {
            // Cleared first, so a cursor over no figure, or over one without a usable tooltip or
            // URL, drops the previous figure.
            mToolTipObject = null;
            vdFigure ent = mLayout.GetToolTipFigure(args.SelectedEntities);
            if (ent != null)
            {
                // Example: with tooltips disabled, URLs enabled and a non-empty URL, the figure is
                // still tracked. UpdateCursor shows the hand, but DrawToolTip draws nothing
                // because it checks EnableToolTips.
                if ((mLayout.Document.EnableToolTips && ent.ToolTip != null && ent.ToolTip != "") || (mLayout.Document.EnableUrls && ent.URL != null && ent.URL != ""))
                {
                    mToolTipObject = ent;
                }
            }
        }
        void UpdateCursor()
        {
            if (mToolTipObject != null)
            {
                // Restoring the earlier saved cursor before capturing it again means repeated
                // moves over URL figures save the original cursor, not the hand set on the
                // previous move.
                if (saveUrlCursor != null)
                    Render.control.Cursor = saveUrlCursor;
                saveUrlCursor = null;
                saveUrlCursor = Render.control.Cursor;
                // A figure with only a tooltip keeps the current cursor; only a usable URL
                // switches to a hand.
                if (mToolTipObject.URL != null && mToolTipObject.URL != "" && mLayout.Document.EnableUrls)
                {
                    // Open hand when every bit of UrlActionKey is present in PressedKeyCode, or
                    // whenever URLs open on double-click. Example: UrlActionKey Control with
                    // Control and Shift held gives Control after the AND, which matches; with no
                    // key held and single-click mode, the plain hand is shown.
                    if ((PressedKeyCode & mLayout.Document.UrlActionKey) == mLayout.Document.UrlActionKey || mLayout.Document.UrlActionMouse == vdDocument.UrlActionMouseEnum.DoubleClick)
                    {
                        Render.control.Cursor = ResourcesEx.urlhandopen;
                    }
                    else
                        Render.control.Cursor = ResourcesEx.urlhand;
                }

            }
            else
            {
                // Leaving the figure puts back the saved cursor and forgets it.
                if (saveUrlCursor != null)
                    Render.control.Cursor = saveUrlCursor;
                saveUrlCursor = null;
            }
        }
        internal void DrawToolTip(ActionWrapperRender Render)
        {
            if (mToolTipObject != null && mLayout.Document.EnableToolTips)
            {
                // Drawn at the current GDI mouse position, so the tooltip follows the cursor.
                mLayout.Document.ToolTipDispProps.Draw(Render, GdiMousePos, mToolTipObject.ToolTip);
            }
        }


        protected override void PureDraw()
        {
            base.PureDraw();
            // the figure under the cursor is drawn in the highlight color of the selecting actions while the render previews selections
            vdFigure fig = SelectedEntity as vdFigure;
            if (fig != null && (Render.GlobalProperties.SelectionPreview & vdRenderGlobalProperties.SelectionPreviewFlags.Highlight) != 0)
            {
                // The pen is locked only around this one Draw call. It is then reset to null so
                // later drawing keeps entity colors.
                Render.LockPenStyle = new vdGdiPenStyle(Color.FromArgb(255, 0, 128, 255));
                fig.Draw(Render);
                Render.LockPenStyle = null;
            }
            // Drawn last so the tooltip sits above the highlighted figure.
            DrawToolTip(Render);
        }

        /// <summary>
        /// Acts on the MouseMove event.
        /// </summary>
        [ComVisible(false)]
        public override void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
            // The base handler always runs. The rest needs a started action, a render with a
            // control, and the mouse inside it.
            base.MouseMove(e, cursorpos, orthoPoint);
            if (!IsStarted) return;
            if (Render == null) return;
            if (!ContainsMouse(e)) return;
            if (Render.control == null) return;
           
            // The cursor is updated before the perspective check, so URL cursors still work in
            // perspective views while grip tracking is skipped there.
            UpdateCursor();
            if (mLayout.ActiveRender.PerspectiveMod == vdRender.VdConstPerspectiveMod.vdPerspective)
                return;
            if (mGripOn != null && mLayout.Document.EnableAutoGripOn)
                mGripOn.MouseMove(e, cursorpos, orthoPoint);

        }

        /// <summary>
        /// Returns true only when a process was started for the tracked figure's URL. isdoubleclick
        /// tells click mode from double-click mode.
        /// </summary>
        private bool ImplementToolTipUrl(bool isdoubleclick)
        {
           
            if (mToolTipObject != null)
            {
                vdFigure fg = mToolTipObject as vdFigure;
                if (fg != null && fg.URL != null && fg.URL != "")
                {
                    // Key mode needs all UrlActionKey bits held and UrlActionMouse equal to zero.
                    // Double-click mode needs the double-click call. So MouseDown, which passes
                    // false, never opens URLs in double-click mode.
                    if ((((PressedKeyCode & mLayout.Document.UrlActionKey) == mLayout.Document.UrlActionKey) && mLayout.Document.UrlActionMouse == 0) ||
                        ((mLayout.Document.UrlActionMouse == vdDocument.UrlActionMouseEnum.DoubleClick) && isdoubleclick))
                    {
                        string FileName = new string(fg.URL.ToCharArray());
                        // The document event receives the path by reference and may replace it. A
                        // true result means the event handled the URL and no process is started.
                        bool redo = mLayout.Document.RaiseOnOpenUrl(ref FileName);
                        if (!redo)
                        {
                            System.Diagnostics.ProcessStartInfo inf = new System.Diagnostics.ProcessStartInfo(FileName, "");

                            inf.UseShellExecute = true;
                            inf.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                            try
                            {
                                // For a bare file name with no directory part, the working
                                // directory is the folder of the document file found by FindFile.
                                // Path errors are swallowed, so the launch is still tried.
                                if (Path.GetDirectoryName(FileName) == "")
                                {
                                    string FName = "";
                                    if (mLayout.Document.FindFile(mLayout.Document.FileName, true, out FName))
                                    {
                                        inf.WorkingDirectory = Path.GetDirectoryName(FName);
                                    }
                                }
                            }
                            catch { }
                            try
                            {
                                // Shell execute opens the path with its associated program. A
                                // start failure falls through to return false.
                                System.Diagnostics.Process.Start(inf);

                                return true;
                            }
                            catch
                            {
                               
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Acts on the MouseDown event.
        /// </summary>
        [ComVisible(false)]
        public override void MouseDown(MouseEventArgs e)
        {
            if (!ContainsMouse(e)) return;
            // The URL result is ignored, so the base action and the grip helper still receive this
            // click.
            ImplementToolTipUrl(false);
            base.MouseDown(e);
            if (mGripOn != null && mLayout.Document.EnableAutoGripOn)
                mGripOn.MouseDown(e);

        }
        /// <summary>
        /// Signals the object that it has to auto fill the given point.
        /// </summary>
        /// <param name="value">The command value coordinate.</param>
        /// <param name="user2world">Matrix for user to world coordinate</param>
        /// <param name="lunits">vdLUnits object for linear units</param>
        /// <param name="aunits">vdAUnits object for angular units</param>
        /// <returns type="bool">True if the parsing is performed succesfully, otherwise False</returns>
        [ComVisible(false)]
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            // A successful base parse marks the input as parsed and finishes this action.
            if (base.Parse(value, user2world, lunits, aunits))
            {
                mIsParsed = true;
                FinishAction(this);
                return true;
            }
            else
            {
                // Otherwise the text is read as comma-separated x,y[,z] lengths in linear units;
                // parts past the third are ignored. Example: "10,20" sets x=10 and y=20 and leaves
                // z as constructed, then becomes a pixel point and a simulated left MouseDown.
                string[] parts = value.Split(new char[] { ',' });
                // A single value, or no comma, cannot form a point, so the input is rejected.
                if (parts.Length < 2) return false;
                gPoint pt = new gPoint();
                if (parts.Length > 0)
                {
                    pt.x = lunits.LengthFromString(parts[0]);
                }
                if (parts.Length > 1)
                {
                    pt.y = lunits.LengthFromString(parts[1]);
                }
                if (parts.Length > 2)
                {
                    pt.z = lunits.LengthFromString(parts[2]);
                }
                // The point is mapped world-to-pixel because MouseDown works in GDI coordinates.
                Point p = Render.World2Pixelmatrix.Transform2GDIPoint(pt);
                MouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, p.X, p.Y, 0));
                return true;
            }
          
           
        }
        /// <summary>
        /// Acts on the KeyDown event.
        /// </summary>
        [ComVisible(false)]
        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            // In perspective views only Escape (key value 27) is passed on to the grip helper.
            if (e.KeyValue != 27 && mLayout.ActiveRender.PerspectiveMod == vdRender.VdConstPerspectiveMod.vdPerspective)
                return;
            if (mGripOn != null && mLayout.Document.EnableAutoGripOn)
                mGripOn.KeyDown(e);

        }

        /// <summary>
        /// Gets the current grip selection
        /// </summary>
        [ComVisible(false)]
        public vdSelection GetGripSelection()
        {
            vdSelection gripslSelection=null;
            // With auto grips the helper's selection is used. Otherwise a new selection is built
            // on each call, so callers such as ContainsScreenPaints and FixGripPos rebuild it
            // every time.
            if (mGripOn != null && mLayout.Document.EnableAutoGripOn)
            {
                gripslSelection = mGripOn.GripSelection();
            }
            else
            {
                // Layer freezing of the active viewport is applied during the scan so IsVisible
                // accounts for it. It is popped once the selection is built.
                mLayout.Document.PushLayoutFrozenLayers( mLayout.ActiveViewPort);
                vdEntities ents = mLayout.LayoutOrViewPortEntities();
                gripslSelection = new vdSelection();
                gripslSelection.SetUnRegisterDocument(mLayout.Document);
                foreach (vdFigure ent in ents)
                {
                    if (ent.IsVisible() && ent.ShowGrips)
                    {
                        // Only visible entities that show grips are added, with no duplicate
                        // checking.
                        gripslSelection.AddItem(ent, true, vdSelection.AddItemCheck.Nochecking);
                    }
                }
                mLayout.Document.PopLayoutFrozenLayers();
            }
                return gripslSelection;
        }
        internal bool FixGripPos(ref Point gdimousepos, ref gPoint cursorpos, ref gPoint orthoPoint, bool BreakOnMessage)
        {
            // Returns true and moves all three points onto the first grip point found within the
            // snap box around the cursor. It returns false without changes when snapping is off,
            // in perspective, after an unfinished paint, while a redraw is pending or when there
            // are no grips.
            bool res = false;
            if (mLayout == null || mLayout.Document == null)
                return false;
            if (!mLayout.Document.GripSnap || !mLayout.Document.EnableAutoGripOn)
                return res;
            if (mLayout.IsPerspectiveActive)
                return res;
            if (mScreenPaintStatus!= vdRender.DrawStatus.OK)
                return res ;
            if (mLayout.NeedRedraw) return res;
            vdSelection set = GetGripSelection();
            if (set == null || set.Count == 0) return res;
            vdRender onRender = Render;
            if (onRender == null)
                return res;
           
            Point gdipoint = onRender.World2Pixelmatrix.Transform2GDIPoint(cursorpos);
            Rectangle rectsnap = new Rectangle(gdipoint.X, gdipoint.Y, 1, 1);
            // Grip snap box: a 1x1 rectangle inflated by half the scaled grip size. Example:
            // GripSizeScaled 10 inflates by 5 to an 11x11 box covering cursor x-5..x+5 and
            // y-5..y+5, since Rectangle.Contains excludes the right and bottom edges.
            rectsnap.Inflate(onRender.GlobalProperties.GripSizeScaled / 2, onRender.GlobalProperties.GripSizeScaled / 2);
          

            #region Break Counters
            int BaseTicks = Environment.TickCount;
            int BreakTime = 20;
            // After this many milliseconds since BaseTicks, the search stops as soon as the window
            // has pending messages, so long grip lists do not hold up input.
            BreakTime = mLayout.Document.GlobalRenderProperties.TimerBreakForSelect;
            #endregion

            // Actions stay frozen for the whole search. Every break only leaves the loops, so the
            // pop below always runs.
            mLayout.Document.PushFreezeActionsTrue();

            foreach (vdFigure ent in set)
            {
                if (BreakOnMessage && (Environment.TickCount - BaseTicks) > BreakTime)
                    if (!MessageManager.IsMessageQueEmpty(onRender.WindowControlHandle, MessageManager.BreakMessageMethod.MessageQue))
                        break;
                if (ent.ShowGrips)
                {

                    gPoints gripPoints = ent.GetGripPoints();
                    if (gripPoints != null)
                    {
                        gPoints test = gripPoints;
                       IvdRenderingView vp = Owner as IvdRenderingView;
                        if (vp != null)
                        {
                            // With section clips applied, only grip points inside the visible
                            // sections can be snapped to.
                            ISectionClips clips = vp.AppliedSections();
                            if (clips != null && clips.Count > 0)
                            {
                                test = new gPoints();
                                foreach (gPoint pt in gripPoints)
                                {
                                    if (clips.IsSectionVisible(pt))
                                        test.Add(pt);
                                }
                            }
                        }
                        bool breacheach = false;
                        foreach (gPoint pt in test)
                        {
                            // Each grip point is compared in pixels, not world units, so the snap
                            // distance stays constant on screen.
                            gdipoint = onRender.World2Pixelmatrix.Transform2GDIPoint(pt);
                            if (rectsnap.Contains(gdipoint))
                            {
                                 // The first hit wins: the mouse pixel, cursor and ortho point all
                                 // take the grip position, and both loops end.
                                 gdimousepos =gdipoint;
                                 cursorpos.CopyFrom(pt);
                                 orthoPoint.CopyFrom(pt);
                                 breacheach= true;
                                 res=true;
                                break;
                            }
                            
                            // The message check runs only after a point misses, and only once the
                            // time budget is used.
                            if (!breacheach && BreakOnMessage && (Environment.TickCount - BaseTicks) > BreakTime)
                                if (!MessageManager.IsMessageQueEmpty(onRender.WindowControlHandle, MessageManager.BreakMessageMethod.MessageQue))
                                    breacheach = true;
                            if (breacheach)
                                break;
                        }
                        if (breacheach)
                            break;
                    }     

                }
            }
            mLayout.Document.PopFreezeActions();
            return res;
        }
       internal void ReFreshScreen()
        {

            if (mLayout == null)
                return;
            mLayout.Refresh();
        }
        internal void DrawGrips(ActionWrapperRender render)
        {
            // The selection is rebuilt before drawing, so grips always reflect the current
            // entities.
            vdSelection set=GetGripSelection();
            DrawGrips(render,set);
          
        }
        /// <summary>
        /// Signals the object that is activated.
        /// </summary>
        public override bool Activated()
        {
            // A split layout only refuses activation while document actions are frozen. It skips
            // the grip drawing below.
            if (mLayout is vdLayoutSplit)
            {
                if (mLayout.Document.FreezeActions)
                    return false;
                return base.Activated();
            }
            if (!base.Activated())
                return false;
            // With ShowGripsOnActions set, PureDrawGrips draws grips whichever action is active,
            // so nothing is drawn here. Otherwise the grips are painted right away.
            if (Render.GlobalProperties.ShowGripsOnActions)
                return true;
            DrawGrips(Render);
            return true;
        }
        /// <summary>
        /// Signals the object that is deactivated.
        /// </summary>
        /// <returns>True on success otherwise false.</returns>
        public override bool DeActivated()
        {
            // When grips are not shown during other actions, the screen is cleared first so the
            // grips this action drew disappear.
            if (!Render.GlobalProperties.ShowGripsOnActions)
                Render.ClearScreen();
            if (!base.DeActivated())
                return false;
            return true;
        }
        internal vdRender.DrawStatus PureDrawGrips(vdRender render)
        {
            // A render that has not started drawing returns OK without drawing anything.
            if (!render.Started) return vdRender.DrawStatus.OK;
            return PureDrawGrips(render, GetGripSelection());
        }
        vdRender.DrawStatus PureDrawGrips(vdRender render,vdSelection set)
        {
            // An empty or null set returns OK. Otherwise the result is the last entity's status,
            // or Aborted as soon as one entity aborts.
            vdRender.DrawStatus res = vdRender.DrawStatus.OK;
            if (set != null && set.Count > 0)
            {
                // Grips are drawn only while this is the overall active action or when grips show
                // on all actions.
                if (mLayout.Document.ActionLayout.OverAllActiveAction == this || render.GlobalProperties.ShowGripsOnActions)
                {
                    // A render without its own section clips gets the owner view's applied
                    // sections, so grips match the clipped view.
                    if (render.SectionClips == null)
                    {
                        IvdRenderingView vp = Owner as IvdRenderingView;
                        if (vp != null)
                        {
                            ISectionClips clips = vp.AppliedSections();
                            if (clips != null && clips.Count > 0)
                            {
                                render.ClearAllSectionClips();
                                render.ApplySectionClips(clips);
                            }
                        }

                    }
                    mLayout.Document.PushLayoutFrozenLayers(mLayout.ActiveViewPort);
                    // Every grip is drawn with the grip colour. The pen push and the frozen-layer
                    // push are undone in reverse order after the loop.
                    render.PushPenstyle(
                        render.GlobalProperties.GripColor,
                        0,
                        null);


                    foreach (vdFigure ent in set)
                    {
                        if (ent != null)
                        {
                            if (ent.BelongsTo != null && ent.BelongsTo.Count > 0)
                            {
                                // In this group mode, each non-deleted group that holds the entity
                                // also draws its bounding box before the entity's grips.
                                if (mLayout.Document.GroupGrips == vdDocument.GroupGripsEnum.AllEntitiesTransformbyWithBoundingBox)
                                {
                                    foreach (vdGroup mg in ent.BelongsTo)
                                    {
                                        if (!mg.Deleted)
                                            mg.DrawBoundingBoxView(render);
                                    }
                                }
                            }
                            res = ent.PureDrawGrips(render);
                            if (res == vdRender.DrawStatus.Aborted)
                                break;
                            // Lets the render run its timer check after each entity, so long grip
                            // drawing can be interrupted.
                            render.TestTimerEvent();
                        }


                    }

                    render.PopPenstyle();
                    mLayout.Document.PopLayoutFrozenLayers();
                }

            }
            return res;
        }
        void DrawGrips(ActionWrapperRender render,vdSelection set)
        {
            // Reset to OK first, so an empty set counts as fully painted and OnIdle stops
            // repainting.
            mScreenPaintStatus = vdRender.DrawStatus.OK;
          
            if (set == null || set.Count == 0) return;
            // A null render means this action's own render; OnIdle and ScreenPaint pass null.
            if (render == null) render = Render;
            // Screen mode and break method are swapped for the paint and both restored at the end.
            bool modscreen = render.SetScreenMode(true);
            
            MessageManager.BreakMessageMethod oldbreakon = render.BreakOnMessage;
            render.BreakOnMessage = mbreakMethod;

            bool DocIsInDrawing = render.Started;

            // If the render is not already drawing, the screen is cleared and a frame is started
            // and ended here. Otherwise grips go into the frame already in progress, without
            // clearing.
            if (!DocIsInDrawing)
            {
                render.ClearScreen();
                render.StartDraw(false);
            }
            if (render.Started)
            {
               
                    // An aborted paint is stored here so OnIdle tries again later.
                    mScreenPaintStatus = PureDrawGrips(render, set);

                if (!DocIsInDrawing)
                {
                   
                        render.EndDraw();
                }
            }

            render.SetScreenMode(modscreen);
            render.BreakOnMessage = oldbreakon;
          
        }
        /// <summary>
        /// Acts on the idle event.
        /// </summary>

        public override void OnIdle()
        {
            if (!IsStarted) return;
            if (Render == null) return;
            if (Render.control == null) return;
            System.Drawing.Point gdiPARAMpos = Render.MousePosition();
            // Idle work is done only while the mouse is over this render.
            if (!((vdRender)Render).Contains(gdiPARAMpos))
                return;
            base.OnIdle();
            // Repaints grips left unfinished by an earlier paint.
            if (mScreenPaintStatus != vdRender.DrawStatus.OK)
                DrawGrips(null);
        }

        /// <summary>
        /// Signals the object that it has to be shown.
        /// </summary>
        public override void Show()
        {
            if (Render != null && Render.control != null)
            {
                // The current cursor is saved only when a start-up cursor replaces it, so Hide
                // restores only what Show changed.
                if (((vdRender)Render).GlobalProperties.StartUpActionCursor != null)
                {
                    msavecursor = Render.control.Cursor;
                    Render.control.Cursor = ((vdRender)Render).GlobalProperties.StartUpActionCursor;
                }
            }
            base.Show();
        }
        /// <summary>
        /// Signals the object that it has to be hidden.
        /// </summary>
        public override void Hide()
        {
            // The cursor is restored after base hiding, and the saved value is cleared so a later
            // Hide does not restore it again.
            base.Hide();
            if (msavecursor != null && Render != null && Render.control != null)
            {
                Render.control.Cursor = msavecursor;
            }
            msavecursor = null;
        }
       /// <summary>
       /// Gets a value indicating whether the GDI+ method Datachanged is fired.
       /// </summary>
        public override bool UsesDraw
        {
            get
            {
                // With a start-up action cursor, DrawAxis and DrawPick below draw nothing.
                if (((vdRender)Render).GlobalProperties.StartUpActionCursor != null)
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Gets a value indication whether contatins ScreenPaint content.
        /// </summary>
       public override bool ContainsScreenPaints
        {
            get 
            {
                // True only when grip points exist to paint. Without auto grips this rebuilds the
                // selection on every query.
                vdSelection set= GetGripSelection();
                if (set == null || set.Count == 0) return false;
                return true;
            }
        }
       public override void DrawAxis()
       {
           if (UsesDraw)
               base.DrawAxis();
       }
       public override void DrawPick()
       {
           if (UsesDraw)
               base.DrawPick();
       }
       /// <summary>
       /// Signals the object that it can draw any content on temporary window.
       /// </summary>
        /// <param name="render">The container where drawing will occur</param>
       public override void ScreenPaint(ActionWrapperRender render)
       {
           if (!IsStarted) return;
           base.ScreenPaint(render);
           // A pending layout redraw will repaint everything, so grips are not drawn now.
           if (mLayout.NeedRedraw)
               return;
           MessageManager.BreakMessageMethod oldbreak = mbreakMethod;
           // During this paint any message breaks grip drawing. The previous method is restored
           // afterwards.
           mbreakMethod = MessageManager.BreakMessageMethod.AnyMessage;
           DrawGrips(null);
           mbreakMethod = oldbreak;
           
       }
        /// <summary>
        /// Acts on the MouseDoubleClick event.
        /// </summary>
        [ComVisible(false)]
     public override void MouseDoubleClick(MouseEventArgs e)
     {
         base.MouseDoubleClick(e);
         // Runs after base handling and passes true, so URLs set to open on double-click open
         // here.
         ImplementToolTipUrl(true);
       }

        /// <summary>
        /// Acts on the MouseWheel event.
        /// </summary>
        [ComVisible(false)]
       public override void MouseWheel(MouseEventArgs e)
        {
           
           
        } 
    }
}
