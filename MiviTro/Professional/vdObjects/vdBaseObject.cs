using System;
using System.ComponentModel;
using MiviTro.Render;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Professional.UndoRedo;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Exceptions;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// A base class for all objects.
	/// </summary>
	/// <remarks>This is the base class of all object such as vdFigure, vdLayout, etc, if it is
	/// not a system object such as vdDocument, vdHandle, etc.
	/// 
	/// vdBaseObject class implements the IUnits interface for retrieving 
	/// the units of the vdDocument object.
	/// 
	/// vdBaseObject class implements the IVDSerialise interface for Serializing and
	/// Deserializing.
	/// 
	/// In this class, Owner, IsDocumentRegister, Document, and Serialize and Deserialize methods
	/// you can find the most common properties and methods to exploit the full capabilities
	/// of the vdDocument object model. You should also look into all the innerclasses of the
	/// vdDocument class to grasp the entire picture of the object model.
	/// </remarks>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdBaseObject))]
	[TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
	[Guid("D3663E93-2068-4344-B100-058247119DA8")]
	public abstract class vdBaseObject : BaseObject, IVDSerialise, IvdBaseObject, IUnits, ISupportUndoStream, IHasDocument
	{
		internal bool mIsDocumentRegister = false;
		[IgnoreFromObjectWalker()]
		private vdBaseObject mOwner;
		[IgnoreFromObjectWalker()]
		internal vdDocument mDocument;
		/// <summary>
		/// Lets an outside party supply the document when neither this object nor its owner has
		/// one; the handler receives mDocument by reference and may assign it.
		/// </summary>
		internal delegate void NeedDocumentEventHandler(vdBaseObject  sender, ref vdDocument document);
		internal event NeedDocumentEventHandler NeedDocument;

		public event vdDocument.AfterModifyObjectEventHandler OnAfterModifyObjectEx;
		public event vdDocument.BeforeModifyObjectEventHandler OnBeforeModifyObjectEx;


		protected vdBaseObject()
		{
		}

		/// <summary>
		///  Dispose vdBaseObject
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			var xx = this.Owner;
		}


		#region IvdBaseObject Members
		[Browsable(false)]
		public bool IsDocumentRegister
		{
			get { return mIsDocumentRegister; }
		}
		[ScriptSerialize]
		[Browsable(false)]
		public string _TypeName
		{
			get
			{
				return this.GetType().Name;
			}
		}

		/// <summary>
		/// Returns the vdDocument this vdBaseObject belongs to.
		/// </summary>
		/// <remarks>The vdDocument class derives from vdBaseObject class, therefore it will return a reference
		/// to itself if invoked for a vdDocument object. If a vdBaseObject does not belong to a vdDocument,
		/// for example, if it has not been added to a layout, block,etc, it will return null. An object
		/// can belong to only one vdDocument at a time. 
		/// 
		/// Remarks to developers: Operations on vdBaseObject that do not
		/// belong to a vdDocument should be defered till the vdBaseObject is belonging to vdDocument.
		/// This can be achived by overriding the Register method and plug this operations there. This method by default returns
		/// 1) if the Document field is not empty it returns it.
		/// 2) if this object is a vdDocument it returns this object.
		/// 3) if the owner object has a document it returns the owner's document.
		/// 4) otherwise it raises the NeedDocument event for retrieving the document object. If this is not valid also it returns null.
		/// </remarks>
		[Browsable(false)]
		public virtual vdDocument Document
		{
			get
			{
				if (mDocument != null)
					return mDocument;
				else if (mDocument == null && this is vdDocument)
					return (vdDocument)this;
				else if (mDocument == null && mOwner != null && mOwner.Document != null)
					return mOwner.Document;
				else if (mDocument == null && NeedDocument != null)
				{
					// The handler writes straight into mDocument, so a document it supplies is
					// cached and later reads return it without raising the event again.
					NeedDocument(this, ref mDocument);
					return mDocument;
				}
				else
					return mDocument;
			}
		}

		public bool Register()
		{
			// Document may come from the owner or the NeedDocument event, so it is read twice
			// here; both reads return the same value once cached or inherited.
			if (this.IsDocumentRegister) return true;
			if (this.Document == null) return false;
			return this.SetDocument(this.Document, false);
		}
		/// <summary>
		/// Returns the object which contains is.
		/// </summary>
		/// <remarks> For example a vdLayer object can contain vdFigure objects. The contained object
		/// can retrieve the containing object , by querying the Owner property.
		/// For specific information about owner objects and object model check the vdDocument class documentation. </remarks>
		[Browsable(false)]
		public vdBaseObject Owner
		{
			get { return mOwner; }
		}
		/// <summary>
		/// Gets all the tabledependecies that vdBaseObject uses.
		/// </summary>
		/// <param name="layers"></param>
		/// <param name="blocks"> </param>
		/// <param name="dimstyles"> </param>
		/// <param name="linetypes"> </param>
		/// <param name="textstyles"></param>
		/// <param name="images"></param>
		/// <param name="hatchpatterns"> </param>
		/// <param name="breakOnObject"></param>
		/// <param name="breakObjectFound"></param>
		/// <remarks>This overload is obsolete. Override GetTableDependecies(vdTableDependeciesArgs args) instead;
		/// this method forwards its arguments to it and returns whether the object was found.
		/// </remarks>
		[System.Obsolete("GetTableDependecies was changed.Use GetTableDependecies(vdTableDependeciesArgs args) override method instead",true)]
		public virtual void GetTableDependecies(vdLayers layers, vdBlocks blocks,vdDimstyles dimstyles, vdLineTypes linetypes, vdTextstyles textstyles,vdImages images, vdHatchPatterns hatchpatterns, object breakOnObject, ref bool breakObjectFound)
		{
			MiviTro.Professional.vdPrimaries.vdTableDependeciesArgs args = new MiviTro.Professional.vdPrimaries.vdTableDependeciesArgs(layers, blocks, dimstyles, linetypes, textstyles, images, hatchpatterns, breakOnObject, breakObjectFound);
			this.GetTableDependecies(args);
			breakObjectFound = args.IsObjectFound;
		}

		public virtual void GetTableDependecies(MiviTro.Professional.vdPrimaries.vdTableDependeciesArgs args)
		{
			if (args.IsObjectFound) return;
		}

		public override string ToString()
		{
			return this.GetType().Name;
		}

		/// <summary>
		/// Sets the document of this object without registering it and returns the result.
		/// </summary>
		/// <param name="document">The document reference to set</param>
		/// <returns>Returns true if it could set the document successfully.</returns>
		public bool SetUnRegisterDocument(vdDocument document)
		{
			return this.SetDocument(document, true);
		}
		/// <summary>
		/// Proxy-serialized types are added to the document's activator and proxy class list so the
		/// document can create them again on load.
		/// </summary>
		protected virtual void OnDocumentSelected(vdDocument document)
		{
			if (this is IvdProxySerializer && document != null)
			{
				document.Activator.AddType(this.GetType());
				document.ProxyClasses.Add(this.GetType());
			}
		}

		/// <summary>
		/// With isDocumentUnregister true the document is only attached; with false the object is
		/// also marked registered. A registered object never takes a second document, so this
		/// returns false instead.
		/// </summary>
		internal virtual bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			// Clearing the document only takes effect for an object without an owner; an owned
			// object keeps its document and reports success.
			if (document == null && mDocument != null)
			{
				if (this.Owner == null)
				{
					mIsDocumentRegister = false;
					mDocument = document;
					return false;
				}
				else
					return true;
			}
			// Only a vdDocument may be given a null document; any other object is refused.
			if (!(this is vdDocument) && document == null)
				return false;
			if (isDocumentUnregister)
			{
				// An unregister request leaves a registered object with a document as it is, and
				// skips the repeat work when the same document is already attached.
				if (this.IsDocumentRegister && mDocument != null) return true;
				if (!mIsDocumentRegister && document == mDocument) return true;
				mIsDocumentRegister = false;
				mDocument = document;
				OnDocumentSelected(document);
				return true;
			}
			// On the first registration, any document attached earlier without registering is
			// dropped, so the check below assigns the new one and raises OnDocumentSelected.
			if (!this.IsDocumentRegister)
			{
				mDocument = null;
				mIsDocumentRegister = true;
			}
			if (this.mDocument == null)
			{
				mDocument = document;
				OnDocumentSelected(document);
				return true;
			}
			// Reached when the object was already registered and holds a document: registering
			// again is refused.
			return false;
		}
		#endregion
		
		/// <summary>Recalculates the data that depend on the properties of the object.</summary>
		public virtual void Update()
		{
		}

		/// <summary>Drops the cached drawing data of the object so that it is built again.</summary>
		public virtual void Invalidate()
		{
		}

		protected virtual void OnOwnerChanged()
		{
		}

		public virtual void InternalSetOwner(vdBaseObject owner)
		{
			// Setting the same owner again does nothing and raises no OnOwnerChanged.
			if (mOwner == owner) return;
			// A move from one owner to a new owner that has no document is ignored silently, with
			// no exception.
			if (mOwner != null && owner != null && owner.Document == null) return;
			// An owner may be set when none exists yet, cleared, or replaced while the current
			// owner has no document; replacing an owner that belongs to a document throws
			// ChangeOwnerException.
			if (mOwner == null || owner == null || mOwner.Document == null)
			{
				this.mOwner = owner;
				this.OnOwnerChanged();
			}
			else
				throw new ChangeOwnerException(this);
		}

		#region IUndoHistory Members
		/// <summary>
		/// Notifications and history are raised only for objects that have a document and are
		/// registered; unregistered or detached objects change silently.
		/// </summary>
		public void RaiseOnAfterModify(string propertyname)
		{
			if (Document == null) return;
			if (!IsDocumentRegister) return;
			if (this.OnAfterModifyObjectEx != null) this.OnAfterModifyObjectEx(this, propertyname);
			this.Document.RaiseOnAfterModify(this, propertyname);
		}
		public bool RaiseOnBeforeModify(string propertyname, object newvalue)
		{
			// With no document or no registration the change is always allowed.
			if (Document == null) return true;
			if (!IsDocumentRegister) return true;
			// The object's own handlers run first and may veto; the document is asked only if they
			// do not, so a rejected change never reaches the document handlers.
			bool rejectChange = false;
			if (this.OnBeforeModifyObjectEx != null) this.OnBeforeModifyObjectEx(this, propertyname, newvalue, ref rejectChange);
			if (rejectChange) return false;
			return this.Document.RaiseOnBeforeModify(this, propertyname, newvalue);
		}
		/// <summary>
		/// AddHistory uses StoreEx and AddHistoryEx uses Store; the names are the other way round
		/// from the calls.
		/// </summary>
		public void AddHistory(string propertyName, object Value)
		{
			if (Document == null) return;
			if (!IsDocumentRegister) return;
			Document.UndoHistory.StoreEx(this, propertyName, Value);
		}
		public void AddHistoryEx(string propertyName, object Value)
		{
			if (Document == null) return;
			if (!IsDocumentRegister) return;
			Document.UndoHistory.Store(this, propertyName, Value);
		}
		#endregion

		#region "IBaseObject Members"

		public virtual void Serialize(MiviTro.Serialize.Serializer serializer)
		{
		}

		public virtual bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
		{
			return false;
		}

		#endregion
		#region IUnits Members
		/// <summary>
		/// Short cut to the parent vdDocument linear units class.
		/// </summary>
		/// <remarks>Returns the current linear units settings of the document or set it  (if not null).
		/// </remarks>
		[Browsable(false)]
		public LUnits lunits
		{
			// Without a document, lunits returns null and a value being set is dropped.
			get
			{
				if (this.Document != null)
					return this.Document.lunits;
				else
					return null;
			}
			set
			{
				if (this.Document != null)
					this.Document.lunits = value;
			}
		}
		/// <summary>
		/// Short cut to the parent vdDocument angular units class.
		/// </summary>
		/// <remarks>Returns the current angular units settings of the document or set it  (if not null).
		/// </remarks>
		[Browsable(false)]
		public AUnits aunits
		{
			get
			{
				if (this.Document != null)
					return this.Document.aunits;
				else
					return null;
			}
			set
			{
				if (this.Document != null)
					this.Document.aunits = value;
			}
		}
		#endregion




		#region ISupportUndoStream Members

		[Browsable(false)]
		public ModificationHistory UndoHistory
		{
			get
			{
				if (this.Document != null)
					return this.Document.UndoHistory;
				return null;
			}
		}

		[Browsable(false)]
		public virtual bool SupportUndoWrite
		{
			get
			{
				return mSupportUndoWrite;
			}
			set
			{
				mSupportUndoWrite = value;
			}
		}

		#endregion
		#region "IHasDocument Members"
		[Browsable(false)]
		public MiviTro.Render.IDocumentProperties DocProperties
		{
			get
			{
				return this.Document;
			}
		}
		/// <summary>
		/// Undo writing is on by default for every object.
		/// </summary>
		bool mSupportUndoWrite = true;
		#endregion

		/// <summary>
		/// The undo entry of a change of order in a collection: its Position property is the index
		/// of the object, and setting it moves the object there.
		/// </summary>
		public sealed class ObjectPosition
		{
			readonly object mObject;
			readonly vdBaseObject mCollection;

			ObjectPosition(object obj, vdBaseObject collection)
			{
				mObject = obj;
				mCollection = collection;
			}

			/// <summary>The index of the object in the collection, -1 when it is not there.</summary>
			public int Position
			{
				get
				{
					int i = 0;
					foreach (object item in (System.Collections.IEnumerable)mCollection)
					{
						if (object.ReferenceEquals(item, mObject)) return i;
						i++;
					}
					return -1;
				}
				set
				{
					int from = Position;
					IvdCollectionMove move = mCollection as IvdCollectionMove;
					if (from < 0 || from == value || move == null) return;
					move.Move(from, value);
				}
			}

			/// <summary>
			/// Stores in the undo history the index obj has in collection now, before it is moved to
			/// newposition.
			/// </summary>
			public static void AddObjectPositionHistory(object obj, int newposition, vdBaseObject collection)
			{
				if (obj == null || !(collection is System.Collections.IEnumerable)) return;
				if (collection.Document == null || !collection.IsDocumentRegister) return;
				ObjectPosition pos = new ObjectPosition(obj, collection);
				collection.Document.UndoHistory.Store(pos, "Position", pos.Position);
			}
		}
	}
}
