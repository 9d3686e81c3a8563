using System;

namespace MiviTro.Geometry
{
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("71814F83-18EA-4fb9-8506-4168CFEC46F3")]
    public interface IVertex 
    {
	    double x { get; set;}

	    double y { get; set;}

	    double z { get; set;}

	    /// <summary>
	    /// Bulge is the fourth value, set through SetValue together with x, y, z.
	    /// </summary>
	    double Bulge { get; set;}
	    /// <summary>
	    /// Equals takes no tolerance. Prefer this form for coordinates that come from arithmetic,
	    /// where tiny rounding differences make exact comparison fail.
	    /// </summary>
	    bool AreEqual(Vertex pt, double Equality);

	    /// <summary>
	    /// Copy the coordinates of p1 to this Vertex.
	    /// </summary>
	    void CopyFrom(Vertex p1);

	    /// <summary>
	    /// Determines whether the specified Vertex has the same coordinates  with this Vertex.
	    /// </summary>
	    bool Equals(Vertex p);

	    /// <summary>
	    /// Sets the value to this vertex.
	    /// </summary>
	    void SetValue(double Xvalue,double Yvalue,double Zvalue,double bulge);

	    /// <summary>
	    /// Converts the value of this Vertex to its equivalent String representation.
	    /// </summary>
	    string ToString ();

	    /// <summary>
	    /// Converts the value of this vertex point to a gPoint.
	    /// </summary>
	    gPoint AsgPoint();

	}
}
