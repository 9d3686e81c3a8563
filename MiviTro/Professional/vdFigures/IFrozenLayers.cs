/*
 * Internal, non-COM contract adding an IgnoreFrozenLayers flag and a settable FrozenLayerList
 * StringArray to the IvdPrimary hierarchy.
 */
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;



namespace MiviTro.Professional.vdFigures
{
    interface IFrozenLayers : IvdPrimary, IvdObject, IvdBaseObject, IBaseObject
    {
        bool IgnoreFrozenLayers { get; set; }
        StringArray FrozenLayerList { get; set; }
    }
}
