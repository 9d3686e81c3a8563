using System.Runtime.InteropServices;

namespace MiviTro.Actions
{
	[ComVisible(true)]
	public enum ValuePointCoordinateSystem
	{
		/// <summary>
		/// New members belong at the end so existing numeric values stay the same.
		/// </summary>
		World,
		User,
		RenderView
	}
}
