using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using System.ComponentModel;

namespace MiviTro.Professional.vdCollections
{
	/// <summary>
	/// Implements a vdAttribs: vdPrimaries collection class.
	/// </summary>
	/// <remarks>
	/// A vdAttribs object derives from vdBaseObject and references a group of vdAttrib objects, the IvdObjectCollection interfaces, IvdCollectionAddItem and the ItemTypeCollection.
	/// </remarks>
	[
	Guid("5D063927-5FA5-464A-B3E4-ED03306125CB"),
	ComVisible(true),
	ComDefaultInterface(typeof(IvdAttribs)),
	ClassInterface(ClassInterfaceType.None),
	Editor(typeof(MiviTro.Generics.vdCollectionDialogEditorNOSorted), typeof(System.Drawing.Design.UITypeEditor)),
	TypeConverter(typeof(CollectionAttribsTypeConverter))
	][GlobalizedCategory("Collections")]
	public sealed class vdAttribs : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdAttribs, IvdCollectionMove, ICompareHash
	{
		[Browsable(false)]
		public Type ItemType
		{
			get
			{
				return typeof(vdAttrib);
			}
		}

		/// <summary>
		/// Returns only the items whose Deleted flag is false, in collection order, as a vdAttrib
		/// array; an empty or all-deleted collection gives a zero-length array.
		/// </summary>
		public System.Array GetNotDeletedItems()
		{
			int count = 0;
			//get a count of the not deleted items
			foreach (vdAttrib item in this)
				if (!item.Deleted)
					count++;
			//create the not deleted primaries array
			System.Array notDeletedItemsArray = System.Array.CreateInstance(typeof(vdAttrib), count);
			//fill in the array with the not deleted primaries
			count = 0;
			// Second pass fills the array sized by the first pass, so both passes must use the
			// same Deleted test or SetValue will run past the end.
			foreach (vdAttrib item in this)
				if (!item.Deleted)
				{
					notDeletedItemsArray.SetValue(item, count);
					count++;
				}
			return notDeletedItemsArray;
		}

		public override System.String ToString()
		{
			//this is to display the number of items that are not deleted
			int count = 0;
			foreach (vdPrimary item in this)
				if (!item.Deleted)
					count++;

			// Counts only items that are not deleted, so the grid shows the same number that
			// Serialize writes, not Count.
			return count.ToString() + " Items";
		}

		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			base.SetDocument(document, isDocumentUnregister);

			// Each attribute follows the collection into the new document or out of it, so items
			// never keep a stale document reference.
			foreach (vdAttrib item in this)
				item.SetDocument(document, isDocumentUnregister);

			return true;
		}



        /// <summary>
        /// Keyed by item Id, it makes FindItem a hash lookup instead of a list scan; every add and
        /// remove must update it together with mList or the two fall out of step.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, Object> mdictionary = new System.Collections.Generic.Dictionary<int, object>();
		/// <summary>
		///Holds a list of vdText object items. 
		/// </summary>
        private vdArray<vdAttrib> mList = new vdArray<vdAttrib>();

		/// <summary>
		/// Overloaded new operator.
		/// </summary>
		/// <returns></returns>
		public vdAttribs()
		{
		}

		#region IvdObjectCollection Members

		/// <summary>
		///The IListPosition interface of mList. 
		/// </summary>
         public IListPosition ListPosition
		{
			get
			{
				return this.mList;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.mList.GetEnumerator();
		}

		/// <summary>
		/// Reference an item(vdText) of this collection with index specified in Index starting from 0 to Count-1.
		/// </summary>
		public vdAttrib this[int index]
		{
			get
			{
				return this.mList[index];
			}
		}

		/// <summary>
		///Gets a value that holds the number of vdText objects.
		/// </summary>
        public int Count
		{
			get
			{
				return this.mList.Count;
			}
		}
		/// <summary>
		/// Set this object(vdAttribs) owner. Do not call directly. Ιt is used internally.
		/// </summary>
		/// <param name="owner"></param>
		/// <returns></returns>
		public override void InternalSetOwner(vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			// A null owner detaches the children too; any other owner makes this collection, not
			// the outer owner, the parent of each item.
			vdBaseObject TheOwner = (owner == null) ? null : this;
			foreach (vdBaseObject f in this)
				f.InternalSetOwner(TheOwner);
		}

		/// <summary>
		///Find item in the collection based on item's tag name.
		/// </summary>
		/// <param name="tag">the tag</param>
		/// <returns>vdAttrib</returns>
		public vdAttrib FindTagName(string tag)
		{
			foreach (vdAttrib item in this)
			{
				// The tag match ignores case, and the first match in list order wins when tags
				// repeat.
				if (String.Compare(item.TagString, tag, true) == 0)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Find an item(vdText) exists in this collection.
		/// </summary>
		/// <param name="item">An item(vdText) to find in the collection.</param>
		/// <returns></returns>
		public bool FindItem(vdAttrib item)
		{
			// Membership is decided by Id alone, so a different object that carries the same Id
			// counts as already present.
			if (item == null)
				return false;

			return this.mdictionary.ContainsKey(item.Id);
		}
			
		private bool InternalAddItem(vdAttrib value,bool checkExist)
		{
			if (value == null) return false;

			if (checkExist)
				if (this.FindItem(value) == true)
				{
					// A duplicate raises the library's duplicate handler and is not added, so the
					// dictionary never gets a second entry for one Id.
					MiviTro.Professional.Exceptions.DublicateItemInCollection.Execute(value, this.Document);
					return false;
				}

			if (this.Document != null && IsDocumentRegister == true)
			{
				// The document can veto the add; when it does, neither the dictionary nor the list
				// is touched.
				if (this.Document.RaiseOnAddItem(value) == false)
					return false;
			}

            // The dictionary entry goes in before the list add, so if the list rejects the item
            // the Id stays recorded while the list lacks it.
            this.mdictionary.Add(value.Id,value);
			return this.mList.AddItem(value);
		}

		/// <summary>
		/// Add an item(vdText) to the collection. 
		/// If it does already exist a mivitro DublicateItemInCollection Exception is raised.
		/// </summary>
		/// <param name="value">An item(vdText) to add in the collection.</param>
		/// <returns></returns>
		public void AddItem(MiviTro.Professional.vdFigures.vdAttrib value)
		{
			if (!this.InternalAddItem(value,true)) return;

			// Owner and document are set only after a successful add, so rejected or duplicate
			// items keep their old owner.
			value.InternalSetOwner(this);
			value.SetDocument(this.Document, !IsDocumentRegister);

            // Records the Deleted state in history so that an undo of the add can mark the item
            // deleted again.
            if (this.Document != null)
                value.AddHistoryEx("Deleted", true);

			if (this.Document != null && IsDocumentRegister == true)
				this.Document.RaiseOnAfterAddItem(value);
		}

        /// <summary>
        /// Add an item(vdAttrib) to the collection. 
        /// If it does already exist a mivitro DublicateItemInCollection Exception is raised.
        /// </summary>
        /// <param name="value">An item(vdAttrib) to add in the collection.</param>
        /// <returns></returns>
        public void Add(Object item)
        {
            // A value that is not a vdAttrib becomes null here and is silently ignored by
            // InternalAddItem.
            this.AddItem(item as vdAttrib);
        }

        public override void Dispose()
		{
			base.Dispose();

			// An owned collection leaves its items alone; only a collection with no owner detaches
			// and clears its items on dispose.
			if (this.Owner != null)
				return;

			this.RemoveAll();
		}

		/// <summary>
		/// Remove all the items(vdText) in the collection and the allocated memory.
		/// </summary>
		public void RemoveAll()
		{
				if(this.mList==null)
					return;
				foreach (MiviTro.Professional.vdFigures.vdAttrib vd in this)
					if (vd.Owner == this)
					{
						// Only items this collection owns are detached and get their handle reset
						// to 0; items owned elsewhere keep owner and handle.
						vd.InternalSetOwner(null);
						vd.Handle.InternalSetValue(0);
					}


				// Both stores are cleared so FindItem stays consistent with the now empty list.
				this.mdictionary.Clear();

				this.mList.RemoveAll();
		}

		/// <summary>
		/// Remove an item(vdText) to the collection. 
		/// </summary>
		/// <param name="Object">An item(vdText) to be removed from the collection.</param>
		/// <returns></returns>
		public bool RemoveItem(MiviTro.Professional.vdFigures.vdAttrib Object)
		{			
			if (!FindItem(Object))
				return false;

            // The Id is removed from the dictionary before the list removal, whatever that removal
            // returns.
            this.mdictionary.Remove(Object.Id);
			bool ret = this.mList.RemoveItem(Object);
			

			// The owner is cleared only if the list removal succeeded and this collection still
			// owns the item.
			if (ret && Object.Owner == this)
				Object.InternalSetOwner(null);
			return ret;
		}

		/// <summary>
		/// Removes the vdAttrib item that its index in the collection that is specified in Index. 
		/// Items below Index are moved up one. 
		/// If Index is greater than Count, an exception is raised. 
		/// </summary>
		/// <param name="Index">The index in the collection where the item can be found starting from zero.</param>
		public void RemoveAt( int Index)		
		{
			// The index is checked before the dictionary is touched, so a bad index throws with
			// both stores unchanged.
			if (!this.mList.IsValidRemoveIndex(Index))
				throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdFigure objectatindex = this[Index];
            this.mdictionary.Remove(objectatindex.Id);
            if (objectatindex.Owner == this)
				objectatindex.InternalSetOwner(null);
			this.mList.RemoveAt(Index);
		}

		/// <summary>
		/// Inserts an item(vdText) in the collections at the position specified in Index. 
		/// If Index is less than zero, or greater than Count, an exception is raised.
		/// </summary>
		/// <param name="Index"></param>
		/// <param name="Object"></param>
		public void InsertAt(int Index, MiviTro.Professional.vdFigures.vdAttrib Object)
		{
			if (!this.mList.IsValidInsertIndex(Index))
				throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");

			// An item already present by Id is silently ignored, not moved to the new index.
			if (this.FindItem(Object))
				return;

			this.mdictionary.Add(Object.Id,Object);
			this.mList.InsertAt(Index, Object);
			// The owner is set only while this collection itself has an owner; the document is set
			// in both cases.
			if (this.Owner != null)//set the collection here to avoid the override
				Object.InternalSetOwner(this);
			Object.SetDocument(this.Document, !IsDocumentRegister);
		}

		/// <summary>
		/// Move an item from one index to another. 
		/// Throws an exception if one of the Index specified in the from, to not exists.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <returns></returns>
		bool IvdCollectionMove.Move(int from, int to)
		{
			// Invalid indexes return false instead of throwing, and no document events, history or
			// dictionary updates happen because membership does not change.
			if (!this.mList.IsValidIndex(from) || !this.mList.IsValidIndex(to))
				return false;

			MiviTro.Professional.vdFigures.vdAttrib temp = this[from];
			this.mList.RemoveAt(from);
			// After RemoveAt the later items shift down by one, so "to" refers to the shortened
			// list; for example, moving from 1 to 3 in five items puts the item at final index 3.
			this.mList.InsertAt(to, temp);
			return true;
		}
		/// <summary>
		/// Change the order in the collection that an item is placed. 
		/// If the ToBack is true this item will be placed in the beginning otherwise it will placed at the bottom.
		/// </summary>
		/// <param name="Object">The item to place.</param>
		/// <param name="ToBack"></param>
		/// <returns></returns>
		public void ChangeOrder(MiviTro.Professional.vdFigures.vdAttrib Object, bool ToBack)
		{
			// History records the target index before the move: 0 when sent to back, Count-1
			// otherwise, so undo can restore the old place.
			ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);


			this.mList.ChangeOrder(Object, ToBack);
		}

		/// <summary>
		/// Make an index dictionary to greatly enhance the performance of the GetObjectRealPosition function. 
		/// Do not call this function directly add item or remove item to this collection. 
		/// This function remains forever. 
		/// Any addition or removal to this collection will rebuilt the index dictionary.
		/// </summary>
		public void MakeIndexDictionary()
		{
			this.mList.MakeIndexDictionary();
		}

		/// <summary>
		/// Clears the index dictionary created by MakeIndexDictionary. 
		/// This saves memory if you need the MakeIndexDictionary just for a while.
		/// </summary>
		public void ClearIndexDictionary()
		{
			this.mList.ClearIndexDictionary();
		}

		/// <summary>
		/// Swap placement of two items.
		/// </summary>
		/// <param name="Object1"></param>
		/// <param name="Object2"></param>
		/// <returns></returns>
		public bool swap(MiviTro.Professional.vdFigures.vdAttrib Object1,MiviTro.Professional.vdFigures.vdAttrib Object2)
		{
			return this.mList.Swap(Object1,Object2);
		}
		#endregion


		/// <summary>
		///  Serializes the vdAttribs object.
		/// </summary>
		/// <param name="serializer">A serializer(SerializerXml,SerializerBin) object to provide serializing.</param>
		/// <remarks>
		///  Used in conjuction with MiviTro Deserializer object(DeserializerXml,DeserializerBin). 
		///  Do not called it directy. 
		///  It is used by MiviTro deserializer object internally.
		/// </remarks>
		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);

			int count = 0;
			//get the number of the non deleted vdText objects
			foreach (vdPrimary item in this)
				if (!item.Deleted)
					count++;
			// The written count covers non-deleted items only and must match the number of _Item
			// entries that follow.
			serializer.Serialize(count, "_Count");
			
			//serializer every non deleted vdText object
			foreach (vdPrimary item in this)
				if (!item.Deleted)
					serializer.Serialize(item, "_Item");
		}


		/// <summary>
		///  Deserializes the object.
		/// </summary>
		/// <param name="deserializer">
		///  A DeserializerXml or DeserializerBin object that provides the context for the deserialization.
		/// </param>
		///<param name="fieldname">Holds the associated member name stored in database. </param>
		///<param name="value">Holds the value stored in database associated with fieldname. If Value is null the field has not been found in database.</param>
		/// <returns>
		///  Returns true if the member has been found in the database otherwise it returns false..
		/// </returns>
		/// <remarks>
		///  Remarks to the Serializing method to see how deserializing actually works.
		/// </remarks>
		public override bool DeSerialize(DeSerializer deserializer, String fieldname, Object value)
		{
			//call the deserializing of the base class
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;

			if (fieldname == "_Item" && value != null)
			{
				// Each loaded item goes through AddItem, so duplicates by Id are rejected and
				// owner and document are set as for a normal add.
				AddItem((MiviTro.Professional.vdFigures.vdAttrib)value);
				return true;
			}
			// Fields not handled by the base or as _Item go to the list's own deserializer.
			return this.mList.DeSerialize(deserializer, fieldname, value);
		}

        public bool RemoveItem(Object item)
        {
            return RemoveItem(item as vdAttrib);
        }

        public void AddItem(Object value)
        {
            AddItem(value as MiviTro.Professional.vdFigures.vdAttrib);
        }

        public bool FindItem(Object item)
        {
            return FindItem(item as vdAttrib);
        }

		#region IvdObjectCollection Members

		

		Object IvdObjectCollection.Item(int Index)
		{
			return this[Index];
		}
		/// <summary>
		/// Returns the real position of an item in the collection in vdArray. 
		/// It may differ from GetObjectPosition because of IDti extended data.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public int GetObjectRealPosition(Object item)
		{
			return this.mList.GetObjectRealPosition(item as vdAttrib);
		}

        /// <summary>
        /// Insert the item at specified index. 
        /// If index is greater than Count,an excpetion is raised.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void InsertAt(int index, Object item)
        {
            InsertAt(index, item as vdAttrib);
        }

		#endregion

		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			base.GetTableDependecies(args);
			if (args.IsObjectFound)
				return;

			foreach(vdFigure fig in this)
			{
				fig.GetTableDependecies(args);
				if (args.IsObjectFound)
					return;
			}
		}

       #region ICompareHash Members

        public int GetCompareHashCode()
        {
            // When the limit is positive and exceeded, 0 is returned, which means this collection
            // is not hashed.
            if (Globals.CompareCollectionLimit > 0 && Count > Globals.CompareCollectionLimit)
                return 0;//indicate outside group not hashed
            

            const int firstPrime = 17, secondPrime = 31;
            int result = firstPrime;
            for (int i = 0; i < Count; i++)
            {
                int itemhashcode = this[i].GetCompareHash();
                // One unhashable item makes the whole collection unhashable; 0 is the sentinel for
                // that.
                if (itemhashcode == 0)
                    return 0;//indicate this class is not hashed since it has no hash

                // The result depends on order and may overflow and wrap unchecked; for example,
                // two items with hashes 5 and 7 give (17*31+5)*31+7 = 16499.
                result = result * secondPrime + itemhashcode;


            }
            return result;
        }

        #endregion

	}

	internal class CollectionAttribsPropertyDescriptor : PropertyDescriptor
	{
		private vdAttrib item;

		/// <summary>
		/// The property is named by the attribute's tag, so attributes with the same tag give grid
		/// rows with the same name.
		/// </summary>
		internal CollectionAttribsPropertyDescriptor(vdAttrib ob) : base(ob.TagString, null)
		{
			item = ob;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override Type ComponentType
		{
			get { return null; }
		}

		public override string DisplayName
		{
			get
			{
				return this.Name;
			}
		}

		public override object GetValue(object component)
		{
			// The grid shows TextString, while SetValue writes ValueString on the attribute found
			// by tag.
			return item.TextString;
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type PropertyType
		{
			get
			{
				if (item.TextString == null)
					return typeof(Object);

				return item.TextString.GetType();
			}
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override void SetValue(object component, object value)
		{
			MiviTro.Professional.vdCollections.vdAttribs c = component as MiviTro.Professional.vdCollections.vdAttribs;
			if (c == null) 
                return;
			vdAttrib a = this.item;
			if (a == null) 
                return;
			// The write goes to the first case-insensitive tag match in the edited collection,
			// which need not be the item captured here.
			vdAttrib a2 = c.FindTagName(a.TagString);
			a2.ValueString = (string) value;
		}
	}


	internal class CollectionAttribsTypeConverter : ExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = new NoneSortingPropertyDescriptorCollection(null);
			System.Collections.IEnumerable enumeratable = value as System.Collections.IEnumerable;
			// One grid row per attribute, in collection order, deleted ones included; a value that
			// is not enumerable makes the loop throw.
			foreach (vdAttrib ob in enumeratable)
			{
				CollectionAttribsPropertyDescriptor newprop = new CollectionAttribsPropertyDescriptor(ob);
				properties.Add(newprop);
			}

			return properties;
		}
	}



	internal class NoneSortingPropertyDescriptorCollection : PropertyDescriptorCollection
	{
		public NoneSortingPropertyDescriptorCollection(PropertyDescriptor[] propertyDescriptors) : base(propertyDescriptors)
		{
		}

        /// <summary>
        /// Every Sort overload returns this unchanged, so the grid keeps collection order instead
        /// of sorting alphabetically.
        /// </summary>
        public override PropertyDescriptorCollection Sort()
		{
			return this;
		}

		public override PropertyDescriptorCollection Sort(string[] names)
		{
			return this;
		}

		public override PropertyDescriptorCollection Sort(string[] names, IComparer comparer)
		{
			return this;
		}

		public override PropertyDescriptorCollection Sort(IComparer comparer)
		{
			return this;
		}
	}
}
