using System;
using System.Collections.Generic;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;

namespace MiviTro.Professional.vdFigures
{
  #region vdArcAlignedText

  /// <summary>
  /// Object that can be used to align text on an arc.
  /// </summary>
  [global::System.Runtime.InteropServices.ComVisible(true)]
  [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
  [global::System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Professional.vdFigures.IvdArcAlignedText))]
  [global::System.Runtime.InteropServices.Guid("5DFAD798-C713-48FB-98D5-7F09F45C9FEA")]
  public class vdArcAlignedText : MiviTro.Professional.vdPrimaries.vdFigure, MiviTro.Professional.vdFigures.IvdArcAlignedText, MiviTro.Professional.vdPrimaries.IAlignToView, MiviTro.Professional.vdPrimaries.IvdReferenceObj, MiviTro.Professional.vdCollections.ISupportResolveReferenceObjects
  {
    #region vdArcAlignedText Fields

    [global::MiviTro.Serialize.IgnoreFromObjectWalkerAttribute]
    private MiviTro.Professional.vdCollections.vdEntities mEntities = new MiviTro.Professional.vdCollections.vdEntities();
    private MiviTro.Professional.vdFigures.vdText.ExtraOverideFlags mExtraOveride;
    private MiviTro.Geometry.Vector mExtrusionVector;
    private double mWidthFactor;
    [global::MiviTro.Serialize.IgnoreFromObjectWalkerAttribute]
    private MiviTro.Professional.vdPrimaries.vdTextstyle mStyle;
    private double mHeight;
    private double mThickness;
    private string mTextString;
    private MiviTro.Render.grTextStyleExtra mExtra = new MiviTro.Render.grTextStyleExtra();
    private bool mAlignToView;
    private int mAlignToViewSize;
    private double mArcOffset;
    private double mLeftOffset;
    private double mRightOffset;
    // vdArc properties
    private MiviTro.Geometry.gPoint mCenter;
    private double mRadius;
    private double mEndAngle;
    private double mStartAngle;

    private bool mIsReversed;
    private OrientationEnum mOrientation;

    private SideEnum mSide;

    private MiviTro.Professional.vdPrimaries.vdFigure mReferenceObj;
    private int connections = 0;

    #endregion

    #region vdArcAlignedText Enumerators

    /// <summary>
    /// Flags used by <a>vdArcAlignedText</a> object that indicate the side of the arc that the text will be drawn.
    /// </summary>
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Serialize.EnumTypeConverter))]
    [global::System.ComponentModel.Editor(typeof(MiviTro.Serialize.FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    public enum SideEnum
    {
      /// <summary>
      /// The text will be drawn below the arc.
      /// </summary>
      Below = 1,

      /// <summary>
      /// The text will be drawn above the arc.
      /// </summary>
      Above = 0
    }

    /// <summary>
    /// Flags used by <a>vdArcAlignedText</a> object that indicate the orientation of the text on the arc.
    /// </summary>
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Serialize.EnumTypeConverter))]
    [global::System.ComponentModel.Editor(typeof(MiviTro.Serialize.FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.Runtime.InteropServices.ComVisible(true)]
    public enum OrientationEnum
    {
      /// <summary>
      /// The text will be drawn from the left to the right.
      /// </summary>
      Left = 0,

      /// <summary>
      /// The text will be drawn from the right to the left.
      /// </summary>
      Right = 1,

      /// <summary>
      /// The text will be drawn centered at the arc.
      /// </summary>
      Center = 2,

      /// <summary>
      /// The characters of the text will be spread evenly along the arc.
      /// </summary>
      FitToArc = 3
    }

    #endregion

    #region vdArcAlignedText Public Properties

    /// <summary>
    /// Get/Set a bool value that indicates if the plane of the entity is parallel to the near clipping plane.
    /// </summary>
    /// <example>For example, to create the axis cross in the drawing's origin, we can use vdPoint, vdLine and vdSubEntitys with AlignToView property set to true.
    /// <code>	//Create a new entities collection
    ///  vdEntities entities = new vdEntities();
    ///  //Set as parent the active document 
    ///  entities.SetUnRegisterDocument(ActiveDocument);
    ///  //Create one of both Point members.
    ///  MiviTro.Professional.vdFigures.vdLine newLine = new MiviTro.Professional.vdFigures.vdLine();
    ///  newLine.SetUnRegisterDocument(ActiveDocument);
    ///  newLine.StartPoint = new MiviTro.Geometry.gPoint(-0.02, 0.00, 0.00);
    ///  newLine.EndPoint = new MiviTro.Geometry.gPoint(0.02, 0.00, 0.0);
    ///  newLine.AlignToView = true;
    ///  newLine.AlignToViewSize = 10;
    ///  //Add the object to the vdEntities collection.
    ///  entities.Add(newLine);
    ///  //The same for the other Point member.
    ///  MiviTro.Professional.vdFigures.vdLine newLine1 = new MiviTro.Professional.vdFigures.vdLine();
    ///  newLine1.SetUnRegisterDocument(ActiveDocument);
    ///  newLine1.StartPoint = new MiviTro.Geometry.gPoint(0, -0.02, 0);
    ///  newLine1.EndPoint = new MiviTro.Geometry.gPoint(0, 0.02, 0);
    ///  newLine1.AlignToView = true;
    ///  entities.Add(newLine1);
    ///  // Then we create a subentity.It is a complex entity used as a block entity. 
    ///  // You can define it's insertion point direction and create a block of entities to insert in the document.
    ///  MiviTro.Professional.vdFigures.vdSubEntity subEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    ///  subEntity.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the base point,the entities and the info flag to have information for the entities
    ///  subEntity.SetPropEntities(new MiviTro.Geometry.gPoint(), entities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    ///  //Create an layer called axis and add it in the layers collection
    ///  MiviTro.Professional.vdFigures.vdLayer newLayer = new MiviTro.Professional.vdFigures.vdLayer();
    ///  newLayer.SetUnRegisterDocument(ActiveDocument);
    ///  newLayer.Name = "AxisLayer";
    ///  newLayer.Color = MiviTro.Professional.vdFigures.vdColor.ByLayer;
    ///  int index = ActiveDocument.Layers.Add(newLayer);
    ///  //Add the layer id to the subEntity pradimer.
    ///  subEntity.LayerId = index;
    ///  //Add the object in the drawing
    ///  ActiveDocument.Model.Entities.AddItem(subEntity);
    ///  ActiveDocument.Regen(false);
    ///  // Don't forget to dispse the entities object if they are not added to the drawing
    ///  entities.Dispose();</code></example>
    [MiviTro.Serialize.GlobalizedCategory("Misc")]
    [MiviTro.Serialize.GlobalizedDisplayName("AlignToView")]
    [MiviTro.Serialize.GlobalizedDescription("Defines if the plane of the object is relative to the current view")]
    public bool AlignToView
    {
      get
      {
        return mAlignToView;
      }
      set
      {
        if (this.mAlignToView == value)
          return;
        if (!RaiseOnBeforeModify("AlignToView", value))
          return;
        AddHistory("AlignToView", value);
        mAlignToView = value;
        RaiseOnAfterModify("AlignToView");
      }
    }

    /// <summary>
    /// Get/Set a int value that indicates the height in output device millimeters that the text will be drawn in CAD screen.
    /// </summary>
    /// <example>For example, to create the axis cross in the drawing's origin, we can use vdPoint, vdLine and vdSubEntitys with AlignToView property set to true.
    /// <code>	//Create a new entities collection
    ///  vdEntities entities = new vdEntities();
    ///  //Set as parent the active document 
    ///  entities.SetUnRegisterDocument(ActiveDocument);
    ///  //Create one of both Point members.
    ///  MiviTro.Professional.vdFigures.vdLine newLine = new MiviTro.Professional.vdFigures.vdLine();
    ///  newLine.SetUnRegisterDocument(ActiveDocument);
    ///  newLine.StartPoint = new MiviTro.Geometry.gPoint(-0.02, 0.00, 0.00);
    ///  newLine.EndPoint = new MiviTro.Geometry.gPoint(0.02, 0.00, 0.0);
    ///  newLine.AlignToView = true;
    ///  newLine.AlignToViewSize = 10;
    ///  //Add the object to the vdEntities collection.
    ///  entities.Add(newLine);
    ///  //The same for the other Point member.
    ///  MiviTro.Professional.vdFigures.vdLine newLine1 = new MiviTro.Professional.vdFigures.vdLine();
    ///  newLine1.SetUnRegisterDocument(ActiveDocument);
    ///  newLine1.StartPoint = new MiviTro.Geometry.gPoint(0, -0.02, 0);
    ///  newLine1.EndPoint = new MiviTro.Geometry.gPoint(0, 0.02, 0);
    ///  newLine1.AlignToView = true;
    ///  entities.Add(newLine1);
    ///  // Then we create a subentity.It is a complex entity used as a block entity. 
    ///  // You can define it's insertion point direction and create a block of entities to insert in the document.
    ///  MiviTro.Professional.vdFigures.vdSubEntity subEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    ///  subEntity.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the base point,the entities and the info flag to have information for the entities
    ///  subEntity.SetPropEntities(new MiviTro.Geometry.gPoint(), entities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    ///  //Create an layer called axis and add it in the layers collection
    ///  MiviTro.Professional.vdFigures.vdLayer newLayer = new MiviTro.Professional.vdFigures.vdLayer();
    ///  newLayer.SetUnRegisterDocument(ActiveDocument);
    ///  newLayer.Name = "AxisLayer";
    ///  newLayer.Color = MiviTro.Professional.vdFigures.vdColor.ByLayer;
    ///  int index = ActiveDocument.Layers.Add(newLayer);
    ///  //Add the layer id to the subEntity pradimer.
    ///  subEntity.LayerId = index;
    ///  //Add the object in the drawing
    ///  ActiveDocument.Model.Entities.AddItem(subEntity);
    ///  ActiveDocument.Regen(false);
    ///  // Don't forget to dispse the entities object if they are not added to the drawing
    ///  entities.Dispose();</code></example>
    [global::MiviTro.Serialize.GlobalizedCategory("Misc")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("AlignToViewSize")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the height of the object in output Device millimeters")]
    [global::MiviTro.Serialize.ScriptSerialize(0)]
    public int AlignToViewSize
    {
      get
      {
        return mAlignToViewSize;
      }
      set
      {
        if (this.mAlignToViewSize == value)
          return;
        if (!RaiseOnBeforeModify("AlignToViewSize", value))
          return;
        AddHistory("AlignToViewSize", value);
        mAlignToViewSize = value;
        RaiseOnAfterModify("AlignToViewSize");
      }
    }

    #endregion

    #region vdArcAlignedText Constructors

    /// <summary>
    /// Default constructor of the class.
    /// </summary>
    public vdArcAlignedText()
      : base()
    {
      mEntities.InternalSetOwner(this);
    }

    /// <summary>
    /// Constructor of the class to set the document that is going to reside
    /// </summary>
    /// <param name="doc">document the entity is going to belong
    /// there's no distinction of the model and papers space at the construction time</param>
    public vdArcAlignedText(MiviTro.Professional.vdObjects.vdDocument doc)
      : this()
    {
      this.SetUnRegisterDocument(doc);
      this.setDocumentDefaults();
    }

    /// <summary>
    /// Constructor of the class.
    /// </summary>
    /// <param name="doc">document the entity is going to belong.
    /// there's no distinction of the model and papers space at the construction time.</param>
    /// <param name="textstring">Text string.</param>
    /// <param name="height">The object's height in drawing's units.</param>
    /// <param name="center">Point holding the center.</param>
    /// <param name="radius">The Radius of the object.</param>
    public vdArcAlignedText(MiviTro.Professional.vdObjects.vdDocument doc, string textstring, double height, MiviTro.Geometry.gPoint center, double radius)
      : this(doc)
    {
      this.TextString = textstring;
      this.Center = center;
      this.Radius = radius;
      this.Height = height;
    }

    /// <summary>
    /// Constructor of the class.
    /// </summary>
    /// <param name="doc">document the entity is going to belong.
    /// there's no distinction of the model and papers space at the construction time.</param>
    /// <param name="textstring">Text string.</param>
    /// <param name="height">The object's height in drawing's units.</param>
    /// <param name="center">Point holding the center.</param>
    /// <param name="radius">The Radius of the object.</param>
    /// <param name="startangle">The start angle of the object.</param>
    /// <param name="endangle">The end angle of the object.</param>
    public vdArcAlignedText(MiviTro.Professional.vdObjects.vdDocument doc, string textstring, double height, MiviTro.Geometry.gPoint center, double radius, double startangle, double endangle)
      : this(doc)
    {
      this.TextString = textstring;
      this.Center = center;
      this.Radius = radius;
      this.Height = height;
      this.StartAngle = startangle;
      this.EndAngle = endangle;
    }
    #endregion

    #region vdArcAlignedText Overrides

    /// <summary>
    /// Get/Set the 3D vector extrusion direction for the object. 
    /// </summary>
    /// <example>For example, to rotate an entity around the x axis to 30 degrees.
    /// <code>	double xrotation = MiviTro.Geometry.gPoint.RadianAngle(30);
    ///	Matrix mat = new Matrix();
    ///	mat.RotateMatrix(xrotation, MiviTro.Geometry.gPoint.Origin, new MiviTro.Geometry.Vector(1, 0, 0));
    ///	Box box = new Box(AllEntities.BoundingBox);
    ///	box.Transformby(mat.Inverse());
    ///	double minx = box.Min.x;
    ///	double maxx = box.Max.x;
    ///	double miny = box.Min.y;
    ///	double maxy = box.Max.y;
    ///	gPoint cen = new gPoint((maxx - minx) * 0.5 + minx, (maxy - miny) * 0.5 + miny, 0);
    ///	cen = mat.Transform(cen);
    ///	AllEntities.Transformby(mat, cen);</code></example>
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("ExtrusionVector")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the 3D vector extrusion direction for the object.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public MiviTro.Geometry.Vector ExtrusionVector
    {
      get
      {
        // The vector is created on first read, so this getter never returns null.
        if (mExtrusionVector == null)mExtrusionVector = new MiviTro.Geometry.Vector();
        return mExtrusionVector;
      }
      set
      {
        if (this.ExtrusionVector.Equals(value))
          return;
        if (!this.RaiseOnBeforeModify("ExtrusionVector", value))
          return;
        AddHistory("ExtrusionVector", value);
        // The value is copied into the existing vector, so the caller's instance is not kept.
        this.ExtrusionVector.CopyFrom(value);
        this.RaiseOnAfterModify("ExtrusionVector");
      }
    }

    /// <summary>
    /// Get/Set the width factor of the text.
    /// </summary>
    /// <example>For example the following figures show the width factor changed from 2.5 to 7.
    ///  <code>       	//Create a vdText figure
    ///  vdText mText = new vdText();
    ///  //Set as parent the active document
    ///  mText.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the text string
    ///  mText.TextString = "Sample text";
    ///  //Set the insertion point where the text will animate from
    ///  mText.InsertionPoint = new MiviTro.Geometry.gPoint(1,5,0);
    ///  //Set the text height
    ///  mText.Height = 0.5;
    ///  //Set the text rotation
    ///  mText.Rotation = 0;
    ///  //Set the text primary direction
    ///  mText.ExtrusionVector = new MiviTro.Geometry.Vector(0,0,1);
    ///  //Change the character's style in a smaller width
    ///  mText.Style = mText.Document.TextStyles.Find("Mov", false);
    ///  //Increase the width factor in order to have the same as above text string lenght in the drawing
    ///  mText.WidthFactor= 7;
    ///  //Add the object to the drawing
    ///  ActiveDocument.Model.Entities.AddItem(mText);
    ///  ActiveDocument.Regen(false);</code></example>
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverterDecimalDefault))]
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("WidthFactor")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set a value used to stretch the vdText object by changing it's width.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(0.0)]	
    public double WidthFactor
    {
      get
      {
        double value = mWidthFactor;
        // A zero width factor falls back to the style, and anything still zero or negative reads
        // as 1. The getter therefore never returns 0 or a negative value.
        if (value.AreEqual(0) && this.Style != null)
        {
          value = this.Style.WidthFactor;
        }
        if (value.AreEqual(0) || (value < 0))
        {
          value = 1;
        }
        return value;
      }
      set
      {
        if (MiviTro.Geometry.Globals.AreEqualScale(this.mWidthFactor, value))
          return;
        // Infinite and NaN values are ignored and no error is reported.
        if (System.Double.IsInfinity(value) || System.Double.IsNaN(value))
          return;
        if (!this.RaiseOnBeforeModify("WidthFactor", value))
          return;
        AddHistory("WidthFactor", value);
        this.mWidthFactor = value;
        this.RaiseOnAfterModify("WidthFactor");
      }
    }

    /// <summary>
    /// Get/Set the height of the text in drawing units.
    /// </summary>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Height")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the height of the text in drawing units.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public double Height
    {
      get
      {
        double value = mHeight;
        // Height uses the same fallback chain: own value, then the style height, then 1.
        if (value.AreEqual(0) && this.Style != null)
        {
          value = this.Style.Height;
        }
        if (value.AreEqual(0) || (value < 0))
        {
          value = 1;
        }
        return value;
      }
      set
      {
        if (MiviTro.Geometry.Globals.AreEqualLength(this.mHeight, value))
          return;
        if (!this.RaiseOnBeforeModify("Height", value))
          return;
        AddHistory("Height", value);
        this.mHeight = value;
        this.RaiseOnAfterModify("Height");
      }
    }

    /// <summary>
    /// Get/Set the vdTextstyle object of the vdText.
    /// </summary>
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Professional.vdPrimaries.TextstyleTypeConverterNoExpand))]
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Style")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the vdTextstyle object of the vdText.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public MiviTro.Professional.vdPrimaries.vdTextstyle Style
    {
      #region get Style
      get
      {
        return mStyle;
      }
      #endregion
      #region Set Text Style
      set
      {
        if (this.Style == value)
          return;
        if (!RaiseOnBeforeModify("Style", value))
          return;

        // Assigning a deleted style to a live entity marks the style as not deleted again, so the
        // text keeps a usable style.
        if (!Deleted && value != null && value.Deleted) value.Deleted = false;
        
        AddHistory("Style", value);
        mStyle = value;
        // A new style changes the glyph widths, so the generated characters are dropped.
        this.Update();
        this.RaiseOnAfterModify("Style");
      }
      #endregion
    }

    /// <summary>
    /// Get/Set the object's thickness in Drawing Units.
    /// </summary>
    /// <example>See also <a>MiviTro.Professional.vdFigures.vdCircle.Normal</a></example>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Thickness")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the object's thickness in Drawing Units.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(0.0)]	
    public double Thickness
    {
      get
      {
        return mThickness;
      }
      set
      {
        if (MiviTro.Geometry.Globals.AreEqualLength(this.Thickness, value))
          return;
        if (!RaiseOnBeforeModify("Thickness", value))
          return;
        AddHistory("Thickness", value);
        mThickness = value;
        RaiseOnAfterModify("Thickness");
      }
    }

    /// <summary>
    /// Get/Set the string that the vdText object will draw.
    /// </summary>
    /// <example>For example the following code is changing the drawn text in an existing object.
    ///  <code>	//Select only one object of any type (point,line,circle and vdText)
    ///  ActiveDocument.Prompt("Select one object \n");
    ///  MiviTro.Professional.vdCollections.vdSelection selSet = new MiviTro.Professional.vdCollections.vdSelection();
    ///  int retValue = ActiveDocument.UISelectSingle(ref selSet, true);
    ///  if (retValue != (int)vdSelection.SelectionStatus.selSelection)
    ///  {
    ///  	//Free all resources
    ///  	selSet.Dispose();
    ///  	selSet = null;
    ///  	ActiveDocument.ActionTag = "Selection Error";
    ///  	return;
    ///  }
    ///  //Iterate only the first selected object
    ///  vdFigure selectedFigure = selSet.First() as vdFigure;
    ///  if ((selectedFigure as vdText) == null)
    ///  	ActiveDocument.Prompt("No vdText object was selected");
    ///  else
    ///  {
    ///  	//Set new text.
    ///  	(selectedFigure as vdText).TextString = "Sample text";
    ///  	//Update the UI.
    ///  	ActiveDocument.Action.Invalidate();
    ///  }</code></example>
    /// <remarks>Special flags can be used with the text string to alter the look or speed the text editing.
    /// <item>
    /// <list><description>%%c This flag replaces the string with the ascii character of the next three digit value.</description>
    /// <example>For example we need to put the angular symbol "&#176;" instead of the digit "0", lets say that the angle is 76&#176;
    /// <code>	string mystring = "";
    /// int value = 176;
    /// mystring = 76+"%%c"+value;</code>Your resualt will be 76&#176;</example></list>
    /// <list><description>%%d This flag replaces the string with the ascii character of the next three digit value.</description>
    /// <example>For example we need to put the angular symbol "&#176;" instead of the digit "0", lets say that the angle is 76&#176;
    /// <code>	string mystring = "";
    /// int value = 176;
    /// mystring = 76+"%%d"+value;</code>Your resualt will be 76&#176;</example></list>
    /// <list><description>%%p This flag replaces the string with the ascii character of the next three digit value.</description>
    /// </list>
    /// <list><description>%%o This flag puts an overline in the string.</description>
    /// <example>To simulate the multiplication symbol, we can print a ladder followed by a simple diagonal line between two zeros
    /// <code>	string mystring = "%%o0/0";</code></example></list>
    /// <list><description>%%u This flag does the same as %%o but put an underline instead of an overline.</description>
    /// </list></item></remarks>
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("TextString")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the string that the vdText object will draw.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(CharacterAnalyzer = true)]	
    public string TextString
    {
      get
      {
        if (mTextString == null) mTextString = "";
        return mTextString;
      }
      set
      {
        if (this.TextString.Equals(value))
          return;
        if (!RaiseOnBeforeModify("TextString", value))
          return;
        AddHistory("TextString", value);
        // The stored string goes through ConvertString, so it can differ from the value assigned.
        // The next assignment compares against the converted text.
        mTextString = MiviTro.Professional.Serialize.vdfReader.ConvertString(value);
        RaiseOnAfterModify("TextString");
      }
    }

    /// <summary>
    /// Get/Set  a bool value that indicates if the text is bold or not (depencin in the selected font type).
    /// </summary>
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Bold")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set a boolean value indicating if the text is bold.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(false)]	
    public bool Bold
    {
      get
      {
        // Bold, ObliqueAngle and TextLine come from the style unless their override flag is set or
        // there is no style. Setting any of them sets its flag permanently.
        if (this.Style == null || (mExtraOveride & vdText.ExtraOverideFlags.Bold) == vdText.ExtraOverideFlags.Bold)
        {
          return this.mExtra.Bold;
        }
        else
        {
          return this.Style.Extra.Bold;
        }
      }
      set
      {
        if (this.Bold.Equals(value))
          return;
        if (!RaiseOnBeforeModify("Bold", value))
          return;
        AddHistory("Bold", value);
        this.mExtraOveride |= vdText.ExtraOverideFlags.Bold;
        mExtra.Bold = value;
        RaiseOnAfterModify("Bold");
      }
    }

    /// <summary>
    /// Get/Set an angle value (in degrees) that the text will oblique.
    /// </summary>
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverterDecimalDefault))]
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("ObliqueAngle")]
    [global::MiviTro.Serialize.GlobalizedDescription("Oblique angle for the text in degrees.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(0.0)]	
    public double ObliqueAngle
    {
      get
      {
        if (this.Style == null || (mExtraOveride & vdText.ExtraOverideFlags.Oblique) == vdText.ExtraOverideFlags.Oblique)
        {
          return this.mExtra.ObliquingAngle;
        }
        else
        {
          return this.Style.ObliqueAngle;
        }
      }
      set
      {
        if (this.ObliqueAngle.Equals(value))
          return;
        if (!RaiseOnBeforeModify("ObliqueAngle", value))
          return;
        AddHistory("ObliqueAngle", value);
        this.mExtraOveride |= vdText.ExtraOverideFlags.Oblique;
        this.mExtra.ObliquingAngle = value;
        RaiseOnAfterModify("ObliqueAngle");
      }
    }

    /// <summary>
    /// Specifies if any lines will be drawn with the text using TextLineFlags flag.
    /// </summary>
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("TextLine")]
    [global::MiviTro.Serialize.GlobalizedDescription("Specifies if any lines will be drawn with the text using TextLineFlags flag.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(default(MiviTro.Render.grTextStyleExtra.TextLineFlags))]	
    public MiviTro.Render.grTextStyleExtra.TextLineFlags TextLine
    {
      get
      {
        if (this.Style == null || (this.mExtraOveride & vdText.ExtraOverideFlags.TextLine) == vdText.ExtraOverideFlags.TextLine)
        {
          return this.mExtra.TextLine;
        }
        else
        {
          return this.Style.Extra.TextLine;
        }
      }
      set
      {
        if (this.TextLine.Equals(value))
          return;
        if (!RaiseOnBeforeModify("TextLine", value))
          return;
        AddHistory("TextLine", value);
        this.mExtraOveride |= vdText.ExtraOverideFlags.TextLine;
        mExtra.TextLine = value;
        RaiseOnAfterModify("TextLine");
      }
    }

    /// <summary>
    /// Offset distance for the text from the text's arc.
    /// </summary>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("ArcOffset")]
    [global::MiviTro.Serialize.GlobalizedDescription("Offset distance for the text from the text's arc.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(0.0)]	
    public double ArcOffset
    {
      get { return mArcOffset; }
      set
      {
        if (this.ArcOffset.Equals(value))
          return;
        if (!RaiseOnBeforeModify("ArcOffset", value))
          return;
        AddHistory("ArcOffset", value);
        mArcOffset = value;
        RaiseOnAfterModify("ArcOffset");
      }
    }

    /// <summary>
    /// Offset distance for the beginning of the text.
    /// </summary>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("LeftOffset")]
    [global::MiviTro.Serialize.GlobalizedDescription("Offset distance for the beginning of the text.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(0.0)]	
    public double LeftOffset
    {
      get { return mLeftOffset; }
      set
      {
        if (this.LeftOffset.Equals(value))
          return;
        if (!RaiseOnBeforeModify("LeftOffset", value))
          return;
        AddHistory("LeftOffset", value);
        mLeftOffset = value;
        RaiseOnAfterModify("LeftOffset");
      }
    }

    /// <summary>
    /// Offset distance for the end of the text.
    /// </summary>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("RightOffset")]
    [global::MiviTro.Serialize.GlobalizedDescription("Offset distance for the end of the text.")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute(0.0)]	
    public double RightOffset
    {
      get { return mRightOffset; }
      set
      {
        if (this.RightOffset.Equals(value))
          return;
        if (!RaiseOnBeforeModify("RightOffset", value))
          return;
        AddHistory("RightOffset", value);
        mRightOffset = value;
        RaiseOnAfterModify("RightOffset");
      }
    }

    #region vdArcAlignedText-vdArc Properties Page
    /// <summary>
    /// Get/Set the Center of the ArcText object in World Coordinate System.
    /// </summary>
    /// <example>For example, to create an arc at the standard origin with the x axes showing the start angle and the y showing the end angle and radius of 1 we must create the gripping points from the start point and the end point. See below at the ImplGripping Points property
    ///  <code>	//Create the gripping points
    ///  MiviTro.Geometry.gPoints GripPoints = new MiviTro.Geometry.gPoints();
    ///  GripPoints = GetGripPoints();
    ///  //Create the entities collection
    ///  MiviTro.Professional.vdCollections.vdEntities sourceEntities = new MiviTro.Professional.vdCollections.vdEntities();
    ///  ActiveDocument.Prompt("Create the 2D arc: please enter base point \n");
    ///  //Get the base point from the user.
    ///  MiviTro.Geometry.gPoint BasePoint;
    ///  ActiveDocument.UIGetPoint(MiviTro.Geometry.gPoint.Origin, MiviTro.Geometry.gPoint.Origin, "Enter base point", out BasePoint);
    ///  ActiveDocument.Prompt("Set the radius: please click on the direction of the start angle \n");
    ///  //Get the base point from the user and use a rubber band line from the start point to visualize the start angle.
    ///  vdRubberBand RB = new vdRubberBand();
    ///  RB.SetUnRegisterDocument(ActiveDocument);
    ///  MiviTro.Geometry.gPoint StartAnglePoint;
    ///  ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that radius will be generated and Start Angle", out StartAnglePoint);
    ///  //Set cancel or end was pressed.
    ///  if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    ///  {
    ///  	//Free all resources
    ///  	sourceEntities.Dispose();
    ///  	sourceEntities = null;
    ///  	return;
    ///  }
    ///  ActiveDocument.Prompt("Set the radius: please click on the direction of the end angle \n");
    ///  //Get the base point from the user and use a rubber band line from the start point to visualize the end angle.
    ///  MiviTro.Geometry.gPoint EndAnglePoint;
    ///  ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that End Angle will be generated", out EndAnglePoint);
    ///  //Set cancel or end was pressed.
    ///  if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    ///  {
    ///  	//Free all resources
    ///  	sourceEntities.Dispose();
    ///  	sourceEntities = null;
    ///  	return;
    ///  }
    ///  //Set the vdArc object
    ///  MiviTro.Professional.vdFigures.vdArc NewArcText = new MiviTro.Professional.vdFigures.vdArc();
    ///  //Set as parent the document.
    ///  NewArcText.SetUnRegisterDocument(ActiveDocument);
    ///  //Define the center, the radius and the start and end angles.
    ///  NewArcText.Center = BasePoint;
    ///  NewArcText.Radius = BasePoint.Distance2D(StartAnglePoint);
    ///  NewArcText.StartAngle = BasePoint.GetAngleXY(StartAnglePoint);
    ///  NewArcText.EndAngle = BasePoint.GetAngleXY(EndAnglePoint);
    ///  //Set the gripping pointsits length is not updated)
    ///  NewArcText.GetGripPoints();
    ///  // Create an entities container
    ///  MiviTro.Professional.vdFigures.vdEntities AllEntities = new MiviTro.Professional.vdFigures.vdEntities();
    ///  AllEntities.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the previous created arc object.
    ///  AllEntities.AddItem(NewArcText);
    ///  // Create and x axis in the drawing
    ///  MiviTro.Professional.vdFigures.vdLine XAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    ///  //Set as parent the document
    ///  XAxisLine.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the Starting and the Ending points
    ///  XAxisLine.StartPoint = BasePoint;
    ///  //Find the third grip point and set it to Ending points of the x axis.
    ///  MiviTro.Geometry.gPoints Points = NewArcText.GetGripPoints();
    ///  XAxisLine.EndPoint = Points[2];
    ///  //Add the object in the container
    ///  AllEntities.Add(XAxisLine);
    ///  // Create and y axis in the drawing
    ///  MiviTro.Professional.vdFigures.vdLine YAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    ///  //Set as parent the document
    ///  YAxisLine.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the Starting and the Ending points
    ///  YAxisLine.StartPoint = BasePoint;
    ///  //Find the forth grip point and set it to Ending points of the x axis.
    ///  YAxisLine.EndPoint = Points[3];
    ///  //Add the object in the container
    ///  AllEntities.Add(YAxisLine);
    ///  // Create a subentity which is the block object
    ///  MiviTro.Professional.vdFigures.vdSubEntity NewSubEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    ///  //Set as parent the document
    ///  NewSubEntity.SetUnRegisterDocument(ActiveDocument);
    ///  //Set the base point and the object container.
    ///  NewSubEntity.SetPropEntities(MiviTro.Geometry.gPoint.Origin, AllEntities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    ///  ActiveDocument.Model.Entities.AddItem(NewSubEntity);
    ///  ActiveDocument.Regen(false);
    ///  sourceEntities.Dispose();</code></example>
    [global::MiviTro.Serialize.GlobalizedDisplayName("Center")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the Center of the ArcText object in World Coordinate System.")]
    [System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.vdPickPointDialog), typeof(System.Drawing.Design.UITypeEditor))]
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public MiviTro.Geometry.gPoint Center
    {
      get
      {
        if (mCenter == null)
          mCenter = new MiviTro.Geometry.gPoint();
        return mCenter;
      }
      set
      {
        if (Center.AreEqual(value))
          return;

        if (!RaiseOnBeforeModify("Center", value))
          return;
        AddHistory("Center", value);
        // Center is copied into the existing point, so later changes to the passed point do not
        // move the object.
        Center.CopyFrom(value);
        this.RaiseOnAfterModify("Center");
      }
    }

    /// <summary>
    /// Get/Set the radius of the ArcText object.
    /// </summary>
    /// <remarks>Changing this property does not actually change the object until a call to its Update method is made.</remarks>
    /// <example>See also <a>MiviTro.Professional.vdFigures.vdArcAlignedText.Center</a></example>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Radius")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the radius of the ArcText object.")]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleLinearConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public double Radius
    {
      get
      {
        return mRadius;
      }
      set
      {
        if (MiviTro.Geometry.Globals.AreEqualLength(this.Radius, value))
          return;
        if (!RaiseOnBeforeModify("Radius", value))
          return;
        AddHistory("Radius", value);
        this.mRadius = value;
        this.RaiseOnAfterModify("Radius");
      }
    }

    /// <summary>
    /// Get/Set the end angle of the ArcText object.
    /// </summary>
    /// <remarks>Changing this property does not actually change the object until a call to its Update method is made.</remarks>
    /// <example>For example, to create an arc at the standard origin with the x axes showing the start angle and the y showing the end angle and radius of 1 we must create the gripping points from the start point and the end point. See below ImplementGripping Points property.
    ///	<code>	//Create the gripping points
    ///	MiviTro.Geometry.gPoints GripPoints = new MiviTro.Geometry.gPoints();
    ///	GripPoints = GetGripPoints();
    ///	//Create the entities collection
    ///	MiviTro.Professional.vdCollections.vdEntities sourceEntities = new MiviTro.Professional.vdCollections.vdEntities();
    ///	ActiveDocument.Prompt("Create the 2D arc: please enter base point \n");
    ///	//Get the base point from the user.
    ///	MiviTro.Geometry.gPoint BasePoint;
    ///	ActiveDocument.UIGetPoint(MiviTro.Geometry.gPoint.Origin, MiviTro.Geometry.gPoint.Origin, "Enter base point", out BasePoint);
    ///	ActiveDocument.Prompt("Set the radius: please click on the direction of the start angle \n");
    ///	//Get the base point from the user and use a rubber band line from the start point to visualize the start angle.
    ///	vdRubberBand RB = new vdRubberBand();
    ///	RB.SetUnRegisterDocument(ActiveDocument);
    ///	MiviTro.Geometry.gPoint StartAnglePoint;
    ///	ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that radius will be generated and Start Angle", out StartAnglePoint);
    ///	//Set cancel or end was pressed.
    ///	if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    ///	{
    ///		//Free all resources
    ///		sourceEntities.Dispose();
    ///		sourceEntities = null;
    ///		return;
    ///	}
    ///	ActiveDocument.Prompt("Set the radius: please click on the direction of the end angle \n");
    ///	//Get the base point from the user and use a rubber band line from the start point to visualize the end angle.
    ///	MiviTro.Geometry.gPoint EndAnglePoint;
    ///	ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that End Angle will be generated", out EndAnglePoint);
    ///	//Set cancel or end was pressed.
    ///	if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    ///	{
    ///		//Free all resources
    ///		sourceEntities.Dispose();
    ///		sourceEntities = null;
    ///		return;
    ///	}
    ///	//Set the vdArc object
    ///	MiviTro.Professional.vdFigures.vdArc NewArcText = new MiviTro.Professional.vdFigures.vdArc();
    ///	//Set as parent the document.
    ///	NewArcText.SetUnRegisterDocument(ActiveDocument);
    ///	//Define the center, the radius and the start and end angles.
    ///	NewArcText.Center = BasePoint;
    ///	NewArcText.Radius = BasePoint.Distance2D(StartAnglePoint);
    ///	NewArcText.StartAngle = BasePoint.GetAngleXY(StartAnglePoint);
    ///	NewArcText.EndAngle = BasePoint.GetAngleXY(EndAnglePoint);
    ///	//Set the gripping pointsits length is not updated)
    ///	NewArcText.GetGripPoints();
    ///	// Create an entities container
    ///	MiviTro.Professional.vdFigures.vdEntities AllEntities = new MiviTro.Professional.vdFigures.vdEntities();
    ///	AllEntities.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the previous created arc object.
    ///	AllEntities.AddItem(NewArcText);
    ///	// Create and x axis in the drawing
    ///	MiviTro.Professional.vdFigures.vdLine XAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    ///	//Set as parent the document
    ///	XAxisLine.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the Starting and the Ending points
    ///	XAxisLine.StartPoint = BasePoint;
    ///	//Find the third grip point and set it to Ending points of the x axis.
    ///	MiviTro.Geometry.gPoints Points = NewArcText.GetGripPoints();
    ///	XAxisLine.EndPoint = Points[2];
    ///	//Add the object in the container
    ///	AllEntities.Add(XAxisLine);
    ///	// Create and y axis in the drawing
    ///	MiviTro.Professional.vdFigures.vdLine YAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    ///	//Set as parent the document
    ///	YAxisLine.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the Starting and the Ending points
    ///	YAxisLine.StartPoint = BasePoint;
    ///	//Find the forth grip point and set it to Ending points of the x axis.
    ///	YAxisLine.EndPoint = Points[3];
    ///	//Add the object in the container
    ///	AllEntities.Add(YAxisLine);
    ///	// Create a subentity which is the block object
    ///	MiviTro.Professional.vdFigures.vdSubEntity NewSubEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    ///	//Set as parent the document
    ///	NewSubEntity.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the base point and the object container.
    ///	NewSubEntity.SetPropEntities(MiviTro.Geometry.gPoint.Origin, AllEntities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    ///	ActiveDocument.Model.Entities.AddItem(NewSubEntity);
    ///	ActiveDocument.Regen(false);
    ///	sourceEntities.Dispose();</code> </example>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getAngleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::MiviTro.Serialize.GlobalizedDisplayName("EndAngle")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the end angle of the ArcText object.")]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleAngularConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public double EndAngle
    {
      get
      {
        double d = mEndAngle;
        // Angles are stored raw and normalised only when read, and the setters compare against the
        // normalised value.
        d = MiviTro.Geometry.Globals.FixAngle(d);
        return d;
      }
      set
      {
        if (MiviTro.Geometry.Globals.AreEqual(this.EndAngle, value, MiviTro.Geometry.Globals.DefaultAngularEquality))
          return;
        if (!RaiseOnBeforeModify("EndAngle", value))
          return;
        AddHistory("EndAngle", value);
        this.mEndAngle = value;
        this.RaiseOnAfterModify("EndAngle");
      }
    }

    /// <summary>
    /// Get/Set the start angle of the ArcText object.
    /// </summary>
    /// <remarks>Changing this property does not actually change the object until a call to its Update method is made.</remarks>
    /// <example>For example, to create an arc at the standard origin with the x axes showing the start angle and the y showing the end angle and radius of 1 we must create the gripping points from the start point and the end point. See below ImplementGripping Points property.<code>	//Create the gripping points
    ///	MiviTro.Geometry.gPoints GripPoints = new MiviTro.Geometry.gPoints();
    ///	GripPoints = GetGripPoints();
    ///	//Create the entities collection
    ///	MiviTro.Professional.vdCollections.vdEntities sourceEntities = new MiviTro.Professional.vdCollections.vdEntities();
    ///	ActiveDocument.Prompt("Create the 2D arc: please enter base point \n");
    ///	//Get the base point from the user.
    ///	MiviTro.Geometry.gPoint BasePoint;
    ///	ActiveDocument.UIGetPoint(MiviTro.Geometry.gPoint.Origin, MiviTro.Geometry.gPoint.Origin, "Enter base point", out BasePoint);
    ///	ActiveDocument.Prompt("Set the radius: please click on the direction of the start angle \n");
    ///	//Get the base point from the user and use a rubber band line from the start point to visualize the start angle.
    ///	vdRubberBand RB = new vdRubberBand();
    ///	RB.SetUnRegisterDocument(ActiveDocument);
    ///	MiviTro.Geometry.gPoint StartAnglePoint;
    ///	ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that radius will be generated and Start Angle", out StartAnglePoint);
    ///	//Set cancel or end was pressed.
    ///	if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    ///	{
    ///		//Free all resources
    ///		sourceEntities.Dispose();
    ///		sourceEntities = null;
    ///		return;
    ///	}
    ///	ActiveDocument.Prompt("Set the radius: please click on the direction of the end angle \n");
    ///	//Get the base point from the user and use a rubber band line from the start point to visualize the end angle.
    ///	MiviTro.Geometry.gPoint EndAnglePoint;
    ///	ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that End Angle will be generated", out EndAnglePoint);
    ///	//Set cancel or end was pressed.
    ///	if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    ///	{
    ///		//Free all resources
    ///		sourceEntities.Dispose();
    ///		sourceEntities = null;
    ///		return;
    ///	}
    ///	//Set the vdArc object
    ///	MiviTro.Professional.vdFigures.vdArc NewArcText = new MiviTro.Professional.vdFigures.vdArc();
    ///	//Set as parent the document.
    ///	NewArcText.SetUnRegisterDocument(ActiveDocument);
    ///	//Define the center, the radius and the start and end angles.
    ///	NewArcText.Center = BasePoint;
    ///	NewArcText.Radius = BasePoint.Distance2D(StartAnglePoint);
    ///	NewArcText.StartAngle = BasePoint.GetAngleXY(StartAnglePoint);
    ///	NewArcText.EndAngle = BasePoint.GetAngleXY(EndAnglePoint);
    ///	//Set the gripping pointsits length is not updated)
    ///	NewArcText.GetGripPoints();
    ///	// Create an entities container
    ///	MiviTro.Professional.vdFigures.vdEntities AllEntities = new MiviTro.Professional.vdFigures.vdEntities();
    ///	AllEntities.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the previous created arc object.
    ///	AllEntities.AddItem(NewArcText);
    ///	// Create and x axis in the drawing
    ///	MiviTro.Professional.vdFigures.vdLine XAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    ///	//Set as parent the document
    ///	XAxisLine.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the Starting and the Ending points
    ///	XAxisLine.StartPoint = BasePoint;
    ///	//Find the third grip point and set it to Ending points of the x axis.
    ///	MiviTro.Geometry.gPoints Points = NewArcText.GetGripPoints();
    ///	XAxisLine.EndPoint = Points[2];
    ///	//Add the object in the container
    ///	AllEntities.Add(XAxisLine);
    ///	// Create and y axis in the drawing
    ///	MiviTro.Professional.vdFigures.vdLine YAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    ///	//Set as parent the document
    ///	YAxisLine.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the Starting and the Ending points
    ///	YAxisLine.StartPoint = BasePoint;
    ///	//Find the forth grip point and set it to Ending points of the x axis.
    ///	YAxisLine.EndPoint = Points[3];
    ///	//Add the object in the container
    ///	AllEntities.Add(YAxisLine);
    ///	// Create a subentity which is the block object
    ///	MiviTro.Professional.vdFigures.vdSubEntity NewSubEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    ///	//Set as parent the document
    ///	NewSubEntity.SetUnRegisterDocument(ActiveDocument);
    ///	//Set the base point and the object container.
    ///	NewSubEntity.SetPropEntities(MiviTro.Geometry.gPoint.Origin, AllEntities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    ///	ActiveDocument.Model.Entities.AddItem(NewSubEntity);
    ///	ActiveDocument.Regen(false);
    ///	sourceEntities.Dispose();</code></example>
    [global::System.ComponentModel.Editor(typeof(MiviTro.Professional.PropertyList.getAngleUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [global::MiviTro.Serialize.GlobalizedDisplayName("StartAngle")]
    [global::MiviTro.Serialize.GlobalizedDescription("Get/Set the start angle of the ArcText object.")]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(MiviTro.Geometry.DoubleAngularConverter))]
    [global::MiviTro.Serialize.GlobalizedCategory("Geometry")]
    [global::MiviTro.Serialize.ScriptSerializeAttribute()]	
    public double StartAngle
    {
      get
      {
        double d = mStartAngle;
        d = MiviTro.Geometry.Globals.FixAngle(d);
        return d;
      }
      set
      {
        if (MiviTro.Geometry.Globals.AreEqual(this.StartAngle, value, MiviTro.Geometry.Globals.DefaultAngularEquality))
          return;
        if (!RaiseOnBeforeModify("StartAngle", value))
          return;
        AddHistory("StartAngle", value);
        this.mStartAngle = value;
        RaiseOnAfterModify("StartAngle");
      }
    }



    #endregion
    /// <summary>
    /// Specifies if the arc text is reversed or not.
    /// </summary>
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("IsClockWise")]
    [global::MiviTro.Serialize.GlobalizedDescription("Specifies if the arc text is reversed or not.")]
    public bool IsClockWise
    {
      get
      {
        return mIsReversed;
      }
      set
      {
        if (this.IsClockWise.Equals(value))
          return;
        if (!RaiseOnBeforeModify("IsClockWise", value))
          return;
        AddHistory("IsClockWise", value);
        mIsReversed = value;
        RaiseOnAfterModify("IsClockWise");
      }
    }

    /// <summary>
    /// Specifies the orientation that the arc will be drawn.
    /// </summary>
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Orientation")]
    [global::MiviTro.Serialize.GlobalizedDescription("Specifies the orientation that the arc will be drawn.")]
    public OrientationEnum Orientation
    {
      get
      {
        return mOrientation;
      }
      set
      {
        if (this.Orientation.Equals(value))
          return;
        if (!RaiseOnBeforeModify("Orientation", value))
          return;
        AddHistory("Orientation", value);
        this.mOrientation = value;
        RaiseOnAfterModify("Orientation");
      }
    }

    /// <summary>
    /// Specifies the side that the arc will be drawn , above or below the arc.
    /// </summary>
    [global::MiviTro.Serialize.GlobalizedCategory("Text")]
    [global::MiviTro.Serialize.GlobalizedDisplayName("Side")]
    [global::MiviTro.Serialize.GlobalizedDescription("Specifies the side that the arc will be drawn , above or below the arc.")]
    public SideEnum Side
    {
      get
      {
        return mSide;
      }
      set
      {
        if (this.Side.Equals(value))
          return;
        if (!RaiseOnBeforeModify("Side", value))
          return;
        AddHistory("Side", value);
        this.mSide = value;
        RaiseOnAfterModify("Side");
      }
    }


    #endregion

    #region vdArcAlignedText Methods

    /// <summary>
    /// Invalidates the object and, if it is aligned to the view, the display of its document.
    /// </summary>
    public override void Invalidate()
    {
      base.Invalidate();
      // An aligned-to-view object changes on screen with the view, so the whole document area is
      // invalidated, not only this box.
      if (this.Document != null)
        if (this.BoundingBox.AlignToView)
          this.Document.Invalidate(new System.Drawing.Rectangle());
    }
    public override void GetTableDependecies(MiviTro.Professional.vdPrimaries.vdTableDependeciesArgs args)
    {
      base.GetTableDependecies(args);
      if (args.IsObjectFound) return;
      if (this.Deleted) return;

      // The style is added to the dependencies even when it is null, and only a non-null style is
      // walked further.
      args.AddItem(this.Style);
      if (this.Style != null)
        this.Style.GetTableDependecies(args);
    }

    /// <summary>
    /// Re-Initialize the object's properties to the drawing's variables.
    /// </summary>
    /// <example>For example, to create an arc at the standard origin with the x axes showing the start angle and the y showing the end angle and radius of 1 we must create the gripping points from the start point and the end point. See below ImplementGripping Points property.
    ///  	<code>	//Create the gripping points
    /// MiviTro.Geometry.gPoints GripPoints = new MiviTro.Geometry.gPoints();
    /// GripPoints = GetGripPoints();
    /// //Create the entities collection
    /// MiviTro.Professional.vdCollections.vdEntities sourceEntities = new MiviTro.Professional.vdCollections.vdEntities();
    /// ActiveDocument.Prompt("Create the 2D arc: please enter base point \n");
    /// //Get the base point from the user.
    /// MiviTro.Geometry.gPoint BasePoint;
    /// ActiveDocument.UIGetPoint(MiviTro.Geometry.gPoint.Origin, MiviTro.Geometry.gPoint.Origin, "Enter base point", out BasePoint);
    /// ActiveDocument.Prompt("Set the radius: please click on the direction of the start angle \n");
    /// //Get the base point from the user and use a rubber band line from the start point to visualize the start angle.
    /// vdRubberBand RB = new vdRubberBand();
    /// RB.SetUnRegisterDocument(ActiveDocument);
    /// MiviTro.Geometry.gPoint StartAnglePoint;
    /// ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that radius will be generated and Start Angle", out StartAnglePoint);
    /// //Set cancel or end was pressed.
    /// if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    /// {
    /// 	//Free all resources
    /// 	sourceEntities.Dispose();
    /// 	sourceEntities = null;
    /// 	return;
    /// }
    /// ActiveDocument.Prompt("Set the radius: please click on the direction of the end angle \n");
    /// //Get the base point from the user and use a rubber band line from the start point to visualize the end angle.
    /// MiviTro.Geometry.gPoint EndAnglePoint;
    /// ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that End Angle will be generated", out EndAnglePoint);
    /// //Set cancel or end was pressed.
    /// if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    /// {
    /// 	//Free all resources
    /// 	sourceEntities.Dispose();
    /// 	sourceEntities = null;
    /// 	return;
    /// }
    /// //Set the vdArc object
    /// MiviTro.Professional.vdFigures.vdArc NewArcText = new MiviTro.Professional.vdFigures.vdArc();
    /// //Set as parent the document.
    /// NewArcText.SetUnRegisterDocument(ActiveDocument);
    /// //Define the center, the radius and the start and end angles.
    /// NewArcText.Center = BasePoint;
    /// NewArcText.Radius = BasePoint.Distance2D(StartAnglePoint);
    /// NewArcText.StartAngle = BasePoint.GetAngleXY(StartAnglePoint);
    /// NewArcText.EndAngle = BasePoint.GetAngleXY(EndAnglePoint);
    /// //Set the gripping pointsits length is not updated)
    /// NewArcText.GetGripPoints();
    /// // Create an entities container
    /// MiviTro.Professional.vdFigures.vdEntities AllEntities = new MiviTro.Professional.vdFigures.vdEntities();
    /// AllEntities.SetUnRegisterDocument(ActiveDocument);
    /// //Set the previous created arc object.
    /// AllEntities.AddItem(NewArcText);
    /// // Create and x axis in the drawing
    /// MiviTro.Professional.vdFigures.vdLine XAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    /// //Set as parent the document
    /// XAxisLine.SetUnRegisterDocument(ActiveDocument);
    /// //Set the Starting and the Ending points
    /// XAxisLine.StartPoint = BasePoint;
    /// //Find the third grip point and set it to Ending points of the x axis.
    /// MiviTro.Geometry.gPoints Points = NewArcText.GetGripPoints();
    /// XAxisLine.EndPoint = Points[2];
    /// //Add the object in the container
    /// AllEntities.Add(XAxisLine);
    /// // Create and y axis in the drawing
    /// MiviTro.Professional.vdFigures.vdLine YAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    /// //Set as parent the document
    /// YAxisLine.SetUnRegisterDocument(ActiveDocument);
    /// //Set the Starting and the Ending points
    /// YAxisLine.StartPoint = BasePoint;
    /// //Find the forth grip point and set it to Ending points of the x axis.
    /// YAxisLine.EndPoint = Points[3];
    /// //Add the object in the container
    /// AllEntities.Add(YAxisLine);
    /// // Create a subentity which is the block object
    /// MiviTro.Professional.vdFigures.vdSubEntity NewSubEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    /// //Set as parent the document
    /// NewSubEntity.SetUnRegisterDocument(ActiveDocument);
    /// //Set the base point and the object container.
    /// NewSubEntity.SetPropEntities(MiviTro.Geometry.gPoint.Origin, AllEntities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    /// ActiveDocument.Model.Entities.AddItem(NewSubEntity);
    /// ActiveDocument.Regen(false);
    /// sourceEntities.Dispose();</code></example>
    public override void InitializeProperties()
    {
      mExtraOveride = vdText.ExtraOverideFlags.None;
      mExtrusionVector = null;
      mWidthFactor = 0;
      mStyle = null;
      mHeight = 0;
      mThickness = 0;
      mTextString = "";
      mExtra = new MiviTro.Render.grTextStyleExtra();
      mAlignToView = false;
      mAlignToViewSize = 0;
      mArcOffset = 0;
      mLeftOffset = 0;
      mRightOffset = 0;
      mCenter = new MiviTro.Geometry.gPoint();
      mRadius = 0;
      mEndAngle = 0;
      mStartAngle = 0;
      mIsReversed = false;
      // Orientation and Side go through their setters, while the other fields are reset directly.
      this.Orientation = OrientationEnum.Left;
      this.Side = SideEnum.Above;

      this.ExtrusionVector.CopyFrom(new MiviTro.Geometry.Vector());
      mThickness = 0;
      mAlignToView = false;
      mAlignToViewSize = 0;
      base.InitializeProperties();
    }

    /// <summary>
    /// Sets or retrieves the owner of this entity. Thypicaly if the entity is owned by a subentity it's
    /// owner will be the owner subentity.
    /// </summary>
    /// <param name="owner">An vdBaseEntity object representing the new owner of this entity.</param>
    public override void InternalSetOwner(MiviTro.Professional.vdObjects.vdBaseObject owner)
    {
      base.InternalSetOwner(owner);
      // The inner collection is owned by this object only while this object itself has an owner.
      // With no owner it is detached too.
      MiviTro.Professional.vdObjects.vdBaseObject own = owner == null ? null : this;
      mEntities.InternalSetOwner(own);

      if (owner == null)
      {
        // Losing the owner drops the event link to the referenced arc.
        Disconnect();
      }
    }

    internal override bool InternalsetDocumentDefaults()
    {
      if (!base.InternalsetDocumentDefaults())
        return false;
      // The active text style wins, and the standard style is used only when there is no active
      // one.
      mStyle = this.Document.ActiveTextStyle;
      if (mStyle == null)
        mStyle = this.Document.TextStyles.Standard;
      this.Thickness = this.Document.ActiveThickness;
      return true;
    }

    /// <summary>
    /// Explodes this primary from an entity to its subentities and returns a list of them. If not applicable returns null.
    /// </summary>
    /// <returns>Returns a list of Entities (can be any vdPrimary type, unattached) representing the subentities that
    /// comprise this entity or null.</returns>
    /// <remarks>the following example shows the bounding box of a vdImage.
    ///	 <code>	//First select the vdPolyline to explode
    /// ActiveDocument.PromptForSelection();
    /// if (ActiveDocument.ActiveSelection.Count == 0)
    /// 	return;
    /// //Get the new created entities.
    /// vdCollections.vdEntities newEntities = (ActiveDocument.ActiveSelection[0] as vdFigure).Explode();
    /// foreach (MiviTro.Professional.vdFigures.vdLine currentLine in  newEntities)
    /// {
    /// 	MiviTro.Professional.vdFigures.vdPoint startPoint = new MiviTro.Professional.vdFigures.vdPoint();
    /// 	startPoint.SetUnRegisterDocument(ActiveDocument);
    /// 	startPoint.Center = new MiviTro.Geometry.gPoint(currentLine.StartPoint);
    /// 	ActiveDocument.ActiveLayOut.Entities.AddItem(startPoint);
    /// 	MiviTro.Professional.vdFigures.vdPoint endPoint = new MiviTro.Professional.vdFigures.vdPoint();
    /// 	endPoint.SetUnRegisterDocument(ActiveDocument);
    /// 	endPoint.Center = new MiviTro.Geometry.gPoint(currentLine.EndPoint);
    /// 	ActiveDocument.ActiveLayOut.Entities.AddItem(endPoint);
    /// }</code></remarks>
    public override MiviTro.Professional.vdCollections.vdEntities Explode()
    {
      if (this.Document == null)
        return null;
      // Update clears the cache, so the clone holds characters built from the current properties.
      this.Update();
      // The push and pop around the clone bracket the document's match setting. The pop must run
      // on every path that pushed.
      if (this.Document != null) this.Document.PushMatchXproperties(Document.MatchXproperties);

      vdEntities res = Entities.Clone();
      // The clones are in entity coordinates and are moved into world space with ECSMatrix before
      // they are returned.
      foreach (MiviTro.Professional.vdPrimaries.vdFigure ent in res) ent.Transformby(this.ECSMatrix);

      if (this.Document != null) this.Document.PopMatchXproperties();
      return res;
    }

    /// <summary>
    /// Returns the gripping (point of interest) points of this entity in world coordinate system.
    /// </summary>
    /// <returns>A vdGraphKernel.gPoints containing the gripping points of this entity</returns>
    /// <remarks>gripping points are used by graphics editing actions. In mosty actions, the user selects some
    /// entities and then can choose to move, mirror, scale or rotate these entities. gripping points represent
    /// the points that will be highlighted and affected when these operations (actions) are used.</remarks>
    /// <example>For example the first point in the below image is created when AlignToView is set to false, the second one is created when AlignToView is set to true.
    ///	<code> //create a new entities collection
    /// MiviTro.Geometry.gPoints GripPoints;
    /// vdCollections.vdEntities entities = new vdCollections.vdEntities();
    /// entities.SetUnRegisterDocument(ActiveDocument);
    /// //Create a point figure
    /// MiviTro.Professional.vdFigures.vdPoint mPoint = new MiviTro.Professional.vdFigures.vdPoint();
    /// mPoint.SetUnRegisterDocument(ActiveDocument);
    /// //Set the reference point (where the point is created)
    /// mPoint.Center = new MiviTro.Geometry.gPoint(0.5, 0.5, 1);
    /// //Set the AlignToView to false
    /// mPoint.AlignToView = false;
    /// mPoint.Style = 32;
    /// //Set the figure's style and size.
    /// entities.Add(mPoint);
    /// //Set the GripPoints.
    /// GripPoints = mPoint.GetGripPoints();
    /// //Create a new line
    /// MiviTro.Professional.vdFigures.vdLine newLine = new MiviTro.Professional.vdFigures.vdLine();
    /// //Set as parent the active document
    /// newLine.SetUnRegisterDocument(ActiveDocument);
    /// //Set the line points
    /// newLine.StartPoint = GripPoints[0];
    /// newLine.EndPoint = new MiviTro.Geometry.gPoint(1, 0.5, 0);
    /// entities.Add(newLine);
    /// //Create a new point
    /// MiviTro.Professional.vdFigures.vdPoint mPoint1 = new MiviTro.Professional.vdFigures.vdPoint();
    /// mPoint1.SetUnRegisterDocument(ActiveDocument);
    /// //Set the reference point (where the point is created)
    /// mPoint1.Center = new MiviTro.Geometry.gPoint(0.5, 0.5, 0);
    /// //Set the AlignToView to false
    /// mPoint1.AlignToView = true;
    /// mPoint1.Style = 32;
    /// entities.Add(mPoint1);
    /// //Set the GripPoints.
    /// GripPoints = mPoint1.GetGripPoints();
    /// //Create a new line
    /// MiviTro.Professional.vdFigures.vdLine newLine1 = new MiviTro.Professional.vdFigures.vdLine();
    /// newLine1.SetUnRegisterDocument(ActiveDocument);
    /// newLine1.StartPoint = GripPoints[0];
    /// newLine1.EndPoint = new MiviTro.Geometry.gPoint(1.5, 0.5, 0);
    /// entities.Add(newLine1);
    /// //Create a subentity
    /// MiviTro.Professional.vdFigures.vdSubEntity newSubEnt = new MiviTro.Professional.vdFigures.vdSubEntity();
    /// newSubEnt.SetUnRegisterDocument(ActiveDocument);
    /// newSubEnt.SetPropEntities(new MiviTro.Geometry.gPoint(), entities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    /// //Create a new layer and add it to the active document
    /// MiviTro.Professional.vdFigures.vdLayer newLayer = new MiviTro.Professional.vdFigures.vdLayer();
    /// newLayer.SetUnRegisterDocument(ActiveDocument);
    /// newLayer.Name = "AlignToView";
    /// newLayer.Color = MiviTro.Professional.vdFigures.vdColor.ByLayer;
    /// int index = ActiveDocument.Layers.Add(newLayer);
    /// newSubEnt.LayerId = index;
    /// //Add the subentity to the figure
    /// ActiveDocument.Model.Entities.AddItem(newSubEnt);
    /// ActiveDocument.Regen(false);
    /// entities.Dispose();</code> </example>
    public override MiviTro.Geometry.gPoints GetGripPoints()
    {
      // Grips are cached in mGipPoints. Code that changes geometry must clear that field, or stale
      // points are returned.
      if (mGipPoints != null)
        return mGipPoints;

      mGipPoints = new MiviTro.Geometry.gPoints();
      // A handler that returns true has filled mGipPoints itself, and the built-in points are
      // skipped.
      if (RaiseOnGetGripPoints(mGipPoints))
        return mGipPoints;

      // This local shadows the Center property on purpose. The grips are built around the origin
      // in entity coordinates, and ECSMatrix then adds the real Center and extrusion.
      gPoint Center = new gPoint();


      // Offsets are arc lengths, so dividing by the radius turns them into angles in radians. With
      // Radius 10 and RightOffset 2 the start grip moves 0.2 rad past StartAngle.
      double dang1 = mRightOffset / Radius;
      double dang2 = mLeftOffset / Radius;
      double rangle1 = this.StartAngle + dang1;
      double rangle2 = this.EndAngle - dang2;
      mGipPoints.Add(gPoint.Polar(Center, rangle1, this.Radius + ArcOffset));
      mGipPoints.Add(gPoint.Polar(Center, rangle2, this.Radius + ArcOffset));
      // The span is normalised with FixAngle before halving so that arcs crossing zero still get
      // their true midpoint. With start 350° and end 10° the span is 20° and the middle grip lands
      // at 0°, not at 180°.
      mGipPoints.Add(gPoint.Polar(Center, Globals.FixAngle(rangle1 + (Globals.FixAngle(rangle2 - rangle1) / 2.0)), this.Radius + ArcOffset));
      mGipPoints.Add(new gPoint(Center));
      // Grip order is fixed as 0 start, 1 end, 2 arc middle, 3 center. MoveGripPointsAt and
      // GetValidGripPointsItems depend on that order and on the count of 4.
      this.ECSMatrix.Transform(mGipPoints);
      return mGipPoints;
    }

    /// <summary>
    /// Returns the index of the gripping points of this entity, that are considered valid for grip editing.
    /// </summary>
    /// <param name="Indexes">indexes of the gripping points in the array returned by GetGripPoints method.</param>
    /// <param name="dx">X offset in World Coordinate Space to move the selected gripping points.</param>
    /// <param name="dy">Y offset in World Coordinate Space to move the selected gripping points.</param>
    /// <param name="dz">Z offset in World Coordinate Space to move the selected gripping points.</param>
    /// <remarks> You should always call valid = Entity.isValidGripPoint(xx) before calling this method to make sure
    /// that the selected grip point is a valid one (it does exists).</remarks>
    public override void MoveGripPointsAt(MiviTro.Geometry.Int32Array Indexes, double dx, double dy, double dz)
    {
      if (Indexes == null)
        return;
      if (Indexes.Count == 0)
        return;
      if (dx == 0 && dy == 0 && dz == 0) return;
      if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz))
        return;
      // A cache holding a different number of points than the four expected is dropped so that the
      // indexes below match this entity's layout.
      if (mGipPoints != null && mGipPoints.Count != this.GetValidGripPointsItems())
      {
        mGipPoints = null;
      }
      gPoints tmpPoints = GetGripPoints();
      // When every grip is selected the whole object is translated, instead of each offset being
      // edited.
      if (Indexes.Count == tmpPoints.Count)
      {
        Matrix mat = new Matrix();
        mat.TranslateMatrix(dx, dy, dz);
        Transformby(mat);
      }
      else if (tmpPoints.Count >= 3)
      {
        gPoint ptStart = new gPoint(tmpPoints[0]);
        gPoint ptEnd = new gPoint(tmpPoints[1]);
        gPoint ptAlign = new gPoint(tmpPoints[2]);

        foreach (int i in Indexes)
        {
          gPoint offset = new gPoint(dx, dy, dz);

          switch (i)
          {
            case 0:
              {//Rotate around the center StartAngle
                gPoint ptStart1 = ptStart + offset;
                double offsetD = ptStart.Distance2D(ptStart1);

                // The side of the drag, relative to the line from Center through the start grip,
                // decides whether the start offset grows or shrinks. Only the 2D drag distance
                // counts.
                if (Globals.isLeft(Center, ptStart, ptStart1) > 0)
                {
                  this.RightOffset += offsetD;
                }
                else
                {
                  this.RightOffset -= offsetD;
                }

              }
              break;
            case 1:
              {//Rotate Around the center EndAngle
                gPoint ptEnd1 = ptEnd + offset;
                double offsetD = ptEnd.Distance2D(ptEnd1);

                // The signs are the reverse of case 0 because LeftOffset is measured back from
                // EndAngle.
                if (Globals.isLeft(Center, ptEnd, ptEnd1) > 0)
                {
                  this.LeftOffset -= offsetD;
                }
                else
                {
                  this.LeftOffset += offsetD;
                }
              }
              break;
            case 2:
              {//move ArcOffset
                gPoint ptAlign1 = ptAlign + offset;
                double offsetD = ptAlign.Distance2D(ptAlign1);

                // Dragging away from the center raises ArcOffset and dragging toward it lowers it.
                // The amount is the 2D length of the drag, not the radial change.
                if (ptAlign1.Distance3D(Center) > ptAlign.Distance3D(Center))
                {
                  this.ArcOffset += offsetD;
                }
                else
                {
                  this.ArcOffset -= offsetD;
                }
              }
              break;
            case 3:
              {
                // A linked arc owns the center, so the center grip does nothing while ReferenceObj
                // is set.
                if (this.ReferenceObj == null)
                  this.Center += offset;
              }
              break;

          }

        }
      }
      // Update drops the generated characters so that the next draw rebuilds them from the new
      // offsets.
      Update();
    }

    /// <summary>
    /// Returns the number of gripping points array items that are considered valid for grip editing.
    /// </summary>
    /// <returns>Returns the valid gripping points array items.</returns>
    public override int GetValidGripPointsItems()
    {
      return 4;
    }


    /// <summary>
    /// Copies a subset of properties from another entity to this one.
    /// </summary>
    /// <param name="_from">An object value representing the source entity that will provide the properties to be cloned.</param>
    /// <remarks>The input entity properties need not be the same type with this entity. However typically the input entities to copy the
    /// private properties of must be of this type.</remarks>
    public override void MatchProperties(MiviTro.Professional.vdObjects.vdPrimary _from, MiviTro.Professional.vdObjects.vdDocument thisdocument)
    {

      if (this == _from)
        return;
      base.MatchProperties(_from, thisdocument);
      vdArcAlignedText from = _from as vdArcAlignedText;
      if (from == null)
        return;
      if (this.Document != null && this.Document != from.Document)
        this.Style = this.Document.TextStyles.InsertCopyOf(from.Style);
      else
      {
        if (from.Style != null)
          this.Style = from.Style;
      }
      this.Thickness = from.Thickness;
      this.ExtrusionVector = from.ExtrusionVector;
      this.Radius = from.Radius;
      this.Center = from.Center;
      this.StartAngle = from.StartAngle;
      this.EndAngle = from.EndAngle;
      this.ArcOffset = from.ArcOffset;
      this.LeftOffset = from.LeftOffset;
      this.RightOffset = from.RightOffset;
      // The raw height is copied so that a zero height keeps following the source's style.
      this.Height = from.mHeight;
      this.TextString = from.TextString;
      this.WidthFactor = from.WidthFactor;
      mExtra.CopyFrom(from.mExtra);
      // The override flags are copied with the extra values, so the copied Bold, Oblique and
      // TextLine settings apply only where the source had them overridden.
      mExtraOveride = from.mExtraOveride;
      this.AlignToView = from.AlignToView;
      this.AlignToViewSize = from.AlignToViewSize;
      this.IsClockWise = from.IsClockWise;
      this.Orientation = from.Orientation;
      this.Side = from.Side;
      // The arc link is copied only when PrimaryFlag is 4.
      if (PrimaryFlag == 4)
        this.ReferenceObj = from.ReferenceObj;

    }
    /// <summary>
    /// Free the resorces used by this object.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      // An entity that still has an owner keeps its link to the arc when disposed.
      if (this.Owner != null) return;
      Disconnect();
    }

    /// <summary>
    /// Transform this entity with the matrix specified.
    /// </summary>
    /// <param name="mat">Matrix object describing the transformation inxx World Coordinate Space.</param>
    /// <example>
    ///  <code>	//Create the gripping points
    /// MiviTro.Geometry.gPoints GripPoints = new MiviTro.Geometry.gPoints();
    /// GripPoints = GetGripPoints();
    /// //Create the entities collection
    /// MiviTro.Professional.vdCollections.vdEntities sourceEntities = new MiviTro.Professional.vdCollections.vdEntities();
    /// ActiveDocument.Prompt("Create the 2D arc: please enter base point \n");
    /// //Get the base point from the user.
    /// MiviTro.Geometry.gPoint BasePoint;
    /// ActiveDocument.UIGetPoint(MiviTro.Geometry.gPoint.Origin, MiviTro.Geometry.gPoint.Origin, "Enter base point", out BasePoint);
    /// ActiveDocument.Prompt("Set the radius: please click on the direction of the start angle \n");
    /// //Get the base point from the user and use a rubber band line from the start point to visualize the start angle.
    /// vdRubberBand RB = new vdRubberBand();
    /// RB.SetUnRegisterDocument(ActiveDocument);
    /// MiviTro.Geometry.gPoint StartAnglePoint;
    /// ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that radius will be generated and Start Angle", out StartAnglePoint);
    /// //Set cancel or end was pressed.
    /// if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    /// {
    /// 	//Free all resources
    /// 	sourceEntities.Dispose();
    /// 	sourceEntities = null;
    /// 	return;
    /// }
    /// ActiveDocument.Prompt("Set the radius: please click on the direction of the end angle \n");
    /// //Get the base point from the user and use a rubber band line from the start point to visualize the end angle.
    /// MiviTro.Geometry.gPoint EndAnglePoint;
    /// ActiveDocument.UIGetPoint(BasePoint, BasePoint, "Select point that End Angle will be generated", out EndAnglePoint);
    /// //Set cancel or end was pressed.
    /// if ((ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.Cancel) || (ActiveDocument.LastPromptResult == MiviTro.Professional.ActionUtilities.dbPrompts.Result.End))// Cancel or End was pressed
    /// {
    /// 	//Free all resources
    /// 	sourceEntities.Dispose();
    /// 	sourceEntities = null;
    /// 	return;
    /// }
    /// //Set the vdArc object
    /// MiviTro.Professional.vdFigures.vdArc NewArcText = new MiviTro.Professional.vdFigures.vdArc();
    /// //Set as parent the document.
    /// NewArcText.SetUnRegisterDocument(ActiveDocument);
    /// //Define the center, the radius and the start and end angles.
    /// NewArcText.Center = BasePoint;
    /// NewArcText.Radius = BasePoint.Distance2D(StartAnglePoint);
    /// NewArcText.StartAngle = BasePoint.GetAngleXY(StartAnglePoint);
    /// NewArcText.EndAngle = BasePoint.GetAngleXY(EndAnglePoint);
    /// //Set the gripping pointsits length is not updated)
    /// NewArcText.GetGripPoints();
    /// // Create an entities container
    /// MiviTro.Professional.vdFigures.vdEntities AllEntities = new MiviTro.Professional.vdFigures.vdEntities();
    /// AllEntities.SetUnRegisterDocument(ActiveDocument);
    /// //Set the previous created arc object.
    /// AllEntities.AddItem(NewArcText);
    /// // Create and x axis in the drawing
    /// MiviTro.Professional.vdFigures.vdLine XAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    /// //Set as parent the document
    /// XAxisLine.SetUnRegisterDocument(ActiveDocument);
    /// //Set the Starting and the Ending points
    /// XAxisLine.StartPoint = BasePoint;
    /// //Find the third grip point and set it to Ending points of the x axis.
    /// MiviTro.Geometry.gPoints Points = NewArcText.GetGripPoints();
    /// XAxisLine.EndPoint = Points[2];
    /// //Add the object in the container
    /// AllEntities.Add(XAxisLine);
    /// // Create and y axis in the drawing
    /// MiviTro.Professional.vdFigures.vdLine YAxisLine = new MiviTro.Professional.vdFigures.vdLine();
    /// //Set as parent the document
    /// YAxisLine.SetUnRegisterDocument(ActiveDocument);
    /// //Set the Starting and the Ending points
    /// YAxisLine.StartPoint = BasePoint;
    /// //Find the forth grip point and set it to Ending points of the x axis.
    /// YAxisLine.EndPoint = Points[3];
    /// //Add the object in the container
    /// AllEntities.Add(YAxisLine);
    /// // Create a subentity which is the block object
    /// MiviTro.Professional.vdFigures.vdSubEntity NewSubEntity = new MiviTro.Professional.vdFigures.vdSubEntity();
    /// //Set as parent the document
    /// NewSubEntity.SetUnRegisterDocument(ActiveDocument);
    /// //Set the base point and the object container.
    /// NewSubEntity.SetPropEntities(MiviTro.Geometry.gPoint.Origin, AllEntities, MiviTro.Professional.vdFigures.vdSubEntity.InfoFlags.WithInfo);
    /// ActiveDocument.Model.Entities.AddItem(NewSubEntity);
    /// ActiveDocument.Regen(false);
    /// sourceEntities.Dispose();</code></example>
    public override void Transformby(MiviTro.Geometry.Matrix mat)
    {
      if (mat.IsUnitMatrix())
        return;

      MiviTro.Geometry.Vector Scales = mat.Properties.Scales;

      MiviTro.Geometry.Matrix tmpMat = this.ECSMatrix * mat;
      MiviTro.Geometry.MatrixProperties mProp = tmpMat.Properties;
      // A text linked to an arc takes its center, radius, angles and extrusion from that arc, so
      // only the text-related values are scaled here.
      if (this.ReferenceObj == null)
      {
        this.Center = mat.Transform(this.Center);
        // Radius stays positive. GetScaleXY is used, so a mirror does not produce a negative
        // radius.
        this.Radius = this.Radius * mProp.GetScaleXY();	// can't flip a radius
        Vector evr;
        // A mirror reverses the sweep, so start and end swap and reflect. Start 30° and end 90°
        // become start 270° and end 330°.
        if (mat.Properties.isMirrorAngles())
        {
          double sa = StartAngle;
          StartAngle = 6.2831853071796 - EndAngle;
          EndAngle = 6.2831853071796 - sa;
        }
        // The rotation part of the combined ECS and matrix transform is added to both angles so
        // the arc turns with the object.
        StartAngle = StartAngle + mProp.Zangle;
        EndAngle = EndAngle + mProp.Zangle;
        evr = (this.ExtrusionVector.Clone() as MiviTro.Geometry.Vector);
        mat.TransformVector(evr);
        this.ExtrusionVector = evr;
      }

      // Only the Y scale changes Height. The absolute value keeps a mirrored text from getting a
      // negative height.
      if (!((Scales.y).AreEqual(1, Globals.DefaultScaleEquality)))
        Height = Height * System.Math.Abs(Scales.y);

      // WidthFactor absorbs the X/Y scale ratio. Scaling X by 2 and Y by 1 doubles the width
      // factor while Height stays the same.
      if (!((Scales.y).AreEqual(1, Globals.DefaultScaleEquality)) || !((Scales.x).AreEqual(1, Globals.DefaultScaleEquality)))
        WidthFactor = WidthFactor * System.Math.Abs(Scales.x / Scales.y);

      // Thickness takes the Z scale with its sign.
      Thickness *= Scales.z;

      // The base call runs last because the code above reads the ECSMatrix that was in force
      // before the transform.
      base.Transformby(mat);
    }
    public string GetDisplayString()
    {
      string res = TextString;
      // Only the overline and underline codes are removed for display. Other % codes stay in the
      // string and count as characters.
      res = res.Replace("%%u", "");
      res = res.Replace("%%U", "");
      res = res.Replace("%%o", "");
      res = res.Replace("%%O", "");
      return res;
    }

    /// <summary>
    /// Returns a minimum 2D axis-aligned or 3D noa-aligned wrapping Box (vdGraphKernel.Box) in World Coordinate Space, that encloses this entity completely.
    /// </summary>
    public override MiviTro.Geometry.Box BoundingBox
    {
      get
      {
        // The box is built once under the lock and is checked again after the lock is taken, so
        // two threads do not both draw it.
        if (this.mBoundBox.IsEmpty && !this.mBoundBox.IsCalculated)
          lock (this)
          {
            if (this.mBoundBox.IsEmpty)
            {
              MiviTro.Render.BoundingBoxRender box = new BoundingBoxRender(this);
              box.StartDraw(true);
              if (box.Started)
              {
                this.Draw(box);
                box.EndDraw();
              }
              this.mBoundBox.CopyFrom(box.BoundigBox);
              // The box is flagged as view-aligned when AlignToView is set or a screen size is
              // given. Invalidate reads that flag.
              this.mBoundBox.AlignToView = this.AlignToView || AlignToViewSize != 0;
            }
            return this.mBoundBox;
          }
        else return mBoundBox;
      }
    }
    public override MiviTro.Geometry.Matrix ECSMatrix
    {
      get
      {
        // The matrix is cached. Code that changes Center or ExtrusionVector must clear mEcsMatrix
        // for the change to take effect.
        if ((this.mEcsMatrix != null)) return this.mEcsMatrix;
        this.mEcsMatrix = new MiviTro.Geometry.Matrix();
        // The ECS rotation comes first and the translation to Center second, so the points are
        // rotated about the origin before they are moved.
        this.mEcsMatrix.ApplyECS2WCS(this.ExtrusionVector);
        this.mEcsMatrix.TranslateMatrix(Center.x, Center.y, Center.z);
        return this.mEcsMatrix;
      }
    }
    #endregion
    char getChar(int i)
    {
      // Left and Center draw with decreasing angles, so when IsClockWise is false the string is
      // read from the end to keep the reading direction. IsClockWise flips both cases.
      string s = GetDisplayString();
      if (!IsClockWise)
      {
        if (Orientation == OrientationEnum.Center || Orientation == OrientationEnum.Left)
          return s[s.Length - 1 - i];
        else return s[i];
      }
      else
      {
        if (Orientation == OrientationEnum.Center || Orientation == OrientationEnum.Left)
          return s[i];
        else return s[s.Length - 1 - i];
      }
    }
    double GetHalfCharLength(int i)
    {
      // An index outside the string gives zero width. The first and last characters rely on this
      // when the neighbour before them is asked for.
      if (i < 0) return 0;
      if (i > GetDisplayString().Length - 1) return 0;
      // Trim makes a space measure as an empty box, so spaces take up only what GetBaseTextBox
      // returns for empty text.
      string pathxs = getChar(i).ToString().Trim();
      MiviTro.Geometry.Box box = this.Style.GrTextStyle.GetBaseTextBox(pathxs, new grTextStyleExtra());
      // The half width is in drawing units, using the same Height / Ascent and WidthFactor scaling
      // as the full text width.
      return box.Width * (Height / Style.GrTextStyle.Ascent) * WidthFactor / 2;
    }
    /// <summary>
    /// Causes the object to re-generate its sub-entities. This is called automatically everytime the entity is created. Users must call this method if they
    /// modify the entity parameters from their code. If they are using the UI there is no need to call this method.
    /// </summary>
    public override void Update()
    {
      base.Update();

      // Clearing the generated characters is all Update adds. The Entities getter rebuilds them
      // the next time they are needed.
      mEntities.RemoveAll();
      return;
    }
    vdEntities Entities
    {
      // Reading Entities builds the characters on demand. A call while the collection is full only
      // returns the cache.
      get
      {
        CalculateTexts();
        return mEntities;
      }
    }
    void CalculateTexts()
    {

      // The generated characters are cached in mEntities. Update empties that collection, and only
      // then does this method rebuild them.
      if (mEntities.Count > 0)
        return;

      mEntities.SetUnRegisterDocument(this.Document);

      string displaystring = this.GetDisplayString();
      int length = displaystring.Length;

      gPoint center = new gPoint();

      // The width is measured with spaces removed and scaled from style units by Height / Ascent
      // and WidthFactor. With Height 2, Ascent 1, a box width of 5 and WidthFactor 1, wt is 10
      // drawing units.
      MiviTro.Geometry.Box bb = this.Style.GrTextStyle.GetBaseTextBox(this.TextString.Replace(" ", ""), new grTextStyleExtra());
      double wt = bb.Width * (Height / Style.GrTextStyle.Ascent) * WidthFactor;
      double space = Style.GrTextStyle.SpaceToNextChar * (Height / Style.GrTextStyle.Ascent * WidthFactor);
      double dang1 = 0;
      double dang2 = 0;
      double ang = 0;

      // mRight/left offset for all modes
      double _nextWordAng = 0;
      double _offsetL = 0;
      double halfangstart = 0;
      double halfangend = 0;
      // For Left the text starts at EndAngle minus LeftOffset and walks backward. For Right it
      // starts at StartAngle plus RightOffset and walks forward.
      switch (this.Orientation)
      {
        case OrientationEnum.Left:
          dang1 = mRightOffset / Radius;
          dang2 = mLeftOffset / Radius;
          ang = this.EndAngle - dang2;
          break;
        case OrientationEnum.Right:
          dang1 = mRightOffset / Radius;
          dang2 = mLeftOffset / Radius;
          ang = this.StartAngle + dang1;
          break;
        case OrientationEnum.Center:
          halfangstart = this.GetHalfCharLength(0);
          halfangend = this.GetHalfCharLength(displaystring.Length - 1);
          dang1 = mRightOffset / Radius;
          dang2 = mLeftOffset / Radius;
          ang = this.StartAngle + dang1;
          double ang2 = this.EndAngle - dang2;
          // The span is halved after FixAngle so the midpoint is correct across zero.
          double ang3 = Globals.FixAngle(ang + (Globals.FixAngle(ang2 - ang) / 2.0));
          // A zero midpoint is treated as a full turn, so the text is centered at 2π instead of 0.
          if (ang3 == 0)
          {
            ang2 = ang + 6.2831853071796;
            ang3 = 6.2831853071796;
          }
          // The text starts half its angular width past the midpoint and walks backward like Left,
          // which leaves it centered on the middle of the span.
          ang = ang3 + (wt / 2) / Radius;
          break;
        default:
          halfangstart = this.GetHalfCharLength(0);
          halfangend = this.GetHalfCharLength(displaystring.Length - 1);
          // In FitToArc the first and last characters are pulled in by half their own width so
          // that their centers, not their edges, sit on the ends of the span.
          dang1 = (mRightOffset + halfangstart) / Radius;
          dang2 = (mLeftOffset + halfangend) / Radius;
          ang = this.StartAngle + dang1;
          double ang21 = this.EndAngle - dang2;
          double ang31 = Globals.FixAngle(ang21 - ang);
          // A zero span after FixAngle is taken as a whole circle, so the characters spread around
          // 2π.
          if (ang31 == 0)
          {
            ang21 = ang + 6.2831853071796;
            ang31 = 6.2831853071796;
          }
          // A single character sits in the middle of the span. Otherwise n characters share n - 1
          // equal gaps: with a span of 1 rad and 5 characters, each step is 0.25 rad.
          if (length == 1)
            _nextWordAng = ang31 / 2;
          else _nextWordAng = ang31 / (displaystring.Length - 1);
          break;
      };
      double newang = ang;

      // One vdText is made per character of the display string. Each character is placed and
      // rotated on its own along the arc.
      for (int i = 0; i < displaystring.Length; i++)
      {
        vdText newText = new vdText(this.Document);
        // Shared properties come from this object first. Color and line weight are then set to
        // ByBlock so the pieces follow the parent when drawn or exploded.
        newText.MatchProperties(this, this.Document);
        newText.PenColor = new MiviTro.Professional.vdObjects.vdColor(MiviTro.Professional.vdObjects.vdColor.ColorType.ByBlock);
        newText.LineWeight = MiviTro.Professional.Constants.VdConstLineWeight.LW_BYBLOCK;
        newText.Thickness = this.Thickness;
        newText.WidthFactor = WidthFactor;
        newText.Height = Height;
        newText.Style = Style;
        newText.Bold = Bold;
        newText.ObliqueAngle = ObliqueAngle;
        newText.TextLine = TextLine;
        // getChar chooses the character from the orientation and IsClockWise, because Left and
        // Center walk the angle backward.
        newText.TextString = new string(getChar(i), 1) ;
        switch (this.Orientation)
        {
          case OrientationEnum.Left:
            // The step is half this character plus half the one before it, which is the distance
            // between their centers. For i = 0 the previous half is 0, so the first character is
            // only pulled in by its own half width.
            _nextWordAng = GetHalfCharLength(i) / Radius;
            _offsetL = GetHalfCharLength(i - 1) / Radius;
            newang -= _nextWordAng;
            newang -= _offsetL;
            break;
          case OrientationEnum.Right:
            _nextWordAng = GetHalfCharLength(i) / Radius;
            _offsetL = GetHalfCharLength(i - 1) / Radius;
            newang += _nextWordAng;
            newang += _offsetL;
            break;
          case OrientationEnum.Center:
            _nextWordAng = GetHalfCharLength(i) / Radius;
            _offsetL = GetHalfCharLength(i - 1) / Radius;
            newang -= _nextWordAng;
            newang -= _offsetL;
            break;
          default:
            // FitToArc places characters at fixed angle steps and ignores their widths.
            newang = ang + (i) * _nextWordAng;
            break;
        }
        newText.HorJustify = MiviTro.Professional.Constants.VdConstHorJust.VdTextHorCenter;
        if (this.Side == SideEnum.Above)
        {
          // Above places the baseline outside the arc at Radius + ArcOffset. The rotation of angle
          // - 90° puts the baseline along the tangent.
          newText.InsertionPoint = gPoint.Polar(center, newang, this.Radius + mArcOffset);
          newText.Rotation = newang - 1.5707963267948;
          newText.VerJustify = MiviTro.Professional.Constants.VdConstVerJust.VdTextVerBaseLine;
        }
        else
        {
          // Below places the text inside at Radius - ArcOffset with the opposite rotation, so the
          // characters face the center.
          newText.InsertionPoint = gPoint.Polar(center, newang, this.Radius - mArcOffset);
          newText.Rotation = newang + 1.5707963267948;
          newText.VerJustify = MiviTro.Professional.Constants.VdConstVerJust.VdTextVerBaseLine;
        }
        mEntities.AddItem(newText);
      }
    }
    internal override bool PushAlignMatrix(MiviTro.Render.vdRender render)
    {
      MiviTro.Render.vdRender.MatrixPushFlag flag = 0;
      if (AlignToView) flag |= MiviTro.Render.vdRender.MatrixPushFlag.AlignToView;
      // The Alignement flag is set only when the renderer does not stretch text.
      if (!render.GlobalProperties.StrechText) flag |= MiviTro.Render.vdRender.MatrixPushFlag.Alignement;
      return render.PushAlignToView(flag, this.Center, this.ExtrusionVector, AlignToViewSize, Height, 0);
    }
    /// <summary>
    /// Internal function used by the class to draw itself.
    /// </summary>
    public override MiviTro.Render.vdRender.DrawStatus Draw(MiviTro.Render.vdRender render)
    {
      // The lock matches the one in BoundingBox, which also calls Draw.
      lock (this)
      {
        string displaystring = this.GetDisplayString();
        // Empty text or a missing or clear style draws nothing but still reports Drawen, so
        // callers treat it as finished.
        if (displaystring.Length == 0) return MiviTro.Render.vdRender.DrawStatus.Drawen;
        if (this.Style == null || this.Style.GrTextStyle.IsClear())
          return MiviTro.Render.vdRender.DrawStatus.Drawen;
        MiviTro.Render.vdRender.DrawStatus res = MiviTro.Render.vdRender.DrawStatus.NotDrawen;
        bool pushold = false;
        bool aligned = false;
        // The view alignment is pushed once, either here or inside the list branch. The aligned
        // flag makes sure that only the side that pushed it pops it.
        if (!render.IsCreatingList)
        {
          aligned = true;
          pushold = PushAlignMatrix(render);
        }
        if (!ListStart(render))
        {
          res = base.Draw(render);
          if (res == MiviTro.Render.vdRender.DrawStatus.NotDrawen)
          {
            if (!aligned)
              pushold = PushAlignMatrix(render);
            // The characters are built around the origin, so ECSMatrix places them at Center in
            // the extrusion plane.
            render.PushMatrix(this.ECSMatrix);
            foreach (MiviTro.Professional.vdPrimaries.vdFigure fig in Entities)
              if (fig.Draw(render) == MiviTro.Render.vdRender.DrawStatus.Cancel)
                break;
            render.PopMatrix();
            // This pops only the alignment pushed inside the list branch. The outer pop at the end
            // handles the other case.
            if (!aligned && pushold) render.PopAlignToView();
            res = render.StatusDraw;
          }
          AfterDraw(render);
          if (ListEnd(render))
            res = render.StatusDraw;
        }
        if (aligned && pushold) render.PopAlignToView();
        return res;
      }
    }

    internal override bool SetDocument(MiviTro.Professional.vdObjects.vdDocument document, bool isDocumentUnregister)
    {
      if (!base.SetDocument(document, isDocumentUnregister)) return false;
      // A style from another document is replaced by a copy in this document's text style table,
      // so the entity never refers to a foreign table.
      if (mStyle != null && mStyle.Document != this.Document) mStyle = this.Document.TextStyles.InsertCopyOf(mStyle);
      // Connecting here picks up the linked arc's geometry once a document is set, as after
      // loading.
      Connect();
      return true;
    }


    /// <summary>
    /// Creates a string representation of this object based on the current culture.
    /// </summary>
    /// <returns>String representation of this object.</returns>
    public override string ToString()
    {
      return global::MiviTro.Serialize.GlobalizedDictionary.Dictionary[GetType().Name];
    }
    public void SetPropertiesFromArc(vdArc arc)
    {
      if (arc == null) return;
      this.Center = arc.Center;
      this.Radius = arc.Radius;
      this.StartAngle = arc.StartAngle;
      this.EndAngle = arc.EndAngle;
      this.ExtrusionVector = arc.ExtrusionVector;
    }
    /// <summary>
    /// Serialize and save the given entity serializing all it's sub-entities if any.
    /// </summary>
    /// <param name="serializer">Used to serialize the underlying datum.</param>
    /// <remarks> This is a very low level function used by other functions which implement persistance functionallity. If the programmer needs to save the vector drawing he must used the
    /// appropriate udders and not this function. Current mivitro udders are general .vdml xml driven format and the .dwg and .dxf formats.</remarks>
    public override void Serialize(MiviTro.Serialize.Serializer serializer)
    {
      base.Serialize(serializer);

      serializer.Serialize(mTextString, "TextString");
      serializer.Serialize(mStyle, "Style");
      serializer.Serialize(this.Height, "Height");
      // The WidthFactor getter resolves zero to a style value or 1, so the resolved value is
      // written, not the raw field.
      if (this.WidthFactor != 0) serializer.Serialize(this.WidthFactor, "WidthFactor");
      if (Thickness != 0)
        serializer.Serialize(mThickness, "Thickness");
      if (!this.ExtrusionVector.Is001()) serializer.Serialize(this.ExtrusionVector, "ExtrusionVector");

      // The extra text settings are saved only when at least one override flag is set, because
      // otherwise the style supplies them.
      if (this.mExtraOveride > 0)
      {
        serializer.Serialize(this.mExtraOveride, "ExtraOveride");
        serializer.Serialize(this.mExtra, "Extra");
      }
      if (mAlignToView)
        serializer.Serialize(mAlignToView, "AlignToView");
      if (mAlignToViewSize != 0)
        serializer.Serialize(mAlignToViewSize, "AlignToViewSize");
      // vdArc
      serializer.Serialize(this.Center, "Center");
      serializer.Serialize(this.Radius, "Radius");
      serializer.Serialize(this.StartAngle, "StartAngle");
      serializer.Serialize(this.EndAngle, "EndAngle");

      serializer.Serialize(mLeftOffset, "LeftOffset");
      serializer.Serialize(mRightOffset, "RightOffset");
      serializer.Serialize(mIsReversed, "IsClockWise");
      serializer.Serialize(mOrientation, "Orientation");
      serializer.Serialize(mSide, "Side");
      // The arc link is written with the object, so loading restores the reference. The event link
      // is made again in SetDocument.
      serializer.Serialize(this.ReferenceObj, "ReferenceObj");
      serializer.Serialize(mArcOffset, "ArcOffset");
    }

    /// <summary>
    /// Deserialize and read from a file the given entity serializing all it's sub-entities if any.
    /// </summary>
    /// <param name="deserializer">Used to deserialize the underlying file datum.</param>
    /// <param name="fieldname">Type of the property as stored in the file.</param>
    /// <param name="value">Value of the property p.</param>
    /// <remarks> This is a very low level function used by other functions which implement persistance functionallity. If the programmer needs to load a vector drawing he must used the
    /// appropriate loading udders and not this function. Current mivitro loading udders are general .vdml files, .dwg and .dxf files.</remarks>
    public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
    {
      // Fields go straight into the backing members without setters, history or events, and each
      // value is cast to the type written in Serialize.
      if (base.DeSerialize(deserializer, fieldname, value)) return true;
      if (fieldname == "Thickness")
      {
        mThickness = (double)value;
      }
      else if (fieldname == "ExtrusionVector")
      {
        mExtrusionVector = (MiviTro.Geometry.Vector)value;
      }
      else if (fieldname == "Height")
      {
        mHeight = (double)value;
      }
      else if (fieldname == "TextString")
      {
        mTextString = (string)value;
      }
      else if (fieldname == "Style")
      {
        mStyle = (MiviTro.Professional.vdPrimaries.vdTextstyle)value;
      }
      else if (fieldname == "WidthFactor")
      {
        mWidthFactor = (double)value;
      }
      else if (fieldname == "ExtraOveride")
      {
        mExtraOveride = (MiviTro.Professional.vdFigures.vdText.ExtraOverideFlags)value;
      }
      else if (fieldname == "Extra")
      {
        mExtra = (MiviTro.Render.grTextStyleExtra)value;
      }
      else if (fieldname == "AlignToView")
      {
        mAlignToView = (bool)value;
      }
      else if (fieldname == "AlignToViewSize")
      {
        mAlignToViewSize = (int)value;
      }
      else if (fieldname == "Center")
      {
        // The loaded point object is kept as is, not copied.
        mCenter = (MiviTro.Geometry.gPoint)value;
      }
      else if (fieldname == "Radius")
      {
        mRadius = (double)value;
      }
      else if (fieldname == "StartAngle")
      {
        mStartAngle = (double)value;
      }
      else if (fieldname == "EndAngle")
      {
        mEndAngle = (double)value;
      }
      else if (fieldname == "LeftOffset")
      {
        mLeftOffset = (double)value;
      }
      else if (fieldname == "RightOffset")
      {
        mRightOffset = (double)value;
      }
      else if (fieldname == "IsClockWise")
      {
        mIsReversed = (bool)value;
      }
      else if (fieldname == "Orientation")
      {
        mOrientation = (OrientationEnum)value;
      }
      else if (fieldname == "Side")
      {
        mSide = (SideEnum)value;
      }
      else if (fieldname == "ReferenceObj")
      {
        mReferenceObj = (MiviTro.Professional.vdPrimaries.vdFigure)value;
      }
      else if (fieldname == "ArcOffset")
      {
        mArcOffset = (double)value;
      }
      else return false;
      return true;
    }


    #region IvdReferenceObj Members
    /// <summary>
    /// Only a live vdArc counts as a reference. Any other figure, or a deleted arc, reads as null,
    /// so the text then keeps its own geometry.
    /// </summary>
    public MiviTro.Professional.vdPrimaries.vdFigure ReferenceObj
    {
      get
      {
        if (mReferenceObj == null || !(mReferenceObj is vdArc) || mReferenceObj.Deleted)
          return null; return mReferenceObj;
      }
      set
      {
        // The setter does not raise the before/after modify events. It only records history and
        // re-subscribes.
        if (value == mReferenceObj) return;
        this.AddHistory("ReferenceObj", value);
        // Disconnect clears mReferenceObj only when a subscription exists, and the assignment
        // after it sets the new value either way.
        Disconnect();
        mReferenceObj = value;
        Connect();
      }
    }
    [System.ComponentModel.Browsable(false)]
    public object param1 { get { return null; } set { } }

    private void Disconnect()
    {
      // The connections counter keeps the handlers attached at most once, so Connect and
      // Disconnect can be called repeatedly.
      if (connections > 0 && mReferenceObj != null)
      {
        mReferenceObj.OnBeforeModifyObjectEx -= new MiviTro.Professional.vdObjects.vdDocument.BeforeModifyObjectEventHandler(mReferenceObj_OnBeforeModifyObjectEx);
        mReferenceObj.OnAfterModifyObjectEx -= new MiviTro.Professional.vdObjects.vdDocument.AfterModifyObjectEventHandler(mReferenceObj_OnAfterModifyObjectEx);
        connections--;
        mReferenceObj = null;
      }
    }

    private void Connect()
    {
      vdArc _ref = mReferenceObj as vdArc;
      // Connecting copies the arc's geometry first, so the text matches the arc before any change
      // events arrive.
      if (connections == 0 && _ref != null)
      {
        this.SetPropertiesFromArc(_ref);
        mReferenceObj.OnBeforeModifyObjectEx += new MiviTro.Professional.vdObjects.vdDocument.BeforeModifyObjectEventHandler(mReferenceObj_OnBeforeModifyObjectEx);
        mReferenceObj.OnAfterModifyObjectEx += new MiviTro.Professional.vdObjects.vdDocument.AfterModifyObjectEventHandler(mReferenceObj_OnAfterModifyObjectEx);
        connections++;
      }
    }

    void mReferenceObj_OnBeforeModifyObjectEx(object sender, string propertyname, object newvalue, ref bool cancel)
    {
      vdArc _ref = sender as vdArc;
      if (_ref == null) return;
      // Before one of the geometry properties of the arc changes, the old image is invalidated so
      // that its screen area is redrawn.
      if (propertyname == "Radius" || propertyname == "Center" || propertyname == "ExtrusionVector" || propertyname == "StartAngle" || propertyname == "EndAngle" || propertyname == "Deleted")
      {
        this.Invalidate();
      }
    }

    void mReferenceObj_OnAfterModifyObjectEx(object sender, string propertyname)
    {
      vdArc _ref = sender as vdArc;
      if (_ref == null) return;
      bool upd = false;
      // Only the property that changed is copied. Each copy goes through this object's setters and
      // so records undo history.
      if (propertyname == "Radius")
      {
        this.Radius = _ref.Radius;
        upd = true;
      }
      else if (propertyname == "Center")
      {
        this.Center = _ref.Center;
        upd = true;
      }
      else if (propertyname == "ExtrusionVector")
      {
        this.ExtrusionVector = _ref.ExtrusionVector;
        upd = true;
      }
      else if (propertyname == "StartAngle")
      {
        this.StartAngle = _ref.StartAngle;
        upd = true;
      }
      else if (propertyname == "EndAngle")
      {
        this.EndAngle = _ref.EndAngle;
        upd = true;
      }
      if (upd)
      {
        // The characters are rebuilt and redrawn only when one of the tracked geometry properties
        // changed.
        this.Update();
        this.Invalidate();
      }
    }

    public bool ShouldBeTransformed(vdSelection selset, bool Disconnect)
    {
      if (this.ReferenceObj == null) return true;
      // When the linked arc is in the same selection this text is not transformed, because the
      // arc's change reaches it through the events.
      if (selset.FindItem(this.ReferenceObj)) return false;
      // When the arc is outside the selection the link can be dropped first, so the text moves
      // with its own geometry.
      if (Disconnect) this.ReferenceObj = null;
      return true;
    }

    void ISupportResolveReferenceObjects.ResolveReferences(vdPrimaries.vdFigure sourcefigure, MiviTro.Professional.vdCollections.ResolveReferenceObjects referenceObjects)
    {
      MiviTro.Professional.vdPrimaries.IvdReferenceObj _ref = sourcefigure as MiviTro.Professional.vdPrimaries.IvdReferenceObj;
      // The source figure is assumed to implement IvdReferenceObj. Its reference is mapped to the
      // matching object in the new set.
      this.ReferenceObj = referenceObjects.AddReference(_ref.ReferenceObj);
    }
    void ISupportResolveReferenceObjects.OnAddToSameSelection(MiviTro.Professional.vdCollections.vdSelection selset)
    {

    }
    public override int GetCompareHash()
    {
      // Only the text, style, height and arc geometry feed the hash. Offsets, orientation and side
      // do not change it.
      int hash = 17;
      hash = hash * 23 + this.GetType().GetHashCode();
      hash = hash * 23 + TextString.GetHashCode();
      if (this.Style != null)
        hash = hash * 23 + this.Style.GetCompareHashCode();
      hash = hash * 23 + this.Height.GetCompareHash();
      hash = hash * 23 + this.Center.GetCompareHash();
      hash = hash * 23 + this.Radius.GetCompareHash();
      // Angles use the angular hash, so angles that FixAngle treats as the same compare equal.
      hash = hash * 23 + this.StartAngle.GetCompareHashAngle();
      hash = hash * 23 + this.EndAngle.GetCompareHashAngle();
      return hash;
    }
    #endregion

  }

  #endregion
}
