namespace MiviTro.Render
{
	/// <summary>
	/// How the faces of a polyface are picked.
	/// </summary>
	public enum PolyFaceSelectingMode
	{
		None = 0,
	}

	/// <summary>
	/// Flags of a polyface.
	/// </summary>
	public enum PolyFaceFlags
	{
		None = 0,
	}

	/// <summary>
	/// An object drawn as a polyface.
	/// </summary>
	public interface IPolyfaceDraw
	{
	}
}
