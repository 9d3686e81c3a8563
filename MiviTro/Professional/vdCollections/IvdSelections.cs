using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a COM-visible contract, so member order and signatures must stay as published.
    /// </summary>
    [ComVisible(true),
    Guid("36613E9A-B320-49E8-8CE8-866D30588AB9")]
    public interface IvdSelections : IvdBaseObject,IBaseObject,IEnumerable
    {
        // Methods
        /// <summary>
        /// Creates a Selection collection object and adds into the collection.
        /// </summary>
        vdSelection Add(string Name);
        /// <summary>
        /// Adds an existing selection. Add(string) is the overload that creates one from a name.
        /// </summary>
        void AddItem(vdSelection value);
        void ChangeOrder(vdSelection Object, bool ToBack);
        /// <summary>
        /// Returns a bool so callers can tell whether the exchange of the two selections took
        /// place.
        /// </summary>
        bool swap(vdSelection Object1, vdSelection Object2);
        /// <summary>
        /// Selections count in the collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Tests for the given instance, while FindName looks a selection up by its name.
        /// </summary>
        bool FindItem(vdSelection item);
        /// <summary>
        /// Find an object which has the same 
        /// name with the given string in selections collection. 
        /// Comparison does not case sensitive.
        /// </summary>
        vdSelection FindName(string Name);
        /// <summary>
        /// Index is a position in the same order that the indexer reads.
        /// </summary>
        void InsertAt(int Index, vdSelection Object);
        /// <summary>
        /// Deletes all items form the collection.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// RemoveAt works by position. RemoveItem works by instance and reports through its bool
        /// result.
        /// </summary>
        void RemoveAt(int Index);
        /// <summary>
        /// Deletes the vdSelection form the collection.
        /// </summary>
        bool RemoveItem(vdSelection Object);

        // Properties
        vdSelection this[int index] {get;}
        /// <summary>
        /// prefix is the start of the generated name.
        /// </summary>
        string getUniqueTableName(string prefix);
        /// <summary>
        /// the last addition in the list
        /// </summary>
        vdSelection Last { get; }

    }
}
