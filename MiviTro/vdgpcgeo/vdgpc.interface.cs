using MiviTro.Geometry;

namespace vdgpcgeo
{
	/**
	Polygon interface. Polygons may have holes (that are based on the
	 containment hierarchy. Use the setIsHole method to set which polygon
	 (containment heirarchy level) is a hole if needed. 
	*/
    internal interface Poly
    {
        /**
        Initialize polygon.
        */
        void clear();
        
        /**
        Add a point at the end of the contour.
        */
        void add(double x, double y);

        /**
        Add a point at the end of the contour.
        */
        void add(gPoint p);

        /**
        Add a new contour to the polygon.
        */
        void add(Poly p);

        /**
        Returns true if there are no contours.
        */
        bool isEmpty();

        /**
        Returns the bounding box of the polygon. The bounding box is
        calculated over all contours.
        */
        Box getBounds();

        /**
        Returns a specified contour from the polygon inner to this polygon in
        the containment hierarchy.
        @param polyIndex a zero based integer index for the polygon order in the
        vertex list. For now, there is no ordering, so set to zero to get first poly.
        @return vertex list (contour) of the specified polygon.
        */
        Poly getInnerPoly(int polyIndex);

        /**
        Returns the number of polygons inner to this polygon in
        the containment hierarchy
        - primarily here to check if an inner polygon exists.
        @return number of contoours/polygons below this polygon in the containment hierarchy
        */
        int getNumInnerPoly();

        /**
           Returns the number of vertices in the general polygon.
           @return number of vertices
        */
        int getNumPoints();

        /**
           Returns the x coordinate of the specified vertex.
           @param index position in the vertex list
           @return x coordinate of the specified vertex
        */
        double getX(int index);

        /**
        Returns the y coordinate of the specified vertex.
           @param index position in the vertex list
           @return y coordinate of the specified vertex
        */
        double getY(int index);

        /**
           Returns true if the contour with the specified index is a hole.
           @return true, if the contour is a hole.
        */
        bool isHole();

        /**
           This method allows to specify which contours are holes. If the
           first contour has isHole == false, then the second contour is
           a hole in the first contour, the third contour is a contour (again)
           in the second contour etc. If you don't set this value all contours
           are interpreted as holes and the triangulation does not work.
           @param isHole true, if the contour is a hole.
        */
        void setIsHole(bool isHole);

        /**
        Sets a contour to be contained in another polygon. <P>
        This method is primarly for the method gpc.polyUnion method results,
        and accelerates the calculation of the resulting polygons quite
        a lot. <p>Don't use this method unless you now what you are doing.
        Normally the containment hierarchy takes care of this.
        <p>The default value for each contour is false.
	@param polyIndex index of the contour contained
        @param contributes true, if the contour is already contained.
        */
        bool isContributing(int polyIndex);

        /// <summary>
        /// Marks the contour at polyIndex as already contained, the setter for the flag read by
        /// isContributing above.
        /// </summary>
        void setContributing(int polyIndex, bool contributes);
        
        /// <summary>
        /// Returns the result as a new Poly, leaving this polygon and p as inputs.
        /// </summary>
        Poly intersection(Poly p);
        
        /// <summary>
        /// Returns the merged region as a new Poly; the setContributing note above refers to this
        /// kind of union result.
        /// </summary>
        Poly union(Poly p);
        
        /// <summary>
        /// Returns a new Poly holding the area covered by exactly one of the two polygons.
        /// </summary>
        Poly xor(Poly p);

        /** Returns the area of the polygon that is
        * not in any of its holes.
        * <P>The sign of the area is determined by this
        * polygon's direction (clockwise or counter clockwise).
        */
        double getArea();
    }
}
