/*
 * Declares the two COM contracts of a drawing document. IvdDocument exposes active drawing
 * settings, table collections, handle management, file and stream I/O, view transforms and input
 * behaviour. IvdDocumentEvents is the late-bound sink through which COM clients receive document
 * notifications. Many event members pass values back to the raiser through ref or out parameters,
 * such as cancel and success flags or edited strings and points. Several Raise methods on
 * IvdDocument take the same arguments as matching events. Many members name the concrete
 * vdDocument class or its nested enums, so the interface and that class have to change together.
 */
using System;
using MiviTro.Geometry;
using System.Drawing;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Generics;
using System.IO;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Actions;
using MiviTro.Serialize;
using MiviTro.Professional.UndoRedo;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.Actions;
using MiviTro.Professional.ActionUtility;
using MiviTro.Professional.ActionUtilities;
using System.Windows.Forms;
using MiviTro.Professional.Table;
using System.Xml.Xsl;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// No InterfaceType is given, so the default dual layout applies: early-bound clients rely on
    /// member order for vtable slots. Reordering or inserting members therefore breaks existing
    /// bindings, just as changing the Guid would.
    /// </summary>
    [Guid("35684147-FEB3-4DCE-90AF-9198D9D81094"), ComVisible(true)]
    public interface IvdDocument
    {
        vdLayout ActionLayout { get; }
        vdDimstyle ActiveDimStyle { get; set; }
        vdHatchProperties ActiveHatchProperties { get; set; }
        double ActiveThickness { get; set; }
        vdLayer ActiveLayer { get; set; }
        vdLayout ActiveLayOut { get; set; }
        vdLineType ActiveLineType { get; set; }
        VdConstLineWeight ActiveLineWeight { get; set; }
        vdColor ActivePenColor { get; set; }
        double ActivePenWidth { get; set; }
        VdConstHorJust ActiveTextHorJustify { get; set; }
        vdTextstyle ActiveTextStyle { get; set; }
        VdConstVerJust ActiveTextVerJustify { get; set; }
        void AddObjectHandleToTable(vdObject obj);
        double AngBase { get; set; }
        VdConstAngDir Angdir { get; set; }
        gPoint BasePoint { get; set; }
        vdBlocks Blocks { get; }
        void ClearAll();
        void GarbageCollector();
        vdDocument CreateFromSelection(vdSelection @set);
        /// <summary>
        /// CreateNewHandle and HandleCurrent expose handle values as ulong, and SetCurrentHandle
        /// replaces the current value. RegisterObjectHandle, AddObjectHandleToTable, FindFromHandle
        /// and ResolveHandles tie objects to those handles.
        /// </summary>
        ulong CreateNewHandle();
        vdDimstyles DimStyles { get; }
        bool EnableToolTips { get; set; }
        bool EnableUrls { get; set; }
        void EnsureDefaults();
        /// <summary>
        /// retFiles is passed by ref, so the method may replace the caller's array instance as well
        /// as use it.
        /// </summary>
        void ExportDistributionFiles(ref StringArray retFiles, string FolderName, string FileExtension, string version, bool OverWriteExisting);
        vdDocument[] GetExternalReferences();
        string FileName { get; set; }
        vdFileProperties FileProperties { get; }
        /// <summary>
        /// retFileName is an out parameter, so a C# implementation assigns it on every normal
        /// return, whether the result is true or false.
        /// </summary>
        bool FindFile(string filename, out string retFileName);
        StringArray GetAllXpropertiesNames();
        vdPrimariesList GetPrimaries(bool ignoreDeleted);
        vdObject FindFromHandle(vdHandle value, Type type);
        double FocalLength { get; set; }
        StringArray GetBigSHXFonts();
        /// <summary>
        /// index is ref, so it carries a value in and may carry a different one back to the caller.
        /// </summary>
        vdFigure GetGripFromPoint(gPoint ptViewCS, ref int index);
        StringArray GetSHXFonts();
        StringArray GetTTFFonts();
        /// <summary>
        /// Each table kind has its own parameter, so the caller supplies one collection per kind.
        /// Another overload takes a single vdTableDependeciesArgs instead, and GetUsedTables and
        /// DeleteUnusedTables share this same parameter list.
        /// </summary>
        void GetUnUsedTables(vdLayers layers, vdBlocks blocks, vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles, vdImages images, vdHatchPatterns hatchpatterns);
        vdBlocks GetUsedBlocks();
        vdDimstyles GetUsedDimStyles();
        vdImages GetUsedImages();
        vdLayers GetUsedLayers();
        vdLineTypes GetUsedLineTypes();
        vdHatchPatterns GetUsedPatterns();
        void GetUsedTables(vdLayers layers, vdBlocks blocks, vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles, vdImages images, vdHatchPatterns hatchpatterns);
        vdTextstyles GetUsedTextStyles();
        bool GridMode { get; set; }
        double GridSpaceX { get; set; }
        double GridSpaceY { get; set; }
        ulong HandleCurrent { get; }
        vdHatchPatterns HatchPatterns { get; }
        vdImages Images { get; }
        bool IsModified { get; set; }
        bool IsTableObjectDependOn(vdPrimary obj);
        vdLayers Layers { get; }
        vdLayouts LayOuts { get; }
        double LensAngle { get; set; }
        vdLights Lights { get; }
        Box Limits { get; set; }
        vdLineTypes LineTypes { get; }
        double LineTypeScale { get; set; }
        VdConstLineWeight LineWeight { get; set; }
        bool LineWeightDisplay { get; set; }
        /// <summary>
        /// A second overload adds an iscompressed flag, matching the ToStream overload that takes a
        /// compress flag.
        /// </summary>
        bool LoadFromMemory(Stream stream);
        bool MergeTables(vdDocument document, bool mergeLayouts, bool replaceExist);
        ProgressMeter MeterProgress { get; }
        bool MirrorText { get; set; }
        vdLayout Model { get; }
        void New();
        bool TryOpen(string fileName);
        bool Open(string fileName);
        vdDocument.OpenFlagsEnum Openflags { get; set; }
        bool OrthoMode { get; set; }
        vdRender.OrthoModeAxisEnum OrthoModeAxis { get; set; }
        OsnapMode osnapMode { get; set; }
        vdPalette Palette { get; }
        vdRender.VdConstPerspectiveMod PerspectiveMod { get; set; }
        Matrix Pixel2ViewMatrix { get; }
        int PointStyleMode { get; set; }
        double PointStyleSize { get; set; }
        int PrimaryCount { get; }
        vdProxyClasses ProxyClasses { get; }
        int Purge();
        void RegisterObjectHandle(vdObject obj, vdHandle handle);
        vdRender.Mode RenderMode { get; set; }
        /// <summary>
        /// The three SaveAs overloads differ only in whether a preview image and a version string
        /// are supplied.
        /// </summary>
        bool SaveAs(string fileName, Image PreviewImage, string version);
        bool SaveAs(string fileName);
        bool SaveAs(string fileName, Image PreviewImage);
        vdSelections Selections { get; }
        void SetCurrentHandle(ulong value);
        bool ShowUCSAxis { get; set; }
        double SnapAngle { get; set; }
        gPoint SnapBase { get; set; }
        vdRender.VdConstSnapIso SnapIso { get; set; }
        bool SnapMode { get; set; }
        double SnapSpaceX { get; set; }
        double SnapSpaceY { get; set; }
        vdRender.VdConstSnapStyle SnapStyle { get; set; }
        string SupportPath { get; set; }
        vdTextstyles TextStyles { get; }
        MemoryStream ToStream();
        ModificationHistory UndoHistory { get; }
        void Update();
        Matrix User2WorldMatrix { get; }
        string Version { get; set; }
        Matrix View2PixelMatrix { get; }
        Matrix View2WorldMatrix { get; }
        gPoint ViewCenter { get; set; }
        double ViewSize { get; set; }
        Matrix World2PixelMatrix { get; }
        /// <summary>
        /// World2UserMatrix and World2ViewMatrix are settable, while User2WorldMatrix,
        /// View2WorldMatrix, View2PixelMatrix, Pixel2ViewMatrix and World2PixelMatrix are get-only.
        /// The two settable matrices are the only transforms a caller can assign directly.
        /// </summary>
        Matrix World2UserMatrix { get; set; }
        Matrix World2ViewMatrix { get; set; }
        vdInsert XrefAttach(string filename, gPoint insertionpoint, vdEntities EntitiesCollectionToAdd);
        void Prompt(string str);
        vdSectionClips GetActiveSections();
        void ReloadExternalReferences();
        int ImageSaveSize { get; set; }
        /// <summary>
        /// Declared as a byte, so the quality value is limited to 0–255 by its type.
        /// </summary>
        byte ImageSaveJPGQuality { get; set; }
        vdCommandAction CommandAction { get; }
        void ClearEraseItems();
        bool EnableActiveLayerFrozen { get; set; }
        /// <summary>
        /// password is ref, matching the ref password of the GetPassWord event; that event also
        /// carries a cancel flag, which this method does not expose.
        /// </summary>
        bool RaiseGetPassWord(string drawingname, ref string password);
        vdDocument.InsUnitsEnum InsUnits { get; set; }
        double MouseWheelZoomScale { get; set; }
        vdDocuments Xrefs { get; }
        void SetXrefLayerProperties(string XrefBlockAndlayerName, bool isfrozen, bool isOn, bool islock, vdLineType linetype, vdColor pencolor, VdConstLineWeight lineweight);
        string GetEnvironmentVariable(string variable);
        bool PolarTrackLock { get; set; }
        bool PolarTrack { get; set; }
        bool PolarTrackInfinityLineDraw { get; set; }
        double PolarTrackAngle { get; set; }
        vdRenderGlobalProperties GlobalRenderProperties { get; }
        vdDocument.LockLayerMethodEnum LockLayerMethod { get; set; }
        bool OsnapModePreserve { get; set; }
        string ToolTipText { get; set; }
        MiviTro.Serialize.Activator Activator { get; }
        MiviTro.Professional.ActionUtility.Utility ActionUtility { get; }
        vdDocument.BlockColorOperEnum BlockColorOper { get; set; }
        vdGroups Groups { get; }
        MiviTro.Professional.Actions.ToolTipDisplayProps ToolTipDispProps { get; }
        bool FreezeGridEvents { get; set; }
        Keys UrlActionKey { get; set; }
        bool ExplodeCustomObjectsOnSave { get; set; }
        vdSelection GetGripSelection();
        double SketchDistance { get; set; }
        void Redraw(bool doitNow);
        vdRender.GridDrawingStyle GridStyle { get; set; }
        /// <summary>
        /// Takes the same LoadUnknownObjectsEventArgs type that the LoadUnknownObjects event
        /// delivers.
        /// </summary>
        void RaiseLoadUnknownObjects(LoadUnknownObjectsEventArgs args);
        vdNamedUCSs NamedUCSs { get; }
        vdViews Views { get; }
        void SelectActivelayout(vdLayout layout);
        GridMeasured GridMeasure { get; }
        /// <summary>
        /// Takes the same member-name and message pair that the GenericError event delivers.
        /// </summary>
        void RaiseGenericError(string membername, string errormessage);
        bool DisableExternalReferencesLoad { get; set; }
        void ActionDrawFigure(vdFigure fig);
        bool MergeSelection(vdSelection @set);
        double SmoothAngle { get; set; }
        PickEntityMode EntitySelectMode { get; set; }
        vdDocument.PanMouseButtons PanMouseButton { get; set; }
        /// <summary>
        /// Both fade effects are bytes, so each value ranges from 0 to 255.
        /// </summary>
        byte XrefFadeEffect { get; set; }
        byte LockLayerFadeEffect { get; set; }
        OsnapPoints.OsnapCrossPointsAddenum OsnapCrossPointsAddvalue { get; set; }
        bool EdgeExtendTrim { get; set; }
        MiviTro.Geometry.linesegments GetModel2dProjection(gPoint ViewOrigin, Vector VisibleDirection, double twistAngle);
        void GetUnUsedTables(vdTableDependeciesArgs tableArgs);
        void GetUsedTables(vdTableDependeciesArgs tableArgs);
        void DeleteUnusedTables(vdLayers layers, vdBlocks blocks, vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles, vdImages images, vdHatchPatterns hatchpatterns);
        bool SendCommandActionString(string String);
        Keys OsnapDialogKey { get; set; }
        Keys SelectionPreviewUpKey { get; set; }
        Keys SelectionPreviewDownKey { get; set; }
        vdMultilineStyles MultilineStyles { get; }
        vdDocument.GroupGripsEnum GroupGrips { get; set; }
        vdDocument.WalkThroughKeysClass WalkThroughKeys { get; set; }
        vdDocument.ChamferSettingsClass ChamferSettings { get; set; }
        void ShowToolTip(bool bShow);
        /// <summary>
        /// The percent and jobDescription parameters match those of the OnProgress event.
        /// </summary>
        void RaiseProgress(long percent, string jobDescription);
        MiviTro.Professional.Table.vdTables UserTables { get; }
        vdDocument.ProjectionTrimExtendEnum ProjectionTrimExtend { get; set; }
        bool ExportScript(string filename, object lics, object parameters);
        double MouseElevation { get; set; }
        double FilletRadius { get; set; }
        vdDocument.BlockStdLayerOperFlag BlockStdLayerOper { get; set; }
        void DrawScreenTemporary(vdSelection entities);
        bool SortGripWindowSelection { get; set; }
        bool SortSelection { get; set; }
        bool EnableDimTextHeightOverride { get; set; }
        vdDocument.KeyWithMouseStroke OrbitActionKey { get; set; }
        vdViewCube ViewCube { get; }
        bool ExportMultiPagePDF(vdPrintArray printers, string filename);
        vdMText.LineSpaceFlag ActiveMTextLineSpacing { get; set; }
        double ActiveMTextLineSpacingFactor { get; set; }
        vdDocument.ShareListsEnum ShareLists { get; set; }
        bool IsTopMostDocumet { get; }
        vdMultilineStyle ActiveMultiLineStyle { get; set; }
        vdDocument.UrlActionMouseEnum UrlActionMouse { get; set; }
        vdView ActiveView { get; set; }
        /// <summary>
        /// compress here and iscompressed on LoadFromMemory are separate arguments, and the
        /// interface records nothing about how a stream was written. The caller carries that choice
        /// from one call to the other.
        /// </summary>
        MemoryStream ToStream(bool compress);
        bool LoadFromMemory(Stream stream, bool iscompressed);
        bool BhatchAutoDetectTexts { get; set; }
        void ResolveHandles();
        vdPolyline.PLineDrawFlags PLineDrawFlag { get; set; }
        IvdDocumentComInterops ComInterops { get; }
        byte[] SaveToDataBuffer(string fileTypeExtension);
        /// <summary>
        /// offset and count select a slice of bytes; because the array is passed by ref, the method
        /// may also replace the caller's array reference.
        /// </summary>
        bool LoadFromDataBuffer(ref byte[] bytes, int offset, int count, string fileTypeExtension);
        MiviTro.Actions.ActionWrapperRender ActiveActionRender { get; }
        vdRender.SnapModeFlags SnapModeAffect { get; set; }
        MouseButtons OsnapDialogButton { get; set; }
        vdDocument.ExtraGripsEnum ExtraGrips { get; set; }
        OsnapTrackFlag OsnapTrack { get; set; }
        MiviTro.Professional.Actions.ToolTipDisplayProps PolarTrackDispProps { get; }
        IvdCompareResults Compare(vdDocument @with);
        MiviTro.Serialize.ModifierKeys OsnapExtensionLockKey { get; set; }
        MiviTro.Serialize.ModifierKeys OsnapMarksClearKey { get; set; }
        int OsnapCrossMarksCount { get; set; }
        int OsnapExtensionMarksCount { get; set; }
    }

    /// <summary>
    /// InterfaceIsIDispatch makes this a dispatch-only interface, so clients reach each event by
    /// its DispId rather than by position. Declaration order is free, but every DispId must stay
    /// fixed once clients bind to it.
    /// </summary>
    [Guid("27679E97-0A19-4BB0-B44C-B9BB512B13B6"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true)]
    public interface IvdDocumentEvents
    {
        /// <summary>
        /// Marshaling sender as IDispatch lets script clients call members on it late-bound;
        /// success is ref, so a handler's answer flows back to the raiser.
        /// </summary>
        [DispId(60001)]
        void OnIsValidOpenFormat([MarshalAs(UnmanagedType.IDispatch)] object sender, string extension, ref bool success);
        [DispId(60003)]
        void OnGetOpenFileFilterFormat(ref string openFilter);
        [DispId(60004)]
        void OnGetSaveFileFilterFormat(ref string saveFilter);
        /// <summary>
        /// Cancel is ref, so a handler can set it and the value returns to the raiser.
        /// OnAfterUndoStoreValue carries the same arguments without it.
        /// </summary>
        [DispId(60005)]
        void OnUndoStoreValue([MarshalAs(UnmanagedType.IDispatch)] object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel);
        [DispId(60006)]
        void OnAfterUndoStoreValue([MarshalAs(UnmanagedType.IDispatch)] object sender, bool isRedo, object propObject, string propName, object value);
        /// <summary>
        /// success is out here and in OnSaveUnknownFileName, so a handler written in .NET must
        /// assign it before returning.
        /// </summary>
        [DispId(60007)]
        void OnLoadUnknownFileName([MarshalAs(UnmanagedType.IDispatch)] object sender, string fileName, out bool success);
        [DispId(60008)]
        void OnSaveUnknownFileName([MarshalAs(UnmanagedType.IDispatch)] object sender, string fileName, out bool success);
        [DispId(60009)]
        void OnProgress([MarshalAs(UnmanagedType.IDispatch)]object sender, long percent, string jobDescription);
        [DispId(60010)]
        void OnBeforeOpenDocument([MarshalAs(UnmanagedType.IDispatch)] object sender);
        [DispId(60011)]
        void OnAfterOpenDocument([MarshalAs(UnmanagedType.IDispatch)] object sender);
        [DispId(60012)]
        void OnAfterNewDocument([MarshalAs(UnmanagedType.IDispatch)] object sender);
        [DispId(60013)]
        void OnOpenUrl([MarshalAs(UnmanagedType.IDispatch)] object sender, ref string urlname, ref bool cancel);
        /// <summary>
        /// fileName and success are both ref, so a handler can write back a different file name
        /// together with a success value.
        /// </summary>
        [DispId(60022)]
        void OnNoFileFind([MarshalAs(UnmanagedType.IDispatch)]object sender, ref string fileName, ref bool success);
        [DispId(60032)]
        void OnResizeControlWindow([MarshalAs(UnmanagedType.IDispatch)] object sender, int cx, int cy, ref bool cancel);
        /// <summary>
        /// cx, cy and cancel are all ref, so a handler can change the values before they return to
        /// the raiser.
        /// </summary>
        [DispId(60033)]
        void OnScroll([MarshalAs(UnmanagedType.IDispatch)] object sender, ref double cx, ref double cy, ref bool cancel);
        [DispId(60034)]
        void OnPrompt([MarshalAs(UnmanagedType.IDispatch)] object sender, ref string promptstr);
        [DispId(60036)]
        void GripSelectionModified([MarshalAs(UnmanagedType.IDispatch)] object sender, vdLayout layout, vdSelection gripSelection);
        [DispId(60037)]
        void ActionLayoutActivated([MarshalAs(UnmanagedType.IDispatch)] object sender, vdLayout deactivated, vdLayout activated);
        [DispId(60040)]
        void GetDimensionText([MarshalAs(UnmanagedType.IDispatch)] object sender, ref string newText);
        [DispId(60041)]
        void ActionError([MarshalAs(UnmanagedType.IDispatch)] object sender, String actionName);
        [DispId(60042)]
        void ActionEnd([MarshalAs(UnmanagedType.IDispatch)] object sender, String actionName);
        [DispId(60043)]
        void ActionStart([MarshalAs(UnmanagedType.IDispatch)] object sender, String actionName, ref bool cancel);
        [DispId(60044)]
        void GetPassWord([MarshalAs(UnmanagedType.IDispatch)] object sender, string drawingname, ref string password, ref bool cancel);
        [DispId(60045)]
        void GenericError([MarshalAs(UnmanagedType.IDispatch)] object sender, string Membername, string errormessage);
        [DispId(60047)]
        void OnPolarTrackToolTip([MarshalAs(UnmanagedType.IDispatch)] object sender, gPoint referencePoint, gPoint currentPoint, ref string tooltipText, ref bool cancel);
        /// <summary>
        /// DefaultEquality arrives by value, while NewTrackingAngle, isValid and cancel are ref
        /// outputs that a handler may set.
        /// </summary>
        [DispId(60048)]
        void OnPolarTrackAngleValidate([MarshalAs(UnmanagedType.IDispatch)] object sender, gPoint referencePoint, gPoint currentPoint, double DefaultEquality, ref double NewTrackingAngle, ref bool isValid, ref bool cancel);
        [DispId(60049)]
        void OnObjectHandleChanged([MarshalAs(UnmanagedType.IDispatch)] object sender, [MarshalAs(UnmanagedType.IDispatch)]vdObject obj, string ExistingHandleHEX);
        [DispId(60050)]
        void OnRequestLicVal([MarshalAs(UnmanagedType.IDispatch)] object sender, string UrlFileName, ref string LicenseValue);
        [DispId(60051)]
        void OnFilterOsnap([MarshalAs(UnmanagedType.IDispatch)] object sender, MiviTro.Professional.vdEventArgs.FilterOsnapEventArgs args);
        /// <summary>
        /// Unlike most members, sender here has no IDispatch attribute, so it uses default object
        /// marshaling as a VARIANT.
        /// </summary>
        [DispId(60052)]
        void LoadUnknownObjects(object sender, LoadUnknownObjectsEventArgs eventArgs);
        [DispId(60053)]
        void OnActionMouseMove([MarshalAs(UnmanagedType.IDispatch)] object sender, [MarshalAs(UnmanagedType.IDispatch)] BaseAction action);
        [DispId(70001)]
        void OnFigureMouseOver([MarshalAs(UnmanagedType.IDispatch)] object sender, vdFigure.FigureMouseEventArgs args);
        [DispId(70151)]
        void OnViewCubeClick([MarshalAs(UnmanagedType.IDispatch)] object sender, [MarshalAs(UnmanagedType.IDispatch)] IViewCubeClickArgs args);
        [DispId(70152)]
        void FilterActionPoint([MarshalAs(UnmanagedType.IDispatch)] object sender,[MarshalAs(UnmanagedType.IDispatch)] object action, ref gPoint pt);
        /// <summary>
        /// sender is typed vdDocument rather than object, and pt and cancel are ref, so a handler
        /// can move the point or set the flag.
        /// </summary>
        [DispId(1103021)]
        void OnFilterSnapPoint(vdDocument sender, ref gPoint pt, ref bool cancel);
        /// <summary>
        /// Because DispId values are explicit, placing this member after larger ids has no effect
        /// on how clients call it.
        /// </summary>
        [DispId(80011)]
        void OnBeforeDocumentClear(vdDocument sender); 
    }
}
