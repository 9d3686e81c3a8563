/*
 * One read-only DXF group pair: a short group code exposed as CodeStr, and its value as text.
 */
using System;
using MiviTro.Professional.vdPrimaries;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("90DB0088-60D7-449c-A88F-78FE3C661EDA")]
    public interface IDxfRecord
    {
        short CodeStr { get; }
        string ValueStr { get; }
    }
}
