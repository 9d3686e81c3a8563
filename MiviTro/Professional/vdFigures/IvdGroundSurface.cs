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
    /// Interface for vdGroundSurface class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("6E1F8F94-57AB-4011-8461-BEFA08C158F9")]
    public interface IvdGroundSurface :
        vdPrimaries.IvdFigure
    {
        /// <summary>
        /// Specifies the way vdGroundSurface displays its triangles
        /// </summary>
        vdGroundSurface.DisplayMode DispMode { get; set; }
        /// <summary>
        /// returns the size of the mesh , discribes the triangle size
        /// </summary>
        double MeshSize { get; set; }
        /// <summary>
        /// Self explanatory
        /// </summary>
        gPoints Points { get; set; }
        /// <summary>
        /// The triangles of the mesh
        /// </summary>
        gTriangles Triangles { get; }
        /// <summary>
        /// Converts the instance to a polyface
        /// </summary>
        vdPolyface ToMesh(int CurveResolution);
        /// <summary>
        /// Cuts the surface with the plane through planePoint with normal planeNormal and adds the
        /// resulting curves to result, which the caller supplies.
        /// </summary>
        void CalculateContours(gPoint planePoint, Vector planeNormal, ref vdPolyCurves result);
        /// <summary>
        /// Specifies if the contours will be fitted in a plane
        /// </summary>
        bool FitContours { get; set; }
        /// <summary>
        /// Specifies if the gradiend fill will evaluate over the vertex points
        /// </summary>
        bool GradientFill { get; set; }
        /// <summary>
        /// specifies the minimum color that will be used in the elevated gradient fill
        /// </summary>
        vdColor GradientMinimunColor { get; set; }
        /// <summary>
        /// specifies the maximum color that will be used in the elevated gradient fill
        /// </summary>
        vdColor GradientMaximunColor { get; set; }
        /// <summary>
        /// Contains the levels that will be used to create the contours
        /// </summary>
        DoubleArray ContourLevels { get; set; }
        /// <summary>
        /// The contours of the surface.
        /// </summary>
        vdPolyCurves Contours { get; }
        /// <summary>
        /// Specifies if the surface will be locked
        /// </summary>
        bool LockTriangles { get; set; }
        /// <summary>
        /// Images draped over the surface.
        /// </summary>
        vdMappedImages MappedImages { get; }
        /// <summary>
        /// Lowest elevation among the surface points; ContourLevels outside the MinLevel to
        /// MaxLevel range give no contours.
        /// </summary>
        double MinLevel();
        /// <summary>
        /// Highest elevation among the surface points.
        /// </summary>
        double MaxLevel();
        /// <summary>
        /// A handy tool to define levels between the specified paramters
        /// </summary>
        void CalculateContourLevels(double step, double minLevel, double maxLevel);
        /// <summary>
        /// Specifies how the smoothed triangles will appear , hard edges
        /// </summary>
        double SmoothAngle { get; set; }

    }

}
