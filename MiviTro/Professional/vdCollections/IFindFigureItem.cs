namespace MiviTro.Professional.vdCollections
{
	/// <summary>
	/// Search for a specified item
	/// </summary>
	public interface IFindFigureItem
	{
		/// <summary>
		/// Returns true if item is found.
		/// </summary>
        /// <param name="item">The vdFigure item that this method will check</param>
		bool FindItem(MiviTro.Professional.vdPrimaries.vdFigure item);
	}
}
