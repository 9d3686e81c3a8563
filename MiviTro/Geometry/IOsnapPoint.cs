using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// Represents a snapped point.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("6D14B28E-E876-4D59-BB61-E1573307A215")]
    public interface IOsnapPoint
    {
        /// <summary>
        /// Gets or set the x coordinate of the  snap  point.
        /// </summary>
        double x { get; set; }

        /// <summary>
        /// Gets or set the y coordinate of the  snap point.
        /// </summary>
        double y { get; set; }

        /// <summary>
        /// Gets or set the z coordinate of the  snap  point.
        /// </summary>
        double z { get; set; }

        /// <summary>
        /// Copy the values of p1 to this OsnapPoint..
        /// </summary>
        void CopyFrom(OsnapPoint p1);

        /// <summary>
        /// Determines whether the specified OsnapPoint has the same coordinates  with this OsnapPoint.
        /// </summary>
        bool Equals(OsnapPoint p);

        /// <summary>
        /// Gets or Sets the snap mode.
        /// </summary>
        OsnapMode Mode { get; set; }

        //The object snapped.
        object ObjectSnap { get;}

        /// <summary>
        /// Converts the value of this OsnapPoint to its equivalent String representation.
        /// </summary>
        string ToString();

        /// <summary>
        /// Converts the value of this OsnapPoint to its equivalent String representation with its digits  after the decimal point.
        /// </summary>
        string ToString(string format);

        /// <summary>
        /// Tranform this OsnapPoint with the given matrix..
        /// </summary>
        void Transform(Matrix mat);

        /// <summary>
        /// Gets the position of this point with the given point coordinate system.
        /// </summary>
        gPoint GetPosition(OsnapPoint.PointCoordSystem ptcs);
    }
}
