namespace MiviTro.Professional.vdObjects
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Windows.Forms;
   using System.Xml.Serialization;
   using MiviTro.Actions;
   using MiviTro.Geometry;
   using MiviTro.Professional.Constants;
   using MiviTro.Professional.PropertyList;
   using MiviTro.Professional.Table;
   using MiviTro.Professional.Utilities;
   using MiviTro.Professional.vdCollections;
   using MiviTro.Professional.vdPrimaries;
   using MiviTro.Render;
   using MiviTro.Serialize;

   public sealed partial class vdDocument : vdBaseObject, IvdDocument, IDisposable,
      ISupportObjectSnaps, IDocumentProperties
   {
      #region Properties

      /// <summary>
      ///  Get/Set a key value used in combination with mouse-down to add or remove selected
      ///  item(s) from a selection.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("SelectActionKey")]
      [GlobalizedDescription("Get/Set a key value used in combination with mouse-down to add or remove selected item(s) from a selection.")]
      [Editor(typeof(vdShortcutKeysEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public Keys SelectActionKey
      {
         get
         {
            // Held in the global render properties, so every document shares this key.
            return GlobalRenderProperties.SelectActionKey;
         }
         set
         {
            GlobalRenderProperties.SelectActionKey = value;
         }
      }

      /// <summary>
      /// Get/Set a key value used in combination with mouse-down to execute the URL.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("UrlActionKey")]
      [GlobalizedDescription("Get/Set a key value used in combination with mouse-down to execute the URL.")]
      [Editor(typeof(vdShortcutKeysEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public Keys UrlActionKey
      {
         get
         {
            return mUrlActionKey;
         }
         set
         {
            mUrlActionKey = value;
         }
      }

      /// <summary>
      /// Get/Set a value used to control how URLs of vdFigure objects will open.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("UrlActionMouse")]
      [GlobalizedDescription("Get/Set a value used to control how URLs of vdFigure objects will open.")]
      public UrlActionMouseEnum UrlActionMouse
      {
         set
         {
            this.mUrlActionMouse = value;
         }
         get
         {
            return this.mUrlActionMouse;
         }
      }

      /// <summary>
      /// Get/Set a Mouse Button value To start the pan action.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("PanMouseButton")]
      [GlobalizedDescription("Get/Set a Mouse Button value To start the pan action.")]
      public PanMouseButtons PanMouseButton
      {
         get
         {
            return this.mPanMouseButton;
         }
         set
         {
            this.mPanMouseButton = value;
         }
      }

      /// <summary>
      /// Get/Set a keyboard key value , used to circle through highlighted entities.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("SelectionPreviewUpKey")]
      [GlobalizedDescription("Get/Set a keyboard key value , used to circle through highlighted entities.")]
      public Keys SelectionPreviewUpKey
      {
         get
         {
            return mSelectionPreviewUpKey;
         }
         set
         {
            mSelectionPreviewUpKey = value;
         }
      }

      /// <summary>
      /// Get/Set a keyboard key value , used to circle through highlighted entities.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("SelectionPreviewDownKey")]
      [GlobalizedDescription("Get/Set a keyboard key value , used to circle through highlighted entities.")]
      public Keys SelectionPreviewDownKey
      {
         get
         {
            return mSelectionPreviewDownKey;
         }
         set
         {
            mSelectionPreviewDownKey = value;
         }
      }

      /// <summary>
      /// Get/Set a combination of a key stroke and a mouse button used to begin a 3d orbit command.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("OrbitActionKey")]
      [GlobalizedDescription("Get/Set a combination of a key stroke and a mouse button used to begin a 3d orbit command.")]
      public KeyWithMouseStroke OrbitActionKey
      {
         get { return mOrbitActionKey; }
         set { mOrbitActionKey = value; }
      }

      ///<summary>
      ///Get/Set a key value used in combination with OsnapDialogButton to show the OsnapDialog.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapDialogKey")]
      [GlobalizedDescription("Get/Set a key value used in combination with OsnapDialogButton to show the OsnapDialog.")]
      [Editor(typeof(vdShortcutKeysEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public Keys OsnapDialogKey
      {
         get { return mOsnapDialogKey; }
         set { mOsnapDialogKey = value; }
      }

      /// <summary>
      /// Get/Set mouse button used in combination with OsnapDialogKey to show the OsnapDialog.
      /// </summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapDialogButton")]
      [GlobalizedDescription("Get/Set mouse button used in combination with OsnapDialogKey to show the OsnapDialog.")]
      public MouseButtons OsnapDialogButton
      {
         get { return mOsnapDialogButton; }
         set { mOsnapDialogButton = value; }
      }

      /// <summary>
      /// Get/Set a WalkThroughKeysClass class which contains the keys used for Walkthrough action.
      /// </summary>
      [GlobalizedCategory("Keyboard")]
      [GlobalizedDisplayName("WalkThroughKeys")]
      [GlobalizedDescription("Get/Set a WalkThroughKeysClass class which contains the keys used for Walkthrough action.")]
      public WalkThroughKeysClass WalkThroughKeys
      {
         get { return mWalkThroughKeys; }
         set { this.mWalkThroughKeys = value; }
      }

      /// <summary>
      /// Get/Set a value representing if the axis for all layouts or viewports will be drawn.
      /// </summary>
      [GlobalizedCategory("View")]
      [GlobalizedDisplayName("ShowUCSAxis")]
      [GlobalizedDescription("Get/Set a value representing if the axis for all layouts or viewports will be drawn.")]
      [NeedRefresh]
      public bool ShowUCSAxis
      {
         get { return this.mShowUCSAxis; }
         set { this.mShowUCSAxis = value; }
      }


      /// <summary>
      /// Get the vdFileProperties object of the document.
      /// </summary>
      [GlobalizedCategory("ActiveProperties")]
      [GlobalizedDisplayName("FileProperties")]
      [GlobalizedDescription("Get the vdFileProperties object of the document.")]
      [ScriptSerialize]
      public vdFileProperties FileProperties
      {
         get { return this.mFileProperties; }
      }

      /// <summary>
      /// Get the total number of this document primary objects.
      /// </summary>
      [Browsable(false)]
      public int PrimaryCount
      {
         get
         {
            // Every collection getter below creates its collection on first use, so this sum never
            // meets a null collection; asking for the count materialises all of them.
            int c = this.Layers.Count + this.MultilineStyles.Count + this.TextStyles.Count +
               this.DimStyles.Count + this.Blocks.Count + this.LayOuts.Count + this.Images.Count +
               this.HatchPatterns.Count + this.LineTypes.Count + this.Lights.Count + this.Model.Entities.Count;
            // Entities of external-reference blocks are left out so that only primaries owned by
            // this document are counted.
            foreach (vdBlock bl in this.Blocks)
            {
               if (!bl.IsXref)
                  c = c + bl.Entities.Count;
            }
            foreach (vdLayout ll in this.LayOuts)
            {
               c = c + ll.Entities.Count;
            }
            return c;
         }
      }

      /// <summary>
      /// Get the progress meter which hold the progress of the reding and writting mechanism.
      /// </summary>
      [Browsable(false)]
      public MiviTro.Professional.Utilities.ProgressMeter MeterProgress
      {
         get { return this.mProgressMeter; }
      }

      /// <summary>
      /// Get the action utility of the document`s ActiveLayOut.
      /// </summary>
      [Browsable(false)]
      public MiviTro.Professional.ActionUtility.Utility ActionUtility
      {
         // Taken from the active layout, so the result changes whenever the active layout changes.
         get { return this.ActiveLayOut.ActionUtility; }
      }

      /// <summary>
      /// Get the base activator used to activate the document.
      /// </summary>
      [Browsable(false)]
      public MiviTro.Serialize.Activator Activator
      {
         get
         {
            // Created on first access and then reused for the lifetime of the document.
            if (this.mActivator == null)
               this.mActivator = vdproActivator.CreateActivator(this);
            return this.mActivator;
         }
      }

      /// <summary>
      /// Returns the current render
      /// </summary>
      [Browsable(false)]
      public vdRender ActiveRender
      {
         get { return this.ActiveLayOut.ActiveRender; }
      }

      /// <summary>
      /// Returns the current actionrender.
      /// </summary>
      [Browsable(false)]
      public ActionWrapperRender ActiveActionRender
      {
         get { return this.ActiveLayOut.ActiveActionRender; }
      }

      /// <summary>
      /// Get/Set a value representing if the property grid events are frozen.
      /// </summary>
      [Browsable(false)]
      public bool FreezeGridEvents
      {
         get
         {
            // Backed by a global flag, so freezing grid events here freezes them for all
            // documents.
            return GlobalizedDictionary.FreezeGridEvents;
         }
         set
         {
            GlobalizedDictionary.FreezeGridEvents = value;
         }
      }

      /// <summary>
      /// Get a stack used to prevent the vdDocument from invoke OnEntityModify.
      /// </summary>
      [Browsable(false)]
      [XmlIgnore]
      public Stack<bool> FreezeModifyEvents
      {
         // A stack rather than a flag, so nested freeze requests can each push and pop without
         // releasing an outer one early.
         get { return this.mFreezeModifyEvents; }
      }

      /// <summary>
      /// Get a stack used to prevent the vdDocument from invoke AfterEntityDraw.
      /// </summary>
      [Browsable(false)]
      [XmlIgnore]
      public Stack<bool> FreezeEntityDrawEvents
      {
         get { return this.mFreezeEntityDrawEvents; }
      }

      
      #endregion
      #region Xrefs

      /// <summary>
      /// Gets the external references of a document.
      /// </summary>
      /// <returns>An array of documents located in the external references collection</returns>
      public vdDocument[] GetExternalReferences()
      {
         // A fresh collection is filled recursively by GetAllXrefs, so nested references appear
         // alongside direct ones.
         vdDocuments allxrefs = new vdDocuments();
         // The field is used directly rather than through ExternalReferences, so it must already
         // have been created.
         this.mXrefs.GetAllXrefs(allxrefs);
         // Returns null, not an empty array, when there are no references; callers must check for
         // null.
         if (allxrefs.Count == 0)
            return null;
         vdDocument[] ret = (vdDocument[])Array.CreateInstance(typeof(vdDocument), allxrefs.Count);
         int c = 0;
         foreach (vdDocument doc in allxrefs)
         {
            ret[c] = doc;
            c++;
         }
         return ret;
      }

      /// <summary>
      /// Get a collection of Documents containing all External References of the Document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedCategory("Collections")]
      [GlobalizedDisplayName("ExternalReferences")]
      [GlobalizedDescription("Get a collection of Documents containing all External References of the Document.")]
      [XmlIgnore]
      public vdDocuments ExternalReferences
      {
         get
         {
            if (this.mXrefs == null)
            {
               mXrefs = new vdDocuments();
               mXrefs.SetDocument(this, false);
            }
            return mXrefs;
         }
      }

      /// <summary>
      /// Get a collection of Documents containing all External References of the Document.
      /// </summary>
      [Browsable(false)]
      [XmlIgnore]
      public vdDocuments Xrefs
      {
         get { return ExternalReferences; }

      }

      /// <summary>
      /// Indicates that this document is top most document.
      /// </summary>
      [Browsable(false)]
      public bool IsTopMostDocumet
      {
         get
         {
            // Reference comparison: true only when no owning document sits above this one.
            return TopMostDocumet == this;
         }
      }

      /// <summary>
      /// Get the document that contains this document's definition.
      /// If an xref this will return the TopMostDocument.
      /// </summary>
      public override vdDocument Document
      {
         // A document with no owner is its own document, so this getter never returns null.
         get
         {
            if (this.mDocument != null)
               return this.mDocument;
            else
               return this;
         }
      }

      /// <summary>
      /// Get the ultimate document, the top most Document.
      /// - For blocks inside xrefs this will return the xref document(if is not not nested)
      /// </summary>
      [Browsable(false)]
      public vdDocument TopMostDocumet
      {
         get
         {
            vdDocument mTopMostDocument = this;
            // Climbs the Document chain until a document reports itself as its own Document, which
            // marks the top; Document returns this when mDocument is null, so the loop ends at the
            // first unowned document.
            while (mTopMostDocument.Document != null)
            {
               if (mTopMostDocument.Document == mTopMostDocument)
                  break;
               mTopMostDocument = mTopMostDocument.Document;
            }
            return mTopMostDocument;
         }
      }
      #endregion
      #region Selection

      /// <summary>
      /// Get the selection set of the current layout.
      /// </summary>
      [Browsable(false)]
      [XmlIgnore]
      public vdSelections Selections
      {
         get
         {
            if (this.mSelections == null)
            {
               mSelections = new vdSelections();
               mSelections.SetUnRegisterDocument(this);
            }
            return mSelections;
         }
      }
      #endregion

      #region ObjectSnaps

      ///<summary>
      ///Get/set a boolean value that represents the behaviour of the osnapmode. 
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapModePreserve")]
      [GlobalizedDescription("Get/set a boolean value that represents the behaviour of the osnapmode.")]
      public bool OsnapModePreserve
      {
         get { return this.mOsnapModePreserve; }
         set { this.mOsnapModePreserve = value; }
      }

      ///<summary>
      ///Get/set the osnaps that will be excluded if they are not visible in 3d.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapModeVisibilty")]
      [GlobalizedDescription("Get/set the osnaps that will be excluded if they are not visible in 3d.")]
      public OsnapMode OsnapModeVisibilty
      {
         get { return this.mOsnapModeVisibilty; }
         set { this.mOsnapModeVisibilty = value; }
      }

      /// <summary>
      /// Get/set the active object snap modes.
      /// </summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("osnapMode")]
      [GlobalizedDescription("Get/set the active object snap modes.")]
      public OsnapMode osnapMode
      {
         get
         {
            // While more than one action is active, the topmost action's override replaces the
            // document-wide mode; NONE on that action means "no override", so the stored mMode is
            // returned instead.
            OsnapMode ret = this.mOsnapMode;
            if ((this.ActiveLayOut.OverAllActiveActions != null) && (this.ActiveLayOut.OverAllActiveActions.Count > 1))
            {
               BaseAction action = this.ActiveLayOut.OverAllActiveAction;
               if (action.OsnapOverrideMode != OsnapMode.NONE)
                  ret = action.OsnapOverrideMode;
            }
            return ret;
         }
         set
         {
            // With nested actions running and OsnapModePreserve off, the change goes only to the
            // topmost action and is neither stored in mOsnapMode nor added to history, so it is
            // lost when that action ends.
            if ((this.ActiveLayOut.OverAllActiveActions != null) && (this.ActiveLayOut.OverAllActiveActions.Count > 1))
            {
               BaseAction action = this.ActiveLayOut.OverAllActiveAction;
               if (!this.OsnapModePreserve)
               {
                  if (!this.RaiseOnBeforeModify("osnapMode", value))
                     return;
                  // NONE cannot be stored as the override because NONE is what marks "no override"
                  // and the getter would fall back to mOsnapMode; NONE_OVERRIDE records that the
                  // user asked for no snaps inside this action.
                  if (value == OsnapMode.NONE)
                     action.OsnapOverrideMode = OsnapMode.NONE_OVERRIDE;
                  else
                     action.OsnapOverrideMode = value;
                  this.RaiseOnAfterModify("osnapMode");
                  return;
               }
               else action.OsnapOverrideMode = OsnapMode.NONE;
            }
            {
               // This block runs when no nested action is active, or after the preserve branch
               // cleared the override; it is the only path that writes mOsnapMode and records
               // history.
               if (!this.RaiseOnBeforeModify("osnapMode", value))
                  return;
               this.AddHistory("osnapMode", value);
               mOsnapMode = value;
               this.RaiseOnAfterModify("osnapMode");
            }
         }
      }

      ///<summary>
      ///Get/set the keyboard modifier key that lock/unlock the current Osnap Extension.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapExtensionLockKey")]
      [GlobalizedDescription("Get/set the keyboard modifier key that lock/unlock the current Osnap Extension.")]
      public MiviTro.Serialize.ModifierKeys OsnapExtensionLockKey
      {
         // Stored on BaseAction, so changing it through one document affects all documents.
         get { return BaseAction.ExtensionLockKey; }
         set { BaseAction.ExtensionLockKey = value; }
      }

      ///<summary>
      ///Get/set the keyboard modifier key that clears the temporary cross Osnaps.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapMarksClearKey")]
      [GlobalizedDescription("Get/set the keyboard modifier key that clears the temporary cross Osnaps.")]
      public MiviTro.Serialize.ModifierKeys OsnapMarksClearKey
      {
         get { return BaseAction.OsnapMarksClearKey; }
         set { BaseAction.OsnapMarksClearKey = value; }
      }

      ///<summary>
      ///Get/set the maximum temporary osnap marks.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapCrossMarksCount")]
      [GlobalizedDescription("Get/set the maximum temporary osnap marks.")]
      public int OsnapCrossMarksCount
      {
         // The shared value is held as uint; a negative value written here is reinterpreted by the
         // unchecked cast, e.g. -1 becomes 4294967295 and reads back as -1.
         get { return (int)BaseAction.OsnapCrossMarksCount; }
         set { BaseAction.OsnapCrossMarksCount = (uint)value; }
      }

      ///<summary>
      ///Get/set the maximum extension temporary osnap marks.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapExtensionMarksCount")]
      [GlobalizedDescription("Get/set the maximum extension temporary osnap marks.")]
      public int OsnapExtensionMarksCount
      {
         // Same uint round-trip as OsnapCrossMarksCount; the value is shared by every document
         // because it lives on BaseAction.
         get { return (int)BaseAction.OsnapExtensionMarksCount; }
         set { BaseAction.OsnapExtensionMarksCount = (uint)value; }
      }

      ///<summary>
      ///Get/set the maximum extension temporary osnap marks.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapTrakingMarksMarksCount")]
      [GlobalizedDescription("Get/set the maximum extension temporary osnap marks.")]
      public int OsnapTrakingMarksMarksCount
      {
         // Same uint round-trip as the other mark counts, and likewise shared across documents.
         get { return (int)BaseAction.OsnapTrakingMarksMarksCount; }
         set { BaseAction.OsnapTrakingMarksMarksCount = (uint)value; }
      }

      ///<summary>
      ///Controls how the Object Snap Tracking works.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapTrack")]
      [GlobalizedDescription("Controls how the Object Snap Tracking works.")]
      public OsnapTrackFlag OsnapTrack
      {
         get { return this.mOsnapTrack; }
         set
         {
            // Setting the current value again raises no events and adds no history entry.
            if (this.mOsnapTrack == value)
               return;
            if (!this.RaiseOnBeforeModify("OsnapTrack", value))
               return;
            this.AddHistory("OsnapTrack", value);
            mOsnapTrack = value;
            this.RaiseOnAfterModify("OsnapTrack");
         }
      }

      ///<summary>
      ///Get the osnap mode of a specified action. 
      ///</summary>
      ///<param name="action">The action to get its osnap mode</param>
      public OsnapMode ActionOsnapMode(object action)
      {
         // Any object that is not a BaseAction, including null, gets the document-wide mode.
         BaseAction baseAction = action as BaseAction;
         if (baseAction == null)
            return this.mOsnapMode;
         // Unlike the osnapMode getter, this honours the override of the given action regardless
         // of how many actions are active.
         if (baseAction.OsnapOverrideMode != OsnapMode.NONE)
            return baseAction.OsnapOverrideMode;
         return this.mOsnapMode;
      }

      ///<summary>
      ///The extra cross-help type of OsnapPoints will be added.
      ///</summary>
      [GlobalizedCategory("ObjectSnap")]
      [GlobalizedDisplayName("OsnapCrossPointsAddvalue")]
      [GlobalizedDescription("The extra cross-help type of OsnapPoints will be added.")]
      public OsnapPoints.OsnapCrossPointsAddenum OsnapCrossPointsAddvalue
      {
         get { return BaseAction.OsnapCrossPointsAddvalue; }
         set { BaseAction.OsnapCrossPointsAddvalue = value; }
      }
      #endregion

      #region others

      /// <summary>
      /// Get/Set the support path of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.PropertyList.vdFolderOpenDialog), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedCategory("Globals")]
      [GlobalizedDisplayName("SupportPath")]
      [GlobalizedDescription("Get/Set the support path of the document.")]
      public string SupportPath
      {
         get
         {
            return MiviTro.Serialize.Activator.SupportPath;
         }
         set
         {
            // The path is cleaned before being stored on the Activator type, which makes it common
            // to all documents.
            MiviTro.Serialize.Activator.SupportPath = GetClearSupportPath(value);
         }
      }

      /// <summary>
      /// Get/Set the filename of the file opened to the document.
      /// </summary>
      [GlobalizedCategory("Misc")]
      [GlobalizedDisplayName("FileName")]
      [GlobalizedDescription("Get/Set the filename of the file opened to the document.")]
      public string FileName
      {
         set { mFileName = value; }
         get { return mFileName; }
      }

      /// <summary>
      /// Get/Set the version set of the document.
      /// </summary>
      [Browsable(false)]
      public string Version
      {
         // Stored in FileProperties, so it is saved and restored with them rather than held here.
         set { this.FileProperties.ExternalFileVersion = value; }
         get { return this.FileProperties.ExternalFileVersion; }
      }

      [Browsable(false)]
      [GlobalizedCategory("Units")]
      [GlobalizedDisplayName("Angdir")]
      [GlobalizedDescription("Get/Set the setting for clockwise or counterclockwise angle direction.")]
      public VdConstAngDir Angdir
      {
         get
         {
            return (VdConstAngDir)this.mAunits.Direction;
         }
         set
         {
            // Direction lives inside mAunits, so this also changes what aunits returns; an equal
            // value is ignored.
            if (this.Angdir.Equals(value))
               return;
            if (!this.RaiseOnBeforeModify("Angdir", value))
               return;
            this.AddHistory("Angdir", value);
            this.mAunits.Direction = (MiviTro.Geometry.AUnits.AngleDirection)value;
            this.RaiseOnAfterModify("Angdir");
         }
      }

      [Browsable(false)]
      [GlobalizedCategory("Units")]
      [TypeConverter(typeof(DoubleAngularConverterNoDirection))]
      [GlobalizedDisplayName("AngBase")]
      [GlobalizedDescription("Returns and sets where the direction start angle is in radians.")]
      public double AngBase
      {
         get
         {
            return this.mAunits.AngleBase;
         }
         set
         {
            // The base angle is stored in radians inside mAunits; an equal value is ignored.
            if (this.AngBase.Equals(value))
               return;
            if (!this.RaiseOnBeforeModify("AngBase", value))
               return;
            this.AddHistory("AngBase", value);
            this.mAunits.AngleBase = value;
            this.RaiseOnAfterModify("AngBase");
         }
      }

      /// <summary>
      /// Get/Set the linear units used to the document.
      /// </summary>
      [GlobalizedCategory("Units")]
      [GlobalizedDisplayName("lunits")]
      [GlobalizedDescription("Get/Set the linear units used to the document.")]
      [Browsable(true)]
      [ScriptSerialize]
      public MiviTro.Geometry.LUnits lunits
      {
         get
         {
            return this.mLunits;
         }
         set
         {
            // Equal units cause no events and no history entry.
            if (this.lunits.Equals(value))
               return;
            if (!this.RaiseOnBeforeModify("lunits", value))
               return;
            this.AddHistory("lunits", value);
            // A clone is stored so later changes to the caller's object do not alter the document
            // without events or history.
            this.mLunits = (MiviTro.Geometry.LUnits)value.Clone();
            this.RaiseOnAfterModify("lunits");
         }

      }

      /// <summary>
      /// Get/Set the angular units used to the document.
      /// </summary>
      [GlobalizedCategory("Units")]
      [GlobalizedDisplayName("aunits")]
      [GlobalizedDescription("Get/Set the angular units used to the document.")]
      [Browsable(true)]
      [ScriptSerialize]
      public MiviTro.Geometry.AUnits aunits
      {
         get
         {
            return this.mAunits;
         }
         set
         {
            // An equal value is ignored, so no events fire and no history entry is added.
            if (this.aunits.Equals(value))
               return;
            if (!this.RaiseOnBeforeModify("aunits", value))
               return;
            this.AddHistory("aunits", value);
            // Stored as a clone for the same reason as lunits; Angdir and AngBase then read from
            // this copy.
            this.mAunits = (MiviTro.Geometry.AUnits)value.Clone();
            this.RaiseOnAfterModify("aunits");
         }

      }

      /// <summary>
      /// Controls how the CmdMirror command reflects text.
      /// </summary>
      [GlobalizedCategory("Misc")]
      [GlobalizedDisplayName("MirrorText")]
      [GlobalizedDescription("Controls how the CmdMirror command reflects text.")]
      public bool MirrorText
      {
         get
         {
            return this.mMirrorText;
         }
         set
         {
            // An equal value is ignored, so no events fire and no history entry is added.
            if (this.MirrorText.Equals(value))
               return;
            if (!this.RaiseOnBeforeModify("MirrorText", value))
               return;
            this.AddHistory("MirrorText", value);
            this.mMirrorText = value;
            this.RaiseOnAfterModify("MirrorText");
         }
      }

      /// <summary>
      /// Get the user defined table collection.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("UserTables")]
      [GlobalizedDescription("Get the user defined table collection.")]
      public vdTables UserTables
      {
         get
         {
            // Created on first access, as are the collections that follow, so these getters never
            // return null.
            if (mUserTables == null)
               mUserTables = new vdTables();

            return mUserTables;
         }
      }

      /// <summary>
      /// Get the Linetypes collection of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("LineTypes")]
      [GlobalizedDescription("Get the Linetypes collection of the document.")]
      [ScriptSerialize(SortId = 1006)]
      public vdLineTypes LineTypes
      {
         get
         {
            if (mLineTypes == null)
               mLineTypes = new vdLineTypes();
            return this.mLineTypes;
         }
      }

      /// <summary>
      /// Get the vdImages collection of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("Images")]
      [GlobalizedDescription("Get the vdImages collection of the document.")]
      [ScriptSerialize(SortId = 1005)]
      public vdImages Images
      {
         get
         {
            if (mImages == null)
               mImages = new vdImages();
            return mImages;
         }
      }

      /// <summary>
      /// Get the palette of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("Palette")]
      [GlobalizedDescription("Get the palette of the document.")]
      [ScriptSerialize(SortId = 1004)]
      public vdPalette Palette
      {
         get
         {
            if (this.mPalette == null)
               this.mPalette = new vdPalette();
            return mPalette;
         }
      }

      /// <summary>
      /// Get the collection of hatch patterns of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("HatchPatterns")]
      [GlobalizedDescription("Get the collection of hatch patterns of the document.")]
      [ScriptSerialize(SortId = 1003)]
      public vdHatchPatterns HatchPatterns
      {
         get
         {
            if (mHatchPatterns == null)
               mHatchPatterns = new vdHatchPatterns();
            return mHatchPatterns;
         }
      }

      /// <summary>
      /// Get the MultiLine collection of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("MultilineStyles")]
      [GlobalizedDescription("Get the MultiLine collection of the document.")]
      public vdCollections.vdMultilineStyles MultilineStyles
      {
         get
         {
            if (mMultiLineStyles == null)
               mMultiLineStyles = new vdCollections.vdMultilineStyles();
            return mMultiLineStyles;
         }
      }

      /// <summary>
      /// Get the layers collection of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("Layers")]
      [GlobalizedDescription("Get the layers collection of the document.")]
      [ScriptSerialize(SortId = 1000)]
      public vdLayers Layers
      {
         get
         {
            if (mLayers == null)
               mLayers = new vdLayers();
            return mLayers;
         }
      }

      /// <summary>
      /// Get the blocks collection of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("Blocks")]
      [GlobalizedDescription("Get the blocks collection of the document.")]
      [ScriptSerialize(SortId = 500)]
      public vdCollections.vdBlocks Blocks
      {
         get
         {
            if (mBlocks == null)
               mBlocks = new vdCollections.vdBlocks();
            return mBlocks;
         }
      }

      /// <summary>
      /// Get the Groups collection of the document
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("Groups")]
      [GlobalizedDescription("Get the Groups collection of the document")]
      [ScriptSerialize(SortId = 501)]
      public vdCollections.vdGroups Groups
      {
         get
         {
            if (mGroups == null)
               mGroups = new vdCollections.vdGroups();

            return mGroups;
         }
      }

      /// <summary>
      /// Get the NamedUCSs collection of the document
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("NamedUCSs")]
      [GlobalizedDescription("Get the NamedUCSs collection of the document")]
      public vdCollections.vdNamedUCSs NamedUCSs
      {
         get
         {
            if (mNamedUCSs == null)
               mNamedUCSs = new vdCollections.vdNamedUCSs();

            return mNamedUCSs;
         }
      }

      /// <summary>
      /// Get the vdViews collection of the document
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("Views")]
      [GlobalizedDescription("Get the vdViews collection of the document")]
      [ScriptSerialize(SortId = 3000)]
      public vdCollections.vdViews Views
      {
         get
         {
            if (mViews == null)
               mViews = new vdCollections.vdViews();
            return mViews;
         }
      }

      /// <summary>
      /// Get the textstyles collection of the document.
      /// </summary>
      [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
      [GlobalizedDisplayName("TextStyles")]
      [GlobalizedDescription("Get the textstyles collection of the document.")]
      [ScriptSerialize(SortId = 2222)]
      public vdCollections.vdTextstyles TextStyles
      {
         get
         {
            if (mTextStyles == null)
               this.mTextStyles = new vdTextstyles();
            return mTextStyles;
         }

      }

      /// <summary>
      /// Kept apart from TextStyles and created separately on first use; it is not part of
      /// PrimaryCount.
      /// </summary>
      internal vdCollections.vdTextstyles MtextStyles
      {
         get
         {
            if (mMtextStyles == null)
               this.mMtextStyles = new vdTextstyles();
            return mMtextStyles;
         }
      }
      #endregion
   }
}
