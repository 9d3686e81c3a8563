/*
 * Draws items supplied by OnDrawItems subscribers directly to the screen, and never waits for the
 * user or for a point. ScreenPaint turns on screen mode, opens a cleared draw when none is
 * running, lets the handlers draw, closes only the draw it opened, then resets screen mode.
 */
namespace MiviTro.Professional.Dialogs
{
    using MiviTro.Actions;
    using MiviTro.Render;

    internal class ActionScreenPaint : BaseAction
    {
        public event DrawItemsDelegate OnDrawItems;
        public delegate void DrawItemsDelegate(ActionWrapperRender render);

        public override bool UserWaiting
        {
            get
            {
                return false;
            }
        }

        public override bool WaitingPoint
        {
            get
            {
                return false;
            }
        }

        public override bool ContainsScreenPaints
        {
            get
            {
                return true;
            }
        }

        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (!this.IsStarted) return;
            // Records whether a caller already opened a draw, so that this call only clears,
            // starts and ends a draw of its own.
            bool started = render.Started;
            bool screenMode = render.SetScreenMode(true);
            if (!started)
            {
                render.ClearScreen();
                render.StartDraw(true);
            }
            if (render.Started && OnDrawItems != null)
            {
                OnDrawItems(render);
            }
            // A draw opened by this action is closed here so the frame is finished.
            if (!started && render.Started)
            {
                render.EndDraw();
            }
            // Passes back the value that SetScreenMode returned at entry, so the render's screen
            // mode is left as this call found it.
            render.SetScreenMode(screenMode);
        }
    }
}
