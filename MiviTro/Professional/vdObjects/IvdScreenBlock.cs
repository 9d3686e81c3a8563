using MiviTro.Serialize;
using System;
using System.Windows.Forms;
using MiviTro.Actions;
using System.Runtime.InteropServices;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines a STATIC screen block on top of the design canvas. 
    /// </summary>
    [ComVisibleAttribute(true), Guid("D7A18ED7-697B-433b-A61E-6465A621C0EC")]
    public interface IvdScreenBlock
    {
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        int Width { get; set; }
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        int Height { get; set; }
        /// <summary>
        /// Gets or sets the left coordinate in screen pixels.
        /// </summary>
        /// <value>
        /// The left.
        /// </value>
        int Left { get; set; }
        /// <summary>
        /// Gets or sets the top.
        /// </summary>
        /// <value>
        /// The top.
        /// </value>
        int Top { get; set; }
        /// <summary>
        /// Gets or sets the edited block.
        /// </summary>
        /// <value>
        /// The block.
        /// </value>
        vdBlock Block { get; set; }
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        vdScreenBlock.LocationFlag Location { get; set; }
        /// <summary>
        /// Gets or sets the tranformation.
        /// </summary>
        /// <value>
        /// The tranformation.
        /// </value>
        vdScreenBlock.TranformationFlag Tranformation { get; set; }
        /// <summary>
        /// Gets or sets the rendermode.
        /// </summary>
        /// <value>
        /// The rendermode.
        /// </value>
        vdRender.Mode Rendermode { get; set; }
        /// <summary>
        /// Gets or sets the alpha blending.
        /// </summary>
        /// <value>
        /// The alpha blending.
        /// </value>
        byte AlphaBlending { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IvdScreenBlock" /> is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if visible; otherwise, <c>false</c>.
        /// </value>
        bool Visible { get; set; }


    }
}
