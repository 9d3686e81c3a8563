/*
 * A contour is a list of points; the copy constructor builds a transformed copy of another contour
 * for use in a composite glyph.
 */
using MiviTro.Generic;
namespace MiviTro.Fonts
{
	/// <summary>
	/// Contours are closed polygons
	/// </summary>
	public class Contour:list<ContourPoint>
	{
		public Contour():base()
		{
		}
		public Contour(int capacity):base(capacity)
		{
		}
		//copy constructor
		public Contour(list<ContourPoint> clone,CompositeSubGlyph matrix):base()
		{
			// A null source yields an empty contour.
			if(clone==null) return;
			foreach(ContourPoint con in clone)
				this.Add(new ContourPoint(con,matrix));
		}
	}
}
