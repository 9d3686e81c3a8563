using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for the vdPointCloud class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("3F9EE2DE-BE74-4CD1-B986-4D33AF14DA6F")]
    public interface IvdPointCloud : vdPrimaries.IvdFigure
    {
        /// <summary>
        /// Num of point to be draw. filters the point to draw only n
        /// </summary>
        int digitQuality { get; set; }
        /// <summary>
        /// Drawn size of each point.
        /// </summary>
        int PointSize { get; set; }
        /// <summary>
        /// The collection of the point to be draw
        /// </summary>
        gPoints points { get; set; }
        /// <summary>
        /// Maps the stored points into the drawing; points holds coordinates before this transform.
        /// </summary>
        Matrix ECSMatrix { get; set; }
        /// <summary>
        /// One colour per point, matched by index with points; the two must stay the same length.
        /// </summary>
        Int32Array Colors { get; set; }
        /// <summary>
        /// Import points from a file.
        /// </summary>
        /// <param name="filename">the file to import points from</param>
        /// <param name="mergePoints">true if we want to place all the points in finity points , false to place the points to the right and in front of each other</param>
        bool ImportFromFile(string filename, bool mergePoints = false);
        /// <summary>
        /// Stores the point to a standalone binary file
        /// </summary>
        /// <param name="filename">the filename to write</param>
        bool ExportToFile(string filename);
        /// <summary>
        /// Returns the indices of points chosen by pts and paints them in hightLightColor.
        /// </summary>
        Int32UniqueArray Select(gPoints pts, System.Drawing.Color hightLightColor);
    }
}
