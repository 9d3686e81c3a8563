using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection of attributes
    /// </summary>
    [Guid("221D3431-6B53-4EE9-8AC4-3BE72B87577A"), ComVisible(true)]
    public interface IvdAttribs : IvdBaseObject, IBaseObject, IEnumerable
	{
        /// <summary>
        /// Adds the attribute at the end of the collection.
        /// </summary>
        void AddItem(vdAttrib value);
        /// <summary>
        /// Bring to front or send to back a specified attribute.
        /// </summary>
        void ChangeOrder(vdAttrib Object, bool ToBack);
        /// <summary>
        /// Swaps a specified attribute with another.
        /// </summary>
        bool swap(vdAttrib Object1, vdAttrib Object2);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdAttrib item);
        /// <summary>
        /// Search for a specified tag.
        /// </summary>
        vdAttrib FindTagName(string tag);
        /// <summary>
        /// Inserts a specified index an element into the collection.
        /// </summary>
        void InsertAt(int Index, vdAttrib Object);
        /// <summary>
        /// Clear all items from collection.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        void RemoveAt(int Index);
        /// <summary>
        /// Removes a specified attribute from collection.
        /// </summary>
        bool RemoveItem(vdAttrib Object);
        /// <summary>
        /// Gest the attribute at specified index.
        /// </summary>
        vdAttrib this[int index] { get;}

	}
}
