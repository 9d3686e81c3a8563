using System;

using System.ComponentModel;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Geometry;
using MiviTro.Professional.Utilities;
using MiviTro.Render;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using Microsoft.Win32;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// This is the default type-converter for the vdView object.
	/// </summary>
	public class vdViewTypeConverter : MiviTro.Serialize.vdPrimaryTableObjectConverter
	{
		/// <summary>
		/// Indicates whether this converter provides a list of standard values that are supported.
		/// </summary>
		/// <param name="context"></param>
		/// <returns>true if GetStandardValues should be called to find a common set of values the object supports; otherwise, false.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Returns whether this converter provides a way of converting from a specified type to a vdView type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns></returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Without a context there is no way to reach a document, so a name string could never
			// be resolved into a view; string input is refused rather than accepted and later left
			// unmatched.
			if (context == null) 
				return false;
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom (context, sourceType);
		}

		/// <summary>
		/// Converts the given object to a vdView instance by its name.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if(value is string)
			{
				try
				{
					string str=(string)value;
					// The name is looked up among the views of the document that owns the edited
					// object. When no document can be found, the result is null rather than an
					// exception.
					vdDocument doc=TypeConverterUtilities.getDocument(context);
          object te = null;
					if (doc != null)
            te = doc.Views.FindName(str);
          return te;
				}
				catch
				{
					// Any failure during the lookup is reported as NotSupportedException so that
					// the property grid can show a conversion error. The message text says Layout
					// even though the target type is vdView.
					throw new NotSupportedException("Can not convert '"+(string)value+"' to type Layout");
				}
			}
			return base.ConvertFrom (context, culture, value);
		}

		/// <summary>
		/// Returns a StandardValuesCollection that contains a standard set of valid values.
		/// </summary>
    /// <param name="context"></param>
		/// <returns></returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			vdDocument doc=TypeConverterUtilities.getDocument(context);
			if(doc==null) return new StandardValuesCollection(new string[0]);
			// The array is sized by one call to GetNotDeletedItems and filled by a second call.
			// Both calls must return the same number of items, or SetValue will run past the end
			// of the array.
			Array aArray=Array.CreateInstance(typeof(vdView),doc.Views.GetNotDeletedItems().Length);
			int i=0;
			foreach(vdView layout in doc.Views.GetNotDeletedItems())
			{
				aArray.SetValue(layout,i);
				i++;
			}
			return new StandardValuesCollection(aArray);
		}

		/// <summary>
		/// Returns whether this object supports properties
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			try
			{
				if(context==null)return false;
				if(context.PropertyDescriptor==null)return false;
				// A property descriptor that is not a CustomizePropertyDescriptor makes this cast
				// throw. The catch below then falls back to the base behaviour.
				PropertyDescriptor pp=(CustomizePropertyDescriptor)context.PropertyDescriptor;
				// A view shown as the ActiveView property is not expanded into sub-properties in
				// the grid.
				if(pp.DisplayName =="ActiveView")
				{
					return false;
				}
			return base.GetPropertiesSupported (context);
			}
			catch
			{
			return base.GetPropertiesSupported (context);
			}
		}
	}
}

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Represents a named view of a layout.
	/// <para>
	/// A vdView holds the view center, view size, lens angle, focal length, perspective mode, render mode, aspect ratio and world to view matrix
	/// of a vdLayout or vdViewport, together with the frozen layer settings of the view.
	/// </para>
	/// </summary>
	[Guid("5CEE52C0-5E4D-4635-A8CD-374F6EF02E16"),
		ClassInterface(ClassInterfaceType.None),
		ComDefaultInterface(typeof(IvdView)),
		TypeConverter(typeof(MiviTro.Professional.vdPrimaries.vdViewTypeConverter)),ComVisible(true)
		]
	public class vdView : vdPrimary,IFrozenLayers,IvdView
	{
		#region MiviTro.Professional.vdPrimaries.vdView private variables
		string mName;
		string mDescription;
		MiviTro.Render.vdRender.VdConstPerspectiveMod mViewPerspectiveMod;
		[MiviTro.Serialize.IgnoreFromObjectWalker]
		private vdLayout mViewLayout;
		MiviTro.Render.vdRender.Mode mViewRenderMode;
		/// <summary>
		/// These defaults must match the values that Serialize leaves out: 60 degrees and 0.05.
		/// Changing one here without changing the other would make views that are saved and then
		/// loaded come back different.
		/// </summary>
		double mViewLensAngle = 60.0;
		double mViewFocalLength = 0.05;
		gPoint mViewCenter = new gPoint(0.0,0.0,0.0);
		double mViewSize = 10.0;
		[MiviTro.Serialize.IgnoreFromObjectWalker]
		vdNamedUCS mViewNamedUCS;
		MiviTro.Geometry.Matrix mViewWorldToViewMatrix = new MiviTro.Geometry.Matrix();
		double mAspectRatioX=1.0;
		bool mIgnoreFrozenLayers = false;
		bool mVisibleOnForms = true;
		MiviTro.Professional.vdCollections.TableNameArray mFrozenLayerList = new MiviTro.Professional.vdCollections.TableNameArray();
		#endregion
		#region MiviTro.Professional.vdPrimaries.vdView constructor
		/// <summary>
		/// Creates a new instance of this object.
		/// </summary>
		public vdView():base()
		{
		}

		/// <summary>
		/// Creates a new instance of this object initializing with the given vdDocument.
		/// </summary>
		/// <param name="doc"></param>
		public vdView(vdDocument doc):this()
		{
			this.SetUnRegisterDocument(doc);
		}

		/// <summary>
		/// Creates a new instance of this object initializing with the given vdDocument and name.
		/// </summary>
		/// <param name="doc">A vdDocument</param>
		/// <param name="name">The name of the vdView.</param>
		public vdView(vdDocument doc,string name):this(doc)
		{
			this.Name = name;
		}

		/// <summary>
		/// Creates a new instance of this object initializing with the given vdLayout and name.
		/// </summary>
		/// <param name="layout">A Paperspace or Model vdLayout object.</param>
		/// <param name="name">The name of the vdView.</param>
		public vdView(vdLayout layout,string name):this()
		{
			if(layout!=null)
			{
				this.SetUnRegisterDocument(layout.Document);
			}
			this.Name = name;
			this.SetFromLayout(layout);
		}

      /// <summary>
      /// Creates a new instance of this object initializing with the given vdViewport and name.
      /// </summary>
		/// <param name="viewport"></param>
		/// <param name="name"></param>
		public vdView(vdViewport viewport,string name)
			:this()
		{
			if(viewport!=null)
			{
				this.SetUnRegisterDocument(viewport.Document);
			}
			this.Name = name;
			this.SetFromViewPort(viewport);
		}

		/// <summary>
		/// Creates a new instance of this vdView object, intializing the name of the object.
		/// </summary>
		/// <param name="name">Specifies the name of the vdView.</param>
		public vdView(string name):this()
		{
			// This sets the field directly, so the name is not validated, no uniqueness check is
			// made and no history is recorded.
			mName = name;
		}
		#endregion
		#region MiviTro.Professional.vdPrimaries.vdView defined properties
		/// <summary>
		/// Gets or sets the name of the object.
		/// <para>
		/// The name must be a valid table name and must not be used by another vdView of the owning vdViews collection.
		/// </para>
		/// </summary>
		[GlobalizedCategory("General"),
		 GlobalizedDisplayName("Name"),
		 GlobalizedDescription("Get/Set the name of the object."),
		 ScriptSerialize("", SortId=-1)
		]
		public string Name
		{
			get 
			{
         if (mName == null)
         {
             // A missing name reads as "Anonymous" and is cached. After this, Serialize writes
             // "Anonymous" instead of null.
             mName = "Anonymous";
         }
         return mName;
			}
			set
			{
				// Compares ordinally under the invariant culture, so a change of letter case only
				// still counts as a rename.
				if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
				if (!RaiseOnBeforeModify("Name", value))
					return;

				if (!InvalidTableNameException.IsTableNameValid(value))
				{
					throw new InvalidTableNameException();
				}
				if (Owner != null && Owner is vdViews)
				{
					vdViews views = Owner as vdViews;
					// Renaming to a name that another view in the owning vdViews already uses
					// throws. Renaming to this view's own name is allowed.
					vdView oldview = views.FindName(value);
					if (oldview != null && oldview != this)
					{
						throw new CannotRenameException(value);
					}
				}
				AddHistory("Name", value);
            if (value == null)
            {
                mName = null;
            }
            else
            {
                // Stores a private copy of the incoming string.
                mName = new string(value.ToCharArray());
            }
				RaiseOnAfterModify("Name");
			}
		}

		/// <summary>
		/// Gets or sets a brief Description string for this object.
		/// <para>
		/// Use this property only to add extra information to an object because there is no reason to create arbitraty properties for an object.
		/// </para>
		/// </summary>
		[GlobalizedCategory("General"),
		 GlobalizedDisplayName("Description"),
		 GlobalizedDescription("Get/Set a Description string for the object."),
		 ScriptSerialize("")
		]
		public string Description
		{
			get 
			{
        if (mDescription == null)
        {
          // A null description reads as an empty string, and that empty value is then cached.
          mDescription = "";
        }
        return mDescription;
			}
			set
			{
				if (this.mDescription == value)
					return;
				if (!RaiseOnBeforeModify("Description", value))
					return;
				AddHistory("Description", value);
            if (value == null)
            {
                mDescription = null;
            }
            else
            {
                mDescription = new string(value.ToCharArray());
            }
				RaiseOnAfterModify("Description");
			}
		}

		  /// <summary>
		  /// Pushes this view's frozen-layer settings onto the layers of another document. When the
		  /// target is this view's own document, nothing is changed.
		  /// </summary>
		  internal void ApplyFrozenLayers(vdDocument doc)
		  {
			  if (this.Document == doc)
				  return;
			  // When frozen layers are ignored, every layer of the target is first thawed. The
			  // view's own list is applied after that, so its layers still end up frozen.
			  if (this.IgnoreFrozenLayers)
				  foreach (vdLayer lay in doc.Layers)
				  {
					  lay.Frozen = false;
				  }
			  foreach (string name in this.FrozenLayerList)
			  {
				  vdLayer lay = doc.Layers.FindName(name);
				  if (lay!=null)
					  lay.Frozen = true;
			  }


		  }
		  internal bool CheckFigureVisibility(vdFigure fig)
		  {
			  // Returns whether the figure should be drawn under this view. Frozen is true when
			  // the layer is frozen in the document (unless the view ignores that setting) or when
			  // its name is in this view's list.
			  bool visibility = fig.visibility == vdFigure.VisibilityEnum.Visible;
			  if (!visibility) return visibility;
			  vdLayer lay = fig.Layer;
			  visibility = lay.Frozen;
			  if (visibility)
				  if (this.IgnoreFrozenLayers)
					  visibility = false;
			  if (!visibility  && this.FrozenLayerList != null)
			  {
				  // In a document that is not topmost, list entries are stored as "file|layer",
				  // where file is the document's file name without extension. For example, a layer
				  // "Walls" in "site.dwg" matches the entry "site|Walls".
				  if (this.Document.IsTopMostDocumet)
				  {
					  visibility = this.FrozenLayerList.Contains(lay.Name, true);
				  }
				  else
				  {
					  visibility = this.FrozenLayerList.Contains(
					  vdGlobals.GetFileNameWithoutExtensionNoCopy (this.Document.FileName)+ "|" + lay.Name, true);
				  }
			  }
			  return !visibility;
		  }
		/// <summary>
		/// Gets or sets the PerspectiveMod of the vdView.
		/// <para>
		/// Gets or sets a value that determines whether the vdView is a parallel or a perspective presentation.
		/// </para>
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewPerspectiveMod"),
		 GlobalizedDescription("Get/Set the PerspectiveMod of the view."),
		 ScriptSerialize]
		public MiviTro.Render.vdRender.VdConstPerspectiveMod ViewPerspectiveMod
		{
			get
			{
				return mViewPerspectiveMod;
			}
			set
			{
				if (this.mViewPerspectiveMod == value)
					return;
				if (!RaiseOnBeforeModify("ViewPerspectiveMod", value))
					return;
				AddHistory("ViewPerspectiveMod", value);
				mViewPerspectiveMod = value;
				RaiseOnAfterModify("ViewPerspectiveMod");
			}
		}

		/// <summary>
		/// Gets or sets the vdLayout object of the View.
		/// <para>
		/// When not set, the Model layout of the document is returned. Layouts that do not belong to the document are ignored.
		/// </para>
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewLayout"),
		 GlobalizedDescription("Get/Set the Layout object of the View."),
		 ScriptSerialize]
		public vdLayout ViewLayout
		{
			get
			{
				// Reading this property while the layout is unset assigns the document's Model
				// layout to the field. This write bypasses history and events.
				if(this.Document!=null)
					if(mViewLayout==null)mViewLayout=this.Document.Model;
				return mViewLayout;
			}
			set
			{
				if(this.Document!=null)
					if(!this.Document.LayOuts.FindItem(value))return;
				if (this.mViewLayout == value)
					return;
				if (!RaiseOnBeforeModify("ViewLayout", value))
					return;
				AddHistory("ViewLayout", value);
				mViewLayout = value;
				RaiseOnAfterModify("ViewLayout");
			}
		}

		/// <summary>
		/// Gets or sets the render mode for the view.
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewRenderMode"),
		 GlobalizedDescription("Get/Set the render mode for the view."),
		 ScriptSerialize]
		public MiviTro.Render.vdRender.Mode ViewRenderMode
		{
			get
			{
				return mViewRenderMode;
			}
			set
			{
				if (this.mViewRenderMode == value)
					return;
				if (!RaiseOnBeforeModify("ViewRenderMode", value))
					return;
				AddHistory("ViewRenderMode", value);
				mViewRenderMode = value;
				RaiseOnAfterModify("ViewRenderMode");
			}
		}

		/// <summary>
		/// Gets or sets the Lens Angle of the View.
		/// <para>
		/// The size of the viewing angle in degrees. The given value is normalized through Globals.FixAngle.
		/// </para>
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewLensAngle"),
		 GlobalizedDescription("Get/Set the Lens Angle of the View in degrees."),
		 ScriptSerialize]
		public double ViewLensAngle
		{
			get
			{
				return mViewLensAngle;
			}
			set
			{
				if (this.mViewLensAngle.Equals(value))
					return;
				if (!RaiseOnBeforeModify("ViewLensAngle", value))
					return;
				AddHistory("ViewLensAngle", value);
				// The value is stored after normalising it through FixAngle in radians. The
				// early-exit check compares the raw input, so an input such as 420 can be stored
				// as a different value.
				mViewLensAngle = Globals.RadiansToDegrees(Globals.FixAngle(Globals.DegreesToRadians(value)));
				RaiseOnAfterModify("ViewLensAngle");
			}
		}

		/// <summary>
		/// Gets or sets the focal length for the view.
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewFocalLength"),
		 GlobalizedDescription("Get/Set the Focal Length for the View."),
		 ScriptSerialize]
		public double ViewFocalLength
		{
			get
			{
				return mViewFocalLength;
			}
			set
			{
				if (this.mViewFocalLength.Equals(value))
					return;
				if (!RaiseOnBeforeModify("ViewFocalLength", value))
					return;
				AddHistory("ViewFocalLength", value);
				mViewFocalLength = value;
				RaiseOnAfterModify("ViewFocalLength");
			}
		}

		/// <summary>
		/// Gets or sets the view center of the view.
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewCenter"),
		 GlobalizedDescription("Get/Set the view center of the view."),
		 ScriptSerialize]
		public gPoint ViewCenter
		{
			get
			{
				return mViewCenter;
			}
			set
			{
				if (this.mViewCenter.Equals(value))
					return;
				if (!RaiseOnBeforeModify("ViewCenter", value))
					return;
				AddHistory("ViewCenter", value);
				// Copies the coordinates into the existing point instead of keeping the caller's
				// instance, so changing the caller's point later does not move the view.
				mViewCenter.CopyFrom(value);
				RaiseOnAfterModify("ViewCenter");
			}
		}

		/// <summary>
		/// Gets or sets the Viewsize of the view.
		/// <para>
		/// The ViewSize represents the vertical height of the view. A value equal to zero is ignored.
		/// </para>
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewSize"),
		 GlobalizedDescription("Get/Set the Viewsize of the view."),
		 ScriptSerialize]
		public double ViewSize
		{
			get
			{
				return mViewSize;
			}
			set
			{
				if (this.mViewSize.Equals(value))
					return;
				// A size of zero (within the linear tolerance) would collapse the view, so the
				// setter keeps the old size. Negative values are still accepted.
				if (Globals.AreEqual(value, 0.0, Globals.DefaultLinearEquality))
					return;
				if (!RaiseOnBeforeModify("ViewSize", value))
					return;
				AddHistory("ViewSize", value);
				mViewSize = value;
				RaiseOnAfterModify("ViewSize");
			}
		}

		/// <summary>
        /// This property gets or sets the aspect ratio that determines the field of view in the x-direction.<para>
        /// This value is the ratio of the x-direction field of view to the y-direction field of view.
        /// A value equal to zero is ignored.
        /// </para>
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("AspectRatioX"),
		 GlobalizedDescription("Get/Set the aspect ratio that determines the field of view in the x-direction.")]
		public double AspectRatioX
		{
			get
			{
                return mAspectRatioX;
			}
			set
			{
                if (this.AspectRatioX.Equals(value))
                    return;
				// Zero would make the x field of view empty, so it is rejected. For example, a
				// 1600×800 render gives 2.0.
				if(Globals.AreEqual(value, 0.0, Globals.DefaultLinearEquality))
					return;
				if (!RaiseOnBeforeModify("AspectRatioX", value))
					return;
				AddHistory("AspectRatioX", value);
                mAspectRatioX = value;
				RaiseOnAfterModify("AspectRatioX");
			}
		}

		/// <summary>
		/// Gets or sets a Matrix that represents the WorldToView matrix of the view.
		/// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewWorldToViewMatrix"),
		 GlobalizedDescription("Get/Set a Matrix that represents the WorldToView matrix of the view."),
		 ScriptSerialize]
		public MiviTro.Geometry.Matrix ViewWorldToViewMatrix
		{
			get
			{
				return mViewWorldToViewMatrix;
			}
			set
			{
				if (this.mViewWorldToViewMatrix.IsEqualMatrix(value, 1e-06))
					return;
				if (!RaiseOnBeforeModify("ViewWorldToViewMatrix", value))
					return;
				AddHistory("ViewWorldToViewMatrix", value);
				// Copies the values, so the caller's matrix stays separate from the stored one.
				mViewWorldToViewMatrix.CopyFrom(value);
				RaiseOnAfterModify("ViewWorldToViewMatrix");
			}
		}

        /// <summary>
        /// Gets or sets the named UCS for the view.
        /// </summary>
		[GlobalizedCategory("View"),
		 GlobalizedDisplayName("ViewNamedUCS"),
		 GlobalizedDescription("Get/Set the named UCS for the view.")]
		public vdNamedUCS ViewNamedUCS
		{
			get
			{ 
				// Reading this property always yields a UCS object; when none is set, a new
				// default one is created lazily.
				if (mViewNamedUCS==null)
					mViewNamedUCS =new vdNamedUCS();
				return mViewNamedUCS;
			}
			set
			{
				if (mViewNamedUCS==value)
					return;
				if (!RaiseOnBeforeModify("ViewNamedUCS", value))
					return;
				AddHistory("ViewNamedUCS", value);
				mViewNamedUCS = value;
				RaiseOnAfterModify("ViewNamedUCS");
			}
		}

		

      /// <summary>
      /// Gets or sets a boolean value representing if the vdView will be viewed in Mivitro forms.
      /// </summary>
      [Browsable(false), 
      GlobalizedCategory("General"),
      GlobalizedDisplayName("VisibleOnForms"),
      GlobalizedDescription("Get/Set a boolean value representing if the vdView will be viewed in Mivitro forms."),
      ScriptSerialize(true)]
      public bool VisibleOnForms
		{
			get { return  mVisibleOnForms; }
			// Unlike the other properties, this one records no history and raises no modify
			// events.
			set {  mVisibleOnForms = value;}
		}

		/// <summary>
		/// Gets or sets a boolean value that Ignores or not the default frozen property of document layers.
		/// </summary>
		[GlobalizedCategory("View"),
		GlobalizedDisplayName("IgnoreFrozenLayers"),
		GlobalizedDescription("Get/Set a boolean value that Ignores or not the default frozen property of document layers."),
		ScriptSerialize]
		public bool IgnoreFrozenLayers
		{
			get
			{
				return mIgnoreFrozenLayers;
			}
			set
			{
				if (this.IgnoreFrozenLayers.Equals(value))
					return;
				if (!RaiseOnBeforeModify("IgnoreFrozenLayers", value))
					return;
				AddHistory("IgnoreFrozenLayers", value);
				mIgnoreFrozenLayers = value;
				RaiseOnAfterModify("IgnoreFrozenLayers");
			}
		}

		/// <summary>
		/// Gets or sets a  string array contaning the names of the layers to be frozen in the view.
		/// </summary>
		[GlobalizedCategory("View"),
		GlobalizedDisplayName("FrozenLayerList"),
		GlobalizedDescription("Get/Set a string array contaning the names of the layers to be frozen in the view."), 
		System.ComponentModel.Editor(typeof(MiviTro.Professional.vdFigures.vdFrozenListEditor),typeof(System.Drawing.Design.UITypeEditor)),
		ScriptSerialize]
		public MiviTro.Professional.vdCollections.StringArray FrozenLayerList
		{
			get
			{
				return mFrozenLayerList;
			}
			set
			{
				if (value == mFrozenLayerList)
        {
            return;
        }
        if (!RaiseOnBeforeModify("FrozenLayerList", value))
					return;
				AddHistory("FrozenLayerList", value);
				// The existing list is cleared in place and refilled, so callers that hold the
				// list object see the new contents. Passing null leaves the list empty and returns
				// before the after event is raised.
				mFrozenLayerList.RemoveAll();
				if (value == null)
					return;
				foreach (string item in value)
				{
					mFrozenLayerList.AddItem(item);
				}
				RaiseOnAfterModify("FrozenLayerList");
			}
		}
		#endregion
		/// <summary>
		/// Changes the view center and view size so that the window defined by the two points fits the view.
		/// </summary>
		/// <param name="w1"></param>
		/// <param name="w2"></param>
		public void ZoomWindow(gPoint w1, gPoint w2)
		{
			Box  box=new Box(w1,w2);
         gPoint viewCenter = new gPoint(this.ViewCenter);
         double viewSize = this.ViewSize;
         // The window is fitted against a virtual 1000-pixel-high screen whose width is 1000 times
         // AspectRatioX. For example, an aspect ratio of 1.5 gives 1500×1000. When fitting fails,
         // the view is left unchanged.
         bool res = MiviTro.Render.vdRender.GetFittingViewSize(box, (int) (1000.0 * AspectRatioX), 1000,
             this.ViewFocalLength, this.ViewLensAngle,out viewCenter, out viewSize);

            if(!res)return;
			// Each assignment goes through its setter, so the size and the centre each get their
			// own history entry and events.
			ViewSize=viewSize;
			ViewCenter=viewCenter;
		}

		#region MiviTro.Professional.vdPrimaries.vdView defined functions

		/// <summary>
		/// Copies the view settings from the given vdLayout or vdViewport.
		/// </summary>
		/// <param name="rview"></param>
		public void SetFrom(MiviTro.Professional.vdPrimaries.IvdRenderingView rview)
		{
			if(rview is vdLayout)
			{
				this.SetFromLayout(rview as vdLayout);
				return;
			}
			if(rview is vdViewport)
			{
				this.SetFromViewPort(rview as vdViewport);
			}
		}

      /// <summary>
      /// Sets all the vdView properties object indicated form the vdViewport using the FocalLength,PerspectiveMOd, 
      /// ViewLensAngle,ViewCenterPoint, ViewSize,AApectRatio properties
      /// of the vdView object using the corrseponding values of the IvdRenderingView.
      /// </summary>
	  public void SetFromViewPort(MiviTro.Professional.vdFigures.vdViewport viewport)
	  {
		  // A viewport's view is always tied to the Model layout. A null viewport throws here,
		  // unlike SetFromLayout, which returns early on null.
		  this.ViewLayout = viewport.Document.Model;
		  this.ViewCenter=viewport.ViewCenter;
		  this.ViewLensAngle=viewport.LensAngle;
		  this.ViewFocalLength=viewport.FocalLength;
		  this.ViewPerspectiveMod=viewport.PerspectiveMod;
		  this.ViewRenderMode=viewport.RenderMode; 
		  this.ViewSize=viewport.ViewSize;
		  // The aspect ratio comes from the current render size; a render height of zero gives
		  // infinity or NaN. A result of zero is ignored by the setter.
		  this.AspectRatioX=(double)viewport.Render.Width/(double)viewport.Render.Height;
		  this.ViewWorldToViewMatrix=viewport.World2ViewMatrix;
		  this.IgnoreFrozenLayers=viewport.IgnoreFrozenLayers;
		  this.FrozenLayerList= viewport.FrozenLayerList;

	  }
      /// <summary>
      /// This function Sets all the vdView properties object indicated form the vdLayout using the FocalLength,PerspectiveMOd, 
      /// ViewLensAngle,ViewCenterPoint, ViewSize,AApectRatio properties
      /// of the vdView object using the corrseponding values of the IvdRenderingView.
      /// </summary>
      /// <param name="lay"></param>
	public void SetFromLayout(vdLayout lay)
	{
		if(lay==null) return;
		this.ViewLayout = lay;
		this.ViewCenter=lay.ViewCenter;
		this.ViewLensAngle=lay.LensAngle;
		this.ViewFocalLength=lay.FocalLength;
	    this.ViewPerspectiveMod=lay.PerspectiveMod;
		this.ViewRenderMode=lay.RenderMode; 
		this.ViewSize=lay.ViewSize;
		// Frozen-layer settings are not copied from a layout, only from a viewport.
		this.AspectRatioX=(double)lay.Render.Width/(double)lay.Render.Height;
		this.ViewWorldToViewMatrix=lay.World2ViewMatrix;
	}
	#endregion
	#region MiviTro.Professional.vdPrimaries.vdView read/write Members
	/// <summary>
		/// Serializes the properties of the vdView object to the MiviTro.Serialize.Serializer
		/// </summary>
		/// <param name="serializer"></param>
		public override void Serialize(MiviTro.Serialize.Serializer serializer)
		{
			base.Serialize(serializer);
      serializer.Serialize(mName, "Name");
			// Values equal to their defaults are not written, and DeSerialize leaves the field at
			// its initial default when a value is absent. A null description is written because
			// only the empty string is skipped.
			if(mDescription!="") serializer.Serialize(mDescription,"Description");
			if(mViewPerspectiveMod!=MiviTro.Render.vdRender.VdConstPerspectiveMod.PerspectOFF)
				serializer.Serialize(mViewPerspectiveMod,"ViewPerspectiveMod");
			serializer.Serialize(mViewLayout,"ViewLayout");
			if(mViewRenderMode!=0)serializer.Serialize(mViewRenderMode,"ViewRenderMode");
			if(mViewLensAngle!=60.0)serializer.Serialize(mViewLensAngle,"ViewLensAngle");
			if(mViewFocalLength!=0.05)serializer.Serialize(mViewFocalLength,"ViewFocalLength");
			serializer.Serialize(mViewCenter,"ViewCenter");
			serializer.Serialize(mViewSize,"ViewSize");
			serializer.Serialize(mViewNamedUCS,"ViewNamedUCS");
			if(!mViewWorldToViewMatrix.IsUnitMatrix())
				serializer.Serialize(mViewWorldToViewMatrix,"ViewWorldToViewMatrix");
			if (mIgnoreFrozenLayers) serializer.Serialize(mIgnoreFrozenLayers, "IgnoreFrozenLayers");
			if (this.FrozenLayerList != null  && this.FrozenLayerList.Count > 0)
			{
				foreach (string name in FrozenLayerList)
				{
					// Each frozen layer is written as a separate repeated field. DeSerialize
					// appends them one by one, so their order is kept.
					serializer.Serialize(name,"FrozenLayerName");
				}
			}
		}

			
		/// <summary>
		/// DeSerializes the Current Value to the MiviTro.Serialize.Serializer
		/// </summary>
		/// <param name="deserializer"></param>
		/// <param name="fieldname"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// Fields read during loading are assigned directly, bypassing validation, history and
			// events. The base class gets the first chance to claim each field.
			if(base.DeSerialize(deserializer,fieldname,value)==true)return true;
			if(fieldname=="Name"){mName=(string)value;}
			else if(fieldname=="Description"){mDescription=(string)value;}
			else if(fieldname=="ViewPerspectiveMod"){mViewPerspectiveMod=(MiviTro.Render.vdRender.VdConstPerspectiveMod)value;}
			else if(fieldname=="ViewLayout"){mViewLayout=(vdLayout)value;}
			else if(fieldname=="ViewRenderMode"){mViewRenderMode=(MiviTro.Render.vdRender.Mode)value;}
			else if(fieldname=="ViewLensAngle"){mViewLensAngle=(double)value;}
			else if(fieldname=="ViewFocalLength"){mViewFocalLength=(double)value;}
			else if(fieldname=="ViewCenter"){mViewCenter=(gPoint)value;}
			else if(fieldname=="ViewSize"){mViewSize=(double)value;}
			else if(fieldname=="ViewNamedUCS"){mViewNamedUCS=(vdNamedUCS)value;}
			else if(fieldname=="ViewWorldToViewMatrix"){mViewWorldToViewMatrix=(MiviTro.Geometry.Matrix)value;}
			else if (fieldname == "IgnoreFrozenLayers") {mIgnoreFrozenLayers=(bool)value;}
			else if (fieldname == "FrozenLayerName") { mFrozenLayerList.AddItem((string)value); }
			else return false;
			return true;
		}
		#endregion
		/// <summary>
		/// Used in the PropertyGrid.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{ 
				return this.Name;
		}
	}
}
