using System.Drawing.Design;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Render;


namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Enumeration that specifies the type of the lamp.
    /// </summary>
    [ComVisible(true)]
    public enum LightType
    {
        /// <summary>
        /// Positional light type.
        /// </summary>
        Positional = 1000,
        /// <summary>
        /// Directional light type.
        /// </summary>
        Directional = 1001,
        /// <summary>
        /// Spot light type.
        /// </summary>
        Spot = 1002
    }

}
