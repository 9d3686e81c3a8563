/*
 * COM-visible circle contract: a curve and hatch figure with center and radius, convertible to
 * vdPolyline or vdEllipse.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true),
    Guid("3DC05B04-2296-4EC5-B3A5-E56953D1B655")]
    public interface IvdCircle : IvdCurve, MiviTro.Professional.vdObjects.IvdHatchFigure
    {
        vdPolyline AsPolyline();
        vdEllipse AsEllipse();
        gPoint Center { get; set; }
        double Radius { get; set; }
    } ;
}
