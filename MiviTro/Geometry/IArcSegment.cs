using System;

namespace MiviTro.Geometry
{
    /// <summary>
    /// ISegment already inherits IObjectToWorldMatrix, so naming it again here adds no members.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("5266FE84-B365-40aa-BC02-3D1AC583B405")]
	public interface IArcSegment : ISegment, IObjectToWorldMatrix 
	{ 
		/// <summary>
		/// Gets the center-point of a 2dsegment.
		/// </summary>
		gPoint  Center   { get; }
		double  Radius   { get; }
		double  StartAngle { get;}
		/// <summary>
		/// Gets end angle of a 2dsegment.
		/// </summary>
		double  EndAngle { get;}
	}
}
