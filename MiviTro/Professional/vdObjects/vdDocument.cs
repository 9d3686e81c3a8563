/*
 * Holds a drawing document's working state and passes notifications between the document and user
 * event handlers. Most Raise methods call a handler with a ref flag and return it or its inverse.
 * Before that, many check the freeze stacks, the file edit permissions and the locked layers. Many
 * working members are properties that call getActive_thread_Fields, so a thread registered by
 * StartThread gets its own copy and every other thread shares m_thread_Field; EndThread removes a
 * thread's entry when its count reaches zero. A WinForms timer raises OnTimer, and Dispose stops
 * it, joins the registered threads, unhooks the handlers and clears the document.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;

using MiviTro.Professional.Utilities;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.WinMessages;
using MiviTro.Generics;
using System.Linq;
using MiviTro.Professional.UndoRedo;
using System.Drawing.Design;

namespace MiviTro.Professional.vdObjects
{
    public sealed partial class vdDocument : MiviTro.Professional.vdObjects.vdBaseObject, MiviTro.Professional.vdObjects.IvdDocument, MiviTro.Actions.ISupportObjectSnaps, MiviTro.Render.IDocumentProperties
    {
        #region internalfields

        /// <summary>
        /// Thread Fields
        /// </summary>
        Dictionary<Thread, thread_Fields> m_thread_Fields = new Dictionary<Thread, thread_Fields>();
        /// <summary>
        /// The static Thread Field
        /// </summary>
        readonly thread_Fields m_thread_Field = new thread_Fields();
        /// <summary>
        /// Stack of match flags, so nested callers can push a narrower setting and pop back to the
        /// one before it.
        /// </summary>
        Stack<MatchXpropertiesFlag> mMachXproperties = new Stack<MatchXpropertiesFlag>();
        /// <summary>
        /// Gets the MathXproperties flag.
        /// </summary>
        [Browsable(false)]
        public MatchXpropertiesFlag MatchXproperties
        {
            get
            {
                // An empty stack reports All, so with nothing pushed every property is matched.
                if (mMachXproperties.Count == 0) return MatchXpropertiesFlag.All;
                return mMachXproperties.Peek();
            }
        }
        /// <summary>
        /// Pushes a match  xproperty flag.
        /// </summary>
        /// <param name="value">The flag to push.</param>
        public void PushMatchXproperties(MatchXpropertiesFlag value)
        {
            // The value pushed last stays in force until PopMatchXproperties removes it, so each
            // push needs its own pop.
            mMachXproperties.Push(value);
        }
        /// <summary>
        /// Pops a match  xproperty .
        /// </summary>
        public void PopMatchXproperties()
        {
            // A pop on an empty stack is ignored instead of throwing, and MatchXproperties then
            // falls back to All.
            if (mMachXproperties.Count > 0) mMachXproperties.Pop();
        }
        /// <summary>
        /// A WinForms timer, so Tick arrives through the message loop and not on a pool thread. It
        /// is off until EnsureTimer or EnableTimer turns it on.
        /// </summary>
        System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Raised when the set time interval has elapsed.
        /// </summary>
        public event EventHandler OnTimer;
        #endregion

        #region Constructor

        /// <summary>
        /// Asserts the ControlThread security permission for the body of the constructor.
        /// </summary>
        [SecurityPermission(SecurityAction.Assert, Flags = SecurityPermissionFlag.ControlThread)]
        internal vdDocument(bool intializeNew)
        {
            // Sets the StartUp flag on the Dump class of each library before any other setup runs.
            MiviTro.Serialize.Dump.StartUp = true;
            MiviTro.Generics.Dump.StartUp = true;
            MiviTro.Geometry.Dump.StartUp = true;
            MiviTro.Render.Dump.StartUp = true;
            MiviTro.Actions.Dump.StartUp = true;
            RenderFormats.Dump.StartUp = true;
            MiviTro.SolidModel.Dump.StartUp = true;
            vdgrAPI.Dump.StartUp = true;
            // No thread is registered yet, so the global properties here are the shared ones, and
            // they are bound to this document before the objects below are built.
            mGlobalProperties.SetDocument(this);
            // Gives each stack a base entry so that the Peek calls in the Raise methods never meet
            // an empty stack. Entity draw events start frozen, modify events and actions start
            // unfrozen, and the lock layer method starts at Default.
            mFreezeEntityDrawEvents.Push(true);
            mFreezeModifyEvents.Push(false);
            mFreezeActionsStack.Push(false);
            mLockLayerMethodStack.Push(LockLayerMethodEnum.Default);
            mCommandAction = new vdCommandAction(this);
            mScreenBlock = new vdViewCube(this);
            mOpenSaveDlg = new vdOpenSaveDialog(this);
            mActivePenColor.SetDocument(this, true);
            mIsDocumentRegister = true;
            // These handlers go on the history and progress meter of the shared thread fields, and
            // Dispose removes the same handlers.
            mHistory.OnStoreValue += new ModificationHistory.StoreValueEventHandler(mHistory_OnStoreValue);
            mHistory.OnAfterStoreValue += new ModificationHistory.AfterStoreValueEventHandler(mHistory_OnAfterStoreValue);
            mProgressMeter.OnProgress += new ProgressEventHandler(mProgressMeter_OnProgress);
            mProgressMeter.OnProgressStart += new ProgressStartEventHandler(mProgressMeter_OnProgressStart);
            mProgressMeter.OnProgressStop += new ProgressStopEventHandler(mProgressMeter_OnProgressStop);
            // Starts the timer at 200 ms. Later changes go through TimerInterval, which keeps the
            // value at 1 or more.
            mTimer.Interval = 200;
            mTimer.Tick += new EventHandler(mTimer_Tick);
            // Init runs only when the caller asks for it and vdgl is already initialized. For
            // example, true with vdgl not ready gives false, and Init is skipped.
            intializeNew &= MiviTro.Render.vdgl.Initialized;
            if (intializeNew) Init();
            // The script manager is built last. RaiseOnAfterOpenDocument and
            // RaiseOnAfterNewDocument call its Init later.
            webscriptManager = new WebScript(this);
        }

        /// <summary>
        /// Gets a boolean value if the document has been initialized.
        /// </summary>
        public bool Initialized
        {
            get
            {
                // Depends only on whether mModel is set, not on whether the constructor has
                // finished.
                return mModel != null;
            }
        }
        #endregion

        #region Timer

        /// <summary>
        /// Gets or sets the time, in milliseconds, before the OnTimer event is raised.
        /// </summary>
        [NeedRedrawAttribute()]
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("TimerInterval")]
        [GlobalizedDescription("Gets or sets the time, in milliseconds, before the OnTimer event is raised.")]
        public int TimerInterval
        {
            get
            {
                return mTimer.Interval;
            }
            set
            {
                // Values below 1 become 1, for example 0 or -5 give 1, because the WinForms Timer
                // rejects an interval under 1.
                mTimer.Interval = Math.Max(value, 1);
            }
        }

        /// <summary>
        /// Dispose calls this first so that no Tick fires while the document is being torn down.
        /// </summary>
        internal void UnInitTimer()
        {
            mTimer.Enabled = false;
        }

        internal void EnsureTimer()
        {
            // Only turns the timer on, and leaves it alone if it is already running.
            if (!mTimer.Enabled) mTimer.Enabled = true;
        }

        void mTimer_Tick(object sender, EventArgs e)
        {
            // Passes this document as the sender. With no handler attached, a tick does nothing.
            if (OnTimer != null) OnTimer(this, new EventArgs());
        }

        internal bool EnableTimer(bool bEnable)
        {
            // Returns the previous state so the caller can restore it, for example old =
            // EnableTimer(false), then later EnableTimer(old).
            bool oldEnabled = mTimer.Enabled;
            mTimer.Enabled = bEnable;
            return oldEnabled;
        }
        #endregion

        #region Event raisers

        /// <summary>
        /// Raises the OnAfterOpenDocument event.
        /// </summary>
        /// <param name="document">The document that was opened.</param>
        public void RaiseOnAfterOpenDocument(vdDocument document)
        {
            // Uses the script manager of the document passed in, not this one's, and prepares it
            // before the handlers run.
            document.webscriptManager.Init();
            if (OnAfterOpenDocument != null) OnAfterOpenDocument(document);
        }

        internal bool RaiseOnScroll(vdRender render, ref double cx, ref double cy)
        {
            // Same pattern as most raisers here: the flag starts false, a handler may set it, and
            // true tells the caller to cancel. The handler may also change cx and cy through ref.
            bool cancel = false;
            if (OnScroll != null) OnScroll(render, ref cx, ref cy, ref cancel);
            return cancel;
        }

        internal bool RaiseOnResizeControlWindow(int cx, int cy)
        {
            bool cancel = false;
            if (OnResizeControlWindow != null) OnResizeControlWindow(this, cx, cy, ref cancel);
            return cancel;
        }

        internal bool RaiseOnActionJobLoop(BaseAction action, MessageManager.MSG msg)
        {
            // Both events share one flag, with the extended event first, so a cancel set there is
            // already visible to the OnActionJobLoop handler.
            bool cancel = false;
            if (OnActionJobLoopEx != null) OnActionJobLoopEx(this, action, msg, ref cancel);
            if (OnActionJobLoop != null) OnActionJobLoop(this, action, ref cancel);
            return cancel;
        }

        internal bool RaiseOnActionDraw(BaseAction action, bool isHideMode)
        {
            bool cancel = false;
            if (OnActionDraw != null) OnActionDraw(this, action, isHideMode, ref cancel);
            return cancel;
        }

        internal bool RaiseOnActionDrawOsnap(OsnapMode mode, vdRender render)
        {
            bool cancel = false;
            if (OnActionDrawOsnap != null) OnActionDrawOsnap(this, mode, render, ref cancel);
            return cancel;
        }

        internal bool RaiseOnNoFileFind(ref string filename)
        {
            // Here the flag means success: a handler may put a new path in filename and set it to
            // true to say the file was found.
            bool success = false;
            if (OnNoFileFind != null) OnNoFileFind(this, ref filename, ref success);
            return success;
        }

        internal bool RaiseOnOpenUrl(ref string urlname)
        {
            bool cancel = false;
            if (OnOpenUrl != null) OnOpenUrl(this, ref urlname, ref cancel);
            return cancel;
        }

        internal void RaiseOnBeforeOpenDocument(vdDocument document)
        {
            // When the document being opened is TopMostDocumet, its IsEvaluationLicVal flag is
            // reset before the handlers run.
            if (document == TopMostDocumet) TopMostDocumet.mGlobalProperties.IsEvaluationLicVal = false;
            if (OnBeforeOpenDocument != null) OnBeforeOpenDocument(document);
        }

        /// <summary>
        /// Raises the OnAfterNewDocument event.
        /// </summary>
        /// <param name="document">The document that was created.</param>
        public void RaiseOnAfterNewDocument(vdDocument document)
        {
            document.webscriptManager.Init();
            if (OnAfterNewDocument != null) OnAfterNewDocument(document);
        }

        internal bool RaiseOnFigureDrawGrips(vdFigure obj, vdRender render)
        {
            // While entity draw events are frozen this returns false, meaning not cancelled, so
            // grips draw as usual.
            if (FreezeEntityDrawEvents.Peek()) return false;
            bool cancel = false;
            if (OnFigureDrawGrips != null) OnFigureDrawGrips(obj, render, ref cancel);
            return cancel;
        }

        internal void RaiseOnDrawAfter(vdRender render)
        {
            if (OnDrawAfter != null) OnDrawAfter(this, render);
        }

        internal bool RaiseOnDrawBackground(vdRender render)
        {
            bool cancel = false;
            if (OnDrawBackground != null) OnDrawBackground(this, render, ref cancel);
            return cancel;
        }

        internal bool RaiseOnDraw(vdRender render)
        {
            // Stores the current world-to-view matrix and its inverse as the start matrices and
            // signals the change, so OnDraw handlers and later drawing work from the same
            // matrices.
            render.StartedWorldToViewMatrix.CopyFrom(render.CurrentMatrix);
            render.StartedViewToWorldMatrix.CopyFrom(render.CurrentMatrix.GetInvertion());
            render.MatrixViewChanged();
            bool cancel = false;
            if (OnDraw != null) OnDraw(this, render, ref cancel);
            return cancel;
        }

        internal bool RaiseOnDrawOverAll(vdRender render)
        {
            bool cancel = false;
            if (OnDrawOverAll != null) OnDrawOverAll(this, render, ref cancel);
            return cancel;
        }

        internal bool RaiseOnFilterFigure(object sender, VdConstFilterFig JobId, vdFigure obj)
        {
            bool cancel = false;
            if (OnFilterFigure != null) OnFilterFigure(sender, JobId, obj, ref cancel);
            return cancel;
        }

        internal bool RaiseOnDrawFigure(vdFigure obj, vdRender render)
        {
            // The return value is inverted: true means draw the figure. Frozen events give true so
            // every figure draws without any handler being called.
            if (FreezeEntityDrawEvents.Peek()) return true;
            bool cancel = false;
            if (OnDrawFigure != null) OnDrawFigure(obj, render, ref cancel);
            return !cancel;
        }

        internal void RaiseOnDrawAfterFigure(vdFigure obj, vdRender render)
        {
            if (FreezeEntityDrawEvents.Peek()) return;
            if (OnDrawAfterFigure != null) OnDrawAfterFigure(obj, render);
        }

        internal bool RaiseOnGetGripPoints(vdFigure obj, gPoints grippoints)
        {
            bool cancel = false;
            if (OnGetGripPoints != null)
            {
                // The handler fills its own list. On cancel the default grips are dropped and
                // replaced by the handler's points, otherwise the points are added. For example, 4
                // default grips and 2 from the handler give 6, or 2 on cancel.
                gPoints userPoints = new gPoints();
                OnGetGripPoints(obj, userPoints, ref cancel);
                if (cancel) grippoints.RemoveAll();
                grippoints.AddRange(userPoints);
            }
            return cancel;
        }

        internal bool RaiseOnMoveGripPointsAt(vdFigure obj, Int32Array Indexes, double dx, double dy, double dz)
        {
            // A figure on a locked layer cannot have its grips moved unless the EnableModifyEntity
            // bit is set. This raises an error, returns true (cancel) and never calls the handler.
            if (obj != null && obj.Layer != null && (LockLayerMethod & LockLayerMethodEnum.EnableModifyEntity) == 0 && obj.Layer.Lock)
            {
                RaiseGenericError("MoveGripPointsAt", LOCKENTITYMODIFYERROR);
                return true;
            }
            bool cancel = false;
            if (OnMoveGripPointsAt != null) OnMoveGripPointsAt(obj, Indexes, dx, dy, dz, ref cancel);
            return cancel;
        }

        internal void RaiseOnAfterAddItem(object item)
        {
            // Frozen modify events suppress this notification completely.
            if (FreezeModifyEvents.Peek()) return;
            if (OnAfterAddItem != null) OnAfterAddItem(item);
        }

        internal bool RaiseOnAddItem(object item)
        {
            // Returns true for allowed. While modify events are frozen the add is allowed at once
            // and the edit permission check below is skipped.
            if (FreezeModifyEvents.Peek()) return true;
            // The Edit bit must be present in FilePermissions; without it the add is refused with
            // an error on Document and no handler runs.
            if (Document != null && (Document.FileProperties.FilePermissions & vdFileProperties.FilePermissionsEnum.Edit) != vdFileProperties.FilePermissionsEnum.Edit)
            {
                Document.RaiseGenericError("Action", "File does not have permission to Edit");
                return false;
            }
            bool cancel = false;
            if (OnAddItem != null) OnAddItem(item, ref cancel);
            return !cancel;
        }

        internal bool RaiseOnEraseObject(vdPrimary obj)
        {
            // The locked layer check runs before the freeze check, so an erase on a locked layer
            // is refused (true means cancel) even while modify events are frozen.
            if ((LockLayerMethod & LockLayerMethodEnum.EnableModifyEntity) == 0)
            {
                vdFigure fig = obj as vdFigure;
                if (fig != null && fig.Layer != null && fig.Layer.Lock)
                {
                    RaiseGenericError("EraseObject", LOCKENTITYMODIFYERROR);
                    return true;
                }
            }
            // Frozen modify events give false, meaning not cancelled, without calling
            // OnEraseObject.
            if (FreezeModifyEvents.Peek()) return false;
            bool cancel = false;
            if (OnEraseObject != null) OnEraseObject(obj, ref cancel);
            return cancel;
        }

        internal bool RaiseOnBeforeModify(vdBaseObject obj, string propertyname, object newvalue)
        {
            // Property permission is checked first and applies even while modify events are
            // frozen; false means the change is refused.
            if (Document != null && !Document.FileProperties.IsPropertyAllowed(obj, propertyname))
            {
                Document.RaiseGenericError("Modify", "File does not have permission to Edit");
                return false;
            }
            // After the permission check, frozen modify events allow the change without the locked
            // layer check or the handlers.
            if (FreezeModifyEvents.Peek()) return true;
            if ((LockLayerMethod & LockLayerMethodEnum.EnableModifyEntity) == 0)
            {
                vdFigure fig = obj as vdFigure;
                if (fig != null && fig.Layer != null && fig.Layer.Lock)
                {
                    // A viewport whose isLock is set is exempt, so it may change even when its
                    // layer is locked.
                    vdViewport viewport = fig as vdViewport;
                    bool isLockedViewport = viewport != null && viewport.isLock;
                    if (!isLockedViewport)
                    {
                        RaiseGenericError("BeforeModify", LOCKENTITYMODIFYERROR);
                        return false;
                    }
                }
            }
            bool cancel = false;
            if (OnBeforeModifyObject != null) OnBeforeModifyObject(obj, propertyname, newvalue, ref cancel);
            return !cancel;
        }

        internal void RaiseOnAfterModify(vdBaseObject obj, string propertyname)
        {
            // ViewCenter and ViewSize changes on a layout or viewport are reported even while
            // modify events are frozen; every other change is silenced by the freeze.
            bool isViewChange = (obj is vdLayout || obj is vdViewport) && (propertyname == "ViewCenter" || propertyname == "ViewSize");
            if (!isViewChange && FreezeModifyEvents.Peek()) return;
            if (OnAfterModifyObject != null) OnAfterModifyObject(obj, propertyname);
        }

        /// <summary>
        /// Tells every render that may cache the list that it was deleted: the model render, each
        /// layout render, and the viewports of each layout that share lists.
        /// </summary>
        internal void OnDeleteFigureList(IRenderListItem listitem)
        {
            if (listitem == null) return;
            IRenderList renderList = Model.Render as IRenderList;
            if (renderList != null) renderList.ListDeleted(listitem);
            foreach (vdLayout layout in LayOuts)
            {
                renderList = layout.Render as IRenderList;
                if (renderList != null) renderList.ListDeleted(listitem);
                foreach (vdViewport viewport in layout.GetViewports())
                {
                    // Deleted viewports are skipped, and so are viewports set to NoShared.
                    if (viewport.Deleted || viewport.ShareLists == ShareListsEnum.NoShared) continue;
                    // A viewport left at DocumentDefault follows the document's ShareLists, so it
                    // is skipped when the document uses NoShared.
                    if (viewport.ShareLists == ShareListsEnum.DocumentDefault && ShareLists == ShareListsEnum.NoShared) continue;
                    renderList = viewport.Render as IRenderList;
                    if (renderList != null) renderList.ListDeleted(listitem);
                }
            }
        }

        /// <summary>
        /// Raised when a document thread has finished.
        /// </summary>
        public event ThreadFinishedDelegate OnThreadFinished;

        internal void RaiseThreadFinished(IvdThread thread)
        {
            // Handlers receive this document as the sender and the thread whose job ended.
            if (OnThreadFinished != null) OnThreadFinished(this, thread);
        }
        #endregion

        #region ToolTips and UrlActions and OsnapDialogShow

        internal bool HasToolTipOrUrl(MiviTro.Professional.vdPrimaries.vdFigure fig, bool raiseFilterFigure)
        {
            if (fig == null) return false;
            // When DisableXrefToolTips is set, an insert whose block is an xref never counts as
            // having a tooltip or URL.
            if (DisableXrefToolTips && fig is vdInsert && ((vdInsert)fig).Block != null && ((vdInsert)fig).Block.IsXref) return false;
            // Requires enabled tooltips with non-empty text, or enabled URLs with a non-empty URL.
            // When raiseFilterFigure is true, an OnFilterFigure handler can still veto the figure
            // with FILTERFIG_TOOLTIP.
            if ((EnableToolTips && (fig.ToolTip != null && fig.ToolTip != "")) || (EnableUrls && fig.URL != null && fig.URL != ""))
                if (!raiseFilterFigure || !RaiseOnFilterFigure(this, VdConstFilterFig.FILTERFIG_TOOLTIP, fig)) return true;
            return false;
        }
        #endregion

        #region LicVal and MeterProgress
        internal string mLicVal = "";

        /// <summary>
        /// Looked up again on every access, so the meter seen depends on which thread is calling.
        /// </summary>
        MiviTro.Professional.Utilities.ProgressMeter mProgressMeter
        {
            get
            {
                return getActive_thread_Fields().mProgressMeter;
            }
        }

        /// <summary>
        /// Set a new user specific <see cref="ProgressMeter"/>. 
        /// </summary>
        /// <param name="newprogressmeter">The user's specific <see cref="ProgressMeter"/></param>
        /// <returns>The old <see cref="ProgressMeter"/></returns>

        public MiviTro.Professional.Utilities.ProgressMeter InternalSetMeterProgress(MiviTro.Professional.Utilities.ProgressMeter newprogressmeter)
        {
            // Replaces the meter only in the calling thread's fields, sets it on that thread's
            // global properties too, and returns the meter that was there before.
            var p = mProgressMeter;
            var fields = getActive_thread_Fields();
            fields.mProgressMeter = newprogressmeter;
            fields.mGlobalProperties.MeterProgress = newprogressmeter;
            return p;
        }

        #endregion

        #region Stacks
        /// <summary>
        /// Stack that is being used in SetLockLayerMethod by a command call like LayerWalk
        /// </summary>
        Stack<vdDocument.LockLayerMethodEnum> mLockLayerMethodStack
        {
            get
            {
                return getActive_thread_Fields().mLockLayerMethodStack;
            }
        }

        /// <summary>
        /// Like the other stacks in this region, the history is looked up through
        /// getActive_thread_Fields on every access, so a registered thread works on its own copy.
        /// </summary>
        MiviTro.Professional.UndoRedo.ModificationHistory mHistory
        {
            get
            {
                return getActive_thread_Fields().mHistory;
            }
        }


        Stack<bool> mFreezeActionsStack
        {
            get
            {
                return getActive_thread_Fields().mFreezeActionsStack;
            }
        }

        /// <summary>
        /// Stack where all the prompt texts bush pushed
        /// </summary>
        Stack<string> mPropmptStack
        {
            get
            {
                return getActive_thread_Fields().mPropmptStack;
            }
        }

        /// <summary>
        /// A stack of viewports for visibility checks, kept per thread like its neighbours.
        /// </summary>
        Stack<vdViewport> mCheckFigureVisibilityExStack
        {
            get
            {
                return getActive_thread_Fields().mCheckFigureVisibilityExStack;
            }
        }

        /// <summary>
        /// Stack where all modify events are freezed or not.
        /// </summary>
        Stack<bool> mFreezeModifyEvents
        {
            get
            {
                return getActive_thread_Fields().mFreezeModifyEvents;
            }
        }

        /// <summary>
        /// Unlike the other freeze stacks, this is a plain field, so every thread shares the draw
        /// event freeze state.
        /// </summary>
        Stack<bool> mFreezeEntityDrawEvents = new Stack<bool>();
        #endregion

        #region ViewCube

        /// <summary>
        /// Gets the <see cref="vdViewCube"/> for the document.
        /// </summary>
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("ViewCube")]
        [GlobalizedDescription("The Object that manage the View 3d cube.")]
        public vdViewCube ViewCube
        {
            get
            {
                return mScreenBlock;
            }
        }

        /// <summary>
        /// Returns the screen cube only when the document is not disposed, a view cube exists and
        /// its block is visible; otherwise null, so callers test one value.
        /// </summary>
        internal vdScreenCube3D getScreenBlock()
        {
            vdScreenCube3D screenCube = null;
            if (!IsDisposed && ViewCube != null) screenCube = ViewCube.screencube;
            if (screenCube == null || !screenCube.IsBlockVisible()) return null;
            return screenCube;
        }
        #endregion

        #region Xrefs

        /// <summary>
        /// Stored in the active thread's fields, so each registered thread keeps its own value.
        /// </summary>
        internal byte CheckLayerPlot
        {
            get
            {
                return getActive_thread_Fields().CheckLayerPlot;
            }
            set
            {
                getActive_thread_Fields().CheckLayerPlot = value;
            }
        }
        internal LockLayerMethodEnum mLockLayerMethodCheck
        {
            get
            {
                return getActive_thread_Fields().mLockLayerMethodCheck;
            }
            set
            {
                getActive_thread_Fields().mLockLayerMethodCheck = value;
            }
        }
        /// <summary>
        /// A plain field shared by all threads, unlike the thread-bound properties around it.
        /// </summary>
        BlockStdLayerOperFlag mBlockStdLayerOper = BlockStdLayerOperFlag.Default;

        internal bool NeedXrefReload
        {
            get
            {
                // While xref loading is disabled this is always false, whatever value is stored.
                if (mDisableXrefLoad) return false;
                return mNeedXrefReload;
            }
            set
            {
                mNeedXrefReload = value;
                // Each assignment, true or false, clears the cached XProperties of every xref
                // layer whose XPropertiesRef is non-null.
                foreach (vdLayer layer in mXrefLayers)
                {
                    if (layer.XPropertiesRef != null) layer.XProperties.RemoveAll();
                }
            }
        }
        #endregion

        #region ImageDrawSize,AltFontName,AltTTFFont the custom image size of a 2d image

        int mImageSaveSize = 768;

        Font mAltTTFFont = new Font("Arial", 15, FontStyle.Regular);

        #endregion

        bool mShowUCSAxis = true;

        #region MouseWheelZoomScale and mouse buttons to osnapdialog and pan and Keys

        double mMouseWheelZoomScale = 1.2;

        PanMouseButtons mPanMouseButton = PanMouseButtons.Middle;
        #endregion

        vdFileProperties mFileProperties = new vdFileProperties();

        #region Handles

        MiviTro.Serialize.vdGuidTable mHandleTableGuid = new vdDocumentGuidTable();

        /// <summary>
        /// Get the HandleTable for the vdDocument. The HandleTable is a table that contains all the objects of a drawing with key the if of each object.
        /// </summary>
        [Browsable(false)]
        public MiviTro.Serialize.vdGuidTable HandleTableGuid { get { return mHandleTableGuid; } }

        /// <summary>
        /// Maps each handle to its object and starts with room for 65535 entries.
        /// </summary>
        internal Dictionary<UInt64, vdObject> mHandleTable = new Dictionary<UInt64, vdObject>(65535);
        #endregion


        #region FileName

        string mFileName = "";

        #endregion

        /// <summary>
        /// Registered section clips keyed by Id, so there is at most one entry per Id.
        /// </summary>
        Dictionary<int, vdSectionClip> mReferenceSectionClipsDictionary = new Dictionary<int, vdSectionClip>();
        internal void AddReferenceSectionClip(vdSectionClip fig)
        {
            if (fig == null) return;
            // Duplicates are ignored, and a clip that is not registered with the document is never
            // added.
            if (ContainsReferenceSectionClip(fig)) return;
            if (!fig.IsDocumentRegister) return;
            mReferenceSectionClipsDictionary.Add(fig.Id, fig);
        }

        internal void RemoveReferenceSectionClip(vdSectionClip fig)
        {
            if (fig == null) return;
            // Removing a clip that was never added does nothing.
            if (!ContainsReferenceSectionClip(fig)) return;
            mReferenceSectionClipsDictionary.Remove(fig.Id);
        }

        private bool ContainsReferenceSectionClip(vdSectionClip fig)
        {
            if (fig == null) return false;
            return mReferenceSectionClipsDictionary.ContainsKey(fig.Id);
        }

        internal void CreateSectionCoverFacesList(vdRender render, IntPtr vdContext, IRenderListItem listItem)
        {
            // Every registered clip adds its cover faces to the same list item with the same
            // render and context.
            foreach (var item in this.mReferenceSectionClipsDictionary)
            {
                item.Value.CreateSectionCoverFacesList(render, vdContext, listItem);
            }
        }

        internal void UpdateReferenceSectionClips()
        {
            // Updates every registered clip.
            foreach (var item in this.mReferenceSectionClipsDictionary)
            {
                item.Value.Update();
            }
        }

        double mLineTypeScale = 1d;


        #region Colors

        [IgnoreFromObjectWalkerAttribute()]
        vdColor mActivePenColor = new vdColor();

        #endregion

        #region PLineDrawFlag

        /// <summary>
        /// Get/Set a value that represents how polyline widths are drawn.
        /// </summary>
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("PLineDrawFlag")]
        [GlobalizedDescription(" Get/Set a value that represents how polyline widths are drawn.")]
        [ScriptSerialize(vdPolyline.PLineDrawFlags.Default)]
        public vdPolyline.PLineDrawFlags PLineDrawFlag
        {
            get
            {
                return mPLineDrawFlag;
            }
            set
            {
                if (mPLineDrawFlag == value) return;
                if (!RaiseOnBeforeModify("PLineDrawFlag", value)) return;
                mPLineDrawFlag = value;
                RaiseOnAfterModify("PLineDrawFlag");
            }
        }
        #endregion

        #region Notes & these to a file

        [IgnoreFromObjectWalkerAttribute()]
        vds_notes mNotes = new vds_notes();
        #endregion

        #region FindFILE
        Dictionary<string, string> mFindFiles = new Dictionary<string, string>();
        #endregion

        bool mDisableXrefToolTips = true;
        bool mEnableAutoGripOn = true;

        #region LUnits and AUnits

        MiviTro.Geometry.LUnits mLunits = new MiviTro.Geometry.LUnits();
        MiviTro.Geometry.AUnits mAunits = new MiviTro.Geometry.AUnits();
        #endregion

        #region PenColor and Style

        double mPointStyleSize = 0.2;
        int mPointStyleMode = 2;

        #endregion

        #region OsnapTrack

        OsnapTrackFlag mOsnapTrack = OsnapTrackFlag.TraceOsnaps;
        #endregion

        #region LineWeight

        VdConstLineWeight mActiveLineWeight = VdConstLineWeight.LW_BYLAYER;

        #endregion

        #region MirrorText

        bool mMirrorText = true;

        #endregion

        #region BasePoint

        gPoint mBasePoint = new gPoint();

        #endregion

        #region GripSnap and ExplodeCustomObjectsOnSave,SketchDistance,mOffsetDistance,mCloudDistance,mBhatchAutoDetectTexts

        bool mGripSnap = true;

        double mSketchDistance = 0.1;

        double mOffsetDistance = 0.1;

        double mCloudDistance = 1;

        bool mBhatchAutoDetectTexts = true;
        #endregion

        #region Mult Text Line Spacing Factor
        double mActiveMTextLineSpacingFactor = 1;

        #endregion

        #region CommandStack

        /// <summary>
        /// Strings waiting to be run as commands, one kept as a stack and one as a queue.
        /// </summary>
        Stack<string> mCommandStringStack = new Stack<string>();
        internal Queue<string> mCommandStringQue = new Queue<string>();

        #endregion

        #region LastPoint

        gPoint mLastPoint = new gPoint();

        #endregion

        #region EnableZoomScroll

        bool mEnableToolTips = true;
        bool mEnableUrls = true;
        System.Windows.Forms.Keys mSelectionPreviewDownKey = System.Windows.Forms.Keys.Down;
        System.Windows.Forms.Keys mSelectionPreviewUpKey = System.Windows.Forms.Keys.Up;
        System.Windows.Forms.Keys mUrlActionKey = System.Windows.Forms.Keys.Control;
        System.Windows.Forms.MouseButtons mOsnapDialogButton = System.Windows.Forms.MouseButtons.Right;
        System.Windows.Forms.Keys mOsnapDialogKey = System.Windows.Forms.Keys.Control;

        #endregion

        #region internal globals

        internal VdConstVerJust mActiveTextVerJustify = VdConstVerJust.VdTextVerBaseLine;
        #endregion

        bool mExplodeCustomObjectsOnSave = true;

        #region XREFs

        [IgnoreFromObjectWalkerAttribute()]
        vdLayers mXrefLayers = new vdLayers();

        #endregion

        #region Prompt

        /// <summary>
        /// Pushes a copy of the text, then raises OnPrompt with a local reference to the new top. A
        /// handler that changes that reference does not change the stack.
        /// </summary>
        private void PushPrompt(string String)
        {
            mPropmptStack.Push(new string(String.ToCharArray()));
            String PromptText = mPropmptStack.Peek();
            this.Document.RaiseOnPrompt(ref PromptText);
        }
        /// <summary>
        /// When the stack is empty before or after the pop, OnPrompt gets null; otherwise the
        /// previous prompt is shown again. For example, after pushing A and B, one pop shows A and
        /// a second pop sends null.
        /// </summary>
        private void PopPrompt()
        {
            String PromptText = null;
            if (mPropmptStack.Count == 0)
            {
                this.Document.RaiseOnPrompt(ref PromptText);
                return;
            }
            string tmp = mPropmptStack.Pop();
            if (mPropmptStack.Count == 0)
            {
                this.Document.RaiseOnPrompt(ref PromptText);
                return;
            }
            PromptText = mPropmptStack.Peek();
            this.Document.RaiseOnPrompt(ref PromptText);
        }


        /// <summary>
        /// Sets the current prompt string .
        /// </summary>
        /// <param name="str">The document Current prompt string</param>
        public void Prompt(string str)
        {
            // A null argument means pop. Any other text is looked up in GlobalizedDictionary and
            // the translated string is pushed.
            if (str == null)
            {
                PopPrompt();
                return;
            }
            this.PushPrompt(GlobalizedDictionary.Dictionary[str]);
        }
        #endregion

        /// <summary>
        /// gets a boolean value if the document is disposed.
        /// </summary>
        [Browsable(false)]
        public bool IsDisposed { get { return mIsDisposed; } }

        /// <summary>
        /// The finalizer runs the same Dispose as an explicit call.
        /// </summary>
        ~vdDocument()
        {
            this.Dispose();
        }

        /// <summary>
        /// Dispose all resources.
        /// </summary>
        public override void Dispose()
        {
            // Locks on the document so the teardown steps below run under one lock. The timer is
            // stopped and the registered threads are joined before anything is released.
            lock (this)
            {
                UnInitTimer();
                WaitAllOpenThreads();
                base.Dispose();
                mTimer.Tick -= new EventHandler(mTimer_Tick);
                // Read before ClearAll and SetDocument(null) run, and used to clear the downloaded
                // files cache only for the top-most document.
                bool IsTop = IsTopMostDocumet;
                // mHistory and mProgressMeter are looked up per thread, so the handlers are
                // removed from the calling thread's objects, which are the shared ones unless a
                // registered thread calls Dispose.
                if (mHistory != null)
                {
                    mHistory.OnStoreValue -= new ModificationHistory.StoreValueEventHandler(mHistory_OnStoreValue);
                    mHistory.OnAfterStoreValue -= new ModificationHistory.AfterStoreValueEventHandler(mHistory_OnAfterStoreValue);
                }
                if (mProgressMeter != null)
                {
                    mProgressMeter.OnProgress -= new ProgressEventHandler(mProgressMeter_OnProgress);
                    mProgressMeter.OnProgressStart -= new ProgressStartEventHandler(mProgressMeter_OnProgressStart);
                    mProgressMeter.OnProgressStop -= new ProgressStopEventHandler(mProgressMeter_OnProgressStop);
                }

                if (mScreenBlock != null) mScreenBlock.Dispose();
                mScreenBlock = null;
                mDocument = null;
                ClearAll(false);
                if (IsTop)
                {
                    vdTemporaryDownloadedFilesCollection.ClearCache();
                }
                SetDocument(null, true);
                mGlobalProperties.SetDocument(null);
                // Set last, so IsDisposed turns true only after the whole teardown is done.
                mIsDisposed = true;
            }
        }

        #region GlobalProperties
        DocumentRenderGlobalProperties mGlobalProperties
        {
            get
            {
                return getActive_thread_Fields().mGlobalProperties;
            }
        }
        #endregion

        private string mToolTipText = "";
        #region EntitiesModification

        private void WaitAllOpenThreads()
        {
            // Copies the registered threads under the lock but joins them outside it. A finishing
            // thread calls EndThread, which needs the same lock, so joining while holding it would
            // block that call.
            Thread[] thr = null;
            int count = 0;
            lock (m_thread_Fields)
            {
                thr = new Thread[m_thread_Fields.Count];
                foreach (KeyValuePair<Thread, thread_Fields> threadField in m_thread_Fields)
                {
                    thr[count] = threadField.Key;
                    count++;
                }
            }
            if (thr != null)
            {
                for (int i = 0; i < count; i++)
                {
                    thr[i].Join();
                }
            }
        }
        /// <summary>
        /// Returns the calling thread's own fields if it is registered, otherwise the shared
        /// m_thread_Field. The check runs under the lock because other threads may register or
        /// unregister at the same time.
        /// </summary>
        thread_Fields getActive_thread_Fields()
        {
            lock (m_thread_Fields)
            {
                if (m_thread_Fields.Count == 0) return m_thread_Field;
                Thread thr = Thread.CurrentThread;
                if (!m_thread_Fields.ContainsKey(thr)) return m_thread_Field;
                return m_thread_Fields[thr];
            }
        }

        /// <summary>
        /// Registers the calling thread, or adds one to its count if already registered. For
        /// example, two StartThread calls give a count of 2 and need two EndThread calls to remove
        /// the entry.
        /// </summary>
        internal void StartThread(string methodName)
        {
            lock (m_thread_Fields)
            {
                Thread thr = Thread.CurrentThread;
                // The thread that owns the shared fields never gets a private copy.
                if (thr == m_thread_Field.mThread) return;
                thread_Fields fields = null;
                if (m_thread_Fields.ContainsKey(thr))
                {
                    fields = m_thread_Fields[thr];
                }
                else
                {
                    // The new fields are built from the shared fields, this document and the
                    // method name.
                    fields = new thread_Fields(thr, m_thread_Field, this, methodName);
                    m_thread_Fields.Add(thr, fields);
                }
                fields.count++;
            }
        }

        internal void EndThread()
        {
            // the last EndThread of a worker tells of its finished job, while the worker still has its own state
            thread_Fields finished = getActive_thread_Fields();
            // An unregistered thread gets the shared fields back here, so it raises nothing.
            if (finished != m_thread_Field && finished.count == 1) RaiseThreadFinished(finished);
            lock (m_thread_Fields)
            {
                if (m_thread_Fields.Count == 0) return;
                Thread thr = Thread.CurrentThread;
                if (!m_thread_Fields.ContainsKey(thr)) return;
                thread_Fields fields = m_thread_Fields[thr];
                // When the count reaches zero the fields are cleared and removed, and later calls
                // from this thread fall back to the shared fields.
                fields.count--;
                if (fields.count == 0)
                {
                    fields.Clear();
                    m_thread_Fields.Remove(thr);
                }
            }
        }
        #endregion
    }
}
