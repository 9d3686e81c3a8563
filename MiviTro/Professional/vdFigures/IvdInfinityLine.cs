using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for the vdInfinityLine class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("57641F89-FF1C-4385-AFEB-91C2D3AB6C16")]
    public interface IvdInfinityLine : IvdCurve
    {
        /// <summary>
        /// Reprsents a point where the line while start drawn to the outside universe
        /// </summary>
        gPoint BasePoint { get; set; }
        /// <summary>
        /// specifies the line type
        /// </summary>
        vdInfinityLine.InfinityTypes InfinityType { get; set; }
        /// <summary>
        /// Direction of the line.
        /// </summary>
        Vector Direction { get; set; }
    }
}
