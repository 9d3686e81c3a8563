/*
 * COM-visible, enumerable list of MultiLineJoint items with a settable indexer, append, and Find
 * by point, offset and miter point.
 */
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true)]
    [Guid("DAE9FCF8-54AD-4bc9-B2FB-FEDB8D395908")]
    public interface IMultiLineJoints : IEnumerable
    {
        int Count { get; }
        MultiLineJoint this[int index] { get; set; }
        void AddItem(MultiLineJoint value);
        MultiLineJoint Find(gPoint v, double offset, gPoint miterpoint);
    }
}
