using System;
using System.Collections;

namespace MiviTro.Geometry
{
    /// <summary>
    /// The Guid is the COM identity of this interface and must stay fixed.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("69905E79-E760-4A07-8250-B936A25674C5")]
	public interface IByteArray: IEnumerable
	{
		void AddHexString(string str);

		void AddItem(byte value);

		void AddRange(ByteArray c);

		/// <summary>
		/// Gets the number of elements contained in the ArrayList.
		/// </summary>
		int Count {get; }
	
		/// <summary>
		/// These readers return unsigned types although the writers take signed ones. If the same
		/// bytes come back, an Int16 written as -1 reads as 65535 unless it is cast back to short.
		/// </summary>
		ushort ReadInt16(int pos); 
    
		uint ReadInt32(int pos); 

		ulong ReadInt64(int pos); 

		void RemoveAll();

		void RemoveAt(int index);

		void RemoveLast();
		
		/// <summary>
		/// Gets the element with the specified index.
		/// </summary>
		byte this[int index] { get;}

		byte[] ToByteArray();

		string ToString ();

		string ToHexString (int index, int count);
		
		void CopyFrom(byte[] array);

		/// <summary>
		/// The pointer carries no length, so the caller must provide at least Size readable bytes;
		/// nothing can bound-check them.
		/// </summary>
		unsafe void CopyFrom([System.Runtime.InteropServices.In]byte* array, int Size);

		void AddInt16 (short value);
	
		void AddInt32 (int value); 
	}
}
