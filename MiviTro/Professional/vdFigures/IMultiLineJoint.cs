/*
 * COM-visible contract for one multiline joint: a DoubleArray of joints, an offset, a Vertex and a
 * miter point, all settable.
 */
using System.Runtime.InteropServices;
using MiviTro.Geometry;



namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true)]
    [Guid("CE42BE81-9178-4bb4-A321-B6182711D41F")]

    public interface IMultiLineJoint
    {

        DoubleArray Joints { get; set; }
        double Offset { get; set; }
        Vertex VertexPoint { get; set; }
        gPoint MiterPoint { get; set; }

    }
}
