namespace MiviTro.Professional.vdCollections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using MiviTro.Generics;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Serialize;

    /// <summary>
    /// The base of the tables vdDimstyles, vdTextstyles, vdBlocks, vdLayers, vdLights, vdGroups and vdHatchPatterns of one
    /// document, which hold at most one item per name and one per Id. The derived tables add their defaults, created on demand.
    /// </summary>
    public abstract class vdPrimaryTable<T> : vdBaseObject, IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection where T : vdPrimary, new()
    {
        private vdArray<T> mList = new vdArray<T>();
        /// <summary>
        /// Maps names to items with vdStringEqualityComparer, so FindName never scans the list.
        /// DictRename must be called whenever an item's Name changes, or lookups by the new name
        /// will miss it.
        /// </summary>
        private Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// Maps Ids to items, so FindItem tests membership by Id rather than by reference or by
        /// name.
        /// </summary>
        private Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();//for safe id operations.

        #region "internal methods / dictionary update methods"
        [vdOleHide()]
        internal void DictRename(T obj, string oldname, string newName)
        {
            // Remove before Add. The dictionary's Add throws on a duplicate key, so if newName
            // already belongs to another item the rename throws.
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }
        /// <summary>
        /// Moves the key of item from oldName to newName before the item takes the name. A default item may only change the
        /// case of its name (isDefault), and a name another item holds is refused: both throw CannotRenameException.
        /// </summary>
        [vdOleHide()]
        internal void Rename(T item, string oldName, string newName, bool isDefault)
        {
            if (isDefault && string.Compare(newName, oldName, StringComparison.InvariantCultureIgnoreCase) != 0)
                throw new Exceptions.CannotRenameException(item, oldName);
            T other = FindName(newName);
            if (other != null && other != item)
                throw new Exceptions.CannotRenameException(newName);
            DictRename(item, oldName, newName);
        }
        private void DictAdd(T obj)
        {
            // Both maps are updated together. Any path that adds to mList without going through
            // DictAdd leaves FindName and FindItem blind to that item.
            mdictionary.Add(NameOf(obj), obj);
            mdictionaryid.Add(obj.Id, obj);
        }
        private void DictRemove(T obj)
        {
            mdictionary.Remove(NameOf(obj));
            mdictionaryid.Remove(obj.Id);
        }
        private void DictClear()
        {
            mdictionary.Clear();
            mdictionaryid.Clear();
        }
        // vdPrimary has no Name nor VisibleOnForms; each table reads them from its own item type.
        protected abstract string NameOf(T item);
        protected abstract void SetName(T item, string name);
        protected abstract bool IsVisibleOnForms(T item);
        #endregion

        public override void Dispose()
        {
            base.Dispose();
            // A collection that still has an owner keeps its items. Only a detached collection
            // releases them.
            if (Owner != null)
                return;
            RemoveAll();
        }

        #region "object overrides"
        [vdOleHide()]
        public override string ToString()
        {
            int cnt = 0;
            foreach (T ent in this)
            {
                // The count matches what forms show, which is only items that are not deleted and
                // are visible on forms.
                if (IsVisibleOnForms(ent) && (!ent.Deleted))
                    cnt++;
            }
            return cnt.ToString() + " Items";
        }//public override   string   ToString(); 
        #endregion
        #region "vdMethods collection Methods"
        [vdOleHide()]
        public void AddItem(T value)
        {
            if (value == null)
                return;
            // A duplicate name or a duplicate Id makes the add do nothing but what the table does with an item of a name
            // it holds. No exception is thrown, so callers cannot tell it was rejected.
            T existing = FindName(NameOf(value));
            if (existing != null)
            {
                AddItemOfExistingName(existing, value);
                return;
            }
            if (FindItem(value))
                return;
            // A registered document may veto the add. In that case nothing is changed.
            if (Document != null)
                if (IsDocumentRegister)
                    if (!Document.RaiseOnAddItem(value))
                        return;
            // The order matters. The item is put in the dictionaries and the list before it gets
            // its owner and document, so the history entry and the after-add event see an item
            // that is already a member.
            DictAdd(value);
            mList.AddItem(value);
            value.InternalSetOwner(this);
            value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                value.AddHistoryEx("Deleted", true);
            if (Document != null)
                if (IsDocumentRegister)
                    Document.RaiseOnAfterAddItem(value);
        }

        /// <summary>Called when an item of a name the table holds is added; the base leaves the table as it is.</summary>
        protected virtual void AddItemOfExistingName(T existing, T value)
        {
        }

        ///<summary>
        ///<para>Adds the item. Please see also
        ///<see cref="MiviTro.Generics.vdCollection.AddItem">AddItem</see>.</para>
        ///</summary>
        public void Add(object item)
        {
            AddItem(item as T);
        }

        public void AddItem(object value)
        {
            AddItem(value as T);
        }

        /// <summary>
        /// If an item with this name already exists, it is returned and no new one is created. This
        /// means Add is idempotent for a given name.
        /// </summary>
        public T Add(string Name)
        {
            T obj = FindName(Name);
            if (obj != null)
                return obj;
            obj = new T();
            obj.SetUnRegisterDocument(Document);
            obj.setDocumentDefaults();
            SetName(obj, Name);
            AddItem(obj);
            return obj;
        }

        public T FindName(string Name)
        {
            if (Name != null && mdictionary.ContainsKey(Name))
                return mdictionary[Name] as T;
            return null;
        }

        public bool FindItem(vdPrimary item)
        {
            return FindItem(item as T);
        }
        public bool FindItem(T item)
        {
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }

        public void RemoveAll()
        {
            if (mList == null)
                return;
            foreach (T Line in this)
            {
                // Only items still owned by this collection are detached. Items already moved to
                // another owner keep it.
                if (Line.Owner == this)
                    Line.InternalSetOwner(null);
            }
            DictClear();
            mList.RemoveAll();
        }

        public bool RemoveItem(T Object)
        {
            // Membership is checked by Id. An object with the same Id as a member but a different
            // instance also passes, and DictRemove then removes the entries for that Id and name.
            if (!FindItem(Object))
                return false;
            DictRemove(Object);
            bool res = mList.RemoveItem(Object);
            if (res && Object.Owner == this)
                Object.InternalSetOwner(null);
            return res;
        }
        #endregion

        public string getUniqueTableName(string prefix)
        {
            // A fresh GUID suffix makes collisions very unlikely. The loop only raises the counter
            // while a name already exists, giving names such as prefix + "1_" + guid, then prefix
            // + "2_" + guid.
            string str = Guid.NewGuid().ToString();
            int _dfIdx = 0;

            string objName;
            do
            {
                _dfIdx++;
                objName = prefix + _dfIdx + "_" + str;
            }
            while (FindName(objName) != null);
            return objName;
        }
        public T InsertCopyOf(T obj)
        {
            if (obj == null)
                return null;
            // An existing item with the same name wins. Its properties are not overwritten by
            // obj.
            T newObj = FindName(NameOf(obj));
            if (newObj == obj)
                return newObj;
            if (newObj != null)
                return newObj;
            newObj = Add(NameOf(obj));
            newObj.MatchProperties(obj, this.Document);
            return newObj;
        }

        [vdOleHide()]
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Children are owned by this collection, not by the new owner. When the collection is
            // detached, its children are detached too.
            vdBaseObject objOwner = owner == null ? null : this;
            foreach (vdBaseObject obj in this)
                obj.InternalSetOwner(objOwner);
        }

        /// <summary>
        /// Returns the items count of this collection.
        /// </summary>
        [Browsable(false), vdOleHide()]
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// An integer indexer property to access the T elements.
        /// </summary>
        public T this[int index]
        {
            get
            {

                return mList[index];

            }
        }
        public virtual void ChangeOrder(T Object, bool ToBack)
        {
            mList.ChangeOrder(Object, ToBack);
        }
        /// <summary>Moves the item at from to the position to; false for an index out of the table.</summary>
        protected bool MoveItem(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            T item = this[from];
            mList.RemoveAt(from);
            mList.InsertAt(to, item);
            return true;
        }
        public bool swap(T Object1, T Object2)
        {
            return mList.Swap(Object1, Object2);
        }

        #region "internal'Methods to Initialize Collection"
        //check default item and recreate if neccessary;
        protected void EnsureDefault(ref T item, string name)
        {//set if not out of collection
            // A default that is still owned here is only undeleted. It is never replaced.
            if (item != null && item.Owner == this)
            {//item is already in collection
                if (item.Deleted)
                    item.Deleted = false;
                return;
            }
            if (item == null || !FindItem(item))
            {
                // Before building a new default, an existing item of that name is reused.
                // The name lookup uses the collection's comparer.
                T test = FindName(name);
                if (test != null)
                {
                    item = test;
                }
                else
                {
                    item = new T();
                    item.SetUnRegisterDocument(Document);
                    item.setDocumentDefaults();
                    SetName(item, name);
                    InitDefault(item, name);
                    AddItem(item);
                }
            }
            if (item.Deleted)
                item.Deleted = false;
        }
        /// <summary>Fills a newly made default item of that name before it is added; the base leaves it as it is.</summary>
        protected virtual void InitDefault(T item, string name)
        {
        }
        #endregion

        /// <summary>Deletes the items nothing in the document uses (unused gives the table of those of the type) and returns how many were deleted.</summary>
        protected int PurgeUnused(vdTableDependeciesArgs.TableTypes type, Func<vdTableDependeciesArgs, IEnumerable> unused)
        {
            int purged = 0;
            if (Document == null) return 0;
            vdTableDependeciesArgs tableArgs = new vdTableDependeciesArgs(null, type);
            Document.GetUnUsedTables(tableArgs);
            foreach (vdPrimary prim in unused(tableArgs))
            {
                prim.InternalDeleteNoCheck();
                purged++;
            }
            tableArgs.Dispose();
            return purged;
        }

        #region "vdComponent Methods"
        ///<summary>
        ///<para>Ensures that this collection is valid, by reassigning the _default if needed.</para>
        ///</summary>
        [vdOleHide()]
        public abstract void EnsureDefaults();
        ///<summary>
        ///<para>Ensures that document of this collection is valid, and assignes default values to this collection.</para>
        ///</summary>
        ///<param name="document">The document.</param>
        [vdOleHide()]
        public void InitDefaults(vdDocument document)
        {
            // The document is assigned first, so a default created by EnsureDefaults is bound to
            // it.
            SetDocument(document, false);
            EnsureDefaults();
        }
        #endregion
        #region "vdUiComponent Methods"
        [vdOleHide()]
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            T item;
            int nCount = this.Count;
            for (int i = 0; i < nCount; i++)
            {
                item = this[i];
                item.SetDocument(document, isDocumentUnregister);
            }
            return true;
        }
        #endregion
        #region "Access API Methods" + "//////Xml' Members
        /// <summary>
        /// <para>Retruns an array of T objects, which have not been deleted and also have their 
        /// T.VisibleOnForms property set to true.</para>
        /// </summary>
        [vdOleHide()]
        public Array GetNotDeletedItemsAndVisibleOnForms()
        {
            // There are two passes: one counts, the other fills. The collection must not change
            // between them, or SetValue could go out of range.
            int nCount = 0;
            foreach (T layer in this)
                if (!layer.Deleted)
                    if (IsVisibleOnForms(layer))
                        nCount++;

            Array array = Array.CreateInstance(typeof(T), nCount);
            nCount = 0;
            foreach (T layer in this)
                if (!layer.Deleted)
                    if (IsVisibleOnForms(layer))
                    {
                        array.SetValue(layer, nCount);
                        nCount++;
                    }
            return array;
        }

        /// <summary>
        /// <para>Retruns an array of T objects, which have not been deleted.</para>
        /// </summary>
        [vdOleHide()]
        public Array GetNotDeletedItems()
        {
            int nCount = 0;
            foreach (T layer in this)
                if (!layer.Deleted)
                    nCount++;

            Array array = Array.CreateInstance(typeof(T), nCount);
            nCount = 0;
            foreach (T layer in this)
                if (!layer.Deleted)
                {
                    array.SetValue(layer, nCount);
                    nCount++;
                }
            return array;
        }

        [vdOleHide()]
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Deleted items are left out. _Count is the number of items written, not Count.
            int nCount = 0;
            foreach (vdPrimary prim in this)
                if (!prim.Deleted)
                    nCount++;

            serializer.Serialize(nCount, "_Count");
            foreach (vdPrimary prim in this)
                if (!prim.Deleted)
                    serializer.Serialize(prim, "_Item");
        }
        [vdHide, vdOleHide()]
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            // Loaded items go through AddItem, so duplicate names or Ids in the file are dropped
            // and document events fire. Other fields go to the list.
            if (fieldname == "_Item" && value != null)
                AddItem((T)value);
            else
                return mList.DeSerialize(deserializer, fieldname, value);
            return true;
        }
        #endregion
        #region "Implementation for IEnumerable"
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }//public   IEnumerator      GetEnumerator()
        #endregion
        [vdOleHide()]
        internal void Disconect() //disconects software depended instance members.
        {
            // Each item is updated before the collection detaches and disposes itself. Because
            // Owner is null when Dispose runs, all items are removed.
            foreach (T mline in this)
                mline.Update();
            InternalSetOwner(null);
            Dispose();
        }

        #region "Implementation for IItemTypeCollection"
        [vdOleHide()]
        Type IItemTypeCollection.ItemType
        {
            get { return typeof(T); }
        }
        #endregion
        #region "Implementation for IvdObjectCollection"
        [vdOleHide()]
        bool IvdObjectCollection.RemoveItem(object item)
        {
            return RemoveItem(item as T);
        }
        [vdOleHide()]
        bool IvdObjectCollection.FindItem(object item)
        {
            return FindItem(item as T);
        }
        [vdOleHide()]
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        [vdOleHide()]
        int IvdObjectCollection.GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as T);
        }
        [vdOleHide()]
        void IvdObjectCollection.InsertAt(int index, object item)
        {
            T value = item as T;
            if (value == null)
                return;
            // An invalid index throws even when the item would have been ignored as a duplicate.
            if (!mList.IsValidInsertIndex(index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            // Unlike AddItem, duplicate names are not checked here. A second item with an existing
            // name makes the dictionary's Add throw.
            if (FindItem(value))
                return;
            if (Document != null)
                if (IsDocumentRegister)
                    if (!Document.RaiseOnAddItem(item))
                        return;
            DictAdd(value);
            mList.InsertAt(index, value);
            // The owner is set only while this collection has an owner itself. No "Deleted"
            // history entry is added, unlike in AddItem.
            if (Owner != null)
                value.InternalSetOwner(this);
            value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                if (IsDocumentRegister)
                    Document.RaiseOnAfterAddItem(item);
        }//void IvdObjectCollection.InsertAt(int index, object item)
        [vdOleHide()]
        void IvdObjectCollection.RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            T mline = this[Index];
            DictRemove(mline);
            if (mline.Owner == this)
                mline.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }//void IvdCollection.RemoveAt(int Index)
        [vdOleHide()]
        void IvdObjectCollection.MakeIndexDictionary()
        {
            mList.MakeIndexDictionary();
        }//void IvdCollection.MakeIndexDictionary()
        [vdOleHide()]
        void IvdObjectCollection.ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }//void IvdCollection.ClearIndexDictionary()
        #endregion
    
        [Browsable(false)]
        public T Last
        {
            get { return Count == 0 ? null : this[Count - 1]; }
        }
        public void InsertAt(int Index, T Object)
        {
            ((IvdObjectCollection)this).InsertAt(Index, Object);
        }
        public void RemoveAt(int Index)
        {
            ((IvdObjectCollection)this).RemoveAt(Index);
        }
    };
}
