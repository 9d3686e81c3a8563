/*
 * Keeps named UCS objects in an ordered vdArray and in a map keyed by Id, while names are matched
 * by a case-insensitive scan of the list. AddItem rejects nulls, Ids already present and names
 * already used, and lets a registered document veto the add; it then records the item, takes
 * ownership and passes on the document. The removal paths update the Id map and the list together
 * and clear ownership only for items owned here. Serialization writes only items not marked
 * Deleted, and deserialization re-adds each item through AddItem.
 */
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

    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("73A65FED-725A-465f-9C32-73A4B4D26809"), ComDefaultInterface(typeof(IvdNamedUCSs)), Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), GlobalizedCategory("Collections")]
    ///<summary>
    ///<para>A collection of <see cref="MiviTro.Professional.vdPrimaries.vdNamedUCS">vdNamedUCS</see> elements. You can access it from
    ///<see cref="MiviTro.Professional.vdObjects.vdDocument.NamedUCSs">vdDocument.NamedUCSs</see> or
    ///<see cref="MiviTro.Professional.vdFigures.vdLayout.NamedUCSs">vdLayout.NamedUCSs</see> collections.</para>
    ///</summary>
    public class vdNamedUCSs : vdBaseObject, IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdNamedUCSs
    {
        /// <summary>
        /// Ordered storage read by the indexer, Last, Count, FindName and enumeration.
        /// </summary>
        private vdArray<vdNamedUCS> mList = new vdArray<vdNamedUCS>();
        /// <summary>
        /// Id-to-item map behind FindItem. The add and remove paths update it together with mList
        /// so both hold the same items.
        /// </summary>
        private Dictionary<int, object> mdictionary = new Dictionary<int, object>();

        #region "ctor Methods"
        public vdNamedUCSs()
            : base()
        {
        }
        #endregion

        #region "vdMethods collection Methods"
        /// <summary>
        /// Silently ignores null, an Id already present or a case-insensitive name match, and lets
        /// a registered document veto the add through RaiseOnAddItem. It then updates the map and
        /// list, takes ownership and passes on the document with the registration state inverted as
        /// the unregister flag.
        /// </summary>
        [vdOleHide()]
        public void AddItem(vdNamedUCS value)
        {
            if (value == null)
                return;
            if (FindItem(value))
                return;
            if (FindName(value.Name) != null)
                return;
            if (Document != null)
                if (IsDocumentRegister)
                    if (!Document.RaiseOnAddItem(value))
                        return;
            mdictionary.Add(value.Id, value);
            mList.AddItem(value);
            value.InternalSetOwner(this);
            value.SetDocument(Document, !IsDocumentRegister);
            // With a document present, a history entry for "Deleted" with value true is recorded,
            // and registered collections then raise RaiseOnAfterAddItem.
            if (Document != null)
                value.AddHistoryEx("Deleted", true);
            if (Document != null)
                if (IsDocumentRegister)
                    Document.RaiseOnAfterAddItem(value);
        }
        ///<summary>
        ///<para>Adds the vdNamedUCS. Please see also
        ///<see cref="MiviTro.Generics.vdCollection.AddItem">AddItem</see>.</para>
        ///</summary>
        public void Add(object item)
        {
            // A value that is not a vdNamedUCS becomes null and is ignored by AddItem.
            AddItem(item as vdNamedUCS);
        }

        /// <summary>
        /// Returns the existing item when FindName matches, so names that differ only in case yield
        /// the same object. Otherwise it creates an item with that name and passes it to AddItem.
        /// </summary>
        public vdNamedUCS Add(string Name)
        {
            vdNamedUCS named = this.FindName(Name);
            if (named != null)
                return named;
            named = new vdNamedUCS(Name);
            AddItem(named);
            return named;
        }

        /// <summary>
        /// Scans the list in order with string.Compare using ignoreCase, so "ucs1" finds "UCS1" and
        /// the first match wins. Items marked deleted are included, and each call costs one pass
        /// over the list.
        /// </summary>
        public vdNamedUCS FindName(string name)
        {
            foreach (vdNamedUCS nameSpace in this)
            {
                if (string.Compare(nameSpace.Name, name, true) == 0)
                    return nameSpace;
            }
            return null;
        }

        /// <summary>
        /// Membership is decided by Id alone.
        /// </summary>
        public bool FindItem(vdNamedUCS item)
        {
            if (item == null)
                return false;
            return mdictionary.ContainsKey(item.Id);
        }

        /// <summary>
        /// Clears ownership only on items owned by this collection, then empties the map and the
        /// list. No document events are raised.
        /// </summary>
        public void RemoveAll()
        {
            if (mList == null)
                return;
            foreach (vdNamedUCS ucs in this)
            {
                if (ucs.Owner == this)
                    ucs.InternalSetOwner(null);
            }
            mdictionary.Clear();
            mList.RemoveAll();
        }

        /// <summary>
        /// Returns false for null or an unknown Id. The map entry is removed first, and the owner
        /// is cleared only when the list reports the item removed and it was owned here.
        /// </summary>
        public bool RemoveItem(vdNamedUCS Object)
        {
            if (!FindItem(Object))
                return false;
            mdictionary.Remove(Object.Id);
            bool res = mList.RemoveItem(Object);
            if (res && Object.Owner == this)
                Object.InternalSetOwner(null);
            return res;
        }
        #endregion

        /// <summary>
        /// Tries prefix + 1, 2, ... + "_" + a GUID fixed for the call until no item matches by
        /// case-insensitive name. Each try rescans the whole list.
        /// </summary>
        public string getUniqueTableName(string prefix)
        {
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

        #region "object overrides"
        /// <summary>
        /// Counts items not marked deleted; visibility is not considered here.
        /// </summary>
        [vdOleHide()]
        public override string ToString()
        {
            int cnt = 0;
            foreach (vdPrimary ent in this)
                if (!ent.Deleted)
                    cnt++;
            return cnt.ToString() + " Items";
        }//public override   string   ToString(); 
        #endregion
        #region "Access API Methods" + "//////Xml' Members+"Internal_vdComponent_Members"
        /// <summary>
        /// Retruns the last <see cref="MiviTro.Professional.vdPrimaries.vdNamedUCS">vdNamedUCS</see> in this collection.
        /// </summary>
        [vdOleHide(), Browsable(false)]
        public vdNamedUCS Last
        {
            // Returns null for an empty collection; otherwise it returns the item at Count - 1,
            // which may be marked deleted.
            get
            {
                if (Count == 0)
                    return null;
                return this[this.Count - 1];
            }
        }

        /// <summary>
        /// When this collection gets an owner, each item is owned by this collection; clearing the
        /// owner clears each item's owner.
        /// </summary>
        [vdOleHide()]
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject objOwner = owner == null ? null : this;
            foreach (vdBaseObject obj in this)
                obj.InternalSetOwner(objOwner);
        }
        /// <summary>
        /// Applies the document and unregister flag to the collection and then to each item, and
        /// always returns true.
        /// </summary>
        [vdOleHide()]
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdBaseObject obj in this)
                obj.SetDocument(document, isDocumentUnregister);
            return true;
        }

        /// <summary>
        /// Base fields are handled first. A non-null "_Item" goes through AddItem, so duplicates by
        /// Id or name are dropped, and every other field is handed to the list's DeSerialize.
        /// </summary>
        [vdOleHide()]
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "_Item" && value != null)
                AddItem((vdNamedUCS)value);
            else
                return mList.DeSerialize(deserializer, fieldname, value);
            return true;
        }
        /// <summary>
        /// Writes "_Count" as the number of items not marked deleted, then one "_Item" for each
        /// such item, so deleted items are not saved.
        /// </summary>
        [vdOleHide()]
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            int nCount = 0;
            foreach (vdPrimary prim in this)
                if (!prim.Deleted)
                    nCount++;

            serializer.Serialize(nCount, "_Count");
            foreach (vdPrimary prim in this)
                if (!prim.Deleted)
                    serializer.Serialize(prim, "_Item");
        }
        #endregion
        #region "Implementation for IEnumerable"
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }//public   IEnumerator      GetEnumerator()
        #endregion

        #region "Implementation for IvdCollection"
        /// <summary>
        /// <para>Retrunes the items count of this collection.</para>
        /// </summary>
        [vdOleHide(), Browsable(false)]
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }
        [vdOleHide()]
        public IListPosition ListPosition
        {
            get
            {
                // Returns the inner vdArray itself as IListPosition.
                return mList;
            }
        }

        /// <summary>
        /// An integer indexer property to access the vdNamedUCS elements.
        /// </summary>
        public vdNamedUCS this[int index]
        {
            get
            {

                return mList[index];

            }
        }
        /// <summary>
        /// Reordering touches only the list; the Id map has no notion of position.
        /// </summary>
        [vdOleHide()]
        public void ChangeOrder(vdNamedUCS Object, bool ToBack)
        {
            mList.ChangeOrder(Object, ToBack);
        }
        [vdOleHide()]
        public bool swap(vdNamedUCS Object1, vdNamedUCS Object2)
        {
            return mList.Swap(Object1, Object2);
        }

        [vdOleHide()]
        Type IItemTypeCollection.ItemType
        {
            get { return typeof(vdNamedUCS); }
        }
        #endregion
        #region "Implementation for IvdObjectCollection"
        [vdOleHide()]
        bool IvdObjectCollection.RemoveItem(object item)
        {
            return RemoveItem(item as vdNamedUCS);
        }
        [vdOleHide()]
        bool IvdObjectCollection.FindItem(object item)
        {
            return FindItem(item as vdNamedUCS);
        }
        [vdOleHide()]
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        [vdOleHide()]
        int IvdObjectCollection.GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdNamedUCS);
        }
        /// <summary>
        /// Validates the index first, then quietly returns for a value that is not a vdNamedUCS or
        /// for an Id already present. A registered document may still veto before the map and list
        /// are updated.
        /// </summary>
        [vdOleHide()]
        void IvdObjectCollection.InsertAt(int index, object item)
        {
            vdNamedUCS value = item as vdNamedUCS;
            if (value == null)
                return;
            if (!mList.IsValidInsertIndex(index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            if (FindItem(value))
                return;
            if (Document != null)
                if (IsDocumentRegister)
                    if (!Document.RaiseOnAddItem(item))
                        return;
            mdictionary.Add(value.Id, value);
            mList.InsertAt(index, value);
            // Ownership is set only when this collection has an owner itself, and no history entry
            // is recorded here.
            if (Owner != null)
                value.InternalSetOwner(this);
            value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                if (IsDocumentRegister)
                    Document.RaiseOnAfterAddItem(item);
        }//void IvdObjectCollection.InsertAt(int index, object item)
        /// <summary>
        /// Validates the index, drops the Id map entry, clears the owner if it is this collection,
        /// then removes the item from the list without raising document events.
        /// </summary>
        [vdOleHide()]
        void IvdObjectCollection.RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdPrimary item = this[Index];
            mdictionary.Remove(item.Id);
            if (item.Owner == this)
                item.InternalSetOwner(null);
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
        /// <summary>
        /// Routes the untyped interface call through the typed AddItem, so a value of another type
        /// is ignored.
        /// </summary>
        [vdOleHide()]
        void IvdObjectCollectionAddItem.AddItem(object value)
        {
            AddItem(value as vdNamedUCS);
        }
        #endregion
    };
}
