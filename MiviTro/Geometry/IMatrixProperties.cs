/*
 * Read-only COM-visible view of a matrix's decomposed parts: offset, per-axis scales, shear, Z
 * angle and Z direction.
 */
using System;

namespace MiviTro.Geometry
{
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("51DBF95C-E965-48c4-B808-BF4FE7AD602C")]
    public interface IMatrixProperties		
	{
		gPoint Offset { get; }
		Vector Scales { get; }
		double ShearX { get; }
		double ShearY { get; }	
		double Zangle { get; }
		Vector Zdir { get; }
	}
}
