using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    // Interface for vdPolyline class.
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("12077C89-62E7-4AC4-88B6-92C7CC935715")]
    public interface IvdPolyline :
        IvdCurve, vdObjects.IvdHatchFigure
    {
        /// <summary>
        /// Appends a vertex to the polyline
        /// </summary>
        /// <param name="point">The vertex to append to the polyline</param>
        bool AppendVertex(Vertex point);
        /// <summary>
        /// Gets the bulge of specified param
        /// </summary>
        bool BulgeAtParam(double param, out double bulge, out double PreviousBulge);
        /// <summary>
        /// Polyline flags, such as whether it is closed.
        /// </summary>
        VdConstPlineFlag Flag { get; set; }
        /// <summary>
        /// Returns referenced vdCurve
        /// </summary>
        vdCurve GetFigureAtSegmentIndex(int index);
        /// <summary>
        /// Inserts a vertex to Polyline with the specified param
        /// </summary>
        bool InsertPointAtParam(double param);
        /// <summary>
        /// Sets a vertex for the vdPolyline instance
        /// </summary>
        void InsertVertex(int IndexAfter, Vertex vertex);
        /// <summary>
        /// True if the vdPolyline has bulges
        /// </summary>
        bool HasBulges();
        /// <summary>
        /// True if the vdPolyline is 2d
        /// </summary>
        bool Is2D();
        /// <summary>
        /// Return true if Polyline is clock wise
        /// </summary>
        bool IsClockwise();
        /// <summary>
        /// Reverses the vdPolyline vertices
        /// </summary>
        void Reverse();
        /// <summary>
        /// Returns the segment index at specified param
        /// </summary>
        int SegmentIndexFromParam(double param);
        /// <summary>
        /// Gets the segment index from specified point
        /// </summary>
        /// <param name="point">The three dimension point</param>
        /// <param name="equality">The arc equality</param>
        /// <returns>The segment index</returns>
        int SegmentIndexFromPoint(gPoint point, double equality);
        /// <summary>
        /// The flag that decides if the vdPolyline is a mesh - A mesh is formed from 2 vertex Lists
        /// </summary>
        VdConstSplineFlag SPlineFlag { get; set; }
        /// <summary>
        /// Unifies the vdPolyline instance with the passed vdFigure. then instance will be bigger and the passed figure will stay still
        /// </summary>
        /// <param name="withFigure">The figure to unify</param>
        bool Union(vdFigure withFigure);
        /// <summary>
        /// The vertices of the vdPolyline
        /// </summary>
        Vertexes VertexList { get; set; }
        /// <summary>
        /// The weights of vdPolyline. Used only of spline fit and weighed
        /// </summary>
        DoubleArray Weights { get; set; }
        /// <summary>
        /// Sets fillet radius between segments
        /// </summary>
        void FilletRadius(double Radius);
        /// <summary>
        /// Sets fillet radius at specified segment index
        /// </summary>
        bool FilletRadiusAtIndex(double Radius, int Index);
        /// <summary>
        /// Connects the passed vdCurve to the current Polyline
        /// The specified curve must start from or end to a vertex of polyline
        /// </summary>
        bool JoinEntity(vdCurve figure, double equality);
        /// <summary>
        /// The start tangent of the curve
        /// </summary>
        Vector StartTangent { get; set; }
        /// <summary>
        /// The end tangent of the curve
        /// </summary>
        Vector EndTangent { get; set; }
        /// <summary>
        /// NURBUS curve control points
        /// </summary>
        gPoints CalculateControlPoints();
        /// <summary>
        /// NURBUS curve knots
        /// </summary>
        DoubleArray CalculateKnots();
        /// <summary>
        /// Connects the passed vdCurve and returns the rest of the collection still entities.
        /// The specified curve must start from or end to a vertex of polyline
        /// </summary>
        vdEntities JoinEntities(vdSelection entities, double equality);
        /// <summary>
        /// Unifies the vdPolyline instance with the passed vdFigure. then instance will be bigger and the passed figure will stay still
        /// </summary>
        /// <param name="withFigure">The figure to unify</param>
        /// <param name="useSamplePoints">True to force sampling a polyline to points for union like curve figures</param>
        bool UnionEx(vdFigure withFigure, bool useSamplePoints);
        /// <summary>
        /// the knots of the curve
        /// </summary>
        DoubleArray Knots { get; set; }

        /// <summary>
        /// Returns the contol points of (the Nurbus)Polyline.
        /// </summary>
        void getSplineData(out gPoints controlpoints, out DoubleArray knots, out DoubleArray weights, out Vector startTangent, out Vector endTangent);

        /// <summary>
        /// Combines/Subtracts or ...
        /// </summary>
        /// <param name="curve">The external curve to use for CombineMode</param>
        /// <param name="combineMode">The mode of the combine operation</param>
        vdCurves Combine(vdCurve curve, vdPolyline.CombineMode combineMode);

        /// <summary>
        /// Returns the fitting points and the abstract points of the polyline, if the polyline is type FitCurveSpline
        /// </summary>
        /// <param name="controlpoints">The control points of the curve</param>
        /// <param name="knots">The knots of the curve</param>
        /// <param name="weights">The weights of the curve</param>
        /// <param name="startTangent">The start tangents of the curve</param>
        /// <param name="endTangent">The end tangents of the curve</param>
        /// <param name="FittingPoints">The fitting points of the curve.</param>
        void getSplineData(out gPoints controlpoints, out DoubleArray knots, out DoubleArray weights, out Vector startTangent, out Vector endTangent, out gPoints FittingPoints);
        /// <summary>
        /// Returns the fitting points and the abstract points of the polyline, if the polyline is type FitCurveSpline
        /// </summary>
        /// <param name="degree">The degree of the curve</param>
        /// <param name="controlpoints">The control points of the curve</param>
        /// <param name="knots">The knots of the curve</param>
        /// <param name="weights">The weights of the curve</param>
        /// <param name="startTangent">The start tangents of the curve</param>
        /// <param name="endTangent">The end tangents of the curve</param>
        /// <param name="FittingPoints">The fitting points of the curve.</param>
        void getSplineData(out int degree, out gPoints controlpoints, out DoubleArray knots, out DoubleArray weights, out Vector startTangent, out Vector endTangent, out gPoints FittingPoints);

        /// <summary>
        /// Returns true if polyline has width vertices
        /// </summary>
        bool HasWidths();

        /// <summary>
        /// returns the widths of the polyline
        /// </summary>
        DoubleArray Widths { get; set; }

        /// <summary>
        /// Sets width for passed index
        /// </summary>
        void setWidthsAt(int index, double StartWidth, double EndWidth);

        /// <summary>
        /// Gets poly closed area.
        /// </summary>
        /// <param name="CheckSelfIntersect">CheckSelfIntersect is very time consuming and check if
        /// the polyline has self intersections and it normally used internally</param>
        double Area(bool CheckSelfIntersect);

        /// <summary>
        /// Specifies how the spline-fit type or the quadratic-fit. Refine mode.
        /// </summary>
        vdPolyline.PLineDrawFlags PLineDrawFlag {get;set;}

        /// <summary>
        /// Same as JoinEntities, but when use2dcompare is true points are matched on X and Y only,
        /// so ends at different heights still join.
        /// </summary>
        vdEntities JoinEntities(vdSelection entities, double equality, bool use2dcompare);
        /// <summary>
        /// Same as JoinEntity with the 2D matching of use2dcompare.
        /// </summary>
        bool JoinEntity(vdCurve _figure, double equality, bool use2dcompare);
    }
}
