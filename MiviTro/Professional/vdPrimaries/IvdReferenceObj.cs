using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdCommandLine;
using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// COM-visible contract for an object that points at another figure and must follow it through
    /// transforms.
    /// </summary>
    [ComVisible(true)]
    [Guid("08A718AE-F826-484f-8299-8B54F9AA2C5A")]
    public interface IvdReferenceObj: ISupportResolveReferenceObjects
    {
        /// <summary>
        /// Free slot for caller data; this interface never reads it.
        /// </summary>
        object param1
        {
            get;
            set;
        }

        vdFigure ReferenceObj
        {
              get;
              set;
        }

        /// <summary>
        /// Override it to, to return true If you need the entity to be transformed with the seletion transformation. 
        /// Such as when entity that holds the reference object is not directly inside the selection set 
        /// but it's addtional value is.
        /// </summary>
        /// <param name="selset">The MiviTro.Professional.vdCollections.vdSelection object that holds the selected entities.</param>
        /// <param name="Disconnect">Set it to true (default) so a reference object is disconnected upon disconnection between entities.</param>
        /// <returns>Returns true if the ReferenceObject should be transformed with the Figrue.TransfoormByVectors or Figure.ConnectedTransfoormByVectors</returns>
        bool ShouldBeTransformed(vdSelection selset, bool Disconnect);
    }
}
