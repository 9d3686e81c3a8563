using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for the vdInsert class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("9DF70389-0685-4E38-97D3-7EF963A87EA1")]
    public interface IvdInsert :
        vdPrimaries.IvdFigure
    {
        /// <summary>
        /// Read - Returns the vdAttribs collection
        /// </summary>
        vdAttribs Attributes { get; }
        /// <summary>
        /// Block whose entities are drawn at InsertionPoint; Attributes are created from this
        /// block's definitions.
        /// </summary>
        vdPrimaries.vdBlock Block { get; set; }
        /// <summary>
        /// Columns and ColumnDist lay out a grid of copies; with Columns = 3 and ColumnDist = 5 the
        /// copies start at 0, 5 and 10.
        /// </summary>
        double ColumnDist { get; set; }
        int Columns { get; set; }
        /// <summary>
        /// Creates all the attributes of its block
        /// </summary>
        void CreateDefaultAttributes();
        gPoint InsertionPoint { get; set; }
        /// <summary>
        /// Not used
        /// </summary>
        Geometry.Vector ExtrusionVector { get; set; }
        double Rotation { get; set; }
        double RowDist { get; set; }
        /// <summary>
        /// Rows and RowDist make the grid in the other direction.
        /// </summary>
        int Rows { get; set; }
        /// <summary>
        /// Per-axis scales of the block; a negative value mirrors along that axis.
        /// </summary>
        double Xscale { get; set; }
        double Yscale { get; set; }
        double Zscale { get; set; }
        /// <summary>
        /// Curve that limits which part of the block is drawn.
        /// </summary>
        vdCurve ClipBoundary { get; set; }
    }
}
