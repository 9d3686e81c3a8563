using System.Runtime.InteropServices;

namespace MiviTro.Geometry
{
    /// <summary>
    /// This interface represents a triangle in a MiviTro.Geometry library.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("FA143450-9A3E-4512-8CEA-DEEE05AD57A0")]
    public interface IgTriangle 
    {
        #region Properties
        /// <summary>
        /// Gets the first gpoint of the triangle 
        /// </summary>
        gPoint P1 { get;  }
        /// <summary>
        /// Gets the second gpoint of the triangle
        /// </summary>
        gPoint P2 { get;  }
        /// <summary>
        /// Gets the third gpoint of the triangle
        /// </summary>
        gPoint P3 { get;  }
        #endregion
        #region Methods
        /// <summary>
        /// Calculates the plane of which triangle is defined.  
        /// </summary>
        /// <param name="PlaneNormal">The normal vector of the plane</param>
        /// <param name="PlanePoint">A gPoint that belongs to that plane</param>
        void GetPlane(out Vector PlaneNormal, out gPoint PlanePoint);
        /// <summary>
        /// Calculates the total intersection of the triangle with a given plane.
        /// </summary>
        /// <param name="PlaneNormal">The normal vector of the plane</param>
        /// <param name="PlanePoint">A gPoint that belongs to that plane</param>
        /// <param name="p1">in case there is a section two objects gPoint are retunrned 
        /// the first one in this parameter</param>
        /// <param name="p2">in case there is a section two objects gPoint are retunrned 
        /// the second one in this parameter</param>
        /// <returns>1. if there is intersection (in this case the one point returned
        /// 2. if there is a line intersection the two points will be returned
        /// 0. if there is not any intersection</returns>
        int IntersectWithPlane(Vector PlaneNormal, gPoint PlanePoint, out gPoint p1, out gPoint p2);

        
        /// <summary>
        /// This method recieves an origin and a direction and returns the 
        /// point it intercepts the triangle, if there is an intercept
        /// </summary>
        /// <param name="origin">The origin point</param>
        /// <param name="normal">The direction vector</param>
        /// <param name="pint">The intercept point</param>
        int IntersectWithVector(gPoint origin, Vector normal, out gPoint pint);
        /// <summary>
        /// Interpolates the z of a point 
        /// </summary>
        /// <param name="pt">A gPoint it has to be inside the corner of the triangle</param>
        /// <returns>The new "Z" of the point. If there point is not inside the triangle gPoint.UndefinedSmall will be returned</returns>
        double InterpolatePoint(gPoint pt);
        /// <summary>
        /// Checks if a gPoint lies inside this triangle 
        /// </summary>
        /// <param name="pt">is an object of gPoint class</param>
        /// <returns>
        /// True if the point is inside the triangle 
        /// False otherwise
        /// </returns>
        bool IsPointInThis(gPoint pt);

        /// <summary>
        /// Translate/Rotate and Scale 
        /// </summary>
        /// <param name="xform">The transformation Matrix</param>
        void TransformBy(Matrix xform);
        /// <summary>
        /// This method interpolates z of a point using linear interpolation on the plane of the triangle(inside or outside the triangle).
        /// </summary>
        /// <param name="pt">the gPoint you want to get the new Z of the point on the triangle plane</param>
        /// <returns>true it the "new" pt was set</returns>
        bool GetInterpolationPoint(gPoint pt);
        /// <summary>
        /// Gets the area of the triangle
        /// </summary>
        double Area();        
        #endregion

    }
}
