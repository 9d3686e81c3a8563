using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Actions;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Supplies what a proxy figure hands to export: a custom type name, extra properties and the
    /// entities that stand in for the figure.
    /// </summary>
    public interface IvdProxyFigureExport
    {
        /// <summary>
        /// Gets the XProperty collection that holds the any extra parameter to be exported.
        /// </summary>
        vdXProperties ProxyProperties
        {
            // Values placed here are exported together with the figure.
            get;
        }

        /// <summary>
        /// Gets the custom type of this ProxyFigure.
        /// </summary>
        string CustomType
        {
            get;
        }

        /// <summary>
        /// Gets the entities object that holds the entities to be exported
        /// </summary>
        vdEntities DrawEntities
        {
            get;
        }
    }

}
