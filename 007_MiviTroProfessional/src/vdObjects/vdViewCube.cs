using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Cube is 0 and Compass is 1; COM hosts see these numbers, so renumbering breaks them.
    /// </summary>
    [ComVisible(true)]
    public enum CubePickItemTypeFlag : int
    {
        Cube = 0,
        Compass = 1,
    }

    [ComVisible(true), Guid("1F9CFE35-F24B-48a8-8027-2CDE0EE67071")]
    public interface IViewCubeClickArgs
    {
        vdViewCube sender { get; }
        int PickId { get; }
        CubePickItemTypeFlag PickItemType { get; }
        IvdRenderingView Renderview { get; }
        Vector PickVector { get; }
        vdView DefaultCalculatedView { get; }
        /// <summary>
        /// Cancel is the only settable member, so it is how a handler reports back to the code
        /// raising the click.
        /// </summary>
        bool Cancel { get; set; }
    }
}
