/*
 * COM-visible contract for objects that build a vdPolyface mesh for a given integer curve
 * resolution.
 */
using System;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true), Guid("BF2E7907-0E4F-4B50-BEEB-DDB8C494D821")]
    public interface IvdToMesh
    {
        vdPolyface ToMesh(int CurveResolution);
    }
}
