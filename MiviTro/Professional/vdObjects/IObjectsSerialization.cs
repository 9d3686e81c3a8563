/*
 * COM-visible serialization contract. ExportObject gives an object as a MemoryStream, ReadObject
 * takes such a stream and returns an object, and CloneObject takes an object and returns an
 * object.
 */
using System;
using System.IO;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("1E61AF1A-01AC-45AF-A195-E25614636561")]
    public interface IObjectsSerialization
    {
        MemoryStream ExportObject(object obj);
        object ReadObject(MemoryStream exportedData);
        object CloneObject(object obj);
    }
}
