/*
 * Keeps an ordered set of vdLayout objects, with a list for order and index access and a
 * dictionary keyed by each layout's Id for membership checks. Every add, insert and remove path
 * updates both stores together, so the two always hold the same layouts. Adding goes through a
 * case-insensitive name check, an Id duplicate check and a document veto, then attaches the layout
 * to this collection and its document. Removal detaches a layout only while it is still owned
 * here. Serialization writes only layouts not marked Deleted, and reading them back re-adds each
 * one through the same add path.
 */
using System;
using System.Collections.Generic;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using System.Linq;
using MiviTro.Generics;
using MiviTro.Professional.vdCollections;
using System.Collections;
using MiviTro.Actions;
using System.Runtime.InteropServices;
namespace MiviTro.Professional.vdCollections
{
    #region vdCollection
    [System.ComponentModel.TypeConverter()]
    [System.ComponentModel.Editor(typeof(MiviTro.Generics.vdCollectionDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [GlobalizedCategory("Collections")]
    [ComVisible(true)]
    [Guid("49617ECD-BE38-4B92-BCBB-DC0A2C2682C8")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdLayouts))]
    public sealed class vdLayouts : vdBaseObject , System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdLayouts, IvdCollectionMove  
    {

        #region ItemType
        [System.ComponentModel.Browsable(false)]
        public Type ItemType
        {
            get
            {
                // Reports the element type of the collection, so generic editors and loaders can
                // build new items of the right class.
                return typeof(vdLayout);
            }
        }
        #endregion

        #region getUniqueTableName
        /// <summary>
        /// Returns a name that starts with the given prefix and does not exist in the collection.
        /// </summary>
        /// <param name="prefix">Prefix of the name</param>
        /// <returns>String</returns>
        public string getUniqueTableName(string prefix)
        {
            // The GUID suffix makes a clash with an existing name unlikely, so the loop normally
            // ends on its first pass with the counter at 1, giving prefix + "1_" + guid.
            string guid = System.Guid.NewGuid().ToString();
            int index = 0;
            string name;
            do
            {
                index++;
                name = prefix + index.ToString() + "_" + guid;
            } while (this.FindName(name) != null);
            return name;
        }
        #endregion

        #region Methods

        #region GetMyItems
        /// <summary>
        /// Gets an Array with all the items of this collection
        /// </summary>
        /// <returns>Array</returns>
        public System.Array GetNotDeletedItems()
        {
            // The first pass counts the layouts that are not deleted, so the array can be sized
            // exactly before the second pass fills it in list order.
            int j = 0;
            foreach (vdLayout i in this)
            {
                if (i.Deleted) continue;

                j++;

            }
            Array myarray = Array.CreateInstance(typeof(vdLayout), j);
            j = 0;
            foreach (vdLayout i in this)
            {
                if (i.Deleted) continue;
                myarray.SetValue(i, j);
                j++;

            }
            return myarray;
        }
        #endregion

        #region ToString
        /// <summary>
        ///This method return a string that fully describes this object.
        /// </summary>
        /// <returns></returns>
		public override String ToString()
		{
            int j = 0;
            foreach (vdLayout i in this)
            {
                // Only layouts that are shown on forms and not deleted count, so the text can be
                // smaller than Count; with three layouts, one of them deleted, it gives "2 Items".
                if (!i.VisibleOnForms || i.Deleted) continue;

                j++;
            }
            return j.ToString() + " Items";
		}
        #endregion

        #region SetDocument
        internal override bool SetDocument(vdDocument document , bool isDocumentUnregister)
        {
            base.SetDocument(document , isDocumentUnregister);
            // Passes the same document and unregister flag to every layout, so the whole
            // collection is attached to or detached from one document together.
            foreach (vdLayout nd in this)
                nd.SetDocument(document, isDocumentUnregister);
            return true;
        }
        #endregion

        #endregion
        /// <summary>
        /// Maps each layout's Id to the layout so FindItem does not scan the list; it must hold
        /// exactly the layouts in mList.
        /// </summary>
        Dictionary<int, object> mdictionary = new Dictionary<int, object>();
        /// <summary>
        /// Holds the layouts in collection order; enumeration, indexing, moving and sorting all
        /// work on this list.
        /// </summary>
        MiviTro.Generics.vdArray<vdLayout> mList = new vdArray<vdLayout>();

        #region Constructor
        public vdLayouts() { }
        #endregion

        #region vdCollection FindItem Method

        #region FindItem (vdLayout)

        /// <summary>
        /// Find an vdLayout into the collection
        /// </summary>
        /// <param name="item">vdLayout to find</param>
        /// <returns>True is vdLayout found.</returns>
        public bool FindItem(vdLayout item)
        {
            if (item == null)
                return false;
            // Membership is decided by Id, not by name or reference, so a different object with
            // the same Id counts as present.
            return this.mdictionary.ContainsKey(item.Id);
        }

        #endregion
        #endregion
        #region vdCollection Properties
        #region ListPosition
        public IListPosition ListPosition
        {
            get { return mList; }
        }
        #endregion
        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.mList.GetEnumerator();
        }

        #endregion


        #region vdCollection Properties
        #region Item
        /// <summary>
        ///Returns the object with the corresponding index.
        /// </summary>
        public vdLayout this[int index]
        {
            get
            {
                return this.mList[index];
            }

        }
        #endregion

        #region Last
         [System.ComponentModel.Browsable(false)]
        public vdLayout Last
        {
            get { 
                if(this.Count==0) return null;
                // Returns null on an empty collection instead of throwing for index -1.
                return this[Count-1];
                }
        }
        #endregion

        #region Count
        /// <summary>
        ///Returns an <see cref="int" /> that corresponds to the number of the  objects in the collection. 
        /// </summary>
        /// <value>Int</value>
        public int Count
        {
            get
            {
                return this.mList.Count;
            }
        }
        #endregion

        #endregion

        #region vdBaseObject Overrides
        #region InternalSetOwner
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // When the collection loses its owner, each layout's owner is cleared too; otherwise
            // every layout is owned by this collection itself, not by the new owner.
            vdBaseObject bk = (owner == null) ? null : this;
            foreach (vdBaseObject pr in this)
                pr.InternalSetOwner(bk);
        }
        #endregion
        #endregion

        #region vdCollection Methods

        #region Add Method

        #region InternalAddItem

        private bool InternalAddItem(vdLayout value, bool checkExist)
        {
            if (value == null) return false;

            // With checkExist set, an Id already present is reported to the duplicate handler and
            // nothing is added.
            if (checkExist && FindItem(value))
            {
                DublicateItemInCollection.Execute(value, this.Document);
                return false;
            }
            // A registered document can veto the add by returning false from RaiseOnAddItem; then
            // neither store changes.
            if (this.Document != null && this.IsDocumentRegister == true && this.Document.RaiseOnAddItem(value) == false) return false;
            // Dictionary.Add throws on a key already present, so this relies on the Id check above
            // when checkExist is true.
            mdictionary.Add(value.Id, value);
            return this.mList.AddItem(value);
        }

        #endregion

        #region AddItem (vdLayout)

        /// <summary>
        /// Add an vdLayout into the collection
        /// </summary>
        /// <param name="value">The vdLayout to add</param>
        /// <returns>Nothing</returns>
        public void AddItem(vdLayout value)
        {
            if (value == null) return;

            // A layout with the same name, compared without case, takes the place of the new one:
            // a deleted match is made live again, and the passed object is never added.
            vdLayout prnew = this.FindName(value.Name);
            if (prnew != null)
            {
                if (prnew.Deleted)
                {
                    prnew.Deleted = false;
                }

                return;
            }

            if (InternalAddItem(value, true) == false) return;
            value.InternalSetOwner(this);
            // The second argument is true when the collection is not registered with its document,
            // and the layout takes on that same state.
            value.SetDocument(this.Document, !this.IsDocumentRegister);
            if (this.Document != null)
                value.AddHistoryEx("Deleted", true);
            if (this.Document != null && this.IsDocumentRegister == true) this.Document.RaiseOnAfterAddItem(value);
        }

        #endregion
        #region Add
        /// <summary>
        ///Adds an item to the vdLayouts. 
        /// </summary>
        /// <param name="item">vdLayout to add</param>
        public void Add(object item)     
        {
            this.AddItem(item as vdLayout);
        }
        #endregion
        #endregion

        #region Remove Methods

        #region RemoveAll
        public void RemoveAll()
        {
            if (this.mList == null) return;
            foreach (vdLayout pr in this)
            {
                // Only layouts still owned by this collection are detached and have their handle
                // reset to 0; layouts owned elsewhere are only dropped from the lists.
                if (pr.Owner == this)
                {
                    pr.InternalSetOwner(null);
                    pr.Handle.InternalSetValue(0);
                    pr.UpdateActionControl(null);
                }
            }
            // Both stores are cleared after the loop, because the loop enumerates mList.
            mdictionary.Clear();
            mList.RemoveAll();
        }
        #endregion

        #region RemoveItem
        /// <summary>
        /// Removes an vdLayout from the collection.
        /// </summary>
        /// <param name="Object">vdLayout to remove</param>
        /// <returns>True is successed.</returns>
        public bool RemoveItem(vdLayout Object)
        {
            // Returns false for null or for a layout whose Id is not present, without touching
            // either store.
            if (FindItem(Object) == false) return false;
            mdictionary.Remove(Object.Id);
            bool rslt = mList.RemoveItem(Object);
            // Ownership is cleared only if the list really removed the object and this collection
            // still owns it.
            if (rslt && Object.Owner == this)
            {
                Object.InternalSetOwner(null);
                Object.UpdateActionControl(null);
            }
            return rslt;
        }
        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="Index">The zero based index of element to remove.</param>
        /// <returns></returns>
        public void RemoveAt(int Index)
        {
            // The message describes the valid range: Index must be at least 0 and less than Count.
            if (!mList.IsValidRemoveIndex(Index))
                throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdLayout item = this[Index];
            // The Id entry is removed before the list entry, so the item is read by index while it
            // is still in the list.
            mdictionary.Remove(item.Id);
            if (this[Index].Owner == this)
            {
                this[Index].InternalSetOwner(null);
                this[Index].UpdateActionControl(null);
            }
            mList.RemoveAt(Index);
        }
        #endregion

        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || ! mList.IsValidIndex(to)) 
                return false ;
            // The target index is used after the removal. With [A,B,C], Move(0,2) gives [B,C,A]
            // and Move(2,0) gives [C,A,B]. The dictionary is left as it is because the set of
            // layouts does not change.
            var m = this[from] ;
            mList.RemoveAt(from) ;
            mList.InsertAt(to , m) ;
            return true ;
        }
        #endregion

        #region Object Seek Methods

        #region ChangeOrder
        /// <summary>
        /// Change the zorder of  an vdLayout into the collection
        /// </summary>
        /// <param name="Object">vdLayout</param>
        /// <param name="ToBack">True to get the vdLayout to the back. False to get the vdLayout to the front</param>
        /// <returns>Nothing</returns>
        public void ChangeOrder(vdLayout Object, bool ToBack)
        {
            // The old position is recorded before the list is reordered, using 0 for the back and
            // Count-1 for the front as the new position.
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : (this.Count - 1),this);
            this.mList.ChangeOrder(Object, ToBack);
        }
        #endregion

        #region MakeIndexDictionary

        public void MakeIndexDictionary()
        {
            mList.MakeIndexDictionary();
        }

        #endregion

        #region ClearIndexDictionary
        public void ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }
        #endregion

        #region swap
        /// <summary>
        /// Swaps two vdLayout
        /// </summary>
        /// <param name="Object1">First vdLayout</param>
        /// <param name="Object2">Second vdLayout</param>
        /// <returns>true if succeeded</returns>
        public bool swap(vdLayout Object1, vdLayout Object2)
        {
            return mList.Swap(Object1, Object2);
        }
		#endregion

        #endregion

        #endregion


        #region vdSerializing members

        #region InsertAt

        /// <summary>
        /// Insert an vdLayout into the collection at the specified  position
        /// </summary>
        /// <param name="Index">Position</param>
        /// <param name="Object">vdLayout</param>
        /// <returns>Nothing</returns>
        public void InsertAt(int Index, vdLayout Object)
        {
            // Unlike RemoveAt, Index may equal Count, which appends at the end.
            if (!mList.IsValidInsertIndex(Index))
                throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");

            // A layout whose Id is already present is silently ignored. This path skips the name
            // check, the duplicate handler and the document add events that AddItem uses.
            if (this.FindItem(Object))
                return;
            this.mdictionary.Add(Object.Id, Object);
            this.mList.InsertAt(Index, Object);
            // The layout is given this collection as owner only while the collection itself has an
            // owner.
            if (this.Owner != null)
                Object.InternalSetOwner(this);
            Object.SetDocument(this.Document, !this.IsDocumentRegister);
        }


        #endregion

        #endregion


        #region vdCollection Methods
        #region Add
        /// <summary>
        ///Adds a new  item to the end of the collection. 
        /// </summary>
        /// <param name="Name">Name of the new item.If an item with the specified name already exist, the method returns the existing item.</param>
        /// <returns>vdLayout</returns>
		[DispId(1), ComVisible(true)]
        public vdLayout Add(String Name)
        {
            // Returns the existing layout for a name that matches without regard to case, even one
            // marked Deleted, and creates none in that case.
            vdLayout existingItem = this.FindName(Name);
            if (existingItem != null) return existingItem;
            vdLayout Layout = new vdLayout();
            Layout.Name = Name;
            this.AddItem(Layout);
            return Layout;
        }
        #endregion

        #region FindName

        #region vdLayout FindName (String Name)
        /// <summary>
        /// Find an vdLayout into the collection
        /// </summary>
        /// <param name="Name">Name of vdLayout</param>
        /// <returns>vdLayout</returns>
        public vdLayout FindName(String Name)
        {
            // Linear scan in list order that returns the first name matching without regard to
            // case, or null when none matches.
            foreach (vdLayout item in this)
                if (String.Compare(item.Name, Name, true) == 0)
                    return item;
            return null;
        }
        #endregion
        #endregion
        #endregion
      
        #region vdBaseObject Methods

        #region Serialize
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Deleted layouts are counted out first, so the "_Count" value matches the number of
            // "_Item" entries written after it.
            int val = 0;
            foreach (vdPrimary pr in this)
            {
                if (pr.Deleted) continue;
                val++;
            }
            serializer.Serialize(val, "_Count");
            foreach (vdPrimary pr in this)
            {
                if (pr.Deleted) continue;
                serializer.Serialize(pr, "_Item");
            }
        }
        #endregion

        #region DeSerialize
        public override bool DeSerialize(DeSerializer deserializer, String fieldname, object value)
        {
            // The base class gets the first chance at each field; only fields it does not handle
            // reach the item and list handlers.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            else if (fieldname == "_Item" && value != null)
            {
                // Each read item goes through AddItem, so a name already loaded makes it revive or
                // keep that layout instead of adding a second one.
                AddItem((vdLayout)value);
                return true;
            }
            // Any other field is handed to the list, which reports whether it used it.
            return mList.DeSerialize(deserializer, fieldname, value);
        }
        #endregion
        #endregion

        #region IvdObjectCollection Members
        public bool RemoveItem(object item)
        {
            // The as casts in these members turn an object of any other type into null, which
            // makes removal and lookup return false and the add do nothing.
            return RemoveItem(item as vdLayout);
        }

        public void AddItem(object value)
        {
            AddItem(value as vdLayout);
        }

        public bool FindItem(object item)
        {
            return FindItem(item as vdLayout);
        }

        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }

        /// <summary>
        /// Delegates to the list to find where the layout sits; a non-layout argument is passed on
        /// as null.
        /// </summary>
        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdLayout);
        }

        public void InsertAt(int index, object item)
        {
            InsertAt(index, item as vdLayout);
        }

        #endregion
        #region Dispose
        public override void Dispose()
        {
            base.Dispose();
            // RemoveAll runs only when no owner holds the collection, so an owned collection keeps
            // its layouts through Dispose.
            if (Owner == null)
                this.RemoveAll();
        }
        #endregion

        #region Disconnect
        internal void Disconect()
        {
            // The call order matters: items are detached first, then the owner is cleared, so the
            // Dispose that follows sees no owner and calls RemoveAll again on what are by then
            // empty stores.
            this.RemoveAll();
            this.InternalSetOwner(null);
            this.Dispose();
        }
        #endregion

        #region Sort
        /// <summary>
        /// Sorts the objects in this collection.
        /// </summary>
        /// <param name="comparer"> The <see cref="T: IComparer" /> implementation to use when comparing elements or null to use <see cref="P: Default" />. </param>
        /// <remarks>This method uses the Array.Sort method to sort the elements.</remarks>
        public void Sort(System.Collections.Generic.IComparer<vdLayout> comparer) { this.mList.Sort(comparer); }
        #endregion
	}
    #endregion

}
