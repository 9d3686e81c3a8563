using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
    /// <summary>
    /// This Interface is the IgTriangle indexed collection
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("DD513FC9-8C8A-4EEA-BFF2-4A3EE7D7DEEB")]
    public interface IgTriangles : System.Collections.IEnumerable
    {
        #region Properties
        /// <summary>
        /// Returns Triangles count in this IgTriangles object
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets or Sets the indexed(i) gTriangle object
        /// </summary>
        gTriangle this[int index] { get;set; }

        #endregion

        #region Methods
        /// <summary>
        /// Add a gTriangles object at the end of the list.
        /// </summary>
        void AddRange(gTriangles c);

        /// <summary>
        /// Translate/Rotate and Scale
        /// </summary>
        /// <param name="xform">Matrix object for transformation</param>
        void TransformBy(Matrix xform);
        /// <summary>
        /// Slices existing triangles with a vector plane
        /// </summary>
        /// <param name="origin">A gPoint of an existing plane.</param>
        /// <param name="direction">Plane normal vector</param>
        /// <returns> Returns the new slices as a triangles array</returns>
        gTriangles slice(gPoint origin, Vector direction);
        /// <summary>
        /// This method calculates the volume that a closed meshed object has from a given origin.
        /// </summary>
        /// <param name="origin">A point that defines the origin to calculate the volume</param>
        /// <param name="direction">calculates the volume of the closed meshed object from a given direction/orientation</param>
        /// <returns>Returns the volume</returns>
        double Volume(gPoint origin, Vector direction);
        /// <summary>
        /// Removes triangles that have zero area. If triangles share a common edge
        /// then one of them will be removed from the array. 
        /// </summary>
        /// <returns>Number of removed Triangles</returns>
        int RemoveZeroAreaTriangles();

        /// <summary>
        /// If triangles are 2d then this method will remove triangles that have zero area.
        /// </summary>
        /// <param name="equality">Error margin. In case you want to get rid of trianlges that are 
        /// too small</param>
        /// <returns>Number of removed Triangles</returns>
        int RemoveZeroAreaTriangles(double equality);
        
        /// <summary>
        /// Returns the area of the 2d triangles mesh.In case triangles are 3d will return -1.
        /// </summary>
        /// <returns>Returns the area of the 2d triangles mesh. In case triangles are 3d will return -1.</returns>
        double Area();

        #endregion
    }

}
