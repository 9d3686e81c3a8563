/*
 * Exposes the document's global settings as properties: drawing defaults, grip, selection and
 * command defaults, fade effects and the active control used for actions. Most properties read or
 * write a backing field or forward to shared render, layout or file objects, so a change there can
 * reach every user of that object. SmoothAngle and InsUnits follow a fixed order: skip equal
 * values, let before-modify handlers veto, record history, assign, then raise after-modify.
 * Undo-history and progress-meter callbacks are relayed to the document's own events, and progress
 * is raised on the topmost document. The SetActive* helpers install a new default and return the
 * previous one, so callers can restore it afterwards.
 */
using System;
using System.Collections.Generic;
using MiviTro.Render;
using MiviTro.Serialize;
using System.Xml.Serialization;
using MiviTro.Geometry;
using System.ComponentModel;
using MiviTro.Actions;
using System.Drawing;
using MiviTro.Professional.Constants;
using MiviTro.Professional.UndoRedo;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdPrimaries;
using System.Windows.Forms;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// The document is stand alone object (without any knowledge of the control it uses).It uses vdRender object
    /// internally to communicate with the active control (provided by ActiveActionControl property).
    /// </summary>
    public sealed partial class vdDocument : vdBaseObject, IvdDocument, IDisposable, ISupportObjectSnaps, IDocumentProperties
    {
        /// <summary>
        /// Runs after the undo history stores a value, so every stored change marks the document as
        /// modified. This happens even when no handler is attached.
        /// </summary>
        private void mHistory_OnAfterStoreValue(object sender, bool isRedo, object propObject, string propName, object value)
        {
            // Set before the subscriber check, so a document with no listeners still records that
            // it has changed.
            IsModified = true;

            if (OnAfterUndoStoreValue != null)
            {
                // Color values are turned into an "A,R,G,B" string before being passed on. For
                // example, A=255, R=10, G=20, B=30 becomes "255,10,20,30". All other values are
                // forwarded unchanged.
                if (value is Color)
                {
                    Color c = (Color)value;
                    string sr = string.Format("{0},{1},{2},{3}",c.A.ToString(),c.R.ToString(),c.G.ToString(),c.B.ToString());
                    OnAfterUndoStoreValue((vdDocument)this, isRedo, propObject, propName, sr);
                }
                else
                    OnAfterUndoStoreValue((vdDocument)this, isRedo, propObject, propName, value);
                
            }


        }
        
        /// <summary>
        /// Relays the history's pre-store notification to OnUndoStoreValue. Cancel is passed by
        /// reference, so a subscriber can set it and the history sees that choice.
        /// </summary>
        void mHistory_OnStoreValue(object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel)//for document use
        {
            if (OnUndoStoreValue != null)
            {
                Color c;
                // Colors are formatted as "A,R,G,B" text, the same way as in
                // mHistory_OnAfterStoreValue, so both events carry the same representation.
                if (value is Color)
                {
                    c = (Color)value;
                    string sr = string.Format("{0},{1},{2},{3}", c.A.ToString(), c.R.ToString(), c.G.ToString(), c.B.ToString());
                    OnUndoStoreValue((vdDocument)this, isRedo, propObject, propName, sr, ref Cancel);
                }
                else
                    OnUndoStoreValue((vdDocument)this, isRedo, propObject, propName, value, ref Cancel);
            }
        }
        /// <summary>
        /// This call backs are used when the document operation needs a long processing time such as regenera.
        /// double check if percent==100 it doesn't mean that the operation is completed but it could be a false alarm (because the operation
        /// needs some extra processing time for finalize (you just can't see).When using vdDocument logic you can assure that the RaiseProgress(
        /// 100,"...") is called after operations.
        /// </summary>
        /// <param name="percent"></param>
        /// <param name="jobDescription"></param>
        public void RaiseProgressEx(int percent, string jobDescription)
        {
            // Widens the int percent to long and uses the same clamping path as RaiseProgress.
            RaiseProgress(percent, jobDescription);
        }
        public void RaiseProgress(long percent, string jobDescription)
        {
            // Clamps percent into 0..100 before notifying. For example, 150 is reported as 100 and
            // -5 as 0.
            percent = Math.Max(percent, 0);
            percent = Math.Min(percent, 100);
            if (OnProgress != null)
            {
                OnProgress(this, percent, jobDescription);
            }
        }
        /// <summary>
        /// Announces the start of a long job with its upper meter limit. It is raised only when
        /// OnProgressStart has a handler.
        /// </summary>
        internal void RaiseProgressStart(string jobDescription, long meterLimit)
        {
            if (OnProgressStart != null)
            {
                OnProgressStart(this, jobDescription, meterLimit);
            }
        }
        internal void RaiseProgressStop(string jobDescription)
        {
            if (OnProgressStop != null)
            {
                OnProgressStop(this, jobDescription);
            }
        }
        /// <summary>
        /// The progress meter's events are routed to TopMostDocumet rather than to this instance,
        /// so progress from a nested document reaches the handlers of the top document.
        /// </summary>
        private void mProgressMeter_OnProgress(object sender, long percent, string jobDescription)
        {
            TopMostDocumet.RaiseProgress(percent, jobDescription);
        }
        private void mProgressMeter_OnProgressStop(object sender, string jobDescription)
        {
            TopMostDocumet.RaiseProgressStop(jobDescription);
        }
        private void mProgressMeter_OnProgressStart(object sender, string jobDescription, long meterLimit)
        {
            TopMostDocumet.RaiseProgressStart(jobDescription, meterLimit);
        }
        /// <summary>
        /// set/get the active layer of the document
        /// </summary>
        /// <param name="layer"></param>
        /// <returns></returns>
        public vdLayer SetActiveLayer(vdLayer layer)
        {
            vdLayer l = this.ActiveLayer;
            if (l == null)
                l = Layers.Standard;

            if (layer == null)
                layer = l;
            this.ActiveLayer = layer;
            return l;
        }
        /// <summary>
        /// set/get the active line type of the document
        /// </summary>
        /// <param name="linetype"></param>
        /// <returns></returns>
        public vdLineType SetActiveLineType(vdLineType linetype)
        {
            vdLineType l = this.ActiveLineType;
            if (l == null)
                l = LineTypes.Solid;

            if (linetype == null)
                linetype = l;
            this.ActiveLineType = linetype;
            return l;
        }
        /// <summary>
        /// set/get preferred textstyle to used when creating new text entities
        /// </summary>
        /// <param name="textstyle"></param>
        /// <returns></returns>
        public vdTextstyle SetActiveTextStyle(vdTextstyle textstyle)
        {
            vdTextstyle l = this.ActiveTextStyle;
            if (l == null)
                l = TextStyles.Standard;

            if (textstyle == null)
                textstyle = l;
            this.ActiveTextStyle = textstyle;
            return l;
        }
        /// <summary>
        /// set/get the active line weight of the document for new entities
        /// </summary>
        /// <param name="lineweight"></param>
        /// <returns></returns>
        public VdConstLineWeight SetActiveLineWeight(VdConstLineWeight lineweight)
        {
            VdConstLineWeight w = this.ActiveLineWeight;

            this.ActiveLineWeight = lineweight;
            return w;
        }
        /// <summary>
        /// set/get the preferred of the document for new entities
        /// </summary>
        /// <param name="penwidth"></param>
        /// <returns></returns>
        public double SetActivePenWidth(double penwidth)
        {
            double w = this.ActivePenWidth;

            this.ActivePenWidth = penwidth;
            return w;
        }
        /// <summary>
        /// set/get the preferred of the document for new entities
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public vdColor SetActivePenColor(vdColor color)
        {
            vdColor c;
            if (this.ActivePenColor == null)
                c = new vdColor();
            else
                c = this.ActivePenColor.Clone() as vdColor;
            if (color == null)
                color = c;
            this.ActivePenColor = color;
            return c;
        }
        /// <summary>
        /// set/get the preferred of the document for new entities
        /// </summary>
        /// <param name="hatchprop"></param>
        /// <returns></returns>
        public vdHatchProperties SetActiveHatchProperties(vdHatchProperties hatchprop)
        {
            vdHatchProperties h = this.ActiveHatchProperties;
            if (h == null)
                h = new vdHatchProperties();
            if (hatchprop == null)
                hatchprop = h;
            this.ActiveHatchProperties = hatchprop;
            return h;
        }

        #region Global Properties definition
        [NeedRedraw]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("SmoothAngle")]
        [GlobalizedDescription("Controls the lighting smoothness of polyfaces.")]
        public double SmoothAngle
        {
            get { return GlobalRenderProperties.SmoothAngle; }
            set
            {
                // Returning early on an equal value keeps unchanged assignments out of the undo
                // history and away from modify events.
                if (this.SmoothAngle.Equals(value) == true) return;

                // A before-modify handler can reject the change. In that case no history is
                // recorded and the value stays as it was.
                if (!RaiseOnBeforeModify("SmoothAngle", value))
                    return;
                // History is recorded before the render properties change, and the after-modify
                // event fires only once the new value is in place.
                AddHistory("SmoothAngle", value);
                GlobalRenderProperties.SmoothAngle = value;
                RaiseOnAfterModify("SmoothAngle");
            }
        }
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("DisableExternalReferencesLoad")]
        [GlobalizedDescription("Enable/Disable load of External References.")]
        public bool DisableExternalReferencesLoad
        {
            get { return mDisableXrefLoad; }
            set { mDisableXrefLoad = value; }
        }
        [NeedRedraw]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("ViewportLTScale")]
        [GlobalizedDescription("Controls the scaling of linetypes drawn inside a viewport.")]
        public vdRender.ViewportLTScaleFlag ViewportLTScale
        {
            // Reads and writes the layout that is active at the time of the call, so switching
            // layouts exposes a different stored value.
            get { return ActiveLayOut.ViewportLTScale; }
            set { ActiveLayOut.ViewportLTScale = value; }
        }
        [Browsable(false)]
        static public MouseLogicEnum MouseLogic
        {
            // Static and backed by BaseAction, so setting it through any document changes the
            // mouse logic for all of them.
            get { return BaseAction.MouseLogic; }
            set { BaseAction.MouseLogic = value; }
        }
        [NeedRedraw]
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("XrefFadeEffect")]
        [GlobalizedDescription("Get/Set the color Fading effect percentage for all External reference drawings.")]
        public byte XrefFadeEffect
        {
            get
            {
                // The stored byte is capped on read, so a stored 150 reads back as 99. The setter
                // itself accepts any byte.
                return (byte)Math.Max((byte)(0), Math.Min(mXrefFadeEffect, (byte)(99)));
            }
            set
            {
                mXrefFadeEffect = value;
            }
        }
        [NeedRedraw]
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("LockLayerFadeEffect")]
        [GlobalizedDescription("Get/Set the color Fading effect percentage for all objects on locked layer.")]
        public byte LockLayerFadeEffect
        {
            get
            {
                // Capped on read just like XrefFadeEffect: values above 99 read as 99.
                return (byte)Math.Max((byte)(0), Math.Min(mLockLayerFadeEffect, (byte)(99)));
            }
            set
            {
                mLockLayerFadeEffect = value;
            }
        }
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("EntitySelectMode")]
        [GlobalizedDescription("Get/Set the method used for single entity picking operation.")]
        public PickEntityMode EntitySelectMode
        {
            get { return mEntitySelectMode; }
            set
            {
                mEntitySelectMode = value;
            }
        }
        /// <summary>
        /// Resolves the Auto mode for a given render. A 2D wireframe render uses InsertPoint
        /// picking and any other render uses Smart. Any explicit mode is returned as it is.
        /// </summary>
        internal PickEntityMode GetEntitySelectMode(vdRender render)
        {
            if (this.EntitySelectMode != PickEntityMode.Auto)
                return this.EntitySelectMode;
            if (render.IsWire2d)
                return PickEntityMode.InsertPoint;
            return PickEntityMode.Smart;
        }
        [Browsable(false)]
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("SortGripWindowSelection")]
        [GlobalizedDescription("Defines if the user Window or Crossing Grip Selection will be sorted according to the EntitySelectMode.")]
        public bool SortGripWindowSelection
        {
            get { return mSortGripWindowSelection; }
            set { mSortGripWindowSelection = value; }
        }

        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("SortSelection")]
        [GlobalizedDescription("Defines if the user Window Fence or Crossing Selection will be sorted according to the EntitySelectMode.")]
        public bool SortSelection
        {
            get { return mSortSelection; }
            set { mSortSelection = value; }
        }

        [NeedRedraw]
        [ScriptSerialize(BlockStdLayerOperFlag.Default)]
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("BlockStdLayerOper")]
        [GlobalizedDescription("Get/Set the PenStyle method of entities inside blocks.")]
        public BlockStdLayerOperFlag BlockStdLayerOper
        {
            get { return mBlockStdLayerOper; }
            set
            {
                mBlockStdLayerOper = value;
            }
        }
        [NeedRedraw]
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("BlockColorOper")]
        [GlobalizedDescription("Get/Set the color method of entities inside blocks.")]
        [Browsable(false)]
        public BlockColorOperEnum BlockColorOper
        {
            // BlockColorOper is stored in the lowest bit of mBlockStdLayerOper. Reading masks off
            // that single bit.
            get { return (BlockColorOperEnum)((int)mBlockStdLayerOper & 0x1); }
            set
            {
                // Clears bit 0 and ORs in the new value, leaving the other bits untouched. For
                // example, a raw 6 with value 1 gives (6 & ~1) | 1 = 7.
                mBlockStdLayerOper = (BlockStdLayerOperFlag)(((int)mBlockStdLayerOper & ~0x1) | (int)value);
            }
        }
        [Obsolete("This property is no longer in use.Default value remains false.", false)]
        [Browsable(false)]
        public bool ExtendedDeletedCheck
        {
            get { return false; }
            set { mExtendedDeletedCheck = value; }
        }
        [Browsable(false)]
        [XmlIgnore]
        public System.Drawing.Font AltTTFFont
        {
            get
            {
                return mAltTTFFont;
            }
            set
            {
                // Null assignments are ignored, so the property keeps its last non-null font.
                if (value == null)
                    return;
                mAltTTFFont = value;
            }
        }
        [ScriptSerialize]
        [GlobalizedCategory("Units")]
        [GlobalizedDisplayName("InsUnits")]
        [GlobalizedDescription("Get/Set a value used for scaling when inserting blocks from a drawing.")]
        public InsUnitsEnum InsUnits
        {
            get { return mInsUnits; }
            set
            {
                // Follows the same skip, veto, history, assign and notify sequence as SmoothAngle.
                if (this.InsUnits.Equals(value) == true) return;

                if (!RaiseOnBeforeModify("InsUnits", value))
                    return;
                AddHistory("InsUnits", value);
                mInsUnits = value;
                RaiseOnAfterModify("InsUnits");
            }
        }
        [NeedRedraw]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("RenderingQuality")]
        [GlobalizedDescription("Get/Set the rendering quality.")]
        public vdRender.RenderingQualityMode RenderingQuality
        {
            // Reads and writes the shared render global properties object that
            // GlobalRenderProperties returns.
            get { return mGlobalProperties.RenderingQuality; }
            set
            {
                mGlobalProperties.RenderingQuality = value;
            }
        }

        [Browsable(false)]
        public string LicVal
        {
            get { return mLicVal; }
            set { mLicVal = value; }
        }
        [NeedRedraw]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("PenCapsSquare")]
        [GlobalizedDescription("Get/Set a static value which represents if the lines with width ends with square or round cap.")]
        public bool PenCapsSquare
        {
            // Static on vdRender, so the cap style applies to every render and not only to this
            // document.
            get { return vdRender.PenCapsSquare; }
            set { vdRender.PenCapsSquare = value; }
        }

        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("EnableAutoFocus")]
        [GlobalizedDescription("Get/Set a boolean value representing if the mouse enters the control automatically will set the focus to the control.")]
        public bool EnableAutoFocus
        {
            get { return mEnableAutoFocus; }
            set { mEnableAutoFocus = value; }
        }

        [Browsable(false)]
        public bool DisableRedraw
        {
            get { return mDisableRedraw; }
            set
            {
                // Repeated assignments of the same value do nothing. Otherwise the graphics
                // context's NeedRedraw flag is kept as the inverse of this value.
                if (value == mDisableRedraw)
                    return;

                mDisableRedraw = value;
                GlobalRenderProperties.GraphicsContext.NeedRedraw = !mDisableRedraw;
            }
        }

        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("DisableZoomOnResize")]
        [GlobalizedDescription("Get/Set a boolean value which disables or enables zoom change when the control is resized.")]
        public bool DisableZoomOnResize
        {
            get { return mDisableZoomOnResize; }
            set { mDisableZoomOnResize = value; }
        }

        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("BackupOnSave")]
        [GlobalizedDescription("Get/Set a boolean value representing if a backup file will be kept before saving an existing file.")]
        public bool BackupOnSave
        {
            get { return mBackupOnSave; }
            set { mBackupOnSave = value; }
        }

        [TypeConverter(typeof(DoubleLinearConverterDecimalDefault))]
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("MouseWheelZoomScale")]
        [GlobalizedDescription("Get/Set the zooming scale used when zooming with the mouse wheel.Set this value under 1.0 to inverse the mouse wheel operation.")]
        public double MouseWheelZoomScale
        {
            get { return mMouseWheelZoomScale; }
            set { mMouseWheelZoomScale = value; }
        }

        [TypeConverter(typeof(DoubleLinearConverterDecimalDefault))]
        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("SketchDistance")]
        [GlobalizedDescription("Get/Set the Distance that will be used as default value for the sketch command.")]
        public double SketchDistance
        {
            get { return mSketchDistance; }
            set { mSketchDistance = value; }
        }

        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("ActionScaleMode")]
        [GlobalizedDescription("Get/Set the way that user scale action is applied.")]
        public MiviTro.Professional.CommandActions.ActionGetTranfromSelection.ScaleModeFlag ActionScaleMode
        {
            get { return mScaleMode; }
            set { mScaleMode = value; }
        }

        [TypeConverter(typeof(DoubleLinearConverterDecimalDefault))]
        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("FilletRadius")]
        [GlobalizedDescription("Get/Set the Distance in drawing units that will be used as default value for the FilletRadius command.")]
        public double FilletRadius
        {
            get { return mFilletRadius; }
            set { mFilletRadius = value; }
        }

        [TypeConverter(typeof(DoubleLinearConverterDecimalDefault))]
        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("OffsetDistance")]
        [GlobalizedDescription("Get/Set the Distance in drawing units that will be used as default value for the Offset command.")]
        public double OffsetDistance
        {
            get { return mOffsetDistance; }
            set { mOffsetDistance = value; }
        }

        [TypeConverter(typeof(DoubleLinearConverterDecimalDefault))]
        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("CloudDistance")]
        [GlobalizedDescription("Get/Set the Distance in drawing units that will be used as default value for the Cloud command.")]
        public double CloudDistance
        {
            get { return mCloudDistance; }
            set { mCloudDistance = value; }
        }

        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("ChamferSettings")]
        [GlobalizedDescription("Get/Set the settings used in chamfer command.")]
        public ChamferSettingsClass ChamferSettings
        {
            get { return mChamferSettings; }
            set { mChamferSettings = value; }
        }

        [GlobalizedCategory("CommandSettings")]
        [GlobalizedDisplayName("EdgeExtendTrim")]
        [GlobalizedDescription("Get/Set the edge setting used in Extend and Trim commands.")]
        public bool EdgeExtendTrim
        {
            get { return mEdgeExtendTrim; }
            set { mEdgeExtendTrim = value; }
        }

        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("ImageSaveJPGQuality")]
        [GlobalizedDescription("Get/Set the default image quality (0=lowest to 100=highest) when saving a raster JPG image to disk.")]
        [Browsable(false)]
        public byte ImageSaveJPGQuality
        {
            get { return FileProperties.ImageSaveJPGQuality; }
            set { FileProperties.ImageSaveJPGQuality = value; }
        }
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("ImageSaveSize")]
        [GlobalizedDescription("Get/Set the default image size (height pixels) when saving in a raster image(BMP,EMF etc...).")]
        public int ImageSaveSize
        {
            get { return mImageSaveSize; }
            set
            {
                // A zero or negative size is replaced with 768. For example, setting -1 stores
                // 768.
                mImageSaveSize = value;
                if (mImageSaveSize <= 0)
                    mImageSaveSize = 768;
            }
        }

        [GlobalizedCategory("Grips")]
        [GlobalizedDisplayName("GripBlock")]
        [GlobalizedDescription("Get/Set a value that controls the display of the grips of the vdInsert object.")]
        public VdConstGripBlock GripBlock
        {
            get { return mGripBlock; }
            set
            {
                mGripBlock = value;
            }
        }
        [GlobalizedCategory("Grips")]
        [GlobalizedDisplayName("GripSnap")]
        [GlobalizedDescription("Get/Set a value representing if the mouse is locked in the center of the grip rectangle when the mouse pointer enters the grip rectangle.")]
        public bool GripSnap
        {
            get { return mGripSnap; }
            set { mGripSnap = value; }
        }
        [GlobalizedCategory("Grips")]
        [GlobalizedDisplayName("GripMoveInVisibleTypes")]
        [GlobalizedDescription("Get/Set a string value representing the entity type names for which the original position will be invisible while moving grip points.")]
        public string GripMoveInVisibleTypes
        {
            get { return mGripMoveInVisibleTypes; }
            set
            {
                mGripMoveInVisibleTypes = value;
            }
        }
        /// <summary>
        /// Reports whether grips of type t should hide the entity's original position while moving.
        /// A blank list matches nothing, "all" (in any letter case) matches every type, and
        /// otherwise t.Name is compared case-insensitively with each comma-separated entry.
        /// </summary>
        internal bool TestGripMoveInVisibleType(Type t)
        {
            if (GripMoveInVisibleTypes.Trim() == "")
                return false;
            if (string.Compare(GripMoveInVisibleTypes.Trim(), "all", true) == 0)
                return true;
            string tname = t.Name;
            // RemoveEmptyEntries drops gaps, so "vdLine,,vdArc" gives two entries. Each entry is
            // compared exactly as split, without being trimmed.
            string[] gripvis = GripMoveInVisibleTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (gripvis == null || gripvis.Length == 0)
                return false;
            foreach (string s in gripvis)
            {
                if (string.Compare(s, tname, true) == 0)
                    return true;
            }
            return false;
        }

        [Browsable(false)]
        public vdCommandAction CommandAction
        {
            get { return mCommandAction; }
        }

        #endregion
        #region Dependence properties
        /// <summary>
        /// read only object used to diplay the current active control used as action render control
        /// </summary>
        [Browsable(false)]
        public System.Windows.Forms.Control ActiveActionControl
        {
            get
            {
                // Forwards to the control of ActiveActionRender, so it follows whatever render is
                // currently active for actions.
                return ActiveActionRender.control;
            }
        }
        /// <summary>
        /// The active control used as Action control.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public System.Windows.Forms.Control ActionControl
        {
            get
            {
                // The control is read from the shared graphics context, which is the same object
                // the setter rebuilds.
                System.Windows.Forms.Control c = GlobalRenderProperties.GraphicsContext.control;
                return c;
            }
            set
            {
                // The document is locked while the graphics context is rebuilt and the timer is
                // switched. This keeps the context and timer state consistent for concurrent
                // callers that also lock on it.
                lock (this)
                {
                    System.Windows.Forms.Control oldc = ActionControl;
                    // The background comes from the active layout. If that color is empty, the
                    // palette background is used when a palette exists.
                    Color bkg = ActiveLayOut.BkColorEx;
                    if (vdRender.IsColorEmpty(bkg))
                        if(Palette!=null)
                            bkg = Palette.Background;

                    GlobalRenderProperties.GraphicsContext.Create(value, this, bkg);
                    // The timer runs only while a control is attached: assigning a control starts
                    // it and assigning null stops it.
                    if (value != null)
                        EnsureTimer();
                    else
                        UnInitTimer();

                    // The new control is invalidated only when the control actually changed, so a
                    // repeated assignment causes no repaint.
                    if (oldc != ActionControl)
                        GlobalRenderProperties.GraphicsContext.Invalidate(Rectangle.Empty);

                }
            }
        }
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("Openflags")]
        [GlobalizedDescription("Get/Set recover flags when opening a file to the document")]
        public OpenFlagsEnum Openflags
        {
            get
            {
                // A zero network-file timeout in FileProperties adds DisableLoadLocalNetworkFiles
                // to the returned flags, even if mOpenflags does not contain it.
                return mOpenflags | (FileProperties.LoadLocalNetworkFilesTimeout == 0 ? (OpenFlagsEnum.DisableLoadLocalNetworkFiles) : 0);
            }
            set
            {
                mOpenflags = value;
            }
        }
        internal int LoadLocalNetworkFilesTimeout
        {
            get
            {
                // A timeout of 0 is returned whenever the disable flag is present. That covers
                // both an explicitly set flag and one implied by a zero timeout through Openflags.
                if ((Openflags & OpenFlagsEnum.DisableLoadLocalNetworkFiles) != 0)
                    return 0;

                return FileProperties.LoadLocalNetworkFilesTimeout;
            }
        }
        [ScriptSerialize]
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("GlobalRenderProperties")]
        [GlobalizedDescription("Get the vdRenderGlobalProperties object of the document.")]
        public vdRenderGlobalProperties GlobalRenderProperties
        {
            get { return mGlobalProperties; }
        }
        [Browsable(false)]
        public bool IsModified
        {
            get { return mIsModified; }
            set { mIsModified = value; }
        }
        [ScriptSerialize]
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("HandleCurrent")]
        [GlobalizedDescription("The last handle id used from the document.")]
        public ulong HandleCurrent
        {
            get { return mHandleCurrent; }
        }
        [Browsable(false)]
        public bool KeepAttributeHeight
        {
            get { return mKeepAttributeHeight; }
            set { mKeepAttributeHeight = value; }
        }
        /// <summary>
        /// Set to true if the vdPolyline object is used to represent circles and arcs.Default is false.
        /// By default the Polyline object doesn't look like an arc.(Start/End width also work under this mode).
        /// The EnableFullCircleArc must be set to true before any vdPolyline object is inserted to the document.
        /// </summary>
        [Browsable(false)]
        public bool EnableFullCircleArc
        {
            get { return Globals.mEnableFullCircleArc; }
            set { Globals.mEnableFullCircleArc = value; }
        }
        [NeedRedraw]
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("DisableShowPrinterPaper")]
        [GlobalizedDescription("Get/Set if the default paper printer will be drawn at the active layout.")]
        public bool DisableShowPrinterPaper
        {
            get { return mDisableShowPrinterPaper; }
            set { mDisableShowPrinterPaper = value; }
        }
        [Browsable(false)]
        public bool IgnoreLockLayers
        {
            get
            {
                // Lock layers count as honored only while the Default bit is set in the current
                // LockLayerMethod. Any value without that bit reads as ignoring them.
                if ((LockLayerMethod & LockLayerMethodEnum.Default) != 0)
                    return false;
                return true;
            }
            set
            {
                // Maps the boolean onto the method stack: false installs Default and true installs
                // DisableAll, replacing the top entry.
                if (value == false)
                    LockLayerMethod = LockLayerMethodEnum.Default;
                else
                    LockLayerMethod = LockLayerMethodEnum.DisableAll;
            }
        }
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("LockLayerMethod")]
        [GlobalizedDescription("Get/Set a value representing how entities in Lock layers are used in methods.")]
        public LockLayerMethodEnum LockLayerMethod
        {
            // Only the top of the stack is the effective method. Callers can push a temporary
            // method and pop it to restore the one below.
            get { return LockLayerMethodStack.Peek(); }
            set
            {
                // The setter replaces the top entry instead of pushing, so assigning never makes
                // the stack grow.
                LockLayerMethodStack.Pop();
                LockLayerMethodStack.Push(value);
            }
        }
        [XmlIgnore()]
        [Browsable(false)]
        public Stack<LockLayerMethodEnum> LockLayerMethodStack
        {
            get
            {
                // The stack is lazily seeded with Default, so Peek and Pop in LockLayerMethod
                // never run on an empty stack.
                if (mLockLayerMethodStack.Count == 0)
                    mLockLayerMethodStack.Push(LockLayerMethodEnum.Default);
                return mLockLayerMethodStack;
            }
        }

        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("DisableXrefToolTips")]
        [GlobalizedDescription("Get/Set a boolean value representing if the objects that belong to external references of the document will show their tooltip.")]
        public bool DisableXrefToolTips
        {
            get { return mDisableXrefToolTips; }
            set { mDisableXrefToolTips = value; }
        }
        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("EnableToolTips")]
        [GlobalizedDescription("Get/Set a value representing if the tooltips of the objects will be shown.")]
        public bool EnableToolTips
        {
            get { return mEnableToolTips; }
            set { mEnableToolTips = value; }
        }
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("EnableAutoGripOn")]
        [GlobalizedDescription("Get/Set a value representing if the mouse click will show the grips of the entities.")]
        [Browsable(false)]
        public bool EnableAutoGripOn
        {
            get { return mEnableAutoGripOn; }
            set
            {
                // Only a real change is processed. Turning the option on only stores the flag,
                // while turning it off also removes grips already shown.
                if (mEnableAutoGripOn == value)
                    return;
                mEnableAutoGripOn = value;
                if (mEnableAutoGripOn == true)
                    return;
                // Grips are cleared from the model and from every layout, not only the active one,
                // before the active layout's control is refreshed to remove them from the screen.
                if (mModel != null)
                {
                    mModel.ClearActionManagerGrips();
                }
                if (mLayOuts != null)
                {
                    foreach (vdLayout l in mLayOuts)
                        l.ClearActionManagerGrips();
                    ActiveLayOut.RefreshGraphicsControl(ActiveLayOut.ActiveActionRender.control);
                }
            }
        }

        [GlobalizedCategory("Misc")]
        [GlobalizedDisplayName("EnableUrls")]
        [GlobalizedDescription("Get/Set a value representing if the URL of the objects will be opened.")]
        public bool EnableUrls
        {
            get { return mEnableUrls; }
            set { mEnableUrls = value; }
        }
        #endregion
    }
}
