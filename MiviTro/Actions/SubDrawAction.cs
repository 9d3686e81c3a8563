using System.Drawing;

namespace MiviTro.Actions
{
    /// <summary>
    /// Draws the slow part of the graphics of an action: when the action draws, OnDrawGraphics
    /// gets the graphics of its render and OnDrawAfter runs after it.
    /// </summary>
    public class SubDrawAction
    {
        public delegate void DrawGraphicsDelegate(Graphics gr);
        public delegate void DrawAfter();

        public event DrawGraphicsDelegate OnDrawGraphics;
        public event DrawAfter OnDrawAfter;

        BaseAction mAction;
        bool mStarted;
        bool mVisible;

        /// <summary>The action whose render is drawn on.</summary>
        public void SetBaseAction(BaseAction action)
        {
            mAction = action;
        }

        public bool IsVisible { get { return mVisible; } }

        public void Start() { mStarted = true; }
        public void End() { mStarted = false; mVisible = false; }
        public void Show() { mVisible = true; }
        public void Hide() { mVisible = false; }

        /// <summary>Shows what was drawn so far on the control (during a long drawing).</summary>
        public void RefreshGraphics()
        {
            if (mAction != null && mAction.Render != null) mAction.Render.Refresh();
        }

        /// <summary>Runs the drawing handlers unless hide is true.</summary>
        public void PureDraw(bool hide)
        {
            if (!mStarted || hide) return;
            Graphics gr = (mAction != null && mAction.Render != null) ? mAction.Render.graphics : null;
            if (gr != null && OnDrawGraphics != null) OnDrawGraphics(gr);
            if (OnDrawAfter != null) OnDrawAfter();
        }
    }
}
