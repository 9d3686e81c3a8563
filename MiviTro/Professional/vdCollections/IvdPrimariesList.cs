/*
 * Declares a COM-visible, enumerable contract for an ordered vdPrimary list with insertion,
 * removal, reordering and lookup.
 */
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdCollections
{
    [ComVisible(true),
    Guid("31AB088D-0CD7-42BF-B1EB-B27B273C1978")]
    public interface IvdPrimariesList : IEnumerable
    {
        // Methods
        void AddItem(vdPrimary value);
        void ChangeOrder(vdPrimary Object, bool ToBack);
        bool swap(vdPrimary Object1, vdPrimary Object2);
        int Count { get; }
        bool FindItem(vdPrimary item);
        void InsertAt(int Index, vdPrimary Object);
        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdPrimary Object);
        /// <summary>
        /// The indexer has only a getter, so through this interface items change position only via
        /// InsertAt, RemoveAt, ChangeOrder or swap.
        /// </summary>
        vdPrimary this[int index]{get;}
        string ToString();
    }
}
