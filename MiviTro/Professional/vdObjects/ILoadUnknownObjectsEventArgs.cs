/*
 * Event data for loading objects of an unknown kind: the raw Data with its dataType, plus a
 * ConvertedObject slot of type vdPrimary. All three can be set.
 */
using System;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("340C440B-8AE2-42cc-87CB-547806BF401B")]
    public interface ILoadUnknownObjectsEventArgs
    {
        LoadUnknownObjectsDataType dataType { get; set; }
        object Data { get; set; }
        vdPrimary ConvertedObject { get; set; }
    }
}
