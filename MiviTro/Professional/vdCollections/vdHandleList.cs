/*
 * Keeps an ordered set of handles with no nulls and no duplicates. A list holds the order, and a
 * dictionary maps each handle to its list index so Contains is a key lookup. Any change that
 * shifts positions (removal, insertion or reordering) rewrites the stored indices of the shifted
 * tail, so both structures must always change together. Serialization writes only handles that are
 * not marked deleted, and reading back re-adds each one through AddItem.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdCollections
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4D08B021-C1F5-408a-950A-1D23F28FDAF9")]
    [ComDefaultInterface(typeof(IvdHandleList))]
    public sealed class vdHandleList : vdBaseObject, System.Collections.IEnumerable, IvdHandleList
    {
        /// <summary>
        /// Maps each handle to its current index in mList. It must match mList after every insert
        /// and removal, because RemoveItem uses it to find the position to delete.
        /// </summary>
        Dictionary<IVDHandle, int> mdictionary = new Dictionary<IVDHandle, int>();
        vdArray<IVDHandle> mList = new vdArray<IVDHandle>();

        public vdHandleList()
            : base()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            // A list that still has an owner is left as it is on disposal. Only a list with no
            // owner empties itself.
            if (Owner != null)
                return;
            this.RemoveAll();
        }

        public override string ToString()
        {
            return Count.ToString() + " Items";
        }

        public int Count { get { return mList.Count; } }

        public IVDHandle this[int index] { get { return mList[index]; } }

        public bool Contains(IVDHandle item)
        {
            if (Count == 0)
                return false;
            if (item == null)
                return false;

            return mdictionary.ContainsKey(item);
        }

        /// <summary>
        /// A handle that is already present returns true, so a duplicate is neither added nor
        /// treated as a failure. The new index is Count taken before the list grows: for example,
        /// the third handle added gets index 2.
        /// </summary>
        bool InternalAddItem(IVDHandle value)
        {
            if (value == null)
                return false;
            if (Contains(value))
                return true;

            mdictionary.Add(value, Count);
            mList.AddItem(value);

            return true;
        }

        public void AddItem(IVDHandle value)
        {
            InternalAddItem(value);
        }

        public void AddSelection(vdSelection set)
        {
            foreach (IVDHandle item in set)
                AddItem(item);
        }


        public void RemoveAll()
        {
            mList.RemoveAll();
            mdictionary.Clear();
        }

        public bool RemoveItem(IVDHandle Object)
        {
            if (!Contains(Object))
                return false;

            int index = mdictionary[Object];
            mList.RemoveAt(index);
            mdictionary.Remove(Object);
            // Items after the removed one shift down by one, so their stored indices are
            // rewritten. Removing A from [A,B,C] leaves B mapped to 0 and C mapped to 1.
            for (int i = index; i < mList.Count; i++)
                mdictionary[mList[i]] = i;

            return true;
        }

        public IVDHandle RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            IVDHandle item = this[Index];
            RemoveItem(item);
            return item;
        }

        public void InsertAt(int Index, IVDHandle Object)
        {
            if (!mList.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");

            if (Contains(Object))
                return;

            mList.InsertAt(Index, Object);
            mdictionary.Add(Object, Index);
            // Inserting X at 1 into [A,B,C] gives [A,X,B,C]. B and C move to positions 2 and 3 and
            // are re-indexed here.
            for (int i = Index + 1; i < mList.Count; i++)
                mdictionary[mList[i]] = i;
        }

        /// Changes the order of the Object in the collection
        /// Object to have its order changed
        /// true to back, false to foreward
        public void ChangeOrder(IVDHandle Object, bool ToBack)
        {
            if (!Contains(Object))
                return;

            int index = mdictionary[Object];
            // The handle is removed first, so Count is then one smaller and InsertAt(Count)
            // appends it at the end. ToBack moves it to index 0. For example, moving A with ToBack
            // false in [A,B,C] gives [B,C,A].
            this.RemoveAt(index);

            if (ToBack)
                this.InsertAt(0, Object);
            else
                this.InsertAt(this.Count, Object);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Live handles are counted first because _Count is written ahead of the items. Both
            // loops apply the same deleted test, so the count matches the number of _Item entries.
            int count = 0;
            foreach (IVDHandle item in this)
            {
                IvdDeleted ipr = item as IvdDeleted;
                if (ipr == null || ipr.Deleted == false)
                    count++;
            }
            serializer.Serialize(count, "_Count");
            foreach (IVDHandle item in this)
            {
                IvdDeleted idel = item as IvdDeleted;
                if (idel == null || idel.Deleted == false)
                    serializer.Serialize(item, "_Item");
            }
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            switch (fieldname)
            {
                case "_Item":
                    if (value is IVDHandle)
                        this.AddItem((IVDHandle)value);
                    return true;
                default:
                    // Fields that this class does not handle are passed to the list's own
                    // deserialization.
                    return  mList.DeSerialize(deserializer, fieldname, value);                  
            }
        }

    } 
}
