using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection "Layout"
    /// </summary>
    [Guid("CA360A79-5F7E-4C5A-A73F-93B254AC1F70"), ComVisible(true)]
    public interface IvdLayouts : IvdBaseObject, IBaseObject, IEnumerable
	{
		/// <summary>
		/// Adds new default object to the collection.
		/// </summary>
		/// <param name="Name">The name of new object to be added</param>
		/// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdLayout"/></returns>
		vdLayout Add(string Name);
        /// <summary>
        /// Adds an existing layout. Add(Name) creates a new default one instead.
        /// </summary>
        void AddItem(vdLayout value);
        /// <summary>
        /// Bring to front or send to back a specified layout.
        /// </summary>
        void ChangeOrder(vdLayout Object, bool ToBack);
        /// <summary>
        /// Swaps a specified layout with another.
        /// </summary>
        bool swap(vdLayout Object1, vdLayout Object2);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdLayout item);
        /// <summary>
        /// Returns the layout with the given name.
        /// </summary>
        vdLayout FindName(string Name);
        /// <summary>
        /// Inserts the layout at the given zero-based index.
        /// </summary>
        void InsertAt(int Index, vdLayout Object);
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
        bool RemoveItem(vdLayout Object);
        /// <summary>
        /// Gets the layout at the given zero-based index.
        /// </summary>
        vdLayout this[int index] { get; }
        /// <summary>
        /// Builds a layout name from prefix that no current layout uses.
        /// </summary>
        string getUniqueTableName(string prefix);

        /// <summary>
        /// The layout at the end of the collection.
        /// </summary>
        vdLayout Last { get; }

        

	}
}
