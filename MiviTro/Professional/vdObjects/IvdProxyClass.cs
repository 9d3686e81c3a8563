using MiviTro.Serialize;
using System.Runtime.InteropServices;
using System;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Base change Interface
    /// </summary>
    [ComVisibleAttribute(true), Guid("D754B997-F617-46CB-AA57-0759FC2915B9")]
    public interface IvdProxyClass
    {
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Clone();
        /// <summary>
        /// Gets or sets the common name.
        /// </summary>
        /// <value>
        /// The common name.
        /// </value>
        string CommonName { get; set; }
        /// <summary>
        /// Gets or sets the name of the DLL.
        /// </summary>
        /// <value>
        /// The name of the DLL.
        /// </value>
        string DllName { get; set; }
        /// <summary>
        /// Gets or sets the full name of the type.
        /// </summary>
        /// <value>
        /// The full name of the type.
        /// </value>
        string FullTypeName { get; set; }
        /// <summary>
        /// Gets or sets the type of the proxy.
        /// </summary>
        /// <value>
        /// The type of the proxy.
        /// </value>
        byte ProxyType { get; set; }
    }
}
