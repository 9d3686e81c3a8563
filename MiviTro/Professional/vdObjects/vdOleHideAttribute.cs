using System;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>Marks a member that is not shown to COM (OLE) clients.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class vdOleHideAttribute : Attribute
	{
	}
}
