/*
 * COM-visible, indexed and enumerable read-only collection of line segments.
 */
using System;
using System.Collections;

namespace MiviTro.Geometry
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("380475DB-521A-404d-A3B9-FAF7F27C470E")] 
	public interface ILineSegments : IEnumerable
	{
        int Count { get; }

		linesegment this[int index] { get; }
	}
}
