using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection "Dimstyle"
    /// </summary>
    [Guid("82B96575-283A-4914-8ABC-F19D0CC4D3B1"), ComVisible(true)]
    public interface IvdDimstyles : IvdBaseObject, IBaseObject, IEnumerable
	{
		/// <summary>
		/// Adds new default object to the collection.
		/// </summary>
		/// <param name="Name">The name of new object to be added</param>
		/// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdDimstyle"/></returns>
		vdDimstyle Add(string Name);
        /// <summary>
        /// Adds an existing dimstyle. Add(Name) creates a new default one instead.
        /// </summary>
        void AddItem(vdDimstyle value);
        /// <summary>
        /// Bring to front or send to back a specified dimstyle.
        /// </summary>
        void ChangeOrder(vdDimstyle Object, bool ToBack);
        /// <summary>
        /// Swaps a specified dimstyle with another.
        /// </summary>
        bool swap(vdDimstyle Object1, vdDimstyle Object2);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdDimstyle item);
        /// <summary>
        /// Returns the dimstyle with the given name.
        /// </summary>
        vdDimstyle FindName(string Name);
        /// <summary>
        /// Creates the default dimstyles for the document.
        /// </summary>
        void InitDefaults(vdDocument document);
        /// <summary>
        /// Inserts the dimstyle at the given zero-based index.
        /// </summary>
        void InsertAt(int Index, vdDimstyle Object);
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
        bool RemoveItem(vdDimstyle Object);
        /// <summary>
        /// The default dimstyle. It is one of the objects that IsDefault reports as default.
        /// </summary>
        vdDimstyle Standard { get; }
        vdDimstyle this[int index] { get; }
        /// <summary>
        /// Builds a name from prefix that no current item uses.
        /// </summary>
        string getUniqueTableName(string prefix);
        /// <summary>
        /// Returns true for the collection's built-in defaults.
        /// </summary>
        bool IsDefault(vdPrimary obj);
        /// <summary>
        /// Applies a dimension text height change to the dimstyles.
        /// </summary>
        void ModifyDimTextHeight();

        /// <summary>
        /// The dimstyle at the end of the collection.
        /// </summary>
        vdDimstyle Last { get; }

	}
}
