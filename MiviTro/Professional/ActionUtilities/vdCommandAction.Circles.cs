using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>The full circle of an arc (same center, radius and plane), for the tangent circle solvers.</summary>
        vdCircle ArcToCircle(vdArc arc)
        {
            if (arc == null) return null;
            vdCircle circle = new vdCircle(Document, arc.Center, arc.Radius);
            circle.ExtrusionVector = arc.ExtrusionVector;
            return circle;
        }
    }
}
