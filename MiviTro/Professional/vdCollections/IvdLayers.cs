using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection "Layer "
    /// </summary>
    [Guid("238C114F-43A4-4709-A7A2-DA35A778FF55"), ComVisible(true)]
    public interface IvdLayers : IvdBaseObject, IBaseObject, IEnumerable
	{
		/// <summary>
		/// Adds new default object to the collection.
		/// </summary>
		/// <param name="Name">The name of new object to be added</param>
		/// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdLayer"/></returns>
		vdLayer Add(string Name);
        /// <summary>
        /// Adds an existing layer. Add(Name) creates a new default one instead.
        /// </summary>
        void AddItem(vdLayer value);
        /// <summary>
        /// Bring to front or send to back a specified layer.
        /// </summary>
        void ChangeOrder(vdLayer Object, bool ToBack);
        /// <summary>
        /// Swaps a specified layer with another.
        /// </summary>
        bool swap(vdLayer Object1, vdLayer Object2);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Makes sure the default layers are present.
        /// </summary>
        void EnsureDefaults();
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdLayer item);
        /// <summary>
        /// Returns the layer with the given name.
        /// </summary>
        vdLayer FindName(string Name);
        /// <summary>
        /// Creates the default layers for the document.
        /// </summary>
        void InitDefaults(vdDocument document);
        /// <summary>
        /// Inserts the layer at the given zero-based index.
        /// </summary>
        void InsertAt(int Index, vdLayer Object);
        /// <summary>
        /// The method removes the unusable objects from the table (not in use)
        /// </summary>
        /// <returns>It returns the number of the removed objects</returns>
        int Purge();
        /// <summary>
        /// Clear all items from list.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        void RemoveAt(int Index);
        /// <summary>
        /// Removes a specified object from collection.
        /// </summary>
        bool RemoveItem(vdLayer Object);
        /// <summary>
        /// The default layer. IsDefault reports it as a default object.
        /// </summary>
        vdLayer Standard { get; }
        vdLayer this[int index] { get; }
        /// <summary>
        /// Builds a layer name from prefix that no current layer uses.
        /// </summary>
        string getUniqueTableName(string prefix);
        /// <summary>
        /// Returns true for the built-in default layers.
        /// </summary>
        bool IsDefault(vdPrimary obj);

        /// <summary>
        /// The layer at the end of the collection.
        /// </summary>
        vdLayer Last { get; }

        /// <summary>
        /// Layer groups and layer filters are kept in their own collections, separate from the
        /// layers.
        /// </summary>
        vdLayersGroups LayersGroups { get; }
        vdLayersFilters LayersFilters { get; }

        

       

	}
}
