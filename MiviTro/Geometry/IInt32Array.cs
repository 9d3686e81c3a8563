using System;
using System.Collections;

namespace MiviTro.Geometry
{
	/// <summary>
	/// Unlike IInt32UniqueArray, the indexer here has a setter and AddItem returns nothing.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("2F4D1302-9EAD-4ecf-9A2C-1F8E9DB567A8")]
	public interface IInt32Array:IEnumerable
	{
		void AddItem(int value);

		void AddRange(Int32Array c);

		bool Contains(int value);
	
		/// <summary>
		/// Gets the number of elements contained in the ArrayList.
		/// </summary>
		int Count {get; }

		void RemoveAll();

		void Reverse();

		/// <summary>
		/// Gets the element with the specified index.
		/// </summary>
		int this[int index] { get; set;}

		string ToString();
	}
}
