using System;

using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Render;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Definre additional properties that can be used from objects implementing it
    /// </summary>
    [ComVisibleAttribute(true), Guid("8A33F69D-DE1E-4bdd-9593-E76E3966CE5A")]
    public interface IAlignToView
    {
        /// <summary>
        /// If is true the object is aligning itself at the viewport 
        /// </summary>
        bool AlignToView { get; set; }
        /// <summary>
        /// The size of the aligned object in device units
        /// </summary>
        int AlignToViewSize { get; set; }
    }
}
