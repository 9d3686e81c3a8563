using System;
using System.Collections.Generic;
using MiviTro.Serialize;
using System.Runtime.InteropServices;
using System.Collections;

namespace MiviTro.Geometry
{
	/// <summary>
	/// A C# generic class for storing indexed unique collection of <see cref="System.Int32"/> type members
	/// </summary>
	[System.ComponentModel.TypeConverter()]
	[System.ComponentModel.Editor(typeof(MiviTro.Generics.vdCollectionDialogEditorNOSorted), typeof(System.Drawing.Design.UITypeEditor))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IInt32UniqueArray)), Guid("8DDF51DD-AD1A-4825-8EFF-65F811C22544")]
	public class Int32UniqueArray : BaseObject, IEnumerable, IVDSerialise, IInt32UniqueArray
	{
		/// <summary>
		/// Maps each value to its index in marr. Both structures must change together, since Count
		/// comes from this map while indexing reads marr.
		/// </summary>
		Dictionary<int, int> mitems = new Dictionary<int, int>();
		MiviTro.Generics.vdArray<int> marr = new MiviTro.Generics.vdArray<int>();
		/// <summary>
		/// Default constructor
		/// </summary>
		public Int32UniqueArray()
			: base()
		{
		}

		/// <summary>
		/// Gets the count of collection items
		/// </summary>
		public int Count
		{
			get
			{
				return mitems.Count;
			}
		}

		/// <summary>
		/// Removes an item
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool RemoveItem(int value)
		{
			// The lookup must run before the map entry is removed, because the position comes from
			// the map.
			int pos = this.FindValue(value);
			if (pos < 0)
				return false;
			mitems.Remove(value);
			// Removing from the middle shifts later items in marr down, so their stored indices
			// in mitems are renumbered to the new positions.
			marr.RemoveAt(pos);
			for (int i = pos; i < marr.Count; i++)
				mitems[marr[i]] = i;
			return true;
		}

		/// <summary>
		/// Adds an item, if item exists returns the exist item, else a new item is added to the end of the collection and returns the new item index
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int AddItem(int value)
		{
			// A duplicate is not added; the index it first got is returned. Adding 5, 7, 5 returns
			// 0, 1, 0 and Count is 2.
			if (this.mitems.ContainsKey(value))
				return mitems[value];
			int count = marr.Count;
			mitems.Add(value, count);
			marr.AddItem(value);
			return count;
		}

		/// <summary>
		/// Gets a collection item
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int this[int index]
		{
			get
			{
				return marr[index];
			}
		}

		/// <summary>
		/// Removes all items
		/// </summary>
		public void RemoveAll()
		{
			// Both structures are cleared so the value map and the list stay in step.
			marr.RemoveAll();
			this.mitems.Clear();
		}

		#region IVDSerialise Members

		/// <summary>
		/// Implements the IVDSerialise interface
		/// </summary>
		/// <param name="serializer"></param>
		public void Serialize(Serializer serializer)
		{
			bool exportstream = ((int)serializer.vdExportFlags & 1) != 0;
			if (exportstream)
			{
				try
				{
					System.IO.MemoryStream ms = new System.IO.MemoryStream();
					System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
					// Layout matches DeSerialize: an Int32 count, then each Int32 value in index
					// order.
					bw.Write(this.Count);
					for (int i = 0; i < this.Count; i++)
						bw.Write(this[i]);
					bw.Flush();
					serializer.Serialize(Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length), "streamed");
					bw.Close();
					return;
				}
				catch { }
			}
			// Fallback form, also used when the streamed write throws: one "_Item" field per
			// value.
			for (int i = 0; i < this.Count; i++)
				serializer.Serialize(this[i], "_Item");
		}

		/// <summary>
		/// Implements the IVDSerialise interface
		/// </summary>
		/// <param name="deserializer"></param>
		/// <param name="fieldname"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "streamed")
			{
				byte[] bval = System.Convert.FromBase64String((string)value);
				System.IO.MemoryStream ms = new System.IO.MemoryStream(bval);
				System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
				int nelem = br.ReadInt32();
				for (int i = 0; i < nelem; i++)
				{
					int val = br.ReadInt32();
					// Loading goes through AddItem, so duplicates in the data are collapsed and
					// existing items are kept.
					this.AddItem(val);
				}
				br.Close();
				return true;
			}
			// A null "_Item" value is reported as not handled; a value that is not a boxed int
			// throws on the cast.
			if (fieldname == "_Item" && value != null)
				this.AddItem((int)value);
			else
				return false;
			return true;
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Iterates trough all elements
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return marr.GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Returns the given value position, or -1 if it is not contained
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public int FindValue(int value)
		{
			// O(1) lookup through the value map instead of scanning marr.
			if (mitems.ContainsKey(value))
				return mitems[value];
			return -1;
		}

		/// <summary>
		/// Returns a string representation of this object
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Count.ToString() + " Items";
		}
	}
}
