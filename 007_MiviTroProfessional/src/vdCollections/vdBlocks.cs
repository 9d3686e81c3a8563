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
    /// Holds the blocks of one document, at most one per name and one per Id. The empty block
    /// VDDIM_NONE and the arrow block VDDIM_DEFAULT are created on demand for dimensions.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("1F3A5C7E-2B4D-4E6F-8A1C-3D5E7F9B1C24"),   Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), GlobalizedCategory("Collections")]
    public class vdBlocks : vdBaseObject, IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection
    {
        private vdArray<vdBlock> mList = new vdArray<vdBlock>();
        private vdBlock mDimNone;
        private vdBlock mDimDefault;
        /// <summary>
        /// Maps names to blocks with vdStringEqualityComparer, so FindName never scans the list.
        /// DictRename must be called whenever a block's Name changes, or lookups by the new name
        /// will miss it.
        /// </summary>
        private Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// Maps Ids to blocks, so FindItem tests membership by Id rather than by reference or by
        /// name.
        /// </summary>
        private Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();//for safe id operations.

        #region "internal methods / dictionary update methods"
        [vdOleHide()]
        internal void DictRename(vdBlock obj, string oldname, string newName)
        {
            // Remove before Add. The dictionary's Add throws on a duplicate key, so if newName
            // already belongs to another block the rename throws.
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }
        private void DictAdd(vdBlock obj)
        {
            // Both maps are updated together. Any path that adds to mList without going through
            // DictAdd leaves FindName and FindItem blind to that item.
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }
        private void DictRemove(vdBlock obj)
        {
            mdictionary.Remove(obj.Name);
            mdictionaryid.Remove(obj.Id);
        }
        private void DictClear()
        {
            mdictionary.Clear();
            mdictionaryid.Clear();
        }
        #endregion
        #region "ctor Methods"
        public vdBlocks()
            : base()
        {
        }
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
            foreach (vdBlock ent in this)
            {
                // The count matches what forms show, which is only items that are not deleted and
                // are visible on forms.
                if (ent.VisibleOnForms && (!ent.Deleted))
                    cnt++;
            }
            return cnt.ToString() + " Items";
        }//public override   string   ToString(); 
        #endregion
        #region "vdMethods collection Methods"
        [vdOleHide()]
        public void AddItem(vdBlock value)
        {
            if (value == null)
                return;
            // A duplicate Id or a duplicate name makes the add silently do nothing. No exception
            // is thrown, so callers cannot tell it was rejected.
            if (FindItem(value))
                return;
            if (FindName(value.Name) != null)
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

        ///<summary>
        ///<para>Adds the vdBlock. Please see also
        ///<see cref="MiviTro.Generics.vdCollection.AddItem">AddItem</see>.</para>
        ///</summary>
        public void Add(object item)
        {
            AddItem(item as vdBlock);
        }

        public void AddItem(object value)
        {
            AddItem(value as vdBlock);
        }

        /// <summary>
        /// If a block with this name already exists, it is returned and no new one is created. This
        /// means Add is idempotent for a given name.
        /// </summary>
        public vdBlock Add(string Name)
        {
            vdBlock obj = FindName(Name);
            if (obj != null)
                return obj;
            obj = new vdBlock();
            obj.SetUnRegisterDocument(Document);
            obj.setDocumentDefaults();
            obj.Name = Name;
            AddItem(obj);
            return obj;
        }

        public vdBlock FindName(string Name)
        {
            // Throws ArgumentNullException when Name is null, because the dictionary does not
            // accept null keys.
            if (mdictionary.ContainsKey(Name))
                return mdictionary[Name] as vdBlock;
            return null;
        }

        public bool FindItem(vdPrimary item)
        {
            return FindItem(item as vdBlock);
        }
        public bool FindItem(vdBlock item)
        {
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }

        public void RemoveAll()
        {
            if (mList == null)
                return;
            foreach (vdBlock Line in this)
            {
                // Only items still owned by this collection are detached. Items already moved to
                // another owner keep it.
                if (Line.Owner == this)
                    Line.InternalSetOwner(null);
            }
            DictClear();
            mList.RemoveAll();
        }

        public bool RemoveItem(vdBlock Object)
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
        public vdBlock InsertCopyOf(vdBlock obj)
        {
            if (obj == null)
                return null;
            // An existing block with the same name wins. Its properties are not overwritten by
            // obj.
            vdBlock newObj = FindName(obj.Name);
            if (newObj == obj)
                return newObj;
            if (newObj != null)
                return newObj;
            newObj = Add(obj.Name);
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
        /// An integer indexer property to access the vdBlock elements.
        /// </summary>
        public vdBlock this[int index]
        {
            get
            {

                return mList[index];

            }
        }
        public void ChangeOrder(vdBlock Object, bool ToBack)
        {
            mList.ChangeOrder(Object, ToBack);
        }
        public bool swap(vdBlock Object1, vdBlock Object2)
        {
            return mList.Swap(Object1, Object2);
        }

        #region "internal'Methods to Initialize Collection of vdBlocks"
        /// <summary>
        /// <para>This vdBlock is the default vdBlock , used by entities on creation time.</para> 
        /// </summary>
        [vdOleHide()]
        public vdBlock VDDIM_NONE
        {
            get
            {
                // Reading VDDIM_NONE can add a block to the collection, or undelete one, as a side
                // effect.
                EnsureDefault(ref mDimNone, "VDDIM_NONE");
                return mDimNone;
            }
        }
        /// <summary>The closed arrow block dimensions and leaders draw when their dimension style has no arrow block.</summary>
        [vdOleHide()]
        public vdBlock VDDIM_DEFAULT
        {
            get
            {
                EnsureDefault(ref mDimDefault, "VDDIM_DEFAULT");
                return mDimDefault;
            }
        }

        [vdOleHide()]
        public bool IsDefault(vdPrimary obj)
        {
            // Compares against the cached field without ensuring it first, so the result is false
            // for everything until VDDIM_NONE, VDDIM_DEFAULT or EnsureDefaults has run once.
            return obj == mDimNone || obj == mDimDefault;
        }

        //check default vdBlock and recreate if neccessary;
        private void EnsureDefault(ref vdBlock item, string name)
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
                // Before building a new default, an existing block of that name is reused.
                // The name lookup uses the collection's comparer.
                vdBlock test = FindName(name);
                if (test != null)
                {
                    item = test;
                }
                else
                {
                    item = new vdBlock();
                    item.SetUnRegisterDocument(Document);
                    item.setDocumentDefaults();
                    item.Name = name;
                    if (name == "VDDIM_DEFAULT")
                    {
                        vdFigures.vdPolyline arrow = new vdFigures.vdPolyline();
                        arrow.SetUnRegisterDocument(Document);
                        arrow.setDocumentDefaults();
                        arrow.PenColor = new vdColor(vdColor.ColorType.ByBlock);
                        arrow.Flag = Constants.VdConstPlineFlag.PlFlagCLOSE;
                        arrow.VertexList.Add(new Geometry.gPoint(0.0, 0.0));
                        arrow.VertexList.Add(new Geometry.gPoint(-1.0, 1.0 / 6.0));
                        arrow.VertexList.Add(new Geometry.gPoint(-1.0, -1.0 / 6.0));
                        item.Entities.AddItem(arrow);
                    }
                    AddItem(item);
                }
            }
            if (item.Deleted)
                item.Deleted = false;
        }
        #endregion

        #region "vdComponent Methods"
        ///<summary>
        ///<para>Ensures that this collection is valid, by reassigning the _default if needed.</para>
        ///</summary>
        [vdOleHide()]
        public void EnsureDefaults()
        {
            EnsureDefault(ref mDimNone, "VDDIM_NONE");
            EnsureDefault(ref mDimDefault, "VDDIM_DEFAULT");
        }//public   void EnssureDefaults()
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
            vdBlock item;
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
        /// <para>Retruns an array of <see cref="MiviTro.Professional.vdPrimaries.vdBlock">vdBlock</see> objects, which have not been deleted and also have their 
        /// <see cref="MiviTro.Professional.vdPrimaries.vdBlock.VisibleOnForms">vdBlock.VisibleOnForms</see> property set to true.</para>
        /// </summary>
        [vdOleHide()]
        public Array GetNotDeletedItemsAndVisibleOnForms()
        {
            // There are two passes: one counts, the other fills. The collection must not change
            // between them, or SetValue could go out of range.
            int nCount = 0;
            foreach (vdBlock layer in this)
                if (!layer.Deleted)
                    if (layer.VisibleOnForms)
                        nCount++;

            Array array = Array.CreateInstance(typeof(vdBlock), nCount);
            nCount = 0;
            foreach (vdBlock layer in this)
                if (!layer.Deleted)
                    if (layer.VisibleOnForms)
                    {
                        array.SetValue(layer, nCount);
                        nCount++;
                    }
            return array;
        }

        /// <summary>
        /// <para>Retruns an array of <see cref="MiviTro.Professional.vdPrimaries.vdBlock">vdBlock</see> objects, which have not been deleted.</para>
        /// </summary>
        [vdOleHide()]
        public Array GetNotDeletedItems()
        {
            int nCount = 0;
            foreach (vdBlock layer in this)
                if (!layer.Deleted)
                    nCount++;

            Array array = Array.CreateInstance(typeof(vdBlock), nCount);
            nCount = 0;
            foreach (vdBlock layer in this)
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
                AddItem((vdBlock)value);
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
            // Each block is updated before the collection detaches and disposes itself. Because
            // Owner is null when Dispose runs, all items are removed.
            foreach (vdBlock mline in this)
                mline.Update();
            InternalSetOwner(null);
            Dispose();
        }

        #region "Implementation for IItemTypeCollection"
        [vdOleHide()]
        Type IItemTypeCollection.ItemType
        {
            get { return typeof(vdBlock); }
        }
        #endregion
        #region "Implementation for IvdObjectCollection"
        [vdOleHide()]
        bool IvdObjectCollection.RemoveItem(object item)
        {
            return RemoveItem(item as vdBlock);
        }
        [vdOleHide()]
        bool IvdObjectCollection.FindItem(object item)
        {
            return FindItem(item as vdBlock);
        }
        [vdOleHide()]
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        [vdOleHide()]
        int IvdObjectCollection.GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdBlock);
        }
        [vdOleHide()]
        void IvdObjectCollection.InsertAt(int index, object item)
        {
            vdBlock value = item as vdBlock;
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
            vdBlock mline = this[Index];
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
        public vdBlock Last
        {
            get { return Count == 0 ? null : this[Count - 1]; }
        }
        public void InsertAt(int Index, vdBlock Object)
        {
            ((IvdObjectCollection)this).InsertAt(Index, Object);
        }
        public void RemoveAt(int Index)
        {
            ((IvdObjectCollection)this).RemoveAt(Index);
        }
        /// <summary>Deletes the items nothing in the document uses and returns how many were deleted.</summary>
        public int Purge()
        {
            int purged = 0;
            if (Document == null) return 0;
            vdTableDependeciesArgs tableArgs = new vdTableDependeciesArgs(null, vdTableDependeciesArgs.TableTypes.Blocks);
            Document.GetUnUsedTables(tableArgs);
            foreach (vdPrimary prim in tableArgs.Blocks)
            {
                prim.InternalDeleteNoCheck();
                purged++;
            }
            tableArgs.Dispose();
            return purged;
        }
            /// <summary>A block named name holding copies of the model figures of document (its tables merged into this document); an existing block of that name is returned unless flag is CreateNew, which picks a free name.</summary>
        public vdBlock AddFromDocument(string name, vdDocument document, vdDocument.MergeTablesFlags flag)
        {
            if (document == null || Document == null) return null;
            vdBlock blk = FindName(name);
            if (blk != null && flag != vdDocument.MergeTablesFlags.CreateNew) return blk;
            if (blk != null) name = getUniqueTableName(name + "_");
            blk = new vdBlock(Document, name);
            blk.InsUnits = document.InsUnits;
            foreach (vdPrimaries.vdFigure fig in document.Model.Entities)
            {
                if (fig.Deleted) continue;
                vdPrimaries.vdFigure copy = fig.Clone(Document) as vdPrimaries.vdFigure;
                if (copy != null) blk.Entities.AddItem(copy);
            }
            AddItem(blk);
            blk.Update();
            return blk;
        }
        public vdBlock AddFromDocument(string name, vdDocument document, bool createNew)
        {
            return AddFromDocument(name, document, createNew ? vdDocument.MergeTablesFlags.CreateNew : (vdDocument.MergeTablesFlags)0);
        }
};
}
