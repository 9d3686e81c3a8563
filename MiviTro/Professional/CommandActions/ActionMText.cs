/*
 * Runs an interactive editor for multi-line formatted text. The text is held as a list of lines
 * (mLines), each a collection of text pieces, and the cursor is given by a line index, a piece
 * index within that line and a character offset within that piece. KeyPress, KeyDown, KeyUp and
 * MouseDown either move the cursor or edit pieces, and nearly every path ends in DrawString. When
 * needUpdateText is set, DrawString rebuilds the mtext's formatting string from the pieces and
 * re-splits the mtext into pieces through CopyLines. It then draws the mtext and an I-beam cursor.
 * When the action parses input or ends, CalculateTextstring produces the formatted string that
 * becomes the action's Value.
 */
using System;
using System.Collections.Generic;
using MiviTro.Actions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Render;
using System.Windows.Forms;
using MiviTro.Generics;

namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// Action for Entering the vdMText.
    /// </summary>
    /// <remarks>
    /// <para>This is an internal action.</para>
    /// </remarks>
    ///<category>Obsoleted</category>
    [System.Obsolete("Use ActionMText2 instead")]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("8D1426EF-74C1-4bf1-9305-668673963EB1")]
    public class ActionMText : MiviTro.Actions.BaseAction
    {
        /// <summary>
        /// Source of the document used for defaults, cloning, coordinate matrices and the final
        /// refresh; most methods dereference it without a null check.
        /// </summary>
        private vdLayout mLayout;
        /// <summary>
        /// Insertion point used only when DrawString has to create a new mtext (the constructor
        /// that receives a point).
        /// </summary>
        private gPoint mInsertion = new gPoint();
        /// <summary>
        /// Per-line and total character limits checked when a character is typed; a value of zero
        /// disables the corresponding check.
        /// </summary>
        private int mmaxlinechars;
        private int mmaxchars;
        /// <summary>
        /// Last string built by CalculateTextstring; DrawString assigns it to the mtext on every
        /// draw, even when no rebuild happens.
        /// </summary>
        private string mtmpTextString = "";
        private double mRotation;
        /// <summary>
        /// When true, the next DrawString rebuilds the string and the pieces. Editing keys set it
        /// and KeyUp clears it, so cursor-only moves just redraw.
        /// </summary>
        private bool needUpdateText = true;
        /// <summary>
        /// Mtext being edited; for a new text it stays null until the first DrawString creates and
        /// caches it.
        /// </summary>
        private vdMText EditMText;
        /// <summary>
        /// Lines of the text, each a list of pieces; an empty source line gets an empty placeholder
        /// piece so the cursor has a piece to sit in.
        /// </summary>
        private vdArray<vdEntities> mLines;
        /// <summary>
        /// Overwrite mode toggled by the Insert key; when set, a typed character replaces the one
        /// under the cursor.
        /// </summary>
        private bool mInsert;
        /// <summary>
        /// Set while pasting so each character fed through EvaluateKeyChar does not trigger a
        /// redraw.
        /// </summary>
        private bool mDisableDraw;

        /// <summary>
        /// Cursor: index of the line in mLines.
        /// </summary>
        private int mLinePosition;
        /// <summary>
        /// Cursor: index of the piece within the current line.
        /// </summary>
        private int mTextInLinePosition;
        /// <summary>
        /// Cursor: character offset within the current piece. The end of one piece and offset 0 of
        /// the next map to the same position in the line.
        /// </summary>
        private int mCharInTextPosition;

		/// <summary>
		/// Create an ActionMText object.
		/// </summary>
        /// <param name="reference1">new mtext entity insertion point</param>
        /// <param name="rotation">new mtext entity rotation</param>
        /// <param name="layout">Owner layout.</param>
        /// <param name="maxlinechars">mtext line maximum chars</param>
        /// <param name="maxchars">mtext total maximum chars</param>
        public ActionMText(gPoint reference1, double rotation, vdLayout layout, int maxlinechars, int maxchars)
		{
			this.mLayout = layout;
            mInsertion.CopyFrom(reference1);
			mRotation = rotation;
            this.mmaxlinechars = maxlinechars;
            this.mmaxchars = maxchars;
            // Seeds a single line holding one empty text piece. mLayout must already be assigned
            // because CopyLines reads its document.
            this.CopyLines(null);
		}

        /// <summary>
        /// Editing constructor without limits, so both limits stay zero and neither is checked.
        /// </summary>
        public ActionMText(vdMText text, vdLayout layout)
        {
            // With a null layout, every field keeps its default value.
            if (layout == null)
                return;

            this.mLayout = layout;
            this.EditMText = text.Clone(layout.Document) as vdMText;
            this.CopyLines(this.EditMText);
        }
        /// <summary>
        /// Editing constructor with character limits; unlike the two-argument form, it does not
        /// check the layout for null.
        /// </summary>
        public ActionMText(vdMText text, vdLayout layout, int maxlinechars, int maxchars)
        {
            this.mLayout = layout;
            this.EditMText = text.Clone(layout.Document) as vdMText;
            this.mmaxlinechars = maxlinechars;
            this.mmaxchars = maxchars;
            this.CopyLines(this.EditMText);
        }
        
        /// <summary>
        /// Rebuilds mLines from an mtext. With null, it creates one line with one empty piece.
        /// Otherwise it updates the mtext, recalculates its entities and mirrors each of its lines,
        /// cloning only non-deleted figures. Pieces whose pen colour is ByBlock take the mtext's
        /// colour. AddExtraParams later compares piece colours against the mtext's colour to decide
        /// whether to emit a colour code.
        /// </summary>
        private void CopyLines(vdMText mtext)
        {
            vdText txt = null;
            if (mtext == null)
            {
                this.mLines = new vdArray<vdEntities>();
                vdEntities ents = new vdEntities(); txt = new vdText();
                txt.SetUnRegisterDocument(this.mLayout.Document);
                txt.setDocumentDefaults();
                ents.AddItem(txt); mLines.AddItem(ents);
                return;
            }
            
            this.mLines = new vdArray<vdEntities>();

            // count is the index of the mLines entry being filled, kept in step with the mtext's
            // own line list.
            int count = 0; mtext.Update(); mtext.CalculateEntities();
            foreach (vdEntities lines in mtext.mLines)
            {
                this.mLines.AddItem(new vdEntities());
                // An empty source line still needs a piece, otherwise GetTextInMtext would find
                // nothing on that line.
                if (lines.Count == 0)
                {
                    txt = new vdText();
                    txt.SetUnRegisterDocument(this.mLayout.Document);
                    txt.setDocumentDefaults();
                    this.mLines[count].AddItem(txt);
                }
                foreach (vdFigure item in lines)
                {
                    if (!item.Deleted)
                    {
                        vdFigure copyfig = item.Clone(this.mLayout.Document) as vdFigure;
                        // Resolves ByBlock to the mtext's colour rather than leaving the piece to
                        // inherit.
                        if (copyfig.PenColor.ByBlock)
                            copyfig.PenColor = mtext.PenColor;
                        this.mLines[count].AddItem(copyfig);
                    }
                }
                count++;
            }
        }

		/// <summary>
		/// The Start function that is used by the MText command.
		/// </summary>
		public override void Start()
		{
			// base.Start must run first; DrawString returns immediately while IsStarted is false.
			base.Start ();
			DrawString(this.Render);
		}

        /// <summary>
        /// Draws the edited mtext and the cursor. It creates the mtext on first use, optionally
        /// rebuilds the text, works out the cursor's start and end points in the mtext's local
        /// coordinates, shifts them for justification, converts them to world coordinates and draws
        /// both items.
        /// </summary>
        private void DrawString(ActionWrapperRender render)
        {
			if (!IsStarted)
				return;

            // Suppresses drawing while PasteText feeds characters one at a time.
            if (mDisableDraw)
                return;

            vdMText mtext = new vdMText();
            if (this.EditMText != null)
                mtext = this.EditMText;
            else
            {
                // First draw for a new text: the mtext is built from document defaults, the stored
                // insertion point and the stored rotation, moved into world coordinates, and
                // cached in EditMText for later draws.
                mtext = new vdMText();
                mtext.SetUnRegisterDocument(this.mLayout.Document);
                mtext.setDocumentDefaults(); mtext.Height = 0;
                mtext.InsertionPoint = this.mInsertion;
                mtext.Rotation = this.mRotation;
                mtext.Transformby(this.mLayout.Document.User2WorldMatrix);
                this.EditMText = mtext;
            }
            mtext.BoxWidth = 0;
            // Rebuild: format the pieces into a string, assign it and let the mtext re-split it,
            // then copy the resulting pieces back. The cursor indices are left unchanged across
            // the rebuild.
            if (needUpdateText)
            {
                mtext.Update(); this.mtmpTextString = this.CalculateTextstring();
                mtext.TextString = this.mtmpTextString;
                mtext.CalculateEntities(); this.CopyLines(mtext);
            }

            mtext.TextString = this.mtmpTextString;
            vdPolyline pl = new vdPolyline();
            pl.SetUnRegisterDocument(this.mLayout.Document);
            pl.setDocumentDefaults();
            pl.PenColor.IsForGround = true;
            vdText seltxt = GetTextInMtext();
            gPoint spoint = null; double textheight = mtext.Height;
            // With no piece, or with an empty piece at the first index, the cursor starts at the
            // mtext's line start point and uses the mtext height. Otherwise it starts at the
            // piece's insertion point and uses the piece's height.
            if (seltxt == null || (seltxt.TextString.Length == 0 && this.mTextInLinePosition == 0))
                spoint = mtext.GetLineStartPoint(this.mLinePosition);
            else
            {
                spoint = new gPoint(seltxt.InsertionPoint); textheight = seltxt.Height;
            }
            gPoint epoint = new gPoint();
            // Moves the start point down by a fifth of the text height along the direction
            // perpendicular to the baseline (pi/2 radians).
            spoint = spoint.Polar(1.5707963267948, -textheight / 5);

            // dist is the drawn width of the text before the cursor. The base box width is scaled
            // by height over ascent; for example, a prefix 1.2 wide with ascent 1 and height 2.5
            // gives 3.
            double dist = 0;
            if (seltxt != null)
            {
                int charcount = this.mCharInTextPosition;
                // Clamps the offset so Substring cannot read past the piece.
                if (charcount > seltxt.TextString.Length)
                    charcount = seltxt.TextString.Length;
                string first = seltxt.TextString.Substring(0, charcount < 0 ? 0 : charcount);
                Box box = mtext.Style.GrTextStyle.GetBaseTextBox(first);
                dist = box.Width * (textheight / mtext.Style.GrTextStyle.Ascent);
            }
            spoint = spoint.Polar(0, dist);
            // The top end sits mtext.Height plus two fifths of textheight above the bottom end.
            // With both heights at 2.5, the bar is 3.5 long and starts 0.5 below the baseline.
            epoint = spoint.Polar(1.5707963267948, (mtext.Height + (2 * textheight / 5)));
            // The shift is applied in local coordinates, before the ECS transform below.
            CalculateAligmentPoints(ref spoint, ref epoint, dist, mtext.TextBox.Height);

            // Vertices trace an I-beam: a bottom tick a tenth of the height to either side, back
            // to the centre, up the stem, then a top tick.
            pl.VertexList.Add(spoint.Polar(0, -textheight / 10));
            pl.VertexList.Add(spoint.Polar(0, textheight / 10));
            pl.VertexList.Add(spoint);
            pl.VertexList.Add(epoint);
            pl.VertexList.Add(epoint.Polar(0, -textheight / 10));
            pl.VertexList.Add(epoint.Polar(0, textheight / 10));
            // The cursor was built in the mtext's local coordinate system; this moves it to world
            // coordinates to match the mtext.
            pl.Transformby(mtext.ECSMatrix);

            
            // Clears, starts and ends a frame only when the render was not already drawing, so a
            // call from ScreenPaint draws into the current frame.
            bool byRenderStarted = render.Started;
            bool oldScmode = render.SetScreenMode(true);
            if (!byRenderStarted)
            {
                render.ClearScreen();
                render.StartDraw(true);
            }
            if (render.Started)
            {
                mtext.Draw(render);
                pl.Draw(render);
                if (!byRenderStarted)
                    render.EndDraw();
            }
            // Restores the screen mode that was active before this method switched it on.
            render.SetScreenMode(oldScmode);
        }

        /// <summary>
        /// Builds the formatted string from the pieces. Deleted and empty pieces are skipped, and
        /// braces are escaped with a backslash so they are not read as groups. A piece whose colour
        /// or height differs from the mtext is wrapped by AddExtraParams and closed with "}". Every
        /// line, including the last, ends with "\n". For example, "x" with colour index 2 on an
        /// mtext with index 0 and the same height gives "{\C3;x}\n".
        /// </summary>
        private string CalculateTextstring()
        {
            string retStr = "";
            foreach (vdEntities ents in this.mLines)
            {
                foreach (vdFigure item in ents)
                {
                    if (!item.Deleted)
                    {
                        vdText txt = item as vdText;
                        if (txt != null && txt.TextString.Length != 0)
                        {
                            bool addendp = AddExtraParams(ref retStr,txt,this.EditMText);
                            string str = txt.TextString.Replace("{", "\\{");
                            str = str.Replace("}", "\\}");
                            retStr += str;
                            if (addendp)
                                retStr += "}";
                        }
                    }
                }
                retStr += "\n";
            }

            return retStr;
        }
        /// <summary>
        /// Counts characters in non-deleted pieces: across all lines into totallength, and for line
        /// index line into linelength.
        /// </summary>
        private void CalculateLengths(int line, ref int totallength, ref int linelength)
        {
            totallength = 0; linelength = 0;

            int count = 0;
            foreach (vdEntities ents in this.mLines)
            {
                foreach (vdFigure item in ents)
                {
                    if (!item.Deleted)
                    {
                        vdText txt = item as vdText;
                        if (txt != null && txt.TextString.Length != 0)
                        {
                            totallength += txt.TextString.Length;
                            if (count == line)
                                linelength += txt.TextString.Length;
                        }
                    }
                }
                count++;
            }
        }
        /// <summary>
        /// Opens at most one "{" group and appends a colour code (the colour index plus one) and/or
        /// a height code for whatever differs from the mtext. It returns true when a group was
        /// opened so the caller closes it. For example, index 4 against 1 and height 2 against 2.5
        /// gives "{\C5;\H2;".
        /// </summary>
        private bool AddExtraParams(ref string str, vdText txt, vdMText EditMText)
        {
            bool addendp = false; bool addadv = false;
            // With no mtext there is nothing to compare against, so no formatting codes are added.
            if (EditMText == null)
                return addendp;
            if (txt.PenColor.ColorIndex != EditMText.PenColor.ColorIndex)
            {
                str += "{" + "\\C" + (txt.PenColor.ColorIndex + 1).ToString() + ";";
                addadv = true;
                addendp = true;
            }
            if (txt.Height != EditMText.Height)
            {
                if (!addadv)
                    str += "{";
                str += "\\H" + txt.Height.ToString() + ";";
                addendp = true;
            }
            return addendp;
        }
        /// <summary>
        /// Maps a character offset within the current line to a piece index and an offset in that
        /// piece; used after vertical moves. With pieces "abc" and "de", offset 4 gives piece 1,
        /// char 1. Offset 3 gives piece 0, char 3, the end of the first piece. An offset past the
        /// line's length falls to the end of the last piece.
        /// </summary>
        private void CalculateparamsFromCharPosition(int charcount)
        {
            int linecount = 0;
            int totallen = 0;
            int lastlen = 0;
            foreach (vdText txt in this.mLines[this.mLinePosition])
            {
                totallen += txt.TextString.Length;
                if (totallen < charcount)
                    linecount++;
                else
                {
                    this.mTextInLinePosition = linecount;
                    this.mCharInTextPosition = charcount - lastlen;
                    return;
                }
                lastlen = totallen;
            }
            this.mTextInLinePosition = this.mLines[this.mLinePosition].Count - 1;
            this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length;
        }

        /// <summary>
        /// Inverse of CalculateparamsFromCharPosition: the lengths of the pieces before the cursor
        /// piece plus the offset. With "abc" and "de", piece 1 char 1 gives 4.
        /// </summary>
        private int FindcharpositioninLine()
        {
            int totallen = 0;
            int count = 0;
            foreach (vdText txt in this.mLines[this.mLinePosition])
            {
                if (count == this.mTextInLinePosition)
                    break;
                totallen += txt.TextString.Length;
                count++;
            }
            return totallen + this.mCharInTextPosition;
        }
        
        /// <summary>
        /// Returns the piece under the cursor. An index one past the end is pulled back to the last
        /// piece, which permanently changes the cursor. On a line with no pieces, the index becomes
        /// -1 and null is returned.
        /// </summary>
        private vdText GetTextInMtext()
        {
            if (this.mLines[this.mLinePosition].Count == this.mTextInLinePosition)
                this.mTextInLinePosition--;
            if (this.mTextInLinePosition < 0)
                return null;

            return this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText;
        }
        /// <summary>
        /// Pastes clipboard text by replaying each character through the typing path with drawing
        /// suppressed. '\n' is dropped, so a "\r\n" break splits the line once through the
        /// carriage-return case. Drawing is re-enabled afterwards, and the caller redraws once.
        /// </summary>
        private void PasteText()
        {
            string str = null;
            str = Clipboard.GetText();
            if (str == null || str == "")
                return;
            this.mDisableDraw = true;
            try
            {
                foreach (char item in str)
                {
                    if (item != '\n')
                        this.EvaluateKeyChar(item);
                }
            }
            catch
            {
                this.mDisableDraw = false;
            }
            this.mDisableDraw = false;
        }
        /// <summary>
        /// Shifts the cursor points in local coordinates to follow the mtext's justification.
        /// Horizontal centre moves them left by dist/2 and right-justified by dist. Vertical centre
        /// moves them up by half the box height and bottom by the full height. Every other case
        /// leaves them unchanged.
        /// </summary>
        private void CalculateAligmentPoints(ref gPoint spoint,ref gPoint epoint,double dist,double height)
        {
            switch (this.EditMText.HorJustify)
            {
                case VdConstHorJust.VdTextHorCenter:
                    Matrix cenmat = new Matrix();
                    cenmat.TranslateMatrix(-dist / 2, 0, 0);
                    spoint = cenmat.Transform(spoint);
                    epoint = cenmat.Transform(epoint);
                    break;
                case VdConstHorJust.VdTextHorRight:
                    Matrix rightmat = new Matrix();
                    rightmat.TranslateMatrix(-dist, 0, 0);
                    spoint = rightmat.Transform(spoint);
                    epoint = rightmat.Transform(epoint);
                    break;
                case VdConstHorJust.VdTextHorLeft:
                    break;
                case VdConstHorJust.VdTextHorAligned:
                    break;
                case VdConstHorJust.VdTextHorFit:
                    break;
            }

            switch (this.EditMText.VerJustify)
            {
                case VdConstVerJust.VdTextVerCen:
                    Matrix vercenmat = new Matrix();
                    vercenmat.TranslateMatrix(0, height / 2, 0);
                    spoint = vercenmat.Transform(spoint);
                    epoint = vercenmat.Transform(epoint);
                    break;
                case VdConstVerJust.VdTextVerBottom:
                    Matrix bottommat = new Matrix();
                    bottommat.TranslateMatrix(0, height, 0);
                    spoint = bottommat.Transform(spoint);
                    epoint = bottommat.Transform(epoint);
                    break;
                case VdConstVerJust.VdTextVerTop:
                case VdConstVerJust.VdTextVerBaseLine:
                    break;
            }
        }
        /// <summary>
        /// Places the cursor at a click. The pixel point is converted to view, then world, then the
        /// mtext's local coordinates through the inverse ECS matrix; the line is chosen from its y
        /// and the piece and offset from its x.
        /// </summary>
        private void CalculatePositionFromMousePoint(double x, double y)
        {

            gPoint mpoint = new gPoint(x, y);
            gPoint mpoint1 = this.mLayout.Document.Pixel2ViewMatrix.Transform(mpoint); gPoint mpoint2 = this.mLayout.Document.View2WorldMatrix.Transform(mpoint1);
            gPoint mpoint3 = this.EditMText.ECSMatrix.GetInvertion().Transform(mpoint2);

            this.mLinePosition = 0;

            for (int c = 0; c < this.mLines.Count; c++)
            {
                gPoint spoint = this.EditMText.GetLineStartPoint(this.mLinePosition);
                if (spoint == null)
                    return;
                double h = spoint.y;
                if (Math.Abs(h) > Math.Abs(mpoint3.y))
                    break;
                this.mLinePosition++;
            }
            // A click below the last line selects the last line.
            if (this.mLinePosition >= this.mLines.Count)
                this.mLinePosition = this.mLines.Count - 1;

            bool outside = false;
            double textlong = 0;
            int chcount = 0;
            double lng2 = 0;

            int textinlncount = 0;
            chcount = 0;
            // Measures growing prefixes of each piece, offsetting them by the full widths of
            // earlier pieces in lng2. The first prefix that reaches past the click sets the
            // offset. For a piece "abc" with prefix widths 1, 2 and 3, a click at x 1.5 gives
            // offset 2.
            foreach (vdText txt in this.mLines[this.mLinePosition])
            {
                if (outside)
                    break;

                if (txt != null)
                {
                    for (int cc = 0; cc < txt.TextString.Length + 1; cc++)
                    {
                        if (chcount > txt.TextString.Length)
                            continue;

                        string first = txt.TextString.Substring(0, chcount < 0 ? 0 : chcount);
                        Box box = txt.Style.GrTextStyle.GetBaseTextBox(first);
                        textlong = box.Width * (txt.Height / txt.Style.GrTextStyle.Ascent);
                        if (textlong + lng2 > mpoint3.x)
                        {
                            outside = true;
                            break;
                        }
                        chcount++;
                    }
                }

                if (outside)
                    break;
                lng2 += textlong;
                textinlncount++;
                // After the first piece, counting restarts at 1, not 0.
                chcount = 1;
            }
            // A click past the end of the line puts the cursor at the end of the last piece.
            if (!outside)
            {
                textinlncount = this.mLines[this.mLinePosition].Count - 1;
                // An empty line gives index -1, so the offset falls back to 0 instead of indexing
                // a piece.
                chcount = textinlncount < 0 ? 0 : (this.mLines[this.mLinePosition][textinlncount] as vdText).TextString.Length;
            }
            if (chcount < 0)
                chcount = 0;
            this.mTextInLinePosition = textinlncount;
            this.mCharInTextPosition = chcount;
        }

		/// <summary>
		/// Key up call back.
		/// </summary>
		/// <param name="e">keyboard event information</param>
		public override void KeyUp(KeyEventArgs e)
		{
            // Right: moves within the piece. At a piece's end it enters the next piece at offset
            // 1, or at 0 if the current piece is empty, skipping offset 0 because it is the same
            // spot as the previous end. Nothing happens at the end of the last piece.
            if (e.KeyCode == Keys.Right)
            {
                vdText seltxt = this.GetTextInMtext();
                if (seltxt == null)
                    return;
                if (seltxt.TextString.Length <= this.mCharInTextPosition)
                {
                    if (this.mLines[this.mLinePosition].Count == this.mTextInLinePosition + 1)
                        return;
                    if (seltxt.TextString.Length == 0)
                        this.mCharInTextPosition = 0;
                    else
                        this.mCharInTextPosition = 1;
                    this.mTextInLinePosition++;
                }
                else
                    this.mCharInTextPosition++;
            }
            else if (e.KeyCode == Keys.Up)
            {
                // Up and Down keep the column as a character count within the line: the line
                // offset is taken, the line changes, and the offset is mapped back to a piece.
                if (this.mLinePosition == 0)
                    return;
                int charcount = this.FindcharpositioninLine();
                this.mLinePosition--;
                this.CalculateparamsFromCharPosition(charcount);
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (this.mLines.Count-1 == this.mLinePosition)
                    return;
                int charcount = this.FindcharpositioninLine();
                this.mLinePosition++;
                this.CalculateparamsFromCharPosition(charcount);
            }
            else if (e.KeyCode == Keys.Left)
            {
                // Left: at offset 0 it moves into the previous piece at its length minus one,
                // mirroring how Right skips the shared boundary.
                vdText seltxt = this.GetTextInMtext();
                if (seltxt == null)
                    return;
                if (this.mCharInTextPosition <= 0)
                {
                    if (this.mTextInLinePosition == 0)
                        return;

                    this.mTextInLinePosition--;
                    this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length - 1;
                }
                else
                    this.mCharInTextPosition--;
            }
            // KeyUp fires for every released key, so this path only redraws without rebuilding the
            // text.
            this.needUpdateText = false;
            this.DrawString(this.Render);
		}

        /// <summary>
        /// Applies one typed character to the pieces at the cursor, then redraws. Both KeyPress and
        /// PasteText call it.
        /// </summary>
        private void EvaluateKeyChar(char charvalue)
        {
		    if (!IsStarted)
                return;

            switch (charvalue)
            {
                // Carriage return splits the line. Text after the cursor moves into a new piece
                // with matching properties, and later pieces are cloned into the new line while
                // the originals are marked deleted so formatting skips them. The new line is
                // inserted after the current one and the cursor moves to its start.
                case (char)13:
                    vdEntities newline = new vdEntities();
                    vdText seltxt = GetTextInMtext();
                    if (seltxt == null)
                        return;
                    string secpath = seltxt.TextString.Substring(this.mCharInTextPosition, seltxt.TextString.Length - this.mCharInTextPosition);
                    if (secpath.Length > 0)
                    {
                        seltxt.TextString = seltxt.TextString.Remove(this.mCharInTextPosition, seltxt.TextString.Length - this.mCharInTextPosition);
                        vdText sectx = new vdText();
                        sectx.SetUnRegisterDocument(this.mLayout.Document); sectx.MatchProperties(seltxt, this.mLayout.Document);
                        sectx.TextString = secpath;
                        newline.AddItem(sectx);
                    }
                    int count = 0;
                    // count stops growing once it passes the cursor piece, so every piece after it
                    // is moved. With the cursor in piece 0, pieces 1 and onward go to the new
                    // line.
                    foreach (vdText item in this.mLines[this.mLinePosition])
                    {
                        if (this.mTextInLinePosition < count)
                        {
                            newline.AddItem(item.Clone(this.mLayout.Document));
                            item.Deleted = true;
                        }
                        else
                            count++;
                    }
                    this.mLines.InsertAt(this.mLinePosition + 1, newline);
                    this.mLinePosition++; this.mTextInLinePosition = 0; this.mCharInTextPosition = 0;
                    this.needUpdateText = true;
                    break;
                // Backspace. At the start of a line's first piece, it joins the line onto the
                // previous one: the cursor goes to the end of that line, non-empty pieces are
                // appended and the line is removed. At the start of a later piece, it deletes the
                // last character of the previous piece. Otherwise it deletes the character before
                // the cursor.
                case (char)8:
                    seltxt = this.GetTextInMtext();
                    if (seltxt == null)
                        return;
                    if (this.mCharInTextPosition == 0)
                    {
                        if (this.mTextInLinePosition == 0)
                        {
                            if (this.mLinePosition == 0)
                                return;
                            this.mLinePosition--;
                            this.mTextInLinePosition = this.mLines[this.mLinePosition].Count - 1;
                            this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length;
                            foreach (vdFigure item in this.mLines[this.mLinePosition + 1])
                            {
                                vdText cpitem = item as vdText;
                                if (cpitem.TextString == "")
                                    continue;
                                this.mLines[this.mLinePosition].AddItem(cpitem);
                            }
                            this.mLines[this.mLinePosition + 1].RemoveAll();
                            this.mLines.RemoveItem(this.mLines[this.mLinePosition + 1]);
                        }
                        else
                        {
                            this.mTextInLinePosition--;
                            seltxt = this.GetTextInMtext();
                            if (seltxt == null)
                                return;
                            this.mCharInTextPosition = seltxt.TextString.Length;
                            seltxt.TextString = seltxt.TextString.Remove(this.mCharInTextPosition - 1, 1);
                            this.mCharInTextPosition--;
                        }
                    }
                    else if (seltxt.TextString.Length > 0)
                    {
                        seltxt.TextString = seltxt.TextString.Remove(this.mCharInTextPosition - 1, 1);
                        this.mCharInTextPosition--;
                        // When the last, non-first piece is emptied, the cursor moves to the end
                        // of the previous piece.
                        if (seltxt.TextString.Length == 0 && this.mLines[this.mLinePosition].Count - 1 == this.mTextInLinePosition && this.mTextInLinePosition != 0)
                        {
                            this.mTextInLinePosition--;
                            this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length;
                        }
                    }
                    this.needUpdateText = true;
                    break;
                // Tab and these two control characters are ignored; the text is left unchanged.
                case '\t':
                case (char)22:
                case (char)27:
                    break;
                default:
                    seltxt = this.GetTextInMtext();
                    if (seltxt == null)
                        return;
                    // With a nonzero limit, typing stops once the measured count reaches it.
                    int lnlen = 0; int totlen = 0;
                    this.CalculateLengths(this.mLinePosition, ref lnlen, ref totlen);
                    if (this.mmaxlinechars != 0 && totlen >= this.mmaxlinechars)
                        break;
                    if (this.mmaxchars != 0 && lnlen >= this.mmaxchars)
                        break;
                    // Overwrite mode removes the character under the cursor first, unless the
                    // cursor is at the piece's end.
                    if (this.mInsert)
                    {
                        if (this.mCharInTextPosition != seltxt.TextString.Length)
                            seltxt.TextString = seltxt.TextString.Remove(mCharInTextPosition, 1);
                    }
                    // Keeps the offset within the piece so Insert below cannot run past its end.
                    if (seltxt.TextString.Length == 0)
                        this.mCharInTextPosition = 0;
                    if (seltxt.TextString.Length <= this.mCharInTextPosition)
                        this.mCharInTextPosition = seltxt.TextString.Length;

                    bool movepointer = false;
                    // Typing '%' directly after '%' leaves the cursor one place further back. "a%"
                    // with offset 2 becomes "a%%" with offset 1.
                    if (charvalue == '%' && seltxt.TextString.Length > 0 && this.mCharInTextPosition > 0)
                    {
                        if (seltxt.TextString[mCharInTextPosition - 1] == '%')
                        {
                            movepointer = true;
                        }
                    }
                    seltxt.TextString = seltxt.TextString.Insert(this.mCharInTextPosition, charvalue.ToString());
                    if (movepointer)
                        this.mCharInTextPosition -= 2;
                    this.mCharInTextPosition++;
                    this.needUpdateText = true;
                    break;
            }
            // While pasting, this call returns at once because mDisableDraw is set.
            DrawString(this.Render);
        }
		/// <summary>
		/// Key down call back.
		/// </summary>
		/// <param name="e">keyboard event information</param>
		public override void KeyDown(KeyEventArgs e)
		{
            // Escape cancels. Return does nothing here because its character reaches
            // EvaluateKeyChar through KeyPress, where carriage return splits the line.
            if (e.KeyCode == Keys.Escape)
            {
                this.CancelAction(this);
            }
            else if (e.KeyCode == Keys.Return)
            {
                return;
            }
            else if (e.KeyCode == Keys.Home)
            {
                // Home goes to the start of the current line, which is offset 0 of the first
                // piece.
                this.mCharInTextPosition = 0;
                this.mTextInLinePosition = 0;
            }
            else if (e.KeyCode == Keys.End)
            {
                // End goes to the end of the line's last piece.
                this.mTextInLinePosition = this.mLines[this.mLinePosition].Count-1;
                this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                // Delete. At a piece's end, if it is the line's last piece, the next line's pieces
                // are pulled in and that line is removed, with nothing done on the final line.
                // Otherwise the first character of the next piece is deleted and the cursor moves
                // there. In the middle of a piece, the character at the cursor is deleted. An
                // emptied non-first piece moves the cursor to the end of the previous piece.
                vdText seltxt = this.GetTextInMtext();
                if (seltxt == null)
                    return;
                if (seltxt.TextString.Length == this.mCharInTextPosition)
                {
                    if (this.mLines[this.mLinePosition].Count == this.mTextInLinePosition + 1)
                    {
                        if (this.mLines.Count == this.mLinePosition + 1)
                            return;
                        foreach (vdFigure item in this.mLines[this.mLinePosition + 1])
                        {
                            this.mLines[this.mLinePosition].AddItem(item);
                        }
                        this.mLines.RemoveAt(this.mLinePosition + 1);
                    }
                    else
                    {
                        this.mTextInLinePosition++; this.mCharInTextPosition = 0;
                        seltxt = this.GetTextInMtext();
                        if (seltxt == null)
                            return;
                        seltxt.TextString = seltxt.TextString.Remove(this.mCharInTextPosition, 1);
                        if (this.mTextInLinePosition != 0 && seltxt.TextString.Length == 0)
                        {
                            this.mTextInLinePosition--;
                            this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length;
                        }
                    }
                }
                else
                {
                    seltxt.TextString = seltxt.TextString.Remove(this.mCharInTextPosition, 1);
                    if (this.mTextInLinePosition != 0 && seltxt.TextString.Length == 0)
                    {
                        this.mTextInLinePosition--;
                        this.mCharInTextPosition = (this.mLines[this.mLinePosition][this.mTextInLinePosition] as vdText).TextString.Length;
                    }
                }
                this.needUpdateText = true;
            }
            else if (e.KeyCode == Keys.Insert)
            {
                // Shift+Insert pastes; Insert alone toggles overwrite mode.
                if (e.Modifiers == Keys.Shift)
                    this.PasteText();
                else
                    this.mInsert = !this.mInsert;
            }
            else if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
            {
                this.PasteText();
            }
            // Redraws; the text is rebuilt only if needUpdateText is still set from an earlier
            // edit or from Delete.
            DrawString(this.Render);
		}
        
        /// <summary>
        /// parse input value.
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="user2world">user coordinates to world matrix</param>
        /// <param name="lunits">document units</param>
        /// <param name="aunits">document angular units</param>
        /// <returns>returns true if it successfully parse the value and false otherwise.</returns>
        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!IsStarted)
				return false;

            // Input the base class can parse takes precedence; any other input is accepted and the
            // current formatted text becomes the value, so a started action always reports
            // success.
            if (base.Parse(value, user2world, lunits, aunits))
            {
                mIsParsed = true; return true;
            }

            mUserValue = this.CalculateTextstring();
            mIsParsed = true;
            return true;
        }

		/// <summary>
		/// If true then accepting from command keyboard keys are blocked else the command receive the keyboard events.
		/// </summary>
        public override bool SendKeyEvents
        {
            get
            {
                return false;
            }
        }

		/// <summary>
		/// If false then on space or enter key the menu is re-visualized.
		/// </summary>
        public override bool KeepFocus
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Called when the command are ending.
		/// </summary>
        protected override void End()
        {
            // The formatted string is captured before base.End so Value returns the final text;
            // the layout's graphics are then refreshed.
            this.mUserValue = this.CalculateTextstring();
            base.End();
            mLayout.RefreshGraphicsControl(null);
        }

		/// <summary>
		///The value that the command need to parse.
		/// </summary>
        public override object Value
        {
            get
            {
                // Holds whatever End or Parse last stored.
                return mUserValue;
            }
        }

		/// <summary>
		/// Specify if the command need to wait for user input at the end of command.
		/// </summary>
        public override bool UserWaiting
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Specify if the current action is a typical point action that waits a four byte data.
		/// </summary>
        public override bool WaitingPoint
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// A mouse clicked.
        /// </summary>
        /// <param name="e">event arguments</param>
        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            // Right button finishes the action; left button moves the cursor to the click and
            // redraws.
            if (e.Button == MouseButtons.Right)
                this.FinishAction(this);
            if (e.Button == MouseButtons.Left)
            {
                this.CalculatePositionFromMousePoint(e.X, e.Y);
                this.DrawString(this.Render);
            }
        }
		/// <summary>
		///Called when the screen is repaint.
		/// </summary>
        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (!IsStarted)
				return;

            // Redraws the text and cursor after the base paint, so they stay visible across screen
            // repaints.
            base.ScreenPaint(render);
            DrawString(render);
        }
		/// <summary>
		///A character typed.
		/// </summary>
		/// <param name="e">keyboard event information</param>
		public override void KeyPress(KeyPressEventArgs e)
		{
			base.KeyPress (e);
            // Every typed character, including carriage return and backspace, goes through
            // EvaluateKeyChar.
            this.EvaluateKeyChar(e.KeyChar);
		}
    }
}
