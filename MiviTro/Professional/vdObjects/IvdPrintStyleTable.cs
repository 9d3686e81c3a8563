using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Render;
using System;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines a vdPrintStyleTable object. 
    /// </summary>
    [ComVisibleAttribute(true), Guid("8760C55C-CBF0-4577-BA8F-D41AC8DAC539")]
    public interface IvdPrintStyleTable
    {
        /// <summary>
        /// Gets the printer.
        /// </summary>
        /// <value>
        /// The printer.
        /// </value>
        vdPrint Printer { get; }

        /// <summary>
        /// Gets the name of the print style table.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the alphanumerical count of this object.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }

        /// <summary>
        /// Gets the vdPrintStyle specified by the index.
        /// </summary>
        /// <param name="index">The index.</param>
        vdPrintStyle this[int index] { get; }

        /// <summary>
        /// Initializes this vdPrintStyleTable object.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Imports the specified vtb file.
        /// </summary>
        /// <param name="name">The .vtb file name.</param>
        int Import(string name);

        /// <summary>
        /// Exports to a directory the current vdPrinter object.
        /// </summary>
        /// <param name="DirectoryName">The directory name.</param>
        int Export(string DirectoryName);

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        bool IsEmpty { get; }
    }
}
