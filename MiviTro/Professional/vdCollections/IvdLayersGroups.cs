using System;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection of "LayersGroup"
    /// </summary>
    [Guid("EC086B1F-6849-424a-BA88-FD4444B835C0"), ComVisible(true)]
    public interface IvdLayersGroups
    {
        /// <summary>
        /// Adds an existing layer group. Add(Name) creates a new one instead.
        /// </summary>
        void AddItem(vdLayersGroup value);
        /// <summary>
        /// Adds new default object to the collection.
        /// </summary>
        /// <param name="Name">The name of new object to be added</param>
        /// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdLayersGroup"/></returns>
        vdLayersGroup Add(string Name);
        /// <summary>
        /// Returns the layer group with the given name.
        /// </summary>
        vdLayersGroup FindName(string Name);
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdLayersGroup item);
        /// <summary>
        /// Clear all items from list.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Removes a specified object from collection.
        /// </summary>
        bool RemoveItem(vdLayersGroup Object);
        /// <summary>
        /// Builds a group name from prefix that no current group uses.
        /// </summary>
        string getUniqueTableName(string prefix);

        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Gets the layer group at the given zero-based index.
        /// </summary>
        vdLayersGroup this[int index] { get; }
    }
}
