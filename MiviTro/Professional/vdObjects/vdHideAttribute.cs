using System;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>Marks a member that is hidden from the object model walkers.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class vdHideAttribute : Attribute
	{
	}
}
