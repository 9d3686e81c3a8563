using MiviTro.Actions;

namespace MiviTro.Professional.ActionUtility
{
    // The walk through action that Utility runs.
    public partial class Utility
    {
        partial void NewWalkThroughAction(double step, ref BaseAction action)
        {
            action = new WalkThroughAction(mLayout, step);
        }
    }
}
