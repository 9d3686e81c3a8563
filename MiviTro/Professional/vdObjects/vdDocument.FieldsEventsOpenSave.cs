/*
 * Declares the document's option types, events and fields, and runs its lifecycle: Init and
 * EnsureDefaults attach the model and the table collections to this document and add the default
 * tables, ClearAll drops everything and New rebuilds it. Registered objects carry ulong handles
 * that are kept unique through mHandleTable, and mHandleCurrent holds the last handle handed out.
 * Open, SaveAs and the stream methods pass .vdml/.vdcl through Serializer and DeSerializer.
 * OpenActivator makes the reader fill this very instance, and AfterRead then reattaches everything
 * and registers the handles. Other formats go to event handlers first, then to Reflections. Bulk
 * work pushes undo-off and frozen modify events, and pops both in finally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Table;
using MiviTro.Professional.UndoRedo;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    // The fields, nested types, events, file open/save and the table helpers of the document.
    public sealed partial class vdDocument
    {
        #region nested types
        /// <summary>
        /// EnableAll is 1|2|4|8 = 15, so ConvertAllToMemory (16) is never part of it and has to be
        /// or-ed in on its own. DisableAll is 0, so it can only be tested by equality, never with a
        /// bit mask.
        /// </summary>
        [Flags]
        public enum LockLayerMethodEnum
        {
            DisableAll = 0,
            Default = 1,
            EnableGetObjectSnap = 2,
            EnableAddToSelections = 4,
            EnableModifyEntity = 8,
            EnableAll = Default | EnableGetObjectSnap | EnableAddToSelections | EnableModifyEntity,
            ConvertAllToMemory = 16,
        }

        /// <summary>The drawing units (as the INSUNITS of a DXF file).</summary>
        public enum InsUnitsEnum
        {
            /// <summary>
            /// These numbers are what files store: Serialize writes mInsUnits as an int and
            /// DeSerialize casts the int back, so changing a value changes how existing files are
            /// read.
            /// </summary>
            Unitless = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7,
            Microinches = 8, Mils = 9, Yards = 10, Angstroms = 11, Nanometers = 12, Microns = 13, Decimeters = 14,
            Decameters = 15, Hectometers = 16, Gigameters = 17, AstronomicalUnits = 18, LightYears = 19, Parsecs = 20,
        }

        /// <summary>
        /// RecoverAll is 1|2 = 3; DisableLoadLocalNetworkFiles (4) stays outside it and has to be
        /// added separately.
        /// </summary>
        [Flags]
        public enum OpenFlagsEnum
        {
            None = 0,
            RecoverDublicateOwners = 1,
            IgnoreDublicateItems = 2,
            RecoverAll = RecoverDublicateOwners | IgnoreDublicateItems,
            DisableLoadLocalNetworkFiles = 4,
        }

        /// <summary>The mouse button that pans the view (the values of System.Windows.Forms.MouseButtons).</summary>
        public enum PanMouseButtons { None = 0, Left = 0x100000, Right = 0x200000, Middle = 0x400000 }

        /// <summary>
        /// The bits combine: ColorByBlock|LineTypeByBlock is 5.
        /// </summary>
        [Flags]
        public enum BlockStdLayerOperFlag { Default = 0, ColorByBlock = 1, LayerByBlock = 2, LineTypeByBlock = 4 }

        public enum BlockColorOperEnum { Default = 0, ByBlock = 1 }

        public enum UrlActionMouseEnum { Click = 0, DoubleClick = 1 }

        public enum ChamferMethodEnum { distances = 0, angle = 1 }

        public enum ShareListsEnum { DocumentDefault = 0, NoShared = 1, Shared = 2 }

        public enum GroupGripsEnum { Default = 0, AllEntitiesTransformbyWithBoundingBox = 1 }

        [Flags]
        public enum ExtraGripsEnum { None = 0, ExtraRectGrips = 1 }

        public enum ProjectionTrimExtendEnum { None = 0, UCS = 1, View = 2 }

        /// <summary>
        /// ReplaceExisting and CreateNew are separate bits (1 and 2), so both can be set at once;
        /// Default has neither.
        /// </summary>
        [Flags]
        public enum MergeTablesFlags { Default = 0, ReplaceExisting = 1, CreateNew = 2 }

        public enum SerializeTypeEnum : byte { Default = 0, DeepClone = 1 }

        /// <summary>The dlls a proxy class of the drawing needs (vdProxyClasses.Add).</summary>
        public enum Required_DLLS : byte { None = 0, MiviTro = 1, Fenberel_Target = 2 }

        /// <summary>Which extended properties MatchProperties copies.</summary>
        public enum MatchXpropertiesFlag { None = 0, All = 1 }

        /// <summary>A key held down together with a mouse button, that starts an action (as the 3d orbit).</summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class KeyWithMouseStroke
        {
            public KeyWithMouseStroke(Keys key, MouseButtons mouseButton)
            {
                Key = key;
                MouseButton = mouseButton;
            }
            public Keys Key { get; set; }
            public MouseButtons MouseButton { get; set; }
            /// <summary>True when the modifier keys and the button of a mouse event make this stroke.</summary>
            public bool IsPressed(Keys modifiers, MouseButtons button)
            {
                // The button has to match exactly, while the modifiers only need to contain every
                // bit of Key. With Key = Shift, Shift+Control passes and Control alone fails; with
                // Key = Keys.None any modifiers pass.
                return button == MouseButton && (modifiers & Key) == Key;
            }
            /// <summary>
            /// Gives text such as "Shift+Middle" for the property grid.
            /// </summary>
            public override string ToString() { return Key.ToString() + "+" + MouseButton.ToString(); }
        }

        /// <summary>The keys of the walk through action.</summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class WalkThroughKeysClass : IWalkThroughKeysClass
        {
            public Keys MovementSpeedIncrease { get; set; } = Keys.Add;
            public Keys MovementSpeedDecrease { get; set; } = Keys.Subtract;
            public Keys Fly { get; set; } = Keys.F;
            public Keys Up { get; set; } = Keys.E;
            public Keys Down { get; set; } = Keys.Q;
            public Keys Forward { get; set; } = Keys.W;
            public Keys Backward { get; set; } = Keys.S;
            public Keys SidestepLeft { get; set; } = Keys.A;
            public Keys SidestepRight { get; set; } = Keys.D;
            public override string ToString() { return ""; }
        }

        /// <summary>The settings of the chamfer command.</summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class ChamferSettingsClass : IChamferSettingsClass
        {
            public double Distance1 { get; set; } = 1.0;
            public double Distance2 { get; set; } = 1.0;
            public double DistanceForAngleMethod { get; set; } = 1.0;
            /// <summary>
            /// The angle is in radians; PI / 4 is 45 degrees.
            /// </summary>
            public double Angle { get; set; } = Math.PI / 4.0;
            public ChamferMethodEnum ChamferMethod { get; set; } = ChamferMethodEnum.distances;
            public bool Trim { get; set; } = true;
            public override string ToString() { return ""; }
        }

        /// <summary>A job of the document run on a thread of its own.</summary>
        public interface IvdThread
        {
            string MethodName { get; }
            Thread Thread { get; }
        }

        /// <summary>The state a document keeps for each thread that works on it.</summary>
        sealed class thread_Fields : IvdThread
        {
            internal Thread mThread;
            internal int count;
            internal string mMethodName = "";
            internal ProgressMeter mProgressMeter = new ProgressMeter();
            internal DocumentRenderGlobalProperties mGlobalProperties = new DocumentRenderGlobalProperties(true);
            internal Stack<LockLayerMethodEnum> mLockLayerMethodStack = new Stack<LockLayerMethodEnum>();
            internal ModificationHistory mHistory = new ModificationHistory();
            internal Stack<bool> mFreezeActionsStack = new Stack<bool>();
            internal Stack<string> mPropmptStack = new Stack<string>();
            internal Stack<vdViewport> mCheckFigureVisibilityExStack = new Stack<vdViewport>();
            internal Stack<bool> mFreezeModifyEvents = new Stack<bool>();
            internal byte CheckLayerPlot = 0;
            internal LockLayerMethodEnum mLockLayerMethodCheck = LockLayerMethodEnum.Default;

            /// <summary>
            /// The parameterless form binds the state to the thread that builds it, with every
            /// stack empty.
            /// </summary>
            internal thread_Fields()
            {
                mThread = Thread.CurrentThread;
            }

            /// <summary>
            /// Builds the state of a worker thread from the state of the thread that starts it
            /// (from).
            /// </summary>
            internal thread_Fields(Thread thread, thread_Fields from, vdDocument document, string methodName)
            {
                mThread = thread;
                mMethodName = methodName ?? "";
                // The render properties are the same object as from's, so a change made through
                // either thread's state is seen by both. The history, prompt stack and visibility
                // stack start fresh.
                mGlobalProperties = from.mGlobalProperties;
                // A worker starts with undo recording off, actions frozen and modify events
                // frozen, each held by one pushed entry.
                mHistory.PushEnable(false);
                foreach (LockLayerMethodEnum v in from.mLockLayerMethodStack.ToArray()) mLockLayerMethodStack.Push(v);
                mFreezeActionsStack.Push(true);
                mFreezeModifyEvents.Push(true);
                CheckLayerPlot = from.CheckLayerPlot;
                mLockLayerMethodCheck = from.mLockLayerMethodCheck;
            }

            public string MethodName { get { return mMethodName; } }
            public Thread Thread { get { return mThread; } }
            /// <summary>
            /// Reads, for example, as "Open (thread 7)"; with no method name only " (thread 7)" is
            /// left.
            /// </summary>
            public override string ToString() { return mMethodName + " (thread " + mThread.ManagedThreadId + ")"; }

            /// <summary>
            /// Empties the history and every stack. The thread, method name, progress meter, render
            /// properties, CheckLayerPlot and mLockLayerMethodCheck keep their values.
            /// </summary>
            internal void Clear()
            {
                mHistory.Clear();
                mLockLayerMethodStack.Clear();
                mFreezeActionsStack.Clear();
                mPropmptStack.Clear();
                mCheckFigureVisibilityExStack.Clear();
                mFreezeModifyEvents.Clear();
            }
        }
        #endregion

        #region delegates and events
        public delegate void AfterModifyObjectEventHandler(object sender, string propertyname);
        /// <summary>
        /// The ref cancel of this and the other handler types is shared along a multicast call.
        /// Each handler sees what the one before it set, and the raiser reads the value after the
        /// last handler, so a later handler can undo an earlier cancel.
        /// </summary>
        public delegate void BeforeModifyObjectEventHandler(object sender, string propertyname, object newvalue, ref bool cancel);
        public delegate void AddItemEventHandler(object item, ref bool cancel);
        public delegate void AfterAddItemEventHandler(object item);
        public delegate void EraseObjectEventHandler(object obj, ref bool cancel);
        public delegate void DocumentEventHandler(object sender);
        public delegate void AfterNewDocument(object sender);
        public delegate void AfterOpenDocument(object sender);
        public delegate void UndoStoreValueEventHandler(object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel);
        public delegate void AfterUndoStoreValueEventHandler(object sender, bool isRedo, object propObject, string propName, object value);
        /// <summary>
        /// cx and cy are passed by reference so a handler can change the scroll amounts.
        /// ScrollActiveActionRenderView passes its dx and dy through RaiseOnScroll and moves by
        /// whatever comes back.
        /// </summary>
        public delegate void ScrollEventHandler(object sender, ref double cx, ref double cy, ref bool cancel);
        public delegate void ResizeControlWindowEventHandler(object sender, int cx, int cy, ref bool cancel);
        public delegate void ActionJobLoopEventHandler(object sender, BaseAction action, ref bool cancel);
        public delegate void ActionJobLoopExEventHandler(object sender, BaseAction action, MiviTro.WinMessages.MessageManager.MSG msg, ref bool cancel);
        public delegate void ActionDrawEventHandler(object sender, BaseAction action, bool isHideMode, ref bool cancel);
        public delegate void ActionDrawOsnapEventHandler(object sender, OsnapMode mode, vdRender render, ref bool cancel);
        /// <summary>
        /// fileName goes in as the missing name and comes back as the path a handler found.
        /// FindFile uses that path only when the raiser reports success and the file exists.
        /// </summary>
        public delegate void NoFileFindEventHandler(object sender, ref string fileName, ref bool success);
        public delegate void OpenUrlEventHandler(object sender, ref string urlname, ref bool cancel);
        public delegate void DrawFigureEventHandler(object sender, vdRender render, ref bool cancel);
        public delegate void DrawAfterFigureEventHandler(object sender, vdRender render);
        public delegate void DrawAfterEventHandler(object sender, vdRender render);
        public delegate void DrawOverAllEventHandler(object sender, vdRender render, ref bool cancel);
        public delegate void FilterFigureEventHandler(object sender, VdConstFilterFig JobId, vdFigure obj, ref bool cancel);
        public delegate void GetGripPointsEventHandler(object sender, gPoints grippoints, ref bool cancel);
        public delegate void MoveGripPointsAtEventHandler(object sender, Int32Array Indexes, double dx, double dy, double dz, ref bool cancel);
        public delegate void PromptEventHandler(object sender, ref string promptstr);
        public delegate void GenericErrorEventHandler(object sender, string Membername, string errormessage);
        public delegate void GripSelectionModifiedEventHandler(object sender, vdLayout layout, vdSelection gripSelection);
        public delegate void ActionLayoutActivatedEventHandler(object sender, vdLayout deactivated, vdLayout activated);
        public delegate void ActionLayoutBeforeDeActivatedEventHandler(object sender, vdLayout deactivating);
        public delegate void ActionStartEventHandler(object sender, string actionName, ref bool cancel);
        public delegate void ActionEndEventHandler(object sender, string actionName);
        public delegate void ActionErrorEventHandler(object sender, string actionName);
        public delegate void ActionParseEventHandler(object sender, string actionName, string parseString, ref bool cancel);
        public delegate void ActionMouseMoveEventHandler(object sender, BaseAction action);
        public delegate void GetSaveFileFilterFormatEventHandler(ref string saveFilter);
        public delegate void GetOpenFileFilterFormatEventHandler(ref string openFilter);
        public delegate void ExportedExtraFilesEventHandler(object sender, string ParentFileName, string[] ExtraFiles);
        /// <summary>
        /// success is an out parameter, so every handler has to assign it; with several handlers,
        /// only the last one's value reaches Open.
        /// </summary>
        public delegate void LoadUnknownFileName(object sender, string fileName, out bool success);
        /// <summary>
        /// As with loading, only the last handler's success reaches SaveAs.
        /// </summary>
        public delegate void SaveUnknownFileName(object sender, string fileName, out bool success);
        public delegate void IsValidOpenFormatEventHandler(object sender, string extension, ref bool success);
        /// <summary>
        /// Setting cancel makes RaiseGetPassWord return false; password is passed by reference, so
        /// the handler hands the text back through it.
        /// </summary>
        public delegate void GetPassWordEventHandler(object sender, string drawingname, ref string password, ref bool cancel);
        public delegate void ViewCubeClickEventHandler(object sender, IViewCubeClickArgs args);
        /// <summary>
        /// A handler that draws the collection itself sets handled, which RaiseDrawScene returns,
        /// and reports the outcome in status.
        /// </summary>
        public delegate void DrawSceneEventHandler(object sender, vdRender render, vdEntities collection, vdSectionClips sections, vdLights lights, ref vdRender.DrawStatus status, ref bool handled);
        public delegate void BeforeDocumentClearEventHandler(vdDocument sender);
        public delegate void ThreadFinishedDelegate(object sender, IvdThread thread);

        public event AfterModifyObjectEventHandler OnAfterModifyObject;
        public event BeforeModifyObjectEventHandler OnBeforeModifyObject;
        public event AddItemEventHandler OnAddItem;
        public event AfterAddItemEventHandler OnAfterAddItem;
        public event EraseObjectEventHandler OnEraseObject;
        public event AfterOpenDocument OnAfterOpenDocument;
        public event DocumentEventHandler OnBeforeOpenDocument;
        public event AfterNewDocument OnAfterNewDocument;
        public event BeforeDocumentClearEventHandler OnBeforeDocumentClear;
        public event UndoStoreValueEventHandler OnUndoStoreValue;
        public event AfterUndoStoreValueEventHandler OnAfterUndoStoreValue;
        public event ProgressEventHandler OnProgress;
        public event ProgressStartEventHandler OnProgressStart;
        public event ProgressStopEventHandler OnProgressStop;
        public event ScrollEventHandler OnScroll;
        public event ResizeControlWindowEventHandler OnResizeControlWindow;
        public event ActionJobLoopEventHandler OnActionJobLoop;
        public event ActionJobLoopExEventHandler OnActionJobLoopEx;
        public event ActionDrawEventHandler OnActionDraw;
        public event ActionDrawOsnapEventHandler OnActionDrawOsnap;
        public event NoFileFindEventHandler OnNoFileFind;
        public event OpenUrlEventHandler OnOpenUrl;
        public event DrawFigureEventHandler OnFigureDrawGrips;
        public event DrawFigureEventHandler OnDrawFigure;
        public event DrawAfterFigureEventHandler OnDrawAfterFigure;
        public event DrawAfterEventHandler OnDrawAfter;
        public event DrawOverAllEventHandler OnDrawBackground;
        public event DrawOverAllEventHandler OnDraw;
        public event DrawOverAllEventHandler OnDrawOverAll;
        public event FilterFigureEventHandler OnFilterFigure;
        public event GetGripPointsEventHandler OnGetGripPoints;
        public event MoveGripPointsAtEventHandler OnMoveGripPointsAt;
        public event PromptEventHandler OnPrompt;
        public event GenericErrorEventHandler GenericError;
        public event GripSelectionModifiedEventHandler GripSelectionModified;
        public event ActionLayoutActivatedEventHandler ActionLayoutActivated;
        public event ActionLayoutBeforeDeActivatedEventHandler ActionLayoutBeforeDeActivated;
        public event ActionStartEventHandler ActionStart;
        public event ActionEndEventHandler ActionEnd;
        public event ActionErrorEventHandler ActionError;
        public event ActionParseEventHandler ActionParse;
        public event GetSaveFileFilterFormatEventHandler OnGetSaveFileFilterFormat;
        public event GetOpenFileFilterFormatEventHandler OnGetOpenFileFilterFormat;
        public event ExportedExtraFilesEventHandler OnExportedExtraFiles;
        public event LoadUnknownFileName OnLoadUnknownFileName;
        public event SaveUnknownFileName OnSaveUnknownFileName;
        public event IsValidOpenFormatEventHandler OnIsValidOpenFormat;
        public event GetPassWordEventHandler GetPassWord;
        public event ViewCubeClickEventHandler OnViewCubeClick;
        public event DrawSceneEventHandler OnDrawScene;
        public delegate void PolarTrackToolTipEventHandler(object sender, gPoint referencePoint, gPoint currentPoint, ref string tooltipText, ref bool cancel);
        public event PolarTrackToolTipEventHandler OnPolarTrackToolTip;
        public event LoadUnknownObjectsEventHandler LoadUnknownObjects;
        #endregion

        #region fields
        internal const string LOCKENTITYMODIFYERROR = "Entity is on a locked layer.";
        /// <summary>The clipboard formats of a copied drawing.</summary>
        public const string ClipboardVDMLFormat = "MiviTro.vdml";
        /// <summary>
        /// LoadFromClipboard prefers this format, whose data is a byte array, and falls back to
        /// ClipboardVDMLFormat, whose data has to be a MemoryStream.
        /// </summary>
        public const string ClipboardVDMLBytesFormat = "MiviTro.vdml.bytes";
        /// <summary>The document that is being read from a file (for the objects created while it is read).</summary>
        [ThreadStatic]
        internal static vdDocument glob_ActiveDeserializedDocument;

        vdLayout mModel;
        vdLayout mActiveLayOut;
        vdView mActiveView;
        vdLayouts mLayOuts;
        vdLayers mLayers;
        vdLineTypes mLineTypes;
        vdTextstyles mTextStyles;
        vdTextstyles mMtextStyles;
        vdDimstyles mDimStyles;
        vdBlocks mBlocks;
        vdImages mImages;
        vdHatchPatterns mHatchPatterns;
        vdMultilineStyles mMultiLineStyles;
        vdGroups mGroups;
        vdNamedUCSs mNamedUCSs;
        vdViews mViews;
        vdLights mLights;
        vdProxyClasses mProxyClasses;
        vdTables mUserTables;
        vdPalette mPalette;
        vdSelections mSelections;
        vdDocuments mXrefs;
        vdViewCube mScreenBlock;
        internal MiviTro.Serialize.Activator mActivator;
        vdCommandAction mCommandAction;
        vdOpenSaveDialog mOpenSaveDlg;
        internal WebScript webscriptManager;

        vdLayer mActiveLayer;
        vdLineType mActiveLineType;
        vdTextstyle mActiveTextStyle;
        vdDimstyle mActiveDimStyle;
        vdMultilineStyle mActiveMLineStyle;
        vdHatchProperties mActiveHatchProperties;
        double mActivePenWidth = 0.0;
        double mActivehickness = 0.0;
        VdConstHorJust mActiveTextHorJustify = VdConstHorJust.VdTextHorLeft;
        VdConstLineWeight mLineWeight = VdConstLineWeight.LW_25;
        vdPolyline.PLineDrawFlags mPLineDrawFlag = vdPolyline.PLineDrawFlags.Default;
        OsnapMode mOsnapMode = OsnapMode.NONE;
        OsnapMode mOsnapModeVisibilty = OsnapMode.NONE;
        bool mOsnapModePreserve = false;
        UrlActionMouseEnum mUrlActionMouse = UrlActionMouseEnum.DoubleClick;
        /// <summary>
        /// The orbit starts on Shift plus the middle button; because IsPressed only needs the Shift
        /// bit, it also starts with Shift+Control held.
        /// </summary>
        KeyWithMouseStroke mOrbitActionKey = new KeyWithMouseStroke(Keys.Shift, MouseButtons.Middle);
        WalkThroughKeysClass mWalkThroughKeys = new WalkThroughKeysClass();
        ChamferSettingsClass mChamferSettings = new ChamferSettingsClass();
        MiviTro.Professional.Actions.ToolTipDisplayProps mToolTipDispProps = new MiviTro.Professional.Actions.ToolTipDisplayProps();
        MiviTro.Professional.Actions.ToolTipDisplayProps mPolarTrackDispProps = new MiviTro.Professional.Actions.ToolTipDisplayProps();
        InsUnitsEnum mInsUnits = InsUnitsEnum.Unitless;
        OpenFlagsEnum mOpenflags = OpenFlagsEnum.None;
        PickEntityMode mEntitySelectMode = PickEntityMode.Auto;
        VdConstGripBlock mGripBlock = VdConstGripBlock.GripBlockInsertionPoint;
        string mGripMoveInVisibleTypes = "";
        MiviTro.Professional.CommandActions.ActionGetTranfromSelection.ScaleModeFlag mScaleMode;
        byte mXrefFadeEffect = 50;
        byte mLockLayerFadeEffect = 50;
        double mFilletRadius = 0.0;
        /// <summary>
        /// The last handle handed out. CreateNewHandle increments before returning, so after
        /// ClearAll resets it to 0 the first handle is 1, and 0 keeps meaning "no handle".
        /// AddObjectHandleToTable and RegisterObjectHandle raise it when they register a bigger
        /// handle.
        /// </summary>
        ulong mHandleCurrent = 0;
        bool mIsModified = false;
        bool mIsDisposed = false;
        bool mDisableXrefLoad = false;
        bool mNeedXrefReload = false;
        internal bool mIsXrefFileNotFound = false;
        bool mEnableActiveLayerFrozen = false;
        bool mSortGripWindowSelection = false;
        bool mSortSelection = false;
        bool mExtendedDeletedCheck = false;
        bool mKeepAttributeHeight = false;
        bool mDisableShowPrinterPaper = false;
        bool mEnableAutoFocus = true;
        bool mDisableRedraw = false;
        bool mDisableZoomOnResize = false;
        bool mBackupOnSave = false;
        bool mEdgeExtendTrim = false;
        bool mEnableDimTextHeightOverride = false;
        GroupGripsEnum mGroupGrips = GroupGripsEnum.Default;
        ExtraGripsEnum mExtraGrips = ExtraGripsEnum.None;
        ProjectionTrimExtendEnum mProjectionTrimExtend = ProjectionTrimExtendEnum.UCS;
        ShareListsEnum mShareLists = ShareListsEnum.NoShared;
        vdMText.LineSpaceFlag mActiveMTextLineSpacing = vdMText.LineSpaceFlag.AtLeast;
        double mMouseElevation = 0.0;
        Box mLimits = new Box(new gPoint(0, 0, 0), new gPoint(12, 9, 0));
        #endregion

        /// <summary>A document of its own, not yet initialized unless intializeNew.</summary>
        public vdDocument() : this(false)
        {
        }

        #region undo history, model and init
        /// <summary>The undo and redo history of the document.</summary>
        [Browsable(false)]
        public new ModificationHistory UndoHistory
        {
            get { return mHistory; }
        }

        /// <summary>Creates the model and the default tables.</summary>
        public void Init()
        {
            // Attaches the model to this document and names it "Model" when it has no name;
            // EnsureDefaults then attaches the collections and adds the default tables.
            vdLayout model = Model;
            model.InternalSetOwner(this);
            model.SetDocument(this, false);
            if (model.Name == null || model.Name == "") model.Name = "Model";
            EnsureDefaults();
        }

        /// <summary>Adds the tables every drawing has ("0" layer, Standard styles, Solid linetype) and makes them active when none is.</summary>
        public void EnsureDefaults()
        {
            // Undo recording is switched off and modify events are frozen while the defaults are
            // added, so creating them is not an undoable step and raises no modify events. The
            // finally pops both, in reverse order, even when an exception is thrown.
            UndoHistory.PushEnable(false);
            FreezeModifyEvents.Push(true);
            try
            {
                // The model is attached again when the field is empty or the model belongs to
                // another document, as after a read that gave no model.
                if (mModel == null || mModel.Document != this)
                {
                    Model.InternalSetOwner(this);
                    Model.SetDocument(this, false);
                    if (Model.Name == null || Model.Name == "") Model.Name = "Model";
                }
                // Each collection is attached when it points at another document or isn't
                // registered with this one, and owned when its owner is something else. Groups,
                // Views and NamedUCSs are attached here but get no EnsureDefaults call of their
                // own.
                foreach (vdBaseObject coll in new vdBaseObject[] { Layers, LineTypes, TextStyles, DimStyles, Blocks, Images, HatchPatterns, MultilineStyles, LayOuts, Lights, Groups, Views, NamedUCSs })
                {
                    if (coll.Document != this || !coll.IsDocumentRegister) coll.SetDocument(this, false);
                    if (coll.Owner != this) coll.InternalSetOwner(this);
                }
                Layers.EnsureDefaults();
                LineTypes.EnsureDefaults();
                TextStyles.EnsureDefaults();
                DimStyles.EnsureDefaults();
                MultilineStyles.EnsureDefaults();
                // The active layer falls back to Layers.Standard when it is missing, deleted, or
                // not an item of this document's layers. The text, dimension and multiline styles
                // fall back the same way when they are missing or not found. The linetype falls
                // back only when it is null, and then to ByLayer.
                if (mActiveLayer == null || mActiveLayer.Deleted || !Layers.FindItem(mActiveLayer)) mActiveLayer = Layers.Standard;
                if (mActiveLineType == null) mActiveLineType = LineTypes.ByLayer;
                if (mActiveTextStyle == null || !TextStyles.FindItem(mActiveTextStyle)) mActiveTextStyle = TextStyles.Standard;
                if (mActiveDimStyle == null || !DimStyles.FindItem(mActiveDimStyle)) mActiveDimStyle = DimStyles.Standard;
                if (mActiveMLineStyle == null || !MultilineStyles.FindItem(mActiveMLineStyle)) mActiveMLineStyle = MultilineStyles.Standard;
                // With no active layout the model becomes active. Serialize writes ActiveLayOut as
                // null when the model is active, so after a read this is where the model is made
                // active again.
                if (mActiveLayOut == null) mActiveLayOut = Model;
            }
            finally
            {
                // Popped in reverse order of the pushes above.
                FreezeModifyEvents.Pop();
                UndoHistory.PopEnable();
            }
        }

        /// <summary>Empties the document; with raiseEvent the listeners of OnBeforeDocumentClear are told first.</summary>
        internal void ClearAll(bool raiseEvent)
        {
            // OnBeforeDocumentClear is raised before anything is dropped, so listeners still see
            // the old drawing.
            if (raiseEvent && OnBeforeDocumentClear != null) OnBeforeDocumentClear(this);
            // The model is disposed before its field is dropped; the other collections are only
            // set to null.
            if (mModel != null) mModel.Dispose();
            mModel = null;
            mActiveLayOut = null;
            mActiveView = null;
            mLayOuts = null; mLayers = null; mLineTypes = null; mTextStyles = null; mMtextStyles = null; mDimStyles = null;
            mBlocks = null; mImages = null; mHatchPatterns = null; mMultiLineStyles = null; mGroups = null; mNamedUCSs = null;
            mViews = null; mLights = null; mProxyClasses = null; mUserTables = null; mSelections = null; mXrefs = null;
            mActiveLayer = null; mActiveLineType = null; mActiveTextStyle = null; mActiveDimStyle = null; mActiveMLineStyle = null;
            mActiveHatchProperties = null;
            // The handle table and the counter are reset together, so the next drawing's handles
            // start again at 1 with no stale entries.
            mHandleTable.Clear();
            mHandleCurrent = 0;
            if (mHistory != null) mHistory.Clear();
            // An empty file name and IsModified false leave a document that looks never saved and
            // unchanged. mModel stays null from here until Init, so Redraw and Invalidate do
            // nothing in between.
            mFileName = "";
            mIsModified = false;
        }

        public void ClearAll()
        {
            ClearAll(true);
        }

        /// <summary>Empties the document and makes a new drawing with the default tables.</summary>
        public void New()
        {
            // The order matters: ClearAll raises OnBeforeDocumentClear and empties everything,
            // fresh file properties replace the old ones, and Init builds the model and default
            // tables. The standard hatch patterns are then added with undo off, and only after
            // that are the layout-activated and after-new events raised on a complete drawing.
            ClearAll(true);
            mFileProperties = new vdFileProperties();
            Init();
            // a new drawing has the standard hatch patterns to choose from (the built-in ones are hidden from the dialogs)
            UndoHistory.PushEnable(false);
            HatchPatterns.AddStandards();
            UndoHistory.PopEnable();
            // Reset after the defaults and the patterns are added, so a new drawing isn't reported
            // as modified.
            IsModified = false;
            // The deactivated layout is null because none was active after ClearAll.
            RaiseOnActionLayoutActivated(null, ActionLayout);
            RaiseOnAfterNewDocument(this);
        }

        /// <summary>Updates every figure of the model and the layouts.</summary>
        public void Update()
        {
            // Updates the model's figures and then each layout's; the entities of blocks are not
            // walked here.
            if (mModel != null)
            {
                foreach (vdFigure fig in mModel.Entities) fig.Update();
            }
            if (mLayOuts != null)
            {
                foreach (vdLayout lay in mLayOuts)
                    foreach (vdFigure fig in lay.Entities) fig.Update();
            }
        }

        /// <summary>Redraws the active layout (now when doitNow).</summary>
        public void Redraw(bool doitNow)
        {
            // Nothing is drawn while redraw is disabled, or after ClearAll has removed the model.
            if (mDisableRedraw || mModel == null) return;
            ActiveLayOut.Redraw(doitNow);
        }

        public override void Invalidate()
        {
            // Does nothing between ClearAll and Init, while there is no model.
            if (mModel == null) return;
            ActiveLayOut.Invalidate();
        }

        /// <summary>Redraws the part of the control in the rectangle (pixels); the whole view when it is empty.</summary>
        public void Invalidate(System.Drawing.Rectangle rect)
        {
            Invalidate();
        }

        /// <summary>Redraws the part of the drawing in the box (world coordinates); the whole view when null.</summary>
        public void Invalidate(Box region)
        {
            Invalidate();
        }

        /// <summary>Redraws the part of the drawing in the box widened by offset (world units).</summary>
        public void Invalidate(Box region, double offset)
        {
            Invalidate();
        }

        /// <summary>The running object snaps (the same as osnapMode).</summary>
        [Browsable(false)]
        public OsnapMode OsnapMode
        {
            get { return osnapMode; }
            set { osnapMode = value; }
        }
        #endregion

        #region handles
        public ulong CreateNewHandle()
        {
            // Pre-increment: with the counter at 41 this returns 42 and leaves the counter at 42.
            mHandleCurrent++;
            return mHandleCurrent;
        }

        public void SetCurrentHandle(ulong value)
        {
            // The next CreateNewHandle returns value + 1.
            mHandleCurrent = value;
        }

        /// <summary>Gives obj a new handle of this document when it has none (or its handle is taken), and keeps it in the handle table.</summary>
        public void AddObjectHandleToTable(vdObject obj)
        {
            if (obj == null) return;
            ulong v = obj.Handle.Value;
            vdObject other;
            // A handle of 0, or one the table already maps to another object, is replaced by a
            // fresh one. Otherwise the object keeps its handle and the counter is raised to it
            // when bigger, so later new handles can't collide: a counter of 10 and a handle of 25
            // leave the counter at 25, and the next new handle is 26.
            if (v == 0 || (mHandleTable.TryGetValue(v, out other) && other != obj))
            {
                v = CreateNewHandle();
                obj.Handle.InternalSetValue(v);
            }
            else if (v > mHandleCurrent)
                mHandleCurrent = v;
            // The table entry is written (or overwritten for the same object) and the handle is
            // marked resolved.
            mHandleTable[v] = obj;
            obj.Handle.IsResoved = true;
        }

        /// <summary>Gives obj the handle (a new one when null); throws when another object of the document has it.</summary>
        public void RegisterObjectHandle(vdObject obj, vdHandle handle)
        {
            if (obj == null) return;
            vdObject other;
            // A handle already mapped to another object throws before anything changes; the
            // object's own handle passes.
            if (handle != null && mHandleTable.TryGetValue(handle.Value, out other) && other != obj)
                throw new InvalidOperationException("Handle " + handle.ToString() + " is used by another object.");
            // The object's old entry is dropped first, so it isn't listed under two handles.
            RemoveObjectFromHandleTable(obj);
            // A null or zero handle means a new one is given; otherwise the given value is used,
            // and the counter is raised to it when bigger.
            ulong v = (handle == null || handle.Value == 0) ? CreateNewHandle() : handle.Value;
            obj.Handle.InternalSetValue(v);
            if (v > mHandleCurrent) mHandleCurrent = v;
            mHandleTable[v] = obj;
            obj.Handle.IsResoved = true;
        }

        internal void RemoveObjectFromHandleTable(vdObject obj)
        {
            if (obj == null || obj.Handle == null) return;
            vdObject o;
            // The entry is removed only when it maps to this very object, so an object whose
            // handle is held by another can't remove that other's entry.
            if (mHandleTable.TryGetValue(obj.Handle.Value, out o) && o == obj) mHandleTable.Remove(obj.Handle.Value);
        }

        public vdObject FindFromHandle(vdHandle value, Type type)
        {
            if (value == null) return null;
            vdObject obj;
            if (!mHandleTable.TryGetValue(value.Value, out obj)) return null;
            // A null type matches any object; an object of another type gives null, as does an
            // unknown handle.
            if (type != null && obj != null && !type.IsInstanceOfType(obj)) return null;
            return obj;
        }

        /// <summary>The objects of the handle table, keyed and sorted by handle.</summary>
        internal System.Collections.SortedList GetSortedHandleTable()
        {
            // The SortedList keeps the keys in ascending handle order.
            System.Collections.SortedList ret = new System.Collections.SortedList(mHandleTable.Count);
            foreach (KeyValuePair<ulong, vdObject> kv in mHandleTable) ret.Add(kv.Key, kv.Value);
            return ret;
        }

        /// <summary>Gives a new handle to every object whose handle is missing or used twice.</summary>
        public void ResolveHandles()
        {
            // Only primaries that aren't deleted are walked. Each goes through
            // AddObjectHandleToTable, which renumbers duplicates and objects with handle 0, and
            // raises the counter past the highest handle seen.
            foreach (vdPrimary obj in GetPrimaries(true))
            {
                vdObject o = obj as vdObject;
                if (o != null) AddObjectHandleToTable(o);
            }
        }
        #endregion

        #region events raisers
        internal void RaiseOnPrompt(ref string promptstr)
        {
            if (OnPrompt != null) OnPrompt(this, ref promptstr);
        }

        public void RaiseGenericError(string membername, string errormessage)
        {
            if (GenericError != null) GenericError(this, membername, errormessage);
        }

        public bool RaiseGetPassWord(string drawingname, ref string password)
        {
            bool cancel = false;
            if (GetPassWord != null) GetPassWord(this, drawingname, ref password, ref cancel);
            // Returns true to go on and false when a handler cancelled. This is the reverse of
            // RaiseActionStart and RaiseActionParse, which return true when cancelled.
            return !cancel;
        }

        public void RaiseLoadUnknownObjects(LoadUnknownObjectsEventArgs args)
        {
            if (LoadUnknownObjects != null) LoadUnknownObjects(this, args);
        }

        internal void RaiseOnActionLayoutActivated(vdLayout deactivated, vdLayout activated)
        {
            if (ActionLayoutActivated != null) ActionLayoutActivated(this, deactivated, activated);
        }

        internal void RaiseOnActionLayoutBeforeDeActivated(vdLayout deactivating)
        {
            if (ActionLayoutBeforeDeActivated != null) ActionLayoutBeforeDeActivated(this, deactivating);
        }

        internal void RaiseGripSelectionModified(vdLayout layout, vdSelection gripSelection)
        {
            if (GripSelectionModified != null) GripSelectionModified(this, layout, gripSelection);
        }

        internal bool RaiseActionStart(string actionName)
        {
            bool cancel = false;
            if (ActionStart != null) ActionStart(this, actionName, ref cancel);
            // True means a handler cancelled the start.
            return cancel;
        }

        internal void RaiseActionEnd(string actionName)
        {
            if (ActionEnd != null) ActionEnd(this, actionName);
        }

        internal void RaiseActionError(string actionName)
        {
            if (ActionError != null) ActionError(this, actionName);
        }

        internal bool RaiseActionParse(string actionName, string parseString)
        {
            bool cancel = false;
            if (ActionParse != null) ActionParse(this, actionName, parseString, ref cancel);
            // True means a handler cancelled; SendCommandActionString then returns false without
            // passing the text to the action.
            return cancel;
        }

        internal void RaiseViewCubeClick(IViewCubeClickArgs args)
        {
            if (OnViewCubeClick != null) OnViewCubeClick(this, args);
        }

        /// <summary>Lets a handler draw the figures of the collection itself; true when it did (status tells how it went).</summary>
        internal bool RaiseDrawScene(vdRender render, vdEntities collection, vdSectionClips sections, vdLights lights, bool fireMeterProgress, ref vdRender.DrawStatus status)
        {
            bool handled = false;
            if (OnDrawScene != null) OnDrawScene(this, render, collection, sections, lights, ref status, ref handled);
            // With no handler, handled stays false and status is left as the caller set it.
            return handled;
        }
        #endregion

        #region freeze actions and layers
        /// <summary>True while PushFreezeActionsTrue keeps the actions from running.</summary>
        internal bool IsActionsFrozen
        {
            // False when the stack is empty; otherwise the top entry decides.
            get { return mFreezeActionsStack.Count > 0 && mFreezeActionsStack.Peek(); }
        }

        public delegate void FilterSnapPointEventHandler(vdDocument sender, ref gPoint pt, ref bool cancel);
        public event FilterSnapPointEventHandler OnFilterSnapPoint;
        public delegate void PolarTrackAngleValidateEventHandler(object sender, gPoint referencePoint, gPoint currentPoint, double DefaultEquality, ref double NewTrackingAngle, ref bool isValid, ref bool cancel);
        public event PolarTrackAngleValidateEventHandler OnPolarTrackAngleValidate;

        /// <summary>Lets a handler replace the snapped point; true when it did (grid snapping then stops).</summary>
        internal bool RaiseOnFilterSnapPoint(ref gPoint pt)
        {
            bool cancel = false;
            if (OnFilterSnapPoint != null) OnFilterSnapPoint(this, ref pt, ref cancel);
            return cancel;
        }

        /// <summary>Lets a handler give the polar tracking angle (isValid) or turn the built-in angles off (cancel).</summary>
        internal void RaisePolarTrackAngleValidate(gPoint referencePoint, gPoint currentPoint, double equality, ref double angle, ref bool isValid, ref bool cancel)
        {
            if (OnPolarTrackAngleValidate != null) OnPolarTrackAngleValidate(this, referencePoint, currentPoint, equality, ref angle, ref isValid, ref cancel);
        }

        internal void PushFreezeActionsTrue()
        {
            // Each push needs a matching PopFreezeActions.
            mFreezeActionsStack.Push(true);
        }

        internal void PopFreezeActions()
        {
            // The bottom entry is never popped: with [false, true] a pop leaves [false], and with
            // only one entry the pop does nothing, so a value set through FreezeActions on the
            // bottom entry survives every pop.
            if (mFreezeActionsStack.Count > 1) mFreezeActionsStack.Pop();
        }

        /// <summary>The viewport whose frozen layers the figures are checked against (null: the layers' own state).</summary>
        internal vdViewport CheckFigureVisibilityEx
        {
            get { return mCheckFigureVisibilityExStack.Count == 0 ? null : mCheckFigureVisibilityExStack.Peek(); }
        }

        internal void PushLayoutFrozenLayers(vdFigure layout)
        {
            // Anything that isn't a viewport pushes null, which reads as the layers' own state;
            // each push still has to be matched by PopLayoutFrozenLayers.
            mCheckFigureVisibilityExStack.Push(layout as vdViewport);
        }

        internal void PushLayoutFrozenLayers(vdLayout layout)
        {
            // A null layout also pushes null, so pushes and pops stay paired.
            mCheckFigureVisibilityExStack.Push(layout == null ? null : layout.ActiveViewPort);
        }

        internal void PopLayoutFrozenLayers()
        {
            // Popping an empty stack does nothing.
            if (mCheckFigureVisibilityExStack.Count > 0) mCheckFigureVisibilityExStack.Pop();
        }

        internal void ActionRemoveAll(bool clearGrips, bool redraw)
        {
            // Cancels the running action of the model and of every layout, passing clearGrips to
            // each.
            if (mModel != null) mModel.CancelAction(clearGrips);
            if (mLayOuts != null)
                foreach (vdLayout l in mLayOuts) l.CancelAction(clearGrips);
        }

        internal void UpdateAllDocumentLayersProperties()
        {
            foreach (vdLayer layer in Layers) layer.Update();
        }

        static string GetClearSupportPath(string value)
        {
            // Splits on ';', trims each part and keeps the first of any exact duplicates: " a;
            // b;;a ;c" becomes "a;b;c", and null gives an empty string.
            if (value == null) return "";
            List<string> parts = new List<string>();
            foreach (string s in value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string t = s.Trim();
                // Contains is case-sensitive, so "Fonts" and "fonts" are both kept.
                if (t != "" && !parts.Contains(t)) parts.Add(t);
            }
            return string.Join(";", parts.ToArray());
        }
        #endregion

        #region view of the active layout
        [Browsable(false)]
        public vdLayout ActionLayout
        {
            get { return ActiveLayOut; }
        }

        public Matrix World2ViewMatrix
        {
            get { return ActiveRenderingView.World2ViewMatrix; }
            set { ActiveRenderingView.World2ViewMatrix = value; }
        }
        /// <summary>
        /// Computed by inverting World2ViewMatrix on every read.
        /// </summary>
        public Matrix View2WorldMatrix { get { return ActiveRenderingView.World2ViewMatrix.GetInvertion(); } }
        public Matrix World2UserMatrix
        {
            get { return ActiveLayOut.World2UserMatrix; }
            set { ActiveLayOut.World2UserMatrix = value; }
        }
        public Matrix User2WorldMatrix { get { return ActiveLayOut.User2WorldMatrix; } }
        public Matrix Pixel2ViewMatrix { get { return ActiveLayOut.Pixel2ViewMatrix; } }
        /// <summary>
        /// Likewise inverted from Pixel2ViewMatrix on every read.
        /// </summary>
        public Matrix View2PixelMatrix { get { return ActiveLayOut.Pixel2ViewMatrix.GetInvertion(); } }
        public Matrix World2PixelMatrix
        {
            get
            {
                // Combines World2ViewMatrix with View2PixelMatrix so that a world point maps
                // straight to pixels; each read builds a new Matrix.
                Matrix m = new Matrix(World2ViewMatrix);
                m.Multiply(View2PixelMatrix);
                return m;
            }
        }
        public gPoint ViewCenter
        {
            get { return ActiveRenderingView.ViewCenter; }
            set { ActiveRenderingView.ViewCenter = value; }
        }
        public double LensAngle
        {
            get { return ActiveLayOut.LensAngle; }
            set { ActiveLayOut.LensAngle = value; }
        }
        public double FocalLength
        {
            get { return ActiveLayOut.FocalLength; }
            set { ActiveLayOut.FocalLength = value; }
        }
        public vdRender.VdConstPerspectiveMod PerspectiveMod
        {
            get { return ActiveLayOut.PerspectiveMod; }
            set { ActiveLayOut.PerspectiveMod = value; }
        }
        /// <summary>
        /// These properties read and write the Active* settings of the active layout, so each value
        /// follows whichever layout is active, and a different value is seen after the active
        /// layout changes.
        /// </summary>
        public bool GridMode { get { return ActiveLayOut.ActiveGridMode; } set { ActiveLayOut.ActiveGridMode = value; } }
        public double GridSpaceX { get { return ActiveLayOut.ActiveGridSpaceX; } set { ActiveLayOut.ActiveGridSpaceX = value; } }
        public double GridSpaceY { get { return ActiveLayOut.ActiveGridSpaceY; } set { ActiveLayOut.ActiveGridSpaceY = value; } }
        public vdRender.GridDrawingStyle GridStyle { get { return ActiveLayOut.ActiveGridStyle; } set { ActiveLayOut.ActiveGridStyle = value; } }
        /// <summary>
        /// Read-only, and taken from the active rendering view rather than from the layout.
        /// </summary>
        public GridMeasured GridMeasure { get { return ActiveRenderingView.GridMeasure; } }
        public bool OrthoMode { get { return ActiveLayOut.ActiveOrthoMode; } set { ActiveLayOut.ActiveOrthoMode = value; } }
        public vdRender.OrthoModeAxisEnum OrthoModeAxis { get { return ActiveLayOut.ActiveOrthoModeAxis; } set { ActiveLayOut.ActiveOrthoModeAxis = value; } }
        public bool PolarTrack { get { return ActiveLayOut.ActivePolarTrack; } set { ActiveLayOut.ActivePolarTrack = value; } }
        public bool PolarTrackLock { get { return ActiveLayOut.ActivePolarTrackLock; } set { ActiveLayOut.ActivePolarTrackLock = value; } }
        public bool PolarTrackInfinityLineDraw { get { return ActiveLayOut.ActivePolarTrackInfinityLineDraw; } set { ActiveLayOut.ActivePolarTrackInfinityLineDraw = value; } }
        public double PolarTrackAngle { get { return ActiveLayOut.ActivePolarTrackAngle; } set { ActiveLayOut.ActivePolarTrackAngle = value; } }
        public double SnapAngle { get { return ActiveLayOut.ActiveSnapAngle; } set { ActiveLayOut.ActiveSnapAngle = value; } }
        public gPoint SnapBase { get { return ActiveLayOut.ActiveSnapBase; } set { ActiveLayOut.ActiveSnapBase = value; } }
        public vdRender.VdConstSnapIso SnapIso { get { return ActiveLayOut.ActiveSnapIso; } set { ActiveLayOut.ActiveSnapIso = value; } }
        public bool SnapMode { get { return ActiveLayOut.ActiveSnapMode; } set { ActiveLayOut.ActiveSnapMode = value; } }
        public vdRender.SnapModeFlags SnapModeAffect { get { return ActiveLayOut.ActiveSnapModeAffect; } set { ActiveLayOut.ActiveSnapModeAffect = value; } }
        public double SnapSpaceX { get { return ActiveLayOut.ActiveSnapSpaceX; } set { ActiveLayOut.ActiveSnapSpaceX = value; } }
        public double SnapSpaceY { get { return ActiveLayOut.ActiveSnapSpaceY; } set { ActiveLayOut.ActiveSnapSpaceY = value; } }
        public vdRender.VdConstSnapStyle SnapStyle { get { return ActiveLayOut.ActiveSnapStyle; } set { ActiveLayOut.ActiveSnapStyle = value; } }

        public void RaisePolaTrackToolTip(gPoint referencePoint, gPoint currentPoint, ref string tooltipText, ref bool cancel)
        {
            if (OnPolarTrackToolTip != null) OnPolarTrackToolTip(this, referencePoint, currentPoint, ref tooltipText, ref cancel);
        }

        /// <summary>Zooms the active layout to the extents of its figures.</summary>
        public void ZoomExtents()
        {
            ActiveRenderingView.ZoomExtents();
        }

        public void ZoomWindow(gPoint p1, gPoint p2)
        {
            ActiveRenderingView.ZoomWindow(p1, p2);
        }

        public Box Limits
        {
            get { return mLimits; }
            // A null value is ignored and the limits keep their old box; otherwise a new Box is
            // made from value.
            set { if (value != null) mLimits = new Box(value); }
        }
        #endregion

        #region actions of the active layout
        /// <summary>While set, FilterActionPoint is not raised (grips being moved).</summary>
        internal bool mbFreezeFilterActionPoint = false;

        public delegate void FilterActionPointEventHandler(object sender, object action, ref gPoint pt);
        public event FilterActionPointEventHandler FilterActionPoint;

        /// <summary>Lets a handler change the point of the action (its current point, in world coordinates).</summary>
        internal void RaiseFilterActionPoint(BaseAction action)
        {
            // Nothing is raised while grips are moved, when no handler is attached, or when there
            // is no action.
            if (mbFreezeFilterActionPoint || FilterActionPoint == null || action == null) return;
            gPoint pt = action.MouseLocation;
            FilterActionPoint(this, action, ref pt);
            // A handler that sets the point to null leaves the action's point as it was.
            if (pt != null) action.MouseLocation = pt;
        }

        /// <summary>The render the figures are drawn with by the actions (pixel size, curve resolution).</summary>
        [Browsable(false)]
        public vdRender ActivePureDrawEntities
        {
            get { return ActiveRender; }
        }

        /// <summary>True while the document keeps the actions from running.</summary>
        [Browsable(false)]
        public bool FreezeActions
        {
            get { return IsActionsFrozen; }
            set
            {
                // The top entry is replaced rather than pushed, so the stack depth doesn't change;
                // on an empty stack the first entry is pushed.
                if (mFreezeActionsStack.Count > 0) mFreezeActionsStack.Pop();
                mFreezeActionsStack.Push(value);
            }
        }

        /// <summary>Gives the render of an action the section clips of the active view.</summary>
        internal void ActionApplySectionAndLights(vdRender render)
        {
            if (render == null) return;
            // Only section clips are applied, and only when at least one is on.
            vdSectionClips clips = ActiveLayOut.AppliedSections();
            if (clips.Count > 0) render.ApplySectionClips(clips);
        }

        /// <summary>Moves the view of the active layout by dx, dy drawing units (and redraws it when redraw).</summary>
        public void ScrollActiveActionRenderView(double dx, double dy, bool redraw)
        {
            // RaiseOnScroll may change dx and dy through ref, or cancel the scroll; when it
            // cancels, the view doesn't move and nothing is redrawn.
            if (RaiseOnScroll(ActiveLayOut.ActiveRender, ref dx, ref dy)) return;
            IvdRenderingView view = ActiveRenderingView;
            gPoint c = view.ViewCenter;
            // Only x and y move: a centre of (10, 5, 3) with dx = 2 and dy = -1 becomes (12, 4,
            // 3).
            view.ViewCenter = new gPoint(c.x + dx, c.y + dy, c.z);
            if (redraw) Redraw(false);
        }

        /// <summary>The cursor position in the user coordinate system of the active layout.</summary>
        public gPoint CCS_CursorPos()
        {
            return ActiveLayOut.CCS_CursorPos();
        }

        /// <summary>The figures of the active layout under the pixel (null when none).</summary>
        public vdEntities Select3d(Point pixel, int pickSize)
        {
            // GetEntityFromPoint gives at most one figure, so the result holds one item or is
            // null.
            vdFigure fig = ActiveLayOut.GetEntityFromPoint(pixel, pickSize, false);
            if (fig == null) return null;
            vdEntities ret = new vdEntities();
            ret.AddItem(fig);
            return ret;
        }

        public void ZoomAll() { ActiveRenderingView.ZoomAll(); }
        public void ZoomScale(double scalefactor) { ActiveRenderingView.ZoomScale(scalefactor); }
        public bool ZoomPrevious() { return ActiveLayOut.ZoomPrevious(); }

        /// <summary>True when Open reads the file's format (.vdml, .vdcl, .dxf through the DXF reader, .ifc through the IFC manager, or a format a handler of OnIsValidOpenFormat accepts).</summary>
        public bool IsvalidOpenFormat(string fileName)
        {
            // .vdml, .vdcl, .dxf and the IFC extensions are accepted without asking; only other
            // extensions reach OnIsValidOpenFormat, where success starts as false.
            if (IsVdmlFile(fileName) || MiviTro.Serialize.Activator.IsExtensionOf(fileName, ".dxf") || MiviTro.Professional.Utilities.Reflections.IsSupportedIFCExtension(fileName)) return true;
            bool success = false;
            // Path.GetExtension gives the extension with its dot, such as ".dwg".
            if (OnIsValidOpenFormat != null) OnIsValidOpenFormat(this, Path.GetExtension(fileName), ref success);
            return success;
        }

        /// <summary>Reads the drawing copied on the clipboard; false when there is none.</summary>
        public bool LoadFromClipboard()
        {
            IDataObject data = Clipboard.GetDataObject();
            if (data == null) return false;
            MemoryStream ms = null;
            // The byte-array format is checked first, and the stream format only when it is
            // absent; data of another type gives null and so false.
            if (data.GetDataPresent(ClipboardVDMLBytesFormat)) ms = new MemoryStream((byte[])data.GetData(ClipboardVDMLBytesFormat));
            else if (data.GetDataPresent(ClipboardVDMLFormat)) ms = data.GetData(ClipboardVDMLFormat) as MemoryStream;
            if (ms == null) return false;
            // The bytes are read as an uncompressed .vdml stream.
            return LoadFromMemory(ms);
        }

        /// <summary>The file of the installed TrueType font (null when not found); the fonts folder when folder is null.</summary>
        public static string GetTTFFileName(string TTFFontName, string folder)
        {
            if (string.IsNullOrEmpty(TTFFontName)) return null;
            // A null folder means the system fonts folder; a missing folder gives null.
            string dir = folder ?? Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
            // The pattern matches extensions such as .ttf and .ttc. Each file is opened through
            // GetTTFFontName until one's family name equals TTFFontName, ignoring case, so the
            // first match in the folder listing wins and a miss opens every font file.
            foreach (string f in Directory.GetFiles(dir, "*.tt?"))
            {
                if (string.Equals(GetTTFFontName(f, dir), TTFFontName, StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }

        /// <summary>The family name of the TrueType font file (null when it can't be read).</summary>
        public static string GetTTFFontName(string TTFFileName, string folder)
        {
            if (string.IsNullOrEmpty(TTFFileName)) return null;
            // A relative name is looked for inside folder; a rooted name, or any name when folder
            // is null, is used as it is.
            string file = (folder != null && !Path.IsPathRooted(TTFFileName)) ? Path.Combine(folder, TTFFileName) : TTFFileName;
            if (!File.Exists(file)) return null;
            try
            {
                using (System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection())
                {
                    pfc.AddFontFile(file);
                    // Only the first family of the file is compared; a file that can't be loaded
                    // gives null through the catch.
                    return pfc.Families.Length > 0 ? pfc.Families[0].Name : null;
                }
            }
            catch (Exception) { return null; }
        }
        #endregion

        #region plain settings
        public vdMText.LineSpaceFlag ActiveMTextLineSpacing { get { return mActiveMTextLineSpacing; } set { mActiveMTextLineSpacing = value; } }
        public double ActiveMTextLineSpacingFactor { get { return mActiveMTextLineSpacingFactor; } set { mActiveMTextLineSpacingFactor = value; } }
        /// <summary>
        /// A null point is stored as new gPoint(), so the getter never returns null; LastPoint does
        /// the same.
        /// </summary>
        public gPoint BasePoint { get { return mBasePoint; } set { mBasePoint = value ?? new gPoint(); } }
        /// <summary>The last point the user picked (world).</summary>
        public gPoint LastPoint { get { return mLastPoint; } set { mLastPoint = value ?? new gPoint(); } }
        public bool BhatchAutoDetectTexts { get { return mBhatchAutoDetectTexts; } set { mBhatchAutoDetectTexts = value; } }
        public bool ExplodeCustomObjectsOnSave { get { return mExplodeCustomObjectsOnSave; } set { mExplodeCustomObjectsOnSave = value; } }
        public bool EnableDimTextHeightOverride { get { return mEnableDimTextHeightOverride; } set { mEnableDimTextHeightOverride = value; } }
        public ExtraGripsEnum ExtraGrips { get { return mExtraGrips; } set { mExtraGrips = value; } }
        public GroupGripsEnum GroupGrips { get { return mGroupGrips; } set { mGroupGrips = value; } }
        public double MouseElevation { get { return mMouseElevation; } set { mMouseElevation = value; } }
        public ProjectionTrimExtendEnum ProjectionTrimExtend { get { return mProjectionTrimExtend; } set { mProjectionTrimExtend = value; } }
        public ShareListsEnum ShareLists { get { return mShareLists; } set { mShareLists = value; } }
        /// <summary>
        /// null is stored as an empty string.
        /// </summary>
        public string ToolTipText { get { return mToolTipText; } set { mToolTipText = value ?? ""; } }
        [Browsable(false)]
        public IvdDocumentComInterops ComInterops
        {
            get
            {
                // Created on first read and kept for the life of the document.
                if (mComInterops == null) mComInterops = new MiviTro.Professional.Utilities.vdDocumentComInterops(this);
                return mComInterops;
            }
        }
        IvdDocumentComInterops mComInterops;

        ToolTip mToolTip;
        /// <summary>Shows ToolTipText at the cursor over the active control (or hides it).</summary>
        public void ShowToolTip(bool bShow)
        {
            // Nothing happens with no model, with tool tips turned off, or without a live control.
            if (mModel == null || !EnableToolTips) return;
            System.Windows.Forms.Control c = ActionControl;
            if (c == null || c.IsDisposed) return;
            // One ToolTip is made on first use and reused after that.
            if (mToolTip == null) mToolTip = new ToolTip();
            // Asking to show an empty text hides the tip instead.
            if (!bShow || string.IsNullOrEmpty(ToolTipText))
            {
                mToolTip.Hide(c);
                return;
            }
            Point p = c.PointToClient(Cursor.Position);
            // The tip sits 16 pixels to the right of and below the cursor, in the control's client
            // coordinates.
            mToolTip.Show(ToolTipText, c, p.X + 16, p.Y + 16);
        }

        /// <summary>Gives the string to the running action of the active layout (as typed by the user); false when no action takes it.</summary>
        public bool SendCommandActionString(string String)
        {
            if (String == null || mModel == null) return false;
            BaseAction act = ActiveLayOut.OverAllActiveAction;
            if (act == null) return false;
            // The action's type name goes to ActionParse; a cancelling handler makes this return
            // false before the action sees the text.
            if (RaiseActionParse(act.GetType().Name, String)) return false;
            // The action parses the text in the user coordinate system of the active layout, with
            // the document's linear and angular units (lunits, aunits).
            return act.Parse(String, User2WorldMatrix, lunits, aunits);
        }

        public void ActionDrawFigure(vdFigure fig)
        {
            if (fig == null || mModel == null) return;
            ActiveLayOut.Invalidate();
        }

        /// <summary>Draws the figures of entities over the view until the user types, presses Enter or Escape, or right-clicks (ActionDrawScreenSelection).</summary>
        public void DrawScreenTemporary(vdSelection entities)
        {
            if (mModel == null) return;
            MiviTro.Professional.ActionUtility.ActionDrawScreenSelection action = new MiviTro.Professional.ActionUtility.ActionDrawScreenSelection(entities, ActiveLayOut);
            // The action is added and the layout invalidated so the figures appear, and then the
            // call blocks in ActionWaitToFinish until the action ends. The true argument removes
            // the action afterwards if it is still on the layout.
            ActionAdd(action);
            ActiveLayOut.Invalidate();
            ActionWaitToFinish(action, true);
        }

        public vdSelection GetGripSelection()
        {
            return ActiveLayOut.GetGripSelection();
        }

        /// <summary>The figure of the grip selection whose grip is at the view point (within the grip size); index is the grip's index, -1 when none.</summary>
        public vdFigure GetGripFromPoint(gPoint ptViewCS, ref int index)
        {
            index = -1;
            if (ptViewCS == null || mModel == null) return null;
            vdSelection grips = GetGripSelection();
            if (grips == null) return null;
            IvdRenderingView view = ActiveRenderingView;
            // The tolerance is in view units: the pixel size times the grip size, with a grip size
            // of at least one. With a pixel size of 0.01 and a grip size of 5 it is 0.05, so a
            // grip at view (1.03, 2.0) matches the point (1.0, 2.0).
            double tol = view.Render.PixelSize * Math.Max(GlobalRenderProperties.GripSize, 1);
            Matrix w2v = view.World2ViewMatrix;
            foreach (vdFigure fig in grips)
            {
                gPoints pts = fig.GetGripPoints();
                if (pts == null) continue;
                for (int i = 0; i < pts.Count; i++)
                {
                    // Grip points are in world coordinates, so they are taken to the view before
                    // comparing; the test is a square, checked per axis.
                    gPoint v = w2v.Transform(pts[i]);
                    if (Math.Abs(v.x - ptViewCS.x) <= tol && Math.Abs(v.y - ptViewCS.y) <= tol)
                    {
                        // The first figure and grip that match win; later ones aren't checked.
                        index = i;
                        return fig;
                    }
                }
            }
            return null;
        }

        public string GetEnvironmentVariable(string variable)
        {
            return Environment.GetEnvironmentVariable(variable);
        }

        public void SetXrefLayerProperties(string XrefBlockAndlayerName, bool isfrozen, bool isOn, bool islock, vdLineType linetype, vdColor pencolor, VdConstLineWeight lineweight)
        {
            vdLayer layer = Layers.FindName(XrefBlockAndlayerName);
            // A name that no layer has leaves everything unchanged.
            if (layer == null) return;
            layer.Frozen = isfrozen;
            layer.On = isOn;
            layer.Lock = islock;
            // A null linetype or colour keeps the layer's own; the line weight is always set.
            if (linetype != null) layer.LineType = linetype;
            if (pencolor != null) layer.PenColor = pencolor;
            layer.LineWeight = lineweight;
        }

        public void ReloadExternalReferences()
        {
            // Only flags the references for reloading; nothing is read here.
            NeedXrefReload = true;
        }

        /// <summary>Loads the drawing filename as an external reference block and adds an insert of it at insertionpoint (to the model when no collection is given); null when it can't be loaded.</summary>
        public vdInsert XrefAttach(string filename, gPoint insertionpoint, vdEntities EntitiesCollectionToAdd)
        {
            if (string.IsNullOrEmpty(filename)) return null;
            vdDocument xref = ExternalReferences.Add(filename, false);
            // ExternalReferences.Add loads the file; a null from it gives null here.
            if (xref == null) return null;
            // The block is named after the file without its folder or extension: "C:\x\site.vdml"
            // gives "site". An existing block of that name is reused as it is, keeping its own
            // ExternalReferencePath.
            string name = Path.GetFileNameWithoutExtension(filename);
            vdBlock block = Blocks.FindName(name);
            if (block == null)
            {
                block = Blocks.Add(name);
                block.ExternalReferencePath = filename;
            }
            // The insert has rotation 0 and scale 1 on each axis. A null point means the origin,
            // and a null collection means the model's entities.
            vdInsert ins = new vdInsert(this, block, insertionpoint ?? new gPoint(), 0.0, 1.0, 1.0, 1.0);
            (EntitiesCollectionToAdd ?? Model.Entities).AddItem(ins);
            // Update runs before Invalidate, so the insert is computed before it is redrawn.
            ins.Update();
            ins.Invalidate();
            return ins;
        }

        /// <summary>The section clips that are on in the active layout.</summary>
        public vdSectionClips GetActiveSections()
        {
            return ActiveLayOut.AppliedSections();
        }

        /// <summary>
        /// The visible edges of the model seen from ViewOrigin + VisibleDirection towards ViewOrigin (turned by twistAngle), as segments
        /// of that view: the primitives of PrimitivesExport with their hidden lines removed at GlobalRenderProperties.Model2dProjectionSize.
        /// </summary>
        public MiviTro.Geometry.linesegments GetModel2dProjection(gPoint ViewOrigin, Vector VisibleDirection, double twistAngle)
        {
            // The model's 3D primitives are exported with no extra draw flags.
            PrimitivesExport.RenderProperties model = PrimitivesExport.Export3d(this, RenderFormats.PrimitiveRender3d.DrawFlags.NONE);
            // The camera sits at ViewOrigin plus VisibleDirection and looks back at ViewOrigin, so
            // the direction points from the target towards the viewer.
            gPoint camera = ViewOrigin + (gPoint)VisibleDirection;
            // the view, a square about ViewOrigin, holds the extents of the model
            Matrix w2v = new Matrix();
            w2v.SetLookAt(camera, ViewOrigin, twistAngle);
            Box extents = new Box(model.Primitives.extents);
            extents.TransformBy(w2v);
            // The view is a square centred on ViewOrigin, twice the largest absolute x or y of the
            // extents in view coordinates: x from -3 to 5 and y from -1 to 2 give 2 * 5 = 10.
            double size = 2.0 * Math.Max(Math.Max(Math.Abs(extents.Min.x), Math.Abs(extents.Max.x)), Math.Max(Math.Abs(extents.Min.y), Math.Abs(extents.Max.y)));
            // Empty extents, or a size that isn't positive (NaN included), give no segments.
            if (extents.IsEmpty || !(size > 0.0)) return new MiviTro.Geometry.linesegments();
            PrimitivesExport.RenderProperties view = new PrimitivesExport.RenderProperties(model.Primitives, false, model.FocalLength, model.LensAngle, size, 1.0, twistAngle, camera, ViewOrigin);
            // The document's render properties go to the view, so hidden lines are removed at
            // their Model2dProjectionSize.
            view.mglobalRenderProperties = GlobalRenderProperties;
            return view.GetRenderingLineSegments(true, false, false, MeterProgress);
        }

        public bool ExportScript(string filename, object lics, object parameters)
        {
            return false;
        }

        /// <summary>Writes one PDF page a printer (through RenderFormats.PrinterRender).</summary>
        public bool ExportMultiPagePDF(vdPrintArray printers, string filename)
        {
            // A null or empty printer list writes nothing and returns false.
            if (printers == null || printers.Count == 0) return false;
            vdPrint[] arr = new vdPrint[printers.Count];
            for (int i = 0; i < arr.Length; i++) arr[i] = printers[i];
            // The pages come out as PDF/A when the file properties ask for it.
            bool pdfA = (FileProperties.PDFExportProperties & vdFileProperties.PDFExportPropertiesFlags.ExportAs_PDF_A) != 0;
            return RenderFormats.PrinterRender.ExportMultiPagePDF(new RenderFormats.PdfRender(pdfA, true), this, arr, filename);
        }

        /// <summary>ExportDistributionFiles; the image files of the drawing keep their own format (imageType is not used).</summary>
        public void ExportDistributionFiles(ref StringArray retFiles, string FolderName, string FileExtension, string version, RasterImageType imageType, bool OverWriteExisting)
        {
            ExportDistributionFiles(ref retFiles, FolderName, FileExtension, version, OverWriteExisting);
        }

        /// <summary>Writes the drawing and its external references (.vdml/.vdcl, FileExtension) into FolderName; retFiles gets the files written.</summary>
        public void ExportDistributionFiles(ref StringArray retFiles, string FolderName, string FileExtension, string version, bool OverWriteExisting)
        {
            // retFiles is created when null, so callers can pass null and read the list back; the
            // same list travels through the recursive calls.
            if (retFiles == null) retFiles = new StringArray();
            if (string.IsNullOrEmpty(FolderName)) return;
            // A missing extension means .vdml, and one without a dot gets a dot: "vdcl" becomes
            // ".vdcl".
            string ext = string.IsNullOrEmpty(FileExtension) ? ".vdml" : (FileExtension.StartsWith(".") ? FileExtension : "." + FileExtension);
            // Only .vdml and .vdcl pass; any other extension raises GenericError and nothing is
            // written.
            if (!IsVdmlFile("x" + ext)) { RaiseGenericError("ExportDistributionFiles", "Unknown file format: " + ext); return; }
            Directory.CreateDirectory(FolderName);
            // A drawing that was never saved is written as "drawing" plus the extension.
            string name = string.IsNullOrEmpty(mFileName) ? "drawing" : Path.GetFileNameWithoutExtension(mFileName);
            string target = Path.Combine(FolderName, name + ext);
            // A target already in the list is skipped, which ends the recursion when external
            // references lead back to a file already written.
            if (retFiles.Contains(target)) return;
            // An existing file is kept unless OverWriteExisting is set, but its path is still
            // added to the list.
            if (OverWriteExisting || !File.Exists(target))
            {
                // A version sets FileProperties.ExternalFileVersion of this document, and it stays
                // set after the export.
                if (!string.IsNullOrEmpty(version)) FileProperties.ExternalFileVersion = version;
                using (Serializer serializer = new Serializer(target)) WriteTo(serializer);
            }
            retFiles.AddItem(target);
            List<string> extras = new List<string>();
            if (mXrefs != null)
            {
                foreach (vdDocument xref in mXrefs)
                {
                    // The files each external reference adds are collected from where the list
                    // stood before its call, so OnExportedExtraFiles gets only those and not the
                    // main drawing.
                    int before = retFiles.Count;
                    xref.ExportDistributionFiles(ref retFiles, FolderName, FileExtension, version, OverWriteExisting);
                    for (int i = before; i < retFiles.Count; i++) extras.Add(retFiles[i]);
                }
            }
            if (OnExportedExtraFiles != null && extras.Count > 0) OnExportedExtraFiles(this, target, extras.ToArray());
        }

        /// <summary>
        /// Compares the figures of the models through vdFigureComparer.GetDifferences2: a figure whose content
        /// the other drawing also holds is common, one paired by type and handle with other content modified,
        /// one with no pair exclusive, one whose compare hash is 0 incomparable. NumberofDiffs is its count,
        /// -1 when the models can't be compared.
        /// </summary>
        public IvdCompareResults Compare(vdDocument with)
        {
            vdCompareResults res = new vdCompareResults();
            // Without a drawing to compare with, the empty result is returned as it is.
            if (with == null) return res;
            ObjectCompareStatus[] flags1, flags2;
            // GetDifferences2 compares the model entities only. A negative count means the models
            // couldn't be compared, and then the lists stay empty.
            res.mNumberofDiffs = vdFigureComparer.GetDifferences2(Model.Entities, with.Model.Entities, MeterProgress, out flags1, out flags2);
            if (res.mNumberofDiffs < 0) return res;
            AddCompareResults(flags1, res.mDrawing1Common, res.mDrawing1Modified, res.mDrawing1Exclusive, res.mDrawing1Incomparable);
            AddCompareResults(flags2, res.mDrawing2Common, res.mDrawing2Modified, res.mDrawing2Exclusive, res.mDrawing2Incomparable);
            return res;
        }

        static void AddCompareResults(ObjectCompareStatus[] flags, vdSelection common, vdSelection modified, vdSelection exclusive, vdSelection incomparable)
        {
            foreach (ObjectCompareStatus flag in flags)
            {
                // Entries marked deleted are skipped.
                if (flag.IsDeleted) continue;
                vdFigure fig = (vdFigure)flag.sourceobject;
                switch (flag.mStatus)
                {
                    case ObjectCompareStatus.CompareStatusFlags.Same: common.AddItem(fig); break;
                    case ObjectCompareStatus.CompareStatusFlags.Different: modified.AddItem(fig); break;
                    case ObjectCompareStatus.CompareStatusFlags.Incomparable: incomparable.AddItem(fig); break;
                    // Any status other than Same, Different and Incomparable counts as exclusive.
                    default: exclusive.AddItem(fig); break;
                }
            }
        }

        public int Purge()
        {
            int count = 0;
            vdLayers layers = new vdLayers(); vdBlocks blocks = new vdBlocks(); vdDimstyles dimstyles = new vdDimstyles();
            vdLineTypes linetypes = new vdLineTypes(); vdTextstyles textstyles = new vdTextstyles(); vdImages images = new vdImages();
            vdHatchPatterns patterns = new vdHatchPatterns();
            // Finds the unused tables, counts them and then marks them deleted. The count is taken
            // before deletion and is what Purge returns; the deleted tables stay in their
            // collections with Deleted set.
            GetUnUsedTables(layers, blocks, dimstyles, linetypes, textstyles, images, patterns);
            count = layers.Count + blocks.Count + dimstyles.Count + linetypes.Count + textstyles.Count + images.Count + patterns.Count;
            DeleteUnusedTables(layers, blocks, dimstyles, linetypes, textstyles, images, patterns);
            return count;
        }

        public void GarbageCollector()
        {
            // Deleted figures are removed first, so the collection that follows can reclaim them.
            ClearEraseItems();
            GC.Collect();
        }

        /// <summary>Removes the deleted figures of the model and the layouts.</summary>
        public void ClearEraseItems()
        {
            // The deleted figures of the model and of each layout are cleared; block entities
            // aren't touched.
            if (mModel != null) mModel.Entities.ClearEraseItems();
            if (mLayOuts != null)
                foreach (vdLayout l in mLayOuts) l.Entities.ClearEraseItems();
        }
        #endregion

        #region primaries and tables
        /// <summary>The tables and figures of the document (and the figures of blocks and layouts).</summary>
        public vdPrimariesList GetPrimaries(bool ignoreDeleted)
        {
            vdPrimariesList list = new vdPrimariesList();
            // Tables come first, then the figures of the model, of each layout and of each block;
            // groups, views and named UCSs are not listed.
            foreach (System.Collections.IEnumerable coll in new System.Collections.IEnumerable[] { Layers, LineTypes, TextStyles, DimStyles, Blocks, Images, HatchPatterns, MultilineStyles, LayOuts, Lights })
            {
                foreach (object o in coll)
                {
                    vdPrimary p = o as vdPrimary;
                    // Items that aren't a vdPrimary are skipped; with ignoreDeleted, deleted ones
                    // are skipped too.
                    if (p == null || (ignoreDeleted && p.Deleted)) continue;
                    list.AddItem(p);
                }
            }
            List<vdEntities> entities = new List<vdEntities>();
            entities.Add(Model.Entities);
            foreach (vdLayout l in LayOuts) entities.Add(l.Entities);
            foreach (vdBlock b in Blocks) entities.Add(b.Entities);
            foreach (vdEntities ents in entities)
            {
                foreach (vdFigure f in ents)
                {
                    if (ignoreDeleted && f.Deleted) continue;
                    list.AddItem(f);
                }
            }
            return list;
        }

        /// <summary>True when a figure of the drawing uses obj (a layer, linetype, style, block, image or pattern).</summary>
        public bool IsTableObjectDependOn(vdPrimary obj)
        {
            if (obj == null) return false;
            // All the collections are null, so GetUsedTables adds no active tables; only the
            // search for obj sets IsObjectFound.
            vdTableDependeciesArgs args = new vdTableDependeciesArgs(null, null, null, null, null, null, null, obj, false);
            GetUsedTables(args);
            return args.IsObjectFound;
        }

        /// <summary>True when a figure (or, with checkActive, an active setting) uses obj.</summary>
        internal bool InternalIsTableObjectDependOn(vdPrimary obj, bool checkActive)
        {
            if (obj == null) return false;
            // With checkActive, the active layer, linetype, text style, dimension style and
            // multiline style count as used without a search.
            if (checkActive && (obj == mActiveLayer || obj == mActiveLineType || obj == mActiveTextStyle || obj == mActiveDimStyle || obj == mActiveMLineStyle)) return true;
            vdTableDependeciesArgs args = new vdTableDependeciesArgs(null, null, null, null, null, null, null, obj, false);
            Model.Entities.GetTableDependecies(args);
            // The search stops at the first layout or block where obj is found, skipping the rest
            // of the walk.
            if (!args.IsObjectFound) foreach (vdLayout l in LayOuts) { l.Entities.GetTableDependecies(args); if (args.IsObjectFound) break; }
            // A block isn't searched when it is obj itself, so a block can't count as using
            // itself.
            if (!args.IsObjectFound) foreach (vdBlock b in Blocks) { if (b == obj) continue; b.GetTableDependecies(args); if (args.IsObjectFound) break; }
            return args.IsObjectFound;
        }

        public void GetUsedTables(vdTableDependeciesArgs tableArgs)
        {
            // The active layer, linetype, text style and dimension style always count as used, so
            // GetUnUsedTables and Purge never remove them; each is added only when its collection
            // is given.
            if (tableArgs.Layers != null && ActiveLayer != null) tableArgs.Layers.AddItem(ActiveLayer);
            if (tableArgs.LineTypes != null && ActiveLineType != null) tableArgs.LineTypes.AddItem(ActiveLineType);
            if (tableArgs.TextStyles != null && ActiveTextStyle != null) tableArgs.TextStyles.AddItem(ActiveTextStyle);
            if (tableArgs.DimStyles != null && ActiveDimStyle != null) tableArgs.DimStyles.AddItem(ActiveDimStyle);
            Model.Entities.GetTableDependecies(tableArgs);
            foreach (vdLayout l in LayOuts) l.Entities.GetTableDependecies(tableArgs);
            foreach (vdBlock b in Blocks) b.GetTableDependecies(tableArgs);
        }

        public void GetUsedTables(vdLayers layers, vdBlocks blocks, vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles, vdImages images, vdHatchPatterns hatchpatterns)
        {
            GetUsedTables(new vdTableDependeciesArgs(layers, blocks, dimstyles, linetypes, textstyles, images, hatchpatterns, null, false));
        }

        public void GetUnUsedTables(vdTableDependeciesArgs tableArgs)
        {
            GetUnUsedTables(tableArgs.Layers, tableArgs.Blocks, tableArgs.DimStyles, tableArgs.LineTypes, tableArgs.TextStyles, tableArgs.ImageDefs, tableArgs.HatchPatterns);
        }

        /// <summary>Fills the collections given with the tables that nothing uses (the default tables are kept).</summary>
        public void GetUnUsedTables(vdLayers layers, vdBlocks blocks, vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles, vdImages images, vdHatchPatterns hatchpatterns)
        {
            vdLayers ul = new vdLayers(); vdBlocks ub = new vdBlocks(); vdDimstyles ud = new vdDimstyles(); vdLineTypes ut = new vdLineTypes();
            vdTextstyles us = new vdTextstyles(); vdImages ui = new vdImages(); vdHatchPatterns up = new vdHatchPatterns();
            // The used tables are gathered into scratch collections, and then each live table that
            // isn't among them is listed as unused.
            GetUsedTables(ul, ub, ud, ut, us, ui, up);
            // Default layers, linetypes and hatch patterns (IsDefault) and the Standard dimension
            // and text styles are never listed; blocks and images have no such exception.
            if (layers != null) foreach (vdLayer o in Layers) if (!o.Deleted && !ul.FindItem(o) && !Layers.IsDefault(o)) layers.AddItem(o);
            if (blocks != null) foreach (vdBlock o in Blocks) if (!o.Deleted && !ub.FindItem(o)) blocks.AddItem(o);
            if (dimstyles != null) foreach (vdDimstyle o in DimStyles) if (!o.Deleted && !ud.FindItem(o) && o != DimStyles.Standard) dimstyles.AddItem(o);
            if (linetypes != null) foreach (vdLineType o in LineTypes) if (!o.Deleted && !ut.FindItem(o) && !LineTypes.IsDefault(o)) linetypes.AddItem(o);
            if (textstyles != null) foreach (vdTextstyle o in TextStyles) if (!o.Deleted && !us.FindItem(o) && o != TextStyles.Standard) textstyles.AddItem(o);
            if (images != null) foreach (vdImageDef o in Images) if (!o.Deleted && !ui.FindItem(o)) images.AddItem(o);
            if (hatchpatterns != null) foreach (vdHatchPattern o in HatchPatterns) if (!o.Deleted && !up.FindItem(o) && !HatchPatterns.IsDefault(o)) hatchpatterns.AddItem(o);
        }

        /// <summary>Marks deleted the tables given.</summary>
        public void DeleteUnusedTables(vdLayers layers, vdBlocks blocks, vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles, vdImages images, vdHatchPatterns hatchpatterns)
        {
            // Null collections are skipped; items are only marked Deleted and stay where they are.
            foreach (System.Collections.IEnumerable coll in new System.Collections.IEnumerable[] { layers, blocks, dimstyles, linetypes, textstyles, images, hatchpatterns })
            {
                if (coll == null) continue;
                foreach (object o in coll)
                {
                    vdPrimary p = o as vdPrimary;
                    if (p != null) p.Deleted = true;
                }
            }
        }

        /// <summary>
        /// Each of these passes one collection and nulls for the rest, so only that kind of table
        /// is gathered, plus the active one of that kind where GetUsedTables adds it.
        /// </summary>
        public vdLayers GetUsedLayers() { vdLayers r = new vdLayers(); GetUsedTables(r, null, null, null, null, null, null); return r; }
        public vdBlocks GetUsedBlocks() { vdBlocks r = new vdBlocks(); GetUsedTables(null, r, null, null, null, null, null); return r; }
        public vdDimstyles GetUsedDimStyles() { vdDimstyles r = new vdDimstyles(); GetUsedTables(null, null, r, null, null, null, null); return r; }
        public vdLineTypes GetUsedLineTypes() { vdLineTypes r = new vdLineTypes(); GetUsedTables(null, null, null, r, null, null, null); return r; }
        public vdTextstyles GetUsedTextStyles() { vdTextstyles r = new vdTextstyles(); GetUsedTables(null, null, null, null, r, null, null); return r; }
        public vdImages GetUsedImages() { vdImages r = new vdImages(); GetUsedTables(null, null, null, null, null, r, null); return r; }
        public vdHatchPatterns GetUsedPatterns() { vdHatchPatterns r = new vdHatchPatterns(); GetUsedTables(null, null, null, null, null, null, r); return r; }

        public StringArray GetAllXpropertiesNames()
        {
            StringArray ret = new StringArray();
            // Names are gathered from every live primary, each name once, in the order they are
            // met; primaries with no extended properties are skipped through XPropertiesRef.
            foreach (vdPrimary p in GetPrimaries(true))
            {
                if (p.XPropertiesRef == null) continue;
                foreach (vdXProperty x in p.XProperties)
                    if (x.Name != null && !ret.Contains(x.Name)) ret.AddItem(x.Name);
            }
            return ret;
        }

        static StringArray FilesOf(string pattern)
        {
            StringArray ret = new StringArray();
            // Each folder of the support path is searched, and only file names are returned, so a
            // file found in two folders appears twice and its folder is not kept.
            foreach (string dir in MiviTro.Serialize.Activator.SupportPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir, pattern)) ret.AddItem(Path.GetFileName(f));
            }
            return ret;
        }

        public StringArray GetSHXFonts() { return FilesOf("*.shx"); }
        public StringArray GetBigSHXFonts() { return FilesOf("*.shx"); }

        public StringArray GetTTFFonts()
        {
            StringArray ret = new StringArray();
            // libgdiplus lists a family again for each of its other faces (condensed, light)
            foreach (FontFamily ff in FontFamily.Families) if (!ret.Contains(ff.Name)) ret.AddItem(ff.Name);
            return ret;
        }

        /// <summary>Finds filename beside the drawing, in the support path or through OnNoFileFind.</summary>
        public bool FindFile(string filename, out string retFileName)
        {
            // Asks OnNoFileFind and uses the cache.
            return FindFile(filename, out retFileName, true, true);
        }

        /// <summary>FindFile that asks OnNoFileFind only when raiseNoFileFind.</summary>
        public bool FindFile(string filename, bool raiseNoFileFind, out string retFileName)
        {
            return FindFile(filename, out retFileName, raiseNoFileFind, true);
        }

        /// <summary>FindFile that asks OnNoFileFind only when raiseNoFileFind, and uses the files found before only when useCache.</summary>
        public bool FindFile(string filename, out string retFileName, bool raiseNoFileFind, bool useCache)
        {
            // retFileName starts as filename, so a failed search hands back the name as it was
            // given.
            retFileName = filename;
            if (string.IsNullOrEmpty(filename)) return false;
            string found;
            // A cached path is used only if its file still exists; otherwise the search runs
            // again.
            if (useCache && mFindFiles.TryGetValue(filename, out found) && File.Exists(found)) { retFileName = found; return true; }
            // The name as given (relative names resolve against the current directory) is tried
            // first, and stored as a full path.
            if (File.Exists(filename)) { retFileName = Path.GetFullPath(filename); mFindFiles[filename] = retFileName; return true; }
            if (!string.IsNullOrEmpty(mFileName))
            {
                // Next the file name, without its folder, is looked for beside the drawing: for
                // "C:\old\tree.png" and a drawing in "D:\job\a.vdml", that is "D:\job\tree.png".
                string dir = Path.GetDirectoryName(Path.GetFullPath(mFileName));
                string f = Path.Combine(dir, Path.GetFileName(filename));
                if (File.Exists(f)) { retFileName = f; mFindFiles[filename] = f; return true; }
            }
            // Then the support path is searched, again by file name only.
            string s = MiviTro.Serialize.Activator.FindFile(Path.GetFileName(filename));
            if (!string.IsNullOrEmpty(s) && File.Exists(s)) { retFileName = s; mFindFiles[filename] = s; return true; }
            string fname = filename;
            // Last, a handler may name the file, and its answer counts only when it reports
            // success and the file exists. Every hit is cached under the name that was asked for.
            if (raiseNoFileFind && RaiseOnNoFileFind(ref fname) && File.Exists(fname)) { retFileName = fname; mFindFiles[filename] = fname; return true; }
            return false;
        }

        /// <summary>Adds the tables of document missing from this one (or replaces them when replaceExist).</summary>
        public bool MergeTables(vdDocument document, bool mergeLayouts, bool replaceExist)
        {
            // No source, or this document itself, merges nothing and returns false.
            if (document == null || document == this) return false;
            // Tables are matched by name. Without replaceExist, a name already present is left
            // alone; with it, every source table is cloned into this document and added.
            foreach (vdLayer o in document.Layers) if (replaceExist || Layers.FindName(o.Name) == null) Layers.AddItem(o.Clone(this) as vdLayer);
            foreach (vdLineType o in document.LineTypes) if (replaceExist || LineTypes.FindName(o.Name) == null) LineTypes.AddItem(o.Clone(this) as vdLineType);
            foreach (vdTextstyle o in document.TextStyles) if (replaceExist || TextStyles.FindName(o.Name) == null) TextStyles.AddItem(o.Clone(this) as vdTextstyle);
            foreach (vdDimstyle o in document.DimStyles) if (replaceExist || DimStyles.FindName(o.Name) == null) DimStyles.AddItem(o.Clone(this) as vdDimstyle);
            foreach (vdBlock o in document.Blocks) if (replaceExist || Blocks.FindName(o.Name) == null) Blocks.AddItem(o.Clone(this) as vdBlock);
            // Layouts join only with mergeLayouts; hatch patterns, images, multiline styles and
            // the other collections aren't merged.
            if (mergeLayouts)
                foreach (vdLayout o in document.LayOuts) if (replaceExist || LayOuts.FindName(o.Name) == null) LayOuts.AddItem(o.Clone(this) as vdLayout);
            return true;
        }

        /// <summary>Adds clones of the figures of the selection to the active layout.</summary>
        public bool MergeSelection(vdSelection set)
        {
            if (set == null) return false;
            foreach (vdFigure fig in set)
            {
                // A figure from another document first brings that document's missing tables
                // (matched by name, layouts excluded); it is then cloned into this document and
                // added to the active layout.
                if (fig.Document != this) MergeTables(fig.Document, false, false);
                vdFigure clone = fig.Clone(this) as vdFigure;
                if (clone != null) ActiveLayOut.Entities.AddItem(clone);
            }
            return true;
        }

        /// <summary>A new document holding clones of the figures of the selection.</summary>
        public vdDocument CreateFromSelection(vdSelection set)
        {
            // The new document is made with true and initialized only if that left it
            // uninitialized; the tables of this document that are missing there are merged before
            // the figures.
            vdDocument doc = new vdDocument(true);
            if (!doc.Initialized) doc.Init();
            doc.MergeTables(this, false, false);
            doc.MergeSelection(set);
            return doc;
        }
        #endregion

        #region file dialogs
        /// <summary>
        /// These short values are what GetOpenFileNameDlg takes for supportTypes and
        /// filterConditions.
        /// </summary>
        public enum supportType : short { vdml = 0, vdcl = 1, All = 2 }
        public enum filterCondition : short { AllFormats = 0, OnlyReadableFormats = 1 }

        internal void RaiseOnGetOpenFileFilterFormat(ref string openFilter)
        {
            if (OnGetOpenFileFilterFormat != null) OnGetOpenFileFilterFormat(ref openFilter);
        }

        internal void RaiseOnGetSaveFileFilterFormat(ref string saveFilter)
        {
            if (OnGetSaveFileFilterFormat != null) OnGetSaveFileFilterFormat(ref saveFilter);
        }

        /// <summary>Asks the user for a drawing to open; null when cancelled.</summary>
        public object GetOpenFileNameDlg(short supportTypes, string defaultFileName, short filterConditions)
        {
            return mOpenSaveDlg.GetOpenFileName(ActionControl, supportTypes, defaultFileName, filterConditions, "");
        }

        /// <summary>Asks the user for the file to save as; null when cancelled. savedAsType is the extension chosen.</summary>
        public string GetSaveFileNameDlg(string defaultFileName, out string savedAsType)
        {
            return mOpenSaveDlg.GetSaveFileName(ActionControl, defaultFileName, "", out savedAsType);
        }
        #endregion

        #region open and save
        /// <summary>Lets the reader create the document itself for its own element; the other types come from the document's activator.</summary>
        sealed class OpenActivator : MiviTro.Serialize.Activator
        {
            readonly vdDocument mDoc;
            readonly MiviTro.Serialize.Activator mInner;
            internal OpenActivator(vdDocument doc)
            {
                mDoc = doc;
                // The document's activator is read once, when the reader is made.
                mInner = doc.Activator;
            }
            public override Type GeTypeFromString(string typeName)
            {
                // The element named "vdDocument" maps to this class; other names go to the
                // document's activator, then to the base when that one knows none.
                if (typeName == "vdDocument") return typeof(vdDocument);
                return mInner.GeTypeFromString(typeName) ?? base.GeTypeFromString(typeName);
            }
            public override object CreateInstance(string typeName)
            {
                // The root element returns the existing document, so the reader fills this
                // instance; ReadFrom then checks that this very object came back.
                if (typeName == "vdDocument") return mDoc;
                return mInner.CreateInstance(typeName);
            }
        }

        static bool IsVdmlFile(string fileName)
        {
            // Decided by extension only; the content isn't looked at.
            return MiviTro.Serialize.Activator.IsExtensionOf(fileName, ".vdml") || MiviTro.Serialize.Activator.IsExtensionOf(fileName, ".vdcl");
        }

        /// <summary>Writes the tables and layouts of the document.</summary>
        public override void Serialize(Serializer serializer)
        {
            // The base writes its own fields first. Each name here has a matching case in
            // DeSerialize, so a field added on one side needs the other as well.
            base.Serialize(serializer);
            serializer.Serialize(FileProperties, "FileProperties");
            serializer.Serialize(mHandleCurrent, "HandleCurrent");
            serializer.Serialize(Palette, "Palette");
            serializer.Serialize((int)mInsUnits, "InsUnits");
            serializer.Serialize(mBasePoint, "BasePoint");
            serializer.Serialize(mLineTypeScale, "LineTypeScale");
            serializer.Serialize(mPointStyleMode, "PointStyleMode");
            serializer.Serialize(mPointStyleSize, "PointStyleSize");
            serializer.Serialize(Layers, "Layers");
            serializer.Serialize(LineTypes, "LineTypes");
            serializer.Serialize(TextStyles, "TextStyles");
            serializer.Serialize(DimStyles, "DimStyles");
            serializer.Serialize(HatchPatterns, "HatchPatterns");
            serializer.Serialize(Images, "Images");
            serializer.Serialize(MultilineStyles, "MultilineStyles");
            serializer.Serialize(Blocks, "Blocks");
            serializer.Serialize(Model, "Model");
            serializer.Serialize(LayOuts, "LayOuts");
            serializer.Serialize(Lights, "Lights");
            serializer.Serialize(Groups, "Groups");
            serializer.Serialize(Views, "Views");
            serializer.Serialize(NamedUCSs, "NamedUCSs");
            serializer.Serialize(mActiveMLineStyle, "ActiveMLineStyle");
            serializer.Serialize(mActiveLayer, "ActiveLayer");
            serializer.Serialize(mActiveLineType, "ActiveLineType");
            serializer.Serialize(mActiveTextStyle, "ActiveTextStyle");
            serializer.Serialize(mActiveDimStyle, "ActiveDimStyle");
            serializer.Serialize(mActivePenColor, "ActivePenColor");
            serializer.Serialize(mActiveLineWeight, "ActiveLineWeight");
            serializer.Serialize(mLineWeight, "LineWeight");
            // The model is written as null, so on reading mActiveLayOut stays null and
            // EnsureDefaults makes the model active again.
            serializer.Serialize(mActiveLayOut == mModel ? null : mActiveLayOut, "ActiveLayOut");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields the base knows are handled there; true reports a field handled here, and an
            // unknown name returns false.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "FileProperties": if (value is vdFileProperties) mFileProperties = (vdFileProperties)value; break;
                case "HandleCurrent": mHandleCurrent = Convert.ToUInt64(value); break;
                case "Palette": if (value is vdPalette) mPalette = (vdPalette)value; break;
                case "InsUnits": mInsUnits = (InsUnitsEnum)Convert.ToInt32(value); break;
                // Goes through the property, so a missing point becomes new gPoint().
                case "BasePoint": BasePoint = value as gPoint; break;
                case "LineTypeScale": mLineTypeScale = Convert.ToDouble(value); break;
                case "PointStyleMode": mPointStyleMode = Convert.ToInt32(value); break;
                case "PointStyleSize": mPointStyleSize = Convert.ToDouble(value); break;
                // The as-casts give null for a value of another type, and the field then stays
                // null.
                case "Layers": mLayers = value as vdLayers; break;
                case "LineTypes": mLineTypes = value as vdLineTypes; break;
                case "TextStyles": mTextStyles = value as vdTextstyles; break;
                case "DimStyles": mDimStyles = value as vdDimstyles; break;
                case "HatchPatterns": mHatchPatterns = value as vdHatchPatterns; break;
                case "Images": mImages = value as vdImages; break;
                case "Blocks": mBlocks = value as vdBlocks; break;
                case "Model": mModel = value as vdLayout; break;
                case "LayOuts": mLayOuts = value as vdLayouts; break;
                case "Lights": mLights = value as vdLights; break;
                case "MultilineStyles": mMultiLineStyles = value as vdMultilineStyles; break;
                case "Groups": mGroups = value as vdGroups; break;
                case "Views": mViews = value as vdViews; break;
                case "NamedUCSs": mNamedUCSs = value as vdNamedUCSs; break;
                case "ActiveMLineStyle": mActiveMLineStyle = value as vdMultilineStyle; break;
                case "ActiveLayer": mActiveLayer = value as vdLayer; break;
                case "ActiveLineType": mActiveLineType = value as vdLineType; break;
                case "ActiveTextStyle": mActiveTextStyle = value as vdTextstyle; break;
                case "ActiveDimStyle": mActiveDimStyle = value as vdDimstyle; break;
                // The pen colour is copied into the existing object rather than replaced, so code
                // holding mActivePenColor keeps the same object.
                case "ActivePenColor": if (value is vdColor) mActivePenColor.CopyFrom((vdColor)value); break;
                case "ActiveLineWeight": mActiveLineWeight = (VdConstLineWeight)value; break;
                case "LineWeight": mLineWeight = (VdConstLineWeight)value; break;
                case "ActiveLayOut": mActiveLayOut = value as vdLayout; break;
                default: return false;
            }
            return true;
        }

        /// <summary>Attaches the objects read from a file to this document and registers their handles.</summary>
        void AfterRead()
        {
            // Runs after deserializing: the objects read from the file are attached to this
            // document before EnsureDefaults, so the defaults check finds the read tables and only
            // adds what is missing.
            if (mModel != null)
            {
                mModel.InternalSetOwner(this);
                mModel.SetDocument(this, false);
            }
            foreach (vdBaseObject coll in new vdBaseObject[] { Layers, LineTypes, TextStyles, DimStyles, Blocks, Images, HatchPatterns, MultilineStyles, LayOuts, Lights, Groups, Views, NamedUCSs })
                coll.SetDocument(this, false);
            mActivePenColor.SetDocument(this, true);
            EnsureDefaults();
            // Every primary, deleted ones included, is registered in the handle table, each as one
            // step of the meter.
            vdPrimariesList primaries = GetPrimaries(false);
            MeterProgress.start("Reading drawing", primaries.Count);
            foreach (vdPrimary p in primaries)
            {
                vdObject o = p as vdObject;
                if (o != null) AddObjectHandleToTable(o);
                MeterProgress.Progress();
            }
            MeterProgress.stop();
            // Finally, every figure of the model and of the layouts is updated.
            Update();
        }

        /// <summary>Reads the .vdml/.vdcl drawing of the reader into this (cleared) document.</summary>
        bool ReadFrom(Func<MiviTro.Serialize.Activator, DeSerializer> reader)
        {
            // The document is cleared first, raising OnBeforeDocumentClear, so a failed read
            // leaves it empty; Open and LoadFromMemory then call Init when it isn't initialized.
            ClearAll(true);
            vdDocument old = glob_ActiveDeserializedDocument;
            // Objects created while reading find this document through the thread-static field;
            // the previous value is put back in finally.
            glob_ActiveDeserializedDocument = this;
            try
            {
                // Undo is off and modify events are frozen during the read; both are popped even
                // on failure.
                UndoHistory.PushEnable(false);
                FreezeModifyEvents.Push(true);
                using (DeSerializer deserializer = reader(new OpenActivator(this)))
                {
                    // The reader gets this document's handle-table guid, the same one WriteTo
                    // gives the serializer.
                    deserializer.HandleTableGuid = mHandleTableGuid;
                    object[] objs = deserializer.Read();
                    // If the root object isn't this document the read fails; finally still
                    // restores the state, and AfterRead is skipped.
                    if (Array.IndexOf(objs, this) < 0) return false;
                }
            }
            finally
            {
                FreezeModifyEvents.Pop();
                UndoHistory.PopEnable();
                glob_ActiveDeserializedDocument = old;
            }
            // AfterRead runs outside the try, after undo and modify events are back on.
            AfterRead();
            return true;
        }

        /// <summary>Writes the document as .vdml (xml) or .vdcl (zipped xml) to the serializer; each primary written is a step of the progress meter.</summary>
        void WriteTo(Serializer serializer)
        {
            // The meter's step count is the number of live primaries.
            MeterProgress.start("Writing drawing", GetPrimaries(true).Count);
            try
            {
                serializer.HandleTableGuid = mHandleTableGuid;
                serializer.WriteBegin();
                // The root element is named "vdDocument", the name OpenActivator maps back to this
                // instance when reading.
                serializer.Serialize(this, "vdDocument");
                serializer.WriteEnd();
                serializer.Flush();
            }
            finally
            {
                // The meter is stopped even when writing throws; the exception still reaches the
                // caller.
                MeterProgress.stop();
            }
        }

        /// <summary>Opens the drawing of fileName (.vdml, .vdcl; other formats through OnLoadUnknownFileName, then the IFC and DXF readers); false (with GenericError) when it can't be read.</summary>
        public bool Open(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return false;
            string found;
            // FindFile looks beside the drawing, in the support path and through OnNoFileFind. A
            // miss raises GenericError before OnBeforeOpenDocument, so that event only comes for a
            // file that exists.
            if (!FindFile(fileName, out found))
            {
                RaiseGenericError("Open", "File not found: " + fileName);
                return false;
            }
            RaiseOnBeforeOpenDocument(this);
            bool ok = false;
            if (IsVdmlFile(found))
            {
                try
                {
                    // Read errors are reported through GenericError rather than thrown.
                    ok = ReadFrom(act => new DeSerializer(found, act));
                }
                catch (Exception ex)
                {
                    RaiseGenericError("Open", ex.Message);
                    ok = false;
                }
            }
            else
            {
                // A handler of OnLoadUnknownFileName is tried first; when none succeeds,
                // Reflections.LoadUnknownFileName is tried.
                if (OnLoadUnknownFileName != null) OnLoadUnknownFileName(this, found, out ok);
                // the IFC manager reads .ifc, the DXF reader every other format
                if (!ok) ok = MiviTro.Professional.Utilities.Reflections.LoadUnknownFileName(this, found);
            }
            if (!ok)
            {
                // After a failure the document is initialized when it isn't, so it is left usable
                // though empty, and no after-open event is raised.
                if (!Initialized) Init();
                return false;
            }
            // The found path, not the name asked for, becomes the file name, and the undo history
            // starts empty.
            mFileName = found;
            IsModified = false;
            UndoHistory.Clear();
            // Listeners hear of the active layout before OnAfterOpenDocument.
            RaiseOnActionLayoutActivated(null, ActionLayout);
            RaiseOnAfterOpenDocument(this);
            return true;
        }

        public bool TryOpen(string fileName)
        {
            // Exceptions from handlers or readers give false instead of propagating.
            try { return Open(fileName); }
            catch (Exception) { return false; }
        }

        /// <summary>Saves the drawing as fileName (.vdml, .vdcl); other extensions go to OnSaveUnknownFileName, then the IFC and DXF writers.</summary>
        public bool SaveAs(string fileName, Image PreviewImage, string version)
        {
            if (string.IsNullOrEmpty(fileName)) return false;
            bool ok = false;
            try
            {
                if (IsVdmlFile(fileName))
                {
                    // With BackupOnSave, an existing file is copied beside itself with a .bak
                    // extension, overwriting any older backup: "a.vdml" gives "a.bak".
                    if (mBackupOnSave && File.Exists(fileName)) File.Copy(fileName, Path.ChangeExtension(fileName, ".bak"), true);
                    // A version is stored in FileProperties before writing, so it goes into the
                    // file and stays on the document.
                    if (!string.IsNullOrEmpty(version)) FileProperties.ExternalFileVersion = version;
                    using (Serializer serializer = new Serializer(fileName)) WriteTo(serializer);
                    ok = true;
                }
                else
                {
                    // Other formats go to OnSaveUnknownFileName, then to
                    // Reflections.SaveUnknownFileName when no handler succeeded.
                    if (OnSaveUnknownFileName != null) OnSaveUnknownFileName(this, fileName, out ok);
                    if (!ok) ok = MiviTro.Professional.Utilities.Reflections.SaveUnknownFileName(this, fileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a handler or the backup copy, is reported
                // through GenericError and returns false.
                RaiseGenericError("SaveAs", ex.Message);
                ok = false;
            }
            if (ok)
            {
                // The file name changes and IsModified clears only when saving succeeded.
                mFileName = fileName;
                IsModified = false;
            }
            return ok;
        }

        public bool SaveAs(string fileName)
        {
            return SaveAs(fileName, null, null);
        }

        public bool SaveAs(string fileName, Image PreviewImage)
        {
            return SaveAs(fileName, PreviewImage, null);
        }

        /// <summary>The drawing as .vdml text in memory, or as a .vdcl (a zip of its .vdml) when compress.</summary>
        public MemoryStream ToStream(bool compress)
        {
            MemoryStream ms = new MemoryStream();
            // The zip entry is the drawing's name with .vdml, or "drawing.vdml" when it was never
            // saved; it is used only when compress is set.
            string entry = (string.IsNullOrEmpty(mFileName) ? "drawing" : Path.GetFileNameWithoutExtension(mFileName)) + ".vdml";
            using (Serializer serializer = compress ? new Serializer(ms, entry) : new Serializer(ms)) WriteTo(serializer);
            // Rewound so the caller reads from the start.
            ms.Position = 0;
            return ms;
        }

        public MemoryStream ToStream()
        {
            return ToStream(false);
        }

        public bool LoadFromMemory(Stream stream, bool iscompressed)
        {
            if (stream == null) return false;
            try
            {
                // a .vdcl is read from its start, also when it was just written to the stream
                if (iscompressed && stream.CanSeek) stream.Position = 0;
                return ReadFrom(act => new DeSerializer(stream, act, iscompressed));
            }
            catch (Exception ex)
            {
                RaiseGenericError("LoadFromMemory", ex.Message);
                // After a failed read the document is initialized again when needed, as in Open.
                if (!Initialized) Init();
                return false;
            }
        }

        public bool LoadFromMemory(Stream stream)
        {
            return LoadFromMemory(stream, false);
        }

        public byte[] SaveToDataBuffer(string fileTypeExtension)
        {
            // The extension may come with or without its dot: "dxf" is tested as "x.dxf" and
            // passed on as ".dxf". A null extension gives the bytes of ToStream().
            if (fileTypeExtension != null && !IsVdmlFile("x" + (fileTypeExtension.StartsWith(".") ? "" : ".") + fileTypeExtension))
            {
                // the IFC manager writes .ifc, the DXF writer every other format
                MemoryStream ms = MiviTro.Professional.Utilities.Reflections.SaveToMemoryStream(this, "." + fileTypeExtension.TrimStart('.'));
                // A null stream from the writer gives null.
                return ms == null ? null : ms.ToArray();
            }
            return ToStream().ToArray();
        }

        public bool LoadFromDataBuffer(ref byte[] bytes, int offset, int count, string fileTypeExtension)
        {
            if (bytes == null) return false;
            // Other formats are read by Reflections from a read-only stream over count bytes
            // starting at offset; a null extension goes to LoadFromMemory.
            if (fileTypeExtension != null && !IsVdmlFile("x" + (fileTypeExtension.StartsWith(".") ? "" : ".") + fileTypeExtension))
                return MiviTro.Professional.Utilities.Reflections.LoadFromStream(this, new MemoryStream(bytes, offset, count, false), "." + fileTypeExtension.TrimStart('.'));
            return LoadFromMemory(new MemoryStream(bytes, offset, count, false));
        }

        /// <summary>The file properties of a .vdml/.vdcl file, read without opening the drawing; null when there are none.</summary>
        public static vdFileProperties GetFileProperties(string fileName)
        {
            // GetFileObjectType reads the whole drawing into a temporary document and returns its
            // FileProperties.
            return GetFileObjectType(typeof(vdFileProperties), fileName) as vdFileProperties;
        }

        /// <summary>The first object of type t the file holds (or an Activator of the document's types); null when none.</summary>
        public static object GetFileObjectType(Type t, string fileName)
        {
            // Asking for the Activator type returns the activator of a fresh document without
            // touching the file.
            if (t == typeof(MiviTro.Serialize.Activator)) return new vdDocument(false).Activator;
            // Only an existing .vdml or .vdcl file is read.
            if (!IsVdmlFile(fileName) || !File.Exists(fileName)) return null;
            vdDocument doc = new vdDocument(false);
            try
            {
                // The file is read into a temporary document; a failed or throwing read gives
                // null.
                if (!doc.ReadFrom(act => new DeSerializer(fileName, act))) return null;
                if (t == typeof(vdFileProperties)) return doc.FileProperties;
                // Any other type is returned only when the document itself is of that type, such
                // as vdDocument.
                if (t.IsInstanceOfType(doc)) return doc;
            }
            catch (Exception) { }
            return null;
        }
        #endregion
    }
}
