using MiviTro.Generics;

namespace MiviTro.Render
{
	/// <summary>
	/// A list of pens, one per color index of a palette (the pens a print style table sets up).
	/// </summary>
	public class vdGdiPenStyles : vdArray<vdGdiPenStyle>
	{
		public vdGdiPenStyles()
		{
		}
	}
}
