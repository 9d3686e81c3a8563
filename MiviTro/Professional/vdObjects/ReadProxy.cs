namespace MiviTro.Professional.vdObjects
{
    /// <summary>The proxy reader the activator creates: the DXF part's reader under this namespace's IReadProxy.</summary>
    public class ReadProxy : vdDXF.ReadProxy, IReadProxy
    {
    }
}
