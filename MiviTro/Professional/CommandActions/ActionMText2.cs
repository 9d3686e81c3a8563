/*
 * Implements an interactive editor for multi-line text. Keyboard and mouse input edit a working
 * vdMText, which is either a new empty one or a clone of an existing one that stays hidden during
 * the edit. The caret is held as three indices: the line, the text entity within that line, and
 * the character within that entity. Edits map these indices to a display offset in the line, then
 * through FindRealPosition to an index in TextString, where every change is made. After each
 * change DrawString recalculates the entities, refreshes the cached line list and draws the text
 * with an I-beam cursor in screen mode. Each constructor turns on the document's font-outline
 * render flag, End restores it, and Value returns the final text.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using System.Windows.Forms;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using MiviTro.Actions;
using MiviTro.Generics;

namespace MiviTro.Professional.CommandActions
{

    #region ActionMText2
    /// <summary>Defines an object that updates a specified  <b>vdMtext</b> object in an interactive way.
    /// </summary> 
    /// <remarks>
    /// <para>ActionMText2 fires up the editing an <see cref="MiviTro.Professional.vdFigures.vdMText">vdMText object</see>,
    /// using the keyboard. You can start editing a new empty mtext object or an existing one. <b>Typed ''{'', ''}'' and ''\'' characters are inserted escaped with a backslash.</b>
    /// </para>
    /// <code>
    /// MiviTro.Geometry.LUnits unit = MiviTro.Geometry.LUnits.DU;
    ///	double rotation = 0.0;
    ///	double height = 4.0;
    ///	MiviTro.Geometry.gPoint insertionPoint = new MiviTro.Geometry.gPoint(100, 100);
    ///	MiviTro.Professional.CommandActions.ActionMText2 actionMText1 = new MiviTro.Professional.CommandActions.ActionMText2(insertionPoint, rotation, height, this.layout1, 0, 0);
    ///	vDocument1.Actions.AddNewAction(actionMText1);
    /// </code>
    /// <seealso cref="MiviTro.Actions.BaseAction">BaseAction class</seealso>
    /// </remarks>
    public class ActionMText2 : BaseAction
    {
        /// <summary>Initializes a new instance of the ActionMText2 class.</summary>
        public ActionMText2(gPoint reference1, double rotation, double height, vdLayout layout, int maxlinechars, int maxchars)
        {
            mLayout = layout;
            this.mmaxlinechars = maxlinechars;
            this.mmaxchars = maxchars;

            // The working text starts empty at the given user-space point and is then moved into
            // world space with the document's User2WorldMatrix. The new text is never added to the
            // document here; the result is only returned through Value.
            EditMText = new vdMText(layout.Document);
            EditMText.Height = height;
            EditMText.BoxWidth = 0;
            EditMText.TextString = "";
            EditMText.Rotation = rotation;
            EditMText.InsertionPoint = reference1;
            EditMText.CalculateEntities(false);
            EditMText.Transformby(mLayout.Document.User2WorldMatrix);

            // The cursor polyline takes its defaults from the document without being registered in
            // it, and it is drawn with the foreground pen color.
            mCursor.SetUnRegisterDocument(mLayout.Document);
            mCursor.setDocumentDefaults();
            mCursor.PenColor.IsForGround = true;
            // The current outline flag is saved in mprevval so End can put it back, because
            // editing runs with font outlines switched on.
            mprevval = mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines;
            mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines = vdRenderGlobalProperties.Wire2dUseFontOutLinesFlag.UseFontOutLine;
        }

        /// <summary>Initializes a new instance of the ActionMText2 class.</summary>
        public ActionMText2(vdMText text, vdLayout layout, int maxlinechars, int maxchars)
        {
            mLayout = layout;
            if (mLayout.Document != null)
            {
                // Undo recording is off from here until the matching PopEnable below, so hiding
                // and cloning the original are not recorded as undoable changes.
                mLayout.Document.UndoHistory.PushEnable(false);
            }
            // The original stays invisible for the whole edit and End makes it visible again. Only
            // the clone is edited, so the original's TextString is not changed by this action.
            OriginalMtext = text;
            text.Invalidate();
            text.visibility = vdFigure.VisibilityEnum.Invisible;
            text.Invalidate();


            // The clone belongs to the layout's document. Setting its box width to zero before
            // calculating entities matches what DrawString does after each edit, so the cached
            // line layout is built the same way each time.
            EditMText = (text.Clone(layout.Document) as vdMText);
            EditMText.BoxWidth = 0;
            EditMText.CalculateEntities(false);


            this.mmaxlinechars = maxlinechars;
            this.mmaxchars = maxchars;


            mCursor.SetUnRegisterDocument(mLayout.Document);
            mCursor.setDocumentDefaults();
            mCursor.PenColor.IsForGround = true;
            mprevval = mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines;
            mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines = vdRenderGlobalProperties.Wire2dUseFontOutLinesFlag.UseFontOutLine;
            if (mLayout.Document != null)
            {
                mLayout.Document.UndoHistory.PopEnable();
            }
        }

        /// <summary>Initializes a new instance of the ActionMText2 class.</summary>
        public ActionMText2(vdMText text, vdLayout layout, int maxlinechars, int maxchars, Matrix AdditionalECSMatrix)
        {
            mLayout = layout;
            if (mLayout.Document != null)
            {
                mLayout.Document.UndoHistory.PushEnable(false);
            }
            OriginalMtext = text;
            text.Invalidate();
            text.visibility = vdFigure.VisibilityEnum.Invisible;
            text.Invalidate();


            EditMText = (text.Clone(layout.Document) as vdMText);
            // The clone's own ECS is cancelled by applying its inverse, and AdditionalECSMatrix is
            // applied in its place. The text is therefore positioned and edited in that coordinate
            // system.
            EditMText.Transformby(EditMText.ECSMatrix.GetInvertion());
            EditMText.Transformby(AdditionalECSMatrix);

            EditMText.BoxWidth = 0;
            EditMText.CalculateEntities(false);


            this.mmaxlinechars = maxlinechars;
            this.mmaxchars = maxchars;


            mCursor.SetUnRegisterDocument(mLayout.Document);
            mCursor.setDocumentDefaults();
            mCursor.PenColor.IsForGround = true;
            mprevval = mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines;
            mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines = vdRenderGlobalProperties.Wire2dUseFontOutLinesFlag.UseFontOutLine;
            if (mLayout.Document != null)
            {
                mLayout.Document.UndoHistory.PopEnable();
            }
        }


        /// <overloads>
        /// <summary>Parse the typed argument.</summary>
        /// </overloads>
        /// <summary>Parse the typed argument.</summary>
        /// <param name="value">input text</param>
        /// <param name="user2world">user2world matrix</param>
        /// <param name="lunits">linear units</param>
        /// <param name="aunits">angular units</param>
        /// <returns>True if parse is successful</returns>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            // No input is accepted before the action starts. Once it has started every value is
            // accepted: if the base class cannot parse it, the current text of the edited mtext
            // becomes the value.
            if (!IsStarted)
            {
                return false;
            }

            if (base.Parse(value, user2world, lunits, aunits))
            {
                mIsParsed = true;
                return true;
            }

            mUserValue = EditMText.TextString;
            mIsParsed = true;
            return true;
        }
        /// <summary>sendKeyEvents when executing</summary> 
        public override bool SendKeyEvents
        {
            get
            {
                return false;
            }
        }
        /// <summary>focusinmenu when executing</summary> 
        public override bool KeepFocus
        {
            get
            {
                return true;
            }
        }

        /// <summary>Stop the current running action.</summary> 
        protected override void End()
        {
            // The hidden original is shown again, and the final TextString is saved so Value
            // reports it after the action ends. The outline flag is restored after base.End, and
            // the layout is then refreshed to remove the on-screen cursor.
            if (OriginalMtext != null)
            {
                OriginalMtext.visibility = vdFigure.VisibilityEnum.Visible;
                OriginalMtext.Invalidate();
            }
            mUserValue = EditMText.TextString;
            base.End();
            mLayout.Document.GlobalRenderProperties.Wire2dUseFontOutLines = mprevval;
            mLayout.RefreshGraphicsControl(null);
        }

        /// <summary>Start the action.</summary> 
        public override void Start()
        {
            // This runs after base.Start because DrawString draws nothing while the action is not
            // started. The cursor therefore appears as soon as editing begins.
            base.Start();
            DrawString(this.Render);

        }

        /// <summary>Gets the text typed by the user.</summary>
        public override object Value
        {
            get
            {
                return mUserValue;
            }
        }
        /// <summary>userWaits when executing</summary> 
        public override bool UserWaiting
        {
            get
            {
                return true;
            }
        }

        /// <summary>User Waits for point</summary>
        public override bool WaitingPoint
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Process the last mouse event
        /// </summary>
        /// <param name="e">event args</param>
        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            // A right click finishes the action. A left click moves the caret to the character
            // nearest the click, choosing the line from the click's height as well.
            if (e.Button == MouseButtons.Right)
            {
                FinishAction(this);
            }
            if (e.Button == MouseButtons.Left)
            {
                CalculatePositionFromMousePoint(e.X, e.Y, true);
                DrawString(this.Render);
            }
        }
        /// <summary>containsScreenPaint when executing</summary> 
        public override bool ContainsScreenPaints
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// call to screen paint the action 
        /// </summary>
        /// <param name="render">dc on which action should paint</param>
        public override void ScreenPaint(ActionWrapperRender render)
        {
            // The text and cursor are drawn on top of whatever the base class paints, so they stay
            // visible after a screen repaint.
            if (!IsStarted)
                return;
            base.ScreenPaint(render);
            DrawString(render);
        }
        /// <summary>
        /// Process the last key pressed.
        /// </summary>
        /// <param name="e">event args</param>
        public override void KeyPress(KeyPressEventArgs e)
        {
            // Typed characters, including Enter and Backspace, arrive here as chars. Navigation,
            // Delete, paste and Escape are handled by KeyDown instead.
            base.KeyPress(e);
            EvaluateKeyChar(e.KeyChar);
        }


        #region
        /// <summary>
        /// I-beam caret in the mtext's own coordinate system. DrawString rebuilds its vertices on
        /// every call.
        /// </summary>
        private vdPolyline mCursor = new vdPolyline();
        /// <summary>
        /// When true, DrawString recalculates the mtext entities before drawing. Edits set it to
        /// true, while arrow-key moves set it to false because they leave the text unchanged.
        /// </summary>
        private bool needUpdateText = true;
        /// <summary>
        /// Bottom and top of the caret stem from the last DrawString. Up and Down reuse spoint.x to
        /// keep the caret in roughly the same column.
        /// </summary>
        private gPoint spoint = new gPoint();
        private gPoint epoint = new gPoint();
        private Matrix mAdditionalECSMatt = new Matrix();
        /// <summary>
        /// Per-line and whole-text character limits for typed input; zero means no limit. Both are
        /// counted over the displayed entity strings, not over TextString.
        /// </summary>
        int mmaxlinechars;
        int mmaxchars;
        /// <summary>
        /// Overwrite mode, toggled by the Insert key. When it is on, each typed character first
        /// removes the character at the caret.
        /// </summary>
        bool mInsert;
        private vdLayout mLayout;
        vdMText OriginalMtext;
        vdMText EditMText;
        /// <summary>
        /// Cached copy of EditMText.mLines, refreshed on every DrawString: one entity collection
        /// per displayed line. Code that runs between an edit and the next redraw still sees the
        /// layout from before the edit.
        /// </summary>
        vdArray<MiviTro.Professional.vdCollections.vdEntities> mLines;
        /// <summary>
        /// Set while pasting so that each pasted character does not draw the cursor. DrawString
        /// still recalculates the layout and refreshes mLines before it returns.
        /// </summary>
        bool mDisableDraw;
        /// <summary>
        /// The caret position is these three indices: the line in mLines, the entity within that
        /// line, and the character offset inside that entity's string.
        /// </summary>
        int mLinePosition;
        int mTextInLinePosition;
        int mCharInTextPosition;
        vdRenderGlobalProperties.Wire2dUseFontOutLinesFlag mprevval;

        /// <summary>
        /// Converts the caret into a character offset within its line. It adds the lengths of the
        /// non-empty, non-deleted texts before the caret's entity, then adds the caret offset. For
        /// example, with texts "ab" and "cde" and the caret at entity 1, offset 2, the result is 2
        /// + 2 = 4. Callers pass this value to FindRealPosition to get an index into TextString.
        /// </summary>
        private int GetRealTextPositionFromParameters()
        {
            int charpos = 0;
            // If the line index is out of range, the result is 0, which is the start of the line.
            if (mLines.Count <= mLinePosition)
            {
                return charpos;
            }
            if (mLinePosition < 0)
            {
                return charpos;
            }
            foreach (vdFigure ent in mLines[mLinePosition])
            {
                if (ent.Deleted)
                {
                    continue;
                }
                vdText txt = ent as vdText;
                if (txt == null)
                {
                    continue;
                }
                if (txt.TextString.Length == 0)
                {
                    continue;
                }
                // If the caret's own entity is empty or deleted it is skipped, so the loop ends
                // with the full length of the line.
                if (txt == mLines[mLinePosition][mTextInLinePosition])
                {
                    charpos += mCharInTextPosition;
                    return charpos;
                }
                else
                {
                    charpos += txt.TextString.Length;
                }
            }
            return charpos;
        }
        private void CalculateLengths(int line, ref int totallength, ref int linelength)
        {
            totallength = 0;
            linelength = 0;
            int lineorder = 0;
            foreach (MiviTro.Professional.vdCollections.vdEntities vlines in mLines)
            {
                foreach (vdFigure vent in vlines)
                {
                    if (vent.Deleted)
                    {
                        continue;
                    }
                    vdText txt = vent as vdText;
                    if (txt == null)
                    {
                        continue;
                    }
                    if (txt.TextString.Length == 0)
                    {
                        continue;
                    }
                    totallength += txt.TextString.Length;
                    if (lineorder == line)
                    {
                        linelength += txt.TextString.Length;
                    }
                }
                lineorder++;
            }
        }
        /// <summary>
        /// Moves the caret to the character nearest a point. The point is pixel coordinates when
        /// calcline is true, or a point already in the text's ECS when it is false. The line is
        /// chosen first; then each prefix width of each text in that line is compared with the
        /// point's x.
        /// </summary>
        private void CalculatePositionFromMousePoint(double x, double y, bool calcline)
        {
            gPoint topmirror = new gPoint(x, y);
            gPoint topwcs = mLayout.Document.Pixel2ViewMatrix.Transform(topmirror);
            gPoint topmirrorwcs = mLayout.Document.View2WorldMatrix.Transform(topwcs);
            gPoint m1 = EditMText.ECSMatrix.GetInvertion().Transform(topmirrorwcs);
            // Pixel coordinates go to view, then to world, then into the mtext's ECS, so that line
            // start points and text insertion points can be compared with the click directly.
            if (calcline)
            {
                mLinePosition = 0;
                for (int loop = 0; loop < mLines.Count; loop++)
                {
                    gPoint start = EditMText.GetLineStartPoint(mLinePosition);
                    if (start == null)
                    {
                        return;
                    }
                    double starty = start.y;
                    // Lines are compared by the absolute value of y. The chosen line is the first
                    // one whose start lies further from the text origin than the click does.
                    if (Math.Abs(starty) > Math.Abs(m1.y))
                    {
                        break;
                    }
                    mLinePosition++;
                }
            }
            else
            {
                // Up and Down pass spoint.x, which is already in text coordinates. In that case no
                // transform is needed and the current mLinePosition is kept.
                m1.CopyFrom(topmirror);
            }
            // A click below the last line is clamped to the last line. With no lines at all the
            // index becomes -1 and the method returns without moving the caret.
            if (mLinePosition >= mLines.Count)
            {
                mLinePosition = mLines.Count - 1;
            }
            if (mLinePosition < 0)
            {
                return;
            }
            bool founded = false;
            double lastx = 0;
            int linechar = 0;
            double firstx = 0;
            int textinlineloop = 0;
            int charlinearrayloop = 0;
            linechar = 0;
            double currenthlenght = 0.0;
            // For each text, prefix lengths 0..Length are tried in turn. firstx holds the first
            // right edge past the click, and currenthlenght holds the edge just before it.
            foreach (vdText txt in mLines[mLinePosition])
            {
                if (founded)
                {
                    break;
                }

                if (txt == null)
                {
                    continue;
                }
                for (int loop = 0; loop < txt.TextString.Length + 1; loop++)
                {
                    if (linechar > txt.TextString.Length)
                    {
                        continue;
                    }

                    if (linechar == 0)
                    {
                        lastx = 0.0;
                    }
                    else
                    {
                        string s = txt.TextString.Substring(0, (linechar < 0) ? 0 : linechar);
                        Box bb = txt.Style.GrTextStyle.GetBaseTextBox(s);
                        // Prefix widths from the style's base text box are scaled by Height /
                        // Ascent and by WidthFactor to give drawing units. The same formula places
                        // the cursor in DrawString.
                        lastx = bb.Width * (txt.Height / txt.Style.GrTextStyle.Ascent) * txt.WidthFactor;
                    }
                    if (lastx + txt.InsertionPoint.x > m1.x)
                    {
                        firstx = lastx + txt.InsertionPoint.x;
                        founded = true;
                        break;
                    }
                    currenthlenght = lastx + txt.InsertionPoint.x;
                    linechar++;
                }
                if (founded)
                {
                    break;
                }
                textinlineloop++;
                linechar = 0;
            }
            // The caret goes to the nearer of the two edges. For example, with edges 0, 2, 4 and a
            // click at x = 2.6, the scan stops at linechar 2 (edge 4). The distances are 1.4 and
            // 0.6, so linechar drops to 1.
            double firstdist = Math.Abs(firstx - m1.x);
            double seconddist = Math.Abs(currenthlenght - m1.x);
            if (firstdist > seconddist)
            {
                linechar--;
            }
            if (linechar < 0)
            {
                linechar = 0;
            }

            // When no edge lies past the click, meaning the click is beyond the end of the line,
            // the caret goes to the end of the line's last text.
            if (mLines[mLinePosition].Count == textinlineloop)
            {
                if (textinlineloop != 0)
                {
                    textinlineloop--;
                }
                if (mLines[mLinePosition].Count > 0)
                {
                    vdText texttext = mLines[mLinePosition][textinlineloop] as vdText;
                    if (texttext != null)
                    {
                        linechar = texttext.TextString.Length;
                    }
                }
            }

            mTextInLinePosition = textinlineloop;
            mCharInTextPosition = linechar;
        }

        /// <summary>
        /// Shifts the cursor ends to follow the mtext's justification. Center and right move them
        /// left by half or all of dist. Bottom and center move them up by all or half of height.
        /// Left, aligned, fit and top leave them in place.
        /// </summary>
        private void CalculateAligmentPoints(ref gPoint spoint, ref gPoint epoint, double dist,double height)
        {
            VdConstHorJust horjust = EditMText.HorJustify;
            switch (horjust)
            {
                case VdConstHorJust.VdTextHorLeft:
                    break;
                case VdConstHorJust.VdTextHorCenter:
                    Matrix hcm = new Matrix();
                    hcm.TranslateMatrix(-dist / 2, 0.0, 0.0);
                    spoint = hcm.Transform(spoint);
                    epoint = hcm.Transform(epoint);
                    break;
                case VdConstHorJust.VdTextHorRight:
                    Matrix hrm = new Matrix();
                    hrm.TranslateMatrix(-dist, 0.0, 0.0);
                    spoint = hrm.Transform(spoint);
                    epoint = hrm.Transform(epoint);
                    break;
                case VdConstHorJust.VdTextHorAligned:
                    break;
                case VdConstHorJust.VdTextHorFit:
                    break;
            }
            VdConstVerJust verjust = EditMText.VerJustify;
            switch (verjust)
            {
                case VdConstVerJust.VdTextVerTop:
                    break;
                case VdConstVerJust.VdTextVerBottom:
                    Matrix m11 = new Matrix();
                    m11.TranslateMatrix(0.0, height, 0.0);
                    spoint = m11.Transform(spoint);
                    epoint = m11.Transform(epoint);
                    break;
                case VdConstVerJust.VdTextVerCen:
                    Matrix m12 = new Matrix();
                    m12.TranslateMatrix(0.0, height/2, 0.0);
                    spoint = m12.Transform(spoint);
                    epoint = m12.Transform(epoint);
                    break;
            }
        }

        /// <summary>
        /// Normalizes the caret indices and returns the text entity under the caret, or null when
        /// there is none. It changes the caret fields, so callers read the indices again after
        /// calling it. Negative line or entity indices are reset to 0 and return null.
        /// </summary>
        private vdText GetTextInMtext()
        {
            if (mLinePosition < 0)
            {
                mLinePosition = 0;
                return null;
            }
            if (mLines.Count <= mLinePosition)
            {
                return null;
            }
            // An entity index one past the end steps back to the last entity, with the offset
            // placed before that entity's final character.
            if (mLines[mLinePosition].Count == mTextInLinePosition)
            {
                mTextInLinePosition--;
                if (mTextInLinePosition > -1) mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length - 1;
            }
            if (mTextInLinePosition < 0)
            {
                mTextInLinePosition = 0;
                return null;
            }
            vdText textittat = mLines[mLinePosition][mTextInLinePosition] as vdText;
            // If the offset runs past the entity's end, the caret moves forward by at most one
            // entity in the line and the offset is set to 1.
            if (textittat.TextString.Length < mCharInTextPosition)
            {
                int currlen = 0;
                bool bystarted = false;
                do
                {
                    currlen += textittat.TextString.Length;
                    mTextInLinePosition++;
                    if (mLines[mLinePosition].Count > mTextInLinePosition && !bystarted)
                    {
                        textittat = mLines[mLinePosition][mTextInLinePosition] as vdText;
                        bystarted = true;
                        continue;
                    }
                    else
                    {
                        mTextInLinePosition--;
                        break;
                    }
                }
                while (currlen < mCharInTextPosition);
                mCharInTextPosition = 1; ;
            }

            return textittat;
        }
        /// <summary>
        /// Draws the edited text and the cursor.
        /// </summary>
        /// <param name="render">device</param>
        private void DrawString(ActionWrapperRender render)
        {
            // Recalculates the mtext when needed, refreshes mLines, and places the caret from the
            // indices. It then draws the text and cursor. It also runs while drawing is disabled,
            // so that layout-dependent positions stay current during a paste.
            if (!IsStarted)
                return;
            if (needUpdateText)
            {
                EditMText.Update();
                EditMText.BoxWidth = 0;
                EditMText.CalculateEntities(false);
            }
            mLines = EditMText.mLines;
            if (mDisableDraw)
            {
                return;
            }
            vdText txt = GetTextInMtext();
            gPoint startpoint = null;
            double height = EditMText.Height;
            // On an empty line, or on an empty first entity, there is no glyph to measure. The
            // cursor then starts at the line's start point and uses the mtext height.
            if (txt == null || (txt.TextString.Length == 0 && mTextInLinePosition == 0))
            {
                startpoint = EditMText.GetLineStartPoint(mLinePosition);
            }
            else
            {
                startpoint = new gPoint(txt.InsertionPoint);
                height = txt.Height;
            }
            // The stem starts one fifth of the height below the start point; 1.5707963267948 is
            // pi/2, the upward direction.
            spoint = startpoint.Polar(1.5707963267948, -height / 5);
            double lastx = 0;
            Box bb = null;
            double angle = 1.5707963267948;
            if (txt != null)
            {
                int charloop = mCharInTextPosition;
                if (charloop > txt.TextString.Length)
                {
                    charloop = txt.TextString.Length;
                }
                string s = txt.TextString.Substring(0, (charloop < 0) ? 0 : charloop);
                bb = txt.Style.GrTextStyle.GetBaseTextBox(s);
                lastx = bb.Width * (txt.Height / txt.Style.GrTextStyle.Ascent) * txt.WidthFactor;
                // For oblique text the stem leans by half the oblique angle from vertical, so it
                // roughly follows the slanted glyphs.
                if (!Globals.AreEqualAngle(txt.ObliqueAngle, 0.0))
                {
                    angle = 1.5707963267948 - Globals.DegreesToRadians(txt.ObliqueAngle) / 2;
                }
            }

            spoint = spoint.Polar(0, lastx);

            // The stem reaches the mtext height plus 2/5 of the text height above its base. For
            // example, with height 4 the base is at -0.8 and the top at -0.8 + 4 + 1.6 = 4.8
            // relative to the start point.
            epoint = spoint.Polar(angle, EditMText.Height + 2 * height / 5);

            // Justification is applied only in the empty-caret case. In every other case the start
            // point comes from an entity insertion point, which the mtext has already positioned.
            if (txt == null || (txt.TextString.Length == 0 && mTextInLinePosition == 0))
            {
                CalculateAligmentPoints(ref spoint, ref epoint, lastx,EditMText.TextBox.Height);
            }


            // The six vertices form an I-beam: a horizontal tick of ±height/10 at the bottom, the
            // vertical stem, and a matching tick at the top.
            mCursor.VertexList.RemoveAll();
            mCursor.VertexList.Add(spoint.Polar(0, -height / 10));
            mCursor.VertexList.Add(spoint.Polar(0, height / 10));
            mCursor.VertexList.Add(spoint);
            mCursor.VertexList.Add(epoint);
            mCursor.VertexList.Add(epoint.Polar(0, -height / 10));
            mCursor.VertexList.Add(epoint.Polar(0, height / 10));
            mCursor.Update();

            // If the render is not already drawing, the screen is cleared and drawing is started
            // here and ended below. If it was already started, the caller ends it. Screen mode is
            // restored in both cases.
            bool startedhere = render.Started;
            bool old = render.SetScreenMode(true);
            if (!startedhere)
            {
                render.ClearScreen();
                render.StartDraw(true);
            }
            if (render.Started)
            {
                EditMText.Draw(render);

                // The cursor vertices are in the mtext's ECS. The same align-to-view and ECS
                // transforms the mtext uses are therefore pushed before drawing the cursor, and
                // popped in reverse order afterwards.
                vdRender.MatrixPushFlag flag = 0;
                if (EditMText.AlignToView)
                {
                    flag |= vdRender.MatrixPushFlag.ApplyAlignMent;
                }
                if (!render.GlobalProperties.StrechText)
                {
                    flag |= vdRender.MatrixPushFlag.ApplyStrech;
                }

                bool pushed = render.PushAlignToView(flag, EditMText.InsertionPoint, EditMText.ExtrusionVector, EditMText.AlignToViewSize, EditMText.TextBox.Height, EditMText.Rotation);
                render.PushMatrix(EditMText.ECSMatrix);
                mCursor.Draw(render);
                render.PopMatrix();
                if (pushed)
                {
                    render.PopAlignToView();
                }

                if (!startedhere)
                {
                    render.EndDraw();
                }
            }
            render.SetScreenMode(old);
        }
        /// <summary>
        /// Process the last key release.
        /// </summary>
        /// <param name="e"></param>
        public override void KeyUp(KeyEventArgs e)
        {

        }
        private void EvaluateKeyChar(char charvalue)
        {
            if (!IsStarted)
                return;
            try
            {
                // Each branch edits TextString at the index returned by FindRealPosition, which
                // takes the line index plus one and the offset within the line. It then sets the
                // caret indices for the layout that the final DrawString will recalculate.
                switch ((int)charvalue)
                {
                    // Enter inserts a line break at the caret and moves the caret to the start of
                    // the next line.
                    case (13):
                        int charposition = GetRealTextPositionFromParameters();
                        charposition = EditMText.FindRealPosition(mLinePosition + 1, charposition);
                        EditMText.TextString = EditMText.TextString.Insert(charposition, "\n");
                        mLinePosition++;
                        mTextInLinePosition = 0;
                        mCharInTextPosition = 0;
                        needUpdateText = true;
                        break;
                    // Backspace has three cases: the caret at the start of a line, at the start of
                    // an entity other than the first, or inside an entity.
                    case (8):
                        if (mCharInTextPosition == 0)
                        {
                            if (mTextInLinePosition == 0)
                            {
                                if (mLinePosition == 0)
                                {
                                    return;
                                }
                                // At the start of a line other than the first, the nearest '\n'
                                // before the real position is searched for backwards and removed,
                                // which joins the line to the previous one.
                                int charpos = GetRealTextPositionFromParameters();
                                int reposition = EditMText.FindRealPosition(mLinePosition + 1, charpos);
                                // Below 1 there is no room for a break before the caret,
                                // so nothing is joined.
                                if (reposition < 1)
                                {
                                    return;
                                }

                                for (int loop = reposition; loop > 0; loop--)
                                {
                                    if (EditMText.TextString[reposition - 1] == '\n')
                                    {
                                        EditMText.TextString = EditMText.TextString.Remove(reposition - 1, 1);
                                        break;
                                    }
                                    reposition--;
                                }

                                // The caret moves to the end of the previous line's last text. It
                                // uses mLines from before the join, when that text was still the
                                // end of its own line.
                                mLinePosition--;
                                mTextInLinePosition = mLines[mLinePosition].Count - 1;
                                if (mTextInLinePosition < 0)
                                {
                                    mTextInLinePosition = 0;
                                }
                                if (mLines[mLinePosition] != null)
                                {
                                    if (mLines[mLinePosition].Count > 0)
                                    {
                                        if (mLines[mLinePosition][mTextInLinePosition] is vdText)
                                        {
                                            mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length;
                                        }
                                    }
                                }
                            }
                            else
                            {

                                // At the start of a later entity, the caret first moves to the end
                                // of the previous entity. The character before it is then removed.
                                mTextInLinePosition--;
                                vdText text = GetTextInMtext();
                                if (text == null)
                                {
                                    return;
                                }
                                mCharInTextPosition = text.TextString.Length;
                                int charpos = GetRealTextPositionFromParameters();
                                int reposition = EditMText.FindRealPosition(mLinePosition + 1, charpos);
                                EditMText.TextString = EditMText.TextString.Remove(reposition - 1, 1);
                                mCharInTextPosition--;
                            }
                        }
                        else
                        {
                            // Inside an entity, the character before the caret is removed, at real
                            // index minus 1.
                            vdText text = GetTextInMtext();
                            if (text == null)
                            {
                                return;
                            }
                            if (text.TextString.Length > 0)
                            {
                                int charpos = GetRealTextPositionFromParameters();
                                int reposition = EditMText.FindRealPosition(mLinePosition + 1, charpos);
                                EditMText.TextString = EditMText.TextString.Remove(reposition - 1, 1);
                                mCharInTextPosition--;
                                // The text's string is still the old one because mLines has not
                                // been refreshed yet. A length of 1 therefore means the entity is
                                // now empty, and if it was the last one in its line the caret
                                // moves to the end of the entity before it.
                                if (text.TextString.Length == 1)
                                {
                                    if (mLines[mLinePosition].Count - 1 == mTextInLinePosition)
                                    {
                                        if (mTextInLinePosition != 0)
                                        {
                                            mTextInLinePosition--;
                                            mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length;
                                        }
                                    }
                                }
                            }
                        }
                        needUpdateText = true;
                        break;
                    // Tab is ignored. 27 is Escape, which KeyDown uses to cancel. 22 is the Ctrl+V
                    // character, and the paste itself is done in KeyDown.
                    case ((int)'\t'):
                        break;
                    case ((int)22):
                        break;
                    case ((int)27):
                        break;
                    // Typed characters are rejected once the line or the whole text has reached
                    // its limit. For example, with mmaxlinechars 10, a line holding 10 characters
                    // accepts nothing more.
                    default:
                        int currenttotallenght = 0;
                        int currentlinelength = 0;
                        CalculateLengths(mLinePosition, ref currenttotallenght, ref currentlinelength);
                        if (mmaxlinechars != 0 && currentlinelength >= mmaxlinechars)
                        {
                            break;
                        }
                        if (mmaxchars != 0 && currenttotallenght >= mmaxchars)
                        {
                            break;
                        }
                        int charpos2 = GetRealTextPositionFromParameters();
                        int reposition2 = EditMText.FindRealPosition(mLinePosition + 1, charpos2);

                        // In overwrite mode the character at the caret is removed first, unless
                        // the caret is at the end of the string.
                        if (mInsert && reposition2 < EditMText.TextString.Length)
                        {
                            EditMText.TextString = EditMText.TextString.Remove(reposition2, 1);
                        }
                        // Braces and backslashes are inserted with a leading backslash, so they
                        // appear as literal characters in the mtext.
                        if (charvalue == '{' || charvalue == '}')
                        {
                            EditMText.TextString = EditMText.TextString.Insert(reposition2, "\\" + charvalue.ToString());
                        }
                        else if (charvalue == '\\')
                        {
                            EditMText.TextString = EditMText.TextString.Insert(reposition2, "\\" + charvalue.ToString());
                        }
                        else
                        {
                            EditMText.TextString = EditMText.TextString.Insert(reposition2, "" + charvalue.ToString());
                        }
                        mCharInTextPosition++;

                        needUpdateText = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure while editing is reported through the document's generic error event
                // instead of being thrown, and the cursor is redrawn afterwards.
                mLayout.Document.RaiseGenericError("ActionMtext2 : EvaluateKeyChar", ex.Message);
            }
            DrawString(this.Render);
        }
        /// <summary>
        /// Process the last key pressed.
        /// </summary>
        /// <param name="e"></param>
        public override void KeyDown(KeyEventArgs e)
        {
            // Escape cancels the action. End still runs its restoring steps, but any edits are not
            // finished.
            if (e.KeyCode == Keys.Escape)
            {
                CancelAction(this);
                return;
            }
            if (e.KeyCode == Keys.Return)
            {
                // Enter is ignored here because KeyPress already delivers it as char 13; handling
                // it in both places would insert two breaks.
                return;
            }
            if (e.KeyCode == Keys.Home)
            {
                // Home moves the caret to the start of the first entity in the line.
                mCharInTextPosition = 0;
                mTextInLinePosition = 0;
                DrawString(this.Render);
                return;
            }
            if (e.KeyCode == Keys.End)
            {
                // End moves the caret to the end of the line's last entity. An empty line leaves
                // the entity index at -1, and GetTextInMtext resets it to 0 during the redraw.
                if (mLines.Count > mLinePosition)
                {

                    mTextInLinePosition = mLines[mLinePosition].Count - 1;
                    if (mTextInLinePosition > -1) mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length;

                }
                DrawString(this.Render);
                return;
            }
            // Delete removes the character after the caret. At the end of the line it removes the
            // following line break, which joins the next line to this one.
            if (e.KeyCode == Keys.Delete)
            {
                vdText text = GetTextInMtext();

                if (text == null)
                {
                    return;
                }
                if (text.TextString.Length == mCharInTextPosition)
                {
                    // At the end of the last entity in the line, a '\n' is looked for at the real
                    // position or one character after it, and only a line break is removed.
                    if (mLines[mLinePosition].Count == mTextInLinePosition + 1)
                    {
                        int charpos = GetRealTextPositionFromParameters();
                        int reposition = EditMText.FindRealPosition(mLinePosition + 1, charpos);
                        if (EditMText.TextString.Length > reposition && EditMText.TextString[reposition] == '\n')
                        {
                            EditMText.TextString = EditMText.TextString.Remove(reposition, 1);
                        }
                        else if (EditMText.TextString.Length > reposition + 1 && EditMText.TextString[reposition + 1] == '\n')
                        {
                            EditMText.TextString = EditMText.TextString.Remove(reposition + 1, 1);
                        }
                    }
                    else
                    {
                        // At the end of an entity that is not last in its line, the caret moves to
                        // the start of the next entity and that entity's first character is
                        // deleted.
                        mTextInLinePosition++;
                        mCharInTextPosition = 0;
                        text = GetTextInMtext();
                        if (text == null)
                        {
                            return;
                        }

                        int charpos = GetRealTextPositionFromParameters();
                        // The real index of the character after the caret is found by mapping the
                        // offset one past it and then stepping back one.
                        int reposition = EditMText.FindRealPosition(mLinePosition + 1, charpos + 1);
                        EditMText.TextString = EditMText.TextString.Remove(reposition - 1, 1);


                        // If the deleted character leaves the next entity empty, the caret moves
                        // back to the end of the previous entity.
                        if (mTextInLinePosition != 0)
                        {
                            if (text.TextString.Length == 0)
                            {
                                mTextInLinePosition--;
                                mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length;
                            }
                        }
                    }
                    DrawString(this.Render);
                }
                else
                {
                    // Inside an entity the character after the caret is removed. If that leaves
                    // the entity empty and it is not first in the line, the caret moves to the end
                    // of the previous entity.
                    int charpos = GetRealTextPositionFromParameters();
                    int reposition = EditMText.FindRealPosition(mLinePosition + 1, charpos + 1);
                    EditMText.TextString = EditMText.TextString.Remove(reposition - 1, 1);
                    if (mTextInLinePosition != 0)
                    {
                        if (text.TextString.Length == 1)
                        {
                            mTextInLinePosition--;
                            mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length;
                        }
                    }
                }
                needUpdateText = true;
                DrawString(this.Render);
                return;
            }
            if (e.KeyCode == Keys.Insert)
            {
                // Shift+Insert pastes from the clipboard. Insert alone toggles overwrite mode.
                if (e.Modifiers == Keys.Shift)
                {
                    PasteText();
                }
                else
                {
                    mInsert = !mInsert;
                }
                DrawString(this.Render);
                return;
            }
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.V)
                {
                    PasteText();
                    DrawString(this.Render);
                    return;
                }
            }
            // Right arrow. At an entity's end, the caret jumps into the next entity at offset 1
            // (or 0 if it is empty). Offset 0 of the next entity is the same real position as the
            // end of the current one.
            if (e.KeyCode == Keys.Right)
            {
                vdText text = GetTextInMtext();
                if (text == null)
                {
                    return;
                }
                if (text.TextString.Length <= mCharInTextPosition)
                {
                    // At the end of the line's last entity, the caret stays where it is.
                    if (mLines[mLinePosition].Count == mTextInLinePosition + 1)
                    {
                        return;
                    }
                    if (text.TextString.Length == 0)
                    {
                        mCharInTextPosition = 0;
                    }
                    else
                    {
                        mCharInTextPosition = 1;
                    }
                    mTextInLinePosition++;
                }
                else
                {
                    mCharInTextPosition++;
                }
                needUpdateText = false;
                DrawString(this.Render);
                return;
            }
            if (e.KeyCode == Keys.Up)
            {
                // Up arrow keeps the line change but finds the column from the caret's current x,
                // using calcline false so that the line is not recalculated from a y value.
                if (mLinePosition == 0)
                {
                    return;
                }
                mLinePosition--;
                CalculatePositionFromMousePoint(spoint.x, 0, false);
                needUpdateText = false;
                DrawString(this.Render);
                return;
            }
            if (e.KeyCode == Keys.Down)
            {
                // Down arrow does nothing on the last line. Otherwise it selects the column on the
                // next line the same way Up does.
                if (mLines.Count - 1 == mLinePosition)
                {
                    return;
                }
                mLinePosition++;
                if (mLinePosition > -1)
                {
                    CalculatePositionFromMousePoint(spoint.x, 0, false);
                    needUpdateText = false;
                    DrawString(this.Render);
                }
                return;
            }
            if (e.KeyCode == Keys.Left)
            {
                vdText text = GetTextInMtext();
                if (text == null)
                {
                    return;
                }
                // Left arrow. At an entity's start, the caret moves to one before the end of the
                // previous entity, because that entity's end is the same real position as the
                // current start.
                if (mCharInTextPosition <= 0)
                {
                    if (mTextInLinePosition == 0)
                    {
                        return;
                    }
                    mTextInLinePosition--;
                    mCharInTextPosition = (mLines[mLinePosition][mTextInLinePosition] as vdText).TextString.Length - 1;
                }
                else
                {

                    mCharInTextPosition--;
                }
                needUpdateText = false;
                DrawString(this.Render);

            }
        }
        /// <summary>
        /// Pastes clipboard text by feeding each character through EvaluateKeyChar, so limits,
        /// escaping and overwrite mode apply as for typing.
        /// </summary>
        private void PasteText()
        {
            String myString = null;
            myString = Clipboard.GetText();
            if (myString == null || myString == "") { return; }
            // Drawing is suppressed during the paste; the caller draws once afterwards.
            mDisableDraw = true;
            try
            {
                foreach (char ch in myString)
                {
                    // '\n' is skipped so that a "\r\n" pair produces a single line break, through
                    // the '\r' (13) Enter case.
                    if (ch == '\n')
                    {
                        continue;
                    }
                    EvaluateKeyChar(ch);
                }
            }
            catch
            {
                mDisableDraw = false;
            }
            mDisableDraw = false;
        }

        #endregion
    }
    #endregion
}
