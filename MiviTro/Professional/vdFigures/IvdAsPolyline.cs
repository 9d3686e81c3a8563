/*
 * COM-visible contract for any figure type that can produce a vdPolyline.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true),
    Guid("6E094498-9BD7-4183-B52A-6AF413150F0D")]
    public interface IvdAsPolyline
    {
        vdPolyline AsPolyline();

    }
}
