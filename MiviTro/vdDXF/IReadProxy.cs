/*
 * Declares a COM-visible contract whose single method turns a byte array into a vdEntities
 * collection for a given document and figure.
 */
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdFigures;

namespace vdDXF
{
    /// <summary>
    /// An interface for loading proxy objects.
    /// </summary>
    [ComVisible(true), GuidAttribute("E92C3CE7-8D8C-48F9-90ED-A048E684F380")]
    public interface IReadProxy 
    {
        /// <summary>
        /// The interface leaves it to each implementation to decide how the document and figure are
        /// used and what an empty byte array yields.
        /// </summary>
        vdEntities ExplodeProxies(byte[] bytes, vdDocument document, vdFigure matchPropertiesFig);
    }
    
}
