using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Actions
{
	/// <summary>
    /// Provides the OsnapMode property for objects that can support osnaps.
	/// </summary>
	[ComVisible(true)]
    [Guid("00CDAC1D-05D8-44af-ADCC-EAF3B47A17AA")]
    public interface ISupportObjectSnaps
	{
        /// <summary>
        /// Lets callers read the snap modes an object supports.
        /// </summary>
        OsnapMode osnapMode { get; }
	}
}
