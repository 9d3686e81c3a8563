namespace MiviTro.Render
{
	/// <summary>
	/// The file format an image is saved in.
	/// </summary>
	public enum RasterImageType
	{
		PNG = 0,
	}
}
