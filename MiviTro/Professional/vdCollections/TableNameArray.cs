/*
 * Keeps a set of string names with no case-insensitive repeats, in a SortedList whose key and
 * value are both the name, so enumeration and indexing follow case-insensitive sorted order.
 * AddRange, Clone and DeSerialize all add through AddItem, so each of them drops repeats.
 * Serialize writes a count and then each name as an "_Item" field, which DeSerialize reads back
 * one at a time.
 */
using System;
using System.Collections.Generic;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.Collections;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a collection with string items.
    /// </summary>
	internal class TableNameArray:StringArray
	{
        private SortedList mcollection = new SortedList(System.Collections.CaseInsensitiveComparer.Default);
       /// <summary>
        /// Constructor
        /// </summary>
		public TableNameArray()
		{
        }
        public override void AddItem(string value)
        {
            // Repeats are found case-insensitively, so adding "Layer" and then "LAYER" keeps one
            // entry spelled "Layer".
            if (mcollection.Contains (value)) return;
            mcollection.Add(value, value);
        }
        public override void AddRange(StringArray c)
        {
            foreach (string item in c) AddItem(item);
        }

        public override int Count
        {
            get { return mcollection.Count; }
        }

        public override IEnumerator GetEnumerator()
        {
            return mcollection.GetKeyList().GetEnumerator();
        }
        public override void RemoveAll()
        {
            mcollection.Clear();
        }

        public override string this[int index]
        {
            get { return mcollection.GetByIndex(index) as string; }
            // Replaces only the stored value at that sorted position; the key used for lookups and
            // enumeration stays the same.
            set { mcollection.SetByIndex(index, value); }
        
        }
        public override string[] ToStringArray()
        {
            string[] arr= new string[this.Count];
            mcollection.Values.CopyTo(arr, 0);
            return arr;
        }
        public override bool Contains(string value, bool ignoreCase)
        {
            // Lookup uses the list's comparer, so matching is case-insensitive whatever ignoreCase
            // says.
            return mcollection.Contains(value);
        }
        public override object Clone()
        {
            TableNameArray mn = new TableNameArray();
            mn.AddRange (this);
            return mn;
        }
        public override string GetValue(string value, bool ignoreCase, string defaultValue)
        {
            if (mcollection.Contains(value)) return mcollection[value] as string;
            else return defaultValue;
        }
        public override void SetValue(int Index, object item)
        {
            base.SetValue(Index, item);
        }
        public override void Serialize(Serializer serializer)
        {
            serializer.Serialize(this.Count, "_Count");
            foreach (object item in this) serializer.Serialize(item, "_Item");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname,object value)
        {
            // "_Count" and any null or other field return false here; the count is not needed
            // because the list is rebuilt one item at a time.
            if (fieldname == "_Item" && value != null) AddItem((string)value);
            else return false;
            return true;
        }

        public override bool RemoveItem(string item)
        {
            if (this.Contains(item, true))
            {
                mcollection.Remove(item);
                return true;
            }
            return false;
        }
    }
}
