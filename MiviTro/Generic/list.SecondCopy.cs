/*
 * Provides a growable array list with typed indexing, append, removal and reversal, plus a struct
 * enumerator used by foreach. Items live in _items, with the first _size slots in use. Add grows
 * the array through EnsureCapacity and the private Capacity setter, and TrimToSize shrinks it the
 * same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MiviTro.Generic
{

    internal class list<T> : System.Collections.Generic.IEnumerable<T>
    {


        /// <summary>
        /// Slots from _size up to the array length are kept at default(T), because growth copies
        /// only used items and removal clears the freed slot.
        /// </summary>
        protected T[] _items;
        protected int _size;
        protected const int _defaultCapacity = 16;



        public list()
        {

            _items = new T[_defaultCapacity];

        }

        public list(int capacity)
        {
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("list:capacity < 0");
            _items = new T[capacity];
            _size = capacity;
        }


        /// <summary>
        /// Replaces the backing array with one of the requested length and copies the used items
        /// over. Setting it below the item count throws. Setting it to 0 allocates a 16-slot array,
        /// so TrimToSize on an empty list leaves 16 slots.
        /// </summary>
        private int Capacity
        {
            get { return _items.Length; }

            set
            {

                if (value != _items.Length)
                {
                    if (value < _size)
                    {
                        throw new ArgumentOutOfRangeException("list:value < _size");
                    }
                    if (value > 0)
                    {

                        T[] items = new T[value];
                        if (this._size > 0)
                        {
                            Array.Copy(this._items, 0, items, 0, this._size);
                        }
                        this._items = items;
                    }
                    else
                    {
                        this._items = new T[_defaultCapacity];
                    }
                }
            }
        }

        /// <summary>
        /// Grows by doubling the current length, or to 16 from an empty array, but never to less
        /// than min. Example: length 16 and min 17 gives 32; length 4 and min 20 gives 20.
        /// </summary>
        private void EnsureCapacity(int min)
        {

            if (this._items.Length < min)
            {
                Int32 num = (this._items.Length == 0) ? _defaultCapacity : (this._items.Length * 2);
                if (num < min)
                {
                    num = min;
                }
                Capacity = num;
            }
        }

        public virtual Int32 Count
        {
            get { return this._size; }
        }



        /// <summary>
        /// Clears only the used slots before resetting the count; the array length is kept.
        /// </summary>
        public virtual void Clear()
        {
            Array.Clear(this._items, 0, this._size);
            this._size = 0;
        }

        public virtual void Reverse()
        {
            this.Reverse(0, Count);
        }

        private void Reverse(Int32 index, Int32 count)
        {

            if ((index < 0) || (count < 0))
            {
                throw new ArgumentOutOfRangeException("list:(index < 0 || count < 0)");
            }
            if ((this._size - index) < count)
            {
                throw new ArgumentException("list:(_size - index < count)");
            }
            Array.Reverse(this._items, index, count);
        }

        /// <summary>
        /// Shifts later items one slot left and clears the freed last slot so it no longer refers
        /// to the removed item.
        /// </summary>
        public virtual void RemoveAt(Int32 index)
        {
            if ((index < 0) || (index >= this._size))
            {
                throw new ArgumentOutOfRangeException("list:((index < 0) || (index >= this._size))");
            }
            this._size -= 1;
            if (index < this._size)
            {
                Array.Copy(this._items, (index + 1), this._items, index, (this._size - index));
            }
            this._items[this._size] = default(T);
        }

        // return this._items[index]
        public virtual T this[int index]
        {
            get
            {

                // if (index < 0 || index>= this._size) ->exception
                if (index < 0 || index >= this._size)
                {
                    throw new ArgumentOutOfRangeException("list:(index < 0 || index >= _size)");
                }
                // return this._items[index]
                return this._items[index];
            }

            set
            {

                // if (index < 0 || index>= this._size) ->exception
                if (index < 0 || index >= this._size)
                {
                    throw new ArgumentOutOfRangeException("list:(index < 0 || index >= _size)");

                }
                else
                {
                    this._items[index] = value;
                }

            }
        }

        /// <summary>
        /// Returns the index where the item was stored, which is the count before the call.
        /// </summary>
        public virtual Int32 Add(T value)
        {
            if (_size == _items.Length)
            {
                EnsureCapacity(_size + 1);
            }
            _items[_size] = value;
            return _size++;
        }

        public virtual void TrimToSize()
        {
            Capacity = _size;
        }



        #region IEnumerable Members

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new Enumerator(this);
        }

        #endregion



        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        #region Enumerator Struct

        /// <summary>
        /// Captures the array reference and the last used index when created, so items added
        /// afterwards are not enumerated.
        /// </summary>
        public struct Enumerator : IEnumerator<T>, IEnumerator
        {

            list<T> list;
            T[] items;
            

            int index;
            int endIndex;
            internal Enumerator(list<T> list)
            {
                this.list = list;
                this.items = list._items;
                index = -1;
                endIndex = list._size - 1;


            }

            public void Dispose()
            {
            }


            /// <summary>
            /// Stops once index reaches the last used index; for an empty list endIndex is -1, so
            /// the first call returns false.
            /// </summary>
            public bool MoveNext()
            {

                if (index == endIndex)
                {
                    return false;
                }
                index++;
                return true;


            }

            void IEnumerator.Reset()
            {
                index = -1;
            }

            // generic declare
            public T Current
            {
                get
                {
                    return items[index];
                }
            }

            // interface return
            Object IEnumerator.Current
            {
                get
                {
                    return items[index];
                }
            }
        }
        #endregion

    }
}
