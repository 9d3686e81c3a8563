namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Marks a custom figure (derived from vdFigure) that is exported to other formats as a proxy object.
    /// </summary>
    public interface IvdProxyFigure
    {
    }
}
