using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Defines a framework for displaying the Multiline in drawing. vdMultilineStyle class is used as a dictionary table
	/// for the drawing. It is an alternative to the vdHatch object in a drawing, which provides more control over the 
	/// appearance of the Multiline. With this object you can set how the Multiline should look like in details, including 
	/// how to connect each line to form the whole Multiline or whether to close the Multiline or not, by using a square 
	/// cross or a round cross at the ends. When used in a drawing they are drawn as vdMline objects.
	/// </summary>
	/// <image src="vdMultilineStyle.jpg"/>
	/// <example>
	/// <para>The following example creates a multilinestyle:</para>
	/// <code>
	/// public void CreateMultilineStyle(vdDocument mDoc)
	/// {
	///     vdMultilineStyle mMStyle = mDoc.MultilineStyles.Add("MYWALL");
	///	    mMStyle.Description = "Wall";
	///	    vdMultilineStyleElement mElement = new vdMultilineStyleElement(.5, Color.Red, LineType.Dashed);
	///	    mMStyle.Elements.Add(mElement);
	///	    mElement = new vdMultilineStyleElement(-.5, Color.Red, Color.Red);
	///	    mMStyle.Elements.Add(mElement);
	/// }
	/// </code>
	/// <para>To populate a combobox with the multilines available in a drawing you can add an other event to the existing onIdle:</para>
	/// <code>
	/// private void fMain_onIdle(object sender, System.EventArgs e)
	/// {
	///     cbmultilinestyles.Items.Clear();
	///     if (ActiveDocument == null) return;
	///     for (int i=0; i&lt;ActiveDrawing.MultilineStyles.Count;i++)
	///     {
	///        cbmultilinestyles.Items.Add(ActiveDrawing.MultilineStyles[i]);
	///        if (ActiveDrawing.MultilineStyles.IndexOf(ActiveDrawing.DefaultMultilineStyle.Name)==i)
	///           cbmultilinestyles.SelectedIndex=i;
	///     }
	/// }
	/// </code>
	/// <para>If the multiline style is changed, or if a different multiline style becomes active, allow the selection of a new 
	/// multiline style. To select a new multiline style, use the following example statements:</para>
	/// <code>
	/// private void cbmultilinestyles_SelectedIndexChanged(object sender, System.EventArgs e)
	/// {
	///      ActiveDrawing.MultilineStyles.Default = ActiveDrawing.MultilineStyles[cbmultilinestyles.SelectedIndex];
	///	     cbmultilinestyles.Focus();
	/// }
	/// </code>
	/// <para>Now you can normally draw a Multiline.</para>
	/// </example>
	/// <remarks>
	/// <img src="vdMultilineStyle.gif"/>
	/// </remarks>
	/// 

	[ComVisible(true),
	ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdMultilineStyle)), 
	Guid("47E3E2A4-A90F-4bff-98A5-011D57F2CDD9")]
	[TypeConverterAttribute(typeof(MultiLineTypeConverter))]
    public class vdMultilineStyle : vdPrimary, IvdMultilineStyle, ICompareHash
	{
		/// <summary>
		/// Table key compared without regard to case by GetCompareHashCode and by the owner's
		/// rename check; a null name reads back as a fixed placeholder.
		/// </summary>
		private string mName;
		private string mDescription;
      [IgnoreFromObjectWalkerAttribute]
		private vdColor mFillColor;
		private VdMultilineFlags mFlags;
		private bool mVisibleOnForms=true;
		/// <summary>
		/// Both end angles start at 90 degrees, stored in radians like every later value.
		/// </summary>
		private double mStartAngle=Geometry.Globals.DegreesToRadians(90.0);
		private double mEndAngle=Geometry.Globals.DegreesToRadians(90.0);
      [IgnoreFromObjectWalkerAttribute]
		private vdMultilineStyleElements mElements=new vdMultilineStyleElements();
      [IgnoreFromObjectWalkerAttribute]
      private vdHatchProperties mHatchProperties;
		/// <summary>
		/// Attaches the document without registering the style in it; the parameterless constructor
		/// runs first so the elements get their owner.
		/// </summary>
		public vdMultilineStyle(vdDocument doc)
			:this()
		{
			SetUnRegisterDocument(doc);
		}
		public vdMultilineStyle(vdDocument doc,string name)
			:this(doc)
		{
			Name=name;
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public vdMultilineStyle()
		{
			mElements.InternalSetOwner(this);
		}
		/// <summary>
		/// Creates a multiline style with the given name
		/// </summary>
		public vdMultilineStyle(string name)
		{
			Name=name;
		}
		/// <summary> This type defines the Name of the Multiline Style.</summary>
		public string Name
		{
			get
			{
				if (mName==null)
				{
					mName="Unonymus";
				}
				return mName;
			}
			set
			{
				// Exact, case-sensitive match returns before any event or history, so setting the
				// same name is a no-op.
				if (string.Compare(value,mName,StringComparison.InvariantCulture)==0) return;
				if (!RaiseOnBeforeModify("Name",value)) return;
				//check first the name
				if (!Exceptions.InvalidTableNameException.IsTableNameValid(value))
					throw new Exceptions.InvalidTableNameException();
				// Only a style held by a vdMultilineStyles collection gets the default-style and
				// duplicate-name checks; a free style accepts any valid name.
				if (Owner!=null && Owner is vdCollections.vdMultilineStyles)
				{
					vdCollections.vdMultilineStyles mOwner=Owner as vdCollections.vdMultilineStyles;
					//The default style may only change the case of its name
					if (mOwner.IsDefault(this) && string.Compare(value,mName,StringComparison.InvariantCultureIgnoreCase)!=0)
						throw new Exceptions.CannotRenameException(this,Name);
					// FindName can return this same style when only the case differs, which is
					// allowed.
					vdMultilineStyle fVar=mOwner.FindName(value);
					if (fVar!=null && fVar!=this)
						throw new Exceptions.CannotRenameException(value);
					// The owner's dictionary is rekeyed before the field changes, and it needs the
					// old name, so this must come before the assignment below.
					mOwner.DictRename(this,mName,value); 
				}
			
			
				// History is recorded before the field changes so undo can restore the previous
				// value.
				AddHistory("Name",value);
				if (value==null)
					mName=null;
				else
					mName=new string(value.ToCharArray());
				RaiseOnAfterModify("Name");
			}
		}


		/// <summary> This type defines the Description of the Multiline Style.</summary>
		public string Description
		{
			get
			{
				if (mDescription==null) 
				{
					mDescription="";
				}
				return mDescription;
			}
			set
			{
				if (mDescription==value) return;
				if (!RaiseOnBeforeModify("Description",value)) return;
				AddHistory("Description",value);
				if (value==null)
					mDescription=null;
				else mDescription=new string(value.ToCharArray());
				RaiseOnAfterModify("Description");
			}
		}

		/// <summary> Get/Set the start angle for the multiline. Data type: double. </summary>
		[GlobalizedDisplayName("StartAngle"),
		GlobalizedDescription("Get/Set the Start Angle for the Multiline Style."),
		TypeConverter(typeof(Geometry.DoubleAngularConverter))]
		public double StartAngle
		{
			get
			{
				return mStartAngle;
			}
			set
			{
				// Angles count as equal within the library's length tolerance, so tiny changes are
				// dropped with no event or history.
				if (Geometry.Globals.AreEqualLength(StartAngle,value)) return;
				if (!RaiseOnBeforeModify("StartAngle",value)) return;
				AddHistory("StartAngle",value);
				mStartAngle=value;
				RaiseOnAfterModify("StartAngle");
			}
		}
		/// <summary> Get/Set the end angle for the multiline. Data type: double. </summary>
		[GlobalizedDisplayName("EndAngle"),
		GlobalizedDescription("Get/Set the End Angle for the Multiline Style."),
		TypeConverter(typeof(Geometry.DoubleAngularConverter))]
		public double EndAngle
		{
			get
			{
				return mEndAngle;
			}
			set
			{
				if (Geometry.Globals.AreEqualLength(EndAngle,value)) return;
				if (!RaiseOnBeforeModify("EndAngle",value)) return;
				AddHistory("EndAngle",value);
				mEndAngle=value;
				RaiseOnAfterModify("EndAngle");
			}
		}
		/// <summary> This type defines the Flags of the Multiline Style.</summary>
		[GlobalizedDisplayName("Flags"),
		GlobalizedDescription("Get/Set the flags that determine the start and end draw of the Multiline.")]
		public VdMultilineFlags Flags
		{
			get
			{
				return mFlags;
			}
			set
			{
				if (Flags.Equals(value)) return;
				if (!RaiseOnBeforeModify("Flags",value)) return;
				AddHistory("Flags",value);
				mFlags=value;
				RaiseOnAfterModify("Flags");
			}
		}

		/// <summary> This type defines the Elements of the Multiline Style.</summary>
		public vdMultilineStyleElements Elements
		{
			get
			{
				return mElements;
			}
			// A null value yields an empty collection; otherwise a clone is stored, so later edits
			// to the source do not reach this style.
			set
			{
				if (!RaiseOnBeforeModify("Elements",value)) return;
				AddHistory("Elements",value);
				if (value==null)
					mElements=new vdMultilineStyleElements();
				else
					mElements=value.Clone() as vdMultilineStyleElements;
				RaiseOnAfterModify("Elements");
			}
		}

		/// <summary> This type defines the filling color of the Multiline Style.</summary>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("FillColor"),
		GlobalizedDescription("Get/Set the Multiline's fill color of the style.")]
		public vdColor FillColor
		{
			// Hatch properties with a fill color override the style's own fill color.
			get 
			{
				if (mHatchProperties!=null && mHatchProperties.FillColor!=null)
					return mHatchProperties.FillColor;
				if (mFillColor==null)
				{
					// Created lazily as ByBlock and owned by this style, so the getter never
					// returns null.
					mFillColor=new vdColor(vdColor.ColorType.ByBlock);
					mFillColor.InternalSetOwner(this);
				}
				return mFillColor;
			}
			set 
			{ 
				// The value is copied into the existing color object rather than assigned, so the
				// caller's instance is never kept.
				if (!RaiseOnBeforeModify("FillColor",value)) return;
				AddHistory("FillColor",value);
				if (mHatchProperties!=null)
					mHatchProperties.FillColor.CopyFrom(value);
				else 
					FillColor.CopyFrom(value);
				RaiseOnAfterModify("FillColor");
			}
		}


      /// <summary>  Get/Set the hatch properties of the Multiline Style.</summary>
      [GlobalizedDisplayName("HatchProperties"),
      GlobalizedDescription("Get/Set the hatch properties of the Multiline style used when flags is Fill_on."),
      ScriptSerialize()]
      public vdHatchProperties HatchProperties
      {
          get
          {
              return mHatchProperties;
          }
          set
          {
              if (!RaiseOnBeforeModify("HatchProperties", value)) return;
              AddHistory("HatchProperties", value);
              // Incoming hatch properties are copied into a private instance that is bound to this
              // style's document first.
              if (value!=null)
              {
                  if (mHatchProperties==null)
                      mHatchProperties=new vdHatchProperties();
                  mHatchProperties.SetDocument(Document,!IsDocumentRegister);
                  mHatchProperties.CopyFrom(value);
              }
              else if (mHatchProperties!=null)
              {
                  // Clearing leaves a hatch object whose fill mode is none rather than null;
                  // serialization then skips it.
                  mHatchProperties=new vdHatchProperties();
                  mHatchProperties.FillMode=MiviTro.Professional.Constants.VdConstFill.VdFillModeNone;
              }
              RaiseOnAfterModify("HatchProperties");      
          }
      }


		/// <summary> This type defines the Multiline Style as being visible on forms or not.</summary>
		public bool VisibleOnForms
		{
			// Not raised as a modification and not recorded in history or serialized.
			get{return mVisibleOnForms;}
			set{mVisibleOnForms=value;}
		}

		public override bool Deleted
		{
			get
			{
				return base.Deleted;
			}
			set
			{
				if (Deleted==value) return;
				// Deleting the default style or one other table objects depend on throws;
				// undeleting is never blocked.
				if (value && Document!=null)
				{
					if (Document.MultilineStyles.IsDefault(this) ||
						Document.InternalIsTableObjectDependOn(this,true)) 
						throw new Exceptions.CannotDeleteException(this);
				}
				base.Deleted=value;
			}
		}

		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			// Stops when this style was already visited, so shared references cannot recurse
			// forever.
			if (!args.AddSearchObject(this)) return;
			base.GetTableDependecies (args);
			if (args.IsObjectFound) return;
			if (Deleted) return;
			if (Elements!=null)
			{
				foreach (vdMultilineStyleElement item in Elements)
				{
					item.GetTableDependecies (args);
				}
			}
		}

		/// <summary>
		/// to overload the behavior for on screen display
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
		internal override bool SetDocument(vdDocument document,bool isDocumentUnregister)
		{
			base.SetDocument(document,isDocumentUnregister);
			// The collection receives IsDocumentRegister while each element receives the incoming
			// flag; the two are passed differently.
			Elements.SetDocument(document,IsDocumentRegister);
			foreach (vdMultilineStyleElement item in Elements)
			{
				item.SetDocument(document,isDocumentUnregister);
			}
			FillColor.SetDocument (document,isDocumentUnregister);
			return true;
		}

		/// <summary>
		/// Copy the properties from another multiline style
		/// </summary>
		/// <param name="from">The Source multiline style</param>
		public override void MatchProperties(vdPrimary from,vdDocument thisdocument)
		{
			// Name is copied along with the other values, so the usual rename checks apply and a
			// clash inside the owner throws.
			if (this==from) return;
			base.MatchProperties (from,thisdocument);
			vdMultilineStyle source=from as vdMultilineStyle;
			if (source==null) return;
			StartAngle=source.StartAngle;
			EndAngle=source.EndAngle;
			Description=source.Description;
			Name=source.Name;
			Elements=source.Elements;
			FillColor=source.FillColor;
			Flags=source.Flags;
         HatchProperties=source.HatchProperties;
		}

		/// <summary>
		/// Serializes the vdMultilineStyle Object
		/// </summary>
		/// <param name="serializer">Instance of vdSerializer object</param>
		public override void Serialize(MiviTro.Serialize.Serializer serializer)
		{
			base.Serialize (serializer);
			serializer.Serialize(mName,"Name");
			serializer.Serialize(mDescription,"Description");
			serializer.Serialize(mStartAngle,"StartAngle");
			serializer.Serialize(mEndAngle,"EndAngle");
			serializer.Serialize(mFlags,"Flags");
			// The raw fields are written, so a fill color that was never read stays null and the
			// hatch fill color is not written here.
			serializer.Serialize(mFillColor,"FillColor");
			serializer.Serialize(mElements,"Elements");
         // Hatch properties with fill mode none are not written, so they load back as null.
         if (mHatchProperties!=null && mHatchProperties.FillMode!=MiviTro.Professional.Constants.VdConstFill.VdFillModeNone)
            serializer.Serialize(mHatchProperties,"HatchProperties");
		}
		/// <summary>
		/// DeSerializes the vdMultilineStyle Object
		/// </summary>
		/// <param name="deserializer">Instance of vdDeSerializer Object.</param>
		/// <param name="fieldname">The name of the field</param>
		/// <param name="value">The value of the field</param>
		public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
		{
			//if true it means that this field is handle at the upper class and no need to continue
			if (base.DeSerialize (deserializer,  fieldname,  value))
				return true;
			else if (fieldname=="Name")
				mName=(string)value;
			else if (fieldname=="Description")
				mDescription=(string)value;
			else if (fieldname=="StartAngle")
				mStartAngle=(double) value;
			else if (fieldname=="EndAngle")
				mEndAngle=(double) value;
			else if (fieldname=="Flags")
				Flags=(VdMultilineFlags) value;
			else if (fieldname=="FillColor")
				mFillColor=(vdColor) value;
			else if (fieldname=="Elements")
				Elements=(vdMultilineStyleElements) value;
			else if (fieldname=="HatchProperties")
				mHatchProperties=(vdHatchProperties) value;
			else return false;
			return true;
		}

      /// <summary>
      /// Hashes only the upper-cased name, matching the case-insensitive uniqueness of style names.
      /// </summary>
      public int GetCompareHashCode()
      {
          int hash = 17;
          hash = hash * 23 + Name.ToUpperInvariant().GetHashCode();
          return hash;
      }

	}
}
