namespace MiviTro.Professional.vdObjects
{
    /// <summary>The Guid handle table of a document's objects.</summary>
    internal sealed class vdDocumentGuidTable : MiviTro.Serialize.vdGuidTable
    {
    }
}
