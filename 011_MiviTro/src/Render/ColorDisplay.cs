namespace MiviTro.Render
{
	/// <summary>
	/// How a renderer shows colors: as they are, as gray levels, or black and white.
	/// </summary>
	public enum ColorDisplay
	{
		TrueColor = 0,
		GrayScale = 1,
		bmColor = 2,
	}
}
