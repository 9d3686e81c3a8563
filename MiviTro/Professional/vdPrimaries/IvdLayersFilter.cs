using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using System;

namespace MiviTro.Professional.vdPrimaries
{
    //================= vdLayersFilter =================
    /// <summary>
    /// An interface for vdLayerFilter objects
    /// </summary>
    [ComVisibleAttribute(true), Guid("F027790E-6249-47d8-A669-9BEAD7352A9D")]
	public interface IvdLayersFilter
	{
        /// <summary>
        /// Gets or sets the name of the filter.
        /// </summary>
        /// <value>
        /// The name of the filter.
        /// </value>
        string FilterName { get; set; }

        /// <summary>
        /// Gets the number of vdLayerFilterClass items.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
		int Count { get; }

        /// <summary>
        /// Removes all items.
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="value">The value.</param>
        void AddItem(vdLayersFilterClass value);

        /// <summary>
        /// Removes the item at.
        /// </summary>
        /// <param name="Index">The index.</param>
        void RemoveAt(int Index);

        /// <summary>
        /// Attempts to remove the object instance from the collection.
        /// </summary>
        /// <param name="Object">The object to be removed.</param>
        /// <returns>true if the object instance is successfully removed; otherwise, returns false.</returns>
        bool RemoveItem(vdLayersFilterClass Object);

        /// <summary>
        /// Attempts to find the object instance on the current collection.
        /// </summary>
        /// <param name="item">The vdLayersFilterClass instance.</param>
        /// <returns>True if the item exists in the collection; otherwise, returns false.</returns>
        bool FindItem(vdLayersFilterClass item);

        /// <summary>
        /// Gets an item at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>If no item is found returns null; otherwise, returns the vdLayerFilterClass object.</returns>
        vdLayersFilterClass this[int index] { get; }

        /// <summary>
        /// Gets the filtered layers.
        /// </summary>
        vdLayers GetFilteredLayers();

        /// <summary>
        /// Gets or sets the group owner.
        /// </summary>
        /// <value>
        /// The group owner.
        /// </value>
        vdPrimary GroupOwner { get; set; }

        /// <summary>
        /// Sets the filter format from string.
        /// </summary>
        /// <param name="str">The string.</param>
        void FromString(string str);

        /// <summary>
        /// Converts vdLayersFilter to DXF string
        /// </summary>
        string ToDXFString();
	}

    //================= vdLayersFilterClass =================
    /// <summary>
    /// An interface for vdLayerFilterClass objects. A vdLayerFilterClass object identifies a set of filter properties
    /// </summary>
    [ComVisibleAttribute(true), Guid("FA9CBE52-C1F7-4200-B83F-32BF7112D3A7")]
    public interface IvdLayersFilterClass
	{
        /// <summary>
        /// Gets or sets the frozen identifier.
        /// </summary>
        /// <value>
        /// The frozen.
        /// </value>
        string Frozen { get; set; }

        /// <summary>
        /// Gets or sets the lock identifier
        /// </summary>
        /// <value>
        /// The lock.
        /// </value>
        string Lock { get; set; }

        /// <summary>
        /// Gets or sets the on identifer.
        /// </summary>
        /// <value>
        /// The on.
        /// </value>
        string On { get; set; }

        /// <summary>
        /// Gets or sets the name of the filter class.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the pen color index.
        /// </summary>
        /// <value>
        /// The pen color.
        /// </value>
        string PenColor { get; set; }

        /// <summary>
        /// Gets or sets the type of the line.
        /// </summary>
        /// <value>
        /// The type of the line.
        /// </value>
        string LineType { get; set; }

        /// <summary>
        /// Gets or sets the width of the line.
        /// </summary>
        /// <value>
        /// The width of the line.
        /// </value>
        string LineWeight { get; set; }
	}
}
