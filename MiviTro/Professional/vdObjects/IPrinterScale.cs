/*
 * COM-visible printer scale held as a fraction: Numerator over Denumerator, both settable doubles.
 * For example, 1 and 50 give a 1:50 scale.
 */
using System;
using System.Windows.Forms;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCommandLine;
using System.Runtime.InteropServices;
using MiviTro.Serialize;


namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("B256C24E-2E21-4535-9EFE-D069E5355375")]
    public interface IPrinterScale
    {
        double Numerator { get; set; }
        double Denumerator { get; set; }
    }
}
