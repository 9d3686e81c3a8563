namespace MiviTro.Render
{
	/// <summary>
	/// The linetype a print style prints with: the object's own, or one of the standard patterns.
	/// </summary>
	public enum PSLineTypeFlag
	{
		UseObject = 0,
		Solid = 1,
		Dashed = 2,
		Dotted = 3,
		DashDot = 4,
	}
}
