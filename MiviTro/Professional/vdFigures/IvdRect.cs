/*
 * COM-visible contract for a rectangle figure placed by an insertion point, with a width, a height
 * and a rotation. It is also a curve, a hatchable figure, a primary and a base object. AsPolyline
 * returns the rectangle as a vdPolyline.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true), Guid("A65BE9F3-F8A9-4E8F-BF0E-4ECEB62024C1")]
    public interface IvdRect : IvdCurve, IvdFigure, IvdPrimary, IvdObject, IvdBaseObject, IBaseObject, IvdHatchFigure
    {
        vdPolyline AsPolyline();
        double Height { get; set; }
        gPoint InsertionPoint { get; set; }
        double Rotation { get; set; }
        double Width { get; set; }
    }
}
