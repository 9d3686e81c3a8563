/*
 * Integer x/y pair for outline points made from glyph contours.
 */
namespace MiviTro.Fonts
{
	public struct OFTPoint
	{
		public int x;
		public int y;

		public OFTPoint(int xpos,int ypos)
		{
			this.x=xpos;
			this.y=ypos;
		}
	}
}
