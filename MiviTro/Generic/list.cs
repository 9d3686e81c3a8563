/*
 * A growable array list: items live in _items, the first _size slots are in use, and the array
 * doubles as it grows. Indexing is checked against _size, removal shifts later items down, and
 * TrimToSize shrinks the array to the used length. The enumerator walks the array reference and
 * end index taken when it is created.
 */
using System;
namespace MiviTro.Generic
{
	public class list<T> : System.Collections.Generic.IEnumerable<T>
	{
		protected const int _defaultCapacity = 16;
		protected T[] _items;
		protected int _size;

		public list()
		{
			this._items=new T[_defaultCapacity];
		}
		public list(int capacity)
		{
			if(capacity<0) 
				throw new System.ArgumentOutOfRangeException("list:capacity < 0");
			this._items=new T[capacity];
			this._size=capacity;
		}

		private int Capacity
		{
			get
			{
				return this._items.Length;
			}
			set
			{
				// A value of zero reallocates the default 16 slots instead of an empty array, so
				// trimming an empty list still leaves 16 slots.
				if(value!=this._items.Length)
				{
					if(value<this._size)
					{
						throw new System.ArgumentOutOfRangeException("list:value < _size");
					}
					if(value>0)
					{
						T[] array = new T[value];
						if(this._size>0)
						{
							System.Array.Copy(this._items,0,array,0,this._size);
						}
						this._items=array;
					}
					else
					{
						this._items=new T[_defaultCapacity];
					}
				}
			}
		}
		private void EnsureCapacity(int min)
		{
			if(this._items.Length < min)
			{
				// A full 16-slot array grows to 32 and an empty array becomes 16; if min is larger
				// than either, min is used.
				int num = (this._items.Length == 0)?MiviTro.Generic.list<T>._defaultCapacity:(this._items.Length*2);
				if(num < min)
				{
					num = min;
				}
				this.Capacity=num;
			}
		}

		public virtual int Count
		{
			get {return this._size;}
		}
		public virtual void Clear()
		{
			// Clears the used slots so removed references are not kept alive.
			System.Array.Clear(this._items,0,this._size);
			this._size=0;
		}
		public virtual void Reverse()
		{
			this.Reverse(0,this.Count);
		}
		private void Reverse(int index,int count)
		{
			if (index < 0 || count < 0)
			{
				throw new System.ArgumentOutOfRangeException("list:(index < 0 || count < 0)");
			}
			if (this._size - index < count)
			{
				throw new System.ArgumentException("list:(_size - index < count)");
			}
			System.Array.Reverse(this._items,index,count);
		}
		public virtual void RemoveAt(int index)
		{
			if(index < 0 || index >= this._size)
			{
				throw new System.ArgumentOutOfRangeException("list:((index < 0) || (index >= this._size))");
			}
			this._size--;
			if(index < this._size)
			{
				// Shifts the tail down one slot; removing index 1 of 4 copies items 2 and 3 into
				// slots 1 and 2.
				System.Array.Copy(this._items,index+1,this._items,index,this._size-index);
			}
			// Clears the now unused last slot.
			this._items[this._size]=default(T);
		}
		public virtual T this[int index]
		{
			get
			{
				if (index < 0 || index >= this._size)
				{
					throw new System.ArgumentOutOfRangeException("list:(index < 0 || index >= _size)");
				}
				return this._items[index];
			}
			set
			{
				if (index < 0 || index >= this._size)
				{
					throw new System.ArgumentOutOfRangeException("list:(index < 0 || index >= _size)");
				}
				this._items[index]=value;
			}
		}
		public virtual int Add(T value)
		{
			if(this._size==this._items.Length) this.EnsureCapacity(this._size+1);
			this._items[this._size]=value;
			// Returns the index where the value was stored.
			return this._size++;
		}
		public virtual void TrimToSize()
		{
			this.Capacity=this._size;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (System.Collections.IEnumerator)new MiviTro.Generic.list<T>.Enumerator(this);
		}
		System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
		{
			return (System.Collections.Generic.IEnumerator<T>)new MiviTro.Generic.list<T>.Enumerator(this);
		}

		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		public struct Enumerator : System.Collections.Generic.IEnumerator<T>, System.IDisposable, System.Collections.IEnumerator
		{
			private MiviTro.Generic.list<T> list;
			private T[] items;
			private int index;
			private int endIndex;
			internal Enumerator(MiviTro.Generic.list<T> list)
			{
				this.list = list;
				items=list._items;
				index=-1;
				// The end is fixed at creation, so items added later are not visited, and after a
				// regrowth the old array is still read.
				endIndex=list._size-1;
			}
			public void Dispose()
			{
			}
			public bool MoveNext()
			{
				// An empty list has endIndex -1, equal to the starting index, so it yields
				// nothing.
				if (index == endIndex) return false;
				index++;
				return true;
			}
			void System.Collections.IEnumerator.Reset()
			{
				this.index = -1;
			}
			public T Current
			{
				get {return items[index];}
			}
			object System.Collections.IEnumerator.Current
			{
				get
				{
					return items[index];
				}
			}
		}
	}
}
