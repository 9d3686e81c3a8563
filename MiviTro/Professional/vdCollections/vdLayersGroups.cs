/*
 * Keeps an ordered, document-aware collection of vdLayersGroup objects. mList holds their order,
 * and two tables index the same objects by Name and by Id. Every membership change goes through
 * AddItem, RemoveItem, RemoveAll or DictRename, which keep the list and both tables in step.
 * Adding can be vetoed by the document, and after an accepted addition the group's owner and
 * document are set. Ownership and document changes on the collection cascade to each group,
 * RemoveLayer reaches into every group at once, and serialization writes and reloads only groups
 * not marked Deleted.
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
    [ComDefaultInterface(typeof(MiviTro.Professional.vdCollections.IvdLayersGroups))]
    [Guid("60E5D2DC-8071-4eae-8BE6-7F619B31D702")]


    public class vdLayersGroups : vdBaseObject, System.Collections.IEnumerable, IvdLayersGroups 
    {
        //====================================================================================
        private vdArray<vdLayersGroup> mList=new vdArray<vdLayersGroup>();
        /// <summary>
        /// Name lookup table keyed by group Name; vdStringEqualityComparer decides which names
        /// count as equal.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> mdictionary = new System.Collections.Generic.Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// Id lookup table; FindItem answers membership from it alone.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, object> mdictionaryid = new System.Collections.Generic.Dictionary<int, object>();

        //====================================================================================
        public vdLayersGroups()
        {

        }


        //====================================================================================
        public override void Dispose()
        {
            base.Dispose();

            // An owned collection keeps its groups when disposed; RemoveAll runs only once the
            // owner is null.
            if(this.Owner!=null)
                return;

            this.RemoveAll();
        }

        /// <summary>
        /// Only the name key moves, because the Id stays the same; Dictionary.Add throws
        /// ArgumentException if newName is already a key.
        /// </summary>
        internal void DictRename(vdLayersGroup obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }

        private void DictAdd(vdLayersGroup obj)
        {
            // Dictionary.Add throws on an existing key, so AddItem checks both name and Id before
            // calling this.
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }

        private void DictRemove(vdLayersGroup obj)
        {
            mdictionary.Remove(obj.Name);
            mdictionaryid.Remove(obj.Id);
        }

        private void DictClear()
        {
            mdictionary.Clear();
            mdictionaryid.Clear();

        }

        //====================================================================================
        public void AddItem(vdLayersGroup value)
        {
            if (value == null) return;

            if (this.FindItem(value))
                return;

            // Checking the Id first and then the Name makes a second group with an existing name a
            // silent no-op.
            if (this.FindName(value.Name) != null)
                return;


            // A false result from RaiseOnAddItem stops the addition before any table, list or
            // owner is touched.
            if (this.Document != null && IsDocumentRegister)
                if (!this.Document.RaiseOnAddItem(value)) return;

            DictAdd(value);

            mList.AddItem(value);
            value.InternalSetOwner(this);
            // The group's registration flag is the inverse of IsDocumentRegister, matching the
            // collection's own state.
            value.SetDocument(this.Document,!IsDocumentRegister);

            if (this.Document != null)
                value.AddHistoryEx("Deleted", true);

            // The after-add event fires only after the group is in both tables and the list, with
            // owner and document set.
            if (this.Document != null && IsDocumentRegister)
                this.Document.RaiseOnAfterAddItem(value);
        }

        //====================================================================================

        public void Add(object item)
        {
            // Non-group arguments become null through the as cast, and AddItem ignores null.
            this.AddItem(item as vdLayersGroup);
        }

        //---------------------------------------------------------------------------
        public vdLayersGroup Add(string Name)
        {
            //add by string
            vdLayersGroup x = FindName(Name);
            // Reuses an existing group of that name; otherwise it builds one bound to this
            // collection's Document and adds it, and the result is returned even if the add was
            // vetoed.
            if (x != null) return x;
            x = new vdLayersGroup(this.Document, Name);
            this.AddItem(x);
            return x;
        }
        //====================================================================================

        public vdLayersGroup FindName(string Name)
        {

            // Gives null when the name is missing or the stored value is not a vdLayersGroup; a
            // null Name throws ArgumentNullException.
            if (mdictionary.ContainsKey(Name))
            {
                return mdictionary[Name] as vdLayersGroup;
            }
            return null;
            
        }

        public bool FindItem(vdLayersGroup item)
        {
            if (item == null) return false;

            // Membership is by Id, not by reference.
            return mdictionaryid.ContainsKey(item.Id);
        }


        //====================================================================================
        public void RemoveAll()
        {
            if (this.mList == null) return;

            // Groups owned elsewhere are left untouched and only dropped from this list; owned
            // ones are emptied and detached first.
            foreach (vdLayersGroup obj in this)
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
        public bool RemoveItem(vdLayersGroup Object)
        {
            if (!this.FindItem(Object)) return false;

            DictRemove(Object);
            bool r= this.mList.RemoveItem(Object);
            // Owner links are cleared only when the list removal succeeded and this collection was
            // the owner.
            if (r && Object.Owner == this)
            {
                Object.InternalSetOwner(null);
                Object.GroupOwner = null;
            }
            return r;
        }

        /// <summary>
        /// Calls RemoveItem for the layer on every group in list order, so a layer in several
        /// groups leaves all of them.
        /// </summary>
        public void RemoveLayer(vdLayer layer)
        {
            foreach (vdLayersGroup grp in this)
            {
                grp.RemoveItem(layer);
            }
        }
        /// <summary>
        /// Returns prefix + " " + n for the first n from 1 whose name is unused, for example "Group
        /// 3" when "Group 1" and "Group 2" exist. An empty prefix uses n + "_" + one GUID fixed
        /// before the loop.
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
            int c=0;
            // Counts only groups that are visible on forms and not marked Deleted, so the text can
            // be lower than Count.
            foreach (vdLayersGroup ltype in this)
                if (ltype.VisibleOnForms && !ltype.Deleted)
                    c++;
            return c.ToString() + " Items";
        }
        //====================================================================================
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);

            // Groups follow the collection: attached to this collection when it gets an owner,
            // detached when its owner becomes null.
            vdBaseObject ownerObject=(owner == null) ? null: this;
            foreach (vdBaseObject obj in this)
                obj.InternalSetOwner(ownerObject);
        }

        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);

            // Each group receives the same document and flag; the method always returns true.
            foreach (vdLayersGroup obj in this)
                obj.SetDocument(document, isDocumentUnregister);
            return true;
        }

        //--Properties----------------------------------------------------------------------------
        [System.ComponentModel.Browsable(false)]
        public int Count { get { return this.mList.Count; } }


        /// <summary>
        /// Returns mList itself, so changes made through it reorder the indexer and the
        /// enumeration.
        /// </summary>
        public IListPosition ListPosition
        {
            get
            {
                return mList;
            }
        }
        //---------------------------------------------------------------------------

        public vdLayersGroup this[int index]
        {
            get
            {
                return mList[index];
            }
        }
        //---------------------------------------------------------------------------
        public void ChangeOrder(vdLayersGroup Object, bool ToBack)
        {
            // Reordering touches only mList; the lookup tables have no order to update.
            this.mList.ChangeOrder(Object, ToBack);
        }
        //---------------------------------------------------------------------------
        public bool swap(vdLayersGroup Object1, vdLayersGroup Object2)
        {
            return this.mList.Swap(Object1, Object2);
        }
        //--Enumerator-----------------------------------------------------------------
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        /// <summary>
        /// Updates each group, then clears the owner so that the following Dispose passes its owner
        /// check and runs RemoveAll.
        /// </summary>
        internal void Disconect()
        {
            foreach (vdLayersGroup ent in this)
                ent.Update();
            this.InternalSetOwner(null);
            this.Dispose();
        }
        //--Save-Load-----------------------------------------------------------------
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);

            int cnt = 0;
            foreach (vdPrimary prm in this)
            {
                if (!prm.Deleted)
                    cnt++;
            }
            // The written count includes only non-deleted groups, so it matches the number of
            // "_Item" entries written next.
            serializer.Serialize(cnt, "_Count");
            foreach (vdPrimary prm in this)
                if (!prm.Deleted)
                    serializer.Serialize(prm, "_Item");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;

            // Each loaded group is added through AddItem, with its duplicate checks and document
            // veto. Other fields, and a null "_Item", go to mList.DeSerialize, whose result is
            // returned.
            if (fieldname == "_Item" && value != null)
            {
                this.AddItem((vdLayersGroup)value);
            }
            else
                return this.mList.DeSerialize(deserializer, fieldname, value); ;


            return true;
        }
    }
}
