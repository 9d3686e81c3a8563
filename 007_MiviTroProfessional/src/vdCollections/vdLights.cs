using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Generics;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Represents the collection of the lights of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B3E8F2A1-9C4D-4E7B-8A16-D5C2F0E9B7A4"), ComDefaultInterface(typeof(IvdLights))]
    public sealed class vdLights : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdLights, IvdCollectionMove
    {
        vdLight mDefault = null;
                Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();
        vdArray<vdLight> mList = new vdArray<vdLight>();

        public vdLights()
        {
        }

        [Browsable(false)]
        public Type ItemType
        {
            get { return typeof(vdLight); }
        }

        void DictAdd(vdLight obj)
        {
            mdictionaryid.Add(obj.Id, obj);
        }
        void DictRemove(vdLight obj)
        {
            mdictionaryid.Remove(obj.Id);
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
            List<vdLight> list = new List<vdLight>();
            foreach (vdLight obj in this)
                if (!obj.Deleted) list.Add(obj);
            return list.ToArray();
        }
        public Array GetNotDeletedItems()
        {
            List<vdLight> list = new List<vdLight>();
            foreach (vdLight obj in this)
                if (!obj.Deleted) list.Add(obj);
            return list.ToArray();
        }

        /// <summary>The default light "Default" of the document.</summary>
        public vdLight Default
        {
            get
            {
                EnsureDefaults();
                return mDefault;
            }
        }
        public bool IsDefault(vdPrimary obj)
        {
            return obj != null && obj == mDefault;
        }
        public void EnsureDefaults()
        {
            if (mDefault != null && mDefault.Owner == this && FindItem(mDefault))
            {
                if (mDefault.Deleted) mDefault.Deleted = false;
                return;
            }
            vdLight item = FindName("Default");
            if (item == null)
            {
                item = new vdLight();
                item.SetUnRegisterDocument(Document);
                item.setDocumentDefaults();
                item.Name = "Default";
                AddItem(item);
            }
            mDefault = item;
            if (item.Deleted) item.Deleted = false;
        }
        public void InitDefaults(vdDocument document)
        {
            SetDocument(document, false);
            EnsureDefaults();
        }
        /// <summary>Draws the enabled lights, so the render lights the scene with them.</summary>
        internal vdRender.DrawStatus Draw(vdRender render)
        {
            vdRender.DrawStatus ret = render.StatusDraw;
            foreach (vdLight item in this)
            {
                if (item.Deleted || !item.Enable) continue;
                ret = item.Draw(render);
            }
            return ret;
        }
        public override string ToString()
        {
            int c = 0;
            foreach (vdLight obj in this)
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
        public vdLight this[int index]
        {
            get { return (vdLight)mList[index]; }
        }
        [Browsable(false)]
        public vdLight Last
        {
            get { return Count == 0 ? null : this[Count - 1]; }
        }
        public int Count
        {
            get { return mList.Count; }
        }
        public bool FindItem(vdLight item)
        {
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }
        public vdLight FindName(string Name)
        {
            if (Name == null) return null;
            foreach (vdLight item in this)
                if (string.Compare(item.Name, Name, StringComparison.InvariantCultureIgnoreCase) == 0) return item;
            return null;
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject own = owner == null ? null : this;
            foreach (vdLight it in this)
                it.InternalSetOwner(own);
        }
        public void AddItem(vdLight value)
        {
            if (value == null)
                return;
            vdLight AlreadyDefined = FindName(value.Name);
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
        public vdLight Add(string Name)
        {
            vdLight item = FindName(Name);
            if (item != null)
                return item;
            item = new vdLight();
            item.SetUnRegisterDocument(Document);
            item.setDocumentDefaults();
            item.Name = Name;
            AddItem(item);
            return item;
        }
        public void Add(object item)
        {
            AddItem(item as vdLight);
        }
        public void RemoveAll()
        {
            foreach (vdLight ent in this)
            {
                if (ent.Owner == this)
                {
                    ent.InternalSetOwner(null);
                    ent.Handle.InternalSetValue(0);
                }
            }
            mdictionaryid.Clear();
            mList.RemoveAll();
            mDefault = null;
        }
        public bool RemoveItem(vdLight Object)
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
            vdLight rem = this[Index];
            DictRemove(rem);
            if (rem.Owner == this)
                rem.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            vdLight rem = this[from];
            mList.RemoveAt(from);
            mList.InsertAt(to, rem);
            return true;
        }
        public void ChangeOrder(vdLight Object, bool ToBack)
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
        public bool swap(vdLight Object1, vdLight Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        public void InsertAt(int Index, vdLight Object)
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
        /// <summary>Returns the light of this collection with the name of obj, adding a copy of obj when missing.</summary>
        public vdLight InsertCopyOf(vdLight obj)
        {
            if (obj == null)
                return null;
            vdLight ret = FindName(obj.Name);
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
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "_Item" && value != null)
            {
                AddItem((vdLight)value);
                return true;
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }
        #endregion

        #region IvdObjectCollection
        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdLight);
        }
        public void AddItem(object value)
        {
            AddItem(value as vdLight);
        }
        public bool FindItem(object item)
        {
            return FindItem(item as vdLight);
        }
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdLight);
        }
        public void InsertAt(int index, object item)
        {
            InsertAt(index, item as vdLight);
        }
        #endregion
    }
}
