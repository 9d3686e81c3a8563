/*
 * Keeps the multiline styles of a document or figure in an ordered vdArray and in two lookup maps,
 * one keyed by name through vdStringEqualityComparer and one keyed by Id; the add and remove paths
 * update the maps and the list together. An add first checks for a duplicate Id or name, lets a
 * registered document veto it, and then sets ownership and the document on the style. Removal
 * clears ownership only for styles this collection owns. A default style named "Standard" is found
 * or built on demand by EnsureDefault and cached. Serialization writes only styles not marked
 * Deleted, and deserialization passes each style back through AddItem.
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

    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("3FDCF1B5-975A-4bff-AF4A-E2614D94AF4D"),  ComDefaultInterface(typeof(IvdMultilineStyles)) , Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), GlobalizedCategory("Collections")]
    ///<summary>
    ///<para>A collection of <see cref="MiviTro.Professional.vdPrimaries.vdMultilineStyle">vdMultilineStyle</see> elements. You can access it from
    ///<see cref="MiviTro.Professional.vdObjects.vdDocument.MultilineStyles">vdDocument.MultilineStyles</see> or
    ///<see cref="MiviTro.Professional.vdFigures.vdFigure.MultilineStyles">vdFigure.MultilineStyles</see> collections.</para>
    ///</summary>
    public class vdMultilineStyles : vdBaseObject, IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdMultilineStyles
    {
        /// <summary>
        /// Holds the styles in insertion order. The indexer, enumeration, ordering and Count all
        /// read this list, while the two maps below only speed up lookups and must hold the same
        /// styles.
        /// </summary>
        private vdArray<vdMultilineStyle> mList = new vdArray<vdMultilineStyle>();
        /// <summary>
        /// Cached default style. It starts as null and may point at a style no longer in the
        /// collection, so read it through Standard or refresh it with EnsureDefaults.
        /// </summary>
        private vdMultilineStyle mStandard;
        /// <summary>
        /// Name-to-style map. Key equality is decided by vdStringEqualityComparer, so FindName
        /// matches whatever names that comparer treats as equal.
        /// </summary>
        private Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// Id-to-style map behind FindItem, so membership tests do not depend on the style's name.
        /// </summary>
        private Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();//for safe id operations.

        #region "internal methods / dictionary update methods"
        /// <summary>
        /// Re-keys a style in the name map only and leaves the Id map as it is. Dictionary.Add
        /// throws ArgumentException when newName is already a key, and at that point oldname has
        /// already been removed.
        /// </summary>
        [vdOleHide()]
        internal void DictRename(vdMultilineStyle obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }
        /// <summary>
        /// Adds to both maps. Dictionary.Add throws on a repeated name or Id, which is why the add
        /// paths run FindItem and FindName first.
        /// </summary>
        private void DictAdd(vdMultilineStyle obj)
        {
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }
        /// <summary>
        /// Removes by the style's current Name and Id, so the name map must already be keyed by
        /// that name, which DictRename maintains.
        /// </summary>
        private void DictRemove(vdMultilineStyle obj)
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
        public vdMultilineStyles()
            : base()
        {
        }
        #endregion

        /// <summary>
        /// Runs the base Dispose first. If the collection still has an owner, the styles stay in
        /// place; otherwise RemoveAll detaches the styles owned here and empties the list and maps.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (Owner != null)
                return;
            RemoveAll();
        }

        #region "object overrides"
        /// <summary>
        /// Counts only styles that are visible on forms and not deleted. With three visible styles,
        /// one of them deleted, this returns "2 Items".
        /// </summary>
        [vdOleHide()]
        public override string ToString()
        {
            int cnt = 0;
            foreach (vdMultilineStyle ent in this)
            {
                if (ent.VisibleOnForms && (!ent.Deleted))
                    cnt++;
            }
            return cnt.ToString() + " Items";
        }//public override   string   ToString(); 
        #endregion
        #region "vdMethods collection Methods"
        /// <summary>
        /// Works in a fixed order. A null value, an Id already present or a name already used makes
        /// the call a silent no-op, and a registered document may veto the add through
        /// RaiseOnAddItem. Only after those checks are the maps, list, owner and document updated.
        /// When a document exists, a history entry for "Deleted" with value true is then recorded,
        /// and registered collections finally raise RaiseOnAfterAddItem.
        /// </summary>
        [vdOleHide()]
        public void AddItem(vdMultilineStyle value)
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
            DictAdd(value);
            mList.AddItem(value);
            value.InternalSetOwner(this);
            // The style takes the collection's document, and the collection's registration state
            // is passed inverted as the unregister flag.
            value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                value.AddHistoryEx("Deleted", true);
            if (Document != null)
                if (IsDocumentRegister)
                    Document.RaiseOnAfterAddItem(value);
        }

        ///<summary>
        ///<para>Adds the vdMultilineStyle. Please see also
        ///<see cref="MiviTro.Generics.vdCollection.AddItem">AddItem</see>.</para>
        ///</summary>
        public void Add(object item)
        {
            // A value that is not a vdMultilineStyle becomes null through the as cast, and AddItem
            // then ignores it.
            AddItem(item as vdMultilineStyle);
        }

        /// <summary>
        /// Untyped overload used through the collection interfaces; it behaves like Add(object).
        /// </summary>
        public void AddItem(object value)
        {
            AddItem(value as vdMultilineStyle);
        }

        /// <summary>
        /// Returns the existing style when the name is already present, so two calls with one name
        /// yield the same object. Otherwise it creates a style with that name and passes it to
        /// AddItem.
        /// </summary>
        public vdMultilineStyle Add(string Name)
        {
            vdMultilineStyle obj = FindName(Name);
            if (obj != null)
                return obj;
            obj = new vdMultilineStyle(Name);
            AddItem(obj);
            return obj;
        }

        /// <summary>
        /// Looks the name up in the name map and returns null for an unknown name.
        /// Dictionary.ContainsKey throws ArgumentNullException for a null name.
        /// </summary>
        public vdMultilineStyle FindName(string Name)
        {
            if (mdictionary.ContainsKey(Name))
                return mdictionary[Name] as vdMultilineStyle;
            return null;
        }

        /// <summary>
        /// Membership is decided by Id alone, so a different object carrying a present Id counts as
        /// found.
        /// </summary>
        public bool FindItem(vdMultilineStyle item)
        {
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }

        /// <summary>
        /// Clears ownership only on styles whose owner is this collection, then empties both maps
        /// and the list. No document add or remove events are raised.
        /// </summary>
        public void RemoveAll()
        {
            if (mList == null)
                return;
            foreach (vdMultilineStyle Line in this)
            {
                if (Line.Owner == this)
                    Line.InternalSetOwner(null);
            }
            DictClear();
            mList.RemoveAll();
        }

        /// <summary>
        /// Returns false for null or for an Id not in the collection. The maps are updated before
        /// the list, and the owner is cleared only when the list reports the style removed and this
        /// collection owned it.
        /// </summary>
        public bool RemoveItem(vdMultilineStyle Object)
        {
            if (!FindItem(Object))
                return false;
            DictRemove(Object);
            bool res = mList.RemoveItem(Object);
            if (res && Object.Owner == this)
                Object.InternalSetOwner(null);
            return res;
        }
        #endregion

        /// <summary>
        /// Builds prefix + counter + "_" + a GUID generated once per call, and raises the counter
        /// until FindName finds no match. With prefix "ML", the first try is "ML1_" followed by the
        /// GUID, then "ML2_", and so on.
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
        /// <summary>
        /// Copies by name. If any style with obj's name already exists, that style is returned
        /// unchanged, even when its properties differ from obj. Otherwise Add creates a new style
        /// and MatchProperties copies obj's settings using this collection's document.
        /// </summary>
        public vdMultilineStyle InsertCopyOf(vdMultilineStyle obj)
        {
            if (obj == null)
                return null;
            vdMultilineStyle newObj = FindName(obj.Name);
            if (newObj == obj)
                return newObj;
            if (newObj != null)
                return newObj;
            newObj = Add(obj.Name);
            newObj.MatchProperties(obj, this.Document);
            return newObj;
        }

        /// <summary>
        /// Passes ownership down. When this collection gets an owner, each style gets this
        /// collection as its owner; when the owner is cleared, each style's owner is cleared as
        /// well.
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
        /// Hands out the underlying vdArray itself, typed as IListPosition.
        /// </summary>
        [vdOleHide()]
        public IListPosition ListPosition
        {
            get
            {
                return mList;
            }
        }

        /// <summary>
        /// An integer indexer property to access the vdMultilineStyle elements.
        /// </summary>
        public vdMultilineStyle this[int index]
        {
            get
            {

                return mList[index];

            }
        }
        /// <summary>
        /// Reordering acts on the list only; the maps need no change because they do not record
        /// positions.
        /// </summary>
        public void ChangeOrder(vdMultilineStyle Object, bool ToBack)
        {
            mList.ChangeOrder(Object, ToBack);
        }
        public bool swap(vdMultilineStyle Object1, vdMultilineStyle Object2)
        {
            return mList.Swap(Object1, Object2);
        }

        #region "internal'Methods to Initialize Collection of vdMultilineStyles"
        /// <summary>
        /// <para>This vdMultilineStyle is the default vdMultilineStyle , used by entities on creation time.</para> 
        /// </summary>
        [vdOleHide()]
        public vdMultilineStyle Standard
        {
            // Each read runs EnsureDefault first, so the getter may look up or create the
            // "Standard" style and clears its Deleted flag.
            get
            {
                EnsureDefault(ref mStandard);
                return mStandard;
            }
        }

        /// <summary>
        /// Compares by reference with the cached field without running EnsureDefault, so it
        /// reflects only what Standard or EnsureDefaults last stored; before either has run, it is
        /// true only for null.
        /// </summary>
        [vdOleHide()]
        public bool IsDefault(vdPrimary obj)
        {
            return obj == mStandard;
        }

        //check default vdMultilineStyle and recreate if neccessary;
        private void EnsureDefault(ref vdMultilineStyle item)
        {//set if not out of collection
            // Fast path: a cached style still owned by this collection is kept and only undeleted.
            if (item != null && item.Owner == this)
            {//item is already in collection
                if (item.Deleted)
                    item.Deleted = false;
                return;
            }
            // Used when the cache is null or its Id is not in the collection. A style named
            // "Standard" is then reused by name; if none exists, a new one is built with two
            // elements at offsets 0.5 and -0.5 and added. A cached style that is not owned here
            // but whose Id is present skips this block and is only undeleted below.
            if (item == null || !FindItem(item))
            {
                vdMultilineStyle test = FindName("Standard");
                if (test != null)
                {
                    item = test;
                }
                else
                {
                    item = new vdMultilineStyle();
                    // The document and document defaults are applied before the name and elements
                    // are set, and AddItem runs last, so the style is complete when the add events
                    // see it.
                    item.SetUnRegisterDocument(Document);
                    item.setDocumentDefaults();
                    item.Name = "Standard";
                    vdMultilineStyleElement elem1 = new vdMultilineStyleElement();
                    elem1.Offset = 0.5;
                    item.Elements.Add(elem1);
                    elem1 = new vdMultilineStyleElement();
                    elem1.Offset = -0.5;
                    item.Elements.Add(elem1);
                    AddItem(item);
                }
            }
            // A style found by name, or reached through a present Id, also has its Deleted flag
            // cleared here.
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
            EnsureDefault(ref mStandard);
        }//public   void EnssureDefaults()
        ///<summary>
        ///<para>Ensures that document of this collection is valid, and assignes default values to this collection.</para>
        ///</summary>
        ///<param name="document">The document.</param>
        [vdOleHide()]
        public void InitDefaults(vdDocument document)
        {
            // The document is set as registered before EnsureDefaults runs, so a newly built
            // Standard style goes through the document's add events in AddItem.
            SetDocument(document, false);
            EnsureDefaults();
        }
        #endregion
        #region "vdUiComponent Methods"
        /// <summary>
        /// Sets the document on the collection, then on each current style with the same unregister
        /// flag. It always returns true.
        /// </summary>
        [vdOleHide()]
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            vdMultilineStyle item;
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
        /// <para>Retruns an array of <see cref="MiviTro.Professional.vdPrimaries.vdMultilineStyle">vdMultilineStyle</see> objects, which have not been deleted and also have their 
        /// <see cref="MiviTro.Professional.vdPrimaries.vdMultilineStyle.VisibleOnForms">vdMultilineStyle.VisibleOnForms</see> property set to true.</para>
        /// </summary>
        [vdOleHide()]
        public Array GetNotDeletedItemsAndVisibleOnForms()
        {
            // Works in two passes: the first counts matching styles to size the array exactly, and
            // the second fills it in list order. Both passes must use the same filter, or SetValue
            // would run past the end or leave null slots.
            int nCount = 0;
            foreach (vdMultilineStyle layer in this)
                if (!layer.Deleted)
                    if (layer.VisibleOnForms)
                        nCount++;

            Array array = Array.CreateInstance(typeof(vdMultilineStyle), nCount);
            nCount = 0;
            foreach (vdMultilineStyle layer in this)
                if (!layer.Deleted)
                    if (layer.VisibleOnForms)
                    {
                        array.SetValue(layer, nCount);
                        nCount++;
                    }
            return array;
        }

        /// <summary>
        /// <para>Retruns an array of <see cref="MiviTro.Professional.vdPrimaries.vdMultilineStyle">vdMultilineStyle</see> objects, which have not been deleted.</para>
        /// </summary>
        [vdOleHide()]
        public Array GetNotDeletedItems()
        {
            // Same two-pass pattern as above, filtering on Deleted only.
            int nCount = 0;
            foreach (vdMultilineStyle layer in this)
                if (!layer.Deleted)
                    nCount++;

            Array array = Array.CreateInstance(typeof(vdMultilineStyle), nCount);
            nCount = 0;
            foreach (vdMultilineStyle layer in this)
                if (!layer.Deleted)
                {
                    array.SetValue(layer, nCount);
                    nCount++;
                }
            return array;
        }

        /// <summary>
        /// Writes "_Count" as the number of styles not marked deleted, then one "_Item" for each
        /// such style in list order, so deleted styles are left out of the saved data.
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
        /// <summary>
        /// Base fields are handled first. Each non-null "_Item" goes through AddItem, so a loaded
        /// style whose Id or name is already present is skipped. Any other field, including a null
        /// "_Item", goes to the list's own DeSerialize, whose result is returned.
        /// </summary>
        [vdHide, vdOleHide()]
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "_Item" && value != null)
                AddItem((vdMultilineStyle)value);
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
        /// <summary>
        /// Updates each style, then clears the ownership of the collection and its styles before
        /// Dispose, whose RemoveAll step runs only when Owner is null.
        /// </summary>
        [vdOleHide()]
        internal void Disconect() //disconects software depended instance members.
        {
            foreach (vdMultilineStyle mline in this)
                mline.Update();
            InternalSetOwner(null);
            Dispose();
        }

        #region "Implementation for IItemTypeCollection"
        [vdOleHide()]
        Type IItemTypeCollection.ItemType
        {
            get { return typeof(vdMultilineStyle); }
        }
        #endregion
        #region "Implementation for IvdObjectCollection"
        /// <summary>
        /// The explicit members cast with as, so an item of another type becomes null and
        /// RemoveItem then returns false.
        /// </summary>
        [vdOleHide()]
        bool IvdObjectCollection.RemoveItem(object item)
        {
            return RemoveItem(item as vdMultilineStyle);
        }
        [vdOleHide()]
        bool IvdObjectCollection.FindItem(object item)
        {
            // A null item from the cast makes FindItem return false.
            return FindItem(item as vdMultilineStyle);
        }
        [vdOleHide()]
        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }
        [vdOleHide()]
        int IvdObjectCollection.GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdMultilineStyle);
        }
        /// <summary>
        /// The index is validated before the duplicate checks, so an invalid index throws even for
        /// an item that would otherwise be ignored.
        /// </summary>
        [vdOleHide()]
        void IvdObjectCollection.InsertAt(int index, object item)
        {
            vdMultilineStyle value = item as vdMultilineStyle;
            if (value == null)
                return;
            if (!mList.IsValidInsertIndex(index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            // As in AddItem, an item whose Id or name already exists is quietly ignored.
            if (FindItem(value))
                return;
            if (FindName(value.Name) != null)
                return;
            if (Document != null)
                if (IsDocumentRegister)
                    if (!Document.RaiseOnAddItem(item))
                        return;
            DictAdd(value);
            mList.InsertAt(index, value);
            // Unlike AddItem, ownership is set only when this collection has an owner itself, and
            // no history entry is recorded.
            if (Owner != null)
                value.InternalSetOwner(this);
            value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                if (IsDocumentRegister)
                    Document.RaiseOnAfterAddItem(item);
        }//void IvdObjectCollection.InsertAt(int index, object item)
        /// <summary>
        /// Validates the index, removes the style from both maps, clears its owner if this
        /// collection owns it, then removes it from the list. No document events are raised.
        /// </summary>
        [vdOleHide()]
        void IvdObjectCollection.RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdMultilineStyle mline = this[Index];
            DictRemove(mline);
            if (mline.Owner == this)
                mline.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }//void IvdCollection.RemoveAt(int Index)
        /// <summary>
        /// These index dictionaries belong to the list and are separate from the name and Id maps.
        /// </summary>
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
    };
}
