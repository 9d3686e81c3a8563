/*
 * Holds named vdXProperty items in an ordered list and keeps two lookup dictionaries in step with
 * it. One dictionary is keyed by name and maps to a single item, or to an array when several items
 * share that name. The other is keyed by Id and is used for duplicate checks. Items are added
 * through InternalAddItem, which checks for duplicates and lets the document veto the add before
 * the dictionaries and the list change; owner and document are set afterwards. The string indexer
 * reads and writes values by name. The classes at the end expose each item as a read-only property
 * in property grids.
 */
namespace MiviTro.Professional.vdCollections {
using System;
using System.Xml.Serialization;
using MiviTro;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Render ;

using System.Collections ;
using System.Collections.Generic;
using System.ComponentModel ;

using System.Drawing.Design ;

using System.Drawing.Drawing2D ;
using MiviTro.Professional;
using MiviTro.Professional.vdObjects ;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.Exceptions;
using MiviTro.SolidModel;
using MiviTro.Generics;
using System.Runtime.InteropServices;
  [Editor(typeof(MiviTro.Professional.Dialogs.vdDialogEditor), typeof(UITypeEditor))]
  [TypeConverter(typeof(CollectionXPropertiesTypeConverter))]
  [GlobalizedCategory("Collections")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.None)]
  [ComDefaultInterface(typeof(IvdXProperties))]
  [Guid("074CAA04-4199-4E74-A851-3F31E1E5BA30")]
  public sealed class vdXProperties : vdObjects.vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdXProperties, IvdCollectionMove
    {

        [Browsable(false)]
        public Type ItemType
        {
            get
            {
                return typeof(vdObjects.vdXProperty);
            }
        }
        /// <summary>
        /// A name first maps straight to its vdXProperty. When a second item with that name is
        /// added, the entry is replaced by a vdArray that holds both. FindName always returns
        /// element 0 of such an array.
        /// </summary>
        Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer()); //holds dictionaries of the items that share the same name
        /// <summary>
        /// FindItem looks only at this map, so any item whose Id is already present counts as a
        /// duplicate, even if it is a different object.
        /// </summary>
        Dictionary<int, object> mdictionaryid = new Dictionary<int, object>(); //holds dictionaries of ids
        /// <summary>
        /// Moves obj from its old name entry to newName and leaves the Id map untouched. Example:
        /// if "A" maps to [p1,p2] and p2 is renamed to "B", then "A" keeps [p1] and "B" maps to p2.
        /// If oldname is missing, the indexer read at the start throws KeyNotFoundException.
        /// </summary>
        internal void DictRename(vdObjects.vdXProperty obj, string oldname, string newName)
        {
            object lvItem = mdictionary[oldname];
            if (lvItem is vdObjects.vdXProperty)
            {
                mdictionary.Remove(oldname);
                DictAdd(obj, false, newName);
            }
            else
            {
                vdArray<vdObjects.vdXProperty> lvfnd = lvItem as vdArray<vdObjects.vdXProperty>;
                // An array with fewer than two items holds only obj, so the whole key is dropped
                // instead of leaving an empty array behind.
                if (lvfnd.Count < 2)
                {
                    mdictionary.Remove(oldname);
                    DictAdd(obj, false, newName);
                }
                else
                {
                    lvfnd.RemoveItem(obj);
                    DictAdd(obj, false, newName);
                }
            }
        }
        /// <summary>
        /// Example: the first "Color" is stored directly, the second turns the entry into [first,
        /// second], and a third is appended to that array. When AddID is true, Dictionary.Add
        /// throws if the Id is already present, which is why callers check FindItem first.
        /// </summary>
        private void DictAdd(vdObjects.vdXProperty obj, bool AddID, string name)
        {
            if (FindName(name) == null)
                mdictionary.Add(name, obj);
            else
            {
                vdArray<vdObjects.vdXProperty> lvfnd;
                // A null result here means the name holds a single item rather than an array,
                // because FindName already showed the key exists.
                lvfnd = FindNameObjects(name);
                if (lvfnd != null)
                    lvfnd.AddItem(obj);
                else
                {
                    lvfnd = new vdArray<vdObjects.vdXProperty>();
                    lvfnd.AddItem(mdictionary[name] as vdObjects.vdXProperty);
                    lvfnd.AddItem(obj);
                    mdictionary[name] = lvfnd;
                }
            }
            if (AddID)
                mdictionaryid.Add(obj.Id, obj);
        }
        /// <summary>
        /// Removes obj from its name group, deleting the key when it is the group's only member,
        /// and always drops its Id. The entry is looked up by obj.Name, so the name must not have
        /// changed since the item was added.
        /// </summary>
        private void DictRemove(vdObjects.vdXProperty obj)
        {
            vdArray<vdObjects.vdXProperty> lvfnd = FindNameObjects(obj.Name);

            if (lvfnd == null || lvfnd.Count == 1)
                mdictionary.Remove(obj.Name);
            else lvfnd.RemoveItem(obj);
            mdictionaryid.Remove(obj.Id);
        }
        private void DictClear()
        {
            mdictionary.Clear();
            mdictionaryid.Clear();
        }
        /// <summary>
        /// The Tables that this object and its items reference.
        /// </summary>
        /// <param name="args">The arguments that collect the referenced tables</param>
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            // Searching stops as soon as any level reports the object found, so no further items
            // are visited.
            base.GetTableDependecies(args);
            if (args.IsObjectFound)
                return;
            foreach (vdObjects.vdXProperty lvs in this)
            {
                lvs.GetTableDependecies(args);
                if (args.IsObjectFound)
                    return;
            }
        }
        /// <summary>
        /// The GUID is created once per call and only the counter changes. Example: prefix "T"
        /// gives "T1_&lt;guid&gt;", then "T2_&lt;guid&gt;" if that name exists.
        /// </summary>
        public string getUniqueTableName(string prefix)
        {
            string guid = System.Guid.NewGuid().ToString();
            string Name;
            int count = 0;
            do
            {
                count++;
                Name = prefix + count.ToString() + "_" + guid;
            }
            while (FindName(Name) != null);
            return Name;
        }

        /// <summary>
        /// Uses two passes, one to count and one to fill, so the array length matches the number of
        /// items not marked Deleted exactly.
        /// </summary>
        public Array GetNotDeletedItems()
        {
            int cnt = 0;
            foreach (vdObjects.vdXProperty lvs1 in this)
                if (!lvs1.Deleted) cnt++;
            Array arr = Array.CreateInstance(typeof(vdObjects.vdXProperty), cnt);
            cnt = 0;
            foreach (vdObjects.vdXProperty lvs1 in this)
            {
                if (!lvs1.Deleted)
                {
                    arr.SetValue(lvs1, cnt);
                    cnt++;
                }
            }
            return arr;
        }

        /// <summary>
        /// Counts only items that are visible on forms and not deleted. For example, three such
        /// items give "3 Items".
        /// </summary>
        public override string ToString()
        {
            int cnt = 0;
            foreach (vdObjects.vdXProperty lvs in this)
                if ((lvs.VisibleOnForms) && (!lvs.Deleted))
                    cnt++;
            return cnt.ToString() + " Items";
        }

        /// <summary>
        /// Passes the document to every item that is not null and always reports success.
        /// </summary>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdObjects.vdXProperty lvo in this)
            {
                if (lvo != null)
                    lvo.SetDocument(document, isDocumentUnregister);
            }
            return true;
        }
        public override void Dispose()
        {
            base.Dispose();
            // A collection that still has an owner keeps its items; only an ownerless one empties
            // itself.
            if (Owner != null) return;
            RemoveAll();
        }
        /// <summary>
        /// This list sets storage order, index access and enumeration order. Every add and remove
        /// must also update both dictionaries.
        /// </summary>
        vdArray<vdObjects.vdXProperty> mList = new vdArray<MiviTro.Professional.vdObjects.vdXProperty>();
        
        /// <summary>
        /// <para>Contructor</para>
        /// </summary>
        public vdXProperties()
        {
           
        }

        #region IEnumerable Members

        /// <summary>
        /// <para>Enumerator Interface</para>
        /// </summary>
        public IListPosition ListPosition { get { return mList; } }
        /// <summary>
        /// Enumerates in list order, not dictionary order.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
        /// <summary>
        /// <para>Enumerate object based on its index number</para>
        /// <para>index is zero-based value</para>
        /// </summary>
        public vdObjects.vdXProperty this[int index]
        {
            get { return mList[index]; }
        }
        [Browsable(false)]
        public vdObjects.vdXProperty Last
        {
            get
            {
                // Gives null for an empty collection instead of an index error.
                if (Count == 0) return null;
                return this[Count - 1];
            }
        }
        public object this[string  name]
        {
            // A missing name and an item whose value is null both give null.
            get
            {
                vdXProperty lvfnd = FindName(name);
                if (lvfnd == null) return null;
                return lvfnd.PropValue;
            }
            // Writes to the first item with that name. A new item is added only when the name is
            // absent, so the setter never creates duplicates.
            set
            {
                vdXProperty lvfnd = FindName(name);
                if (lvfnd == null)
                    lvfnd = Add(name);
                lvfnd.PropValue = value;
            }

        }
        #endregion
        /// <summary>
        /// The count of the items in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }
        #region vdObjectList Addition / Removel  / and Array Alteration

        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Items point to this collection while it has an owner and are released when the
            // collection itself loses its owner.
            vdBaseObject lvOwner = (owner == null) ? null : this ;
            foreach (vdBaseObject lvo in this)
                lvo.InternalSetOwner(lvOwner);
        }
        
        public bool FindItem(vdXProperty item)
        {
            // Lookup is by Id only, in constant time, without scanning the list.
            if (item == null)
                return false;
            return mdictionaryid.ContainsKey(item.Id);
        }
       
        /// <summary>
        /// Steps run in this order: null check; duplicate check, which reports through
        /// DublicateItemInCollection; veto by a registered document; then the dictionaries and the
        /// list. If a step fails, nothing has been changed yet.
        /// </summary>
        private bool InternalAddItem(vdXProperty value, bool checkExist)
        {

            if (value == null)
                return false;
            if (checkExist)
            {
                if (FindItem(value))
                {
                    DublicateItemInCollection.Execute(value, Document);
                    return false;
                }
            }
            if ((Document != null) && (IsDocumentRegister))
            {
                if (!Document.RaiseOnAddItem(value)) return false;

            }
            value.SupportUndoWrite = SupportUndoWrite;
            DictAdd(value, true, value.Name);
            return mList.AddItem(value);
        }
        public void AddItem(vdXProperty value)
        {
            if (value == null) return;
            if (!InternalAddItem(value, true)) return;
            // Owner and document are set only after a successful insert, and the after-add event
            // is raised last, only for a registered document.
            value.InternalSetOwner(this);
            value.SetDocument(Document , !IsDocumentRegister);
            if (Document != null)
                value.AddHistoryEx("Deleted", true);
            if ((Document != null) && (IsDocumentRegister))
                Document.RaiseOnAfterAddItem(value);
            
        }

        /// <summary>
        /// Unlike the string indexer, this always adds a new item, so an existing name gains a
        /// second entry.
        /// </summary>
        public void Add(string Name , object value)
        {
            vdXProperty lvpro = new vdXProperty();
            lvpro.Name = Name ;
            lvpro.PropValue = value;
            AddItem(lvpro);

        }
        public void AddItem(string Name, string value)
        {
            vdXProperty lvpro = new vdXProperty();
            lvpro.Name = Name;
            lvpro.PropValue = value;
            AddItem(lvpro);

        }
        /// <summary>
        /// Anything that is not a vdXProperty becomes null and is ignored.
        /// </summary>
        public void Add(object item)
        {
            AddItem(item as vdXProperty);
        }
        public void RemoveAll()
        {

            if (mList == null) return;
           
       
            // Only items owned by this collection are released; items owned elsewhere keep their
            // owner.
            foreach (vdXProperty lvo in this)
            {
                if (lvo.Owner == this)
                    lvo.InternalSetOwner(null);
             }
          
            // No document events are raised here, and both dictionaries are cleared together with
            // the list.
            DictClear();
            mList.RemoveAll(); //remove all objects
            
            
          

        }
        public bool RemoveItem(vdXProperty Object)
        {

            // An item whose Id is not known returns false before the dictionaries or the list are
            // touched.
            if (!FindItem(Object)) return false;
            DictRemove(Object);
            bool lvret = mList.RemoveItem(Object);
            if ((lvret) && (Object.Owner == this))
                Object.InternalSetOwner(null);
            return lvret;

        }
        public void RemoveAt(int Index)
        {
            // Both the dictionaries and the ownership change only after the index has been
            // validated.
            if (!mList.IsValidRemoveIndex(Index))
                throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdXProperty lvObject = this[Index];
            DictRemove(lvObject);
            if (lvObject.Owner == this)
                lvObject.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }

        /// <summary>
        /// <para>Insert an object into the collection
        /// at a zero-based index.</para>
        /// </summary>
        /// <param name="Index"><para>an integer value at a position where they object will inserted.</para> </param>
        /// <param name="Object"><para>An object which will be inserted into the collection.</para> </param>
        public void InsertAt(int Index, vdXProperty Object)
        {
            if (!mList.IsValidInsertIndex(Index))
                throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            // A duplicate is skipped silently, and the document is not asked to approve the
            // insert. A null Object passes this check and then fails on Object.Name.
            if (FindItem(Object)) return;
            DictAdd(Object, true, Object.Name);
            mList.InsertAt(Index, Object);
            // The owner is set only when this collection has an owner itself, which differs from
            // AddItem.
            if (Owner != null)
                Object.InternalSetOwner(this);
            Object.SetDocument(Document , !IsDocumentRegister);
        }
        /// <summary>
        /// Only the list changes, since the dictionaries hold no positions. Example: [a,b,c] moved
        /// from 0 to 2 becomes [b,c] after the removal and then [b,c,a].
        /// </summary>
        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            vdXProperty o = this[from];
            mList.RemoveAt(from);
            mList.InsertAt(to, o);
            return true;
        }
        /// <summary>
        /// <para>Changes its entity storage order</para>
        /// </summary>
        /// <param name="Object">An executable vdObject that will stored at the specific order</param>
        /// <param name="ToBack"> determines whether the object will move to the front or back of the collection</param>
        public void ChangeOrder(vdXProperty Object, bool ToBack)
        {
            // The history entry records the target position before the list changes: 0 when ToBack
            // is true, otherwise Count-1.
            vdObjects.vdBaseObject.ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);
            mList.ChangeOrder(Object as vdXProperty, ToBack);
        }

        /// <summary>
        /// <para>Make index dictionary for the entity storage.This method increases
        /// the speed for random searc in large collection</para> 
        /// </summary>

        public void MakeIndexDictionary()
        {
            mList.MakeIndexDictionary();
        }
        /// <summary>
        /// <para>Clear index dictionary after random manipulation in entity
        /// collection is finished.</para>
        /// </summary>

        public void ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }
        /// <summary>
        /// <para>Swap two objects in the collection</para>
        /// </summary>
        /// <param name="Object1">One vdObject</param>
        /// <param name="Object2">Other vdObject</param>
        public bool swap(vdXProperty Object1, vdXProperty Object2)
        {
           // Only list positions change, so the dictionaries stay valid.
           return mList.Swap (Object1 ,Object2) ;
        }
        /// <summary>
        /// <para>Applies a transformation matrix to the items
        /// inside the collection</para>
        /// </summary>
        /// <param name="mat">An object with Matrix Interface</param>
        public void Transformby(MiviTro.Geometry.Matrix mat)
        {
            // Each item applies the matrix itself.
            foreach (vdXProperty lVi in this)
                lVi.Transformby(mat);
        }
        /// <summary>
        /// <para>Adds xproperty as last element in vdXProperties 
        /// with formated name</para>
        /// </summary>
        /// <param name="Name">name string</param>

        public vdXProperty Add(string Name)
        {
            vdXProperty lvPri = null;
            lvPri = new vdXProperty();
            lvPri.Name = Name;


            AddItem(lvPri);
            return lvPri;
        }

        /// <summary>
        /// <para>Find a vdXProperty based on Name</para>
        /// </summary>
        /// <param name="Name">The name of the vdXProperty</param>

        public vdXProperty FindName(string Name)
        {
            // Returns the first item of a group with that name. A null Name throws, because
            // Dictionary rejects null keys.
            if (mdictionary.ContainsKey(Name))
            {
                object item = mdictionary[Name];
                if (item is vdObjects.vdXProperty)
                    return item as vdObjects.vdXProperty;
                else return (item as vdArray<vdObjects.vdXProperty>)[0];
            }
            return null;

        }
        /// <summary>
        /// Returns null both for an unknown name and for a name with a single item; DictAdd relies
        /// on this to tell when to create an array.
        /// </summary>
        private vdArray<vdObjects.vdXProperty> FindNameObjects(string Name)
        {
            if (mdictionary.ContainsKey(Name))
                return mdictionary[Name] as vdArray<vdObjects.vdXProperty>;
            return null;

        }

        /// <summary>
        /// Items are grouped by name in the dictionary's enumeration order. AddItem makes the new
        /// collection their owner.
        /// </summary>
        public vdXProperties GetSortedXproperties()
        {
            vdXProperties lvPris = new vdXProperties();
            foreach (KeyValuePair<string, object> pair in mdictionary)
            {
                object o = pair.Value;

                if (o is vdObjects.vdXProperty)
                    lvPris.AddItem(o as vdObjects.vdXProperty);
                else
                {
                    vdArray<vdObjects.vdXProperty> lvItems = pair.Value as vdArray<vdObjects.vdXProperty>;
                    foreach (vdObjects.vdXProperty ob in lvItems)
                        lvPris.AddItem(ob);
                }
            }
            return lvPris;
        }
        public vdXProperties GetFilterData(string Name)
        {
            vdXProperties lvTables = new vdXProperties();
            // The result is tied to the document without being registered with it.
            lvTables.SetUnRegisterDocument(Document);
            foreach (vdXProperty lv in this)
                if (string.Compare(lv.Name, Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    lvTables.mList.AddItem(lv);
            if (lvTables.Count == 0) return null;
            return lvTables;
        }

        public StringArray GetNames()
        {
            StringArray d = new StringArray();
            foreach (KeyValuePair<string, object> pair in mdictionary)
            {
                object o = pair.Value;

                if (o is vdObjects.vdXProperty)
                    d.AddItem((o as vdObjects.vdXProperty).Name);
                else
                {
                    vdArray<vdObjects.vdXProperty> lvItems = pair.Value as vdArray<vdObjects.vdXProperty>;
                    foreach (vdObjects.vdXProperty ob in lvItems)
                        d.AddItem((o as vdArray<vdObjects.vdXProperty>)[0].Name);
                }
            }
            return d;
        }

        #endregion
        #region IBaseObject Members

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            int cnt = 0;
            foreach (vdObjects.vdXProperty lvs in this)
                if (!lvs.Deleted) cnt++;
            // The count is written first and covers only items not marked Deleted, so it matches
            // the number of "_Item" entries written after it.
            serializer.Serialize(cnt, "_Count");
            foreach (vdObjects.vdXProperty lvs in this)
                if (!lvs.Deleted) serializer.Serialize(lvs, "_Item");
        }


        public override bool DeSerialize(DeSerializer deserializer, string  fieldname, object  value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if ((fieldname == "_Item") && (value != null))
            {
                // Restored items go through AddItem, which rebuilds both dictionaries and sets
                // ownership and the document.
                AddItem((vdXProperty)value);
                return true;
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }



        #endregion

        #region IvdObjectCollection Members

        /// <summary>
        /// Casting with "as" turns a wrong type into null, so RemoveItem and FindItem return false
        /// for it.
        /// </summary>
        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdXProperty);
        }

        public void AddItem(object value)
        {
            AddItem(value as vdObjects.vdXProperty);
        }

        public bool FindItem(object item)
        {
            return FindItem(item as vdXProperty);
        }

        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }

        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdXProperty);
        }

        /// <summary>
        /// A value that is not a vdXProperty becomes null and fails inside the typed InsertAt when
        /// its name is read.
        /// </summary>
        public void InsertAt(int index, object item)
        {
            InsertAt(index, item as vdObjects.vdXProperty);
        }

        #endregion
      
    }


    /// <summary>
    /// Shows one vdXProperty as a read-only grid property named after the item. SetValue and
    /// ResetValue do nothing.
    /// </summary>
    class CollectionXPropertiesPropertyDescriptor :
    PropertyDescriptor
    {
        vdXProperty item;
        internal CollectionXPropertiesPropertyDescriptor(vdXProperty ob)
            : base(ob.Name, null)
        {
            item = ob;
        }
        public override Boolean CanResetValue
            (object component)
        {
            return false;
        }
        public override Type ComponentType
        {
            get
            {
                return null;
            }
        }
        public override string DisplayName
        {
            get { return this.Name; }
        }

        public override object GetValue(object component)
        {
            return item.PropValue;
        }
        public override Boolean IsReadOnly
        {
            get { return true; }
        }
        public override Type PropertyType
        {
            get
            {
                // Reports the runtime type of the current value and falls back to object when the
                // value is null.
                if (item.PropValue == null) return typeof(object);
                return item.PropValue.GetType ();
            }
        }
        public override void ResetValue
        (object component)
        {
        }
        public override Boolean ShouldSerializeValue
           (object component)
        {
            return false;
        }
        public override void SetValue
            (object component, object value)
        {

        }
    }

    //The converter class.
    class CollectionXPropertiesTypeConverter :
    ExpandableObjectConverter
    {
        //Overrides the GetProperties method to specify the properties to expose.
        public override PropertyDescriptorCollection
        GetProperties(ITypeDescriptorContext context,
        object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc =
                new PropertyDescriptorCollection(null);
            System.Collections.IEnumerable items = value as System.Collections.IEnumerable;
            // Each element is cast to vdXProperty, so the value must enumerate only those items.
            // The grid then gets one descriptor per item.
            foreach (vdXProperty item in items)
            {
                CollectionXPropertiesPropertyDescriptor pd = new CollectionXPropertiesPropertyDescriptor(item);
                pdc.Add(pd);
            }

            return pdc;
        }
    }
}
