using System;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.vdFigures
{

    /// <summary>
    /// Interface for the vdHelix class
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("947E1D71-28A9-4dad-8C41-4C3149EE9642")]
    public interface IvdHelix : IvdCurve
    {
        /// <summary>
        /// Centre of the bottom circle; the helix rises from here along its extrusion direction.
        /// </summary>
        gPoint BaseCenter { get; set; }
        /// <summary>
        /// Radius at the base. A TopRadius that differs from it gives a conical helix.
        /// </summary>
        Double BaseRadius { get; set; }
        /// <summary>
        /// The top radius of the helix
        /// </summary>
        Double TopRadius { get; set; }
        /// <summary>
        /// Height, TurnHeight and Turns depend on one another (Height equals Turns times
        /// TurnHeight). Constrain picks which one is recalculated when another changes, so 10 turns
        /// at a turn height of 2 give a height of 20.
        /// </summary>
        Double Height { get; set; }
        Double TurnHeight { get; set; }
        Double Turns { get; set; }
        /// <summary>
        /// Specifies whether the helix is twisted clockwise or counterclockwise
        /// </summary>
        VdConstHelixTwist Twist { get; set; }
        VdConstHelixConstrain Constrain { get; set; }
        /// <summary>
        /// Angle at which the first turn starts around BaseCenter.
        /// </summary>
        double StartAngle { get; set; }
    }
}
