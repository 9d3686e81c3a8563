using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// The common members for all objects  
    /// </summary> 
    [ComVisibleAttribute(true), Guid("DC2865B5-7DA2-4B97-B135-65252A80BC06")]
    public interface IvdObject : IvdBaseObject, IBaseObject
    {
        /// <summary>
        /// Gets the object ID(Handle).
        /// </summary>
        /// <value>
        /// The handle.
        /// </value>
        vdHandle Handle { get; }
        /// <summary>
        /// Initializes the properties.
        /// </summary>
        void InitializeProperties();
        /// <summary>
        /// Moves a vdFigure to a new handle.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="document">The document.</param>
        void ModifyHandle(vdHandle handle, vdDocument document);
    }
}
