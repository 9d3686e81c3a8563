/*
 * COM-visible base contract of line and arc segments, adding equality, point-on-segment tests and
 * endpoint access to the object-to-world matrix.
 */
using System;

namespace MiviTro.Geometry
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("1A31688D-A1A6-45ea-81F1-4A3C25745F5C")]
    public interface ISegment : IObjectToWorldMatrix
    {
        bool AreSegmentEqual(object obj);

        bool PointOnThis(gPoint pt, bool IsInECS);

        gPoint getStartPoint();
        gPoint getEndPoint();
    }
}
