using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection "Group"
    /// </summary>
    [Guid("E4DDE6E6-7353-4e97-88D1-5883EAB8BF33"), ComVisible(true)]
    public interface IvdGroups : IvdBaseObject, IBaseObject, IEnumerable
	{
        /// <summary>
        /// Adds an existing group. Add(Name) creates a new one instead.
        /// </summary>
        void AddItem(vdGroup value);
		/// <summary>
		/// Adds new default object to the collection.
		/// </summary>
		/// <param name="Name">The name of new object to be added</param>
		/// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdGroup"/></returns>
		vdGroup Add(string Name);
        /// <summary>
        /// Returns the group with the given name.
        /// </summary>
        vdGroup FindName(string Name);
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdGroup item);
        /// <summary>
        /// Clear all items from list.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Removes a specified object from collection.
        /// </summary>
        bool RemoveItem(vdGroup Object);
        /// <summary>
        /// Builds a group name from prefix that no current group uses.
        /// </summary>
        string getUniqueTableName(string prefix);
		/// <summary>
		/// Gets the number of the elements contained in collection.
		/// </summary>
		int Count { get; }
        /// <summary>
        /// Gets the group at the given zero-based index.
        /// </summary>
        vdGroup this[int index] { get; }
        /// <summary>
        /// Sets whether groups are ignored.
        /// </summary>
        bool IgnoreGroups { get; set; }

	}
}
