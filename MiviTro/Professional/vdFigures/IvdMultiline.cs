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
    /// Interface for the vdMultiline class.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("9B4B5BAD-45DE-4cb2-B823-A892C1C101D7")]
    public interface IvdMultiline : IvdCurve
    {
        /// <summary>
        /// Flags that control how the multiline is drawn, such as closing it.
        /// </summary>
        VdConstMultilineFlags Flags { get; set; }
        /// <summary>
        /// Picks which element line runs through the vertices.
        /// </summary>
        VdConstMultilineJustification Justification { get; set; }
        vdPrimaries.vdMultilineStyle MultilineStyle { get; set; }
        /// <summary>
        /// Scales the element offsets taken from MultilineStyle.
        /// </summary>
        double ScaleFactor { get; set; }
        /// <summary>
        /// Path vertices; call FixJoints after editing them so the joints follow the new shape.
        /// </summary>
        Vertexes VertexList { get; set; }

        /// <summary>
        /// Used to fix the joints of vdMultiline with a given joints type.
        /// </summary>
        void FixJoints(MultiLineJoints joints);

        /// <summary>
        /// Gets the joints of the multiline (StartAngle, EndAngle)
        /// </summary>
        DoubleArray GetJoints(double offset, gPoint vertex, gPoint mitterpoint);
    }
}
