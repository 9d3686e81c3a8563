using System;

namespace MiviTro.Geometry
{
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("273FF6DA-2628-4cc8-9204-412E8DAC676C")]
    public interface IVector
    {
	    double x { get; set;}

	    double y { get; set;}

	    double z { get; set;}

	    /// <summary>
	    /// Copy the coordinates of p1 to this vector.
	    /// </summary>
	    void CopyFrom(gPoint p1);

	    void SetValue(double Xvalue,double Yvalue,double Zvalue);

	    double Angle2DDirection();

	    /// <summary>
	    /// Returns void, so it changes this vector. Order matters: a×b equals -(b×a).
	    /// </summary>
	    void Cross(Vector other);

	    double Dot(Vector other);

	    /// <summary>
	    /// Determines whether the specified coordinates are the same with this vector.
	    /// </summary>
	    bool Equals(double x1, double y1, double z1, double equality);

	    /// <summary>
	    /// The tolerance form; the overload without equality has none.
	    /// </summary>
	    bool Equals(Vector other, double equality);

	    /// <summary>
	    /// Determines whether the specified vector has the same coordinates  with this vector.
	    /// </summary>
	    bool Equals(Vector other);

	    bool Is001();
	    bool isUnitLength();

	    /// <summary>
	    /// Gets the lenght of the vector.
	    /// </summary>
	    double Length { get; }

	    /// <summary>
	    /// A zero-length vector has no direction and cannot be normalized.
	    /// </summary>
	    bool Normalize();

	    /// <summary>
	    /// Skips the square root. For (3,4,0) this gives 25 while Length gives 5, so compare it
	    /// against a squared tolerance.
	    /// </summary>
	    double SquaredLenght();

	    void CalculateFrom2Points(gPoint p1,gPoint p2);

	    /// <summary>
	    /// Calculates the extrusion from 3 points(UCS).
	    /// </summary>
	    void CalculateFrom3Points(gPoint p1,gPoint p2,gPoint p3);

	    void CalculateExtrution(gPoint p1,gPoint p2,gPoint p3);
	
	}
}
