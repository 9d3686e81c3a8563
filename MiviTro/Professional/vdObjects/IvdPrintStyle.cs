using System.Runtime.InteropServices;
using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines the vdPrintStyle properties.
    /// </summary>
    [ComVisibleAttribute(true), Guid("EF683A22-C95B-4aa4-81E6-196DF57F00D8")]
    public interface IvdPrintStyle
    {
        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        int Index { get; }

        /// <summary>
        /// Gets or sets the red component of the color of this instance.
        /// </summary>
        /// <value>
        /// The red.
        /// </value>
        int red { get; set; }
        /// <summary>
        /// Gets or sets the green component of the color of this instance.
        /// </summary>
        /// <value>
        /// The green.
        /// </value>
        int green { get; set; }
        /// <summary>
        /// Gets or sets the blue component of the color of this instance.
        /// </summary>
        /// <value>
        /// The blue.
        /// </value>
        int blue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use color].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use color]; otherwise, <c>false</c>.
        /// </value>
        bool useColor { get; set; }

        /// <summary>
        /// Gets or sets the intensity.
        /// </summary>
        /// <value>
        /// The intensity.
        /// </value>
        int Intensity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [gray scale].
        /// </summary>
        /// <value>
        /// <c>true</c> if [gray scale]; otherwise, <c>false</c>.
        /// </value>
        bool GrayScale { get; set; }

        /// <summary>
        /// Gets or sets the width of the line.
        /// </summary>
        /// <value>
        /// The width of the line.
        /// </value>
        double LineWeight { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        bool IsEmpty { get; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the fill style.
        /// </summary>
        /// <value>
        /// The fill style.
        /// </value>
        PSFillStyleFlag FillStyle { get; set; }

        /// <summary>
        /// Gets or sets the type of the line.
        /// </summary>
        /// <value>
        /// The type of the line.
        /// </value>
        PSLineTypeFlag LineType { get; set; }
    }
}
