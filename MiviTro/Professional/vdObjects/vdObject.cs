using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// A base abstract class for all vdObjects.
	/// </summary>
	/// <remarks>A non abstract object (so vdObject class is a base for it) is an object that requires a vdHandle inside a vdDocument. <see cref="vdBaseObject"> vdBaseObject</see> for a class that is not an vdObject.
	/// The Normal objects (vdObjects) are  vdFigures such as arcs, circles, dimensions, vdLayers, vdLayouts, vdBlocks etc.
	/// vdHandles are basicaly unque ids that are used for storing and retrieving objects in the document without having to iterate the document tables to find an object from an id.
	/// </remarks>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdObject))]
	[Guid("25F9A750-36F4-46DC-903B-CB2E75A5EDBB")]
	public abstract class vdObject : vdBaseObject, IVDHandle, IvdObject
	{
		/// <summary>
		/// Represents a handle of the object. ( use the property Handle of the object).
		/// </summary>
		/// <remarks> Handles are unique objects for the current document, and a means of finding and sorting objects, without the need to search inside
		/// lists and containers. </remarks>
		protected vdHandle mHandle;
		protected vdObject()
		{
		}

		/// <summary>
		///  Disposes all the resources of vdObject
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			var xx = this.Owner;
		}

		#region "Properties"
		/// <summary>
		/// Gets a unique object for the Document that represents the handle of the object. This Handle is usefull for sorting objects, managing custom document tables
		/// and providing persistency.
		/// </summary>
		/// <value>Represents a vdHandle value</value>
		/// <remarks>If no handle has been assigned yet, a new empty vdHandle is created and returned.</remarks>
		[GlobalizedCategory("Misc"),
		GlobalizedDisplayName("Handle"),
		GlobalizedDescription("Gets a unique object for the Document that represents the handle of the object.")]
		public vdHandle Handle
		{
			get
			{
				// The handle is created on first read with the default value, so HandleId is zero
				// until a handle is assigned.
				if (mHandle == null) mHandle = new vdHandle();
				return mHandle;
			}
		}
		#endregion

		#region "Methods"
		/// <summary>
		/// Called when TabelRecords are written on the stream.
		/// </summary>
		/// <remarks>
		/// Overide this method to initialize properties just before the object is persisted or the name type is written into the stream.
		/// </remarks>
		public virtual void InitializeProperties()
		{
		}

		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			if (!base.SetDocument(document, isDocumentUnregister))
				return false;
			// A handle is added to the document table when its value is zero or the handle is not
			// yet resolved, so objects loaded with a stored handle get their entry once they join
			// a document.
			if (this.HandleId == 0 || !this.Handle.IsResoved)
				this.Document.AddObjectHandleToTable(this);
			return true;
		}
		#endregion
		#region "IBaseObject Members"

		public override void Serialize(MiviTro.Serialize.Serializer serializer)
		{
			base.Serialize(serializer);
			// Handle zero means no handle was assigned and is not written; DeSerialize rejects a
			// stored zero, so writing it would break loading.
			if (this.Handle.Value > 0)
				serializer.Serialize(this.Handle, "Handle");
			if (serializer.HandleTableGuid != null)
			{
				System.Guid hguid = serializer.HandleTableGuid.GetObjectGuid(this);
				if (!hguid.Equals(System.Guid.Empty))
					serializer.Serialize(hguid.ToString(), "HandleGuid");
			}
		}
		public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "Handle")
			{
				this.mHandle = (vdHandle)value;
				// A null or zero handle in the stream is treated as corrupt data and loading stops
				// with an exception.
				if (this.mHandle == null || this.mHandle.Value == 0)
					throw new System.Exception("handle error");
			}
			else if (fieldname == "HandleGuid")
			{
				if (deserializer.HandleTableGuid != null)
				{
					deserializer.HandleTableGuid.SetObjectGuid(this, new System.Guid(value.ToString()));
				}
			}
			else
				return false;
			return true;
		}
		#endregion

		#region "IvdObject Members"
		/// <summary>
		/// Copies the handle of another object onto this one. A detached object just takes the
		/// value; a registered one takes the handle only when no object in the document holds it,
		/// and otherwise keeps its own or gets a fresh handle if it has none.
		/// </summary>
		internal void SetNewHandle(vdObject from)
		{
			if (from == null) return;
			if (from.Handle.Value == 0) return;
			if (this == from) return;


			if (this.Document == null || !this.IsDocumentRegister)
			{
				this.Handle.InternalSetValue(from.Handle.Value);
				return;
			}

			// The handle is not shared while the source is itself registered, because both objects
			// would then hold the same handle in one document.
			if (from.IsDocumentRegister) return;

			vdObject fromObj = this.Document.FindFromHandle(from.Handle, null);
			if (fromObj == null)
			{
				this.Document.RegisterObjectHandle(this, from.Handle);
				return;
			}
			if (fromObj == this) return;

			if (this.Handle.Value == 0)
			{
				// Passing null asks the document to hand out a new handle, because the wanted one
				// is taken by another object.
				this.Document.RegisterObjectHandle(this, null);
			}

		}

		/// <summary>
		/// Sets and registers this object to a document with a new handle value.
		/// </summary>
		/// <param name="handle"></param>
		/// <param name="document"></param>
		public void ModifyHandle(vdHandle handle, vdDocument document)
		{
			this.ModifyHandle(handle.Value, document);
		}

		/// <summary>
		/// Without a document the value is only stored locally. With one, the requested handle is
		/// registered; if the document refuses it, for example because it is taken, a new handle is
		/// given instead.
		/// </summary>
		internal void ModifyHandle(ulong handleId, vdDocument document)
		{
			if (document == null) document = this.Document;
			if (document == null)
			{
				this.Handle.InternalSetValue(handleId);
				return;
			}
			try
			{
				document.RegisterObjectHandle(this, new vdHandle(handleId));
			}
			catch
			{
				document.RegisterObjectHandle(this, null);
			}
		}

		/// <summary>
		/// Gets the value of the current handle
		/// </summary>
		[Browsable(false),
		ScriptSerialize()]
		public ulong HandleId
		{
			get
			{
				return this.Handle.Value;
			}
		}

		#endregion
	}
}
