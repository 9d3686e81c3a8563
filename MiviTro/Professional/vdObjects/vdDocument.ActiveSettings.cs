/*
 * Exposes the document's current drawing defaults ("active" layer, styles, pen and text settings),
 * its lazily created collections, and the view properties of whatever is currently shown. Most
 * setters follow one sequence: return early if the value is unchanged, let RaiseOnBeforeModify
 * veto the change, record it with AddHistory, store it, then call RaiseOnAfterModify. Line-weight
 * display settings are kept in GlobalRenderProperties rather than in fields of this class. The
 * view properties read and write the active layout's active viewport if there is one, otherwise
 * the layout itself. ActiveView feeds into ActiveLayOut, whose setter deactivates and reactivates
 * layouts and their running actions in a fixed order.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.PropertyList;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Actions;
using System.ComponentModel;
using System.Drawing;
using MiviTro.Serialize;
using System.Windows.Forms;
using MiviTro.Professional.Dialogs;
using System.Drawing.Design;
using System.Xml.Serialization;
using MiviTro.Actions;
using MiviTro.Professional.Exceptions;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// <para>Represents a document and can use to load and save a vdr,vdml and drm file.</para>
    /// Use the IvdDocument to get the COM Compatible class interface.
    /// </summary>
    public sealed partial class vdDocument: vdBaseObject, IvdDocument, IDisposable, ISupportObjectSnaps,IDocumentProperties

    {

        /// <summary>
        /// Get the dimstyles collection of the document.
        /// </summary>
        [Editor(typeof(vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("DimStyles")]
        [GlobalizedDescription("Get the dimstyles collection of the document.")]
        public vdDimstyles DimStyles
        {
            // The collection is created empty on first read, so callers never see null. Any code
            // that only reads this property still allocates it.
            get
            {
                if (mDimStyles == null) mDimStyles = new vdCollections.vdDimstyles();
                return mDimStyles;
            }
        }
        
        /// <summary>
        /// Get the layouts collection of the document.
        /// </summary>
        [ScriptSerialize()]   
        [Editor(typeof(vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("LayOuts")]
        [GlobalizedDescription("Get the layouts collection of the document.")]
        public vdLayouts LayOuts
        {
            // Created lazily, like DimStyles. ActiveLayOut's setter searches this collection, so
            // the first layout switch can create it empty.
            get
            {
                if (mLayOuts == null) mLayOuts = new vdCollections.vdLayouts();
                return mLayOuts;
            }
        }

        /// <summary>
        /// Get the lights collection of the document.
        /// </summary>
        [ScriptSerialize()]
        [Editor(typeof(vdDialogEditor),typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("Lights")]
        [GlobalizedDescription("Get the lights collection of the document.")]
        public vdLights Lights
        {
            // Created empty on first read if the field is still null.
            get
            {
                if (mLights == null) mLights=new vdLights();
                return mLights;
            }
        }

        /// <summary>
        /// Uses the same lazy creation as the other collections, but unlike LayOuts and Lights it
        /// carries no ScriptSerialize or designer attributes.
        /// </summary>
        public vdProxyClasses ProxyClasses
        {
            get
            {
                if (mProxyClasses == null) mProxyClasses=new vdProxyClasses();
                return mProxyClasses;
            }
        }

        /// <summary>
        /// Get/Set the active linetype of the document.This linetype will be used in new added objects.
        /// </summary>
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [TypeConverter(typeof(vdPrimaries.LineTypeConverterNoExpand))]
        [GlobalizedDisplayName("ActiveLineType")]
        [GlobalizedDescription("Get/Set the active linetype of the document.This linetype will be used in new added objects.")]
        public vdLineType ActiveLineType
        {
            get { return mActiveLineType; }
            set
            {
                // A new value is compared with == against the current one, so setting the same
                // instance again raises no events and adds no history.
                if (ActiveLineType == value) return;
                // A false result vetoes the change silently: no history entry, no after-modify
                // event, and no exception.
                if (!RaiseOnBeforeModify("ActiveLineType", value) ) return;
                // A linetype flagged Deleted is revived so it can serve as the active one. Null
                // gets through, and unlike ActiveLayer the value is not checked against any
                // collection.
                if ((value != null) && value.Deleted ) 
                    value.Deleted = false;
                // AddHistory runs before the field is assigned, so the old value is still in place
                // when history is recorded.
                base.AddHistory("ActiveLineType",value);
                mActiveLineType = value;
                RaiseOnAfterModify("ActiveLineType");
            }
        }

        /// <summary>
        /// Get/Set a boolean value representing if the active layer ocan be Frozen.
        /// </summary>
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("EnableActiveLayerFrozen")]
        [GlobalizedDescription("Get/Set a boolean value representing if the active layer ocan be Frozen.")]
        public bool EnableActiveLayerFrozen
        {
            get
            {
                return mEnableActiveLayerFrozen;
            }
            set
            {
                // ActiveLayer's setter reads this flag. Changing it does not recheck a layer that
                // is already active, so turning it off leaves a frozen active layer in place.
                if (mEnableActiveLayerFrozen == value) return;
                if (!RaiseOnBeforeModify("EnableActiveLayerFrozen", value)) return;
                base.AddHistory("EnableActiveLayerFrozen", value);
                mEnableActiveLayerFrozen = value;
                RaiseOnAfterModify("EnableActiveLayerFrozen");
            }
        }

        /// <summary>
        /// Get/Set the active MultiLineStyle of the document.
        /// </summary>
        [GlobalizedCategory("ActiveProperties")]
        [TypeConverter(typeof(MultiLineTypeConverterNoExpand))]
        [GlobalizedDisplayName("ActiveMultiLineStyle")]
        [GlobalizedDescription("Get/Set the active MultiLineStyle of the document.")]
        [XmlIgnore]
        public vdMultilineStyle ActiveMultiLineStyle
        {
            // Marked XmlIgnore, so XmlSerializer skips this property.
            get { return mActiveMLineStyle; }
            set
            {
                if (mActiveMLineStyle == value) return;
                // The veto event is raised before validation, so listeners may see null or a
                // foreign style that the next check then rejects with an exception.
                if (!RaiseOnBeforeModify("ActiveMultiLineStyle", value)) return;
                // Unlike ActiveLineType, null and styles not found in MultilineStyles are rejected
                // with InvalidPropertyValueException rather than ignored.
                if ((value == null) || (!this.MultilineStyles.FindItem(value)))
                    throw new InvalidPropertyValueException("ActiveMultiLineStyle");
                // A style in the collection but flagged Deleted is revived before it becomes
                // active.
                if ((value != null) && value.Deleted)
                    value.Deleted = false;
                base.AddHistory("ActiveMultiLineStyle",value);
                mActiveMLineStyle = value;
                RaiseOnAfterModify("ActiveMultiLineStyle");
            }
        }

        /// <summary>
        /// Get/Set the active layer of the document.
        /// </summary>
        [XmlIgnore]
        [ScriptSerialize()] 
        [GlobalizedCategory("ActiveProperties")]      
        [TypeConverter(typeof(vdPrimaries.LayerTypeConverterNoExpand))]
        [GlobalizedDisplayName("ActiveLayer")]
        [GlobalizedDescription("Get/Set the active layer of the document.")]
        public vdLayer ActiveLayer
        {
            get { return mActiveLayer; }
            set
            {
                if (mActiveLayer == value) return;
                // As with the multiline style, listeners are asked before the value is validated.
                if (!RaiseOnBeforeModify("ActiveLayer", value)) return;
                // The layer must be non-null and present in Layers, otherwise
                // InvalidPropertyValueException is thrown and nothing changes.
                if ((value == null) || (!this.Layers.FindItem(value)))
                    throw new InvalidPropertyValueException("ActiveLayer");
                // Frozen layers are refused unless EnableActiveLayerFrozen is true. Example: with
                // the flag false, a layer whose Frozen is true throws; with the flag true, the
                // same layer is accepted.
                if (!EnableActiveLayerFrozen)
                    if (value.Frozen) throw new InvalidPropertyValueException("ActiveLayer");

                // A layer flagged Deleted is undeleted so it can become the active layer.
                if ((value != null) && value.Deleted) 
                    value.Deleted = false;
                base.AddHistory("ActiveLayer", value);
                mActiveLayer = value;
                RaiseOnAfterModify("ActiveLayer");
            }
        }

        /// <summary>
        /// Get/Set the active dimstyle of the document.
        /// </summary>
        [GlobalizedCategory("ActiveProperties")]
        [TypeConverter(typeof(vdPrimaries.DimstyleTypeConverterNoExpand))]
        [GlobalizedDisplayName("ActiveDimStyle")]
        [GlobalizedDescription("Get/Set the active dimstyle of the document.")]
        public vdDimstyle ActiveDimStyle
        {
            get { return mActiveDimStyle; }
            set
            {
                if (ActiveDimStyle == value) return;
                // A style missing from DimStyles is ignored without an exception. This check comes
                // before RaiseOnBeforeModify, so no events fire for it either.
                if (!this.DimStyles.FindItem(value)) return;
                if (!RaiseOnBeforeModify("ActiveDimStyle", value)) return;
                if ((value != null) && value.Deleted) 
                    value.Deleted = false;
                base.AddHistory("ActiveDimStyle", value);
                mActiveDimStyle = value;
                RaiseOnAfterModify("ActiveDimStyle");
            }
        }

        /// <summary>
        /// Get/Set the active textstyle of the document.
        /// </summary>
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [TypeConverter(typeof(vdPrimaries.TextstyleTypeConverterNoExpand))]
        [GlobalizedDisplayName("ActiveTextStyle")]
        [GlobalizedDescription("Get/Set the active textstyle of the document.")]
        public vdTextstyle ActiveTextStyle
        {
            get { return mActiveTextStyle; }
            set
            {
                if (ActiveTextStyle == value) return;
                // Same rule as ActiveDimStyle: a style not in TextStyles is dropped silently,
                // before any event is raised.
                if (!TextStyles.FindItem(value)) return;
                if (!RaiseOnBeforeModify("ActiveTextStyle", value)) return;
                if ((value != null) && value.Deleted) 
                    value.Deleted = false;
                base.AddHistory("ActiveTextStyle", value);
                mActiveTextStyle = value; 
                RaiseOnAfterModify("ActiveTextStyle");
            }
        }
        
        /// <summary>
        /// Get/Set the active pen color of the document.
        /// </summary>
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActivePenColor")]
        [GlobalizedDescription("Get/Set the active pen color of the document.")]
        public vdColor ActivePenColor
        { 
            // The getter hands out the stored instance itself, so changes made through it bypass
            // the events and history below.
            get {return mActivePenColor;}
            set {
                // There is no equality check, so every assignment raises events and adds history,
                // even if the color is unchanged.
                if (!RaiseOnBeforeModify("ActivePenColor", value))  return;
                base.AddHistory("ActivePenColor", value);
                // Values are copied into the existing mActivePenColor rather than replacing the
                // reference. That field must therefore already exist, and references obtained
                // earlier from the getter see the new color.
                mActivePenColor.CopyFrom(value);
                RaiseOnAfterModify("ActivePenColor");
            }
        }
        
        /// <summary>
        /// Get/Set the active lineweight of the document.
        /// </summary>
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActiveLineWeight")]
        [GlobalizedDescription("Get/Set the active lineweight of the document.")]
        public VdConstLineWeight ActiveLineWeight
        {       
            get { return mActiveLineWeight; }
            set
            {
                // Compared with Equals, so assigning the current weight does nothing.
                if (ActiveLineWeight.Equals(value)) return;
                if (!RaiseOnBeforeModify("ActiveLineWeight",value))  return;
                base.AddHistory("ActiveLineWeight", value);
                mActiveLineWeight = value;
                RaiseOnAfterModify("ActiveLineWeight");
            }
        }
        
        /// <summary>
        /// Get/Set the active penwidth of the document.
        /// </summary>
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [TypeConverter(typeof(DoubleLinearConverter))]
        [Editor(typeof(getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("ActivePenWidth")]
        [GlobalizedDescription("Get/Set the active penwidth of the document.")]
        public double ActivePenWidth
        { 
            get { return mActivePenWidth; }
            set
            {
                // Double.Equals compares exactly: 0.30000000000000004 differs from 0.3 and counts
                // as a change, while NaN.Equals(NaN) is true, so setting NaN twice is a no-op.
                if (ActivePenWidth.Equals(value)) return;
                if (!RaiseOnBeforeModify("ActivePenWidth",value))  return;
                base.AddHistory("ActivePenWidth", value);
                mActivePenWidth = value;
                RaiseOnAfterModify("ActivePenWidth");
            }
        }
        
        /// <summary>
        /// Get/Set the active thickness of the document.
        /// </summary>
        [GlobalizedCategory("ActiveProperties")]
        [TypeConverter(typeof(DoubleLinearConverter))]
        [Editor(typeof(getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("ActiveThickness")]
        [GlobalizedDescription("Get/Set the active thickness of the document.")]
        public double ActiveThickness
        {
            // Backed by mActivehickness. The setter accepts any double, including zero and
            // negative values.
            get { return mActivehickness; }
            set
            {
                if (ActiveThickness.Equals(value)) return;
                if (!RaiseOnBeforeModify("ActiveThickness",value))  return;
                base.AddHistory("ActiveThickness", value);
                mActivehickness = value;
                RaiseOnAfterModify("ActiveThickness");
            }
        }
        
        /// <summary>
        /// Get/Set the active hatch properties of the document.
        /// </summary>
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActiveHatchProperties")]
        [GlobalizedDescription("Get/Set the active hatch properties of the document.")]
        public vdHatchProperties ActiveHatchProperties
        { 
            // The getter creates an empty instance on first read, so the setter can always copy
            // into it.
            get {if (mActiveHatchProperties==null) {mActiveHatchProperties=new vdHatchProperties();} 
                return mActiveHatchProperties;}
            set
            {
                // There is no equality check, so each assignment raises events and history. The
                // setter copies into the existing object rather than replacing it.
                if (!RaiseOnBeforeModify("ActiveHatchProperties",value))  return;
                base.AddHistory("ActiveHatchProperties", value);
                // The copy goes through the getter rather than the field, so it still works if the
                // field was null at that moment.
                ActiveHatchProperties.CopyFrom(value);
                RaiseOnAfterModify("ActiveHatchProperties");
            }
        }
        
        /// <summary>
        /// Get/Set the point style mode of the document.
        /// </summary>
        [NeedRedraw()]
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [Editor(typeof(vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("PointStyleMode")]
        [GlobalizedDescription("Get/Set the point style mode of the document.")]
        public int PointStyleMode
        {
            get { return mPointStyleMode; }
            set
            {
                // Any int is accepted; the setter does no range check on the mode value.
                if (PointStyleMode.Equals(value)) return;
                if (!RaiseOnBeforeModify("PointStyleMode",value))  return;
                base.AddHistory("PointStyleMode", value);
                mPointStyleMode = value;
                RaiseOnAfterModify("PointStyleMode");
            }            
        }

        /// <summary>
        /// Get/Set the point style size of the document.
        /// </summary>
        [NeedRedraw()]
        [ScriptSerialize()]
        [GlobalizedCategory("ActiveProperties")]
        [Editor(typeof(vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(DoubleLinearConverter))]
        [GlobalizedDisplayName("PointStyleSize")]
        [GlobalizedDescription("Get/Set the point style size of the document.")]
        public double PointStyleSize
        {
            get { return mPointStyleSize; }
            set
            {
                // Like PointStyleMode, this is stored exactly as given, with no bounds check. It
                // shares the same dialog editor.
                if (PointStyleSize.Equals(value)) return;
                if (!RaiseOnBeforeModify("PointStyleSize",value))  return;
                base.AddHistory("PointStyleSize", value);
                mPointStyleSize = value;
                RaiseOnAfterModify("PointStyleSize");
            }
        }

        /// <summary>
        /// Get/Set the active linetype scale of the document.
        /// </summary>
        [ScriptSerialize(1.0)]
        [NeedRedraw()]
        [TypeConverter(typeof(DoubleLinearConverterDecimalDefault))]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("LineTypeScale")]
        [GlobalizedDescription("Get/Set the active linetype scale of the document.")]
        public double LineTypeScale
        {
            get { return mLineTypeScale; }
            set
            {
                // Zero and negative scales are accepted here, and any check is left to listeners
                // of RaiseOnBeforeModify. Comparison is an exact Double.Equals.
                if (LineTypeScale.Equals(value)) return;
                if (!RaiseOnBeforeModify("LineTypeScale",value))  return;
                base.AddHistory("LineTypeScale", value);
                mLineTypeScale = value;
                RaiseOnAfterModify("LineTypeScale");
            }
        }

        /// <summary>
        /// Get/Set the active text horizontal justification of the document.
        /// </summary>
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActiveTextHorJustify")]
        [GlobalizedDescription("Get/Set the active text horizontal justification of the document.")]
        public VdConstHorJust ActiveTextHorJustify
        {
            get { return mActiveTextHorJustify; }
            set
            {
                // Follows the standard sequence: unchanged values are ignored, vetoes cancel
                // silently, and otherwise history is added before the field is stored.
                if (ActiveTextHorJustify.Equals(value)) return;
                if (!RaiseOnBeforeModify("ActiveTextHorJustify", value))  return;
                base.AddHistory("ActiveTextHorJustify", value);
                mActiveTextHorJustify = value;
                RaiseOnAfterModify("ActiveTextHorJustify");
            }
        }
        
        /// <summary>
        /// Get/Set the active text vertical justification of the document.
        /// </summary>
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActiveTextVerJustify")]
        [GlobalizedDescription("Get/Set the active text vertical justification of the document.")]
        public VdConstVerJust ActiveTextVerJustify
        {
            get { return mActiveTextVerJustify; }
            set
            {
                // Same sequence as ActiveTextHorJustify, for the vertical setting.
                if (ActiveTextVerJustify.Equals(value)) return;
                if (!RaiseOnBeforeModify("ActiveTextVerJustify",value))  return;
                base.AddHistory("ActiveTextVerJustify", value);
                mActiveTextVerJustify = value;
                RaiseOnAfterModify("ActiveTextVerJustify");
            }
        }
       
        
        /// <summary>
        /// Get/Set the line weight value of the document.This value is used when an object has LW_DOCUMENTDEFAULT as lineweight.
        /// </summary>
        [ScriptSerialize()]
        [NeedRedraw()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("LineWeight")]
        [GlobalizedDescription("Get/Set the line weight value of the document.This value is used when an object has LW_DOCUMENTDEFAULT as lineweight.")]
        public VdConstLineWeight LineWeight
        {
            get { return mLineWeight; }
            set
            {
                // This is the document-wide fallback described above, kept separately from
                // ActiveLineWeight; the two fields are set independently.
                if (LineWeight.Equals(value)) return;
                if (!RaiseOnBeforeModify("LineWeight", value))  return;
                base.AddHistory("LineWeight", value);
                mLineWeight = value;
                RaiseOnAfterModify("LineWeight");
            }
        }
        
        /// <summary>
        /// Get/Set a boolean value representing if the line weights of the objects will be displayed or not.
        /// </summary>
        [ScriptSerialize()]
        [NeedRedraw()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("LineWeightDisplay")]
        [GlobalizedDescription("Get/Set a boolean value representing if the line weights of the objects will be displayed or not.")]
        public bool LineWeightDisplay
        {
            // Reads and writes GlobalRenderProperties instead of a field of this class, so
            // anything else reading that object sees the same flag.
            get { return GlobalRenderProperties.LineWeightDisplay; }
            set 
            {
                // The current value is read from GlobalRenderProperties, so the no-change check
                // reflects changes made there by other code.
                if (LineWeightDisplay.Equals(value)) return;
                if (!RaiseOnBeforeModify("LineWeightDisplay",value))  return;
                base.AddHistory("LineWeightDisplay", value);
                GlobalRenderProperties.LineWeightDisplay=value; 
                RaiseOnAfterModify("LineWeightDisplay");
            }
        }
        
        /// <summary>
        /// Get/Set the scale factor for displaying line weights on screen for model space only.
        /// </summary>
        [ScriptSerialize()]
        [NeedRedraw()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("LineWeightDisplayScale")]
        [GlobalizedDescription("Get/Set the scale factor for displaying line weights on screen for model space only.")]
        public double LineWeightDisplayScale
        {
            // Stored in GlobalRenderProperties, like LineWeightDisplay. Any double is accepted.
            get { return GlobalRenderProperties.LineWeightDisplayScale; }
            set 
            {
                if (LineWeightDisplayScale.Equals(value)) return;
                if (!RaiseOnBeforeModify("LineWeightDisplayScale",value))
                    return;
                base.AddHistory("LineWeightDisplayScale", value);
                GlobalRenderProperties.LineWeightDisplayScale = value;
                RaiseOnAfterModify("LineWeightDisplayScale");
            }
        }
        
        /// <summary>
        /// Get the model of the document.
        /// </summary>
        [GlobalizedCategory("Misc")]
        [TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
        [GlobalizedDisplayName("Model")]
        [GlobalizedDescription("Get the model of the document.")]
        [ScriptSerialize(CanUseHandleRef=false)]
        public vdLayout  Model
        {
            get
            {
                // DisableShowPrinterPaper is set only when the model layout is created here, so a
                // later change to it is not overridden by this getter.
                if (mModel == null) {
                    mModel=new vdLayout();
                    mModel.DisableShowPrinterPaper=true;
                }
                return mModel;
            }
        }

        /// <summary>
        /// Delegates to the ActiveLayOut setter, so the same rules apply: a layout that is neither
        /// in LayOuts nor Model is silently ignored.
        /// </summary>
        public void SelectActivelayout(vdLayout layout)
        {
            ActiveLayOut = layout;
        }

        /// <summary>
        /// Get/Set the active layout(model or a layout) of the document.
        /// </summary>
        [ScriptSerialize()]
        [NeedRedraw()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActiveLayOut")]
        [GlobalizedDescription("Get/Set the active layout(model or a layout) of the document.")]
        public vdLayout ActiveLayOut
        {
            get {

                // An unset active layout falls back to Model and is stored, so the getter never
                // returns null.
                if (mActiveLayOut == null)
                    mActiveLayOut = this.Model;
                return mActiveLayOut;  
            }
            set
            {
                // Because the getter falls back to Model, assigning Model to a fresh document is a
                // no-op.
                if (value == ActiveLayOut) return;
                // A non-null value must be in LayOuts or be Model itself (Model is checked
                // separately from the collection); otherwise the call returns without events.
                if (value!=null)
                    if ((!this.LayOuts.FindItem(value)) && (value != this.Model))
                        return;
                if (!RaiseOnBeforeModify("ActiveLayOut", value)) return;
                // The running action of the current layout is deactivated before anything changes.
                // After the switch, the action of the new layout is fetched again and activated.
                BaseAction p = ActiveLayOut.OverAllActiveAction;
                if (p != null) p.DeActivated();
                // The previous action layout is captured before the switch so the events at the
                // end can report both the old and the new one.
                vdLayout oldActionLayout=this.ActionLayout;
                vdLayout oldLo = this.ActiveLayOut;
                if ((value != null) && value.Deleted) 
                    value.Deleted = false;
                base.AddHistory("ActiveLayOut", value);
                vdLayout newLo = value;
                // Null means Model. Example: when Model is active and null is assigned, the early
                // check passes (null is not Model), newLo becomes Model, and the block below is
                // skipped. Model is still deactivated and reactivated, and all events fire.
                if (newLo == null) newLo = this.Model;
                if (oldLo != newLo)
                {
                    // This runs only on a real switch. The old layout's actions are cleared, the
                    // old layout becomes the reported old action layout, and the new layout is
                    // invalidated so it repaints.
                    ActionRemoveAll(true, false);
                    oldActionLayout = oldLo;  
                    newLo.Invalidate();
                }
                // The order matters: first the before-deactivated event, then the old layout's
                // DeActivated, then the field change, then the new layout's Activated, and finally
                // the after-modify and action-layout-activated events.
                RaiseOnActionLayoutBeforeDeActivated(oldActionLayout);
                ActiveLayOut.DeActivated();  
                this.mActiveLayOut = newLo;
                // After the switch, ActiveView is either null or a view whose ViewLayout is the
                // new layout; a view of another layout is dropped.
                if (this.mActiveView != null)
                {
                    if (this.mActiveView.ViewLayout != this.mActiveLayOut)
                        this.mActiveView = null;  
                }
                this.mActiveLayOut.Activated();  
                RaiseOnAfterModify("ActiveLayOut"); 
                RaiseOnActionLayoutActivated(oldActionLayout, this.ActionLayout);
                p = ActiveLayOut.OverAllActiveAction;
                if (p  != null) p.Activated(); 
            }
        }

        
        /// <summary>
        /// Get/Set the active view of the document.
        /// </summary>
        [NeedRedraw()]
        [GlobalizedCategory("ActiveProperties")]
        [GlobalizedDisplayName("ActiveView")]
        [GlobalizedDescription("Get/Set the active view of the document.")]
        [ScriptSerialize()] 
        public vdView ActiveView
        {
            get { return mActiveView; }
            set
            {
                // There is no equality check, so reassigning the same view repeats the whole
                // sequence, including the layout update.
                if (!RaiseOnBeforeModify("ActiveView", value)) return;
                // These two calls bracket the view assignment and the ActiveLayOut change it
                // triggers, so both history entries fall between the same pair.
                this.UndoHistory.StoreUndoGroup(true);
                base.AddHistory("ActiveView", value);
                this.mActiveView = value;
                // A null view, or a view with no ViewLayout, is only stored; the active layout
                // stays as it is.
                if (mActiveView != null)
                    if (mActiveView.ViewLayout != null)
                    {
                        // The layout takes its settings from the view before it is activated. If
                        // the ActiveLayOut setter then ignores it (not in LayOuts and not Model)
                        // or vetoes it, mActiveView is left pointing at a view of a non-active
                        // layout.
                        mActiveView.ViewLayout.SetFromView(mActiveView);  
                        this.ActiveLayOut = mActiveView.ViewLayout;
                    }
                this.UndoHistory.StoreUndoGroup(false);
                RaiseOnAfterModify("ActiveView");
            }

        }

        /// <summary>
        /// Get/Set the active RenderingView(model or a layout or a viewport) of the document.
        /// </summary>
        [Browsable(false)]
        public IvdRenderingView ActiveRenderingView
        {
            get
            {
                // Returns the active viewport when one exists, otherwise the active layout itself.
                if (ActiveLayOut.ActiveViewPort == null)
                    return ActiveLayOut;
                return ActiveLayOut.ActiveViewPort;
            }
        }
        

        
        /// <summary>
        /// Get the ToolTip window dispaly properties.
        /// </summary>
        [GlobalizedCategory("Globals")]
        [GlobalizedDisplayName("ToolTipDispProps")]
        [GlobalizedDescription("Get the ToolTip window dispaly properties.")]
        public ToolTipDisplayProps ToolTipDispProps
        {
            get
            {
                // Read-only and returned as stored; there is no lazy creation here, unlike the
                // collections.
                return mToolTipDispProps;
            }

        } 
        
        /// <summary>
        /// Get the PolarTrack tooltip window display properties.
        /// </summary>
        [GlobalizedCategory("Grid")]
        [GlobalizedDisplayName("PolarTrackDispProps")]
        [GlobalizedDescription("Get the PolarTrack tooltip window display properties.")]
        public ToolTipDisplayProps PolarTrackDispProps
        {
            get
            {
                // Same type as ToolTipDispProps but a separate field, so the two sets of settings
                // are independent.
                return mPolarTrackDispProps;
            }

        }
        
        /// <summary>
        /// Get/Set the render mode of the active viewport(if exist) or the active layout(model or a layout) of the document.
        /// </summary>
        [NeedRedraw()]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("RenderMode")]
        [GlobalizedDescription("Get/Set the render mode of the active viewport(if exist) or the active layout(model or a layout) of the document.")]
        public vdRender.Mode RenderMode
        {
            get {
                    // Forwards to the active viewport if there is one, otherwise to the active
                    // layout. This class adds no history or modify events of its own here.
                    if ( ActiveLayOut.ActiveViewPort != null )
                        return ActiveLayOut.ActiveViewPort.RenderMode;
                    return ActiveLayOut.RenderMode;
                }
            set {
                    if ( ActiveLayOut.ActiveViewPort != null )
                        ActiveLayOut.ActiveViewPort.RenderMode = value;
                    else
                        ActiveLayOut.RenderMode = value;
            }
        }

        /// <summary>
        /// Get/Set the viewsize of the active viewport(if exist) or the active layout(model or a layout) of the document.
        /// </summary>
        [NeedRedraw()]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("ViewSize")]
        [GlobalizedDescription("Get/Set the viewsize of the active viewport(if exist) or the active layout(model or a layout) of the document.")]
        [TypeConverter(typeof(DoubleLinearConverter))]
        public double ViewSize
                {
                    // Same forwarding as RenderMode. The value goes to whichever target is active
                    // at the moment of the call.
                    get { if ( ActiveLayOut.ActiveViewPort != null )
                                return ActiveLayOut.ActiveViewPort.ViewSize;
                            return ActiveLayOut.ViewSize;
                        }

                    set
                    {
                        if ( ActiveLayOut.ActiveViewPort != null )
                            ActiveLayOut.ActiveViewPort.ViewSize = value;
                        else
                            ActiveLayOut.ViewSize = value;
                    }
                }

        
        /// <summary>
        /// Get/Set the output color palette.
        /// </summary>
        [NeedRedraw()]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("ColorPalette")]
        [GlobalizedDescription("Get/Set the output color palette.")]
        public vdRender.ColorDisplay ColorPalette
        {
            get {
                    // Forwarded like RenderMode, so switching viewports or layouts changes what
                    // this property reports.
                    if ( ActiveLayOut.ActiveViewPort != null )
                        return ActiveLayOut.ActiveViewPort.ColorPalette;
                    return ActiveLayOut.ColorPalette;
                }
            set 
            { 
                if ( ActiveLayOut.ActiveViewPort != null )
                    ActiveLayOut.ActiveViewPort.ColorPalette = value;
                else
                    ActiveLayOut.ColorPalette = value;
            }
        }

        /// <summary>
        /// Represents the filter effect that will be applied after the rendering results.
        /// </summary>
        [NeedRedraw()]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("RenderingFilter")]
        [GlobalizedDescription("Represents the filter effect that will be applied after the rendering results.")]
        public vdRender.RenderingFilterFlag RenderingFilter
        {
            get
            {
                // Same viewport-or-layout forwarding. There are no document-level events or
                // history here.
                if (ActiveLayOut.ActiveViewPort != null)
                        return ActiveLayOut.ActiveViewPort.RenderingFilter;
                    return ActiveLayOut.RenderingFilter;
            }
            set
            {
                if (ActiveLayOut.ActiveViewPort != null)
                    ActiveLayOut.ActiveViewPort.RenderingFilter = value;
                else
                    ActiveLayOut.RenderingFilter = value;
            }
        }

        /// <summary>
        /// Get/Set the color used for background..
        /// </summary>
        [NeedRedraw()]
        [GlobalizedCategory("View")]
        [GlobalizedDisplayName("Background")]
        [GlobalizedDescription("Get/Set the color used for background..")]
        public Color Background
        {
            get
            {
                // When a viewport is active, only its BkColorEx is considered; an empty one falls
                // straight through to Palette.Background, skipping the layout's own BkColorEx.
                if (ActiveLayOut.ActiveViewPort != null)
                {
                    if (!vdRender.IsColorEmpty(ActiveLayOut.ActiveViewPort.BkColorEx))
                        return ActiveLayOut.ActiveViewPort.BkColorEx;
                }
                else if (!vdRender.IsColorEmpty(ActiveLayOut.BkColorEx))
                    return ActiveLayOut.BkColorEx;


                // This is reached when the chosen override (viewport or layout) is empty, as
                // tested by vdRender.IsColorEmpty.
                return  this.Palette.Background;
            }
            set
            {
                // The setter mirrors the getter: it writes an override only if that override is
                // already non-empty, so it never creates one.
                if (ActiveLayOut.ActiveViewPort != null)
                {
                    if (!vdRender.IsColorEmpty(ActiveLayOut.ActiveViewPort.BkColorEx))
                    {
                        ActiveLayOut.ActiveViewPort.BkColorEx = value;
                        return;
                    }
                }
                else if (!vdRender.IsColorEmpty(ActiveLayOut.BkColorEx))
                {
                    ActiveLayOut.BkColorEx = value;
                    return;
                }
                // Example: with an active viewport whose BkColorEx is empty, setting a color here
                // changes Palette.Background, not the viewport. The shared palette background
                // therefore changes for every target that has no override.
                this.Palette.Background = value;
            }
        }

    }
}
