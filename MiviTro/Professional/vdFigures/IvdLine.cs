/*
 * Declares the COM-visible line contract: a curve whose only added members are its two settable
 * end points.
 */
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for the vdLine class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("574E2CEA-3215-45A4-8111-B28F910604C7")]
    public interface IvdLine :
        IvdCurve
    {
        /// <summary>
        /// Each end point has its own getter and setter, so either end can be moved on its own.
        /// </summary>
        gPoint StartPoint { get; set; }

        gPoint EndPoint { get; set; }
    }
}
