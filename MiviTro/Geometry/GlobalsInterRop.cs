namespace MiviTro.Geometry
{
	/// <summary>An object that COM clients create to reach the static Globals of the geometry; it holds no data.</summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class GlobalsInterRop
	{
	}
}
