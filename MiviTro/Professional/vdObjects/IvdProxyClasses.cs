using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// An array that holds <see cref="MiviTro.Professional.vdObjects.vdProxyClass"/>. A map of all types used in the application
    /// </summary>
    [ComVisibleAttribute(true), Guid("7197A12B-D722-4377-81B8-8C87BFC45EB3")]
    public interface IvdProxyClasses : IEnumerable
    {
        /// <summary>
        /// Adds a custom type to the collection.
        /// </summary>
        /// <param name="type">The type.</param>
        bool Add(Type type);
        /// <summary>
        /// Gets the count of the internal class types.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }
        /// <summary>
        /// Finds the name.
        /// </summary>
        /// <param name="Name">The name.</param>
        vdProxyClass FindName(string Name);
        /// <summary>
        /// Removes all internal classes.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Gets the <see cref="MiviTro.Professional.vdObjects.vdProxyClass"/> with the specified item.
        /// </summary>
        /// <value>
        /// The <see cref="MiviTro.Professional.vdObjects.vdProxyClass"/>.
        /// </value>
        /// <param name="item">The item.</param>
        vdProxyClass this[string item] { get; }
        /// <summary>
        /// Adds an object to the IvdProxyClasses. 
        /// </summary>
        void Add(byte proxytype, string CommonName, string FullTypeName, string DllName, string DllFileName);
    }
}
