using System;
namespace MiviTro.Geometry
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("8E64989B-1481-4fbe-9B94-7467B0E01B9D")]
    public interface IQuaternion
 {
	/// <summary>
	/// Sets the X of quaternion.
	/// </summary>
	double x { get; set;}

	/// <summary>
	/// Sets the Y of quaternion.
	/// </summary>
	double y { get; set;}

	/// <summary>
	/// Sets the Z of quaternion.
	/// </summary>
	double z { get; set;}

	/// <summary>
	/// Sets the W of quaternion.
	/// </summary>
	double w { get; set;} 
		
	string ToString();
	/// <summary>
	/// Only a unit quaternion, with x²+y²+z²+w² = 1, is a pure rotation.
	/// </summary>
	bool IsUnitQuaternion();
	void CopyFrom(Quaternion q);
	void InitializeFrom(double x, double y, double z, double w);
	void InitializeFrom(Vector v , double angle);
    void InitializeFrom(Matrix mat);
	/// <summary>
	/// For a unit quaternion, the inverse is its conjugate: (x, y, z, w) becomes (-x, -y, -z, w).
	/// </summary>
	void Invert();	
	/// <summary>
	/// Scales to unit length, so (0,0,0,2) becomes (0,0,0,1). A zero quaternion has no direction
	/// and cannot be normalized.
	/// </summary>
	void Normalize();
	Vector getRotations();
	double getAxis_Angle(out Vector v);	
	/// <summary>
	/// Quaternion products do not commute, so the order of successive mult calls changes the
	/// rotation.
	/// </summary>
	void mult(Quaternion q);
}

}
