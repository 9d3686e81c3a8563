using System;

namespace MiviTro.Render
{
	/// <summary>
	/// What a renderer can do with display lists: None draws every item at once, Draw replays
	/// the recorded lists of the items.
	/// </summary>
	[Flags]
	public enum SupportListFlag
	{
		None = 0,
		Draw = 1,
	}
}
