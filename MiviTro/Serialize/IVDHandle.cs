namespace MiviTro.Serialize
{
	/// <summary>An object that owns a unique handle inside its document.</summary>
	public interface IVDHandle
	{
		ulong HandleId { get; }
	}
}
