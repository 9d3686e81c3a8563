/*
 * One outline point with short coordinates and an on-curve flag; the copy constructor moves a
 * component's point into its composite glyph by applying the component's transform and offset.
 */
namespace MiviTro.Fonts
{
	public class ContourPoint
	{
		public short x;
		public short y;
		public bool onCurve;
		public ContourPoint()
		{
			this.x=0;
			this.y=0;
			this.onCurve=false;
		}
		public ContourPoint( ContourPoint clone, CompositeSubGlyph matrix)
		{
			this.x=clone.x;
			this.y=clone.y;
			this.onCurve=clone.onCurve;
			// scale glyh
			if(matrix.IsIdentityMatrix()) return;
			
			// Example: with xx=yy=0.5, no shear and Arg1=10, a point at x=100 becomes x=60.
			this.x = (short)(matrix.Scale.xx * clone.x + matrix.Scale.xy*clone.y + matrix.Arg1);
			this.y = (short)(matrix.Scale.yx * clone.x + matrix.Scale.yy*clone.y + matrix.Arg2);
		}
	}
}
