using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
    /// <summary>
    /// Represents a collection of gPoints objects.
    /// </summary>
    [GuidAttribute("4910F191-5B84-4122-9E58-DBA573F89947")]
    [ComVisible(true)]
    public interface IgPoints:System.Collections.IEnumerable
	{
		#region Methods
        /// <summary>
        /// Appends an object to the end of the Array.
        /// </summary>
        /// <param name="value">The <see cref="gPoint"/> object to add to the end of the Array. The object can be a null reference.</param>
        void	Add(gPoint value) ;
		/// <summary>
		/// Appends a set of gPoints objects to the end of the Array.
		/// </summary>
		/// <param name="c">The <see cref="gPoints"/> object to add to the end of the Array.</param>
        void AddRange(gPoints c);
        /// <summary>
        /// Appends a set the gPoints objecs form a Box2d object to the end of the Array.
        /// </summary>
        /// <param name="box2d">The <see cref="Box"/> object that the gPoints will be added to this Array.</param>
        void AddRange(Box box2d);
        /// <summary>
        /// If the IgPoints collection consist of a 2d area there is no problem calculating the area of this area.
        /// </summary>
        /// <returns>The area</returns>
		double Area();
        /// <summary>
		/// Reorders the Object drawing order by placing an object Front of Back, using the Microsoft Word terms.
		/// </summary>
		/// <param name="Object">The <see cref="gPoint"/> object to change the order. Must belong to this Array.</param>
		/// <param name="ToBack">Boolean, true to place the object to the beginning of the Array, or false to place the object to the end of the Array. </param>
        void	ChangeOrder(gPoint Object, bool ToBack) ;
		/// <summary>
		/// Gets the number of Objects actually contained in the <see cref="gPoints"/> Array.
		/// </summary>
        int Count{get;}
        /// <summary>
        /// Finds an item in the gPoints Array and return it's index. 
        /// By setting the Equality value one can get the index if the gPoints object belong to the Array even if it is not the same object, but it's distance from the object is less value than this setup value. -1 if it is not found.
        /// </summary>
        /// <param name="item">The gPoint object that the IgPoints Array will search for.</param>
        /// <param name="Equality">In case the IgPoint is not found in the Array or are missing of different values, but you want to retrieve the object index that is almost the same with this point, you can set the maximum distance between the two points.</param>
        /// <returns>The item that contains the index. -1 if not present</returns>
        int		FindItem(gPoint item, double Equality) ;
		/// <summary>
        /// Calculates the box that contains all the gPoints contained in the IgPoints object.  
		/// </summary>
        /// <returns>A Box containing all the IgPoints</returns>
        Box		GetBox() ;
        /// <summary>
		/// Retrieves the throw distance until to the closest point to the array from a given point.
		/// Useful if the IgPoint Array represent a polyline or a polygon, and you want to calculate which is the parameter on the polyline Array for a given gPoint relative to the Array{X,Y}.
		/// </summary>
		/// <param name="pt">The point from which you want to calculate the distance.</param>
        /// <returns>The distance form the start of the gPoints object until the closest point to the Array.</returns>
		double	getDistAtPoint2d(gPoint pt) ;
		/// <summary>
		/// Retrieves the closest point on the IgPoints object that has a given distance from the start of the IgPoints. 
		/// Useful if the IgPoints Array represent a polyline or polygon, you want to find out which is the gPoint on the polyline Array for a given distance from the start.
		/// </summary>
		/// <param name="dist">The distance from the start of the IgPoints object until the closest point to the Array.</param>
        /// <returns>The point on the IgPoint Array that has the given distance from the start.</returns>
        gPoint	getPointAtDist2d(double dist) ;
        /// <summary>
		/// Inserts a gPoint object at a specific <see cref="gPoints"/> Array index.
		/// </summary>
		/// <param name="index">The zero-base index at which value should be inserted.</param>
		/// <param name="Object">The <see cref="gPoint"/> object to insert</param>
        void	InsertAt(int index, gPoint Object) ;
		/// <summary>
        /// If the IgPoints Array represents a polygon or polyline this function scans the Array for matching start and end gPoints, and returns true if the Array is closed.
		/// </summary>
		/// <returns>True if the polygon is closed.</returns>
        bool	IsClosed() ;
		/// <summary>
        /// Last gPoint from the gPoints object.
		/// </summary>
		/// <returns>Last gPoint.</returns>
        gPoint	Last() ;
		/// <summary>
        /// If the IgPoints Array represents a polygon or polyline this function calculates the sum of all 2d distances between the gPoint objects, making as a result to retrieve the length of the whole polygon or polyline. 
		/// </summary>
        /// <returns>The perimeter of the IgPoint path</returns>
        double	Length() ;
        /// <summary>
		/// Makes a closed figure from the gPoints. This only works when the IgPoints Array represents a polygon or polyline, and the first and last points on the Array are not the same.
		/// </summary>
        void makeClosed();
		/// <summary>
		/// Checks if a point lies inside or on the border of this polygon.
		/// </summary>
        /// <param name="pt">and a Global Coordinate System (GCS) point</param>
        /// <returns>true if point is inside this polygon or on its border, false otherwise</returns>
        bool	PointOnThis2d(gPoint pt) ;
        /// <summary>
        /// Checks if a point lies inside or on the border of this polygon. The 'Z' coordinate of the point is ignored.
        /// </summary>
        /// <param name="pt">and a Global Coordinate System (GCS) point</param>
        /// <returns>true if projection of the point on the polygon plane is inside this polygon or on its border, false otherwise</returns>
        bool PointOnThis3d(gPoint pt);
		/// <summary>
		/// Deletes all points from the Array.
		/// </summary>
        void RemoveAll();
        /// <summary>
		/// Removes an object at a specific <see cref="gPoints"/> Array index.
		/// </summary>
		/// <param name="index">The zero-base index of the object to remove.</param>
        void	RemoveAt(int index) ;
		/// <summary>
		/// If there are two adjacent gPoints that exist in the same position at the same Array, this functions removes one of them.
		/// </summary>
        void	RemoveEqualPoints() ;
		/// <summary>
        /// If the gPoints represent a polygon or a polyline object this function removes all the points that make no angle, leaving only the points that the polyline or polygon start to form an angle. 
		/// </summary>
        int		RemoveInLinePoints() ;
        /// <summary>
		/// Removes an object from the <see cref="gPoints"/>.
		/// </summary>
		/// <param name="Object">The <see cref="gPoint"/> object to remove from the gPoints. The Object can be a null reference.</param>
		/// <returns>True if the object was present and removed, false otherwise.</returns>
        bool	RemoveItem(gPoint Object) ;
        /// <summary>
        /// Removes the last object from the <see cref="gPoints"/>.
        /// </summary>
        void	RemoveLast() ;
        /// <summary>
        /// Reverse Order of points
        /// </summary>
        void Reverse();
		/// <summary>
		/// Sets or gets the object at the given index on the <see cref="gPoints"/> Array.
		/// </summary>
        /// <value>The object at the given index on the <see cref="gPoints"/> Array.</value>
        gPoint this[int index]{get;set;}
		/// <summary>
		/// Returns a formated string that contains all the <see cref="gPoints"/> on a text format.
		/// </summary>
        new string ToString() ;
        /// <summary>
        /// Appends a point with the given coordinates to the end of the Array.
        /// </summary>
        /// <param name="x">The X coordinate of the point.</param>
        /// <param name="y">The Y coordinate of the point.</param>
        /// <param name="z">The Z coordinate of the point.</param>
        void Add(double x, double y, double z);
        /// <summary>
        /// Gets the plane of the points as a Matrix.
        /// </summary>
        /// <returns>A Matrix that represents the plane of the points.</returns>
        Matrix GetPlane();
        /// <summary>
        /// Checks if the points lie on a 2d plane.
        /// </summary>
        /// <param name="equality">The error margin of the check.</param>
        /// <returns>True if the points are 2d.</returns>
        bool Is2D(double equality);
        /// <summary>
        /// Checks if the points lie on a 2d plane.
        /// </summary>
        /// <param name="equality">The error margin of the check.</param>
        /// <param name="planeNormal">The normal vector of the plane.</param>
        /// <returns>True if the points are 2d.</returns>
        bool Is2D(double equality, Vector planeNormal);
        /// <summary>
        /// Moves all points by the given offsets.
        /// </summary>
        /// <param name="dx">The offset on the X axis.</param>
        /// <param name="dy">The offset on the Y axis.</param>
        /// <param name="dz">The offset on the Z axis.</param>
        void Translate(double dx, double dy, double dz);
        /// <summary>
        /// Scales all points by the given factors.
        /// </summary>
        /// <param name="x">The scale factor on the X axis.</param>
        /// <param name="y">The scale factor on the Y axis.</param>
        /// <param name="z">The scale factor on the Z axis.</param>
        void Scale(double x, double y, double z);
        /// <summary>
        /// Finds the point of the Array that is closest to a given point.
        /// </summary>
        /// <param name="pt">The point to compare with.</param>
        /// <param name="use2dComparing">True to compare only the X and Y coordinates.</param>
        /// <returns>The closest gPoint.</returns>
        gPoint FindClosest(gPoint pt, bool use2dComparing);
        /// <summary>
        /// Triangulates the points and returns the indexes of the triangles.
        /// </summary>
        /// <param name="normal">The normal vector of the points plane.</param>
        /// <returns>The indexes of the triangle points.</returns>
        Int32Array TriangulateIndex(Vector normal);
        /// <summary>
        /// Inserts a point at the given parameter of the path.
        /// </summary>
        /// <param name="param">The parameter at which the point is inserted.</param>
        /// <returns>The index of the inserted point.</returns>
        int InsertPointAtParam(double param);
        /// <summary>
        /// Trims the path between the given parameters.
        /// </summary>
        /// <param name="startparam">The start parameter.</param>
        /// <param name="endparam">The end parameter.</param>
        void Trim(double startparam, double endparam);
		#endregion
	}
}
