/*
 * Declares the callback signature for unknown-object loading events and a COM-visible enum naming
 * two data kinds.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    public delegate void LoadUnknownObjectsEventHandler(object sender, LoadUnknownObjectsEventArgs eventArgs);
    [ComVisibleAttribute(true)]
    public enum LoadUnknownObjectsDataType
    {
        Dxf,
        DwgProxy
    }
    
}
