namespace MiviTro.Render
{
	/// <summary>
	/// How a print style fills solid areas: with the object's own fill, solid, or with one of the
	/// line patterns.
	/// </summary>
	public enum PSFillStyleFlag
	{
		UseObject = 0,
		Solid = 1,
		Checkerboard = 2,
		Crosshatch = 3,
		Diamonds = 4,
		HorizontalBars = 5,
		SlantLeft = 6,
		SlantRight = 7,
		SquareDots = 8,
		VerticalBars = 9,
	}

	/// <summary>
	/// The values a print style adds to the pen it is printed with.
	/// </summary>
	public interface IvdPrintStyleValues
	{
		PSFillStyleFlag FillStyle { get; }
		/// <summary>The line weight in millimetres (0 or less: the pen's own).</summary>
		double LineWeight { get; }
		/// <summary>The color a pen of color is printed with.</summary>
		System.Drawing.Color PrintColor(System.Drawing.Color color);
	}
}
