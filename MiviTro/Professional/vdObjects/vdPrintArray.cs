/*
 * Keeps vdPrint objects in a list in the order they are added, by Add or by the array constructor.
 * Null is refused and duplicates are kept, and the indexer and enumerator read the list directly.
 */
using System.Collections;
using System.Collections.Generic;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>A list of printers (the pages of a multi page export).</summary>
    public class vdPrintArray : IvdPrintArray, IEnumerable
    {
        List<vdPrint> mList = new List<vdPrint>();

        public vdPrintArray() { }

        public vdPrintArray(vdPrint[] printers)
        {
            if (printers != null) foreach (vdPrint p in printers) Add(p);
        }

        public int Count { get { return mList.Count; } }

        public bool Add(vdPrint _printer)
        {
            // Null is refused with false, so every entry is a printer; the same printer may be
            // added twice.
            if (_printer == null) return false;
            mList.Add(_printer);
            return true;
        }

        /// <summary>
        /// Throws for an index outside 0 to Count - 1.
        /// </summary>
        public vdPrint this[int index] { get { return mList[index]; } }

        public void RemoveAll()
        {
            mList.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
    }
}
