namespace MiviTro.Professional.UndoRedo
{
	/// <summary>An object that is redrawn after an undo or redo changed it.</summary>
	public interface IInvalidate
	{
		void Invalidate();
	}
}
