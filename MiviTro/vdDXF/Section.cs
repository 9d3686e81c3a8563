namespace vdDXF
{
    /// <summary>The section of a DXF file that Record.FindNextSection reached.</summary>
    public enum Section
    {
        Unknown,
        Header,
        Tables,
        Blocks,
        Entities,
        Objects,
        EndOfFile
    }
}
