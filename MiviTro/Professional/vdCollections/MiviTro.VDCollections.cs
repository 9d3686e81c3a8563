using System;
using System.Collections;
using System.Security.Permissions;
using MiviTro.Generics;
using MiviTro.Serialize;
using System.Collections.Generic;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Interface IvdClearEraseItems
    /// </summary>
    public interface IvdClearEraseItems
    {
        /// <summary>
        /// Clears the erase items.
        /// </summary>
        void ClearEraseItems();
    }

	/// <summary>
	/// Interface IvdObjectCollectionAddItem
	/// </summary>
	public interface IvdObjectCollectionAddItem
	{
		/// <summary>
		/// Adds the item.
		/// </summary>
		/// <param name="value">The value.</param>
		void AddItem(object value) ;
	}
	/// <summary>
	/// Interface IvdObjectCollection that provides a common collection.
	/// </summary>
	/// <seealso cref="MiviTro.Professional.vdCollections.IvdObjectCollectionAddItem" />
	/// <seealso cref="System.Collections.IEnumerable" />
	/// <seealso cref="MiviTro.Generics.IItemTypeCollection" />
    public interface IvdObjectCollection :IvdObjectCollectionAddItem,IEnumerable,IItemTypeCollection
    {
		/// <summary>
		/// Removes a specific item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns><c>true</c> if removed, <c>false</c> otherwise</returns>
		bool RemoveItem(object item);

		/// <summary>
		/// Finds the specific item.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns><c>true</c> if found, <c>false</c> otherwise</returns>
		bool FindItem(object item); 

		/// <summary>
		/// Removes all the items.
		/// </summary>
        void RemoveAll();

		/// <summary>
		/// The total count of this collection.
		/// </summary>
		/// <value>The count.</value>
		Int32 Count { get ;}
		
		/// <summary>
		/// Get the item in the specified index.
		/// </summary>
		/// <param name="Index">The index.</param>
		/// <returns>System.Object.</returns>
		object Item(int Index);

		/// <summary>
		/// Gets the index of the specific object.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>System.Int32.</returns>
		Int32 GetObjectRealPosition(object item);

		/// <summary>
		/// Inserts the specific item in the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="item">The item.</param>
        void InsertAt(Int32 index, object item);

		/// <summary>
		/// Removes the item on the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		void RemoveAt(Int32 index) ;

        /// <summary>
        ///Make the Index dictionary.
        /// </summary>
        void MakeIndexDictionary();
        /// <summary>
        ///Clear the Index dictionary.
        /// </summary>
        void ClearIndexDictionary();

    }

    /// <summary>
    /// Interface IExplodedCollection
    /// </summary>
    public interface IExplodedCollection
    {
        /// <summary>
        /// Gets the exploded collection.
        /// </summary>
        /// <value>The exploded collection.</value>
        IvdObjectCollection ExplodedCollection { get; }
    }

    
}
