using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// Per AddPoint and AddBox, an empty box takes on the first added coordinates instead of
    /// growing from its old corners. Empty must therefore come before reusing a box.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("F4257E7C-4ED6-4faf-A0ED-CEBBE91A045D")]		
	public interface IBox
	{	
		/// <summary>
		/// Adds a point to box(if it is outside it expands the box),if the box is empty initializes it to the point coordinates.
		/// </summary>
		void AddPoint(gPoint pt);

		void AddPoints(gPoints pts);
	
		/// <summary>
		/// Adds a box to this box (if it is outside it expands),if the box is empty initializes it to the point coordinates.
		/// </summary>
		void AddBox(Box box);

		/// <summary>
		/// Adds width to the box.
		/// </summary>
		void AddWidth(double width);

		/// <summary>
		/// Gets the Bottom of the container.
		/// </summary>
		double Bottom	{ get;}
    
		/// <summary>
		/// Empty the box.
		/// </summary>
		void Empty();

		/// <summary>
		/// Expands the box by the given thickness. If you want to inflate in only one direction you must first set the Thickness to 0.
		/// </summary>
		void ExpandBy(double thickness);
	
		/// <summary>
		/// Height of the box.
		/// </summary>
		double Height	{ get;}

		/// <summary>
		/// Return true if box is empty.
		/// </summary>
		bool IsEmpty	{ get; set;}
		
		/// <summary>
		/// Returns true if the box has any double.NaN value.
		/// </summary>
		bool IsNaN		{ get;}

		/// <summary>
		/// Gets the left side of container.
		/// </summary>
		double Left		{ get;}

		/// <summary>
		/// Gets the Lower Right of the box.
		/// </summary>
		gPoint LowerRight	{ get;}
		
		/// <summary>
		/// Gets the right,top,bottom of the box.
		/// </summary>
		gPoint Max	{ get;}

		/// <summary>
		/// Gets the mid-point of the box.
		/// </summary>
		gPoint MidPoint	{ get;}

		/// <summary>
		/// Gets the left,bottom of an box.
		/// </summary>
		gPoint Min	{ get;}

		void Offset(double x,double y,double z);

		/// <summary>
		/// Gets the right side of container.
		/// </summary>
		double Right	{ get;}

		double Thickness	{ get;}

		/// <summary>
		/// Gets the top of the container.
		/// </summary>
		double Top		{ get;}

		/// <summary>
		/// Redeclaring ToString makes it callable as an interface member from COM. .NET callers
		/// reach the Object override anyway.
		/// </summary>
		string ToString();
	
		/// <summary>
		/// Translates a box with the given matrix.
		/// </summary>
		void TransformBy(Matrix xform);

		/// <summary>
		/// Gets the upper left of the box.
		/// </summary>
		gPoint UpperLeft	{ get;}

		/// <summary>
		/// Get or makes the box with normal coordinates.
		/// </summary>
		bool IsNormal	{ get; set;}
		
		/// <summary>
		/// Like IsEmpty and IsNormal, this is settable, so callers can write the state directly.
		/// </summary>
		bool IsInfinity	{ get; set;}
		
		/// <summary>
		/// Width of the box.
		/// </summary>
		double Width	{ get;}

		double ZMax	{ get;}

		double ZMin	{ get;}

	}
}
