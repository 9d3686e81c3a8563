using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for the vdPolyhatch class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("3C91EC01-EE12-4D3A-8AC5-C7992A1AEBDD")]
    public interface IvdPolyhatch : vdPrimaries.IvdFigure, vdObjects.IvdHatchFigure
    {
        /// <summary>
        /// Not used
        /// </summary>
        vdPolyCurves PolyCurves { get; }
        /// <summary>
        /// Thicness used in rendering and 3d table building
        /// </summary>
        double Thickness { get; set; }
        /// <summary>
        /// Not used
        /// </summary>
        Geometry.Vector ExtrusionVector { get; set; }

        /// <summary>
        /// Converts the vdPolyhatch to vdPolyface
        /// </summary>
        vdPolyface ToMesh(int CurveResolution);
        /// <summary>
        /// This function calculate automatically the points that describe the polyhatch in order to support the vertices normal.
        /// </summary>
        bool ApplyAutoNormal();
    }
}
