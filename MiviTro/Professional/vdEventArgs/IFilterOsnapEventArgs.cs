/*
 * COM-visible event argument contract exposing a read-only OsnapPoint and a settable Cancel flag
 * for handlers.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdEventArgs
{
    [ComVisible(true),
    Guid("DC45B8DE-3118-4f05-A589-A756F7A1F042")]
    public interface IFilterOsnapEventArgs
    {
        OsnapPoint  ObjectSnap {get;}
        bool Cancel { get; set; }

    }
}
