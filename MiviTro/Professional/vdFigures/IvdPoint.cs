/*
 * Declares the COM-visible point figure contract, which adds only an insertion point and an
 * extrusion vector to IvdFigure.
 */
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for vdPoint
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("33905223-2266-4A2A-B74B-C713EF1FF485")]
    public interface IvdPoint : vdPrimaries.IvdFigure
    {
        gPoint InsertionPoint { get; set; }
        MiviTro.Geometry.Vector ExtrusionVector { get; set; }

    }
}
