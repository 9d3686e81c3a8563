using System;
using System.Collections;

namespace MiviTro.Geometry
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3663B390-9583-463F-AE44-BF2457BAFB28")]
	public interface IInt32UniqueArray:IEnumerable
	{
		/// <summary>
		/// Returns an int, unlike IInt32Array.AddItem. With a get-only indexer, entries change only
		/// through AddItem and RemoveAll.
		/// </summary>
		int AddItem(int value);

		int FindValue(int value);

		/// <summary>
		/// Gets the number of elements contained in the ArrayList.
		/// </summary>
		int Count {get; }

		void RemoveAll();

		/// <summary>
		/// Gets the element with the specified index.
		/// </summary>
		int this[int index] { get;}

		string ToString();

	}
}
