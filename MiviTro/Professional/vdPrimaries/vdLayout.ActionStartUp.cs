/*
 * Supplies an ActionManager as the layout's startup action and sends grip clearing and grip
 * selection to it; reading StartUpManager first creates the startup action when the stack is
 * empty.
 */
using MiviTro.Actions;

namespace MiviTro.Professional.vdPrimaries
{
    public partial class vdLayout
    {
        partial void CreateStartUpAction(ref BaseAction action)
        {
            action = new MiviTro.Professional.Actions.ActionManager(this, ActiveViewPort);
        }

        MiviTro.Professional.Actions.ActionManager StartUpManager
        {
            // Null when the bottom action is not an ActionManager, so the grip calls below then do
            // nothing.
            get { return OverAllActiveActions.Count > 0 ? mActions[0] as MiviTro.Professional.Actions.ActionManager : null; }
        }

        partial void ClearStartUpGrips()
        {
            if (StartUpManager != null) StartUpManager.ClearGrips();
        }

        partial void GetStartUpGripSelection(ref MiviTro.Professional.vdCollections.vdSelection selection)
        {
            if (StartUpManager != null) selection = StartUpManager.GetGripSelection();
        }
    }
}
