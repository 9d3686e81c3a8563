using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The base of every object of the drawing model that has a handle, can be deleted, carries a
	/// label and extra data (XProperties): figures and table records such as layers and blocks.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdPrimary))]
	[Guid("0E3A6F58-8D3C-4D24-A5E1-2E51B6D1A6C3")]
	public abstract class vdPrimary : vdObject, IvdPrimary, IvdDeleted
	{
		bool mDeleted = false;
		string mLabel = "";
		vdXProperties mXProperties = null;

		protected vdPrimary()
		{
		}

		/// <summary>
		/// Gets or sets whether the object is deleted. A deleted object stays in its collection
		/// (so the change can be undone) but is not drawn or saved.
		/// </summary>
		[Browsable(false)]
		public virtual bool Deleted
		{
			get { return mDeleted; }
			set
			{
				if (mDeleted == value) return;
				if (value && Document != null && Document.RaiseOnEraseObject(this)) return;
				if (!RaiseOnBeforeModify("Deleted", value)) return;
				AddHistory("Deleted", mDeleted);
				mDeleted = value;
				RaiseOnAfterModify("Deleted");
			}
		}

		/// <summary>
		/// Marks the object deleted without the checks of Deleted (default or used table objects),
		/// as Purge does for table objects nothing uses.
		/// </summary>
		internal void InternalDeleteNoCheck()
		{
			if (mDeleted) return;
			AddHistory("Deleted", mDeleted);
			mDeleted = true;
			RaiseOnAfterModify("Deleted");
		}

		/// <summary>A free text the user attaches to the object.</summary>
		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Label"), GlobalizedDescription("Get/Set a user text of the object.")]
		public string Label
		{
			get { return mLabel; }
			set
			{
				if (value == null) value = "";
				if (mLabel == value) return;
				if (!RaiseOnBeforeModify("Label", value)) return;
				AddHistory("Label", mLabel);
				mLabel = value;
				RaiseOnAfterModify("Label");
			}
		}

		/// <summary>The extra data of the object; created on first read.</summary>
		[GlobalizedCategory("Misc"), GlobalizedDisplayName("XProperties"), GlobalizedDescription("Get the extra properties of the object.")]
		public vdXProperties XProperties
		{
			get
			{
				if (mXProperties == null)
				{
					mXProperties = new vdXProperties();
					mXProperties.SupportUndoWrite = SupportUndoWrite;
					mXProperties.InternalSetOwner(this);
					mXProperties.SetDocument(Document, !IsDocumentRegister);
				}
				return mXProperties;
			}
		}

		/// <summary>The extra data of the object, or null when none was created.</summary>
		[Browsable(false)]
		public vdXProperties XPropertiesRef
		{
			get { return mXProperties; }
		}

		/// <summary>
		/// Returns a copy of this object made for thisdocument, with the properties of this one.
		/// </summary>
		public vdPrimary Clone(vdDocument thisdocument)
		{
			return Clone(thisdocument, 0);
		}

		/// <summary>The cloneflag while Clone copies the properties onto the new object, for MatchProperties overrides; 0 otherwise.</summary>
		internal byte PrimaryFlag;

		/// <summary>
		/// Returns a copy of this object made for thisdocument; cloneflag is a
		/// vdDocument.SerializeTypeEnum (0 clone, 1 deep clone) that overrides can read.
		/// </summary>
		public virtual vdPrimary Clone(vdDocument thisdocument, byte cloneflag)
		{
			vdPrimary ret = (vdPrimary)System.Activator.CreateInstance(this.GetType(), true);
			ret.SetUnRegisterDocument(thisdocument);
			ret.PrimaryFlag = cloneflag;
			ret.MatchProperties(this, thisdocument);
			ret.PrimaryFlag = 0;
			return ret;
		}

		/// <summary>
		/// Copies the properties of from onto this object (handle excluded); the XProperties only
		/// while the document's MatchXproperties is not None.
		/// </summary>
		public virtual void MatchProperties(vdPrimary from, vdDocument thisdocument)
		{
			if (from == null || object.ReferenceEquals(from, this)) return;
			Label = from.Label;
			vdDocument doc = thisdocument != null ? thisdocument : (Document != null ? Document : from.Document);
			if (doc != null && doc.MatchXproperties == vdDocument.MatchXpropertiesFlag.None) return;
			if (from.XPropertiesRef != null && from.XPropertiesRef.Count > 0)
			{
				XProperties.RemoveAll();
				foreach (vdXProperty xp in from.XPropertiesRef)
				{
					if (xp.Deleted) continue;
					vdXProperty nxp = new vdXProperty();
					nxp.MatchProperties(xp);
					XProperties.AddItem(nxp);
				}
			}
			else if (mXProperties != null)
				mXProperties.RemoveAll();
		}

		/// <summary>
		/// Sets the properties of the object to the active settings of its document.
		/// </summary>
		public bool setDocumentDefaults()
		{
			return InternalsetDocumentDefaults();
		}

		/// <summary>
		/// Override to take the active settings of the document; returns false without a document.
		/// </summary>
		internal virtual bool InternalsetDocumentDefaults()
		{
			return Document != null;
		}

		public override void Update()
		{
		}

		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			if (!base.SetDocument(document, isDocumentUnregister))
				return false;
			if (mXProperties != null)
				mXProperties.SetDocument(document, isDocumentUnregister);
			return true;
		}

		public override void InternalSetOwner(vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			if (mXProperties != null)
				mXProperties.InternalSetOwner(this);
		}

		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			base.GetTableDependecies(args);
			if (args.IsObjectFound) return;
			if (mXProperties != null)
				mXProperties.GetTableDependecies(args);
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			// a step of the document's progress meter while the document is written
			if (Document != null)
				Document.MeterProgress.Progress();
			if (mLabel != null && mLabel.Length > 0)
				serializer.Serialize(mLabel, "Label");
			if (mXProperties != null && mXProperties.Count > 0)
				serializer.Serialize(mXProperties, "XProperties");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			switch (fieldname)
			{
				case "Label":
					mLabel = value == null ? "" : value.ToString();
					return true;
				case "Deleted":
					mDeleted = (bool)value;
					return true;
				case "XProperties":
					if (mXProperties != null) mXProperties.InternalSetOwner(null);
					mXProperties = value as vdXProperties;
					if (mXProperties != null)
					{
						mXProperties.InternalSetOwner(this);
						mXProperties.SetDocument(Document, !IsDocumentRegister);
					}
					return true;
			}
			return false;
		}

		public override void Dispose()
		{
			base.Dispose();
			if (mXProperties != null)
			{
				mXProperties.InternalSetOwner(null);
				mXProperties.Dispose();
				mXProperties = null;
			}
		}
	}
}
