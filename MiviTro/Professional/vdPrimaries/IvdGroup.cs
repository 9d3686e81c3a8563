using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using System;


namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// A low-level interface of the vdGroup object.
    /// </summary>
    [ComVisibleAttribute(true), Guid("3C39B338-F2C7-4fad-868B-E3558EF27984")]
    public interface IvdGroup
    {
        /// <summary>
        /// Gets or sets the name of the vdGroup object.
        /// </summary>
        /// <value>
        /// The name of the object.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the vdGroup object.
        /// </summary>
        /// <value>
        /// The description of the object.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the vdGroup object [selectable].
        /// </summary>
        /// <value>
        /// A value indicating whether the vdGroup object is [selectable] by the user.
        /// </value>
        bool Selectable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the vdGroup object [high lighted].
        /// </summary>
        /// <value>
        /// A value indicating whether the vdGroup object is [high lighted].
        /// </value>
        bool HighLight { get; set; }

        /// <summary>
        /// Gets the number of the linked list items.
        /// </summary>
        /// <value>the number of the linked list items</value>
        int Count { get; }

        /// <summary>
        /// Removes all the items.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Adds a vdFigure item to vdGroup object.
        /// </summary>
        /// <param name="value">a vdFigure object.</param>
        void AddItem(vdFigure value);
        /// <summary>
        /// Adds a vdEntities object to the current vdGroup.
        /// </summary>
        /// <param name="set">The vdEntities object to be added.</param>
        void AddRange(vdEntities set);

        /// <summary>
        /// Adds the range.
        /// </summary>
        /// <param name="set">The set.</param>
        void AddRange(vdSelection set);

        /// <summary>
        /// Adds a vdGroup object (with all the items in it).
        /// </summary>
        /// <param name="group">The group.</param>
        void AddRange(vdGroup group);

        /// <summary>
        /// Removes one item by index.
        /// </summary>
       void RemoveAt(int Index);

       /// <summary>
       /// Removes the item instance.
       /// </summary>
       /// <param name="Object">The Object.</param>
       bool RemoveItem(vdFigure Object);

        /// <summary>
        /// Attempts to find a vdFigure to the current collection.
        /// </summary>
        /// <param name="item">The object to be found.</param>
        bool FindItem(vdFigure item);

        /// <summary>
        /// Returns the vdFigure that is locted at the specified index.
        /// </summary>
        /// <param name="index">The zero-bases index of the vdFigure to get.</param>
        vdFigure this[int index] { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [visible on forms].
        /// </summary>
        /// <value>
        /// <c>true</c> if [visible on forms]; otherwise, <c>false</c>.
        /// </value>
        bool VisibleOnForms { get; set; }

        /// <summary>
        /// Gets the bounding box of the group.
        /// </summary>
        Box BoundingBox();
    }
}
