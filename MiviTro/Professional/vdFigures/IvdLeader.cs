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
    /// Interface for the vdLeader class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("15DD3A1A-AB22-4F47-8E68-C46116E45AD6")]
    public interface IvdLeader :

        vdPrimaries.IvdFigure
    {
        vdPrimaries.vdBlock ArrowBlock { get; set; }
        double ArrowSize { get; set; }
        /// <summary>
        /// Bit set of overridden style values; HasOverwritevalue checks single flags.
        /// </summary>
        int DimOverwriteValue { get; }
        Geometry.Vector ExtrusionVector { get; set; }
        /// <summary>
        /// Text that the last leader vertex attaches to, placed TextOffset away from it.
        /// </summary>
        vdMText LeaderMText { get; set; }
        vdLeader.DimLeaderType LeaderType { get; set; }
        vdColor LineColor { get; set; }
        double ScaleOverall { get; set; }
        vdPrimaries.vdDimstyle Style { get; set; }
        double TextOffset { get; set; }
        /// <summary>
        /// Leader path vertices; the first one carries the arrow.
        /// </summary>
        Vertexes VertexList { get; set; }

        /// <summary>
        /// Returns true if the specified overwrite value exist in vdDimStyle Overwrite values array or within the dimension's overwrite values
        /// </summary>
        /// <param name="value">The overwrite value to check for</param>
        bool HasOverwritevalue(vdLeader.DimLeaderOverWrite value);
        /// <summary>
        /// Defines where the 1st vertex is aligned in regards to the text . 0 = DimVerJustBarCenter 1 = DimVerJustAbove
        /// </summary>
        VdConstDimTextVerJust TextIsAbove { get; set; }

        /// <summary>
        /// Gets or sets the horizontal direction
        /// </summary>
        Geometry.Vector HorizontalDirection { get; set; }
    }
}
