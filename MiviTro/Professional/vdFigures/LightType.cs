using MiviTro.Geometry;
using MiviTro.Serialize;
using System.Runtime.InteropServices ;
using MiviTro.Render;


namespace MiviTro.Professional.vdFigures
{ 
    /// <summary>
    /// Enumerates the different types of light.
    /// </summary>
    [ComVisible(true)]
    public enum LightType
    {
        /// <summary>
        /// Defines a <see cref="vdRenderingLight"/> that has a location but no direction. Lighting is applied in all directions and decreases linearly to zero from its position 
        /// </summary>
        Positional = 1000,

        /// <summary>
        /// Defines a <see cref="vdRenderingLight"/> like sunlight that shines in a given direction. Objects can be in front of or behind the light, and distance from the <see cref="vdRenderingLight"/> does not affect lighting.
        /// </summary>
        Directional = 1001,

        /// <summary>
        /// Defines a <see cref="vdRenderingLight"/> that has a location and a direction. Lighting is restricted to a cone as if emanating from a flashlight. Lighting is maximum on the axis of the cone and decreases linearly to zero at the angle specified in the Angle property from that axis. 
        /// </summary>
        Spot = 1002,
    }
}
