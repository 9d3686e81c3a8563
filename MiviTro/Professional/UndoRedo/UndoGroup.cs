namespace MiviTro.Professional.UndoRedo
{
	/// <summary>The marker stored at the start (value true) and the end (value false) of a group of changes undone as one step.</summary>
	public class UndoGroup
	{
		public UndoGroup(string description)
		{
			Description = description ?? "";
		}

		public string Description { get; set; }

		public override string ToString()
		{
			return Description;
		}
	}
}
