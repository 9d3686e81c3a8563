namespace MiviTro.Professional.Constants
{
	/// <summary>
	/// Which grips a block reference (vdInsert) shows: its insertion point only, or also those of
	/// the figures of its block.
	/// </summary>
	public enum VdConstGripBlock
	{
		GripBlockInsertionPoint = 0,
		GripBlockAll = 1,
	}
}
