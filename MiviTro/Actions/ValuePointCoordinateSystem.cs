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
		RenderView,
		/// <summary>The coordinate system of the entity the action works on.</summary>
		ECS,
		// other names callers use for the user system (Rotated: the polyline's arc ends, which go with its user points)
		UCS = User, ucs = User, UserCS = User, UCSSystem = User, Rotated = User,
	}
}
