using System;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Constants;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// COM-visible contract for a named set of layers; the Guid is its COM interface identity, so
    /// changing it breaks clients that bound to the old one.
    /// </summary>
    [ComVisible(true)]
    [Guid("8F4E9313-0193-4136-95DA-097159DE2DB5")]
    public interface IvdLayersGroup
    {
        /// <summary>
        /// Gets or sets the Name of the Group.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the number of layers in this Group.
        /// </summary>
        int Count
        {
            get;
        }

        /// <summary>
        /// Removes all layers in this Group.
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// Adds the parameter layer to this Group.
        /// </summary>
        /// <param name="value">An other layer to be added in the group.</param>
        void AddItem(vdLayer value);

        /// <summary>
        /// Adds in this Group all layers found in the parameter LayersGroup object.
        /// </summary>
        /// <param name="group">Other Layers Group object to be added in this Group.</param>
        void AddRange(vdLayersGroup group);

        /// <summary>
        /// Removes the Layer at the specified index from this Group.
        /// </summary>
        /// <param name="Index">Index of Layer to be removed.</param>
        void RemoveAt(int Index);

        /// <summary>
        /// Removes the parameter Layer from this Group.
        /// </summary>
        /// <param name="Object">Layer to be removed.</param>
        /// <returns>if succesfull returns true otherwise false.</returns>
        bool RemoveItem(vdLayer Object);

        /// <summary>
        /// Check if the parameter Layer is found in this Group.
        /// </summary>
        /// <param name="item">Layer to be searched in this group.</param>
        /// <returns>if succesfull returns true otherwise false.</returns>
        bool FindItem(vdLayer item);

        /// <summary>
        /// Returns the layer at the specified index from this Group.
        /// </summary>
        /// <param name="index">Layer index to be returned.</param>
        /// <returns>The Layer at the specified index.</returns>
        vdLayer this[int index]
        {
            get;
        }

        /// <summary>
        /// Gets or Sets if the Layers contained in this Group are visible in Layer Manager dialog or not.
        /// </summary>
        bool VisibleOnForms
        {
            // Only controls listing in the Layer Manager dialog; it does not change whether the
            // layers draw.
            get;
            set;
        }

        /// <summary>
        /// Gets or Sets the Parent group object of this Group. If Group is not return null.
        /// </summary>
        vdLayersGroup GroupOwner
        {
            // A group can sit inside another group; null means this group has no parent.
            get;
            set;
        }
    }
}
