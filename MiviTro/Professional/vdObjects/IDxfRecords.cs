/*
 * Read-only, COM-visible indexed list of IDxfRecord entries. Count gives the number of records,
 * and the indexer returns one record by its position.
 */
using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("04A19272-07FF-4f99-A659-794E67DA93B0")]
    public interface IDxfRecords
    {
        int Count { get; }
        IDxfRecord this[int index] { get; }
    }
}
