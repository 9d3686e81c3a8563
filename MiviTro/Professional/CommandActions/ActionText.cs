using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>
	/// Asks for the string of a text and shows it as it is typed, at its insertion point: the keys
	/// typed over the drawing go to it (Backspace removes the last one), Enter ends it; a string
	/// given on the command line ends it at once. Its value is the string.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[Guid("2F6C8A41-93D7-4E25-B1A8-7C0D5E3B9A62")]
	public class ActionText : ActionEntity
	{
		vdText mText;
		string mString = "";

		/// <summary>insertionPoint in user coordinates, angle in radians.</summary>
		public ActionText(gPoint insertionPoint, double angle, vdLayout layout)
			: base(insertionPoint, layout)
		{
			mText = new vdText();
			mText.SetUnRegisterDocument(layout.Document);
			mText.setDocumentDefaults();
			mText.InsertionPoint = insertionPoint != null ? new gPoint(insertionPoint) : new gPoint();
			mText.Rotation = angle;
			mText.TextString = "";
		}

		public override vdFigure Entity { get { return mText; } }

		public override bool HideRubberLine { get { return true; } }

		public override object Value { get { return mString; } }

		void SetString(string s)
		{
			Hide();
			mString = s;
			mText.TextString = s;
			mText.Update();
			Show();
		}

		public override void KeyPress(KeyPressEventArgs e)
		{
			base.KeyPress(e);
			if (e.KeyChar == '\r') FinishAction(this);
			else if (e.KeyChar == '\b') { if (mString.Length > 0) SetString(mString.Substring(0, mString.Length - 1)); }
			else if (!char.IsControl(e.KeyChar)) SetString(mString + e.KeyChar);
		}

		public override void KeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape) CancelAction(this);
		}

		public override void MouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right) FinishAction(this);
		}

		public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
		{
			if (!IsStarted || value == null) return false;
			mString = value;
			mIsParsed = true;
			FinishAction(this);
			return true;
		}
	}
}
