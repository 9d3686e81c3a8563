using System;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// An interface to define a handle of a vdFigure. 
    /// </summary>
    [ComVisibleAttribute(true), Guid("599E9748-0C11-4788-ACDE-3EB63449255E")]
    public interface IvdHandle
    {
        /// <summary>
        /// Returns true if this handle is equal to
        /// the other Handle
        /// </summary>
        bool Equals(vdHandle p);
        /// <summary>
        /// Sets the handle from a string.
        /// </summary>
        /// <param name="str">The string.</param>
        void FromString(string str);
        /// <summary>
        /// Sets the internal value from long.
        /// </summary>
        /// <param name="value">The value.</param>
        void InternalSetValue(ulong value);
        /// <summary>
        /// Sets the value from string.
        /// </summary>
        /// <param name="str">The string.</param>
        void SetValueFromString(string str);
        /// <summary>
        /// Returns the value of the string.
        /// </summary>
        /// <returns>The string.</returns>
        string ToString();
        /// <summary>
        /// Converts the value to a string.
        /// </summary>
        string ToStringValue();
        /// <summary>
        /// Gets the internal value of the handle of the vdFigure.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        ulong Value { get; }
    }
}
