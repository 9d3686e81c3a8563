/*
 * Holds a list of vectors in a vdArray: Add appends one through AddItem, and ToString reports only
 * the count, such as "3 Items".
 */
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>A list of vectors.</summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Vectors : vdArray<Vector>, IVectors, IVDSerialise
	{
		public void Add(Vector value) { AddItem(value); }

		public override string ToString()
		{
			return Count.ToString() + " Items";
		}
	}
}
