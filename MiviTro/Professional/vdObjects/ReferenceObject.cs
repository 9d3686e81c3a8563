using System;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>The base of argument classes such as ChamferSecondLineArgs; it holds no data of its own.</summary>
	[ComVisible(true)]
	[Serializable()]
	public class ReferenceObject
	{
	}
}
