using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies a collection "Image"
    /// </summary>
    [Guid("D883BCAF-BB86-4C3C-A156-F327967CB0FF"), ComVisible(true)]
    public interface IvdImages : IvdBaseObject, IBaseObject, IEnumerable
	{
		/// <summary>
		/// Adds new default object to the collection.
		/// </summary>
		/// <param name="ImageName">The name of new object to be added</param>
		/// <returns>The method returns the new <see cref="MiviTro.Professional.vdPrimaries.vdImageDef"/></returns>
		vdImageDef Add(string ImageName);
        /// <summary>
        /// Adds an existing image definition. Add(ImageName) creates a new one instead.
        /// </summary>
        void AddItem(vdImageDef value);
        /// <summary>
        /// Bring to front or send to back a specified image.
        /// </summary>
        void ChangeOrder(vdImageDef Object, bool ToBack);
        /// <summary>
        /// Swaps a specified image with another.
        /// </summary>
        bool swap(vdImageDef Object1, vdImageDef Object2);
        /// <summary>
        /// Gets the number of the elements contained in collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Returns true if object is found.
        /// </summary>
        bool FindItem(vdImageDef item);
        /// <summary>
        /// Looks up by image name. FindFullPathName looks up by the full file path.
        /// </summary>
        vdImageDef FindName(string ImageName);
        /// <summary>
        /// Matches on the full file path rather than on the image name.
        /// </summary>
        vdImageDef FindFullPathName(string ImageFileName);
        /// <summary>
        /// Inserts the image definition at the given zero-based index.
        /// </summary>
        void InsertAt(int Index, vdImageDef Object);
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
        bool RemoveItem(vdImageDef Object);
        /// <summary>
        /// Gets the image definition at the given zero-based index.
        /// </summary>
        vdImageDef this[int index] { get; }
        /// <summary>
        /// Builds an image name from prefix that no current image uses.
        /// </summary>
        string getUniqueTableName(string prefix);

        /// <summary>
        /// The image definition at the end of the collection.
        /// </summary>
        vdImageDef Last { get; }

        

	}
}
