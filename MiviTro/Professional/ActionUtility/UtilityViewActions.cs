using MiviTro.Actions;

namespace MiviTro.Professional.ActionUtility
{
    // The pan action that Utility runs.
    public partial class Utility
    {
        partial void NewPanAction(string kind, ref BaseAction action)
        {
            if (kind == "pan") action = new ActionPan(mLayout);
        }
    }
}
