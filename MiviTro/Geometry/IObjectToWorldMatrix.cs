using System;

namespace MiviTro.Geometry
{
	/// <summary>
	/// Interface to return the OCS matrix.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("499DF9D6-E712-4a49-ADBA-AE43320A41DD")]
	public interface IObjectToWorldMatrix
	{
		/// <summary>
		/// Get-only. ISegment inherits it, so every segment exposes one.
		/// </summary>
		Matrix ECSMatrix{get;}
	}
}
