using System;
using System.Collections;
using MiviTro.Geometry;
using MiviTro.Geometry.GpcWrapper;
using MiviTro.Professional.vdFigures;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection of vdCurves
    /// </summary>
    [Guid("D907FC1A-2C99-4EA8-8F9E-CAD4D85766C0"), ComVisible(true)]
    public interface IvdCurves : IvdBaseObject, IBaseObject, IEnumerable
    {
        /// <summary>
        /// Add curve to collection
        /// </summary>
        /// <param name="value">The curve to add</param>
        void AddItem(vdCurve value);
        /// <summary>
        /// Bring to front or send to back a specified curve.
        /// </summary>
        /// <param name="Object">Specifies the curve to bring to front or send to back</param>
        /// <param name="ToBack">When true sends the curve at the back otherwise bring the curve to front</param>
        void ChangeOrder(vdCurve Object, bool ToBack);
        /// <summary>
        /// Swaps the position of Object1 with position of Object2 
        /// </summary>
        /// <param name="Object1">The first curve</param>
        /// <param name="Object2">The second curve</param>
        bool swap(vdCurve Object1, vdCurve Object2);
        /// <summary>
        /// Gets the count of curves in collection.Basically gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Gest if this collection of curve is deleted.This of course has to do with clipping operation of this entity.
        /// </summary>
        bool Deleted { get; set; }
        /// <summary>
        /// Specifies if an item is contained and returns true if is found
        /// </summary>
        /// <param name="item">The vdCurve item to search for</param>
        /// <returns>True if curve item is found</returns>
        bool FindItem(vdCurve item);
        /// <summary>
        /// Inserts an object at specified index
        /// </summary>
        /// <param name="Index">The index of the insertion</param>
        /// <param name="Object">The object to insert</param>
        void InsertAt(int Index, vdCurve Object);
        /// <summary>
        /// The operation of this collection of curves.This of course has to be with clipping operation of this entity.
        /// </summary>
        ClippingOperation Operation { get; set; }
        /// <summary>
        /// Clear all items from collection.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Removes the item at the specified index.
        /// </summary>
        /// <param name="Index">The index of object to remove.</param>
        void RemoveAt(int Index);
        /// <summary>
        /// Removes a specified object from list
        /// </summary>
        /// <param name="Object">The object to remove</param>
        /// <returns>True if object was successfully removed and false otherwise.</returns>
        bool RemoveItem(vdCurve Object);
        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get.</param>
        vdCurve this[int index] { get;}
        /// <summary>
        /// Calculates the minimum area enclouse rectangle.
        /// </summary>
        void Update();
        /// <summary>
        /// Returns a cloned list of this collection.
        /// </summary>
        vdCurves Clone();
        /// <summary>
        /// Checks this collection if is valid or not
        /// </summary>
        bool Validate();
    }
}
