using System;
using System.Collections;

namespace MiviTro.Geometry
{
	/// <summary>
	/// There is no Count or RemoveAt; items are reached by enumeration or the settable indexer.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("5FD2E31F-E281-4dd1-ABDF-20C345204FEE")]
    public interface IVectors : IEnumerable
    {
	    void Add(Vector value);

	    /// <summary>
	    /// Gets the element with the specified index.
	    /// </summary>
	    Vector this[int index]{ get; set;}

	    void RemoveAll();

	    string ToString();
	}
}
