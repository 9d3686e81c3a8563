/*
 * Bit flags for a multiline's display. Fill and miters use the lowest bits, start caps use
 * 0x10–0x40 and end caps use 0x100–0x400, so values combine with bitwise OR.
 */
using System;

namespace MiviTro.Professional.Constants
{
	[Flags, System.ComponentModel.TypeConverter(typeof(MiviTro.Serialize.EnumTypeConverter)), System.ComponentModel.Editor(typeof(MiviTro.Serialize.FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor)), System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("8A2C12CE-5EC4-4a07-BCBD-B364D9843769")]
	public enum VdMultilineFlags
	{
		None = 0x0,
		Fill_on = 0x1,
		DisplayMiters = 0x2,
		Start_Square_Line = 0x10,
		Start_Inner_Arc = 0x20,
		Start_Outer_Arc = 0x40,
		End_Square_Line = 0x100,
		End_Inner_Arc = 0x200,
		End_Outer_Arc = 0x400
	}
}
