/*
 * Exposes the view, snap and grid settings of a layout and keeps them in step with its render
 * object and its active viewport. Most view values are stored in the vdRender returned by Render,
 * which is created on first use. Snap and polar values are routed to the active viewport when
 * there is one, and to the layout otherwise. Most setters skip unchanged values, let listeners
 * veto through RaiseOnBeforeModify, record undo history, assign the value, then raise
 * RaiseOnAfterModify. Changing the active viewport goes through ModiFyActiveViewport, which pauses
 * the running action around the switch and raises the document's layout events.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.PropertyList;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Actions;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    ///     <para>Represents the layout (space) object of the vdDocument.</para>
    ///     <para></para>
    ///     <para>With vdLayout the user can specify Curve Resolution,Background color.Also it contains the vdComposite object that holds all the drawing entities. </para> 
    ///     <para>The basic element of the vdLayout is the vdComposite object that holds all the drawing objects. </para> 
    ///     <para>You can access the vdComposite object from the vdDocument object using the Model property which returns an internal instance of vdComposite object. </para> 
    ///     <para>Finally most of the methods and properties that are located in vdLayout are also located in vdComposite and vice-versa. </para>
    /// </summary>    
    /// <seealso cref="MiviTro.Professional.vdPrimaries.vdLayout">vdLayout Members</seealso>        
    public partial class vdLayout : MiviTro.Professional.vdObjects.vdPrimary, MiviTro.Professional.UndoRedo.IInvalidate, MiviTro.Professional.vdPrimaries.IvdLayout, MiviTro.Render.IgrPrinterProperties
    {
        #region members

        /// <summary>
        /// Routes polar tracking flags to the active viewport when one is returned by
        /// ActiveViewPort, and to the layout's own setting otherwise. ActiveViewPort is null for
        /// the model layout and for a viewport that is switched off, so in those cases the layout
        /// value is read and written. The other Active* properties below follow the same rule.
        /// </summary>
        internal MiviTro.Professional.Actions.PolarTrackActionFlags ActivePolarTrackActionFlag
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.PolarTrackActionFlag;
                else return this.PolarTrackActionFlag;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.PolarTrackActionFlag = value;
                else this.PolarTrackActionFlag = value;
            }
        }
        /// <summary>
        /// Same routing as ActivePolarTrackActionFlag: the angle is read from and written to the
        /// active viewport if there is one, otherwise to this layout.
        /// </summary>
        internal double ActivePolarTrackAngle
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.PolarTrackAngle;
                else return this.PolarTrackAngle;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.PolarTrackAngle = value;
                else this.PolarTrackAngle = value;
            }
        }
        /// <summary>
        /// Snap angle of whichever space is current: the active viewport's value in model space
        /// inside a viewport, otherwise the layout's SnapAngle, which is stored in the action
        /// render.
        /// </summary>
        internal double ActiveSnapAngle
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapAngle;
                else return this.SnapAngle;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapAngle = value;
                else this.SnapAngle = value;
            }
        }
        /// <summary>
        /// Base point of the snap grid for the current space, following the same viewport-or-layout
        /// routing.
        /// </summary>
        internal gPoint ActiveSnapBase
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapBase;
                else return this.SnapBase;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapBase = value;
                else this.SnapBase = value;
            }
        }
        /// <summary>
        /// Isometric snap setting for the current space, routed like the other Active* properties.
        /// </summary>
        internal vdRender.VdConstSnapIso ActiveSnapIso
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapIso;
                else return this.SnapIso;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapIso = value;
                else this.SnapIso = value;
            }
        }

        /// <summary>
        /// Whether snapping is on for the current space; a viewport and its layout keep separate
        /// values, so turning it on inside a viewport does not change the paper space value.
        /// </summary>
        internal bool ActiveSnapMode
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapMode;
                else return this.SnapMode;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapMode = value;
                else this.SnapMode = value;
            }
        }
        /// <summary>
        /// Snap mode flags for the current space, routed to the active viewport when one is active.
        /// </summary>
        internal vdRender.SnapModeFlags ActiveSnapModeAffect
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapModeAffect;
                else return this.SnapModeAffect;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapModeAffect = value;
                else this.SnapModeAffect = value;
            }
        }
        /// <summary>
        /// Horizontal snap spacing for the current space; X and Y spacing are kept separately and
        /// routed the same way.
        /// </summary>
        internal double ActiveSnapSpaceX
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapSpaceX;
                else return this.SnapSpaceX;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapSpaceX = value;
                else this.SnapSpaceX = value;
            }
        }
        /// <summary>
        /// Vertical snap spacing for the current space, routed like ActiveSnapSpaceX.
        /// </summary>
        internal double ActiveSnapSpaceY
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapSpaceY;
                else return this.SnapSpaceY;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapSpaceY = value;
                else this.SnapSpaceY = value;
            }
        }
        /// <summary>
        /// Snap style of the current space, read from the active viewport or from the layout's
        /// action render.
        /// </summary>
        internal vdRender.VdConstSnapStyle ActiveSnapStyle
        {
            get
            {
                if (this.ActiveViewPort != null) return this.ActiveViewPort.SnapStyle;
                else return this.SnapStyle;
            }
            set
            {
                if (this.ActiveViewPort != null) this.ActiveViewPort.SnapStyle = value;
                else this.SnapStyle = value;
            }
        }
        /// <summary>
        /// Reports the status value of the render that is currently active inside Render, so it can
        /// change as Render switches between its renders.
        /// </summary>
        [Browsable(true)]
        public int RenderStatus
        {
            get
            {
                return this.Render.ActiveRender.Status;
            }
        }
        /// <summary>
        /// True when this object is the document's Model or shares the Model's Entities collection;
        /// false when the layout has no document.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsModel
        {
            get
            {
                if (this.Document != null)
                    if (this == this.Document.Model || this.Entities == this.Document.Model.Entities) return true;
                return false;
            }
        }
        /// <summary>
        /// Gets the Entities collection. 
        /// </summary>
        [GlobalizedCategory("Collections"), GlobalizedDisplayName("Entities"), GlobalizedDescription("Get the collection of vdFigures drawn in this layout."), ScriptSerialize]
        public virtual vdEntities Entities
        {
            get
            {
                // Creates the collection on first access and ties it to this layout as owner, and
                // to the document when one is set; the second argument is the negation of
                // IsDocumentRegister.
                if (this.mEntities == null)
                {
                    this.mEntities = new vdEntities();
                    this.mEntities.InternalSetOwner(this);
                    if (this.Document != null) this.mEntities.SetDocument(this.Document, !this.IsDocumentRegister);
                }
                return this.mEntities;
            }
        }
        /// <summary>
        /// Asks the Entities collection for its viewport figures; the array may hold null entries,
        /// which GetVisibleViewports skips.
        /// </summary>
        internal vdViewport[] GetViewports()
        {
            return this.Entities.GetViewports();
        }
        /// <summary>
        /// Builds a new array each call with only the non-null viewports whose IsVisible returns
        /// true; with no viewports the array is empty.
        /// </summary>
        public vdArray<Iviewport> GetVisibleViewports()
        {
            vdViewport[] viewports = this.GetViewports();
            vdArray<Iviewport> arr = new vdArray<Iviewport>();
            for (int i = 0; i < viewports.Length; i++)
            {
                Iviewport vp = viewports[i];
                if (vp != null)
                    if (vp.IsVisible()) arr.AddItem(vp);
            }
            return arr;
        }
        #region EXTENDED PROPERTIES
        [GlobalizedCategory("View"), GlobalizedDisplayName("ShowUCSAxis"), GlobalizedDescription("Get/Set a value representing if the axis will be drawn."), NeedRefresh]
        public bool ShowUCSAxis
        {
            get { return this.Render.ShowUCSAxis; }
            // Returns early when the value is unchanged, so no history or events occur; a listener
            // returning false from RaiseOnBeforeModify cancels the change before history is
            // recorded.
            set
            {
                if (this.ShowUCSAxis == value) return;
                if (!RaiseOnBeforeModify("ShowUCSAxis", value)) return;
                AddHistory("ShowUCSAxis", value);
                this.Render.ShowUCSAxis = value;
                RaiseOnAfterModify("ShowUCSAxis");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("ViewSize"), GlobalizedDescription("Get/Set the view size of View Window in D.U."), NeedRedraw, TypeConverter(typeof(MiviTro.Geometry.DoubleLinearConverter)), ScriptSerialize]
        public double ViewSize
        {
            get { return this.Render.ViewSize; }
            set
            {
                // Uses exact double equality, so any difference, however small, goes through the
                // full modify path.
                if (this.ViewSize.Equals(value)) return;
                if (!RaiseOnBeforeModify("ViewSize", value)) return;
                AddHistory("ViewSize", value);
                this.Render.ViewSize = value;
                RaiseOnAfterModify("ViewSize");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("ColorPalette"), GlobalizedDescription("Get/Set the output color palette."), NeedRedraw, ScriptSerialize(default(vdRender.ColorDisplay))]
        public vdRender.ColorDisplay ColorPalette
        {
            get { return this.Render.ColorPalette; }
            set
            {
                if (this.ColorPalette == value) return;
                if (!RaiseOnBeforeModify("ColorPalette", value)) return;
                AddHistory("ColorPalette", value);
                this.Render.ColorPalette = value;
                RaiseOnAfterModify("ColorPalette");
            }
        }
        /// <summary>
        /// Writes straight to the render without the before/after events or undo history used by
        /// the other view properties.
        /// </summary>
        [GlobalizedCategory("View"), GlobalizedDisplayName("RenderingFilter"), GlobalizedDescription("Represents the filter effect that will be applied after the rendering results."), NeedRedraw]
        public vdRender.RenderingFilterFlag RenderingFilter
        {
            get { return this.Render.RenderingFilter; }
            set { this.Render.RenderingFilter = value; }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("ViewCenter"), GlobalizedDescription("Get/Set the coordinates of the center point of view in Current Coordinate System."), NeedRedraw, ScriptSerialize]
        public gPoint ViewCenter
        {
            get { return this.Render.ViewCenter; }
            set
            {
                // Compares points with AreEqual before raising events, so setting the same center
                // again does not add history.
                if (this.ViewCenter.AreEqual(value)) return;
                if (!RaiseOnBeforeModify("ViewCenter", value)) return;
                AddHistory("ViewCenter", value);
                this.Render.ViewCenter = value;
                RaiseOnAfterModify("ViewCenter");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("RenderMode"), GlobalizedDescription("Get/Set a value representing the render mode of the layout object(Wire 2d, render 3d etc...)."), NeedRedraw, ScriptSerialize]
        public vdRender.Mode RenderMode
        {
            get { return this.Render.RenderMode; }
            set
            {
                if (value == this.RenderMode) return;
                if (!RaiseOnBeforeModify("RenderMode", value)) return;
                AddHistory("RenderMode", value);
                this.Render.RenderMode = value;
                RaiseOnAfterModify("RenderMode");
            }
        }
        /// <summary>
        /// Stores the value as the render's CurrentMatrix, so setting it replaces the current
        /// world-to-view transform used for drawing.
        /// </summary>
        [Browsable(false), ScriptSerialize]
        public Matrix World2ViewMatrix
        {
            get { return this.Render.CurrentMatrix; }
            set
            {
                if (this.World2ViewMatrix.Equals(value)) return;
                if (!RaiseOnBeforeModify("World2ViewMatrix", value)) return;
                AddHistory("World2ViewMatrix", value);
                this.Render.CurrentMatrix = value;
                RaiseOnAfterModify("World2ViewMatrix");
            }
        }
        [Browsable(false), ScriptSerialize]
        public int DisplayWidth
        {
            get { return this.Render.Width; }
        }
        [Browsable(false), ScriptSerialize]
        public int DisplayHeight
        {
            get { return this.Render.Height; }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("ViewDir"), GlobalizedDescription("Get a vector object representing the view direction of the layout.")]
        public Vector ViewDir
        {
            get { return this.Render.ViewDir; }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("TwistAngle"), GlobalizedDescription("Get the angle relative to the world to view plane."), TypeConverter(typeof(MiviTro.Geometry.DoubleAngularConverter))]
        public double TwistAngle
        {
            get { return this.Render.TwistAngle; }
        }
        /// <summary>
        /// Has no equality check, so every assignment records history and raises both events even
        /// when the color is the same.
        /// </summary>
        [GlobalizedCategory("View"), GlobalizedDisplayName("BkColorEx"), GlobalizedDescription("Get/Set the background color of the vdLayout object."), Editor(typeof(MiviTro.Professional.vdObjects.SystemColorEditorWithRedraw), typeof(UITypeEditor)), ScriptSerialize]
        public System.Drawing.Color BkColorEx
        {
            get { return this.mBkColorEx; }
            set
            {
                if (!RaiseOnBeforeModify("BkColorEx", value)) return;
                AddHistory("BkColorEx", value);
                this.mBkColorEx = value;
                RaiseOnAfterModify("BkColorEx");
            }
        }
        /// <summary>
        /// Like BkColorEx, every assignment goes through the full modify path, even with an
        /// unchanged color.
        /// </summary>
        [GlobalizedCategory("View"), GlobalizedDisplayName("BkGradientColor"), GlobalizedDescription("Get/Set the second color for gradient fading effect of the background."), System.ComponentModel.Editor(typeof(MiviTro.Professional.vdObjects.SystemColorEditorWithRedraw), typeof(System.Drawing.Design.UITypeEditor)), ScriptSerialize]
        public System.Drawing.Color BkGradientColor
        {
            get { return this.Render.BkGradientColor; }
            set
            {
                if (!RaiseOnBeforeModify("BkGradientColor", value)) return;
                AddHistory("BkGradientColor", value);
                this.Render.BkGradientColor = value;
                RaiseOnAfterModify("BkGradientColor");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("BkGradientAngle"), GlobalizedDescription("Get/Set the background gradient direction angle."), Editor(typeof(getAngleUITypeEditor), typeof(UITypeEditor)), TypeConverter(typeof(MiviTro.Geometry.DoubleAngularConverter)), NeedRedraw, ScriptSerialize(0.0)]
        public double BkGradientAngle
        {
            get { return this.Render.BkGradientAngle; }
            set
            {
                // Uses AreEqualAngle rather than exact equality, so angles within that
                // comparison's tolerance count as unchanged and add no history.
                if (MiviTro.Geometry.Globals.AreEqualAngle(this.BkGradientAngle, value)) return;
                if (!RaiseOnBeforeModify("BkGradientAngle", value)) return;
                AddHistory("BkGradientAngle", value);
                this.Render.BkGradientAngle = value;
                RaiseOnAfterModify("BkGradientAngle");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("CurveResolution"), GlobalizedDescription("Get/Set the curve resolution of the vdLayout object.")]
        public int CurveResolution
        {
            get { return this.Render.CurveResolution; }
            set
            {
                // Integer compare; an equal resolution returns before any event or history.
                if (this.CurveResolution == value) return;
                if (!RaiseOnBeforeModify("CurveResolution", value)) return;
                AddHistory("CurveResolution", value);
                this.Render.CurveResolution = value;
                RaiseOnAfterModify("CurveResolution");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("PixelSize"), GlobalizedDescription("Get the size in Drawing Units of one(1) window pixel.")]
        public double PixelSize
        {
            get { return this.Render.PixelSize; }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("LensAngle"), GlobalizedDescription("Represents the Lens Angle in degrees of the vdLayout object."), NeedRedraw, TypeConverter(typeof(MiviTro.Geometry.DoubleLinearConverterDecimalDefault)), ScriptSerialize]
        public double LensAngle
        {
            // The check compares the raw value before normalization, so a value that FixAngle maps
            // onto the stored angle still goes through the modify path.
            get { return this.Render.LensAngle; }
            set
            {
                if (this.LensAngle.Equals(value)) return;
                if (!RaiseOnBeforeModify("LensAngle", value)) return;
                AddHistory("LensAngle", value);
                // Converts the degrees to radians, normalizes them with FixAngle, and converts
                // back, so the render always gets the normalized angle in degrees.
                this.Render.LensAngle = MiviTro.Geometry.Globals.RadiansToDegrees(MiviTro.Geometry.Globals.FixAngle(MiviTro.Geometry.Globals.DegreesToRadians(value)));
                RaiseOnAfterModify("LensAngle");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("FocalLength"), GlobalizedDescription("Get/Set the focal length of the layout."), NeedRedraw, TypeConverter(typeof(MiviTro.Geometry.DoubleLinearConverter)), ScriptSerialize]
        public double FocalLength
        {
            get { return this.Render.FocalLength; }
            set
            {
                if (this.FocalLength.Equals(value)) return;
                if (!RaiseOnBeforeModify("FocalLength", value)) return;
                AddHistory("FocalLength", value);
                this.Render.FocalLength = value;
                RaiseOnAfterModify("FocalLength");
            }
        }
        [GlobalizedCategory("View"), GlobalizedDisplayName("PerspectiveMod"), GlobalizedDescription("Get/Set the perspective mode of the layout."), NeedRedraw, ScriptSerialize]
        public vdRender.VdConstPerspectiveMod PerspectiveMod
        {
            get { return this.Render.PerspectiveMod; }
            set
            {
                if (this.PerspectiveMod.Equals(value)) return;
                if (!RaiseOnBeforeModify("PerspectiveMod", value)) return;
                AddHistory("PerspectiveMod", value);
                this.Render.PerspectiveMod = value;
                RaiseOnAfterModify("PerspectiveMod");
            }
        }
        [Browsable(false)]
        public vdRender Render
        {
            // Creates a MultiRender the first time it is read; later reads return the same
            // instance, so the view properties share one render.
            get
            {
                if (this.mRender == null)
                {
                    this.mRender = new MiviTro.Render.MultiRender();
                }
                return this.mRender;
            }
        }
        [Browsable(false)]
        public MiviTro.Geometry.Matrix World2UserMatrix
        {
            get { return this.mWorld2UserMatrix; }
            // The value is copied into the existing matrix with CopyFrom, so the layout keeps its
            // own instance and later changes to the caller's matrix do not affect it.
            set
            {
                if (this.World2UserMatrix.Equals(value)) return;
                if (!RaiseOnBeforeModify("World2UserMatrix", value)) return;
                AddHistory("World2UserMatrix", value);
                this.mWorld2UserMatrix.CopyFrom(value);
                RaiseOnAfterModify("World2UserMatrix");
            }
        }
        [Browsable(false)]
        public MiviTro.Geometry.Matrix Pixel2ViewMatrix
        {
            get { return this.Render.Pixel2ViewMatrix; }
        }
        /// <summary>
        /// Computes the inverse of World2UserMatrix on every read, returning a new matrix each
        /// time.
        /// </summary>
        [Browsable(false)]
        public MiviTro.Geometry.Matrix User2WorldMatrix
        {
            get { return this.World2UserMatrix.GetInvertion(); }
        }
        [Browsable(false)]
        public MiviTro.Geometry.Matrix View2WorldMatrix
        {
            get { return this.Render.View2Worldmatrix; }
        }
        /// <summary>
        /// Reads the mRender field directly, not the Render property, so the render object must
        /// already exist when this or the other snap properties below are used.
        /// </summary>
        [GlobalizedCategory("Grid"), GlobalizedDisplayName("SnapStyle"), GlobalizedDescription("Get/Set the snap style of the layout.The snap style affects the cursor-axis display."), NeedRefresh]
        public vdRender.VdConstSnapStyle SnapStyle
        {
            get { return this.mRender.ActionRender.SnapStyle; }
            set
            {
                if (this.SnapStyle.Equals(value)) return;
                if (!RaiseOnBeforeModify("SnapStyle", value)) return;
                AddHistory("SnapStyle", value);
                this.mRender.ActionRender.SnapStyle = value;
                RaiseOnAfterModify("SnapStyle");
            }
        }
        /// <summary>
        /// Stored in the action render, like SnapStyle; it is the layout-level value that
        /// ActiveSnapIso uses when no viewport is active.
        /// </summary>
        [GlobalizedCategory("Grid"), GlobalizedDisplayName("SnapIso"), GlobalizedDescription("Get/Set the snap iso for the vdlayout object. The snap iso affects the cursor-axis display."), NeedRefresh]
        public vdRender.VdConstSnapIso SnapIso
        {
            get { return this.mRender.ActionRender.SnapIso; }
            set
            {
                if (this.SnapIso.Equals(value)) return;
                if (!RaiseOnBeforeModify("SnapIso", value)) return;
                AddHistory("SnapIso", value);
                this.mRender.ActionRender.SnapIso = value;
                RaiseOnAfterModify("SnapIso");
            }
        }
        /// <summary>
        /// Compared with AreEqualAngle, so near-equal angles add no history; the value is kept in
        /// the action render.
        /// </summary>
        [GlobalizedCategory("Grid"), GlobalizedDisplayName("SnapAngle"), GlobalizedDescription("Get/Set the snap angle of the vdlayout object.The snap agnel affectes the grid angle and also the cursor-axis display angle."), Editor(typeof(getAngleUITypeEditor), typeof(UITypeEditor)), TypeConverter(typeof(MiviTro.Geometry.DoubleAngularConverter)), NeedRefresh]
        public double SnapAngle
        {
            get { return this.mRender.ActionRender.SnapAngle; }
            set
            {
                if (MiviTro.Geometry.Globals.AreEqualAngle(this.SnapAngle, value)) return;
                if (!RaiseOnBeforeModify("SnapAngle", value)) return;
                AddHistory("SnapAngle", value);
                this.mRender.ActionRender.SnapAngle = value;
                RaiseOnAfterModify("SnapAngle");
            }
        }
        /// <summary>
        /// A plain flag with no events or history.
        /// </summary>
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("DisableShowPrinterPaper"), GlobalizedDescription("Get/Set if the default paper printer will be drawn at the active layout."), NeedRedraw]
        public bool DisableShowPrinterPaper
        {
            get { return this.mDisableShowPrinterPaper; }
            set { this.mDisableShowPrinterPaper = value; }
        }
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("Name"), GlobalizedDescription("Get/Set the unique name of the vdlayout object."), ScriptSerialize]
        public string Name
        {
            // Supplies a default name the first time the name is read while unset, and stores it
            // so later reads return the same string.
            get
            {
                if (this.mName == null) this.mName = "Unonymus";
                return this.mName;
            }
            set
            {
                // Compares with the invariant culture, so a name that differs only in case is
                // treated as a change.
                if (String.Compare(value, this.mName, StringComparison.InvariantCulture) == 0) return;
                // Listeners are asked before the name is validated, so a vetoed invalid name
                // returns silently, while an allowed invalid name throws
                // InvalidTableNameException.
                if (!RaiseOnBeforeModify("Name", value)) return;
                if (!MiviTro.Professional.Exceptions.InvalidTableNameException.IsTableNameValid(value)) throw new MiviTro.Professional.Exceptions.InvalidTableNameException();
                // Only when the owner is the vdLayouts collection are names checked for
                // uniqueness; FindName returning another layout throws CannotRenameException,
                // while finding this layout itself is allowed.
                if (this.Owner != null)
                    if (this.Owner is MiviTro.Professional.vdCollections.vdLayouts)
                    {
                        MiviTro.Professional.vdCollections.vdLayouts owner = this.Owner as MiviTro.Professional.vdCollections.vdLayouts;
                        vdLayout newLayout = owner.FindName(value);
                        if (newLayout != null)
                            if (newLayout != this) throw new MiviTro.Professional.Exceptions.CannotRenameException(value);
                    }
                AddHistory("Name", value);
                this.mName = value;
                RaiseOnAfterModify("Name");
            }
        }
        /// <summary>
        /// With more than one action stacked, only the top action is cancelled. With a single
        /// action, it is cancelled only if it is an ActionManager and clearGrips is true, in which
        /// case its grips are cleared and it is hidden.
        /// </summary>
        internal void CancelAction(bool clearGrips)
        {
            MiviTro.Actions.BaseAction act = this.OverAllActiveAction;
            if (act != null)
            {
                if (this.OverAllActiveActions.Count > 1) act.CancelAction(act);
                else
                {
                    if (act is MiviTro.Professional.Actions.ActionManager)
                    {
                        MiviTro.Professional.Actions.ActionManager am = act as MiviTro.Professional.Actions.ActionManager;
                        if (clearGrips) { am.ClearGrips(); am.Hide(); }
                    }
                }
            }
        }
        public void ModiFyActiveViewport(MiviTro.Render.Iviewport vport)
        {   
            // A value that is not a vdViewport becomes null, which switches the layout back to
            // paper space.
            MiviTro.Professional.vdFigures.vdViewport newPort = vport as MiviTro.Professional.vdFigures.vdViewport;
            if (this.mActiveViewPort == newPort) return;
            MiviTro.Professional.vdObjects.vdScreenCube3D screen = null;
            // The running action is cancelled without clearing grips and told it is deactivated
            // before the viewport changes; the screen cube is invalidated so it redraws for the
            // new view.
            MiviTro.Actions.BaseAction act = this.OverAllActiveAction;
            if (act != null)
            {
                CancelAction(false);
                act.DeActivated();
                if (this.Document != null) screen = this.Document.getScreenBlock();
                if (screen != null) screen.Invalidate();
            }

            // The old viewport is marked inactive before the new one is checked, so it ends
            // inactive even if the new one is rejected.
            if (this.mActiveViewPort != null) this.mActiveViewPort.IsActive = false;
            // A viewport that is not in this layout's Entities is dropped, and the layout falls
            // back to having no active viewport.
            if (!this.Entities.FindItem(newPort)) newPort = null;
            if (this.mActiveViewPort != null) this.mActiveViewPort.Update();
            // The document's ActionLayout is captured before the swap, so the before and after
            // events can receive the previous layout alongside the one current after the change.
            vdLayout oldLayout = null;
            if (this.Document != null) oldLayout = this.Document.ActionLayout;
            if (this.Document != null) this.Document.RaiseOnActionLayoutBeforeDeActivated(oldLayout);
            this.mActiveViewPort = newPort;
            // The new viewport is forced visible before the activated event is raised.
            if (this.mActiveViewPort != null) this.mActiveViewPort.visibility = MiviTro.Professional.vdFigures.vdViewport.VisibilityEnum.Visible;
            if (this.Document != null) this.Document.RaiseOnActionLayoutActivated(oldLayout, this.Document.ActionLayout);
            // After marking it active, the viewport is updated and its render reloads its
            // properties, so drawing uses the viewport's settings straight away.
            if (this.mActiveViewPort != null)
            {
                this.mActiveViewPort.IsActive = true;
                this.mActiveViewPort.Update();
                this.mActiveViewPort.Render.UpdateProperties();
            }
            // Reads the action again because the current action may differ after the switch, then
            // reactivates it and invalidates the screen cube once more.
            act = this.OverAllActiveAction;
            if (act != null)
            {
                act.Activated();
                if (this.Document != null) screen = this.Document.getScreenBlock();
                if (screen != null) screen.Invalidate();
            }
        }
        [Browsable(false)]
        public virtual vdViewport ActiveViewPort
        {
            // The model layout never has an active viewport; a stored viewport that is switched
            // off is also reported as null, though it stays stored.
            get
            {
                if (this.IsModelLayout) return null;
                if (this.mActiveViewPort != null)
                    if (!this.mActiveViewPort.IsOn) return null;
                return this.mActiveViewPort;
            }
            set
            {
                // Compares with the filtered getter, so assigning null while the stored viewport
                // is switched off returns here and leaves that viewport stored.
                if (this.IsModelLayout) return;
                if (value == this.ActiveViewPort) return;
                if (!RaiseOnBeforeModify("ActiveViewPort", value)) return;
                AddHistory("ActiveViewPort", value);
                ModiFyActiveViewport(value);
                RaiseOnAfterModify("ActiveViewPort");
            }
        }        
        /// <summary>
        /// Derived from ActiveViewPort rather than stored: paper space whenever there is no active
        /// viewport that is switched on, model space otherwise.
        /// </summary>
        [GlobalizedCategory("Grid"), GlobalizedDisplayName("SpaceMode"), GlobalizedDescription("Get/Set the space mode of the layout.")]
        public virtual VdConstSpaceMode SpaceMode
        {
            get
            {
                if (this.ActiveViewPort == null) return VdConstSpaceMode.SPACEMOD_PAPER;
                return VdConstSpaceMode.SPACEMOD_MODEL;
            }
            set
            {
                if (this.SpaceMode.Equals(value)) return;
                if (!RaiseOnBeforeModify("SpaceMode", value)) return;
                AddHistory("SpaceMode", value);
                // Paper space is entered by clearing the active viewport through ActiveViewPort,
                // which raises its own modify events and history inside this change.
                if (value == VdConstSpaceMode.SPACEMOD_PAPER)
                {
                    this.ActiveViewPort = null;
                }
                else if (value == VdConstSpaceMode.SPACEMOD_MODEL)
                {
                    // Only when no viewport is stored does this pick the first non-deleted
                    // viewport that is switched on, in GetViewports order. If none qualifies, or
                    // if a stored viewport is switched off, the mode stays paper space.
                    if (this.mActiveViewPort == null)
                    {
                        vdViewport[] viewports = this.GetViewports();
                        foreach (vdViewport vp in viewports)
                            if (vp != null)
                                if (!vp.Deleted && vp.IsOn)
                                {
                                    this.ActiveViewPort = vp;
                                    break;
                                }
                    }
                }
                RaiseOnAfterModify("SpaceMode");
            }
        }
        [GlobalizedCategory("Grid"), GlobalizedDisplayName("Limits"), GlobalizedDescription("Get/Set a box representing the lower-left and upper-right limits of drawing for grid displaying."), System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getUCSBoxUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)), ScriptSerialize]
        public MiviTro.Geometry.Box Limits
        {
            // Defaults to a box from the origin to (12, 9) the first time it is read.
            get
            {
                if (this.mLimits == null) this.mLimits = new MiviTro.Geometry.Box(new MiviTro.Geometry.gPoint(), new MiviTro.Geometry.gPoint(12.0, 9.0));
                return this.mLimits;
            }
            set
            {
                if (!RaiseOnBeforeModify("Limits", value)) return;
                AddHistory("Limits", value);
                // Stores a new Box built from the value, so the layout does not share the caller's
                // box; there is no equality check, so every assignment adds history.
                this.mLimits = new MiviTro.Geometry.Box(value);
                RaiseOnAfterModify("Limits");
            }
        }
        #endregion
        #endregion
    }
}
