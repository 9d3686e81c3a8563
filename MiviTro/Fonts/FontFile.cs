/*
 * Declares two plain structs that hold only public fields and have no methods.
 */
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using TTFParser;

namespace MiviTro.Fonts
{
	public struct OTFScale
	{
		public double xx;
		public double xy;
		public double yx;
		public double yy;
	}
	internal struct OTFTable{public int entrySelector;}

}
