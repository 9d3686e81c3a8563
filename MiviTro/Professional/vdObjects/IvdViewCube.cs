using System.Runtime.InteropServices;
using System.Drawing;
using System;
using MiviTro.Serialize;
using MiviTro.Actions;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// An interface for vdViewCube object. 
    /// </summary>
    [Guid("C8B8C40F-998E-4696-856E-0D5BBC33BA74"), ComVisible(true)]
    public interface IvdViewCube
    {
        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        vdViewCube.CubeSize Size { get; set; }
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        vdViewCube.CubeLocationFlag Location { get; set; }
        /// <summary>
        /// Gets or sets the opacity.
        /// </summary>
        /// <value>
        /// The opacity.
        /// </value>
        byte Opacity { get; set; }
        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        vdViewCube.ViewCubeDisplayFlags Display { get;set; }
        /// <summary>
        /// Tests whether the screen point x, y falls on the view cube. The coordinates are in the
        /// same pixel space as the cube's Location and Size, so the caller can decide whether a
        /// mouse event belongs to the cube.
        /// </summary>
        bool ContainsMouse(int x, int y);
    }
}
