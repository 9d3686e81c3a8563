/*
 * Declares the COM-visible ellipse contract, which combines curve and hatch-figure members with a
 * settable center, axis lengths, major-axis angle and start and end angles.
 */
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
    /// Interface for vdEllipse.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("BC9F2A48-DCA7-4DBE-B966-EF324ED47150")]
    public interface IvdEllipse : IvdCurve, vdObjects.IvdHatchFigure
    {
        gPoint Center { get; set; }
        double EndAngle { get; set; }
        double MajorAngle { get; set; }
        double MajorLength { get; set; }
        double MinorLength { get; set; }
        double StartAngle { get; set; }
        /// <summary>
        /// Takes no arguments and returns nothing, so it can act only on values already set on the
        /// instance.
        /// </summary>
        void fixMajorMinorLength();
    }
}
