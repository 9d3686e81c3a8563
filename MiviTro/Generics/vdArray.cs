using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Serialize;

namespace MiviTro.Generics
{
	/// <summary>
	/// A growing array of T items. The backing array (ArrayItems) can be longer than Count.
	/// Browsable, unlike its IListPosition, so that lists (a polyline's VertexList) show in the property grid.
	/// </summary>
	[System.ComponentModel.Browsable(true)]
	public class vdArray<T> : IEnumerable<T>, ICloneable, IListPosition
	{
		T[] mItems;
		int mCount;
		Dictionary<T, int> mIndexDictionary = null;

		/// <summary>
		/// Creates an empty array.
		/// </summary>
		public vdArray()
		{
			mItems = new T[4];
		}

		/// <summary>
		/// Creates an array that uses the given items as its backing store.
		/// </summary>
		public vdArray(T[] items)
		{
			mItems = items ?? new T[4];
			mCount = items == null ? 0 : items.Length;
		}

		/// <summary>
		/// Creates an empty array with the given capacity.
		/// </summary>
		public vdArray(int capacity)
		{
			mItems = new T[Math.Max(capacity, 1)];
		}

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		public int Count { get { return mCount; } }

		/// <summary>
		/// Gets the backing array itself; only the first Count items are valid.
		/// </summary>
		public T[] ArrayItems { get { return mItems; } }

		/// <summary>
		/// Gets or sets the item at index.
		/// </summary>
		public virtual T this[int index]
		{
			get
			{
				if (index < 0 || index >= mCount) throw new ArgumentOutOfRangeException("index");
				return mItems[index];
			}
			set
			{
				if (index < 0 || index >= mCount) throw new ArgumentOutOfRangeException("index");
				ClearIndexDictionary();
				mItems[index] = value;
			}
		}

		/// <summary>
		/// Makes room for at least capacity items.
		/// </summary>
		public void EnsureCapacity(int capacity)
		{
			if (mItems.Length >= capacity) return;
			int newsize = Math.Max(capacity, mItems.Length * 2);
			T[] ar = new T[newsize];
			Array.Copy(mItems, ar, mCount);
			mItems = ar;
		}

		/// <summary>
		/// Appends an item; returns true when it was added.
		/// </summary>
		public virtual bool AddItem(T item)
		{
			EnsureCapacity(mCount + 1);
			mItems[mCount] = item;
			if (mIndexDictionary != null && !mIndexDictionary.ContainsKey(item)) mIndexDictionary.Add(item, mCount);
			mCount++;
			return true;
		}

		/// <summary>
		/// Appends all items of the given collection.
		/// </summary>
		public void AddRange(IEnumerable<T> items)
		{
			if (items == null) return;
			foreach (T item in items) AddItem(item);
		}

		public bool IsValidIndex(int index) { return index >= 0 && index < mCount; }
		public bool IsValidRemoveIndex(int index) { return IsValidIndex(index); }
		public bool IsValidInsertIndex(int index) { return index >= 0 && index <= mCount; }

		/// <summary>
		/// Inserts an item at index; an index at Count appends.
		/// </summary>
		public virtual void InsertAt(int index, T item)
		{
			if (!IsValidInsertIndex(index)) throw new ArgumentOutOfRangeException("index");
			EnsureCapacity(mCount + 1);
			if (index < mCount) Array.Copy(mItems, index, mItems, index + 1, mCount - index);
			mItems[index] = item;
			mCount++;
			ClearIndexDictionary();
		}

		/// <summary>
		/// Removes the item at index.
		/// </summary>
		public virtual void RemoveAt(int index)
		{
			if (!IsValidRemoveIndex(index)) throw new ArgumentOutOfRangeException("index");
			mCount--;
			if (index < mCount) Array.Copy(mItems, index + 1, mItems, index, mCount - index);
			mItems[mCount] = default(T);
			ClearIndexDictionary();
		}

		/// <summary>
		/// Removes the last item, if any.
		/// </summary>
		public void RemoveLast()
		{
			if (mCount > 0) RemoveAt(mCount - 1);
		}

		/// <summary>
		/// Removes the first occurrence of item; returns false if it is not present.
		/// </summary>
		public virtual bool RemoveItem(T item)
		{
			int i = GetObjectRealPosition(item);
			if (i < 0) return false;
			RemoveAt(i);
			return true;
		}

		/// <summary>
		/// Removes all items.
		/// </summary>
		public virtual void RemoveAll()
		{
			Array.Clear(mItems, 0, mCount);
			mCount = 0;
			ClearIndexDictionary();
		}

		/// <summary>
		/// Returns the index of item, or -1.
		/// </summary>
		public int GetObjectRealPosition(T item)
		{
			if (mIndexDictionary != null && item != null)
			{
				int i;
				if (mIndexDictionary.TryGetValue(item, out i)) return i;
				return -1;
			}
			return Array.IndexOf(mItems, item, 0, mCount);
		}

		/// <summary>
		/// Builds an item-to-index dictionary that speeds up GetObjectRealPosition until the order changes.
		/// </summary>
		public void MakeIndexDictionary()
		{
			mIndexDictionary = new Dictionary<T, int>();
			for (int i = 0; i < mCount; i++)
			{
				if (mItems[i] != null && !mIndexDictionary.ContainsKey(mItems[i])) mIndexDictionary.Add(mItems[i], i);
			}
		}

		public void ClearIndexDictionary()
		{
			mIndexDictionary = null;
		}

		/// <summary>
		/// Gets the last item (default if empty).
		/// </summary>
		public T last()
		{
			return mCount == 0 ? default(T) : mItems[mCount - 1];
		}

		public void Sort()
		{
			Array.Sort(mItems, 0, mCount);
			ClearIndexDictionary();
		}

		public void Sort(IComparer<T> comparer)
		{
			Array.Sort(mItems, 0, mCount, comparer);
			ClearIndexDictionary();
		}

		/// <summary>
		/// Sorts the items by the given keys (one key per item).
		/// </summary>
		public void SortByKeys(int[] keys)
		{
			int[] k = new int[mCount];
			Array.Copy(keys, k, mCount);
			Array.Sort(k, mItems, 0, mCount);
			ClearIndexDictionary();
		}

		/// <summary>
		/// Sorts the items by the given real keys (one key per item), smallest first.
		/// </summary>
		public void SortByKeys(double[] keys)
		{
			double[] k = new double[mCount];
			Array.Copy(keys, k, mCount);
			Array.Sort(k, mItems, 0, mCount);
			ClearIndexDictionary();
		}

		/// <summary>
		/// Sorts the items by the given text keys (one key per item), in ordinal order.
		/// </summary>
		public void SortByKeys(string[] keys)
		{
			string[] k = new string[mCount];
			Array.Copy(keys, k, mCount);
			Array.Sort(k, mItems, 0, mCount, StringComparer.Ordinal);
			ClearIndexDictionary();
		}

		public void Reverse()
		{
			Array.Reverse(mItems, 0, mCount);
			ClearIndexDictionary();
		}

		/// <summary>
		/// Moves item to the start (ToBack true) or to the end of the array.
		/// </summary>
		public void ChangeOrder(T item, bool ToBack)
		{
			int i = GetObjectRealPosition(item);
			if (i < 0) return;
			RemoveAt(i);
			if (ToBack) InsertAt(0, item);
			else AddItem(item);
		}

		/// <summary>
		/// Swaps the positions of two items; returns false if either is not present.
		/// </summary>
		public bool Swap(T item1, T item2)
		{
			int i1 = GetObjectRealPosition(item1);
			int i2 = GetObjectRealPosition(item2);
			if (i1 < 0 || i2 < 0) return false;
			mItems[i1] = item2;
			mItems[i2] = item1;
			ClearIndexDictionary();
			return true;
		}

		public virtual object Clone()
		{
			vdArray<T> ret = (vdArray<T>)MemberwiseClone();
			ret.mItems = new T[Math.Max(mCount, 1)];
			Array.Copy(mItems, ret.mItems, mCount);
			ret.mIndexDictionary = null;
			return ret;
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < mCount; i++) yield return mItems[i];
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Writes the count and then each item.
		/// </summary>
		public virtual void Serialize(Serializer serializer)
		{
			serializer.Serialize(this.Count, "_Count");
			for (int i = 0; i < mCount; i++) serializer.Serialize(mItems[i], "_Item");
		}

		/// <summary>
		/// Reads the fields written by Serialize.
		/// </summary>
		public virtual bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "_Count")
			{
				EnsureCapacity(Convert.ToInt32(value));
				return true;
			}
			if (fieldname == "_Item")
			{
				AddItem((T)value);
				return true;
			}
			return false;
		}

		#region IListPosition
		// a cursor over the items, for the collections that expose their list as IListPosition
		int mCurrentIndex = -1;
		object IListPosition.Current { get { return (mCurrentIndex >= 0 && mCurrentIndex < mCount) ? (object)mItems[mCurrentIndex] : null; } }
		int IListPosition.CurrentIndex { get { return mCurrentIndex; } }
		void IListPosition.SetCurrentIndex(int index) { mCurrentIndex = index; }
		object IListPosition.Start() { mCurrentIndex = 0; return ((IListPosition)this).Current; }
		object IListPosition.Last() { mCurrentIndex = mCount - 1; return ((IListPosition)this).Current; }
		object IListPosition.Next() { if (mCurrentIndex < mCount) mCurrentIndex++; return ((IListPosition)this).Current; }
		object IListPosition.Previous() { if (mCurrentIndex >= 0) mCurrentIndex--; return ((IListPosition)this).Current; }
		bool IListPosition.SetPosition(object entity)
		{
			if (!(entity is T)) return false;
			int i = GetObjectRealPosition((T)entity);
			if (i < 0) return false;
			mCurrentIndex = i;
			return true;
		}
		#endregion
	}
}
