using System;
using System.Collections;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// An ordered collection of strings.
    /// </summary>
    public class StringArray : BaseObject, IStringArray, IEnumerable, IVDSerialise, ICloneable, IvdValueTypeCollection, IListAdd
    {
        vdArray<string> mList = new vdArray<string>();

        public StringArray()
        {
        }

        /// <summary>
        /// A collection with the given strings.
        /// </summary>
        public StringArray(string[] items)
        {
            if (items != null) foreach (string s in items) AddItem(s);
        }

        public virtual void AddItem(string value)
        {
            mList.AddItem(value);
        }

        public void Add(string value)
        {
            AddItem(value);
        }

        void IListAdd.Add(object value)
        {
            AddItem(value as string);
        }

        public virtual void AddRange(StringArray c)
        {
            if (c == null) return;
            foreach (string s in c) AddItem(s);
        }

        /// <summary>
        /// Appends the strings of c; with ignoreDublicateValues the strings already here are skipped.
        /// </summary>
        public void AddRange(StringArray c, bool ignoreDublicateValues, bool ignoreCase)
        {
            if (c == null) return;
            foreach (string s in c)
            {
                if (ignoreDublicateValues && Contains(s, ignoreCase)) continue;
                AddItem(s);
            }
        }

        /// <summary>
        /// Appends the parts of value between the splitstr separators.
        /// </summary>
        public void AddSplit(string value, string splitstr)
        {
            if (value == null) return;
            foreach (string s in value.Split(new string[] { splitstr }, StringSplitOptions.None)) AddItem(s);
        }

        public virtual bool Contains(string value, bool ignoreCase)
        {
            return IndexOf(value, ignoreCase) >= 0;
        }

        /// <summary>
        /// True if the string is here (case sensitive).
        /// </summary>
        public bool Contains(string value)
        {
            return Contains(value, false);
        }

        int IndexOf(string value, bool ignoreCase)
        {
            for (int i = 0; i < Count; i++)
                if (string.Compare(this[i], value, ignoreCase, System.Globalization.CultureInfo.InvariantCulture) == 0) return i;
            return -1;
        }

        /// <summary>
        /// The stored string equal to value, or defaultValue when there is none.
        /// </summary>
        public virtual string GetValue(string value, bool ignoreCase, string defaultValue)
        {
            int i = IndexOf(value, ignoreCase);
            return i < 0 ? defaultValue : this[i];
        }

        public virtual int Count
        {
            get { return mList.Count; }
        }

        public virtual void RemoveAll()
        {
            mList.RemoveAll();
        }

        public virtual bool RemoveItem(string item)
        {
            return mList.RemoveItem(item);
        }

        public virtual string this[int index]
        {
            get { return mList[index]; }
            set { mList[index] = value; }
        }

        /// <summary>
        /// Sets the item at Index; values that are not strings are ignored.
        /// </summary>
        public virtual void SetValue(int Index, object item)
        {
            if (item is string) this[Index] = (string)item;
        }

        public virtual string[] ToStringArray()
        {
            string[] ret = new string[Count];
            for (int i = 0; i < Count; i++) ret[i] = this[i];
            return ret;
        }

        public void EnsureCapacity(int capacity)
        {
            mList.EnsureCapacity(capacity);
        }

        public virtual IEnumerator GetEnumerator()
        {
            return ((IEnumerable)mList).GetEnumerator();
        }

        public virtual object Clone()
        {
            StringArray ret = new StringArray();
            ret.AddRange(this);
            return ret;
        }

        public virtual void Serialize(Serializer serializer)
        {
            serializer.Serialize(this.Count, "_Count");
            foreach (string item in this) serializer.Serialize(item, "_Item");
        }

        public virtual bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "_Item")
            {
                AddItem(value as string);
                return true;
            }
            return fieldname == "_Count";
        }

        public override string ToString()
        {
            return Count.ToString() + " Items";
        }
    }
}
