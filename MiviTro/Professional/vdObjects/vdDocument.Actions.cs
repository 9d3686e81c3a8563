using MiviTro.Actions;

namespace MiviTro.Professional.vdObjects
{
    public sealed partial class vdDocument
    {
        /// <summary>Runs action on the active layout.</summary>
        public void ActionAdd(BaseAction action)
        {
            if (ActiveLayOut != null) ActiveLayOut.ActionAdd(action);
        }

        /// <summary>Waits until action ends, running the messages of the application; returns how it ended.</summary>
        public StatusCode ActionWaitToFinish(BaseAction action, bool removeAfterFinish)
        {
            StatusCode code = ActiveLayOut != null ? ActiveLayOut.ActionWaitToFinish(action) : StatusCode.Cancel;
            if (removeAfterFinish && ActiveLayOut != null && ActiveLayOut.OverAllActiveActions.Contains(action))
                ActiveLayOut.ActionRemoveLast(false);
            return code;
        }

        public StatusCode ActionWaitToFinish(BaseAction action)
        {
            return ActionWaitToFinish(action, true);
        }
    }
}
