using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// The Guid is fixed for COM clients; keep it and the member order.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("8899D96C-7086-40e9-8B8C-C74C307C50B1")]
	public interface IgPoint
    {
	    double x { get; set;}

	    double y { get; set;}

	    double z { get; set;}
	    /// <summary>
	    /// Equals takes no tolerance; use this form for computed coordinates.
	    /// </summary>
	    bool AreEqual(gPoint pt, double Equality);

	    void CopyFrom(gPoint p1);

	    Vector Direction(gPoint other);

	    double Distance2D(gPoint pt);

	    double Distance3D(gPoint other);

	    gPoint Polar(double ang, double dst);
		
	    double GetAngle(gPoint pt);

	    /// <summary>
	    /// p1 and p2 must differ, because two equal points define no line.
	    /// </summary>
	    double DistanceFromLine(gPoint p1, gPoint p2);

	    /// <summary>
	    /// Determines whether the specified gPoint has the same coordinates  with this gPoint.
	    /// </summary>
	    bool Equals(gPoint p);

	    /// <summary>
	    /// Sets the value to this gPoint.
	    /// </summary>
	    void SetValue(double Xvalue,double Yvalue,double Zvalue);

	    /// <summary>
	    /// Converts the value of this gPoint to its equivalent String representation.
	    /// </summary>
	    string ToString ();

	    /// <summary>
	    /// Converts the value of this gPoint to its equivalent String representation with its digits  after the decimal point.
	    /// </summary>
	    string ToString(string format);
	}
}
