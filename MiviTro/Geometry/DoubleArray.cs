/*
 * Holds doubles in the inherited growing array, with copy constructors, appending, sorting and
 * conversion to a plain array. The constructors, AddRange and Clone all append item by item
 * through AddItem, so a clone holds its own values.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A growing array of doubles.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IDoubleArray))]
	public class DoubleArray : vdArray<double>, IDoubleArray, IVDSerialise
	{
		public DoubleArray() { }

		/// <summary>
		/// A copy of the given values.
		/// </summary>
		public DoubleArray(double[] items)
		{
			// A null array gives an empty DoubleArray.
			if (items != null) foreach (double d in items) AddItem(d);
		}

		public DoubleArray(DoubleArray items)
		{
			AddRange(items);
		}

		public void Add(double value) { AddItem(value); }

		public void AddRange(DoubleArray c)
		{
			if (c == null) return;
			for (int i = 0; i < c.Count; i++) AddItem(c[i]);
		}

		public override object Clone() { return new DoubleArray(this); }

		/// <summary>
		/// Sorts in place with the inherited Sort.
		/// </summary>
		public void shortAscending() { Sort(); }

		public double[] ToArray()
		{
			double[] ret = new double[Count];
			// Copies only the first Count values.
			Array.Copy(ArrayItems, ret, Count);
			return ret;
		}

		public override string ToString()
		{
			return Count.ToString(CultureInfo.InvariantCulture) + " Items";
		}
	}
}
