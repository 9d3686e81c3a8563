using System;
using System.Runtime.InteropServices;

using MiviTro.Geometry;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Class Name vdNamedUCS.	Hierarchy vdObjects.vdPrimary.vdNamedUCS.
	/// This type defines the NAMED USER COORDINATE SYSTEM (UCS). 
	/// </summary>
    [ComVisible(true),
    ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(IvdNamedUCS)),
    Guid("8493B3AE-0F20-44e7-9175-A9C5D6BBFC54")]
    public class vdNamedUCS : vdPrimary, IvdNamedUCS
	{
		private string mName;
		private string mDescription;
		/// <summary>
		/// A new Matrix is used as the identity default, and an identity matrix is not serialized.
		/// </summary>
		private Matrix mUCSMatrix=new Matrix();


		public vdNamedUCS(vdDocument doc)
			:this()
		{
			SetUnRegisterDocument(doc);
		}
		public vdNamedUCS(vdDocument doc,string name)
			:this(doc)
		{
			Name=name;
		}

		/// <summary>
		/// Creates a new named UCS
		/// </summary>
		public vdNamedUCS()
			:base()
		{
		}
		/// <summary>
		/// Creates a new named UCS
		/// </summary>
		/// <param name="name">named ucs Name</param>
		public vdNamedUCS(string name)
		{
			// Sets the field directly, skipping the name validity and duplicate checks.
			mName=name;
		}
		/// <summary>
		/// Creates a new named UCS
		/// </summary>
		/// <param name="item">named ucs</param>
		public vdNamedUCS(vdNamedUCS item)
		{
			// Copies name, description and matrix; the name goes through the setter, so an invalid
			// name throws.
			MatchProperties(item,item.Document);
		}
		/// <summary>
		/// Name of the ucs
		/// </summary>
		public string Name
		{
			get{if (mName==null) mName="Anonymous";return mName;}
			set
			{
				if (string.Compare(value,mName,StringComparison.InvariantCulture)==0) return;
				if (!RaiseOnBeforeModify("Name",value)) return;
				//check first the name
				if (!Exceptions.InvalidTableNameException.IsTableNameValid(value))
					throw new Exceptions.InvalidTableNameException();
				// Unlike multiline styles there is no default protection and no dictionary rekey
				// here, only the duplicate check.
				if (Owner!=null && 
					Owner is vdCollections.vdNamedUCSs)
				{
					vdCollections.vdNamedUCSs mOwner=Owner as vdCollections.vdNamedUCSs;
					vdNamedUCS fVar=mOwner.FindName(value);
					if (fVar!=null && fVar!=this)
						throw new Exceptions.CannotRenameException(value);

				}
				AddHistory("Name",value);
				if (value==null)
					mName=null;
				else
					mName=new string(value.ToCharArray());
				RaiseOnAfterModify("Name");

			}
		}
		/// <summary>
		/// description of the ucs
		/// </summary>
		public string Description
		{
			get{if (mDescription==null) mDescription="";return mDescription;}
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
		/// <summary>
		/// Get/Set named ucs Matrix.
		/// </summary>
		public Geometry.Matrix UCSMatrix
		{
			get{return mUCSMatrix;}
			set
			{
				// An equal matrix is ignored; otherwise it is copied into the existing instance so
				// references to UCSMatrix stay valid.
				if (UCSMatrix.Equals(value)) return;
				if (!RaiseOnBeforeModify("UCSMatrix",value)) return;
				AddHistory("UCSMatrix",value);
				mUCSMatrix.CopyFrom(value);
				RaiseOnAfterModify("UCSMatrix");
			}
		}
		/// <summary>
		/// Sets namedUCS parameters. 
		/// </summary>
		public void SetNamedUCS(Geometry.gPoint origin, Geometry.Vector xdir, Geometry.Vector ydir)
		{
			// These overloads write the matrix directly, with no modify events or undo history.
			mUCSMatrix.SetFrom(origin,xdir,ydir);
		}
		/// <summary>
		/// Sets namedUCS parameters. 
		/// </summary>
		public void SetNamedUCS(Geometry.gPoint origin, Geometry.gPoint xdir, Geometry.gPoint ydir)
		{
			// Points are turned into unit axes from the origin; a point equal to the origin gives
			// a zero vector, which Normalize cannot scale.
			Geometry.Vector XVector=new Vector(xdir-origin);
			XVector.Normalize();
			Geometry.Vector YVector=new Vector(ydir-origin);
			YVector.Normalize();
			SetNamedUCS(origin,XVector,YVector);
		}

		/// <summary>
		/// Sets namedUCS parameters. 
		/// </summary>
		public void SetNamedUCS(vdLayout layout)
		{
			mUCSMatrix.CopyFrom(layout.World2UserMatrix);
		}

		/// <summary>
		/// DeSerializes the vdNamedUCS Object
		/// </summary>
		/// <param name="deserializer">Instance of vdDeSerializer Object.</param>
		/// <param name="fieldname">The name of the field</param>
		/// <param name="value">The value of the field</param>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			//if true it means that this field is handle at the upper class and no need to continue
			if (base.DeSerialize (deserializer,  fieldname,  value))
				return true;
			else if (fieldname=="Name")
				mName=(string)value;
			else if(fieldname=="Description")
				mDescription=(string)value;
			else if (fieldname=="UCSMatrix")
				mUCSMatrix=(Geometry.Matrix)value;
			else return false;
			return true;
		}

		/// <summary>
		/// Serializes the vdNamedUCS Object
		/// </summary>
		/// <param name="serializer">Instance of vdSerializer object</param>
		public override void Serialize(Serializer serializer)
		{
			base.Serialize (serializer);
			serializer.Serialize(mName,"Name");
			serializer.Serialize(mDescription,"Description");
			// Identity matrices are not written; on load the field keeps its default new Matrix.
			if (!UCSMatrix.IsUnitMatrix()) serializer.Serialize(UCSMatrix,"UCSMatrix");
		}

		/// <summary>
		/// Copy the properties from another named UCS
		/// </summary>
		/// <param name="from">The Source named UCS</param>
		public override void MatchProperties(vdPrimary from,vdDocument thisdocument)
		{
			if (this==from) return;
			base.MatchProperties (from,thisdocument);
			vdNamedUCS source=from as vdNamedUCS;
			if (source==null) return;
			this.Name=source.Name;
			this.Description=source.Description;
			// The matrix is copied directly, bypassing the UCSMatrix setter events and history.
			this.UCSMatrix.CopyFrom(source.UCSMatrix);
		}

		/// <summary>
		/// resets the initial values of the properties
		/// </summary>
		public override void InitializeProperties()
		{
			// The placeholder set here differs from the one the Name getter returns for a null
			// name.
			this.Name="Unonymus";
			this.Description="";
			this.UCSMatrix=new Matrix();
			base.InitializeProperties ();
		}

		/// <summary>
		/// ToString Method
		/// </summary>
		/// <returns>string: Name</returns>
		public override string  ToString()
		{
			return Name;
		}
	}
}
