using System;
using System.Collections.Generic;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.Runtime.InteropServices;
using System.Collections;

namespace MiviTro.Geometry
{
	/// <summary>
	/// An 32-bit signed integer array
	/// </summary>
	[System.ComponentModel.TypeConverter()]
	[System.ComponentModel.Editor(typeof(MiviTro.Generics.vdCollectionDialogEditorNOSorted), typeof(System.Drawing.Design.UITypeEditor))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IInt32Array)), Guid("C4686290-0E3D-45bf-A73C-191A33CAD3C0")]
	public class Int32Array : BaseObject, IEnumerable, IVDSerialise, ICloneable, IInt32Array, IvdValueTypeCollection, IListAdd, MiviTro.Professional.vdCollections.IvdObjectCollection, MiviTro.Professional.vdCollections.IvdObjectCollectionAddItem, MiviTro.Generics.IItemTypeCollection, Professional.vdPrimaries.ICompareHash
	{
		/// <summary>
		/// Backing store for all items; every member of this class reads or writes through it, so
		/// replacing it in a constructor replaces the whole contents.
		/// </summary>
		vdArray<int> mList = new vdArray<int>();

		/// <summary>
		/// Default constructor
		/// </summary>
		public Int32Array()
		{
		}

		/// <summary>
		/// Creates an <see cref="Int32Array"/> object
		/// </summary>
		/// <param name="items">collection items</param>
		public Int32Array(int[] items)
			: this(items, true)
		{
		}

		/// <summary>
		/// Creates an <see cref="Int32Array"/> object
		/// </summary>
		/// <param name="items">collection items</param>
		/// <param name="bclone">set true to clone the given array</param>
		public Int32Array(int[] items, bool bclone)
		{
			// A null array leaves the collection empty rather than throwing.
			if(items == null)
				return;
			// Without cloning, the collection wraps the caller's array, so later writes to that
			// array by the caller show up here.
			if(bclone)
			{
				int[] ar=new int[items.Length];
				Array.Copy(items, ar, items.Length);
				this.mList = new vdArray<int>(ar);
			}
			else
				this.mList = new vdArray<int>(items);
		}

		/// <summary>
		/// Gets a hash code of this collection
		/// </summary>
		/// <returns>the hash code</returns>
		public int GetCompareHashCode()
		{
			// Above the global limit, every large collection hashes to 0, so they all compare as
			// candidates and cost nothing to hash; a limit of zero or less turns the cutoff off.
			if (Globals.CompareCollectionLimit > 0 &&
				Count > Globals.CompareCollectionLimit)
				return 0;
			unchecked
			{
				// Order-sensitive running hash: for items {1, 2} it is (17*31 + 1)*31 + 2 = 16370,
				// while {2, 1} gives 16400. Overflow wraps silently inside unchecked.
				int ret = 17;
				for (int i = 0; i < Count; i++)
				{
					ret = ret * 31 + this[i].GetHashCode();
				}
				return ret;
			}
		}

		/// <summary>
		/// Compares two collections
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Equality stays reference-based from the base class; item-wise comparison goes
			// through GetCompareHashCode instead.
			return base.Equals(obj);
		}
		/// <summary>
		/// Gets the string representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Count.ToString() + " Items";
		}

		/// <summary>
		/// Gets the array items (O(1) complexity)
		/// </summary>
		/// <remarks>Providing direct access to the array, the user can better customize running time complexity by index access.</remarks>
		public int[] ArrayItems
		{
			get
			{
				// Returns the backing array itself, not a copy, so writes through it change this
				// collection.
				return mList.ArrayItems;
			}
		}

		#region IEnumerable Members

		/// <summary>
		/// Returns an IEnumerator to use for iterating the Collection.
		/// </summary>
		/// <returns>
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Gets or sets a member at the specified index
		/// </summary>
		public int this[int index]
		{
			get
			{
				return mList[index];
			}
			set
			{
				mList[index] = value;
			}
		}

		/// <summary>
		/// Gets the current number of items
		/// </summary>
		public int Count
		{
			get
			{
				return mList.Count;
			}
		}

		/// <summary>
		/// Appends an array item
		/// </summary>
		/// <param name="value">the value to append</param>
		public void AddItem(int value)
		{
			this.mList.AddItem(value);
		}
		/// <summary>
		/// Appends an array item
		/// </summary>
		/// <param name="item">the value to append. Is casted into (int)</param>
		public void Add(object item)
		{
			// Unboxing cast: a boxed long or any non-int value throws InvalidCastException, unlike
			// the Convert.ToInt32 used by the interface methods below.
			this.AddItem((int)item);
		}

		/// <summary>
		/// Removes all items in collection
		/// </summary>
		public void RemoveAll()
		{
			mList.RemoveAll();
		}
		/// <summary>
		/// Removes an item given the index
		/// </summary>
		/// <param name="index"></param>
		public virtual void RemoveAt(int index)
		{
			mList.RemoveAt(index);
		}
		/// <summary>
		/// Removes the last item
		/// </summary>
		public void RemoveLast()
		{
			mList.RemoveLast();
		}

		/// <summary>
		/// Appends the items of a given collection
		/// </summary>
		/// <param name="c">the appending vertex array</param>
		public void AddRange(Int32Array c)
		{
			// A null argument throws here.
			this.mList.AddRange(c.mList);
		}

		/// <summary>
		/// Revrerses the order of the member fo this collection
		/// </summary>
		public void Reverse()
		{
			this.mList.Reverse();
		}
		/// <summary>
		/// Makes a clone of this collection
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// The clone copies values into its own storage, so changes to it never reach this
			// collection.
			Int32Array oCopy = new Int32Array();
			oCopy.AddRange(this);
			return oCopy;
		}

		/// <summary>
		/// Returns true if a given value is come across in this collection
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool Contains(int value)
		{
			// Linear scan, O(n); returns at the first match.
			foreach (int i in this)
				if (i == value)
					return true;
			return false;
		}

		/// <summary>
		/// Returns the position of the given value in this collection, or -1 if it is not contained
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int ContainsPos(int value)
		{
			// Returns the index of the first match, so with duplicates later positions are never
			// reported.
			int i = 0;
			foreach (int val in this)
			{
				if (val == value)
					return i;
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Sorts this collection ascending
		/// </summary>
		public void shortAscending()
		{
			this.mList.Sort();
		}

		/// <summary>
		/// Implementation of IVDSerialise interface
		/// </summary>
		/// <param name="serializer"></param>
		public void Serialize(Serializer serializer)
		{
			// Bit 1 of the export flags selects the compact form: one base64 string under the
			// field "streamed" instead of per-item fields.
			bool exportstream = ((int)serializer.vdExportFlags & 1) != 0;
			if (exportstream)
			{
				try
				{
					System.IO.MemoryStream ms = new System.IO.MemoryStream();
					System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
					// Layout: an Int32 count, then each value as a 4-byte Int32. DeSerialize reads
					// back in exactly this order. Three items give 16 bytes, which encode to 24
					// base64 characters.
					bw.Write(Count);
					foreach (int ival in this)
						bw.Write(ival);
					bw.Flush();
					// GetBuffer can be larger than the data written, so only the first ms.Length
					// bytes are encoded.
					serializer.Serialize(Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length), "streamed");
					bw.Close();
					return;
				}
				catch { }
			}
			// Also reached when the streamed write throws, because the empty catch falls through
			// to the per-item form.
			mList.Serialize(serializer);
		}

		/// <summary>
		/// Implementation of IVDSerialise interface
		/// </summary>
		/// <param name="deserializer"></param>
		/// <param name="fieldname"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "streamed")
			{
				// Items are appended, not replacing existing ones, so loading into a non-empty
				// array keeps its old items. Truncated data throws EndOfStreamException.
				byte[] bval = System.Convert.FromBase64String((string)value);
				System.IO.MemoryStream ms = new System.IO.MemoryStream(bval);
				System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
				int nelem = br.ReadInt32();
				for (int i = 0; i < nelem; i++)
				{
					int val = br.ReadInt32();
					this.AddItem(val);
				}
				br.Close();
				return true;
			}
			else
				return mList.DeSerialize(deserializer, fieldname, value);
		}

		/// <summary>
		/// Sets the array item (Implementation of <see cref="MiviTro.Professional.vdCollections.IvdObjectCollection.SetValue"/> interface member)
		/// </summary>
		/// <param name="Index"></param>
		/// <param name="item"></param>
		public void SetValue(int Index, object item)
		{
			// Values that are not boxed ints are ignored without any error.
			if (item is int)
				this[Index] = (int)item;
		}

		Type MiviTro.Generics.IItemTypeCollection.ItemType
		{
			get
			{
				return typeof(int);
			}
		}

		#region IVDObjectCollection Implementation
		bool MiviTro.Professional.vdCollections.IvdObjectCollection.RemoveItem(object item)
		{
			try
			{
				// Convert.ToInt32 accepts strings and other numeric types; conversion failures are
				// swallowed and reported as false.
				return this.mList.RemoveItem(Convert.ToInt32(item));
			}
			catch(Exception) {}
			return false;
		}
		bool MiviTro.Professional.vdCollections.IvdObjectCollection.FindItem(object item)
		{
			int pos = -1;
			try
			{
				// Goes through the explicit interface implementation so the object-to-int
				// conversion and the -1 on failure are shared.
				pos = ((MiviTro.Professional.vdCollections.IvdObjectCollection)this).GetObjectRealPosition(Convert.ToInt32(item));
			}
			catch(Exception) {}
			return pos >= 0;
		}

		object MiviTro.Professional.vdCollections.IvdObjectCollection.Item(int Index)
		{
			return this[Index];
		}
		int MiviTro.Professional.vdCollections.IvdObjectCollection.GetObjectRealPosition(object item)
		{
			try
			{
				return this.mList.GetObjectRealPosition(Convert.ToInt32(item));
			}
			catch(Exception) {}
			return -1;
		}
		void MiviTro.Professional.vdCollections.IvdObjectCollection.InsertAt(int index, object item)
		{
			try
			{
				// A value that cannot be converted is dropped with no error and nothing is
				// inserted.
				this.mList.InsertAt(index, Convert.ToInt32(item));
			}
			catch(Exception) {}
		}

		void MiviTro.Professional.vdCollections.IvdObjectCollection.MakeIndexDictionary()
		{
			this.mList.MakeIndexDictionary();
		}
		void MiviTro.Professional.vdCollections.IvdObjectCollection.ClearIndexDictionary()
		{
			this.mList.ClearIndexDictionary();
		}

		void MiviTro.Professional.vdCollections.IvdObjectCollectionAddItem.AddItem(object value)
		{
			try
			{
				// An item that cannot be converted is skipped with no error.
				this.AddItem(Convert.ToInt32(value));
			}
			catch(Exception) {}
		}
		#endregion

		/// <summary>
		/// Gets a hashcode
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Reference-based like Equals, so the two stay consistent for hashed containers.
			return base.GetHashCode();
		}
	}
}
