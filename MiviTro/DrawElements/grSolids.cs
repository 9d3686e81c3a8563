using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.DrawElements
{
	/// <summary>A saved list of draw elements that the file format names grSolids; it keeps the items it reads.</summary>
	public class grSolids : vdArray<object>, IVDSerialise
	{
	}
}
