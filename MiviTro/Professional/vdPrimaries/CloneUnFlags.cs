namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>How vdPrimary.Clone(document, flags) copies an object (the same byte as vdDocument.SerializeTypeEnum).</summary>
    public enum CloneUnFlags : byte
    {
        Clone = 0,
        DeepClone = 1,
    }
}
