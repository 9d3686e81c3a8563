/*
 * Links linetype table objects to the property grid and stores their definitions. The two
 * converters share the same logic and differ only in base class: a typed name is looked up in the
 * linetype collection of the document found through the context, unknown names fall back to the
 * Solid linetype, and the drop-down lists non-deleted linetypes visible on forms. vdLineType keeps
 * its name and comment itself and hands draw method, segments and DPI scaling to a render-side
 * LineType object. Its setters raise a before-modify event, record history and then raise an
 * after-modify event, while deserialization writes the fields directly.
 */
namespace MiviTro.Professional.vdPrimaries
{


	using System;
	using System.ComponentModel; 
	using MiviTro.Professional.vdObjects;
	using MiviTro.Geometry ;
	using MiviTro.Serialize;
	using MiviTro.Render;
	using MiviTro.Professional.Exceptions;

	/// <summary>
	/// Same conversion as LineTypeConverter below, but derived straight from TypeConverter rather
	/// than vdPrimaryTableObjectConverter.
	/// </summary>
	public class LineTypeConverterNoExpand : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// A null context means no document can be reached, so string input is refused.
			if (context == null)
				return false;

			if (sourceType == typeof(string)) 			
				return true;

			return base.CanConvertFrom (context, sourceType);
		}


		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string) 
			{	
				try
				{
					string str = (string) value;
					vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
					object obj= null;
					// Unmatched names resolve to the document's Solid linetype instead of failing,
					// and any exception in the lookup becomes NotSupportedException.
					if (doc!=null) obj=doc.LineTypes.FindName(str);
					if (obj==null) obj=doc.LineTypes.Solid;
					return obj;
				}
				catch
				{
					throw new System.NotSupportedException("Can not convert '" + (string) value+ "' to type LineType");
				}

			}
			return base.ConvertFrom (context, culture, value);
			
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			// With no document the grid gets an empty list; otherwise deleted linetypes and those
			// not visible on forms are left out.
			if (doc==null) return new StandardValuesCollection(new string[]{});
			return new StandardValuesCollection (doc.LineTypes.GetNotDeletedItemsAndVisibleOnForms());
		}

	}


	
	/// <summary>
	/// Built-in converter implementation to display list of all  LineTypes  
	/// in the PropertyGrid 
	/// </summary>
	public class LineTypeConverter : vdPrimaryTableObjectConverter
	{
		
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}


		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (context == null)
				return false;

			if (sourceType == typeof(string)) 			
				return true;

			return base.CanConvertFrom (context, sourceType);
		}


		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string) 
			{	
				try
				{
					string str = (string) value;
					vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
					object obj= null;
					if (doc!=null) obj=doc.LineTypes.FindName(str);
					if (obj==null) obj=doc.LineTypes.Solid;
					return obj;
				}
				catch
				{
					throw new System.NotSupportedException("Can not convert '" + (string) value+ "' to type LineType");
				}

			}
			return base.ConvertFrom (context, culture, value);
			
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if (doc==null) return new StandardValuesCollection(new string[]{});;
			return new StandardValuesCollection (doc.LineTypes.GetNotDeletedItemsAndVisibleOnForms());
		}

		

	}




	/// <summary>
	/// Class to store and manipulate linetypes.
	/// </summary>
	[TypeConverter (typeof(LineTypeConverter))]
	[System.Runtime.InteropServices.ComVisible(true),
	System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
	System.Runtime.InteropServices.Guid("8C0087A2-5FCB-42A2-9BAE-DECC53C4DC57"),
	System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdLineType))]
	public sealed class vdLineType: vdPrimary , IvdLineType
	{
		
		/// <summary>
		/// Runs the parameterless constructor first, then attaches the document through
		/// SetUnRegisterDocument.
		/// </summary>
		public vdLineType(vdDocument doc):this()
		{
			SetUnRegisterDocument(doc);
		}

		/// <summary>
		/// The name goes through the Name setter, so it is validated and raises the modify events
		/// and history.
		/// </summary>
		public vdLineType(vdDocument doc,string name):this(doc)
		{
			Name=name;
		}

		#region LineType Definition
		
		/// <summary>
		///Object for managing LineType
		/// </summary>
		[IgnoreFromObjectWalker]
		internal MiviTro.Render.LineType mgrLineType = new MiviTro.Render.LineType();
	
		/// <summary>
		/// These defaults match the values restored by InitializeProperties and SetDefault, and by
		/// the getters when a field is null.
		/// </summary>
		private string m_Name="SOLID";
		private string m_Comment="SOLID_____________________________";
		#endregion 
		/// <summary>
		/// Backs VisibleOnForms, which changes it without raising events or adding history.
		/// </summary>
		private bool mVisibleOnForms = true;
		#region Constructors

		public vdLineType()
		{
		}
		
		#endregion 

		#region Properties
		/// <summary>
		/// Get/Set the name of the vdLinetype object.
		/// </summary>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("Name"),
		GlobalizedDescription("Get/Set the name of the vdLinetype object."),
		ScriptSerialize()]
		public string Name
		{
			get
			{
				// A null field reads back as SOLID, and the field is reset to that value.
				if (m_Name==null)
					m_Name="SOLID";
				return m_Name;
			}
			set
			{
				// Equal names under an invariant, case-sensitive comparison return before any
				// event, so renaming SOLID to Solid still goes ahead.
				if (string.Compare(value,m_Name, StringComparison.InvariantCulture)==0)
					return;
				// Listeners can veto the rename before any validation runs.
				if (!RaiseOnBeforeModify("Name", value)) return;
				// check for invalid symbols in layer name
				if (!InvalidTableNameException.IsTableNameValid(value))
					throw new InvalidTableNameException();

				// check is dictionary registered
				if (Owner!=null && Owner is vdCollections.vdLineTypes)
				{
					// Inside a linetype collection, the default linetype may only change the case
					// of its name (SOLID to Solid passes, SOLID to DASHED throws), and a name
					// already used by another linetype throws.
					vdCollections.vdLineTypes col=Owner as vdCollections.vdLineTypes;
					// check for changind default object name
					if (col.IsDefault(this) && string.Compare(value,m_Name,StringComparison.InvariantCultureIgnoreCase)!=0)
						throw new CannotRenameException(this,m_Name);

					vdLineType findlinetype= col.FindName(value);
					if (findlinetype!=null && !object.ReferenceEquals(findlinetype,this))
						throw new CannotRenameException(value);

					// The dictionary is renamed while Name still returns the old value, before the
					// field is overwritten.
					col.DictRename(this,Name,value);


				}
				// History is recorded before the field changes, and the after-modify event fires
				// only once the new name is stored.
				AddHistory("Name",value);
				if (value == null)
					m_Name=null;
				else
					m_Name=String.Copy(value);
				RaiseOnAfterModify("Name");

			}
		}
		/// <summary>
		/// Get/Set the comments for the linetype.
		/// </summary>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("Comment"),
		GlobalizedDescription("Get/Set the comments for the linetype.")]
		public string Comment
		{
			get
			{
				if (this.m_Comment == null)
					this.m_Comment="SOLID_____________________________";
				return this.m_Comment;
			}
			set
			{
				// The getter replaces a null field with the default, so Equals is always called on
				// a string; an equal value skips events and history.
				if (this.Comment.Equals(value))
					return;
				if (!RaiseOnBeforeModify("Comment", value))
					return;
				AddHistory("Comment",value);
				this.m_Comment=value;
				RaiseOnAfterModify("Comment");
			}
		}

		/// <summary>
		/// Get/Set a value that controls the way that the linetype is drawn on the line segments.
		/// </summary>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("DrawMethod"),
		GlobalizedDescription("Get/Set a value that controls the way that the linetype is drawn on the line segments."),
		ScriptSerialize(LineType.LineTypeDrawMethod.DPISize)]
		public LineType.LineTypeDrawMethod DrawMethod
		{
			get
			{
				return this.mgrLineType.DrawMethod;
			}
			set
			{
				// Unlike IsDPIScale, an unchanged value is not filtered out, so every assignment
				// raises the events and adds history.
				if (!RaiseOnBeforeModify("DrawMethod", value))
					return;
				AddHistory("DrawMethod",value);
				this.mgrLineType.DrawMethod=value;
				RaiseOnAfterModify("DrawMethod");
			}
		}
		

		/// <summary>
		/// Get/Set the segments for the linetype.
		/// </summary>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("Segments"),
		GlobalizedDescription("Get/Set the segments for the linetype."),
		ScriptSerialize()]
		public MiviTro.Render.LineTypeSegments Segments
		{
			get
			{
				// Returns the collection held by mgrLineType itself, so changes made through it
				// skip the modify events and history.
				return this.mgrLineType.Segments;
			}
			set
			{
				if (!RaiseOnBeforeModify("Segments", value))
					return;
				AddHistory("Segments",value);
				this.mgrLineType.Segments=value;
				RaiseOnAfterModify("Segments");
			}
		}

		/// <summary>
		/// Get/Set a boolean value representing if the linetype will be always the same not depended from the zoom.
		/// </summary>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("IsDPIScale"),
		GlobalizedDescription("Get/Set a boolean value representing if the linetype will be always the same not depended from the zoom."),
		ScriptSerialize(false)]
		public bool IsDPIScale
		{
			get
			{
				return this.mgrLineType.IsDPIScale;
			}
			set
			{
				if (IsDPIScale.Equals(value))
					return;
				if (!RaiseOnBeforeModify("IsDPIScale", value))
					return;
				AddHistory("IsDPIScale",value);
				this.mgrLineType.IsDPIScale=value;
				RaiseOnAfterModify("IsDPIScale");
			}

		}
		

		#endregion

		#region Override Functions

		/// <summary>
		/// Get/Set the delete state of the object (true deleted false normally)
		/// </summary>
		public override bool Deleted
		{
			get
			{
				return base.Deleted;
			}
			set
			{
				if (this.Deleted==value) return;
				if (value == true)
				{
					// Deletion throws CannotDeleteException for the collection's default linetype
					// or when InternalIsTableObjectDependOn reports a dependency; without a
					// document, or when undeleting, no check is made.
					if (this.Document != null)
					{
						if (this.Document.LineTypes.IsDefault(this) || Document.InternalIsTableObjectDependOn(this, true))
							throw new CannotDeleteException(this);	
					}
				}
				base.Deleted = value;
			}
		}

		#endregion

		#region IvdLineType Members

		/// <summary>
		/// Get/Set a value that controls if the linetype will be listed in the forms such as the PropertyGrid.
		/// </summary>
		public bool VisibleOnForms
		{
			get { return mVisibleOnForms; }
			set { mVisibleOnForms = value; }
		}

		#endregion
		/// <summary>
		/// Returns the owned table objects of this table object.
		/// </summary>
		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			// When AddSearchObject returns false the walk stops here, and a found object ends it
			// straight away, both after the base search and after each nested style.
			if (!args.AddSearchObject(this)) return;
			base.GetTableDependecies(args);
			if (args.IsObjectFound) return;
			// Look shape styles
			if (Deleted) return;
			LineType gr = GetgrLineType();
			if (gr != null)
			{
				// Each segment that is not a LineEnd and whose shape style is a grTextStyle2 with
				// an owner adds that owning text style, and then walks that style's own
				// dependencies.
				foreach (LineTypeSegment seg in gr.Segments)
				{
					if (seg.Flag != LineTypeSegment.LineTypeElementType.LineEnd && 
						seg.ShapeStyle!=null && seg.ShapeStyle is grTextStyle2)
					{
						grTextStyle2 streamtextstyle = seg.ShapeStyle as grTextStyle2;
						if (streamtextstyle.OwnerStyle!=null)
						{
							args.AddItem(streamtextstyle.OwnerStyle);
							streamtextstyle.OwnerStyle.GetTableDependecies(args);
							if (args.IsObjectFound) return;
						}
					}
				}
			} 
			return;
			
		}
		/// <summary>
		/// Match properties for all primaries
		/// </summary>
		public override void MatchProperties(	vdPrimary _from,vdDocument thisdocument)   
		{
			// Matching an object with itself does nothing, and a source that is not a vdLineType
			// only gets the base properties.
			if (object.ReferenceEquals(this,_from))return;
			base.MatchProperties ( _from,thisdocument);	
			vdLineType _fromlt  =_from as vdLineType ;
			if (_fromlt==null) 
				return;
			


			// These assignments go through the setters, so the name is checked against this
			// linetype's collection and may throw, and each change raises events and adds history.
			Name=_fromlt.Name ;
			Comment=_fromlt.Comment ;
			Segments=_fromlt.Segments ;
			IsDPIScale=_fromlt.IsDPIScale ;
			DrawMethod=_fromlt.DrawMethod;
		}

		public LineType GetgrLineType()
		{		
			return mgrLineType;
		}

		internal override bool SetDocument(vdDocument document,bool isDocumentUnregister)
		{
			if (!base.SetDocument(document,isDocumentUnregister))
				return false;

			return true;
		}


		/// <summary>
		/// Init all attributes to their default values
		/// </summary>
		/// 
		public override void InitializeProperties()
		{
			// Name and Comment go through their setters with events and history, but segments are
			// cleared in place, which raises neither.
			this.Name			="SOLID";
			this.Comment		="SOLID_____________________________";
			this.IsDPIScale		= false;
			this.DrawMethod		= LineType.LineTypeDrawMethod.DPISize;
			this.Segments.RemoveAll();
			base.InitializeProperties ();
		}


		
		
		/// <summary>
		/// Reset the name, comment and segments to their default values
		/// </summary>
		/// 

		public void SetDefault()
		{
			// Unlike InitializeProperties, this leaves DrawMethod and IsDPIScale unchanged and
			// does not reset the base properties.
			this.Name="SOLID";
			this.Comment="SOLID_____________________________";
			mgrLineType.Segments.RemoveAll();
		}


		public override string ToString()
		{
			return Name ;
		}

		public bool IsByLayer()
		{
			// The comparison is case-sensitive and culture-aware, so BYLAYER matches and ByLayer
			// does not.
			return (string.Compare(Name,"BYLAYER")==0);
		}

		public bool IsByBlock()
		{
			return (string.Compare(Name,"BYBLOCK")==0);
		}

		public override void Update()
		{
			// The render linetype is updated first. Then any non-LineEnd segment without a shape
			// style gets the style of the document text style named by its shapefontfilename, and
			// segments with no matching style keep a null style.
			mgrLineType.Update ();
			if (Document!=null)
			{
				for (int i=0;i<Segments.Count;i++)
				{
					LineTypeSegment segt=Segments[i];
					if (segt.Flag != LineTypeSegment.LineTypeElementType.LineEnd && segt.ShapeStyle==null)
					{
						vdTextstyle style=this.Document.TextStyles.FindName(segt.shapefontfilename);
						if (style!=null)
						{
							segt.ShapeStyle=style.GrTextStyle;
						}
					}
				}

			}
			base.Update ();
		}


		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			// UpdateBinds(true) runs only when the linetype loses its owner.
			if (Owner==null)
			{
				mgrLineType.UpdateBinds(true);
			}
		}
			#region IvdSerializable Members
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			// Name and Comment are written from the raw fields. Segments are written only when
			// there is at least one, IsDPIScale only when true and DrawMethod only when it is not
			// DPISize, so an omitted field means its default.
			serializer.Serialize(this.m_Name,"Name");
			serializer.Serialize(this.m_Comment,"Comment");
			if (Segments!=null && Segments.Count>0)
				serializer.Serialize(this.Segments,"Segments");
			if (IsDPIScale)
				serializer.Serialize(this.IsDPIScale,"IsDPIScale");
			if (DrawMethod!=LineType.LineTypeDrawMethod.DPISize)
				serializer.Serialize(this.DrawMethod,"DrawMethod");
		}
		
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// Fields the base class handles are taken there first. The rest are written straight
			// to the fields and mgrLineType, skipping name validation, events and history, and
			// unknown field names return false.
			if (base.DeSerialize(deserializer, fieldname, value) == true) return true;
			if (fieldname == "Name")
				this.m_Name=(string)value;
			else if (fieldname == "Comment")
				this.m_Comment=(string)value;
			else if (fieldname == "Segments")
				this.mgrLineType.Segments = (MiviTro.Render.LineTypeSegments)value;
			else if (fieldname == "IsDPIScale")
				this.mgrLineType.IsDPIScale = (bool)value;
			else if (fieldname == "DrawMethod")
				this.mgrLineType.DrawMethod = (MiviTro.Render.LineType.LineTypeDrawMethod)value;
			else
				return false;

			// return true if the field is known , otherwise false
			return true;
		}

		#endregion
		
	}
}
