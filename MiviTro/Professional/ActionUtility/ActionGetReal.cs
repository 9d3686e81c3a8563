/*
 * Collects one real number from the user as an interactive action. Typed text goes through Parse.
 * Right-click or Enter accepts a preset default when one exists. Right-click without a default, or
 * Escape, cancels. Value returns the stored object.
 */
using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Serialize;
using System.Windows.Forms;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionGetReal : BaseAction
    {
        public override bool CancelOnFocus
        {
            get
            {
                return false;
            }
        }
        public override object Value
        {
            get
            {
                return mUserValue;
            }
        }
        public override bool UserWaiting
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
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            // Input that arrives before the action has started is refused with false.
            if (!IsStarted)
                return false;
            // Text that the base parser accepts finishes the action and leaves mUserValue
            // unchanged.
            if (base.Parse(value, user2world, lunits, aunits))
            {
                mIsParsed = true;
                FinishAction(this);
                return true;
            }
            // The number format comes from Activator.GetNumberFormat rather than the current
            // culture, so the decimal separator follows that format. Text it cannot read throws
            // before mIsParsed or FinishAction run.
            mUserValue = double.Parse(value, MiviTro.Serialize.Activator.GetNumberFormat());
            mIsParsed = true;
            FinishAction(this);
            return true;
        }
        public ActionGetReal()
        {
            this.ValueTypeProp = valueType.eReal;
            // The keyword flag is added to the real flag rather than replacing it.
            this.ValueTypeProp |= valueType.eKeyWord;
        }
        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            // A right-click with a default finishes the action with the default as the value. A
            // right-click without a default cancels.
            if (e.Button == MouseButtons.Right && mDefaultValue != null)
            {
                mUserValue = mDefaultValue;
                this.FinishAction(this);
            }
            else if (e.Button == MouseButtons.Right)
                this.CancelAction(this);
        }
        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            // Key value 13 is Enter and 27 is Escape. Enter with no default falls through both
            // branches and is ignored.
            if (e.KeyValue == 13 && mDefaultValue != null)
            {
                mUserValue = mDefaultValue;
                this.FinishAction(this);
            }
            else if (e.KeyValue == 27)
                this.CancelAction(this);
        }
    }
}
