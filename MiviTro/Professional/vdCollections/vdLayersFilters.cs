/*
 * Keeps an ordered, document-aware collection of vdLayersFilter objects in three structures at
 * once. mList gives order and index access, mdictionary finds a filter by FilterName, and
 * mdictionaryid finds it by Id. AddItem, RemoveItem, RemoveAll and DictRename are the paths that
 * change membership, and each updates the list and the dictionaries together so lookups and
 * enumeration agree. Adding asks the document for permission, then sets the filter's owner and
 * document, and later owner or document changes on the collection are pushed down to every filter.
 * Saving writes only filters not marked Deleted, and loading re-adds them through AddItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using System.Runtime.InteropServices;


namespace MiviTro.Professional.vdCollections
{
    //====================================================================================
    [MiviTro.Serialize.GlobalizedCategory("Collections")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MiviTro.Professional.vdCollections.IvdLayersFilters))]
    [Guid("1D047B42-484C-407a-85EA-E1E9B7B12877")]


    public class vdLayersFilters:vdBaseObject, System.Collections.IEnumerable, IvdLayersFilters 
    {
        /// <summary>
        /// Rekeys the filter in the name table only, because its Id key does not change.
        /// Dictionary.Add throws ArgumentException if newName is already a key.
        /// </summary>
        internal void DictRename(vdLayersFilter obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }

        private void DictAdd(vdLayersFilter obj)
        {
            mdictionary.Add(obj.FilterName, obj);
            mdictionaryid.Add(obj.Id, obj);
        }

        private void DictRemove(vdLayersFilter obj)
        {
            mdictionary.Remove(obj.FilterName);
            mdictionaryid.Remove(obj.Id);
        }

        private void DictClear()
        {
            mdictionary.Clear();
            mdictionaryid.Clear();

        }

        //====================================================================================
        private vdArray<vdLayersFilter> mList=new vdArray<vdLayersFilter>();
        /// <summary>
        /// Name lookup table; whether two names count as the same key is decided by
        /// vdStringEqualityComparer, not by the default string comparison.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> mdictionary = new System.Collections.Generic.Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// Id lookup table that FindItem uses to decide membership.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, object> mdictionaryid = new System.Collections.Generic.Dictionary<int, object>();

        

        //====================================================================================
        public vdLayersFilters()
        {

        }


        //====================================================================================
        public override void Dispose()
        {
            base.Dispose();

            // While the collection still has an owner, disposing leaves its filters in place; only
            // an unowned collection goes on to RemoveAll.
            if(this.Owner!=null)
                return;

            this.RemoveAll();
        }

        //====================================================================================
        public void AddItem(vdLayersFilter value)
        {
            // A null value, an Id already present or a name already used are each ignored
            // silently, so the same filter is never added twice.
            if (value == null) return;

            if (this.FindItem(value))
                return;

            if (this.FindName(value.FilterName) != null)
                return;


            // The document can veto the addition, and when RaiseOnAddItem returns false nothing
            // has been changed yet.
            if (this.Document != null && IsDocumentRegister)
                if (!this.Document.RaiseOnAddItem(value)) return;

            DictAdd(value);

            mList.AddItem(value);
            value.InternalSetOwner(this);
            // The second argument is the inverse of this collection's registration flag, so the
            // filter gets the same registration state as its collection.
            value.SetDocument(this.Document,!IsDocumentRegister);

            if (this.Document != null)
                value.AddHistoryEx("Deleted", true);

            if (this.Document != null && IsDocumentRegister)
                this.Document.RaiseOnAfterAddItem(value);
        }

        //====================================================================================

        public void Add(object item)
        {
            // Anything that is not a vdLayersFilter becomes null through the as cast, and AddItem
            // then ignores it.
            this.AddItem(item as vdLayersFilter);
        }

        //---------------------------------------------------------------------------
        public vdLayersFilter Add(string Name)
        {
            //add by string
            vdLayersFilter x = FindName(Name);
            // An existing filter with this name is returned as is, so repeated calls with one name
            // yield one object.
            if (x != null) return x;
            x = new vdLayersFilter(Name);
            // If the document vetoes the addition, the new filter is still returned but is not a
            // member.
            this.AddItem(x);
            return x;
        }
        //====================================================================================

        public vdLayersFilter FindName(string Name)
        {
            // Returns null when the name is absent or the stored value is not a vdLayersFilter; a
            // null Name makes the dictionary throw ArgumentNullException.
            if (mdictionary.ContainsKey(Name))
            {
                return mdictionary[Name] as vdLayersFilter;
            }

            return null;
            
        }

        public bool FindItem(vdLayersFilter item)
        {
            if (item == null) return false;

            // Membership is by Id, so a different object carrying a member's Id counts as found.
            return mdictionaryid.ContainsKey(item.Id);
        }


        //====================================================================================
        public void RemoveAll()
        {
            if (this.mList == null) return;
            // Only filters this collection owns are emptied and detached; filters owned elsewhere
            // are simply dropped from the list.
            foreach (vdLayersFilter obj in this)
                if (obj.Owner == this)
                {
                    obj.RemoveAll();
                    obj.InternalSetOwner(null);
                    obj.GroupOwner = null;
                }

            DictClear();

            this.mList.RemoveAll();
        }


        //====================================================================================
        public bool RemoveItem(vdLayersFilter Object)
        {
            if (!this.FindItem(Object)) return false;

            DictRemove(Object);
           
            bool r= this.mList.RemoveItem(Object);
            // Owner and GroupOwner are cleared only when the list really removed the filter and
            // this collection owned it.
            if (r && Object.Owner == this)
            {
                Object.InternalSetOwner(null);
                Object.GroupOwner = null;
            }
            return r;
        }
        /// <summary>
        /// Builds a name not yet used in the collection by appending a counter. With prefix
        /// "Filter" and "Filter 1" taken, the loop tries "Filter 1" and then returns "Filter 2". An
        /// empty prefix gives "1_" plus a GUID; the GUID is made once before the loop, so only the
        /// counter changes between tries.
        /// </summary>
        public string getUniqueTableName(string prefix)
        {
            String guid = System.Guid.NewGuid().ToString();
            int counter = 0;
            string ret;
            do
            {
                counter++;
                if (prefix == "")
                    ret = prefix + counter.ToString() + "_" + guid;
                else
                    ret = prefix + " " + counter.ToString();

            } while (this.FindName(ret) != null);
            return ret;
        }
        public override string ToString()
        {
            int c = 0;
            foreach (vdLayersFilter ltype in this)
                if (!ltype.Deleted)
                    c++;
            return c.ToString() + " Items";
        }
        //====================================================================================
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);

            // Filters get this collection as owner when it is attached, and null when it is
            // detached, so detaching the collection detaches every filter too.
            vdBaseObject ownerObject=(owner == null) ? null: this;
            foreach (vdBaseObject obj in this)
                obj.InternalSetOwner(ownerObject);
        }

        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);

            foreach (vdLayersFilter obj in this)
                obj.SetDocument(document, isDocumentUnregister);
            return true;
        }

        /// <summary>
        /// Each filter is updated first, and the owner is cleared before Dispose so that Dispose
        /// passes its owner check and reaches RemoveAll.
        /// </summary>
        internal void Disconect()
        {
            foreach (vdLayersFilter ent in this)
                ent.Update();
            this.InternalSetOwner(null);
            this.Dispose();
        }
        //--Properties----------------------------------------------------------------------------
        [System.ComponentModel.Browsable(false)]
        public int Count { get { return this.mList.Count; } }


        /// <summary>
        /// Returns mList itself, so reordering through it changes the order seen by the indexer and
        /// the enumerator.
        /// </summary>
        public IListPosition ListPosition
        {
            get
            {
                return mList;
            }
        }
        //---------------------------------------------------------------------------

        public vdLayersFilter this[int index]
        {
            get
            {
                return mList[index];
            }
        }
        //---------------------------------------------------------------------------
        public void ChangeOrder(vdLayersFilter Object, bool ToBack)
        {
            // Only the list order changes; the name and Id tables hold no order and need no
            // update.
            this.mList.ChangeOrder(Object, ToBack);
        }
        //---------------------------------------------------------------------------
        public bool swap(vdLayersFilter Object1, vdLayersFilter Object2)
        {
            return this.mList.Swap(Object1, Object2);
        }
        //--Enumerator-----------------------------------------------------------------
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
        //--Save-Load-----------------------------------------------------------------
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);

            // The count written first covers only non-deleted filters, so it equals the number of
            // "_Item" entries that follow.
            int cnt = 0;
            foreach (vdPrimary prm in this)
            {
                if (!prm.Deleted)
                    cnt++;
            }
            serializer.Serialize(cnt, "_Count");
            foreach (vdPrimary prm in this)
                if (!prm.Deleted)
                    serializer.Serialize(prm, "_Item");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;

            // Loaded filters go through AddItem, so duplicates by Id or name are dropped and the
            // document may veto them. A null "_Item" and every other field, "_Count" included, are
            // passed to mList.DeSerialize, whose result is returned.
            if (fieldname == "_Item" && value != null)
            {
                this.AddItem((vdLayersFilter)value);
            }
            else
                return this.mList.DeSerialize(deserializer, fieldname, value); ;


            return true;
        }
    }
}
