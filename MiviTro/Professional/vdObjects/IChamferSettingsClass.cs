/*
 * COM-visible chamfer settings: two distances, a distance and an angle for the angle method, the
 * chosen vdDocument.ChamferMethodEnum, and whether to trim. Every member can be read and set.
 */
using System;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("AFF27B54-76D3-4186-9E9D-317173568C20")]
    public interface IChamferSettingsClass
    {
        double Distance1 { get; set; }
        double Distance2 { get; set; }
        double DistanceForAngleMethod { get; set; }
        double Angle { get; set; }
        vdDocument.ChamferMethodEnum ChamferMethod { get; set; }
        bool Trim { get; set; }
    }
}
