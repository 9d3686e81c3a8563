/*
 * Keeps an ordered list of vdPrimary objects with no duplicates. The vdArray gives the order and
 * index access, and the HashSet answers membership without scanning. Every add and remove updates
 * both, so the two always hold the same objects. The list never sets an owner or document on what
 * it holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// A plain list of vdPrimary objects (tables and figures) that does not own them.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8F3B6D27-1E4A-4C95-B0D8-7A2E5C9F1B63"), ComDefaultInterface(typeof(IvdPrimariesList))]
    public class vdPrimariesList : IvdPrimariesList
    {
        vdArray<vdPrimary> mList = new vdArray<vdPrimary>();
        /// <summary>
        /// Mirrors mList exactly; any change to one must be made to the other, or FindItem and the
        /// duplicate checks go wrong.
        /// </summary>
        HashSet<vdPrimary> mSet = new HashSet<vdPrimary>();

        public vdPrimariesList()
        {
        }

        public int Count
        {
            get { return mList.Count; }
        }
        public vdPrimary this[int index]
        {
            get { return mList[index]; }
        }
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
        /// <summary>Adds the object once; an object already in the list is not added again.</summary>
        public void AddItem(vdPrimary value)
        {
            // Nulls and objects already present are ignored without error.
            if (value == null || mSet.Contains(value)) return;
            mSet.Add(value);
            mList.AddItem(value);
        }
        /// <summary>Adds the object when it is a vdPrimary.</summary>
        public void AddItem(object value)
        {
            // An object that is not a vdPrimary becomes null and is ignored.
            AddItem(value as vdPrimary);
        }
        public bool FindItem(vdPrimary item)
        {
            return item != null && mSet.Contains(item);
        }
        public void InsertAt(int Index, vdPrimary Object)
        {
            // Duplicates are rejected before the index is checked, so a duplicate with a bad index
            // returns quietly instead of throwing.
            if (Object == null || mSet.Contains(Object)) return;
            if (!mList.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            mSet.Add(Object);
            mList.InsertAt(Index, Object);
        }
        public bool RemoveItem(vdPrimary Object)
        {
            // An object not in the set returns false without touching the list.
            if (Object == null || !mSet.Remove(Object)) return false;
            return mList.RemoveItem(Object);
        }
        public void RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            // The item is read before removal so the set loses the same object the list does.
            mSet.Remove(mList[Index]);
            mList.RemoveAt(Index);
        }
        public void RemoveAll()
        {
            mSet.Clear();
            mList.RemoveAll();
        }
        public void ChangeOrder(vdPrimary Object, bool ToBack)
        {
            // Reordering keeps the same members, so the set is left as it is.
            mList.ChangeOrder(Object, ToBack);
        }
        public bool swap(vdPrimary Object1, vdPrimary Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        public override string ToString()
        {
            return Count.ToString() + " Items";
        }
    }
}
