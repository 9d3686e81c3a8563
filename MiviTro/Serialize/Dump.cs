namespace MiviTro.Serialize
{
	/// <summary>
	/// For debugging Only
	/// </summary>
	public static class Dump
	{
		/// <summary>
		/// Always true; assignments are ignored.
		/// </summary>
		public static bool StartUp
		{
			get { return true; }
			set	{ }
		}
	}
}
