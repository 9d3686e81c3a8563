using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.vdPrimaries;
using System;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines a collection of vdPrint
    /// </summary>
    [ComVisibleAttribute(true), Guid("E9743194-11C8-4649-893E-6DC9482E88D5")]
    public interface IvdPrintArray
    {
        /// <summary>
        /// Gets the number of vdPrint stored in the collection.
        /// </summary>
        /// <value>The number of vdPrint stored in the collection.</value>
        int Count { get; }
        /// <summary>
        /// Attempts to add the specified _printer to the vdPrintArray object.
        /// </summary>
        /// <param name="_printer">The printer device.</param>
        /// <returns>True if the vdPrint object was added</returns>
        bool Add(vdPrint _printer);
        /// <summary>
        /// Gets the item of the collection specified by the index.
        /// </summary>
        vdPrint this[int index] { get; }
        /// <summary>
        /// Removes all the items from the collection.
        /// </summary>
        void RemoveAll();
    }
}
