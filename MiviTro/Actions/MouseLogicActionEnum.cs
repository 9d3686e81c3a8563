/*
 * Bit flags choosing mouse handling for actions, shown in property grids through a flag editor.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Actions
{
	[TypeConverter(typeof(EnumTypeConverter))]
	[Editor(typeof(FlagEnumUIEditor),typeof(System.Drawing.Design.UITypeEditor))]
	[ComVisible(true)]
	[System.Flags]
	public enum MouseLogicEnum
	{
		Default=0,
		TouchScreen=1,
		/// <summary>
		/// Value 2 is its own bit, so it combines with TouchScreen to give 3.
		/// </summary>
		SingleClkActionPoint=2,
	}
}
