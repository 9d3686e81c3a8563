/*
 * Keeps the named selections of a document in an ordered array. Add looks a name up
 * case-insensitively through FindName and creates and appends a selection only when none matches,
 * so names added through Add stay unique. AddItem and InsertAt store whatever they are given.
 * getUniqueTableName uses FindName to build a free name.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// The named selections of a document.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdSelections))]
    [Guid("3B7D2E61-0C4A-4F8E-A1D9-6E2B5C8F7A13")]
    public class vdSelections : vdBaseObject, IvdSelections, IEnumerable
    {
        /// <summary>
        /// The order of this array is the order seen through the integer indexer, Last and
        /// enumeration.
        /// </summary>
        vdArray<vdSelection> mItems = new vdArray<vdSelection>();

        public vdSelections()
        {
        }

        /// <summary>A new selection named Name, added to the collection; the one of that name when there is one.</summary>
        public vdSelection Add(string Name)
        {
            // An existing selection named Name in any letter case is returned as is, so
            // Add("Walls") followed by Add("WALLS") gives the same object.
            vdSelection sel = FindName(Name);
            if (sel != null) return sel;
            sel = new vdSelection(Name);
            AddItem(sel);
            return sel;
        }

        public void AddItem(vdSelection value)
        {
            if (value == null) return;
            // The selection is bound to this collection's document before it is stored; with no
            // document it is stored unbound.
            if (Document != null) value.SetUnRegisterDocument(Document);
            mItems.AddItem(value);
        }

        public void ChangeOrder(vdSelection Object, bool ToBack) { mItems.ChangeOrder(Object, ToBack); }
        public bool swap(vdSelection Object1, vdSelection Object2) { return mItems.Swap(Object1, Object2); }
        public int Count { get { return mItems.Count; } }
        public bool FindItem(vdSelection item) { return mItems.GetObjectRealPosition(item) >= 0; }

        /// <summary>The selection named Name, not case sensitive; null when there is none.</summary>
        public vdSelection FindName(string Name)
        {
            // Linear search; when names repeat, the earliest in array order wins.
            foreach (vdSelection sel in mItems)
                if (string.Compare(sel.Name, Name, StringComparison.OrdinalIgnoreCase) == 0) return sel;
            return null;
        }

        public void InsertAt(int Index, vdSelection Object) { mItems.InsertAt(Index, Object); }
        public void RemoveAll() { mItems.RemoveAll(); }
        public void RemoveAt(int Index) { mItems.RemoveAt(Index); }
        public bool RemoveItem(vdSelection Object) { return mItems.RemoveItem(Object); }
        public vdSelection this[int index] { get { return mItems[index]; } }
        public vdSelection this[string name] { get { return FindName(name); } }
        public vdSelection Last { get { return mItems.Count == 0 ? null : mItems[mItems.Count - 1]; } }
        public IEnumerator GetEnumerator() { return mItems.GetEnumerator(); }

        /// <summary>prefix followed by the first number no selection is named with.</summary>
        public string getUniqueTableName(string prefix)
        {
            // Counts up from 0: with prefix "Sel" and a selection named "Sel0" already present,
            // "Sel0" is rejected and "Sel1" is returned.
            for (int i = 0; ; i++)
            {
                string name = prefix + i.ToString();
                if (FindName(name) == null) return name;
            }
        }
    }
}
