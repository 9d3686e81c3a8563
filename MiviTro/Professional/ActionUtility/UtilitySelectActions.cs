/*
 * Supplies the entity-selection action for the kind "select"; any other kind leaves action
 * unchanged.
 */
using MiviTro.Actions;

namespace MiviTro.Professional.ActionUtility
{
    // The selection action that Utility runs.
    public partial class Utility
    {
        partial void NewSelectAction(string kind, ref BaseAction action)
        {
            if (kind == "select") action = new ActionSelectEntities(mLayout, null, true);
        }
    }
}
