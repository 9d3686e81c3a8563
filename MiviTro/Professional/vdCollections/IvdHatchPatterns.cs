using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection "HatchPattern"
    /// </summary>
    [Guid("D810E311-8215-4D29-8572-CED2F5C94DEC"), ComVisible(true)]
    public interface IvdHatchPatterns : IvdBaseObject, IBaseObject, IEnumerable
	{
		/// <summary>
		/// Adds new default object to the collection.
		/// </summary>
		/// <param name="Name">The name of new object to be added</param>
		/// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdHatchPattern"/></returns>
		vdHatchPattern Add(string Name);
        /// <summary>
        /// AddDefaults and AddStandards fill the collection with the built-in patterns.
        /// </summary>
        void AddDefaults();
        /// <summary>
        /// Adds an existing pattern. Add(Name) creates a new default one instead.
        /// </summary>
        void AddItem(vdHatchPattern value);
        void AddStandards();
        /// <summary>
        /// Named accessors for the built-in patterns. The same set also includes Cross, DiagCross,
        /// Double, FDiagonal, Horizontal, Invisible, Single, Solid and Vertical.
        /// </summary>
        vdHatchPattern BDiagonal { get; }
        /// <summary>
        /// Bring to front or send to back a specified hatchpattern.
        /// </summary>
        void ChangeOrder(vdHatchPattern Object, bool ToBack);
        /// <summary>
        /// Swaps a specified hatchpattern with another.
        /// </summary>
        bool swap(vdHatchPattern Object1, vdHatchPattern Object2);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Built-in crossed line pattern.
        /// </summary>
        vdHatchPattern Cross { get; }
        vdHatchPattern DiagCross { get; }
        vdHatchPattern Double { get; }
        vdHatchPattern FDiagonal { get; }
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdHatchPattern item);
        /// <summary>
        /// Returns the pattern with the given name.
        /// </summary>
        vdHatchPattern FindName(string Name);
        vdHatchPattern Horizontal { get; }
        /// <summary>
        /// Inserts the pattern at the given zero-based index.
        /// </summary>
        void InsertAt(int Index, vdHatchPattern Object);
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
        bool RemoveItem(vdHatchPattern Object);
        /// <summary>
        /// Built-in pattern that draws nothing visible.
        /// </summary>
        vdHatchPattern Invisible { get; }
        vdHatchPattern Single { get; }
        /// <summary>
        /// Built-in solid fill pattern.
        /// </summary>
        vdHatchPattern Solid { get; }
        vdHatchPattern this[int index] { get; }
        vdHatchPattern Vertical { get; }
        /// <summary>
        /// Builds a pattern name from prefix that no current pattern uses.
        /// </summary>
        string getUniqueTableName(string prefix);
        /// <summary>
        /// Returns true for the built-in patterns.
        /// </summary>
        bool IsDefault(vdPrimary obj);
        /// <summary>
        /// Loads patterns from a file. When redefineIfExist is true, a pattern whose name already
        /// exists is redefined.
        /// </summary>
        bool Load(string Filename, bool redefineIfExist);
        /// <summary>
        /// Does the same as the file overload, reading from a stream.
        /// </summary>
        bool Load(System.IO.Stream stream, bool redefineIfExist);

        /// <summary>
        /// The pattern at the end of the collection.
        /// </summary>
        vdHatchPattern Last { get; }
    }
}
