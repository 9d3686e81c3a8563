/*
 * COM-visible arc contract: a curve and hatch figure defined by center, radius and start and end
 * angles, convertible to a vdEllipse.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true)]
    [Guid("711F037B-EF99-4D7E-B226-C48EDC831B50")]
    public interface IvdArc : MiviTro.Professional.vdFigures.IvdCurve, MiviTro.Professional.vdObjects.IvdHatchFigure
    {
        vdEllipse AsEllipse();

        gPoint Center { get; set; }

        double EndAngle { get; set; }
        /// <summary>
        /// Arc radius
        /// </summary>
        double Radius { get; set; }

        double StartAngle { get; set; }

    } ;
}
