using MiviTro.Actions;
using MiviTro.Serialize;
using System.Runtime.InteropServices;
using MiviTro.Render;
using MiviTro.Render.EventArgs;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	/// enumerator to define the boolean figure operation.
	/// </summary>
	[ComVisible(true), GuidAttribute("16654E80-E033-4e79-A3E5-BE47670CE7F1")]
	public enum BooleanOperation
	{
		/// <summary>
		/// union operation.
		/// </summary>
		Union,
		/// <summary>
		/// substraction operation.
		/// </summary>
		Substraction,
		/// <summary>
		/// intersection operation.
		/// </summary>
		Intersection,
		/// <summary>
		/// substraction operation in reverse order.
		/// </summary>
		ReverseSubsctraction
	}
}
