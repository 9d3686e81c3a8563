using System;
using System.Collections;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdCollections 
{
	/// <summary>
	/// Specifies a light collection of Handles
	/// </summary>
	[Guid("E659E07E-8BDD-413e-A39E-D6F9BE961B4A"), ComVisible(true)]
	public interface IvdHandleList : IvdBaseObject, IBaseObject, IEnumerable
	{
		/// <summary>
		/// Gets the number of elements contained in collection.
		/// </summary>
		int Count { get; }
		/// <summary>
		/// Gets the element at a specified index.
		/// </summary>
		IVDHandle this[int index] { get; }
		/// <summary>
		/// Retruns true if the element is found and false otherwise.
		/// </summary>
		bool Contains(IVDHandle item);
		/// <summary>
		/// Adds an element to the end of a collection.
		/// </summary>
		void AddItem(IVDHandle value);
		/// <summary>
		/// Adds all element from a selection set to the end of a collection.
		/// </summary>
		void AddSelection(vdSelection set);
		/// <summary>
		/// Removes all elements of a collection.
		/// </summary>
		void RemoveAll();
		/// <summary>
		/// Removes a specified object from list
		/// </summary>
		/// <param name="Object">The object to remove</param>
		/// <returns>True if object was successfully removed and false otherwise.</returns>
		bool RemoveItem(IVDHandle Object);
		/// <summary>
		/// Removes and returns the element at the specified index.
		/// </summary>
		/// <param name="Index">The index of object to remove.</param>
		IVDHandle RemoveAt(int Index);
		/// <summary>
		/// Inserts an element to the collection at a specified index.
		/// </summary>
		/// <param name="Index">The index</param>
		/// <param name="Object">The element to isert</param>
		void InsertAt(int Index, IVDHandle Object);
		/// <summary>
		/// Bring the element to the front or to the back depending the flag.
		/// </summary>
		/// <param name="Object">The element to bring to the front or back.</param>
		/// <param name="ToBack">If true send at the back otherwise bring to front.</param>
		void ChangeOrder(IVDHandle Object, bool ToBack);
	}
}
