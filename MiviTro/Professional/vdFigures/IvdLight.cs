using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Defines the interface for the vdLight class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("6499ED59-E80C-4E6A-B4F0-AC1D4EA32F0D")]
    public interface IvdLight :
        vdPrimaries.IvdFigure
    {
        /// <summary>
        /// the color of the light
        /// </summary>
        Color color { get; set; }
        /// <summary>
        /// A vector representing the direction of a directional or a spot light
        /// </summary>
        Vector Direction { get; set; }
        /// <summary>
        /// Enables or disables the light
        /// </summary>
        bool Enable { get; set; }
        /// <summary>
        /// Returns true if the light is laoded in the vdCommandAction.MiviTroDocument
        /// </summary>
        bool GlobalLight { get; }
        /// <summary>
        /// Defines the intensity of the light
        /// </summary>
        vdLight.LightIntensity Intensity { get; set; }
        /// <summary>
        /// Specifies the Light's name
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Specifies the position where the light will be placed
        /// </summary>
        gPoint Position { get; set; }
        /// <summary>
        /// Defines the function to configure a directional light
        /// </summary>
        void SetDirectionalLight(Vector direction, vdLight.LightIntensity intensity, Color _color);
        /// <summary>
        /// Defines the function to configure a positional light
        /// </summary>
        void SetPositionlLight(gPoint position, vdLight.LightIntensity intensity, Color _color);
        /// <summary>
        /// Defines the function to configure a spot light
        /// </summary>
        void SetSpotLight(gPoint position, Vector direction, double spotAngle, vdLight.LightIntensity intensity, Color _color);
        /// <summary>
        /// Specifies the angle of the spot light
        /// </summary>
        double SpotAngle { get; set; }
        /// <summary>
        /// Specifies the direction of spot light
        /// </summary>
        Vector SpotDirection { get; set; }
        /// <summary>
        /// Specifies the Type of light
        /// </summary>
        LightType TypeOfLight { get; set; }
        /// <summary>
        /// returns the intensity of the light. Same as vdLight.LightIntensity
        /// </summary>
        byte IntensityValue { get; set; }
        /// <summary>
        /// True if the light will be visible in rendering2 d also.
        /// </summary>
        bool VisibleIn2d { get; set; }
        /// <summary>
        /// The spot angle (width) of a spotlight
        /// </summary>
        double SpotFallOff { get; set; }
        /// <summary>
        /// True will result in extra calculations displaying shadows below the entities.
        /// </summary>
        bool ApplyShadow { get; set; }
    }
}
