/*
 * COM-visible figure contract for a 3D face with an integer edge-visibility value, a settable
 * vertex list, Area and Reverse.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true),
    Guid("9880EBFC-8CBF-4D1C-A221-7049E19C3B42")]
    public interface Ivd3DFace : MiviTro.Professional.vdPrimaries.IvdFigure
    {
        int EdgeVisibility { get; set; }
        gPoints VertexList { get; set; }
        double Area();
        void Reverse();
    } ;
}
