using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdFigures
{

    /// <summary>
    /// Interface for the vdImage class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("6C3E16E7-1640-4740-AF6E-508DB5B067EB")]
    public interface IvdImage :
        vdFigures.IvdRect
    {
        /// <summary>
        /// Predifined points to clip the image
        /// </summary>
        gPoints ClipBoundary { get; set; }
        /// <summary>
        /// Shows image or how grey is called "FramesOnly"
        /// </summary>
        VdConstImg Display { get; set; }
        /// <summary>
        /// The reference class to the image definition
        /// </summary>
        vdImageDef ImageDefinition { get; set; }
        /// <summary>
        /// The image's scale factor. with resulted by dividing it with the image definition's resolution
        /// </summary>
        double ImageScale { get; set; }
        /// <summary>
        /// Specifies if the image will keep aspect ratio
        /// </summary>
        bool KeepAspect { get; set; }
        /// <summary>
        /// Vertical offset applied to the image placement.
        /// </summary>
        double VerticalDeviation { get; set; }
        /// <summary>
        /// Gets image orientation from definition
        /// </summary>
        /// <param name="origin">origin point</param>
        /// <param name="xdir">x vector - normalized</param>
        /// <param name="ydir">y vector - normalized</param>
        void GetOrientation(out gPoint origin, out Vector xdir, out Vector ydir);
         /// <summary>
        /// Sets image orientation
        /// </summary>
        /// <param name="origin">origin point</param>
        /// <param name="xdir">x vector - normalized</param>
        /// <param name="ydir">y vector - normalized</param>
        void SetOrientation(gPoint origin, Vector xdir, Vector ydir);
    }
}
