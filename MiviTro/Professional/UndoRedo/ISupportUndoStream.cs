namespace MiviTro.Professional.UndoRedo
{
	/// <summary>An object whose changes are written in the undo history of its document.</summary>
	public interface ISupportUndoStream
	{
		ModificationHistory UndoHistory { get; }
		bool SupportUndoWrite { get; set; }
	}
}
