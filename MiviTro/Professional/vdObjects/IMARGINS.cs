/*
 * COM-visible set of four integer margins (left, top, right and bottom), each of which can be read
 * and written.
 */
using System;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("3A3F743E-DAA9-46E9-BE91-EF46060B69E2")]
    public interface IMARGINS
    {
        int Left { get; set; }
        int Top { get; set; }
        int Right { get; set; }
        int Bottom { get; set; }
    }
}
