/*
 * COM-visible curve contract that IvdArc and IvdCircle build on, organised around a parameter
 * range: getStartParam and getEndParam bound it, and paired get methods convert between distance,
 * point and parameter. It also declares editing through Break, Trim and Extend, plus offsetting,
 * sampling and meshing.
 */
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true),
    Guid("51473FDC-D983-4EFA-877E-B85F1DD98DA3")]
    public interface IvdCurve : MiviTro.Professional.vdPrimaries.IvdFigure
    {
         double  Area();
         /// <summary>
         /// Break and Trim report success as a bool and return any split-off piece through an out
         /// parameter; Extend has no such output.
         /// </summary>
         bool Break (gPoint p1,  gPoint p2,  out MiviTro.Professional.vdPrimaries.vdFigure newEntity);
        Vector ExtrusionVector { get; set; }
        gPoint getClosestPointTo (gPoint givenPoint);
        double getDistAtParam (double param);
        double getDistAtPoint (gPoint pt);
        double getEndParam ();
        gPoint getEndPoint ();
        double getFirstOffsetParam ();
        vdCurves getOffsetCurve (double offsetDist);
        double getParamAtDist (double dist);
        double getParamAtPoint (gPoint pt);
        gPoint getPointAtDist (double dist);
        gPoint getPointAtParam (double param);
        gPoints GetSamplePoints (int CurveResolution, double PixelSize);
        double getStartParam ();
        gPoint getStartPoint ();
        bool IsParamValid (double param);
        double Length ();
        bool PointOnCurve(gPoint pt,bool IsInECS);
        double Thickness { get; set; }
        vdPolyface ToMesh (int CurveResolution);
        double TestOffsetSide(gPoint pt);
         bool Trim (vdSelection entities, gPoint pt, out vdCurve newEntity);
         bool Extend(vdSelection entities, gPoint pt);

    } 
}
