/*
 * COM-visible pair of a get-only integer objectptr and a get-only WrapperObject.
 */
using System;
using MiviTro.Serialize;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("A555ED6F-8892-4677-BCC9-34D50DC6904B")]
    public interface IWrapperObjectPtr
    {
        int objectptr { get; }
        object WrapperObject { get; }
    }
}
