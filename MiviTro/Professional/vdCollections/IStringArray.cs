using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;


namespace MiviTro.Professional.vdCollections 
{
    /// <summary>
    /// Specifies an array of strings
    /// </summary>
    [Guid("B94385BD-6A7A-4A50-A2BE-A9A3E8D5A7DF"), ComVisible(true)]
    public interface IStringArray : IEnumerable
	{
        /// <summary>
        /// Add new item to array.
        /// </summary>
        void AddItem(string value);
        /// <summary>
        /// Add the strings of c to array.
        /// </summary>
        void AddRange(StringArray c);
        /// <summary>
        /// This method add the strings of c to array.
        /// </summary>
        /// <param name="c">the string array to add.</param>
        /// <param name="ignoreDublicateValues">if true and value exists, this method do not add that value.</param>
        /// <param name="ignoreCase">specifies whether this method case-sensitive whens it compare strings</param>
        void AddRange(StringArray c, bool ignoreDublicateValues, bool ignoreCase);
        /// <summary>
        /// This method check array for a specified value
        /// </summary>
        /// <param name="value">The value to locate in array</param>
        /// <param name="ignoreCase">specifies whether this method case-sensitive whens it compare strings</param>
        bool Contains(string value, bool ignoreCase);
        /// <summary>
        /// Gets the number of the elements contained in array
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Clear all items from array.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Reads or writes the string at a zero-based position.
        /// </summary>
        string this[int index] { get;set; }
        /// <summary>
        /// Converts all items of the array to a single string.
        /// </summary>
        string ToString();
        /// <summary>
        /// Converts all items of the array to a string array .
        /// </summary>
        string[] ToStringArray();
        /// <summary>
        /// Set the capacity of the array specifiels. In fact allocte space for items
        /// </summary>
        void EnsureCapacity(int capacity);
        /// <summary>
        /// Splits value at each splitstr and adds every piece.
        /// </summary>
        void AddSplit(string value, string splitstr);
    }
}
