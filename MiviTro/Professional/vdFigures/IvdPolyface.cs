using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;
using MiviTro.Serialize;
using MiviTro.Render;



namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for vdPolyface class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("D7827251-1AC1-4797-BF19-4BA19816431D")]
    public interface IvdPolyface :
        vdPrimaries.IvdFigure
    {
        /// <summary>
        /// returns a polyline of the edge.
        /// </summary>
        vdPolyline GetPlineRegion();
        /// <summary>
        /// Adds a polyface item to the faces collection.
        /// </summary>
        void AddFaceItem(int Index1, int Index2, int Index3, int Index4, int color);
        /// <summary>
        /// clears both vertex and faces
        /// </summary>
        void ClearVerticies();
        /// <summary>
        /// Gets the face list
        /// </summary>
        Int32Array FaceList { get; set; }
        /// <summary>
        ///  Gets the vertex list
        /// </summary>
        gPoints VertexList { get; set; }
        /// <summary>
        ///  The path is calculated starting origin based on polyface
        /// </summary>
        /// <param name="path">The path to follow</param>
        /// <param name="section">The section</param>
        /// <param name="sectionBase">origin pt</param>
        /// <param name="CurveResolution">accuracy</param>
        /// <param name="sectionscale">scale factor</param>
        bool Generate3dPathSection(vdCurve path, vdCurve section, gPoint sectionBase, int CurveResolution, double sectionscale);
        /// <summary>
        /// Returns the area of the vdPolyface. If the PolyFace contains holes you should call this function on polylines right side.
        /// </summary>
        double Area();
        /// <summary>
        /// The mode to select the poly face item
        /// </summary>
        PolyFaceSelectingMode SelectingMode { get; set; }
        /// <summary>
        /// Mapped images to face indexes
        /// </summary>
        vdMappedImages MappedImages { get; }
        /// <summary>
        /// GradientColors to face indexes
        /// </summary>
        ElevatedGradientColors GradientColors { get; set; }

        /// <summary>
        /// Converts the polyface to a polyline. The number of the polylines is returned upon a selectarion.
        /// If no selection then the outline of the polyface is returned
        /// </summary>
        vdEntities ToPolylines(double PointEquality, bool RemoveInLinePoints, ProgressMeter progress);

        /// <summary>
        /// Slice with a plane represented by origin and direction of normal
        /// during mashing operations to join vertex points.
        /// Beware that vertex coordinates are stored as float numbers so
        /// if you use huge coordinates the float value will be wrong
        /// and the final result will be compromised.
        /// </summary>
        /// <param name="origin">the origin of cut plane</param>
        /// <param name="direction">the normal direction</param>
        /// <param name="CreateCoverFaces">if you need to create cover faces for sliced polyface</param>
        /// <param name="CreatedFacesEdgesVisibility">if new tpe edges are visible</param>
        /// <returns>true if operation success false if no edges for cutting found</returns>
        bool Slice(gPoint origin, Vector direction, bool CreateCoverFaces
                                    , bool CreatedFacesEdgesVisibility);
        /// <summary>
        /// cut the polyface with polyline based side to keep
        /// which is the region to be kept
        /// </summary>
        /// <param name="curve">tha cut polyline</param>
        /// <param name="sideToKeep">the relative region to keep</param>
        /// <returns>true if operation success false if no edges for cutting found</returns>
        bool Cut(vdCurve curve, gPoint sideToKeep, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility);

        /// <summary>
        /// Merges two polyfaces and returns the result in the polyface variable.
        /// specified by accuracy parameter
        /// </summary>
        /// <param name="polyface">Incoming polyface to merge</param>
        bool MergePolyface(vdPolyface polyface);

        /// <summary>
        /// Merges a gTriangles collection to the polyface.
        /// </summary>
        bool MergeTriangles(gTriangles triangles);
        /// <summary>
        /// Gets the vdPolyface instance as triangles
        /// </summary>
        gTriangles GetTriangles();

        /// <summary>
        /// cut the polyface with polyline based side to keep
        /// which is the region to be kept
        /// </summary>
        /// <param name="curve">tha cut polyline</param>
        /// <param name="sideToKeep">the relative region to keep</param>
        /// <returns>true if operation success false if no edges for cutting found</returns>
        bool Cut(vdCurve curve, gPoint sideToKeep, bool CreateCoverFaces,
                                        bool CreatedFacesEdgesVisibility, bool KeepFacesVisibility);
        /// <summary>
        /// returns true if the passed point is inside the polyface volume and false if
        /// it is outside
        /// </summary>
        bool isPointInside(gPoint point);

        /// <summary>
        /// Calculates the polyface volume.PolyFace should be created as solid type for accurate calculations
        /// , else result is provided for solid volume meaning the volume of the region of the internal
        /// vertex.
        /// </summary>
        /// <param name="precision">defines how many iterations will be made to create a cube to
        /// calculate the polyface volume</param>
        /// <param name="volume">the total volume if operation succeed</param>
        /// <param name="CenterOfVolume">if operation succeed returns the center of the volume</param>
        bool Volume(double precision, out double volume, out gPoint CenterOfVolume);
        /// <summary>
        /// Calculates the polyface volume.PolyFace should be created as solid type for accurate calculations
        /// else result is provided for solid volume meaning the volume of the region of the internal
        /// vertex.
        /// </summary>
        /// <param name="precision">defines how many iterations will be made to create a cube to
        /// calculate the polyface volume</param>
        /// <param name="volume">the total volume if operation succeed</param>
        bool Volume(double precision, out double volume);

        /// <summary>
        /// Performs boolean operation to this and in polyface and returns
        /// the result in the called polyface.
        /// </summary>
        /// <param name="A">polyface to work with</param>
        /// <param name="B">polyface to work with</param>
        /// <param name="operation">boolean operation</param>
        void CombinePolyfacesEx(vdPolyface A, vdPolyface B, BooleanOperation operation);

        /// <summary>
        /// Returs intersection points of the two polyfaces
        /// </summary>
        gPoints[] GetIntersectionPoints(vdPolyface A, vdPolyface B);

        /// <summary>
        /// Intersects polyface with plane perpendicular with V that pass through origin
        /// </summary>
        vdEntities GetPolylineSlice(Vector V, gPoint origin);

        /// <summary>
        /// iF TRUE THEN edges of trianges formed on CreatePolyface after using
        /// Cut command will have visibility as they should have in Edges command
        /// </summary>
        bool CombineCuttedEdgesVisibility { get; set; }

        /// <summary>
        /// Pushes or pulls this polyface along its normal by given thickness
        /// provided curve should be a plane to represent extrusion direction
        /// </summary>
        bool PushPull(vdCurve curve, double Thickness);

        /// <summary>
        /// Specifies Mesh draw type
        /// </summary>
        vdPolyface.MeshType MeshDrawType { get; set; }

        /// <summary>
        /// 2 coordinates for each vertex. If this array is specified
        /// then MeshDrawType will be forced to be Textured Mesh
        /// </summary>
        DoubleArray TexCoords { get; set; }
    }
}
