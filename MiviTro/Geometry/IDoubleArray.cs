using System;
using System.Collections;

namespace MiviTro.Geometry
{
    /// <summary>
    /// Parameters named Object in this interface are plain doubles, the values to look for, not
    /// objects.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("FE5F50E1-F8DB-471e-BFAB-D75E0FEAE69C")]
	public interface IDoubleArray:IEnumerable
	{
		void Add(double value);

		void AddRange(DoubleArray c);

		void ChangeOrder(double Object,bool ToBack);
		
		/// <summary>
		/// Gets the number of elements contained in the ArrayList.
		/// </summary>
		int Count {get; }

		void InsertAt(int index, double Object);

		void RemoveAll();

		void RemoveAt(int index);

		bool RemoveItem(double Object);

		void Reverse();

		/// <summary>
		/// The method name stands as is; COM clients bind to it.
		/// </summary>
		void shortAscending();
	
		/// <summary>
		/// Gets the element with the specified index.
		/// </summary>
		double this[int index]{ get; set;}
		
		string ToString();
	}
}
