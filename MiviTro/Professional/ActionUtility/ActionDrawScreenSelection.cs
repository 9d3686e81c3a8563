/*
 * Shows the figures of a given selection on screen while waiting for one user input, then ends the
 * action. Parse finishes the action on any text it receives while started. A right click or Enter
 * finishes with the default value when one is set. A right click with no default, or Escape,
 * cancels instead. After deactivation succeeds, and again at End, the layout refreshes its
 * graphics control.
 */
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionDrawScreenSelection : BaseAction
    {
        /// <summary>
        /// Figures painted by ScreenPaint; when this is null or empty, ContainsScreenPaints reports
        /// false.
        /// </summary>
        private vdSelection mSeleset;
        private vdLayout mLayout;

        /// <summary>
        /// Returns mUserValue, which holds either the raw text from Parse or the default value
        /// taken on right click or Enter.
        /// </summary>
        public override object Value
        {
            get => mUserValue;
        }

        public override bool UserWaiting
        {
            get => true;
        }

        public override bool WaitingPoint => false;

        #region Input

        /// <summary>
        /// Nothing is accepted before the action starts. Both branches mark the input parsed and
        /// finish, so any text ends the action. When the base parser rejects the text, the raw
        /// string itself becomes the value.
        /// </summary>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!IsStarted)
            {
                return false;
            }

            if (base.Parse(value, user2world, lunits, aunits))
            {
                mIsParsed = true;
                FinishAction(this);
                return true;
            }
            else
            {
                mUserValue = value;
                mIsParsed = true;
                FinishAction(this);
                return true;
            }
        }

        #endregion Input

        public ActionDrawScreenSelection(vdSelection Seleset, vdLayout layout)
        {
            mSeleset = Seleset;
            mLayout = layout;
            // Declares the expected value as a string, which matches the raw-text fallback in
            // Parse.
            ValueTypeProp = valueType.String;
        }

        #region Override

        public override bool DeActivated()
        {
            if (!base.DeActivated())
            {
                return false;
            }

            // Runs only when the base deactivation succeeded; otherwise false is passed back and
            // the control is left alone.
            mLayout.RefreshGraphicsControl(Render.control);
            return true;
        }

        #region Start/End

        public override void Start()
        {
            base.Start();
        }

        protected override void End()
        {
            base.End();

            mLayout.RefreshGraphicsControl(Render.control);
        }

        #endregion Start/End

        #region draw

        public override bool ContainsScreenPaints => mSeleset != null && mSeleset.Count > 0;

        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (!IsStarted)
            {
                return;
            }

            base.ScreenPaint(render);

            // Records whether drawing was already open, so StartDraw and EndDraw are paired only
            // when this method opened it. The previous screen mode is put back at the end.
            bool isStarted = render.Started;
            bool nativeDrawMod = render.SetScreenMode(true);
            if (!isStarted)
            {
                render.StartDraw(true);
            }
            if (render.Started)
            {
                // Each selected figure draws itself through the action render in screen mode.
                foreach (vdFigure ent in mSeleset)
                {
                    ent.Draw(render);
                }

                if (!isStarted)
                {
                    render.EndDraw();
                }
            }
            render.SetScreenMode(nativeDrawMod);
        }

        #endregion draw

        #region Input

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            // Right click with a default finishes with that default; right click with no default
            // cancels.
            if (e.Button == MouseButtons.Right && mDefaultValue != null)
            {
                mUserValue = mDefaultValue;
                FinishAction(this);
            }
            else if (e.Button == MouseButtons.Right)
            {
                CancelAction(this);
            }
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);

            // Enter without a default does nothing beyond the base handling, while Escape cancels
            // whether or not a default exists.
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Enter && mDefaultValue != null)
            {
                mUserValue = mDefaultValue;
                FinishAction(this);
            }
            else if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                CancelAction(this);
            }
        }

        #endregion Input

        #endregion Override
    }
}
