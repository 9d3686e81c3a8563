using System;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Specifies a collection of "LayersFilter"
    /// </summary>
    [Guid("97681657-AEF5-4fc6-936F-32906DD985A1"), ComVisible(true)]
    public interface IvdLayersFilters
    {
        /// <summary>
        /// Adds an existing filter. Add(Name) creates a new one instead.
        /// </summary>
        void AddItem(vdLayersFilter value);
        /// <summary>
        /// Adds new default object to the collection.
        /// </summary>
        /// <param name="Name">The name of new object to be added</param>
        /// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdLayersFilter"/></returns>
        vdLayersFilter Add(string Name);
        /// <summary>
        /// Returns the filter with the given name.
        /// </summary>
        vdLayersFilter FindName(string Name);
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdLayersFilter item);
        /// <summary>
        /// Clear all items from list.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Removes a specified object from collection.
        /// </summary>
        bool RemoveItem(vdLayersFilter Object);
        /// <summary>
        /// Builds a filter name from prefix that no current filter uses.
        /// </summary>
        string getUniqueTableName(string prefix);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Gets the filter at the given zero-based index.
        /// </summary>
        vdLayersFilter this[int index] { get; }

    }
}
