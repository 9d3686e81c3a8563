using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Represents the collection of the groups of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C7A4E1F3-2B9D-4D68-91E5-3F0A8B6C2D17"), ComDefaultInterface(typeof(IvdGroups))]
    public sealed class vdGroups : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdGroups, IvdCollectionMove
    {
                bool mIgnoreGroups = false;
        Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();
        vdArray<vdGroup> mList = new vdArray<vdGroup>();

        public vdGroups()
        {
        }

        [Browsable(false)]
        public Type ItemType
        {
            get { return typeof(vdGroup); }
        }

        internal void DictRename(vdGroup obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }
        void DictAdd(vdGroup obj)
        {
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }
        void DictRemove(vdGroup obj)
        {
            mdictionary.Remove(obj.Name);
            mdictionaryid.Remove(obj.Id);
        }

        /// <summary>When true, selecting a figure of a group does not select the whole group.</summary>
        public bool IgnoreGroups
        {
            get { return mIgnoreGroups; }
            set { mIgnoreGroups = value; }
        }

        public string getUniqueTableName(string prefix)
        {
            string strGuid = System.Guid.NewGuid().ToString();
            int i = 0;
            string TableName = null;
            do
            {
                i++;
                TableName = prefix + i.ToString() + "_" + strGuid;
            } while (FindName(TableName) != null);
            return TableName;
        }

        public Array GetNotDeletedItemsAndVisibleOnForms()
        {
            List<vdGroup> list = new List<vdGroup>();
            foreach (vdGroup obj in this)
                if (!obj.Deleted) list.Add(obj);
            return list.ToArray();
        }
        public Array GetNotDeletedItems()
        {
            List<vdGroup> list = new List<vdGroup>();
            foreach (vdGroup obj in this)
                if (!obj.Deleted) list.Add(obj);
            return list.ToArray();
        }

        public override string ToString()
        {
            int c = 0;
            foreach (vdGroup obj in this)
                if (!obj.Deleted) c++;
            return c.ToString() + " Items";
        }
        public override void Dispose()
        {
            base.Dispose();
            if (Owner != null)
                return;
            RemoveAll();
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            for (int i = 0; i < Count; i++)
                this[i].SetDocument(document, isDocumentUnregister);
            return true;
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
        public IListPosition ListPosition
        {
            get { return mList; }
        }
        public vdGroup this[int index]
        {
            get { return (vdGroup)mList[index]; }
        }
        [Browsable(false)]
        public vdGroup Last
        {
            get { return Count == 0 ? null : this[Count - 1]; }
        }
        public int Count
        {
            get { return mList.Count; }
        }
        public bool FindItem(vdGroup item)
        {
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }
        public vdGroup FindName(string Name)
        {
            if (Name != null && mdictionary.ContainsKey(Name))
                return mdictionary[Name] as vdGroup;
            return null;
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject own = owner == null ? null : this;
            foreach (vdPrimary it in this)
                it.InternalSetOwner(own);
        }
        public void AddItem(vdGroup value)
        {
            if (value == null)
                return;
            vdGroup AlreadyDefined = FindName(value.Name);
            if (AlreadyDefined != null)
            {
                if (AlreadyDefined.Deleted)
                    AlreadyDefined.Deleted = false;
                return;
            }
            if (FindItem(value))
            {
                DublicateItemInCollection.Execute(value, Document);
                return;
            }
            if (Document != null && IsDocumentRegister && !Document.RaiseOnAddItem(value))
                return;
            DictAdd(value);
            mList.AddItem(value);
            if (Owner != null)
                value.InternalSetOwner(this);
            if (Document != null)
                value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                value.AddHistoryEx("Deleted", true);
            if (Document != null && IsDocumentRegister)
                Document.RaiseOnAfterAddItem(value);
        }
        public vdGroup Add(string Name)
        {
            vdGroup item = FindName(Name);
            if (item != null)
                return item;
            item = new vdGroup();
            item.SetUnRegisterDocument(Document);
            item.setDocumentDefaults();
            item.Name = Name;
            AddItem(item);
            return item;
        }
        public void Add(object item)
        {
            AddItem(item as vdGroup);
        }
        public void RemoveAll()
        {
            foreach (vdPrimary ent in this)
            {
                if (ent.Owner == this)
                {
                    ent.InternalSetOwner(null);
                    ent.Handle.InternalSetValue(0);
                }
            }
            mdictionary.Clear();
            mdictionaryid.Clear();
            mList.RemoveAll();
        }
        public bool RemoveItem(vdGroup Object)
        {
            if (!FindItem(Object))
                return false;
            DictRemove(Object);
            bool retVal = mList.RemoveItem(Object);
            if (retVal && Object.Owner == this)
                Object.InternalSetOwner(null);
            return retVal;
        }
        public void RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdGroup rem = this[Index];
            DictRemove(rem);
            if (rem.Owner == this)
                rem.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            vdGroup rem = this[from];
            mList.RemoveAt(from);
            mList.InsertAt(to, rem);
            return true;
        }
        public void ChangeOrder(vdGroup Object, bool ToBack)
        {
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);
            mList.ChangeOrder(Object, ToBack);
        }
        public void MakeIndexDictionary()
        {
            mList.MakeIndexDictionary();
        }
        public void ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }
        public bool swap(vdGroup Object1, vdGroup Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        public void InsertAt(int Index, vdGroup Object)
        {
            if (!mList.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            if (FindItem(Object))
                return;
            DictAdd(Object);
            mList.InsertAt(Index, Object);
            if (Owner != null)
                Object.InternalSetOwner(this);
            if (Document != null)
                Object.SetDocument(Document, !IsDocumentRegister);
        }
        /// <summary>Returns the group of this collection with the name of obj, adding a copy of obj when missing.</summary>
        public vdGroup InsertCopyOf(vdGroup obj)
        {
            if (obj == null)
                return null;
            vdGroup ret = FindName(obj.Name);
            if (ret != null)
                return ret;
            ret = Add(obj.Name);
            ret.MatchProperties(obj, Document);
            return ret;
        }

        #region Serialization
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            int count = 0;
            foreach (vdPrimary item in this)
                if (!item.Deleted) count++;
            serializer.Serialize(count, "_Count");
            foreach (vdPrimary item in this)
                if (!item.Deleted) serializer.Serialize(item, "_Item");
            if (mIgnoreGroups)
                serializer.Serialize(mIgnoreGroups, "IgnoreGroups");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "_Item" && value != null)
            {
                AddItem((vdGroup)value);
                return true;
            }
            if (fieldname == "IgnoreGroups")
            {
                mIgnoreGroups = (bool)value;
                return true;
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }
        #endregion

        #region IvdObjectCollection
        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdGroup);
        }
        public void AddItem(object value)
        {
            AddItem(value as vdGroup);
        }
        public bool FindItem(object item)
        {
            return FindItem(item as vdGroup);
        }
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdGroup);
        }
        public void InsertAt(int index, object item)
        {
            InsertAt(index, item as vdGroup);
        }
        #endregion
    }
}
