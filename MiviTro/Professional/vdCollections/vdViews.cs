using System;
using MiviTro.Generics;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a collection that holds <see cref="vdView"/> objects.
    /// Tip: Use indexer to display the collection as a List.
    /// </summary>
    [TypeConverter(typeof(vdCollectionTypeConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [GlobalizedCategory("Collections")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Professional.vdCollections.IvdViews))]
	[Guid("B4CB93C8-2272-4053-B96A-0344B938FC7A")]
	public class vdViews:vdBaseObject, System.Collections.IEnumerable,Generics.IItemTypeCollection, IvdObjectCollection,IvdObjectCollectionAddItem, IvdViews										
	{  
        private vdArray<vdView> mList = new vdArray<vdView>();
        private Dictionary<int, object> mdictionary = new Dictionary<int, object>();
		/// <summary>
		/// Constructor
		/// </summary>
		public vdViews()
		{
        }
 
        /// <summary>
        /// This will add an item in the collection.
        /// </summary>
        /// <param name="value">The item to add.</param>
        public void AddItem(vdView value)
        {
            if (value == null) return;
            // An item is rejected if its Id is already present or if another view has the same
            // name ignoring case, so both Ids and names stay unique.
            if (FindItem(value)) return;
            if (FindName(value.Name) != null) return;
            // A handler of the document's add event can cancel the add; nothing has been changed
            // at that point.
            if (Document != null && IsDocumentRegister && !Document.RaiseOnAddItem(value)) return;
            // The dictionary and the list must stay in step; Dictionary.Add throws on a duplicate
            // Id, which the check above prevents.
            mdictionary.Add(value.Id, value);
            mList.AddItem(value);

            value.InternalSetOwner(this);
            value.SetDocument(this.Document, !IsDocumentRegister);
            if (Document != null)
            {
               // Records the item's "Deleted" value as true in the history, so undoing the add
               // marks the view deleted.
               value.AddHistoryEx("Deleted", true);
            }
            if (Document != null && IsDocumentRegister) Document.RaiseOnAfterAddItem(value);
        }
        /// <summary>
        /// This will add an item in the collection.
        /// </summary>
        /// <param name="item">The item to add must be an instance of <see cref="vdView"/> object</param>
        public void Add(object item)
        {
            AddItem(item as vdView);
        }
        /// <summary>
        /// This will add a vdView in the collection. If a vdView with the same name already exist it just returns that vdView.
        /// </summary>
        /// <param name="Name">The name of the vdView</param>
        /// <returns></returns>
        public vdView Add(string Name)
        {
            // The name lookup ignores case, so Add("top") returns an existing "Top" view.
            vdView tbl = this.FindName(Name);
            if (tbl != null) return tbl;
            tbl = new vdView(Name);
            AddItem(tbl);
            return tbl;
        }

        /// <summary>
        /// This will find an item in the collection.
        /// </summary>
        /// <param name="name">The name of the vdView</param>
        /// <returns>Returns the <see cref="vdView"/> item or null</returns>
        public vdView FindName(string name)
        {
            // Linear scan over every item, including ones marked Deleted.
            foreach (vdView view in this)
            {
                if (String.Compare(view.Name, name, true) == 0)
                    return view;
            }
            return null;
        }

        /// <summary>
        /// This will find the item in the collection.
        /// </summary>
        /// <param name="item"> The item must be an instance of <see cref="vdView"/></param>
        /// <returns></returns>
        public bool FindItem(vdView item)
        {
            if (item == null) return false;
            return mdictionary.ContainsKey(item.Id);
        }
        /// <summary>
        /// This will remove all items
        /// </summary>
        public void RemoveAll()
        {
            if (mList==null) return;
            // Only items owned by this collection lose their owner; items owned elsewhere keep
            // theirs.
            foreach (vdView item in this)
                if (object.ReferenceEquals(item.Owner, this))
                    item.InternalSetOwner(null);

            mdictionary.Clear();
            mList.RemoveAll();  
        }

        /// <summary>
        /// This will remove an item.
        /// </summary>
        /// <param name="Object">The item to remove</param>
        /// <returns>Returns true it succeeds</returns>
        public bool RemoveItem(vdView Object)
        {
            if (!FindItem(Object)) return false;
            // The item is removed from the dictionary even if the list removal below fails.
            mdictionary.Remove(Object.Id);
            bool res = mList.RemoveItem(Object);
            if (res && object.ReferenceEquals(Object.Owner, this))
                Object.InternalSetOwner(null);
            return res;           
        }

        /// <summary>
        /// This will generate a globaly defined Table Name
        /// </summary>
        /// <param name="prefix">The prefix</param>
        /// <returns>Returns the table name generated</returns>
        public string getUniqueTableName(string prefix)
        {
            // One GUID is used for all attempts, and the counter makes each attempt distinct; for
            // example, prefix "View" gives "View1_<guid>", then "View2_<guid>".
            string guid = System.Guid.NewGuid().ToString();
            int j = 0;
            string name;
            do
            {
                j++;
                name = prefix + j.ToString() + '_' + guid;
            } while (FindName(name) != null);
            return name;
        }

        /// <summary>
        /// Returns full details of the collection's items.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            int count = 0;
            foreach (vdView view in this)
                if (view.VisibleOnForms && !view.Deleted) count++;

            return String.Format("{0} Items", count);
        }

        /// <summary>
        /// Just a helper function it should used from the owner object.
        /// </summary>
        /// <param name="owner">The new owner - may be null</param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Children get this collection as owner only while the collection itself has an owner;
            // a null owner clears the owner of every child.
            vdBaseObject ownr =(owner==null)?null:this;
            foreach (vdBaseObject entity in this)
            {
                entity.InternalSetOwner(ownr);
            }
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdView view in this)
                view.SetDocument(document, isDocumentUnregister);
            return true;
         }
        /// <summary>
		/// Called by the <see cref="DeSerializer"/> when an object is deserialized to populat this object.
		/// </summary>
		/// <param name="deserializer">The <see cref="DeSerializer"/> object that calls this method.</param>
		/// <param name="fieldname">The field name for the specific value.</param>
        /// <param name="value">The value based on the fieldname.</param>
        /// <returns></returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Base object fields are handled first; unknown fields fall through to the list.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "_Item" && value != null) AddItem((vdView)value);
            else return mList.DeSerialize(deserializer, fieldname, value);
            return true;
        }

        /// <summary>
        /// Called by the <see cref="Serializer"/> to serialize this instance using the specified <see cref="Serializer"/>.
        /// </summary>
        /// <param name="serializer">The <see cref="Serializer"/> object that calls this method.</param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The saved count must match the number of "_Item" entries written, so deleted items
            // are left out of both.
            int count = 0;
            foreach (vdPrimary pr in this)
                if (!pr.Deleted) count++;
            serializer.Serialize(count, "_Count");
            foreach (vdView item in this)
                if (!item.Deleted) serializer.Serialize(item, "_Item");
        }

        #region IItemTypeCollection Members

        /// <summary>
        /// Returns the number of items stored in this collection.
        /// </summary>
		[System.ComponentModel.Browsable(false)]
		public int Count { get { return mList.Count; } }

        /// <summary>
        /// Gives direct access to the underlying list for position handling, which bypasses the
        /// dictionary and the document events.
        /// </summary>
        public IListPosition ListPosition { get { return mList; } }
        /// <summary>
        /// Returns the item with spesific index.
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The object</returns>
        public vdView this[int index] { get { return mList[index]; } }

        /// <summary>
        /// Returns the last item added in the collection
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public vdView Last { get { if (Count == 0) return null; return this[Count - 1]; } }
				
        /// <summary>
        /// Changes the Order of the o object inside the collection.
        /// </summary>
        /// <param name="Object">The object to change the order. Must be an instance of <see cref="vdView"/></param>
        /// <param name="ToBack">If true moves the o object front to back. If false moves the o object back to front. </param>
        public void ChangeOrder(vdView Object, bool ToBack)
        {
            // Changes only the position in the list; the Id dictionary does not hold positions, so
            // it needs no update.
            mList.ChangeOrder(Object, ToBack);
        }

        /// <summary>
        /// This will swap the positions of two items in the collection.
        /// </summary>
        /// <param name="Object1">The first item to swap. Must be an instance of <see cref="vdView"/></param>
        /// <param name="Object2">The second item to swap. Must be an instance of <see cref="vdView"/></param>
        /// <returns></returns>
        public bool swap(vdView Object1, vdView Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        /// <summary>
        /// Returns an enumerator to enumerate this collection.
        /// </summary>
        /// <returns>IEnumerator</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
            return mList.GetEnumerator();
        }
        /// <summary>
        /// Returns the itemtype of this collection.
        /// </summary>
        /// <remarks>
        /// FieldEditors are using this information for exploring whether a value can be stored in a container.
        /// </remarks>
		[System.ComponentModel.Browsable(false)]
		public System.Type ItemType { get { return typeof (vdView); } }
        /// <summary>
        /// Returns all not deleted items in the collection. 
        /// </summary>
        /// <returns></returns>
        public System.Array GetNotDeletedItems()
        {
            int count = 0;
            foreach (vdView pr in this)
                if (!pr.Deleted) count++;
            // Two passes: the first sizes the array, the second fills it in the same order.
            Array arr = Array.CreateInstance(typeof(vdView), count);

            count = 0;
            foreach (vdView item in this)
                if (!item.Deleted)
                {
                    arr.SetValue(item, count);
                    count++;
                }
            return arr;

        }
        #endregion
        #region IvdObjectCollection Members

        /// <summary>
        /// Routes through Add(object), so values that are not vdView instances are ignored.
        /// </summary>
        public void AddItem(object value)
        {
            this.Add(value);
        }

        bool IvdObjectCollection.RemoveItem(object item)
        {
            return RemoveItem(item as vdView);
        }

        bool IvdObjectCollection.FindItem(object item)
        {
            return FindItem(item as vdView);
        }

        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }

        void IvdObjectCollection.InsertAt(int Index, object item)
        {
            vdView iv = item as vdView;
            if (iv==null) return;
            // An index equal to Count is allowed and appends the item.
            if (!mList.IsValidInsertIndex(Index)) throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            // Unlike AddItem, no duplicate-name check is made here, and no undo history is
            // recorded.
            if (FindItem(iv)) return;
            if (Document != null && IsDocumentRegister && !Document.RaiseOnAddItem(item)) return;
            mdictionary.Add(iv.Id, iv);
            mList.InsertAt(Index, iv);
            // The owner is set only when the collection itself has an owner, unlike AddItem, which
            // always sets it.
            if (Owner != null) iv.InternalSetOwner(this);
            iv.SetDocument(this.Document, !IsDocumentRegister);
            if (Document != null && IsDocumentRegister) Document.RaiseOnAfterAddItem(item);
        }

        void IvdObjectCollection.RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index)) throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdView iv = this[Index];
            // The item is read before removal so its Id and owner can still be updated.
            mdictionary.Remove(iv.Id);
            if (object.ReferenceEquals(iv.Owner, this))
                iv.InternalSetOwner(null);
            mList.RemoveAt(Index);
            
        }

        void IvdObjectCollection.MakeIndexDictionary()
        {
            mList.MakeIndexDictionary();
        }

        void IvdObjectCollection.ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }

        int IvdObjectCollection.GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdView);
        }

        #endregion
    }
}
