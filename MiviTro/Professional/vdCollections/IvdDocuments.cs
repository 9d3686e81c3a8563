using System;
using System.Collections;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Specifies a collection of <see cref="MiviTro.Professional.vdObjects.vdDocument"/> objects
    /// </summary>
    [Guid("6BC769F4-5E41-4B3B-BFC2-94AE03750D92"), ComVisible(true)]
    public interface IvdDocuments : IvdBaseObject, IBaseObject, IEnumerable
    {
        /// <summary>
        /// Gets the count of <see cref="MiviTro.Professional.vdObjects.vdDocument"/> in collection.Basically gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Removes a specified document from list
        /// </summary>
        /// <param name="Object">The document to remove</param>
        /// <returns>True if object was successfully removed and false otherwise.</returns>
        bool RemoveItem(vdDocument Object);
        
    }
}
