using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
namespace MiviTro.Professional.CommandActions
{
    /// <remarks>
    /// The ActionEditText class is used to edit text.<br></br>
    /// <seealso cref="MiviTro.Professional.vdFigures.vdText"></seealso> 
    /// </remarks>
    public class ActionEditText : BaseAction
    {

        /// <summary>
        /// Main constructor for this command
        /// The text is clone
        /// </summary>
        /// <param name="text"></param>
        /// <param name="layout"></param>
        public ActionEditText(vdText text,vdLayout layout)
        {
            // The clone is made in the layout's document, so a layout is needed before anything
            // else. With a null layout the constructor returns at once and assigns nothing.
            if (layout is null) return;
            mLayout = layout;
            // This action edits and draws the clone, not the vdText passed in.
            EditText = text.Clone(layout.Document) as vdText;
        }
        /// <summary>
        /// Constructor to edit text with max characters
        /// </summary>
        /// <param name="text"></param>
        /// <param name="layout"></param>
        /// <param name="maxchars"></param>
        public ActionEditText(vdText text, vdLayout layout,int maxchars)
        {
            mLayout = layout;
            EditText = text.Clone(layout.Document) as vdText;
            // A maxchars of zero means no limit on length, as the check in EvaluateKeyChar shows.
            this.mmaxchars = maxchars;
        }
        /// <summary>
        /// Constructor to edit text with max characters
        /// Sets the additional ECS Matrix
        /// The text will be tranformd to ECS to the matrix given to edit
        /// </summary>
        /// <param name="text"></param>
        /// <param name="layout"></param>
        /// <param name="maxchars"></param>
        /// <param name="AdditionalECSMatrix"></param>
        public ActionEditText(vdText text, vdLayout layout, int maxchars, Matrix AdditionalECSMatrix)
        {
            mLayout = layout;
            // The order matters here. First the inverse of the clone's own ECS takes it back to
            // world coordinates, and only then is the additional matrix applied as its new ECS.
            EditText = text.Clone(layout.Document) as vdText;
            //remove to make world coords
            EditText.Transformby(EditText.ECSMatrix.GetInvertion());
            //and add the new Additional ECS
            EditText.Transformby(AdditionalECSMatrix);

            this.mmaxchars = maxchars;
        }

        private vdLayout mLayout;
        /// <summary>
        /// Maximum character count; zero turns the limit off.
        /// </summary>
        private int mmaxchars;
        private vdText EditText;
        /// <summary>
        /// Overwrite mode, toggled by the Insert key. When true, a typed character first removes
        /// the character at the caret, unless the caret is at the end.
        /// </summary>
        private bool mInsert;
        /// <summary>
        /// Set while pasting so that each pasted character does not trigger its own redraw.
        /// </summary>
        private bool mDisableDraw;
        private string mtmpTextString = "";
        /// <summary>
        /// Caret index between characters, kept from 0 (before the first character) up to the
        /// TextString length (after the last).
        /// </summary>
        private int mCharInTextPosition;
        /// <summary>
        /// When true, DrawString calls Update on the text and refreshes the cached display string.
        /// Caret-only moves clear it so the cached string is reused.
        /// </summary>
        private bool needUpdateText = true;
        private bool translated;

        /// <summary>
        /// Draws the edited text plus an I-beam cursor at the caret, building the cursor as one
        /// polyline in the text's own coordinates.
        /// </summary>
        private void DrawString(ActionWrapperRender render)
        {
            if (!IsStarted)
                return;
            if (mDisableDraw)
                return;
            if (needUpdateText)
            {
                EditText.Update();
                mtmpTextString = CalculateTextstring();
                EditText.DisplayString = mtmpTextString;
            }
            if (!translated)
            {
                translated = true;
            }
            EditText.DisplayString=mtmpTextString;
            vdPolyline cursor = new vdPolyline();
            cursor.SetUnRegisterDocument(mLayout.Document);
            cursor.setDocumentDefaults();
            cursor.PenColor.IsForGround = true;
            gPoint CursorStart = new gPoint(0.0, 0.0, 0.0);
            double height=EditText.TextBox.Height;
            // An empty text box has no height, so the height of "M" is used and the cursor still
            // has a size.
            if (EditText.TextBox.IsEmpty)
                height=EditText.Style.GrTextStyle.GetBaseTextBox("M",null).Height ;
            // The cursor spans from below the baseline up to zero. For example, height 10 and
            // offset 0 give a start y of -12, and the end y is -12 + 12 = 0.
            gPoint start = new gPoint(EditText.TextBox.Left, -height - height / 5.0- EditText.Style.GrTextStyle.TopLeftOffsetY);
            gPoint end = new gPoint();
            double PixelsLenght = 0.0;
            if (EditText != null)
            {
                // The caret x is the width of the text prefix before the caret, with the index
                // clamped to [0, length]. For "Hello" with caret 2, that is the width of "He".
                int PosChar = this.mCharInTextPosition;
                if(PosChar>EditText.TextString .Length )
                    PosChar=EditText.TextString .Length ;
                string EditTextString = EditText.TextString.Substring(0, PosChar < 0 ? 0:PosChar);
                Box tmpbox = EditText.Style.GrTextStyle.GetBaseTextBox(EditTextString, null);
                PixelsLenght =   tmpbox.Width;
            }
            start = start.Polar(0.0,PixelsLenght);
            end = start.Polar(Math.PI / 2.0, height + height / 5.0);
            // The vertex order is bottom serif left, bottom serif right, back to the stem start,
            // up to the top, then top serif left and right. Each serif reaches height/10 on either
            // side of the stem.
            cursor.VertexList.Add(start.Polar(0.0, -height / 10.0));
            cursor.VertexList.Add(start.Polar(0.0, height / 10.0));
            cursor.VertexList.Add(start);
            cursor.VertexList.Add(end);
            cursor.VertexList.Add(end.Polar(0.0, -height / 10.0));
            cursor.VertexList.Add(end.Polar(0.0, height / 10.0));

            bool doublebuffer = render.SetScreenMode(true);
            bool isStarted = render.Started  ;
            if (!isStarted)
            {
                render.ClearScreen();
                render.StartDraw(true);
            }
            if (render.Started )
            {

                EditText.Draw(render);
                // The cursor is drawn under the same align-to-view and ECS transforms as the text,
                // so it stays on the text when the text is aligned to the view or rotated.
                vdRender.MatrixPushFlag pushflag = vdRender.MatrixPushFlag.vdNone;
                if (EditText.AlignToView)
                {
                    pushflag = (pushflag | vdRender.MatrixPushFlag.AlignToView);
                }
                if (!render.GlobalProperties.StrechText)
                {
                    pushflag = (pushflag | vdRender.MatrixPushFlag.NoStretchText);
                }
                bool pushAlign= render.PushAlignToView(pushflag, EditText.InsertionPoint, EditText.ExtrusionVector, 
                    EditText.AlignToViewSize, EditText.TextBox.Height,EditText.Rotation );
                render.PushMatrix(EditText.ECSMatrix);
                cursor.Draw(render);
                render.PopMatrix();
                // PushAlignToView reports whether it pushed anything, and only then is a matching
                // pop needed. The ECS matrix is popped first, in reverse push order.
                if (pushAlign)
                    render.PopAlignToView();
                if (!isStarted)
                    render.EndDraw();
            }
            render.SetScreenMode(doublebuffer);

        }
        private string CalculateTextstring()
        {
            return EditText.TextString ;
        }
        private void CalculateLengths(ref int linelength) { linelength = EditText.TextString.Length; }
        /// <summary>
        /// Maps a mouse pixel to a caret index through pixel to view, view to world, and world to
        /// text ECS. Then it measures prefixes of growing length and stops at the first one wider
        /// than the click offset.
        /// </summary>
        private void CalculatePositionFromMousePoint(double x, double y)
        {
            gPoint MousePosInDocument = new gPoint(x, y);
              gPoint MousePosInLayout = mLayout.Document.Pixel2ViewMatrix.Transform(  MousePosInDocument);
              gPoint MousePosInWorld = mLayout.Document.View2WorldMatrix.Transform(MousePosInLayout );
            gPoint MousePosInText = EditText.ECSMatrix.GetInvertion().Transform(MousePosInWorld);
            double Selection = MousePosInText.x - EditText.TextBox.Left;
            double PixelsLenght = 0.0;
            int i = 0;
            // Example with prefix widths 0, 1, 2 for "", "a", "ab" and a click at 1.5: i=0 and i=1
            // do not exceed it, and i=2 does, so the caret goes to 2. A click left of the box
            // breaks at i=0, and a click past every tested prefix ends with i equal to the length.
            for (i = 0; i < EditText.TextString.Length; i++)
            {
                if (i <= EditText.TextString.Length)
                {

                    string EditTextString = EditText.TextString.Substring(0, i < 0 ? 0 : i);
                    Box tmpbox = EditText.Style.GrTextStyle.GetBaseTextBox(EditTextString, null);
                    PixelsLenght =tmpbox.Width;
                   
                    if (PixelsLenght > Selection)
                        break;
                }
            }
            if (i < 0) i = 0;
            mCharInTextPosition = i;
        }
        /// <summary>
        /// Feeds each clipboard character through EvaluateKeyChar as if typed, skipping '\n'. A
        /// '\r' reaches the return case like a typed Enter.
        /// </summary>
        private void PasteText()
        {
            string paste = null;
            paste = Clipboard.GetText();
            if (paste == null || paste == "") return;
            mDisableDraw = true;
            try
            {
                foreach (char m in paste)
                {
                      if (m=='\n')
                          continue;
                    EvaluateKeyChar(m);
                }
            }
            catch
            {
                mDisableDraw = false;
            }
            mDisableDraw = false;
        }
        /// <summary>
        /// Left and Right move the caret one step, clamped to [0, length]. The text itself is
        /// unchanged, so the redraw skips recomputing it.
        /// </summary>
        public override void KeyUp(KeyEventArgs e)
        {

            if (e.KeyCode == System.Windows.Forms.Keys.Right)
            {

                mCharInTextPosition++;
                if (mCharInTextPosition > EditText.TextString.Length)
                    mCharInTextPosition = EditText.TextString.Length;
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Left)
            {
                mCharInTextPosition--;
                if (mCharInTextPosition < 0)
                    mCharInTextPosition = 0;
            }
            needUpdateText = false;
            DrawString(Render);

        }
        /// <summary>
        /// Handles one typed character code. 13 finishes the action, 8 removes the character before
        /// the caret, and 9, 22 and 27 are ignored. Ctrl+V paste is handled in KeyDown instead.
        /// </summary>
        private void EvaluateKeyChar(char charvalue)
        {
            if (!IsStarted) return;
            try
            {
                int temp = charvalue;
                switch (temp)
                {
                    case 13: //return
                        FinishAction(this);
                        break;
                   
                    case 8:

                        // At caret 0 there is nothing before the caret to remove.
                        if (mCharInTextPosition < 1) break;
                        //delete one
                        EditText.DisplayString = EditText.DisplayString.Remove(mCharInTextPosition-1, 1);
                        mCharInTextPosition--;
                        if (mCharInTextPosition < 0)
                            mCharInTextPosition = 0;
                        needUpdateText = true;
                        break;

                    case 9: //tab
                        break;

                    case 22: //ctrl+V
                        break;

                    case 27: //escape
                        break;

                    default:

                        int linelength=0;
                        CalculateLengths(ref linelength);
                        // Example: with mmaxchars 5 and a length of 5, the character is dropped;
                        // with a length of 4 it is inserted.
                        if (mmaxchars == 0 || linelength < mmaxchars)
                        {
                            if (mInsert && mCharInTextPosition != EditText.TextString.Length)
                                EditText.DisplayString = EditText.DisplayString.Remove(mCharInTextPosition, 1);

                            EditText.DisplayString =EditText.DisplayString.Insert(mCharInTextPosition, charvalue.ToString());
                            mCharInTextPosition ++;
                            needUpdateText = true;
                        }
                        break;
                }
            }
            catch (System.Exception e)
            {
                // Errors are reported through the document, not thrown, and the redraw below still
                // runs.
                mLayout.Document.RaiseGenericError("ActionMtext2 : EvaluateKeyChar", e.Message);
            }
            DrawString(Render);


        }
        public override void Start()
        {
            base.Start();
            // Drawing right after the base start shows the text and cursor before any input
            // arrives.
            DrawString(Render);
        }
        public override void KeyDown(KeyEventArgs e)
        {
            // Escape cancels the action. Return only returns, since Enter arrives in KeyPress as
            // code 13 and finishes there. Any key not matched here falls through to a redraw.
            if (e.KeyCode == System.Windows.Forms.Keys.Escape)
            {
                CancelAction(this);
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                return;
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Home)
            {
                mCharInTextPosition = 0;
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.End)
            {
                mCharInTextPosition = EditText.TextString.Length;
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                if (EditText == null) return;
                if (EditText.TextString == "") return;
                // With the caret at or past the end there is no character after it to delete.
                if (EditText.TextString.Length <= mCharInTextPosition) return;

                EditText.DisplayString = EditText.DisplayString.Remove(mCharInTextPosition, 1);
                needUpdateText = true;
            }
            else if (e.KeyCode == System.Windows.Forms.Keys.Insert)
            {
                // Shift+Insert pastes, while a plain Insert toggles overwrite mode.
                if (e.Modifiers == System.Windows.Forms.Keys.Shift)
                    PasteText();
                else
                    mInsert = !mInsert;
            }
            else if (e.Modifiers == System.Windows.Forms.Keys.Control && e.KeyCode == System.Windows.Forms.Keys.V)
            {
                PasteText();
            }
            DrawString(Render);
        }
        
        /// <summary>
        /// If the base parser accepts the value, its result stands. Otherwise the current text
        /// string becomes the value. It returns false only when the action has not started.
        /// </summary>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!IsStarted ) return false;
            if (base.Parse(value, user2world, lunits, aunits))
            {
                mIsParsed = true;
                return true;
            }
            mUserValue = CalculateTextstring();
            mIsParsed = true;
            return true;
        }
        public override bool SendKeyEvents { get { return false; } }

        public override bool KeepFocus { get { return true; } }
        /// <summary>
        /// The current text is stored as the result before base.End runs. The layout is then
        /// refreshed so the screen-painted text and cursor are redrawn away.
        /// </summary>
        protected override void End()
        {
            mUserValue = CalculateTextstring();
            base.End();
            mLayout.RefreshGraphicsControl(null);
        }

        /// <summary>
        /// Holds what End or Parse last stored.
        /// </summary>
        public override object Value { get { return this.mUserValue; } }
        public override bool UserWaiting { get { return true; } }
        public override bool WaitingPoint { get { return false; } }
        /// <summary>
        /// A right click accepts the edit, and a left click moves the caret to the clicked
        /// character.
        /// </summary>
        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                FinishAction(this);

                return;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                CalculatePositionFromMousePoint(e.X, e.Y);
                DrawString(Render);
            }
        }
        public override bool ContainsScreenPaints { get {return true ;} }
        /// <summary>
        /// Repaints the text and cursor on every screen-paint pass, using the render given here
        /// rather than the action's own.
        /// </summary>
        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (!IsStarted) return;
            base.ScreenPaint(render);
            DrawString(render);
        }
        /// <summary>
        /// Typed characters go through EvaluateKeyChar, while navigation and editing keys are
        /// handled in KeyDown and KeyUp.
        /// </summary>
        public override void KeyPress(KeyPressEventArgs e)
        {
            base.KeyPress(e);

            EvaluateKeyChar(e.KeyChar);
        }
    }
}
