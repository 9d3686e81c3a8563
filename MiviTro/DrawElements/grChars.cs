using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.DrawElements
{
	/// <summary>A saved list of draw elements that the file format names grChars; it keeps the items it reads.</summary>
	public class grChars : vdArray<object>, IVDSerialise
	{
	}
}
