/*
 * COM-visible, serializable argument class that derives from ReferenceObject and adds no members
 * of its own. It uses sequential Unicode layout for interop.
 */
using System;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), ComVisible(true)]
    [Serializable()]
    public class ChamferSecondLineArgs : ReferenceObject
    {
    }
}
