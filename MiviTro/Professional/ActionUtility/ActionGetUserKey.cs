using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Actions;

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// Waits for user keyboard
    /// </summary>
    internal class ActionGetUserKey : BaseAction
    //Abstract class BaseAction provides base properties and methods to
    // deriving class for actions support
    {
        /// <summary>
        /// Holds the last key pressed; it is the action's value.
        /// </summary>
        System.Windows.Forms.Keys value;

        public override bool CancelOnFocus
        {
            get
            {
                // Focus loss must not cancel the wait, so the key press can still arrive.
                return false; //DONT allow cancel on loosing focus of document
                //default value is true.
            }
        }

        public override object Value//the gettable value for this action
        {
            get { return value; }
        }

        public override bool UserWaiting
        //indicates if action requires user's wait or has it already as fixed value
        {
            get
            {
                return true;
            }
        }
        public override bool WaitingPoint
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Typed input is never accepted, so only a real key press finishes the action.
        /// </summary>
        public override bool Parse(string value, MiviTro.Geometry.Matrix user2world, MiviTro.Geometry.LUnits lunits, MiviTro.Geometry.AUnits aunits)
        {
            return false;
        }

        public override bool SendKeyEvents
        {
            get
            {
                return false;
            }
        }

        public ActionGetUserKey()
        {
            this.ValueTypeProp = valueType.NONE;
        }

        public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // The first key down ends the action; no further keys are recorded.
            this.value = e.KeyCode;
            this.FinishAction(this);
        }
    }
}
