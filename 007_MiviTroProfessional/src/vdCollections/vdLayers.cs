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
    /// Represents the collection of the layers of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0F1C5E7B-2C84-4A51-9C0E-7A4D3B6E9F12"), ComDefaultInterface(typeof(IvdLayers))]
    public sealed class vdLayers : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdLayers, IvdCollectionMove
    {
        vdLayer mStandard = null;
        vdLayersGroups mLayersGroups = null;
        vdLayersFilters mLayersFilters = null;
        Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();
        vdArray<vdLayer> mList = new vdArray<vdLayer>();

        public vdLayers()
        {
        }

        [Browsable(false)]
        public Type ItemType
        {
            get { return typeof(vdLayer); }
        }

        internal void DictRename(vdLayer obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }
        void DictAdd(vdLayer obj)
        {
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }
        void DictRemove(vdLayer obj)
        {
            mdictionary.Remove(obj.Name);
            mdictionaryid.Remove(obj.Id);
        }

        /// <summary>Layer groups of the document.</summary>
        [Browsable(false)]
        public vdLayersGroups LayersGroups
        {
            get
            {
                if (mLayersGroups == null)
                {
                    mLayersGroups = new vdLayersGroups();
                    mLayersGroups.SetDocument(Document, !IsDocumentRegister);
                    if (Owner != null) mLayersGroups.InternalSetOwner(this);
                }
                return mLayersGroups;
            }
        }
        /// <summary>Layer filters of the document.</summary>
        [Browsable(false)]
        public vdLayersFilters LayersFilters
        {
            get
            {
                if (mLayersFilters == null)
                {
                    mLayersFilters = new vdLayersFilters();
                    mLayersFilters.SetDocument(Document, !IsDocumentRegister);
                    if (Owner != null) mLayersFilters.InternalSetOwner(this);
                }
                return mLayersFilters;
            }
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
            List<vdLayer> list = new List<vdLayer>();
            foreach (vdLayer obj in this)
                if (!obj.Deleted && obj.VisibleOnForms) list.Add(obj);
            return list.ToArray();
        }
        public Array GetNotDeletedItems()
        {
            List<vdLayer> list = new List<vdLayer>();
            foreach (vdLayer obj in this)
                if (!obj.Deleted) list.Add(obj);
            return list.ToArray();
        }

        /// <summary>The default layer "0".</summary>
        public vdLayer Standard
        {
            get
            {
                EnsureDefaults();
                return mStandard;
            }
        }
        public bool IsDefault(vdPrimary obj)
        {
            return obj != null && obj == mStandard;
        }
        public void EnsureDefaults()
        {
            if (mStandard != null && mStandard.Owner == this && FindItem(mStandard))
            {
                if (mStandard.Deleted) mStandard.Deleted = false;
                return;
            }
            vdLayer item = FindName("0");
            if (item == null)
            {
                item = new vdLayer();
                item.SetUnRegisterDocument(Document);
                item.setDocumentDefaults();
                item.Name = "0";
                AddItem(item);
            }
            mStandard = item;
            if (item.Deleted) item.Deleted = false;
        }
        public void InitDefaults(vdDocument document)
        {
            SetDocument(document, false);
            EnsureDefaults();
        }
        public override string ToString()
        {
            int c = 0;
            foreach (vdLayer obj in this)
                if (obj.VisibleOnForms && !obj.Deleted) c++;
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
            if (mLayersGroups != null) mLayersGroups.SetDocument(document, isDocumentUnregister);
            if (mLayersFilters != null) mLayersFilters.SetDocument(document, isDocumentUnregister);
            return true;
        }
        public int Purge()
        {
            int PurgedObjects = 0;
            vdTableDependeciesArgs tableArgs = new vdTableDependeciesArgs(null, vdTableDependeciesArgs.TableTypes.Layers);
            Document.GetUnUsedTables(tableArgs);
            foreach (vdPrimary prim in tableArgs.Layers)
            {
                prim.InternalDeleteNoCheck();
                PurgedObjects++;
            }
            tableArgs.Dispose();
            return PurgedObjects;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
        public IListPosition ListPosition
        {
            get { return mList; }
        }
        public vdLayer this[int index]
        {
            get { return (vdLayer)mList[index]; }
        }
        [Browsable(false)]
        public vdLayer Last
        {
            get { return Count == 0 ? null : this[Count - 1]; }
        }
        public int Count
        {
            get { return mList.Count; }
        }
        public bool FindItem(vdLayer item)
        {
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }
        public vdLayer FindName(string Name)
        {
            if (Name != null && mdictionary.ContainsKey(Name))
                return mdictionary[Name] as vdLayer;
            return null;
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject own = owner == null ? null : this;
            foreach (vdPrimary it in this)
                it.InternalSetOwner(own);
            if (mLayersGroups != null) mLayersGroups.InternalSetOwner(own);
            if (mLayersFilters != null) mLayersFilters.InternalSetOwner(own);
        }
        private bool IsDocumentDefaultTable { get { return Document != null && this == Document.Layers; } }
        public void AddItem(vdLayer value)
        {
            if (value == null)
                return;
            vdLayer AlreadyDefined = FindName(value.Name);
            if (AlreadyDefined != null)
            {
                if (IsDocumentDefaultTable && AlreadyDefined != value)
                    AlreadyDefined.MatchProperties(value, Document);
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
        public vdLayer Add(string Name)
        {
            vdLayer layer = FindName(Name);
            if (layer != null)
                return layer;
            layer = new vdLayer();
            layer.SetUnRegisterDocument(Document);
            layer.setDocumentDefaults();
            layer.Name = Name;
            AddItem(layer);
            return layer;
        }
        public void Add(object item)
        {
            AddItem(item as vdLayer);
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
            mStandard = null;
        }
        public bool RemoveItem(vdLayer Object)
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
            vdLayer rem = this[Index];
            DictRemove(rem);
            if (rem.Owner == this)
                rem.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            vdLayer rem = this[from];
            mList.RemoveAt(from);
            mList.InsertAt(to, rem);
            return true;
        }
        public void ChangeOrder(vdLayer Object, bool ToBack)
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
        public bool swap(vdLayer Object1, vdLayer Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        public void InsertAt(int Index, vdLayer Object)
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
        /// <summary>Returns the layer of this collection with the name of obj, adding a copy of obj when missing.</summary>
        public vdLayer InsertCopyOf(vdLayer obj)
        {
            if (obj == null)
                return null;
            vdLayer ret = FindName(obj.Name);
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
            if (mLayersGroups != null && mLayersGroups.Count > 0)
                serializer.Serialize(mLayersGroups, "LayersGroups");
            if (mLayersFilters != null && mLayersFilters.Count > 0)
                serializer.Serialize(mLayersFilters, "LayersFilters");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "_Item" && value != null)
            {
                AddItem((vdLayer)value);
                return true;
            }
            if (fieldname == "LayersGroups")
            {
                mLayersGroups = (vdLayersGroups)value;
                return true;
            }
            if (fieldname == "LayersFilters")
            {
                mLayersFilters = (vdLayersFilters)value;
                return true;
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }
        #endregion

        #region IvdObjectCollection
        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdLayer);
        }
        public void AddItem(object value)
        {
            AddItem(value as vdLayer);
        }
        public bool FindItem(object item)
        {
            return FindItem(item as vdLayer);
        }
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdLayer);
        }
        public void InsertAt(int index, object item)
        {
            InsertAt(index, item as vdLayer);
        }
        #endregion
    }
}
