/*
 * Holds bytes in the inherited growing array and converts them to and from hex text, encoded
 * strings, plain arrays and raw pointers. Every append goes through AddItem, and both CopyFrom
 * forms empty the array first, so they replace the contents rather than add to them. Integer reads
 * treat the byte at the lowest position as the least significant one, while AddInt16 and AddInt32
 * write in the order BitConverter gives.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A growing array of bytes, with little endian integer reads and writes and hex text.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IByteArray))]
	public class ByteArray : vdArray<byte>, IByteArray, IVDSerialise
	{
		public ByteArray() { }

		/// <summary>
		/// The bytes of str in the given encoding.
		/// </summary>
		public ByteArray(string str, Encoding encoding)
		{
			if (str == null) return;
			CopyFrom(encoding.GetBytes(str));
		}

		/// <summary>
		/// Read-only view: bytes are changed only through the add and copy methods.
		/// </summary>
		public new byte this[int index] { get { return base[index]; } }

		public void Add(byte value) { AddItem(value); }

		void IByteArray.AddItem(byte value) { AddItem(value); }

		public void AddRange(ByteArray c)
		{
			if (c == null) return;
			for (int i = 0; i < c.Count; i++) AddItem(c[i]);
		}

		/// <summary>
		/// Appends the bytes written as hex digit pairs ("0AFF"); spaces are skipped.
		/// </summary>
		public void AddHexString(string str)
		{
			if (str == null) return;
			string s = str.Replace(" ", "");
			// Checked before any byte is appended, so "ABC" adds nothing and throws.
			if (s.Length % 2 != 0) throw new FormatException("Odd number of hex digits");
			for (int i = 0; i < s.Length; i += 2)
				AddItem(byte.Parse(s.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
		}

		public string ToHexString()
		{
			return ToHexString(0, Count);
		}

		public string ToHexString(int index, int count)
		{
			StringBuilder sb = new StringBuilder(count * 2);
			// Stops at Count, so with 3 bytes ToHexString(2, 5) gives only two hex digits.
			for (int i = index; i < index + count && i < Count; i++) sb.Append(base[i].ToString("X2", CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		public byte[] ToByteArray()
		{
			byte[] ret = new byte[Count];
			// Only the first Count items are copied, so the result is exactly as long as the
			// content.
			Array.Copy(ArrayItems, ret, Count);
			return ret;
		}

		public string ToEncodedString(Encoding encoding)
		{
			return encoding.GetString(ArrayItems, 0, Count);
		}

		public void CopyFrom(byte[] array)
		{
			// Cleared first, so a null array leaves the byte array empty.
			RemoveAll();
			if (array == null) return;
			EnsureCapacity(array.Length);
			foreach (byte b in array) AddItem(b);
		}

		public unsafe void CopyFrom([In] byte* array, int Size)
		{
			RemoveAll();
			EnsureCapacity(Size);
			for (int i = 0; i < Size; i++) AddItem(array[i]);
		}

		public void AddInt16(short value)
		{
			foreach (byte b in BitConverter.GetBytes(value)) AddItem(b);
		}

		public void AddInt32(int value)
		{
			foreach (byte b in BitConverter.GetBytes(value)) AddItem(b);
		}

		ulong Read(int pos, int size)
		{
			// The whole span pos to pos + size - 1 must lie inside the content.
			if (pos < 0 || pos + size > Count) throw new ArgumentOutOfRangeException("pos");
			ulong v = 0;
			// Walks from the highest byte down, shifting in 8 bits each step: bytes 0x34, 0x12 at
			// pos give 0x12, then 0x1234.
			for (int i = size - 1; i >= 0; i--) v = (v << 8) | base[pos + i];
			return v;
		}

		public ushort ReadInt16(int pos) { return (ushort)Read(pos, 2); }

		public uint ReadInt32(int pos) { return (uint)Read(pos, 4); }

		public ulong ReadInt64(int pos) { return Read(pos, 8); }

		public override string ToString()
		{
			return Count.ToString(CultureInfo.InvariantCulture) + " Items";
		}
	}
}
