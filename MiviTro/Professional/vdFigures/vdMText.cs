/*
 * Lays out and draws a paragraph text figure. SplitLines reads TextString into lines, applying the
 * color and height codes, and Wrap breaks those lines at BoxWidth. CalculateEntities turns each
 * line into vdText pieces, one for each run of one color and height, and stores them in mLines,
 * with a map back to the text positions in mLineMap. The lines sit in the mtext's own coordinates
 * below the origin, and ECSMatrix places them in the world for drawing, bounding boxes and
 * exploding. The layout is built lazily: CalculateEntities(true) builds only while mLines is
 * empty, and Update empties it unless mbreakUpdateWhileMoving is still counting down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A paragraph text: TextString holds lines separated by \P (with the \C, \H, \L ... format codes), wrapped at BoxWidth
    /// and drawn as one vdText per line below InsertionPoint.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("6A1C3E85-2B7D-4F49-9C1E-5D3B7A9F1E62"), ComDefaultInterface(typeof(IvdMText))]
    public class vdMText : vdFigure, IvdMText, IAlignToView
    {
        /// <summary>How the distance between lines is measured: at least LineSpacingFactor times the normal distance, or exactly that.</summary>
        public enum LineSpaceFlag
        {
            AtLeast = 1,
            Exactly = 2,
        }

        /// <summary>
        /// The raw text, including the format codes; it is read through the TextString getter,
        /// which replaces null with an empty string.
        /// </summary>
        string mTextString = "";
        gPoint mInsertionPoint = new gPoint();
        /// <summary>
        /// May be null; GrStyle then falls back to the default resource style and TextWidth to a
        /// width factor of 1.
        /// </summary>
        vdTextstyle mStyle;
        /// <summary>
        /// The base height of the text; \H codes change it inside groups, and PartWidth scales each
        /// run against it.
        /// </summary>
        double mHeight = 1.0;
        /// <summary>
        /// SplitLines skips wrapping for any value of 0 or below, not only for exactly 0.
        /// </summary>
        double mBoxWidth;
        double mRotation;
        double mThickness;
        /// <summary>
        /// LineDistance reads any value of 0 or below as 1.
        /// </summary>
        double mLineSpacingFactor = 1.0;
        LineSpaceFlag mLineSpaceStyle = LineSpaceFlag.AtLeast;
        VdConstHorJust mHorJustify = VdConstHorJust.VdTextHorLeft;
        VdConstVerJust mVerJustify = VdConstVerJust.VdTextVerTop;
        VdConstTextstyleFlag mFlag = VdConstTextstyleFlag.LEFTTORIGHT;
        Vector mExtrusionVector = new Vector();
        bool mAlignToView;
        int mAlignToViewSize;
        bool mBreakCharacters;
        bool mBackGroundMask;
        double mBackGroundMaskOffset;
        vdColor mBackGroundMaskColor;
        bool mBackgroundMaskBorder;
        VdConstLineWeight mBackGroundMaskBorderPenWidth = VdConstLineWeight.LW_0;
        vdColor mBackGroundMaskBorderColor;

        /// <summary>The laid out lines: the vdText pieces of each line, in the mtext's own coordinates (see ECSMatrix).</summary>
        internal vdArray<vdEntities> mLines = new vdArray<vdEntities>();
        /// <summary>While above 0 the lines are not laid out again on Update (a copy being dragged by its grips); each Update counts it down.</summary>
        internal int mbreakUpdateWhileMoving;
        /// <summary>For each laid out line the index in TextString of each of its shown characters.</summary>
        List<List<int>> mLineMap = new List<List<int>>();

        /// <summary>
        /// Leaves the mtext without a document, so mStyle stays null and the defaults come from the
        /// field initializers.
        /// </summary>
        public vdMText() { }
        public vdMText(vdDocument document)
            : this()
        {
            // The document is attached before setDocumentDefaults so that the active style,
            // thickness and line spacing can be read from it.
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }
        public vdMText(vdDocument document, string text, gPoint insertionPoint, double height)
            : this(document)
        {
            // These are set after the document defaults, so the given height overrides the height
            // taken from the style.
            TextString = text;
            InsertionPoint = insertionPoint;
            Height = height;
        }


        #region properties
        public string TextString
        {
            // A null left in the field, for instance by deserialization, is replaced here, so the
            // layout code always works on a string.
            get { if (mTextString == null) mTextString = ""; return mTextString; }
            // An equal value returns before Set is called, so nothing is recorded as changed.
            set { if (TextString.Equals(value)) return; Set(ref mTextString, value, "TextString"); }
        }
        public gPoint InsertionPoint
        {
            get { return mInsertionPoint; }
            // A copy of the point is stored, so later changes to the caller's point do not move
            // the mtext.
            set { Set(ref mInsertionPoint, new gPoint(value), "InsertionPoint"); }
        }
        [TypeConverter(typeof(TextstyleTypeConverter))]
        public vdTextstyle Style
        {
            get { return mStyle; }
            set { Set(ref mStyle, value, "Style"); }
        }
        public double Height
        {
            get { return mHeight; }
            set { Set(ref mHeight, value, "Height"); }
        }
        /// <summary>The width lines are wrapped at; 0 breaks lines only at \P.</summary>
        public double BoxWidth
        {
            get { return mBoxWidth; }
            set { Set(ref mBoxWidth, value, "BoxWidth"); }
        }
        /// <summary>Rotation in radians about InsertionPoint.</summary>
        public double Rotation
        {
            get { return mRotation; }
            set { Set(ref mRotation, value, "Rotation"); }
        }
        public double Thickness
        {
            get { return mThickness; }
            set { Set(ref mThickness, value, "Thickness"); }
        }
        public double LineSpacingFactor
        {
            get { return mLineSpacingFactor; }
            set { Set(ref mLineSpacingFactor, value, "LineSpacingFactor"); }
        }
        public LineSpaceFlag LineSpaceStyle
        {
            get { return mLineSpaceStyle; }
            set { Set(ref mLineSpaceStyle, value, "LineSpaceStyle"); }
        }
        public VdConstHorJust HorJustify
        {
            get { return mHorJustify; }
            set { Set(ref mHorJustify, value, "HorJustify"); }
        }
        public VdConstVerJust VerJustify
        {
            get { return mVerJustify; }
            set { Set(ref mVerJustify, value, "VerJustify"); }
        }
        public VdConstTextstyleFlag Flag
        {
            get { return mFlag; }
            set { Set(ref mFlag, value, "Flag"); }
        }
        public Vector ExtrusionVector
        {
            get { if (mExtrusionVector == null) mExtrusionVector = new Vector(); return mExtrusionVector; }
            // A copy is stored for the same reason as InsertionPoint; the getter creates a default
            // vector when the field is null.
            set { Set(ref mExtrusionVector, new Vector(value), "ExtrusionVector"); }
        }
        public bool AlignToView
        {
            get { return mAlignToView; }
            set { Set(ref mAlignToView, value, "AlignToView"); }
        }
        public int AlignToViewSize
        {
            get { return mAlignToViewSize; }
            set { Set(ref mAlignToViewSize, value, "AlignToViewSize"); }
        }
        /// <summary>Wrapping may break inside a word when the word alone is wider than BoxWidth.</summary>
        public bool BreakCharacters
        {
            get { return mBreakCharacters; }
            set { Set(ref mBreakCharacters, value, "BreakCharacters"); }
        }
        public bool BackGroundMask
        {
            get { return mBackGroundMask; }
            set { Set(ref mBackGroundMask, value, "BackGroundMask"); }
        }
        public double BackGroundMaskOffset
        {
            get { return mBackGroundMaskOffset; }
            set { Set(ref mBackGroundMaskOffset, value, "BackGroundMaskOffset"); }
        }
        public vdColor BackGroundMaskColor
        {
            // Created on first read with the background color type, so a mask color that was never
            // set reads as the background.
            get { if (mBackGroundMaskColor == null) mBackGroundMaskColor = new vdColor(vdColor.ColorType.Background); return mBackGroundMaskColor; }
            set { Set(ref mBackGroundMaskColor, value, "BackGroundMaskColor"); }
        }
        public bool BackgroundMaskBorder
        {
            get { return mBackgroundMaskBorder; }
            set { Set(ref mBackgroundMaskBorder, value, "BackgroundMaskBorder"); }
        }
        public VdConstLineWeight BackGroundMaskBorderPenWidth
        {
            get { return mBackGroundMaskBorderPenWidth; }
            set { Set(ref mBackGroundMaskBorderPenWidth, value, "BackGroundMaskBorderPenWidth"); }
        }
        public vdColor BackGroundMaskBorderColor
        {
            // Created on first read as ByBlock, so the border follows the mtext's own color until
            // it is set.
            get { if (mBackGroundMaskBorderColor == null) mBackGroundMaskBorderColor = new vdColor(vdColor.ColorType.ByBlock); return mBackGroundMaskBorderColor; }
            set { Set(ref mBackGroundMaskBorderColor, value, "BackGroundMaskBorderColor"); }
        }
        #endregion

        #region layout
        /// <summary>
        /// The rendering style that is measured; with no text style, the default resource is used.
        /// </summary>
        grTextStyle GrStyle { get { return (mStyle != null) ? mStyle.GrTextStyle : grTextStyle.GetDefaultRes(); } }

        /// <summary>
        /// Measures in style units after vdText.ConvertCodes, then scales to mHeight. For example,
        /// a box width of 6 with an Ascent of 2, a height of 2.5 and no width factor gives 6 * 2.5
        /// / 2 = 7.5. A width factor of 0 counts as 1.
        /// </summary>
        double TextWidth(string str)
        {
            if (string.IsNullOrEmpty(str)) return 0.0;
            Box box = GrStyle.GetBaseTextBox(vdText.ConvertCodes(str), null);
            double wf = (mStyle != null && mStyle.WidthFactor != 0.0) ? mStyle.WidthFactor : 1.0;
            return box.IsEmpty ? 0.0 : box.Width * mHeight / GrStyle.Ascent * wf;
        }
        /// <summary>The distance from one baseline to the next.</summary>
        double LineDistance
        {
            // The normal distance is 5/3 of the height. For example, a height of 1 with a factor
            // of 1.5 gives 1 * 5/3 * 1.5 = 2.5. A factor of 0 or below counts as 1.
            get { return mHeight * 5.0 / 3.0 * (mLineSpacingFactor > 0.0 ? mLineSpacingFactor : 1.0); }
        }
        /// <summary>A laid out line: its shown characters, for each the index in TextString (and last the end of the line), its color index (-1 for the mtext's color) and height.</summary>
        class Line
        {
            public System.Text.StringBuilder Text = new System.Text.StringBuilder();
            public List<int> Map = new List<int>();
            public List<int> Colors = new List<int>();
            public List<double> Heights = new List<double>();
            public void Add(char c, int index, int color, double height) { Text.Append(c); Map.Add(index); Colors.Add(color); Heights.Add(height); }
            /// <summary>
            /// Cuts the characters start to end (exclusive). Map keeps one entry more, the index at
            /// end, so the part still knows where it stops in TextString. Part(3, 7) gives 4
            /// characters and 5 map entries.
            /// </summary>
            public Line Part(int start, int end)
            {
                Line part = new Line();
                part.Text.Append(Text.ToString(start, end - start));
                part.Map.AddRange(Map.GetRange(start, end - start + 1));
                part.Colors.AddRange(Colors.GetRange(start, end - start));
                part.Heights.AddRange(Heights.GetRange(start, end - start));
                return part;
            }
        }
        /// <summary>Splits TextString into its lines at \P, reading the \C (color) and \H (height) codes and dropping the other format codes.</summary>
        List<Line> SplitLines()
        {
            List<Line> lines = new List<Line>();
            Line line = new Line();
            // Each { saves the current color and height, and each } restores them, so codes inside
            // braces apply only to that group. An unmatched } changes nothing.
            Stack<KeyValuePair<int, double>> groups = new Stack<KeyValuePair<int, double>>();
            int color = -1;
            double height = mHeight;
            string s = TextString;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '{') { groups.Push(new KeyValuePair<int, double>(color, height)); continue; }
                if (c == '}') { if (groups.Count > 0) { color = groups.Peek().Key; height = groups.Pop().Value; } continue; }
                if (c == '\r') continue;
                // A real line feed ends a line just as \P does; its index is added as the line's
                // end marker, which Text does not get.
                if (c == '\n') { line.Map.Add(i); lines.Add(line); line = new Line(); continue; }
                if (c == '\\' && i + 1 < s.Length)
                {
                    char code = s[i + 1];
                    // The index of the backslash marks the end of the line, and i++ skips the P.
                    if (code == 'P') { line.Map.Add(i); lines.Add(line); line = new Line(); i++; continue; }
                    // An escaped backslash or brace is shown as the literal character and mapped
                    // to its own index, i + 1.
                    if (code == '\\' || code == '{' || code == '}') { line.Add(code, i + 1, color, height); i++; continue; }
                    // \~ is shown as a plain space.
                    if (code == '~') { line.Add(' ', i + 1, color, height); i++; continue; }
                    // Codes of two characters without an argument are skipped without effect on
                    // the layout.
                    if ("LlOoKkN".IndexOf(code) >= 0) { i++; continue; }
                    // Codes that carry an argument up to the next ';'. Only C, H and S change the
                    // layout; the others are skipped together with their argument.
                    if ("CcHhFfQqWwTtAapS".IndexOf(code) >= 0)
                    {
                        // The search starts after the code letter, so a ';' found by it is always
                        // beyond i, and end > i means that one was found.
                        int end = s.IndexOf(';', i + 2);
                        string arg = (end > i) ? s.Substring(i + 2, end - i - 2) : "";
                        double v;
                        // For example, \C1; sets color index 1, while \C0; and \C256; go back to
                        // -1, which means the mtext's own color. Text that does not parse leaves
                        // the color as it was.
                        if (code == 'C' || code == 'c') { int ci; if (int.TryParse(arg, out ci)) color = (ci == 256 || ci == 0) ? -1 : ci; }
                        else if (code == 'H' || code == 'h')
                        {
                            // A trailing x makes the height relative. With a current height of
                            // 2.5, \H2x; gives 5 and \H0.5; gives 0.5. Values of 0 or below, or
                            // values that do not parse, are ignored.
                            bool relative = arg.EndsWith("x") || arg.EndsWith("X");
                            if (double.TryParse(relative ? arg.Substring(0, arg.Length - 1) : arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) && v > 0.0)
                                height = relative ? height * v : v;
                        }
                        else if (code == 'S' && end > i)
                            for (int k = i + 2; k < end; k++) line.Add(s[k] == '^' || s[k] == '#' ? '/' : s[k], k, color, height);
                        // Without a closing ';', the rest of the string is taken as the argument
                        // and nothing after it is shown.
                        i = (end < 0) ? s.Length : end;
                        continue;
                    }
                }
                line.Add(c, i, color, height);
            }
            // The last line ends at the text length. Even empty text therefore gives one line,
            // with Map holding only that end marker.
            line.Map.Add(s.Length);
            lines.Add(line);
            if (mBoxWidth <= 0.0) return lines;
            List<Line> wrapped = new List<Line>();
            foreach (Line l in lines) Wrap(l, wrapped);
            return wrapped;
        }
        /// <summary>The width of the characters start to end (exclusive) of line.</summary>
        double PartWidth(Line line, int start, int end)
        {
            // Measures the runs of equal height one at a time. TextWidth measures at mHeight, so
            // each run is scaled by its own height; with mHeight 2.5, a run at height 5 counts
            // twice as wide.
            double w = 0.0;
            string text = line.Text.ToString();
            for (int i = start; i < end; )
            {
                int j = i;
                while (j < end && line.Heights[j] == line.Heights[i]) j++;
                w += TextWidth(text.Substring(i, j - i)) * line.Heights[i] / mHeight;
                i = j;
            }
            return w;
        }
        /// <summary>Breaks one line at the spaces (or inside a word with BreakCharacters) so no part is wider than BoxWidth.</summary>
        void Wrap(Line line, List<Line> output)
        {
            // Cuts parts off the front for as long as the rest is wider than BoxWidth; whatever
            // remains becomes the last part.
            string text = line.Text.ToString();
            int start = 0;
            while (start < text.Length && PartWidth(line, start, text.Length) > mBoxWidth)
            {
                int end = start, lastSpace = -1;
                // end grows while the characters start to end still fit, remembering the last
                // space seen. On exit, end is the first character that does not fit.
                while (end < text.Length && PartWidth(line, start, end + 1) <= mBoxWidth)
                {
                    if (text[end] == ' ') lastSpace = end;
                    end++;
                }
                // Cuts after the last space that lies beyond start. For example, if "hello wor"
                // fits, the cut is at 6 and "hello " becomes a line. With no such space,
                // BreakCharacters cuts where the fit ends, taking at least one character. Without
                // it, the cut is after the next space.
                int cut = (lastSpace > start) ? lastSpace + 1 : (mBreakCharacters || end == start ? Math.Max(end, start + 1) : text.IndexOf(' ', start) + 1);
                // With no space later in the line, IndexOf gives -1 and cut becomes 0, which is
                // not past start. The loop then stops, and the rest is kept as one line, even if
                // it is wider than BoxWidth.
                if (cut <= start) break;
                output.Add(line.Part(start, cut));
                start = cut;
            }
            output.Add(line.Part(start, text.Length));
        }
        public void CalculateEntities()
        {
            // Builds only when there is no layout yet; this is the form the drawing and geometry
            // members call.
            CalculateEntities(true);
        }
        /// <summary>Lays out the lines (mLines, one vdText for each run of one color and height) again; with onlyIfEmpty false they are made even when they already exist.</summary>
        public void CalculateEntities(bool onlyIfEmpty)
        {
            // With onlyIfEmpty true, the existing lines are kept, even if the properties have
            // changed since they were laid out; Update is what clears them.
            if (onlyIfEmpty && mLines.Count > 0) return;
            mLines = new vdArray<vdEntities>();
            mLineMap = new List<List<int>>();
            List<Line> lines = SplitLines();
            // The height of the block, from the top of the first line to the last baseline. For
            // example, 3 lines at height 1 and factor 1 give 1 + 2 * 5/3 ≈ 4.333.
            double total = mHeight + (lines.Count - 1) * LineDistance;
            double dy = 0.0;
            if (mVerJustify == VdConstVerJust.VdTextVerCen) dy = total / 2.0;
            else if (mVerJustify == VdConstVerJust.VdTextVerBottom) dy = total;
            for (int i = 0; i < lines.Count; i++)
            {
                Line line = lines[i];
                string text = line.Text.ToString();
                // Baselines go down from the origin. With the 3 lines above and a centered
                // vertical justification, dy ≈ 2.167, so the baselines lie at about 1.167, -0.5
                // and -2.167.
                double w = PartWidth(line, 0, text.Length), x = 0.0, y = dy - mHeight - i * LineDistance;
                // Center and right justification shift the line left by half or all of its width,
                // so the insertion point sits at the middle or at the right end.
                if (mHorJustify == VdConstHorJust.VdTextHorCenter) x = -w / 2.0;
                else if (mHorJustify == VdConstHorJust.VdTextHorRight) x = -w;
                vdEntities pieces = new vdEntities();
                pieces.SetUnRegisterDocument(Document);
                int start = 0;
                // The do-while runs at least once, so an empty line still gets one empty vdText at
                // mHeight. Every line therefore has a first piece whose insertion point
                // GetLineStartPoint can read.
                do
                {
                    int end = start;
                    while (end < text.Length && line.Colors[end] == line.Colors[start] && line.Heights[end] == line.Heights[start]) end++;
                    vdText txt = new vdText();
                    txt.SetUnRegisterDocument(Document);
                    txt.setDocumentDefaults();
                    // ByBlock makes a piece take the mtext's color unless a \C code gave the run
                    // an index.
                    txt.PenColor = new vdColor(vdColor.ColorType.ByBlock);
                    if (start < text.Length && line.Colors[start] >= 0) txt.PenColor.ColorIndex = (short)line.Colors[start];
                    txt.LineWeight = VdConstLineWeight.LW_BYBLOCK;
                    txt.Style = mStyle;
                    txt.WidthFactor = 0.0; // the style's, as TextWidth lays the runs out
                    txt.Height = (start < text.Length) ? line.Heights[start] : mHeight;
                    txt.Thickness = mThickness;
                    txt.Flag = mFlag;
                    txt.TextString = text.Substring(start, end - start);
                    txt.InsertionPoint = new gPoint(x, y, 0.0);
                    pieces.AddItem(txt);
                    // The next run starts where this one ends, measured with the same PartWidth
                    // used for the justification.
                    x += PartWidth(line, start, end);
                    start = end;
                } while (start < text.Length);
                mLines.AddItem(pieces);
                // mLineMap stays index-aligned with mLines, so FindRealPosition can map a laid out
                // line back to the text.
                mLineMap.Add(line.Map);
            }
        }
        /// <summary>The left end of the baseline of line lineIndex (0-based) in the mtext's own coordinates; null when there is no such line.</summary>
        public gPoint GetLineStartPoint(int lineIndex)
        {
            CalculateEntities(true);
            // With the layout built, this is null only for an index outside the lines.
            if (lineIndex < 0 || lineIndex >= mLines.Count || mLines[lineIndex].Count == 0) return null;
            return new gPoint((mLines[lineIndex][0] as vdText).InsertionPoint);
        }
        /// <summary>The index in TextString of the character shown at position charPosition of line lineNumber (1-based); past the end of a line, the index after its last character.</summary>
        public int FindRealPosition(int lineNumber, int charPosition)
        {
            CalculateEntities(true);
            // Line numbers outside the layout give the end of the text.
            if (lineNumber < 1 || lineNumber > mLineMap.Count) return TextString.Length;
            List<int> map = mLineMap[lineNumber - 1];
            if (charPosition < 0) charPosition = 0;
            // Positions below 0 are read as 0, and positions past the end give the line's last map
            // entry. That entry is the index of its \P or line feed, or the text length for the
            // last line.
            return map[Math.Min(charPosition, map.Count - 1)];
        }
        /// <summary>text without (remove true) or with its color codes \C and \c.</summary>
        public static string FIxColorDigits(string text, bool remove)
        {
            // With remove false, the text is returned unchanged.
            if (!remove || string.IsNullOrEmpty(text)) return text;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // Skips from the backslash to the ';' of a \C or \c code. If there is no ';', the
                // backslash is kept, and the following letter is copied on the next pass.
                if (text[i] == '\\' && i + 1 < text.Length && (text[i + 1] == 'C' || text[i + 1] == 'c'))
                {
                    int end = text.IndexOf(';', i);
                    if (end > 0) { i = end; continue; }
                }
                else if (text[i] == '\\' && i + 1 < text.Length) { sb.Append(text[i]).Append(text[i + 1]); i++; continue; }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }
        /// <summary>The text as rich text: the lines as RTF paragraphs.</summary>
        public string contentsRTF()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("{\\rtf1\\ansi ");
            foreach (Line line in SplitLines())
            {
                foreach (char c in vdText.ConvertCodes(line.Text.ToString()))
                {
                    if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                    else if (c > 127) sb.Append("\\u").Append((int)c).Append('?');
                    else sb.Append(c);
                }
                // Each laid out line, wrapped ones included, becomes one paragraph.
                sb.Append("\\par ");
            }
            return sb.Append('}').ToString();
        }
        /// <summary>Sets TextString from rich text, one \P line per paragraph.</summary>
        public void setContentsRTF(string text)
        {
            // The WinForms RichTextBox parses the RTF and gives back the plain text; it is
            // disposed when the text has been read.
            using (System.Windows.Forms.RichTextBox box = new System.Windows.Forms.RichTextBox())
            {
                box.Rtf = text;
                // Backslashes are doubled first, so that SplitLines reads them back as literal
                // backslashes. Line breaks then become \P codes; doing it the other way round
                // would double the backslash of each \P.
                TextString = box.Text.Replace("\\", "\\\\").Replace("\r\n", "\\P").Replace("\n", "\\P");
            }
        }
        #endregion

        #region geometry
        /// <summary>From the mtext's own coordinates (lines below the origin) to the world.</summary>
        public override Matrix ECSMatrix
        {
            get
            {
                // The order matters: the text is rotated in its own plane first, then that plane
                // is turned to the extrusion direction, then moved to the insertion point.
                Matrix m = new Matrix();
                m.RotateZMatrix(mRotation);
                m.ApplyECS2WCS(ExtrusionVector);
                m.TranslateMatrix(mInsertionPoint);
                return m;
            }
        }
        /// <summary>The box of the laid out lines in the mtext's own coordinates.</summary>
        public Box TextBox
        {
            get
            {
                CalculateEntities(true);
                Box box = new Box();
                foreach (vdEntities line in mLines)
                    foreach (vdFigure fig in line) box.AddBox(fig.BoundingBox);
                // Text with nothing to measure still gets a box, a single point at the origin, so
                // the insertion point is covered.
                if (box.IsEmpty) box.AddPoint(new gPoint());
                return box;
            }
        }
        public override Box BoundingBox
        {
            get
            {
                Box ret = new Box();
                // The corners are transformed to the world before the box is made, so rotated text
                // gets the world box of its rotated corners.
                gPoints pts = TextBox.GetPoints();
                ECSMatrix.Transform(pts);
                ret.AddPoints(pts);
                return ret;
            }
        }
        public vdPolyline GetBackgroundBorderPolyline()
        {
            // A copy of the text box is widened by BackGroundMaskOffset through AddWidth and
            // turned into a closed polyline in the mtext's own coordinates; Transformby then
            // places it like the text.
            Box box = new Box(TextBox);
            box.AddWidth(BackGroundMaskOffset);
            vdPolyline pl = new vdPolyline();
            pl.SetUnRegisterDocument(Document);
            pl.setDocumentDefaults();
            pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
            pl.VertexList.AddRange(box.TogPoints());
            pl.Transformby(ECSMatrix);
            pl.PenColor = BackGroundMaskBorderColor;
            pl.LineWeight = BackGroundMaskBorderPenWidth;
            return pl;
        }
        public override gPoints GetGripPoints()
        {
            gPoints pts = new gPoints();
            // The insertion point is the only grip, so grip index 0 moves the whole text.
            pts.Add(new gPoint(mInsertionPoint));
            return pts;
        }
        /// <summary>INS snaps to the insertion point.</summary>
        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // Only the insertion point is offered as a snap point, through InsertionOsnap with the
            // given mode.
            return InsertionOsnap(object2viewcs, mode, mInsertionPoint, osnaps);
        }
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            // Any non-empty index list moves the insertion point by the delta, because there is
            // one grip.
            if (Indexes == null || Indexes.Count == 0) return;
            InsertionPoint = new gPoint(mInsertionPoint.x + dx, mInsertionPoint.y + dy, mInsertionPoint.z + dz);
        }
        /// <summary>True when moving the given grips moves the whole mtext (its only grip is the insertion point).</summary>
        internal bool isMoveGripTransformBy(Int32Array indexes)
        {
            return indexes != null && indexes.Count > 0;
        }
        public override void Transformby(Matrix mat)
        {
            gPoint ins = new gPoint(mInsertionPoint);
            double rot = mRotation, xs, ys;
            Vector ext = new Vector(ExtrusionVector);
            // vdText.TransformPlacement gives the new insertion point, rotation and extrusion
            // together with the x and y scale the matrix applies.
            vdText.TransformPlacement(mat, ref ins, ref rot, ref ext, out xs, out ys);
            InsertionPoint = ins;
            Rotation = rot;
            ExtrusionVector = ext;
            // The height and the box width are scaled only when the y scale is neither 0 nor 1.
            // For example, a uniform scale of 2 turns a height of 2.5 into 5 and a BoxWidth of 10
            // into 20.
            if (ys != 0.0 && !Globals.AreEqual(ys, 1.0, Globals.DefaultLinearEquality))
            {
                Height = mHeight * ys;
                BoxWidth = mBoxWidth * xs;
            }
            base.Transformby(mat);
        }
        public override vdEntities Explode()
        {
            // Each piece is cloned, given the mtext's pen color and layer, and moved from the
            // mtext's own coordinates to the world. The colors of \C runs are replaced by the
            // mtext's color in this step.
            CalculateEntities(true);
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(Document);
            Matrix m = ECSMatrix;
            foreach (vdEntities line in mLines)
                foreach (vdFigure fig in line)
                {
                    vdText txt = fig.Clone(Document) as vdText;
                    if (txt == null) continue;
                    txt.PenColor = (vdColor)PenColor.Clone();
                    txt.Layer = Layer;
                    txt.Transformby(m);
                    ents.AddItem(txt);
                }
            return ents;
        }
        #endregion

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            // The lock keeps the layout from being rebuilt by another thread while it is drawn.
            lock (this)
            {
                // When ListStart returns true, the status is returned right away and the pieces
                // are not drawn.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus res = base.Draw(render);
                if (res == vdRender.DrawStatus.Successed)
                {
                    bool aligned = false;
                    // The align-to-view transform is pushed before ECSMatrix and popped after it,
                    // so the pushes and pops nest.
                    if (mAlignToView) { render.PushAlignToView(vdRender.MatrixPushFlag.AlignToView, mInsertionPoint, ExtrusionVector, mAlignToViewSize, mHeight, mRotation); aligned = true; }
                    CalculateEntities(true);
                    render.PushMatrix(ECSMatrix);
                    foreach (vdEntities line in mLines)
                        foreach (vdFigure fig in line)
                            if (fig.Draw(render) == vdRender.DrawStatus.Break) break;
                    render.PopMatrix();
                    if (aligned) render.PopAlignToView();
                    res = render.StatusDraw;
                }
                AfterDraw(render);
                if (ListEnd(render)) res = render.StatusDraw;
                return res;
            }
        }
        public override void Update()
        {
            // While a dragged copy counts down, the existing layout is kept, and only the base
            // update runs.
            if (mbreakUpdateWhileMoving > 0) { mbreakUpdateWhileMoving--; base.Update(); return; }
            // Clearing the layout makes the next CalculateEntities(true) lay the text out again
            // from the current properties.
            mLines = new vdArray<vdEntities>();
            mLineMap = new List<List<int>>();
            base.Update();
        }

        #region vdPrimary overrides
        internal override bool InternalsetDocumentDefaults()
        {
            if (!base.InternalsetDocumentDefaults()) return false;
            // Uses the active text style, or the Standard style when none is active. A style with
            // a fixed height sets the text height.
            mStyle = Document.ActiveTextStyle;
            if (mStyle == null) mStyle = Document.TextStyles.Standard;
            if (mStyle != null && mStyle.Height != 0.0) mHeight = mStyle.Height;
            mThickness = Document.ActiveThickness;
            mLineSpacingFactor = Document.ActiveMTextLineSpacingFactor;
            return true;
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // A style that belongs to another document is replaced by a copy inserted into this
            // document's text styles, so the mtext never refers to a foreign table.
            if (mStyle != null && Document != null && mStyle.Document != Document) mStyle = Document.TextStyles.InsertCopyOf(mStyle);
            return true;
        }
        public override void InitializeProperties()
        {
            // Resets the listed fields to the same values as the field initializers before the
            // base reset runs.
            mTextString = "";
            mInsertionPoint = new gPoint();
            mHeight = 1.0;
            mBoxWidth = 0.0;
            mRotation = 0.0;
            mThickness = 0.0;
            mLineSpacingFactor = 1.0;
            mLineSpaceStyle = LineSpaceFlag.AtLeast;
            mHorJustify = VdConstHorJust.VdTextHorLeft;
            mVerJustify = VdConstVerJust.VdTextVerTop;
            mFlag = VdConstTextstyleFlag.LEFTTORIGHT;
            mExtrusionVector = new Vector();
            mAlignToView = false;
            mAlignToViewSize = 0;
            mBackGroundMask = false;
            mBackGroundMaskOffset = 0.0;
            mBackgroundMaskBorder = false;
            base.InitializeProperties();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Matching an object with itself does nothing.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdMText from = _from as vdMText;
            if (from == null) return;
            TextString = from.TextString;
            InsertionPoint = from.InsertionPoint;
            // As in SetDocument, a style from another document is copied into thisdocument's text
            // styles rather than shared.
            Style = (thisdocument != null && from.Style != null && from.Style.Document != thisdocument) ? thisdocument.TextStyles.InsertCopyOf(from.Style) : from.Style;
            Height = from.Height;
            BoxWidth = from.BoxWidth;
            Rotation = from.Rotation;
            Thickness = from.Thickness;
            LineSpacingFactor = from.LineSpacingFactor;
            LineSpaceStyle = from.LineSpaceStyle;
            HorJustify = from.HorJustify;
            VerJustify = from.VerJustify;
            Flag = from.Flag;
            ExtrusionVector = from.ExtrusionVector;
            AlignToView = from.AlignToView;
            AlignToViewSize = from.AlignToViewSize;
            BreakCharacters = from.BreakCharacters;
            BackGroundMask = from.BackGroundMask;
            BackGroundMaskOffset = from.BackGroundMaskOffset;
            BackgroundMaskBorder = from.BackgroundMaskBorder;
            BackGroundMaskBorderPenWidth = from.BackGroundMaskBorderPenWidth;
            // The colors are cloned only when the source has set them, so the lazy defaults are
            // not created on the source, and the copies are not shared.
            if (from.mBackGroundMaskColor != null) BackGroundMaskColor = (vdColor)from.mBackGroundMaskColor.Clone();
            if (from.mBackGroundMaskBorderColor != null) BackGroundMaskBorderColor = (vdColor)from.mBackGroundMaskBorderColor.Clone();
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // The style is reported as a dependency only when the search has not already found the
            // object and the mtext is not deleted.
            if (args.IsObjectFound || Deleted) return;
            args.AddItem(mStyle);
        }
        public override string ToString()
        {
            return GlobalizedDictionary.Dictionary[GetType().Name];
        }
        public override int GetCompareHash()
        {
            // Combines the base hash with the text, the insertion point and the height, using the
            // multiplier 23; the other properties do not change the hash.
            int hash = base.GetCompareHash();
            hash = hash * 23 + TextString.GetHashCode();
            hash = hash * 23 + mInsertionPoint.GetHashCode();
            hash = hash * 23 + mHeight.GetHashCode();
            return hash;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The first eight fields are always written; the rest are written only when they
            // differ from their defaults, and DeSerialize keeps the initial value for any field
            // that is missing.
            serializer.Serialize(mTextString, "TextString");
            serializer.Serialize(mInsertionPoint, "InsertionPoint");
            serializer.Serialize(mStyle, "Style");
            serializer.Serialize(mHeight, "Height");
            serializer.Serialize(mBoxWidth, "BoxWidth");
            serializer.Serialize(mRotation, "Rotation");
            serializer.Serialize(mHorJustify, "HorJustify");
            serializer.Serialize(mVerJustify, "VerJustify");
            if (mThickness != 0.0) serializer.Serialize(mThickness, "Thickness");
            if (mLineSpacingFactor != 1.0) serializer.Serialize(mLineSpacingFactor, "LineSpacingFactor");
            if (mLineSpaceStyle != LineSpaceFlag.AtLeast) serializer.Serialize(mLineSpaceStyle, "LineSpaceStyle");
            if (mFlag != VdConstTextstyleFlag.LEFTTORIGHT) serializer.Serialize(mFlag, "Flag");
            if (!ExtrusionVector.Is001()) serializer.Serialize(mExtrusionVector, "ExtrusionVector");
            if (mAlignToView) serializer.Serialize(mAlignToView, "AlignToView");
            if (mAlignToViewSize != 0) serializer.Serialize(mAlignToViewSize, "AlignToViewSize");
            if (mBreakCharacters) serializer.Serialize(mBreakCharacters, "BreakCharacters");
            if (mBackGroundMask) serializer.Serialize(mBackGroundMask, "BackGroundMask");
            if (mBackGroundMaskOffset != 0.0) serializer.Serialize(mBackGroundMaskOffset, "BackGroundMaskOffset");
            if (mBackGroundMaskColor != null) serializer.Serialize(mBackGroundMaskColor, "BackGroundMaskColor");
            if (mBackgroundMaskBorder) serializer.Serialize(mBackgroundMaskBorder, "BackgroundMaskBorder");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields the base class reads are handled there first; names not listed here return
            // false to the caller.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "TextString": mTextString = (string)value; break;
                case "InsertionPoint": mInsertionPoint = (gPoint)value; break;
                case "Style": mStyle = (vdTextstyle)value; break;
                case "Height": mHeight = (double)value; break;
                case "BoxWidth": mBoxWidth = (double)value; break;
                case "Rotation": mRotation = (double)value; break;
                case "HorJustify": mHorJustify = (VdConstHorJust)value; break;
                case "VerJustify": mVerJustify = (VdConstVerJust)value; break;
                case "Thickness": mThickness = (double)value; break;
                case "LineSpacingFactor": mLineSpacingFactor = (double)value; break;
                case "LineSpaceStyle": mLineSpaceStyle = (LineSpaceFlag)value; break;
                case "Flag": mFlag = (VdConstTextstyleFlag)value; break;
                case "ExtrusionVector": mExtrusionVector = (Vector)value; break;
                case "AlignToView": mAlignToView = (bool)value; break;
                case "AlignToViewSize": mAlignToViewSize = (int)value; break;
                case "BreakCharacters": mBreakCharacters = (bool)value; break;
                case "BackGroundMask": mBackGroundMask = (bool)value; break;
                case "BackGroundMaskOffset": mBackGroundMaskOffset = (double)value; break;
                case "BackGroundMaskColor": mBackGroundMaskColor = (vdColor)value; break;
                case "BackgroundMaskBorder": mBackgroundMaskBorder = (bool)value; break;
                default: return false;
            }
            return true;
        }
        #endregion
    }
}
