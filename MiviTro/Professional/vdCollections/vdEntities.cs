using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdCollections
{
	#region "documentation"
	/// <summary>
	/// A collection of vdFigures.
	///</summary>
	#endregion

	[TypeConverter(typeof(MiviTro.Generics.vdCollectionConverterDialogNOSorted))]
	[
	Editor(typeof(MiviTro.Generics.vdCollectionDialogEditorNOSorted), typeof(System.Drawing.Design.UITypeEditor)),
	System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdEntities)),
	System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
	System.Runtime.InteropServices.Guid("BB556A5C-D261-4DD1-87A9-86C9A9960701"),
GlobalizedCategory("Collections"),
System.Runtime.InteropServices.ComVisible(true)
	]
	public sealed class vdEntities : vdObjects.vdBaseObject, IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, Generics.IItemTypeCollection, IvdEntities, IvdCollectionMove, IvdClearEraseItems, IFindFigureItem, MiviTro.Professional.vdPrimaries.ICompareHash
	{
		private uint mNumCurveFigs;
		private bool mIsLock;

		/// <summary>
		/// Returns the internal array of the items.
		///</summary>
		public vdArray<vdFigure> ArrayItems
		{
			get
			{
				return mList;
			}
		}

		internal bool IsCurveDepend
		{
			get
			{
				return mNumCurveFigs != 0;
			}
		}

		/// <summary>
		/// Returns the type of the items of the collection.
		///</summary>
		[Browsable(false)]
		public Type ItemType
		{
			get
			{
				return typeof(vdFigure);
			}
		}

		/// <summary>
		/// Returns an array with the items that are not deleted.
		///</summary>
		public Array GetNotDeletedItems()
		{
			int count = 0;
			foreach (vdFigure fig in this)
			{
				if (!fig.Deleted)
					count++;
			}
			Array items = Array.CreateInstance(typeof(vdFigure), count);
			count = 0;
			foreach (vdFigure fig in this)
			{
				if (!fig.Deleted)
				{
					items.SetValue(fig, count);
					count++;
				}
			}
			return items;
		}

		/// <summary>
		/// Empties the stored extents so they are recalculated when needed.
		///</summary>
		public void UpdateBounds()
		{
			mBounds.Empty();
		}

		/// <summary>
		/// Updates all the items of the collection.
		///</summary>
		public void Update(bool updateBounds)
		{
			foreach (vdFigure fig in this)
			{
				fig.Update();
				AddUpdateMethod.CallMethod(fig);
			}
			if (updateBounds)
				UpdateBounds();
		}

		/// <summary>
		/// Updates all the items of the collection and their extents.
		///</summary>
		public void Update()
		{
			Update(true);
		}

		/// <summary>
		/// Sets the extents of the collection.
		///</summary>
		public void ModifyExtents(MiviTro.Geometry.gPoint extMin, MiviTro.Geometry.gPoint extMax)
		{
			// The stored extents are replaced completely with the two points given.
			UpdateBounds();
			mBounds.AddPoint(extMin);
			mBounds.AddPoint(extMax);
		}

		/// <summary>
		/// Adds a box to the stored extents if they are already calculated.
		///</summary>
		public void AddBoxToExtents(MiviTro.Geometry.Box box)
		{
			// Nothing is added while the extents are empty, so they are recalculated in full later
			// and not built from just this one box.
			if (mBounds.IsEmpty)
				return;
			mBounds.AddBox(box);
		}

		/// <summary>
		/// Returns the stored extents without recalculation.
		///</summary>
		public MiviTro.Geometry.Box InternalGetBoundingBox()
		{
			return mBounds;
		}

		/// <summary>
		/// Returns the extents of the items.
		///</summary>
		public MiviTro.Geometry.Box GetBoundingBox(bool onlyVisible, bool recalculate)
		{
			return GetBoundingBox(onlyVisible, recalculate, false);
		}

		/// <summary>
		/// Returns the extents of the items.
		///</summary>
		public MiviTro.Geometry.Box GetBoundingBox(bool onlyVisible, bool recalculate, bool FireMeterProgress)
		{
			// Cached bounds are returned unless a recalculation is requested or the cache is
			// empty. The cached value does not record whether it was built with onlyVisible.
			if (!recalculate && !mBounds.IsEmpty)
				return mBounds;

			UpdateBounds();
			GetBoundingBox(onlyVisible, FireMeterProgress, mBounds);
			return mBounds;
		}

		/// <summary>
		/// Undo recording and modify events are suspended while reading each figure's BoundingBox.
		/// The Push and Pop calls must stay paired at both ends.
		/// </summary>
		private void GetBoundingBox(bool onlyVisible, bool FireMeterProgress, MiviTro.Geometry.Box retbox)
		{
			if (Document != null)
			{
				Document.UndoHistory.PushEnable(false);
				Document.FreezeModifyEvents.Push(true);
				if (FireMeterProgress)
					Document.MeterProgress.start("Boundary calculation", Count);
			}
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				vdFigure fig = this[i];
				// Null slots are skipped, so a collection with gaps still returns a bounds box.
				if (fig == null)
					continue;
				if (FireMeterProgress && Document != null)
					Document.MeterProgress.Progress();
				if (!fig.Deleted)
					if (!onlyVisible || fig.IsVisible())
						retbox.AddBox(fig.BoundingBox);
			}
			if (Document != null)
			{
				if (FireMeterProgress)
					Document.MeterProgress.stop();
				Document.UndoHistory.PopEnable();
				Document.FreezeModifyEvents.Pop();
			}
		}

		internal MiviTro.Geometry.Box GetBoundingBoxClone(bool onlyVisible, bool FireMeterProgress)
		{
			MiviTro.Geometry.Box box = new MiviTro.Geometry.Box();
			GetBoundingBox(onlyVisible, FireMeterProgress, box);
			return box;
		}

		private MiviTro.Geometry.Box mBounds = new MiviTro.Geometry.Box();
		private Dictionary<int, Object> mdictionary = new Dictionary<int, Object>();
		internal vdArray<vdFigure> mList = new vdArray<vdFigure>();
		/// <summary>
		/// vdEntitie constructor.
		///</summary>

		public vdEntities() : base()
		{
		}

		private Dictionary<vdFigures.vdViewport, vdFigures.vdViewport> mViewports = new Dictionary<vdFigures.vdViewport, vdFigures.vdViewport>();

		/// <summary>
		/// The vdEntities class can contain a lot of items so must call dispose to erase them all.if class die without calling
		///dispose then items that are not part of  document are lost and memory is leaked.
		///</summary>
		///

		public override void Dispose()
		{
			// Items are removed only from a collection that has no owner. An owned collection
			// leaves its items to the owner.
			base.Dispose();
			if (Owner != null)
				return;

			 RemoveAll();
		}
		/// <summary>
		/// vdEntitie constructor.
		///</summary>

		public vdEntities(MiviTro.Professional.vdPrimaries.vdFigure[] items) : this()
		{
			AddItems(items);
		}

		internal bool Lock
		{
			get
			{
				return mIsLock;
			}
			set
			{
				mIsLock = value;
			}
		}

		/// <summary>
		/// Pre-allocate in to memory space for collections
		///</summary>

		public void EnsureCapacity(System.Int32 capacity)
		{
			mList.EnsureCapacity(capacity);
		}
		/// <summary>
		/// vdEntities ListPosition.
		///</summary>

		public IListPosition ListPosition
		{
			get
			{
				return mList;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return mList.GetEnumerator();
		}
		/// <summary>
		/// returns one of the vdEntities items.
		///</summary>
		/// <param name="index">
		///an integer position of the item to be returned. 
		///</param>

		public MiviTro.Professional.vdPrimaries.vdFigure this[int index]
		{
			get
			{
				return mList[index];
			}
		}
		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>

		public override string ToString()
		{
			int i = 0;
			foreach (vdObjects.vdPrimary entity in this)
			{
				if (!entity.Deleted)
				{
					i++;
				}
			}

			return i.ToString() + " Items";
		}

		internal override bool SetDocument(vdObjects.vdDocument document, bool isDocumentUnregister )
		{
			base.SetDocument(document, isDocumentUnregister);
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				MiviTro.Professional.vdPrimaries.vdFigure item = this[i];
				item.SetDocument(document, isDocumentUnregister);
			}
			return true;
		}
		/// <summary>
		/// Returns the current vdEntities count items.
		///</summary>

		public int Count
		{
			get
			{
				return mList.Count;
			}
		}
		/// <summary>
		/// Return the last figure of the collection
		///</summary>

		[Browsable(false)]
		public MiviTro.Professional.vdPrimaries.vdFigure Last
		{
			get
			{
				if (Count == 0)
				{
					return null;
				}
				return this[Count - 1];
			}
		}

		/// <summary>
		/// Sets the owner of the entity class throughout tree structures
		/// be sure that if you wish to set the document from onw document to other document
		/// first  you must call document_unregister
		///</summary>

		public override void InternalSetOwner(MiviTro.Professional.vdObjects.vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			// With a null owner the items lose their owner. With any owner they are owned by this
			// collection, not by the owner passed in.
			vdObjects.vdBaseObject Owner = (owner == null) ? null : this;
			vdArray<vdFigure> toDelete = new vdArray<vdFigure>();
			// When recovering documents with duplicate owners, items that fail to take ownership
			// are collected and removed after the loop, because the list cannot change while it is
			// being enumerated.
			if (Document != null && (Document.Openflags & vdObjects.vdDocument.OpenFlagsEnum.RecoverDublicateOwners) != 0)
			{
				foreach (vdFigure fig in this)
				{

					try
					{
						fig.InternalSetOwner(Owner);
					}
					catch
					{
						toDelete.AddItem(fig);
					}
				}
				foreach (vdFigure del in toDelete)
				{
					this.RemoveItem(del);

				}
			}
			else
			{
				foreach (vdObjects.vdBaseObject fig in this)
				{
					fig.InternalSetOwner(Owner);
				}

			}

		}
		/// <summary>
		/// Return the figure that has the specific Id
		///</summary>

		public vdPrimaries.vdFigure FindFromId(int id)
		{
			// The lookup is by figure Id through the dictionary, not by scanning the list.
			if (!mdictionary.ContainsKey(id))
				return null;

			return mdictionary[id] as MiviTro.Professional.vdPrimaries.vdFigure;
		}
		/// <summary>
		/// Finds if the specific item is in the vdEntities collection.
		///</summary>
		/// <param name="item">
		///An object to find in the vdEntities collection. 
		///</param>

		public bool FindItem(vdPrimaries.vdFigure item)
		{
			if (item == null)
				return false;

			return mdictionary.ContainsKey(item.Id);
		}


		void InternalAddItem(vdPrimaries.vdFigure item)
		{
			vdFigures.vdViewport viewport = item as vdFigures.vdViewport;
			if (viewport == null)
				return;
			if (mViewports.ContainsKey(viewport))
			{
				return;
			}
			mViewports.Add(viewport, viewport);
		}

		void InternalRemoveItem(vdPrimaries.vdFigure item)
		{
			vdFigures.vdViewport viewport = item as vdFigures.vdViewport;
			if (viewport == null)
				return;
			if (!mViewports.ContainsKey(viewport))
			{
				return;
			}
			mViewports.Remove(viewport);

		}
		void InternalRemoveAllItems()
		{
			mViewports.Clear();
		}

		/// <summary>
		/// Return a copy of the Viewport items of this drawing.
		///</summary>

		internal vdFigures.vdViewport[] GetViewports()
		{
			// Viewports are tracked separately from the list so they can be returned without
			// scanning every figure.
			if (mViewports.Count == 0)
			{
				return new vdFigures.vdViewport[0];
			}
			vdFigures.vdViewport[] Ret = new vdFigures.vdViewport[mViewports.Count];
			mViewports.Values.CopyTo(Ret, 0);
			return Ret;
		}

		/// <summary>
		/// The order matters here. Lock, null, duplicate and the document veto are all checked
		/// before any index is touched, so a rejected item leaves the viewport map, the id
		/// dictionary, the curve count and the list all unchanged.
		/// </summary>
		bool InternalAddItem(MiviTro.Professional.vdPrimaries.vdFigure value, bool checkExist)
		{
			if (Lock)
				return false;

			if (value == null)
				return false;

			if (checkExist && FindItem(value))
			{
				MiviTro.Professional.Exceptions.DublicateItemInCollection.Execute(value, Document);
				return false;
			}
			if (Document != null)
				if (IsDocumentRegister)
					if (!Document.RaiseOnAddItem(value))
						return false;

			this.InternalAddItem(value);
			// Dictionary.Add throws on a repeated Id. When checkExist is false, the caller must
			// already guarantee the Ids are unique.
			this.mdictionary.Add(value.Id, value);
			if (value.IsCurveDepend)
				mNumCurveFigs++;
			return this.mList.AddItem(value);
		}

        /// <summary>
        /// Appends the elements of the specified vdFigure array to the end of the collection,
        ///</summary>
        /// <param name="items">
        ///The vdFigure items to append to the collection. 
        ///</param>

		public void AddItems(vdPrimaries.vdFigure[] items)
		{
			foreach (vdPrimaries.vdFigure item in items)
			{
				this.AddItem(item);
			}
		}

        /// <summary>
        /// Appends an item before user need to call update to repaint the Object
        /// vdEntities does not suport value=Nothing no nothing is added
        /// vdAddObjectHistory() is added in order to support Undo/Redo.
        /// if this collection is undo holder then IndoRedoHolder this(it) method is called.
        ///</summary>
        /// <param name="value">
        ///the vdFigures item to append to the end of the collection.
        ///</param>

        public void AddItem(vdPrimaries.vdFigure value)
		{
			if (!InternalAddItem(value, true))
				return;

			// Ownership is taken only when this collection has an owner of its own. A
			// free-standing collection leaves its items' owners as they are.
			if (Owner != null)
				value.InternalSetOwner(this);

			if (Document != null)
			{
				value.SetDocument(this.Document, !IsDocumentRegister);
				if (IsDocumentRegister)
				{

					// Registered documents record a history entry with Deleted set to true, so an
					// undo of the add marks the figure as deleted.
					value.AddHistoryEx("Deleted", true);
					Document.RaiseOnAfterAddItem(value);
				}
				if (!Document.FreezeModifyEvents.Peek())
				{
					// A visible item extends the cached bounds only when they already exist, and
					// the update is skipped while modify events are frozen.
					if (!mBounds.IsEmpty)
						if (value.IsVisible())
							mBounds.AddBox(value.BoundingBox);
					value.Update();
				}
			}

		}
		/// <summary>
		/// appends clone entity copy to draving entities collection
		/// this method is used while drawdocument opennened from stream but the stream is
		/// not the original one, example open the stream with Parasolid opener. in this case you have to
		/// replace all items with the same clone items that comes from orinal openner not parasolid
		/// in order to keep all the object reference sweet. after cloning also dispose the fig parameter
		///</summary>
		/// <param name="fig">
		///the figure that we are looking to replace with the next cloned parameter 
		///</param>
		///<param name="dispose_fig">
		///we are sending the fig item fr disposing. 
		///</param>

		public void AddItemClone(vdPrimaries.vdFigure fig, bool dispose_fig)
		{

			// The clone takes over the original's handle, and so do insert attributes matched by
			// position. Each old handle is taken out of the table before it is reused, so two
			// objects never share a handle. Document must not be null here.
			vdPrimaries.vdFigure item = fig.Clone(null, 4) as MiviTro.Professional.vdPrimaries.vdFigure;
			ulong HandleId = fig.HandleId;
			this.Document.RemoveObjectFromHandleTable(fig);
			item.ModifyHandle(HandleId, Document);
			if (fig is vdFigures.vdInsert)
				if (((fig as vdFigures.vdInsert).Attributes != null) && ((fig as vdFigures.vdInsert).Attributes.Count > 0))
					if (((item as vdFigures.vdInsert).Attributes != null) && ((item as vdFigures.vdInsert).Attributes.Count > 0))
						for (int j = 0; j < (fig as vdFigures.vdInsert).Attributes.Count; j++)
						{
							HandleId = (fig as vdFigures.vdInsert).Attributes[j].HandleId;
							this.Document.RemoveObjectFromHandleTable((fig as vdFigures.vdInsert).Attributes[j]);
							(item as vdFigures.vdInsert).Attributes[j].ModifyHandle(HandleId, Document);
						}


			this.AddItem(item);
			if (dispose_fig)
				fig.Dispose();
		}


        /// <summary>
        /// Appends the element to the end of the collection.
        ///</summary>

        public void Add(object item)
		{
			this.AddItem(item as vdPrimaries.vdFigure);
		}
        /// <summary>
        /// Erases all items of this collection
        ///</summary>

        public void EraseAll()
		{
			foreach (vdFigure item in this)
			{
				item.Deleted = true;
			}
		}

        /// <summary>
        /// This method removes all elements from the vdEntities and
        /// resets the vdEntities count property to 0.
        ///</summary>

        public void RemoveAll()
		{
			if (Lock)
				return;
			if (this.mList == null)
				return;

			UpdateBounds();
			// Only items owned by this collection are detached and have their handles reset to 0.
			// Items owned elsewhere keep their handles.
			foreach (vdPrimaries.vdFigure item in this)
			{
				if (item.Owner == this)
				{
					item.InternalSetOwner(null);

					item.Handle.InternalSetValue(0);
				}
			}
			InternalRemoveAllItems();
			mdictionary.Clear();
			this.mList.RemoveAll();
			mNumCurveFigs = 0;
		}
        /// <summary>
        /// vdEntities does not suport Object=Nothing.no nothing is removed or returned.
        /// Removes the element from the vdEntities.
        /// returns true if the object was removed from the vdEntities, or
        /// false if it was not found in the collection.
        ///</summary>
        /// <param name="Object">
        ///The Object element to remove from the collection. 
        ///</param>

        public bool RemoveItem(vdPrimaries.vdFigure Object)
		{
			if (Lock)
				return false;

			if (!FindItem(Object))
				return false;
			
			// The id dictionary, viewport map and curve count are updated before the list removal.
			// The list removal's result only decides whether ownership is cleared.
			this.InternalRemoveItem(Object);
			
			this.mdictionary.Remove(Object.Id);
			if (Object.IsCurveDepend)
				mNumCurveFigs--;
			
			bool Ret = this.mList.RemoveItem(Object);
			if (Ret)
				if (Object.Owner == this)
					Object.InternalSetOwner(null);
			
			// Once the collection is empty the cached bounds are cleared. Otherwise they may still
			// include the removed item.
			if (Count == 0)
			{
				this.UpdateBounds();
			}
			return Ret;
		}
        /// <summary>
        /// Remove the last vdFigure
        ///</summary>

        public void RemoveLast()
		{
			if (Lock)
				return;
			// Remove methods throw on a bad index, but add methods return false or do nothing.
			// Callers must check Count before removing.
			if (!this.mList.IsValidRemoveIndex(this.Count - 1))
			{
				throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
			}
			vdPrimaries.vdFigure Object = this[this.Count - 1];
			this.InternalRemoveItem(Object);
			this.mdictionary.Remove(Object.Id);
			if (Object.IsCurveDepend)
				mNumCurveFigs--;
			if (Object.Owner == this)
				Object.InternalSetOwner(null);
			// The Count check runs before the list removal, so with one item left the bounds are
			// not cleared here.
			if (this.Count == 0)
				this.UpdateBounds();
			this.mList.RemoveLast();
		}
        /// <summary>
        /// Removes an item at the specified Index.
        ///</summary>
        /// <param name="Index">
        ///The index of the item to return. 
        ///</param>

        public void RemoveAt(System.Int32 Index)
		{
			if (Lock)
				return;
            if (!mList.IsValidRemoveIndex(Index))
			{
				throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
			}
			
			vdPrimaries.vdFigure Object = this[Index];
			this.InternalRemoveItem(Object);
			this.mdictionary.Remove(Object.Id);
			if (Object.IsCurveDepend)
				mNumCurveFigs--;
			if (Object.Owner == this) 
				Object.InternalSetOwner(null);
			if (Count == 0)
				this.UpdateBounds();
			this.mList.RemoveAt(Index);
		}

        /// <summary>
        /// vdEntities does not support Object.=Nothing no change made.
        /// Inserts an item into the vdEntities at the specified position.
        /// throw [:ArgumentOutOfRangeException] if the specified index is less than zero 
        /// </summary>
        /// <param name="Index">
        ///The zero-based index at which Object should be inserted. 
        ///</param>
        ///<param name="Object">
        ///An vdFigures item to be inserted. 
        ///</param>

        public void InsertAt(System.Int32 Index, vdPrimaries.vdFigure Object)
		{
            // InsertAt does not check Lock and does not raise the document add events or record
            // history, unlike AddItem. A null Object would throw when the Id is read.
            if (!this.mList.IsValidInsertIndex(Index))
			{
				throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
			}
			if (FindItem(Object))
				return;
			
			this.InternalAddItem(Object);
			
			this.mdictionary.Add(Object.Id, Object);
			if (Object.IsCurveDepend)
				mNumCurveFigs++;
			this.mList.InsertAt(Index, Object);
			if (Owner != null)
				Object.InternalSetOwner(this);
			Object.SetDocument(Document, !IsDocumentRegister );
			if (Document != null)
				if (!Document.FreezeModifyEvents.Peek())
					if (Object.IsVisible())
					{
						// The insert adds to the cached bounds even when they are empty, which
						// seeds them with this one box. AddItem does not do this.
						this.mBounds.AddBox(Object.BoundingBox);
					}
		}

		/// <summary>
		/// Move only reorders the list, so the id dictionary and viewport map stay valid. No undo
		/// history is recorded.
		/// </summary>
		bool IvdCollectionMove.Move(int from, int to)
		{
			if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
				return false;
			var Object = this[from];
			mList.RemoveAt(from);
			mList.InsertAt(to, Object);
			return true;

		}

        /// <summary>
        /// Changes the vdEntities order of a <see cref="MiviTro.Professional.vdPrimaries.vdFigure"/> object.
        /// it is used with an internal sum limitation while in a draving sum limitation of
        /// 100 percent of items has to be traversed.
        /// </summary>
        /// <param name="object"> <see cref="MiviTro.Professional.vdPrimaries.vdFigure"/> object that
        /// changes order.</param>
        /// <param name="ToBack">true if the vdFigures Object will be placed in the feard of the vdEntities; otherwise, false.</param>
        public void ChangeOrder(vdPrimaries.vdFigure Object, bool ToBack)
		{
			// The history entry records the target index, 0 for the back and Count-1 for the
			// front, before the list is changed.
			ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : (Count - 1), this);
			mList.ChangeOrder(Object, ToBack);
 		}

        /// <summary>
        /// for large indexes make a new  Dictionary for a quicker search execution when using
        /// IndexOf
        ///</summary>

        public void MakeIndexDictionary()
		{
			this.mList.MakeIndexDictionary();
		}

        /// <summary>
        /// releases used memory in the index dictionary
        ///</summary>

        public void ClearIndexDictionary()
		{
			this.mList.ClearIndexDictionary();
		}

        /// <summary>
        /// Swaps the positions of Object1 and Object2 objects in the vdEntities.
        /// This method is used when the vdEntities represents an ordered set of the objects.
        /// returns True if the swapping was performed; otherwise, False if
        /// an argument is invalid.
        ///</summary>
        /// <param name="Object1">
        ///The object that will be swaped with Object2. 
        ///</param>
        ///<param name="Object2">
        ///The object that will be swaped with Object1. 
        ///</param>

        public bool swap(vdPrimaries.vdFigure Object1, vdPrimaries.vdFigure Object2)
		{
			return this.mList.Swap(Object1, Object2);
		}

        /// <summary>
        /// Replace an Item with a newObject<see cref="MiviTro.Professional.vdPrimaries.vdFigure"/>.
        /// newObject's Owner must be null and HandleId must be 0
        ///</summary>
        ///<returns> 
        ///NewObject
        ///</returns> 
        ///<param name="id">
        ///Id of Object which must be replace.
        ///</param>
        ///<param name="newobject">
        /// newObject's Owner must be null and HandleId must be 0
        ///</param>

        public bool ReplaceItem(int id, vdPrimaries.vdFigure newobject)
		{

			if (newobject == null) 
                return false;

            // Despite its name, id is a list position here and not a figure Id.
            if (id < 0 || id >= this.Count) 
                return false;


			if (newobject.Owner != null) 
                return false;
			
			// A new object must come in unowned and without a handle, because it takes over the
			// old object's handle and GUID.
			if (newobject.HandleId != 0)
				return false;

			MiviTro.Professional.vdPrimaries.vdFigure oldObject = this[id];
			if (oldObject.Owner != this) 
				return false;

			InternalRemoveItem(oldObject);
			this.mdictionary.Remove(oldObject.Id);
			mList[id] = newobject;
			InternalAddItem(newobject);
			this.mdictionary.Add(newobject.Id, newobject);
			// The handle table and GUID table are repointed, so lookups by the old handle now
			// return the new object.
			newobject.Handle.InternalSetValue(oldObject.HandleId);
			if (this.Document != null)
			{
				if (Document.mHandleTable.ContainsKey(oldObject.HandleId))
					Document.mHandleTable[oldObject.HandleId] = newobject;
                Guid oldGuid = Document.HandleTableGuid.GetObjectGuid(oldObject);
				if (oldGuid != Guid.Empty)
				{
					Document.HandleTableGuid.RemoveObjectGuid(oldObject);
					Document.HandleTableGuid.SetObjectGuid(newobject, oldGuid);
				}
			}
			
			oldObject.InternalSetOwner(null);
			oldObject.Handle.InternalSetValue(0);
			
			newobject.InternalSetOwner(this);
			newobject.SetDocument(Document, !IsDocumentRegister);
			
			return true;
		}

        /// <summary>
        /// Sort the values array with the criteria given
        ///</summary>
        /// <param name="comparer">
        /// for sorting to compare function.
        ///</param>

		public void Sort(System.Collections.Generic.IComparer<MiviTro.Professional.vdPrimaries.vdFigure> comparer)
		{
			this.mList.Sort(comparer);
		}


        /// <summary>
        /// SortByKeys sorts an vdEntities by using elements of a key vdEntities.
        ///</summary>

        public void SortByKeys(Int32Array keys)
		{
            this.mList.SortByKeys(keys.ArrayItems);
		}

        /// <summary>
        /// SortByKeys sorts an vdEntities by using elements of a key vdEntities.
        ///</summary>

        public void SortByKeys(StringArray keys)
        {
            mList.SortByKeys(keys.ToStringArray());
        }
        /// <summary>Removes the deleted figures (IvdClearEraseItems).</summary>
        public void ClearEraseItems()
        {
            ((IvdClearEraseItems)this).ClearEraseItems();
        }
        void IvdClearEraseItems.ClearEraseItems()
		{
			if( Lock ) return;
			// Items that are kept are added again in their original order without the duplicate
			// check, which rebuilds the dictionary, viewport map and curve count from scratch.
			vdArray<vdFigure> goodFigs = new vdArray<vdFigure>();
			foreach (vdFigure fig in this)
			{
				if (fig.Deleted)
				{
					if (fig.Owner == this)
						fig.InternalSetOwner(null);
				}
				else
				{
					goodFigs.AddItem(fig);
				}
			}
			InternalRemoveAllItems();
			mdictionary.Clear();
			this.mList.RemoveAll();
			mNumCurveFigs = 0;

			foreach (vdFigure fig in goodFigs)
			{
				InternalAddItem(fig, false);
			}
			UpdateBounds();
		}
		/// <summary>
		/// vdEntities override of Serialize method
		///</summary>
		/// <param name="serializer">
		///current serializer
		///</param>

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			// Extents are written only when cached. Deleted items are left out of both the count
			// and the item stream.
			if (!mBounds.IsEmpty)
				serializer.Serialize(mBounds, "Extents");

			int index = 0;
			foreach (vdObjects.vdPrimary item in this)
			{
				if (!item.Deleted)
					index++;
			}
			serializer.Serialize(index, "_Count");
			foreach (vdObjects.vdPrimary item in this)
			{
				if (!item.Deleted)
					serializer.Serialize(item, "_Item");
			}
		}
		/// <summary>
		/// vdEntities override of DeSerialize method
		///</summary>
		/// <param name="deserializer">
		///current deserializer
		///</param>
		///<param name="fieldname">
		///the field name value that is deserialized
		///</param>
		///<param name="value">
		///the object that is deserialized
		///</param>

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "_Item")
				if (value != null)
				{
					// Loaded items go through AddItem, so duplicate checks, ownership and document
					// events apply to them as well.
					AddItem((vdPrimaries.vdFigure)value);
					return true;
				}
			return mList.DeSerialize(deserializer, fieldname, value);
		}

        #region IvdObjectCollection Members

        public bool RemoveItem(object item)
		{
			return this.RemoveItem(item as vdPrimaries.vdFigure);
		}

        public void AddItem(object value)
		{
			this.AddItem(value as vdPrimaries.vdFigure);
		}

        public bool FindItem(object item)
		{
			return this.FindItem(item as vdPrimaries.vdFigure);
		}
		object IvdObjectCollection.Item(System.Int32 Index)
		{
            return mList[Index];
		}

		public int GetObjectRealPosition(object item)
		{
			return mList.GetObjectRealPosition(item as MiviTro.Professional.vdPrimaries.vdFigure);
		}

		public void InsertAt(System.Int32 index, System.Object item)
		{
			this.InsertAt(index, item as vdPrimaries.vdFigure);
		}
		#endregion
		public bool IsTableObjectDependOn(vdObjects.vdPrimary table)
		{
			foreach (vdFigure fig in this)
			{
				if (fig.IsTableObjectDependOn(table))
				{
					return true;
				}
			}
			return false;
		}
		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			base.GetTableDependecies(args);
			if (args.IsObjectFound)
				return;
			foreach (vdFigure fig in this)
			{
				fig.GetTableDependecies(args);
				if (args.IsObjectFound)
					break;
			}
		}
		class ZorderFig : IComparable<ZorderFig>
		{
			internal ZorderFig( vdFigure _fig, double _maxZ, double _minZ )
			{
				fig  =_fig;
				maxZ = _maxZ;
				minZ = _minZ;
				
			}
			internal MiviTro.Professional.vdPrimaries.vdFigure fig;
			internal double maxZ;
			internal double minZ;

			public int CompareTo(ZorderFig other)
			{
				if( this.fig == other.fig ) 
                    return 0 ;
				
				// The Z tolerance is 0.0001, so two figures whose max and min Z both differ by
				// less than that compare as equal and keep no defined relative order after the
				// sort.
				double zm = maxZ - other.maxZ;
				double zn = minZ - other.minZ;

				bool b = Geometry.Globals.AreEqual( zm  , 0.0, 0.0001 );
				bool d = Geometry.Globals.AreEqual( zn  , 0.0, 0.0001 );
				if(b && d )
					return 0; // degeenate case
				
				// A figure whose Z range encloses the other's, wider at both ends or equal within
				// tolerance, sorts after it. For example, [0,10] against [2,8] returns 1.
				if ( ( maxZ > other.maxZ || b ) && ( minZ < other.minZ || d ) )
					return 1 ;
				
				if ( ( other.maxZ > maxZ || b ) && ( other.minZ <  minZ || d ) )
					return -1 ;
				
				// With overlapping ranges whose maxZ values are equal within tolerance, neither
				// figure is placed ahead of the other.
				if(b ) 
					return 0;
				
				// Ranges that overlap without one enclosing the other are ordered by maxZ alone.
				if ( ( maxZ- other.maxZ ) > 0.0 ) 
					return 1;
				
				return -1;
			}
		}


		private MiviTro.Render.vdRender.DrawStatus PureDraw(MiviTro.Render.vdRender render, bool FireMeterProgress)
		{
			MiviTro.Render.vdRender.DrawStatus DrawReport = MiviTro.Render.vdRender.DrawStatus.Done;

			// The render can turn the meter on even when the caller passes false.
			FireMeterProgress |= render.CanUseProgressMeter;
			int num = Count;
		

			MiviTro.Professional.Utilities.ProgressMeter meter = null;
			if (FireMeterProgress)
			{ 
				meter = render.GlobalProperties.MeterProgress;
			}

			vdArray<vdFigure> transparentlists = 
				new vdArray<vdFigure>(num+5);
			bool DrawInvisible = false;
			// If a visibility callback is set, figures marked Invisible still reach IsVisible, so
			// the callback can decide for them.
			if(Document!=null )
				if (Document.CheckFigureVisibilityEx != null)
					DrawInvisible = true;
			if (meter != null)
			{
				meter.start("Drawing Entities", num);
			}
			for (int i = 0; i < num; i++)
			{
				vdFigure figCurrent = this[i];
				if(meter!=null)
				{ 
					meter.Progress();
				}

				if (figCurrent != null)
					if (DrawInvisible || figCurrent.visibility != vdFigure.VisibilityEnum.Invisible)
						if (figCurrent.IsVisible())
						{
							// Drawing stops as soon as a pending window message is found, and the
							// status becomes Interrupt so the caller can redraw later. Figures
							// already queued are still drawn by the edge and blend passes below.
							if (DrawReport == MiviTro.Render.vdRender.DrawStatus.Interrupt 
								||!render.IsMessageQueEmpty() )
							{
								DrawReport = MiviTro.Render.vdRender.DrawStatus.Interrupt;
								break;
							}

							// Only figures that pass the boundary clip are queued for the edge and
							// blending passes, so every later pass works on the same subset.
							if ( render.IsBoundaryClip( figCurrent.BoundingBox ))
							{ 
								DrawReport = figCurrent.Draw(render);
								// Every drawn figure is queued, not only transparent ones. The
								// blend pass is left to decide what each figure contributes.
								transparentlists.AddItem(figCurrent);
							}
						}
			}
			vdSectionClips mysections = render.SectionClips as vdSectionClips;
            vdArray<vdObjects.vdSectionClip> blendedSections = new vdArray<MiviTro.Professional.vdObjects.vdSectionClip>(); 
			if( mysections != null)
				if (mysections.Count > 0)
				{
					for (int i = 0; i < mysections.Count; i++)
					{
						vdObjects.vdSectionClip mysc = mysections[i];
						if (DrawReport == MiviTro.Render.vdRender.DrawStatus.Interrupt
							|| !render.IsMessageQueEmpty())
						{
							DrawReport = MiviTro.Render.vdRender.DrawStatus.Interrupt;
							break;
						}
						mysc.DrawCoverFaces(render);
						mysc.DrawFaceLines(render);
                        blendedSections.AddItem(mysc);
					}
				}
			if (meter != null)
			{
				meter.stop();
			}
			if(render.StartEdgeRender())
			{ 
				if(meter!=null)
				{ 
					meter.start("Drawing Entities", num);
				}
				foreach (vdFigure figCurrent in transparentlists)
				{
					if(meter!=null)
					{ 
						meter.Progress();
					}
					figCurrent.Draw(render);
				}
				render.StopEdgeRender();
				if (meter!=null)
				{ 
					meter.stop();
				}
			}
			if(render.StartBlendingRender() )
			{ 
				//draw transparent and highlighted items into new Z order. 
				transparentlists = getSortedZorder(null, render, transparentlists);
				if (meter != null)
				{
					meter.start("Drawing Entities", num);
				}
				foreach (vdFigure fig in transparentlists)
				{
					if(meter!=null)
					{ 
						meter.Progress();
					}
					// Each figure is drawn twice, first in blend mode and then in normal mode. The
					// order between the two calls is part of the render contract.
					render.SetBlendDrawMode(true);					
					fig.Draw( render );
					render.SetBlendDrawMode(false);					
					fig.Draw(render);
				}
                foreach (var sec in blendedSections)
                {
                    render.SetBlendDrawMode(true);
                    sec.DrawCoverFaces(render);
                    render.SetBlendDrawMode(false);
                    sec.DrawCoverFaces(render);
                }
				render.StopBlendingRender();
				if (meter != null)
				{
					meter.stop();
				}
			}
			// The temporary lists are emptied so their references are released after drawing.
			transparentlists.RemoveAll();
            blendedSections.RemoveAll();

			return DrawReport;
		}

        internal static vdArray<vdFigure> getSortedZorder(vdObjects.vdDocument document,
            vdRender render, vdArray<vdFigure> transparentlists)
        {
            // Lists with fewer than two items, or with sorting turned off, come back as the same
            // instance and not as a copy.
            if (!render.GlobalProperties.SortedTransparentLists
                || transparentlists.Count < 2) 
                return transparentlists;
            
            var bounds = new Geometry.Box();
            var zorder = new vdArray<ZorderFig>();
            foreach (var item in transparentlists)
            {
                // A null item gets a zero Z range and stays in the list, so the sorted output
                // holds the same number of entries as the input.
                double maxZ = 0.0, minZ = 0.0;
                if (item != null)
                {
                    bounds.AddBox(item.BoundingBox);
                    // The box is moved into the current view space before ZMax and ZMin are read,
                    // so the sort uses depth as seen on screen and not the figure's own
                    // coordinates.
                    bounds.TransformBy(render.CurrentMatrix);
                    maxZ = bounds.ZMax;
                    minZ = bounds.ZMin;
                    // The box is reused for every item, so it must be emptied here or the next
                    // figure's range would include the previous one.
                    bounds.Empty();
                }
                zorder.AddItem(new ZorderFig(item, maxZ, minZ));
            }

            zorder.Sort();
            var sorted = new vdArray<vdFigure>();
            foreach (var item in zorder)
            {
                sorted.AddItem(item.fig);
            }

            return sorted;
        }

        public static vdArray<vdFigure> getSortedZorder(vdRender render, vdArray<vdFigure> transparentlists)
        {
            return getSortedZorder(null, render, transparentlists);
        }

        internal static void 
            CheckOpenGLError(string methodId, vdRender render, vdObjects.vdDocument document)
        {
            if (!render.IsOpenGLRender)
                return;
            var errorCode = MiviTro.Render.OpenGL.OpenGLImports.CheckError();
            if (errorCode != MiviTro.Render.OpenGL.OpenGLImports.ErrorCode.noError && document != null)
                document.RaiseGenericError(methodId, " OpenGL Error " + errorCode.ToString());
        }

		public static MiviTro.Render.vdRender.DrawStatus
			DrawScene(vdObjects.vdDocument document, vdSectionClips sections,
			vdLights lights, vdEntities collection, vdRender render,
			bool FireMeterProgress)
		{
			// Section clips are reapplied to a cleared render before drawing, so clips from an
			// earlier scene never carry over.
			if (sections != null)
			{
				render.ClearAllSectionClips();
				sections.ApplySectionClips(render);
			}
			if(lights != null)
			{
				lights.Draw(render);
			}
            var drawScene = new vdDrawScene(document, sections, lights, collection, render, FireMeterProgress);
			return render.DrawScene(drawScene);
		}
		
		class vdDrawScene : MiviTro.Render.IDrawScene
		{
			vdObjects.vdDocument document;
			vdSectionClips sections;
			vdLights lights;
			vdEntities collection;
			vdRender render; 
			bool FireMeterProgress;
			public vdDrawScene(vdObjects.vdDocument _document,vdSectionClips _sections,
				vdLights _lights, vdEntities _collection, vdRender _render ,bool _FireMeterProgress)
			{	
				document=_document;
				sections=_sections;
				lights=_lights;
				collection=_collection;
				render=_render;
				FireMeterProgress=_FireMeterProgress;
			}
			public  MiviTro.Render.vdRender.DrawStatus Draw()
			{
				return PureDraw(document, sections,lights, collection,render,FireMeterProgress);
			}

		}

		private static 
			MiviTro.Render.vdRender.DrawStatus
			PureDraw(vdObjects.vdDocument document, vdSectionClips sections,
				vdLights lights, vdEntities collection, vdRender render, bool FireMeterProgress)
		{
			MiviTro.Render.vdRender.DrawStatus DrawReport = MiviTro.Render.vdRender.DrawStatus.Done;
            // OpenGL errors are checked at each stage and tagged with a stage name, so a reported
            // error points to the step where it appeared.
            CheckOpenGLError("DrawScene 1", render, document);

			// The document's handler can take over drawing completely. If it reports handled, the
			// built-in drawing of the collection is skipped.
			if (document != null && document.RaiseDrawScene(render, collection, sections, lights, FireMeterProgress, ref DrawReport))
            {
                CheckOpenGLError("DrawScene 2", render, document);
				return DrawReport;
            }

			DrawReport = collection.PureDraw(render, FireMeterProgress);

            CheckOpenGLError("DrawScene 3", render, document);
			return DrawReport;
		}

        #region vdEntities Methods

        /// <summary>
        /// Draws Entities, Lights and Clip Sections entities.
        /// </summary>
        /// <param name="render">IvdRenderEngine which is used for Draing Operation.</param>
        /// <param name="sections">SectionClip entities.</param>
        /// <param name="lights">Light Entities.</param>
        /// <param name="FireMeterProgress">If Meter Control will be used we have to enable this value.</param>
        /// <returns>WISDraw Draw status (Done,Interupted).</returns>
        public MiviTro.Render.vdRender.DrawStatus
            Draw(vdRender render, vdSectionClips sections, vdLights lights, bool FireMeterProgress)
        {
            MiviTro.Render.vdRender.DrawStatus DrawReport = MiviTro.Render.vdRender.DrawStatus.Failed;
            if (render == null)
                return DrawReport;

                // The render's drawing extents only grow here, taking the union with the cached
                // visible bounds without recalculating them.
                Geometry.Box box = new MiviTro.Geometry.Box(render.DrawingExtents);

                box.AddBox(this.GetBoundingBox(true, false, FireMeterProgress));
                render.DrawingExtents = box;

            // Document actions stay frozen for the whole scene draw. The Push and Pop must stay
            // paired, so an exception in DrawScene would leave them unbalanced.
            if (Document != null)
                Document.PushFreezeActionsTrue();

            // The meter is used only if the render actually has one.
            FireMeterProgress = FireMeterProgress && render.GlobalProperties.MeterProgress != null;

            DrawReport = DrawScene(Document, sections, lights, this, render, FireMeterProgress);
           
            render.ApplyColorPalette();

            if (Document != null)
                Document.PopFreezeActions();

            return DrawReport;
        }

        #endregion

        /// <summary>
        /// Transform all the items of vdEntities by a given transformation matrix.
        ///</summary>
        /// <param name="matrix">
        ///Transformation matrix for transforming. 
        ///</param>

        public void Transformby(MiviTro.Geometry.Matrix mat)
        {
            if (mat.IsUnitMatrix()) return;
            foreach (vdPrimaries.vdFigure fig in this)
            {
                fig.Transformby(mat);
            }
        }

        /// <summary>
        /// Note that vdSectionClips not cloned
        ///</summary>
        /// <returns> 
        ///vdEntities
        ///</returns> 

        new public vdEntities Clone()
        {
            vdEntities Ret = new vdEntities();
            Ret.SetUnRegisterDocument(Document);
            foreach (vdPrimaries.vdFigure fig in this)
            {
                Ret.AddItem(fig.Clone(Document));
            }
            return Ret;
        }

		public int GetCompareHashCode()
		{
			// A return of 0 means no hash is available: too many items, or an item with no hash.
			// Callers must not treat 0 as a real hash.
			if (Geometry.Globals.CompareCollectionLimit > 0
				&& Count > Geometry.Globals.CompareCollectionLimit)
				return 0;
			int hashCode = 17;
			for (int i = 0; i < Count; i++)
			{
				var hash = this[i].GetCompareHash();
				if (hash == 0)
					return 0;
				// This is the standard 17/31 combining pattern and may overflow. For example, two
				// items with hashes 5 and 7 give (17*31+5)*31+7 = 16499.
				hashCode = (hashCode*31)+hash;
			}
			return hashCode;
		}

    }
}
