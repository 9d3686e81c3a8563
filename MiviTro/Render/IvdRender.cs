using System.Runtime.InteropServices;

namespace MiviTro.Render
{
	/// <summary>
	/// The COM interface of the renderers.
	/// </summary>
	[ComVisible(true)]
	public interface IvdRender
	{
	}
}
