using System.Runtime.InteropServices;

namespace MiviTro.Render
{
    /// <summary>The COM interface of the render properties of a document (DocumentRenderGlobalProperties).</summary>
    [ComVisible(true), Guid("6B0C1D3E-8F7A-4C55-9E31-2A7D5C4B9F10")]
    public interface IvdRenderGlobalProperties
    {
    }
}
