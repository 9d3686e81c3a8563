/*
 * vdText is a single-line text figure: the text's own fields and those taken from its text style
 * are combined into one transform that takes the string's font-unit box to the world. Property
 * setters raise before/after modify events and record history, while Serialize, DeSerialize and
 * MatchProperties in part write the fields directly. Draw chains base.Draw, an optional background
 * mask, the string itself and AfterDraw, all under ECSMatrix. BoundingBox, GetBackgroundPolyline
 * and Transformby reuse TextBox and ECSMatrix, so changes to justification or scaling reach
 * drawing, extents and editing together. The two interfaces expose this state to COM hosts.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.ComponentModel;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCommandLine;

namespace MiviTro.Professional.vdFigures
{
    #region IvdText Interface

    /// <summary>
    /// The Guid and the member order form the COM contract, so reordering or inserting members
    /// breaks hosts bound to the old layout.
    /// </summary>
    [ComVisible(true), Guid("8AC31D93-1DC9-47AE-8C33-003A043216C7")]
    public interface IvdText : IvdFigure, IvdPrimary, IvdObject, IvdBaseObject, IBaseObject
    {
        gPoint AlignmentPoint { get; set; }
        bool Bold { get; set; }
        /// <summary>
        /// Returns a new extra object each call, with the style's extra values and the text's
        /// effective Bold and TextLine, ready to pass to text drawing or measuring.
        /// </summary>
        grTextStyleExtra CreateExtra();
        VdConstTextstyleFlag Flag { get; set; }
        string GetDisplayString();
        double Height { get; set; }
        VdConstHorJust HorJustify { get; set; }
        gPoint InsertionPoint { get; set; }
        bool IsUnderline();
        double ObliqueAngle { get; set; }
        double Rotation { get; set; }
        vdTextstyle Style { get; set; }
        Box TextBox { get; }
        grTextStyleExtra.TextLineFlags TextLine { get; set; }
        string TextString { get; set; }
        double Thickness { get; set; }
        VdConstVerJust VerJustify { get; set; }
        double WidthFactor { get; set; }
        Vector ExtrusionVector { get; set; }
        /// <summary>
        /// Writing this directly picks which of Bold, ObliqueAngle and TextLine the text's own
        /// values decide; the stored values are kept when a flag is cleared.
        /// </summary>
        vdText.ExtraOverideFlags ExtraOveride { get; set; }
        bool BackGroundMask { get; set; }
        double BackGroundMaskOffset { get; set; }
        vdColor BackGroundMaskColor { get; set; }
        /// <summary>
        /// The mask outline and its border outline come from separate methods; IvdTextCommon
        /// exposes only the border one.
        /// </summary>
        vdPolyline GetBackgroundPolyline();
        bool BackgroundMaskBorder { get; set; }
        VdConstLineWeight BackGroundMaskBorderPenWidth { get; set; }
        vdColor BackGroundMaskBorderColor { get; set; }
        /// <summary>
        /// Same outline as GetBackgroundPolyline, with the border color and line weight set on it.
        /// </summary>
        vdPolyline GetBackgroundBorderPolyline();
    }

    #endregion

    /// <summary>
    /// This is a subset of IvdText without bold, oblique, width factor or display string, and here
    /// Flag comes last.
    /// </summary>
    [ComVisible(true), Guid("261F36E9-801A-465F-AEED-025E20E2D8E4")]
    public interface IvdTextCommon
    {
        double Height { get; set; }
        VdConstHorJust HorJustify { get; set; }
        gPoint InsertionPoint { get; set; }
        double Rotation { get; set; }
        vdTextstyle Style { get; set; }
        Box TextBox { get; }
        string TextString { get; set; }
        double Thickness { get; set; }
        VdConstVerJust VerJustify { get; set; }
        Vector ExtrusionVector { get; set; }
        bool BackGroundMask { get; set; }
        double BackGroundMaskOffset { get; set; }
        vdColor BackGroundMaskColor { get; set; }
        bool BackgroundMaskBorder { get; set; }
        VdConstLineWeight BackGroundMaskBorderPenWidth { get; set; }
        vdColor BackGroundMaskBorderColor { get; set; }
        vdPolyline GetBackgroundBorderPolyline();
        /// <summary>
        /// Listed last here, unlike in IvdText; COM layout follows this order, so it must stay.
        /// </summary>
        VdConstTextstyleFlag Flag { get; set; }
    }

    /// <summary>
    /// A single line of text placed at InsertionPoint with its style, height, rotation and justification.
    /// </summary>
    [Guid("E5A35D7F-2E5B-4D39-9A0B-5B5A6F3C8D11"), ClassInterface(ClassInterfaceType.None), ComVisible(true), ComDefaultInterface(typeof(IvdText))]
    public class vdText : vdFigure, IvdText, IvdTextCommon, IAlignToView
    {
        /// <summary>Which of Bold, ObliqueAngle and TextLine the text sets itself instead of taking them from its style.</summary>
        [Flags]
        public enum ExtraOverideFlags
        {
            /// <summary>
            /// With None, Bold, ObliqueAngle and TextLine read from Style; the text's own values
            /// are used for them only when Style is null.
            /// </summary>
            None = 0,
            Bold = 1,
            Oblique = 2,
            /// <summary>
            /// Values are bits, so for example Bold | TextLine is 5 and overrides both while
            /// ObliqueAngle still follows the style.
            /// </summary>
            TextLine = 4,
        }

        /// <summary>
        /// Null is swapped for an empty string by the TextString getter, so readers never see null.
        /// </summary>
        string mTextString = "";
        gPoint mInsertionPoint = new gPoint();
        gPoint mAlignmentPoint = new gPoint();
        /// <summary>
        /// May be null; GrStyle then uses the default resource style, and the Bold, ObliqueAngle
        /// and TextLine getters use the text's own values.
        /// </summary>
        vdTextstyle mStyle;
        double mHeight = 1.0;
        double mRotation;
        /// <summary>
        /// Zero is a "take from style" marker: the WidthFactor getter then returns the style's
        /// factor, or 1.0 with no style or a zero style factor.
        /// </summary>
        double mWidthFactor = 1.0;
        double mThickness;
        /// <summary>
        /// Read only when Style is null or the Oblique override bit is set.
        /// </summary>
        double mObliqueAngle;
        VdConstHorJust mHorJustify = VdConstHorJust.VdTextHorLeft;
        VdConstVerJust mVerJustify = VdConstVerJust.VdTextVerBaseLine;
        VdConstTextstyleFlag mFlag = VdConstTextstyleFlag.LEFTTORIGHT;
        Vector mExtrusionVector = new Vector();
        ExtraOverideFlags mExtraOveride;
        /// <summary>
        /// Holds the text's own Bold and TextLine, used under the same rule as mObliqueAngle.
        /// </summary>
        grTextStyleExtra mExtra = new grTextStyleExtra();
        bool mAlignToView;
        /// <summary>
        /// Passed to the render with the insertion point and height when AlignToView is on.
        /// </summary>
        int mAlignToViewSize;
        bool mBackGroundMask;
        double mBackGroundMaskOffset;
        /// <summary>
        /// Stays null until the getter runs or a value is set or read in; Serialize writes it only
        /// when not null.
        /// </summary>
        vdColor mBackGroundMaskColor;
        bool mBackgroundMaskBorder;
        VdConstLineWeight mBackGroundMaskBorderPenWidth = VdConstLineWeight.LW_0;
        /// <summary>
        /// Created on first read as ByBlock, which makes DrawBackground keep the current pen
        /// instead of pushing one.
        /// </summary>
        vdColor mBackGroundMaskBorderColor;

        /// <summary>
        /// No document is set and no defaults are applied; the field initializers alone decide the
        /// state.
        /// </summary>
        public vdText() { }
        public vdText(vdDocument document)
            : this()
        {
            // The document must be set first, because setDocumentDefaults reads its active text
            // style and thickness.
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }
        public vdText(vdDocument document, string text, gPoint insertionPoint, double height)
            : this(document)
        {
            // These go through the setters, so modify events and history apply, and the given
            // height replaces any height taken from the style.
            TextString = text;
            InsertionPoint = insertionPoint;
            Height = height;
        }
        public vdText(vdDocument document, string text, gPoint insertionPoint, double height, VdConstHorJust horJustify, VdConstVerJust verJustify, vdTextstyle style)
            : this(document, text, insertionPoint, height)
        {
            HorJustify = horJustify;
            VerJustify = verJustify;
            // A null style keeps the document default picked by setDocumentDefaults.
            if (style != null) Style = style;
        }

        #region properties
        [GlobalizedCategory("Text"), ScriptSerialize("", CharacterAnalyzer = true)]
        public virtual string TextString
        {
            get { if (mTextString == null) mTextString = ""; return mTextString; }
            set
            {
                // Compared with the current text through the getter, so setting the same string
                // raises no events and adds no history.
                if (TextString.Equals(value)) return;
                if (!RaiseOnBeforeModify("TextString", value)) return;
                AddHistory("TextString", value);
                // The stored value is what vdfReader.ConvertString returns, not the raw argument,
                // so reading TextString back may differ from what was set.
                mTextString = MiviTro.Professional.Serialize.vdfReader.ConvertString(value);
                RaiseOnAfterModify("TextString");
            }
        }
        /// <summary>
        /// GetDisplayString reads through this member, so a derived class can display a string
        /// other than TextString.
        /// </summary>
        internal virtual string DisplayString
        {
            get { return TextString; }
            set { TextString = value; }
        }
        [GlobalizedCategory("Geometry")]
        public gPoint InsertionPoint
        {
            get { return mInsertionPoint; }
            // No equality test: setting an equal point still raises events and adds history; a
            // copy of the value is stored.
            set { if (!RaiseOnBeforeModify("InsertionPoint", value)) return; AddHistory("InsertionPoint", value); mInsertionPoint = new gPoint(value); RaiseOnAfterModify("InsertionPoint"); }
        }
        [GlobalizedCategory("Geometry")]
        public gPoint AlignmentPoint
        {
            get { return mAlignmentPoint; }
            set { if (!RaiseOnBeforeModify("AlignmentPoint", value)) return; AddHistory("AlignmentPoint", value); mAlignmentPoint = new gPoint(value); RaiseOnAfterModify("AlignmentPoint"); }
        }
        [GlobalizedCategory("Text"), TypeConverter(typeof(TextstyleTypeConverter))]
        public vdTextstyle Style
        {
            get { return mStyle; }
            // Reference comparison: a different vdTextstyle object with equal settings still
            // counts as a change.
            set { if (mStyle == value) return; if (!RaiseOnBeforeModify("Style", value)) return; AddHistory("Style", value); mStyle = value; RaiseOnAfterModify("Style"); }
        }
        [GlobalizedCategory("Text"), ScriptSerialize(1.0)]
        public double Height
        {
            get { return mHeight; }
            set { if (mHeight.Equals(value)) return; if (!RaiseOnBeforeModify("Height", value)) return; AddHistory("Height", value); mHeight = value; RaiseOnAfterModify("Height"); }
        }
        /// <summary>Rotation of the text in radians about InsertionPoint.</summary>
        [GlobalizedCategory("Geometry"), ScriptSerialize(0.0)]
        public double Rotation
        {
            get { return mRotation; }
            set { if (mRotation.Equals(value)) return; if (!RaiseOnBeforeModify("Rotation", value)) return; AddHistory("Rotation", value); mRotation = value; RaiseOnAfterModify("Rotation"); }
        }
        [GlobalizedCategory("Text"), ScriptSerialize(1.0)]
        public double WidthFactor
        {
            // Example: mWidthFactor 0 with a style factor of 0.8 gives 0.8; with no style, or a
            // style factor of 0, it gives 1.0; any non-zero mWidthFactor wins.
            get { return (mWidthFactor == 0.0) ? ((mStyle != null && mStyle.WidthFactor != 0.0) ? mStyle.WidthFactor : 1.0) : mWidthFactor; }
            // Compares the raw field, so setting 0 stores the fallback marker again.
            set { if (mWidthFactor.Equals(value)) return; if (!RaiseOnBeforeModify("WidthFactor", value)) return; AddHistory("WidthFactor", value); mWidthFactor = value; RaiseOnAfterModify("WidthFactor"); }
        }
        [GlobalizedCategory("Geometry"), ScriptSerialize(0.0)]
        public double Thickness
        {
            get { return mThickness; }
            set { if (mThickness.Equals(value)) return; if (!RaiseOnBeforeModify("Thickness", value)) return; AddHistory("Thickness", value); mThickness = value; RaiseOnAfterModify("Thickness"); }
        }
        [GlobalizedCategory("Text"), ScriptSerialize(false)]
        public bool Bold
        {
            // Example: a style with Bold false and no override bit gives false; after Bold = true
            // the bit is set and mExtra.Bold, true, is returned whatever the style later says.
            get { return (mStyle == null || (mExtraOveride & ExtraOverideFlags.Bold) != 0) ? mExtra.Bold : mStyle.Bold; }
            // Compares the effective value first, so setting the value the style already gives
            // sets no override bit.
            set { if (Bold == value) return; if (!RaiseOnBeforeModify("Bold", value)) return; AddHistory("Bold", value); mExtraOveride |= ExtraOverideFlags.Bold; mExtra.Bold = value; RaiseOnAfterModify("Bold"); }
        }
        /// <summary>Oblique angle of the characters in degrees.</summary>
        [GlobalizedCategory("Text"), ScriptSerialize(0.0)]
        public double ObliqueAngle
        {
            get { return (mStyle == null || (mExtraOveride & ExtraOverideFlags.Oblique) != 0) ? mObliqueAngle : mStyle.ObliqueAngle; }
            // Like Bold: a real change sets the Oblique bit so the angle stops following the
            // style.
            set { if (ObliqueAngle == value) return; if (!RaiseOnBeforeModify("ObliqueAngle", value)) return; AddHistory("ObliqueAngle", value); mExtraOveride |= ExtraOverideFlags.Oblique; mObliqueAngle = value; RaiseOnAfterModify("ObliqueAngle"); }
        }
        [GlobalizedCategory("Text")]
        public grTextStyleExtra.TextLineFlags TextLine
        {
            // With a style and no TextLine bit this reads the style's extra, not mExtra.
            get { return (mStyle == null || (mExtraOveride & ExtraOverideFlags.TextLine) != 0) ? mExtra.TextLine : mStyle.Extra.TextLine; }
            set { if (TextLine == value) return; if (!RaiseOnBeforeModify("TextLine", value)) return; AddHistory("TextLine", value); mExtraOveride |= ExtraOverideFlags.TextLine; mExtra.TextLine = value; RaiseOnAfterModify("TextLine"); }
        }
        [Browsable(false)]
        public ExtraOverideFlags ExtraOveride
        {
            get { return mExtraOveride; }
            // Clearing a bit here makes the matching getter follow the style again; the values in
            // mExtra and mObliqueAngle stay for later use.
            set { if (!RaiseOnBeforeModify("ExtraOveride", value)) return; AddHistory("ExtraOveride", value); mExtraOveride = value; RaiseOnAfterModify("ExtraOveride"); }
        }
        [GlobalizedCategory("Text")]
        public VdConstHorJust HorJustify
        {
            get { return mHorJustify; }
            set { if (mHorJustify == value) return; if (!RaiseOnBeforeModify("HorJustify", value)) return; AddHistory("HorJustify", value); mHorJustify = value; RaiseOnAfterModify("HorJustify"); }
        }
        [GlobalizedCategory("Text")]
        public VdConstVerJust VerJustify
        {
            get { return mVerJustify; }
            set { if (mVerJustify == value) return; if (!RaiseOnBeforeModify("VerJustify", value)) return; AddHistory("VerJustify", value); mVerJustify = value; RaiseOnAfterModify("VerJustify"); }
        }
        [GlobalizedCategory("Text")]
        public VdConstTextstyleFlag Flag
        {
            get { return mFlag; }
            set { if (mFlag == value) return; if (!RaiseOnBeforeModify("Flag", value)) return; AddHistory("Flag", value); mFlag = value; RaiseOnAfterModify("Flag"); }
        }
        [GlobalizedCategory("Geometry")]
        public Vector ExtrusionVector
        {
            // Null-safe so Serialize and ECSMatrix can call Is001 or pass it to the matrix without
            // a check.
            get { if (mExtrusionVector == null) mExtrusionVector = new Vector(); return mExtrusionVector; }
            set { if (!RaiseOnBeforeModify("ExtrusionVector", value)) return; AddHistory("ExtrusionVector", value); mExtrusionVector = new Vector(value); RaiseOnAfterModify("ExtrusionVector"); }
        }
        [GlobalizedCategory("Misc"), ScriptSerialize(false)]
        public bool AlignToView
        {
            get { return mAlignToView; }
            set { if (!RaiseOnBeforeModify("AlignToView", value)) return; AddHistory("AlignToView", value); mAlignToView = value; RaiseOnAfterModify("AlignToView"); }
        }
        [GlobalizedCategory("Misc"), ScriptSerialize(0)]
        public int AlignToViewSize
        {
            get { return mAlignToViewSize; }
            set { if (!RaiseOnBeforeModify("AlignToViewSize", value)) return; AddHistory("AlignToViewSize", value); mAlignToViewSize = value; RaiseOnAfterModify("AlignToViewSize"); }
        }
        [GlobalizedCategory("BackGroundMask"), ScriptSerialize(false)]
        public bool BackGroundMask
        {
            get { return mBackGroundMask; }
            set { if (!RaiseOnBeforeModify("BackGroundMask", value)) return; AddHistory("BackGroundMask", value); mBackGroundMask = value; RaiseOnAfterModify("BackGroundMask"); }
        }
        [GlobalizedCategory("BackGroundMask"), ScriptSerialize(0.0)]
        public double BackGroundMaskOffset
        {
            get { return mBackGroundMaskOffset; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskOffset", value)) return; AddHistory("BackGroundMaskOffset", value); mBackGroundMaskOffset = value; RaiseOnAfterModify("BackGroundMaskOffset"); }
        }
        [GlobalizedCategory("BackGroundMask")]
        public vdColor BackGroundMaskColor
        {
            // Created on first read without modify events or history; the Background type makes
            // DrawBackground fill with the render's background color.
            get { if (mBackGroundMaskColor == null) mBackGroundMaskColor = new vdColor(vdColor.ColorType.Background); return mBackGroundMaskColor; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskColor", value)) return; AddHistory("BackGroundMaskColor", value); mBackGroundMaskColor = value; RaiseOnAfterModify("BackGroundMaskColor"); }
        }
        [GlobalizedCategory("BackGroundMask"), ScriptSerialize(false)]
        public bool BackgroundMaskBorder
        {
            get { return mBackgroundMaskBorder; }
            set { if (!RaiseOnBeforeModify("BackgroundMaskBorder", value)) return; AddHistory("BackgroundMaskBorder", value); mBackgroundMaskBorder = value; RaiseOnAfterModify("BackgroundMaskBorder"); }
        }
        [GlobalizedCategory("BackGroundMask")]
        public VdConstLineWeight BackGroundMaskBorderPenWidth
        {
            get { return mBackGroundMaskBorderPenWidth; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskBorderPenWidth", value)) return; AddHistory("BackGroundMaskBorderPenWidth", value); mBackGroundMaskBorderPenWidth = value; RaiseOnAfterModify("BackGroundMaskBorderPenWidth"); }
        }
        [GlobalizedCategory("BackGroundMask")]
        public vdColor BackGroundMaskBorderColor
        {
            get { if (mBackGroundMaskBorderColor == null) mBackGroundMaskBorderColor = new vdColor(vdColor.ColorType.ByBlock); return mBackGroundMaskBorderColor; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskBorderColor", value)) return; AddHistory("BackGroundMaskBorderColor", value); mBackGroundMaskBorderColor = value; RaiseOnAfterModify("BackGroundMaskBorderColor"); }
        }
        #endregion

        #region geometry
        /// <summary>
        /// Falls back to the default resource style so measuring and drawing work with no style
        /// set.
        /// </summary>
        grTextStyle GrStyle { get { return (mStyle != null) ? mStyle.GrTextStyle : grTextStyle.GetDefaultRes(); } }

        public grTextStyleExtra CreateExtra()
        {
            grTextStyleExtra extra = new grTextStyleExtra();
            // Copies the style's extra first so its other settings carry over, then the effective
            // Bold and TextLine replace the copied ones.
            if (mStyle != null) extra.CopyFrom(mStyle.Extra);
            extra.Bold = Bold;
            extra.TextLine = TextLine;
            return extra;
        }
        public bool IsUnderline()
        {
            // True when the UnderLine bit is set in the effective TextLine, whether from the style
            // or the override.
            return (TextLine & grTextStyleExtra.TextLineFlags.UnderLine) != 0;
        }
        /// <summary>TextString with the %%d, %%c, %%p and %%% codes replaced by their characters and the %%u / %%o switches removed.</summary>
        public string GetDisplayString()
        {
            // Codes are converted on every call; the stored TextString keeps them.
            return ConvertCodes(DisplayString);
        }
        internal static string ConvertCodes(string str)
        {
            // Null gives an empty string, and a string without "%%" is returned as it is, so most
            // text avoids building a new one.
            if (string.IsNullOrEmpty(str) || str.IndexOf("%%") < 0) return (str == null) ? "" : str;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                // A code needs a third character: "50%%" at the end is copied as it stands.
                if (str[i] == '%' && i + 2 < str.Length && str[i + 1] == '%')
                {
                    // Lowercased, so "%%D" and "%%d" give the same result.
                    char c = char.ToLowerInvariant(str[i + 2]);
                    // Skips the two percent signs, leaving i on the code letter, which the loop
                    // step then passes over.
                    i += 2;
                    if (c == 'd') sb.Append('\u00B0');
                    else if (c == 'c') sb.Append('\u00D8');
                    else if (c == 'p') sb.Append('\u00B1');
                    else if (c == '%') sb.Append('%');
                    else if (c != 'u' && c != 'o') sb.Append("%%").Append(str[i]);
                    continue;
                }
                sb.Append(str[i]);
            }
            return sb.ToString();
        }
        /// <summary>The box of the displayed string in the units of the style's font (one unit high), before height, width factor and justification.</summary>
        [Browsable(false)]
        public Box TextBox
        {
            // Measured again on every read from the display string and the current extra, so a
            // change to text, style, Bold or TextLine shows up at once.
            get { return GrStyle.GetBaseTextBox(GetDisplayString(), CreateExtra()); }
        }
        /// <summary>From the units of TextBox to the world: justification, height and width factor, mirroring, Rotation, ExtrusionVector and InsertionPoint.</summary>
        public override Matrix ECSMatrix
        {
            get
            {
                Box box = TextBox;
                // An empty box counts as width 0, which turns off centering, right justification
                // and the Aligned and Fit stretch.
                double w = box.IsEmpty ? 0.0 : box.Width;
                double asc = GrStyle.Ascent;
                double dx = 0.0, dy = 0.0;
                // Shifts in font units before scaling: for a box 4 wide, Center gives dx = -2 and
                // Right gives dx = -4; Left and baseline keep 0.
                if (mHorJustify == VdConstHorJust.VdTextHorCenter) dx = -w / 2.0;
                else if (mHorJustify == VdConstHorJust.VdTextHorRight) dx = -w;
                if (mVerJustify == VdConstVerJust.VdTextVerBottom) dy = GrStyle.Descent;
                else if (mVerJustify == VdConstVerJust.VdTextVerCen) dy = -asc / 2.0;
                else if (mVerJustify == VdConstVerJust.VdTextVerTop) dy = -asc;
                Matrix m = new Matrix();
                m.TranslateMatrix(dx, dy, 0.0);
                // Shear of x by y in font units; the angle is in degrees, so 15 gives a factor of
                // about 0.268.
                if (ObliqueAngle != 0.0)
                {
                    Matrix shear = new Matrix();
                    shear.A01 = Math.Tan(Globals.DegreesToRadians(ObliqueAngle));
                    m.Multiply(shear);
                }
                // Example: Height 2.5 with ascent 1 gives sy = 2.5, and WidthFactor 0.8 gives sx =
                // 2.0.
                double sy = Height / asc, sx = sy * WidthFactor, rotation = mRotation;
                if ((mHorJustify == VdConstHorJust.VdTextHorAligned || mHorJustify == VdConstHorJust.VdTextHorFit) && w > 0.0)
                {
                    // Aligned and Fit stretch the text from InsertionPoint to AlignmentPoint; Aligned keeps its proportions.
                    Matrix w2e = new Matrix();
                    // The insertion-to-alignment vector is brought into the text plane so the
                    // angle is measured in the plane the text lies in.
                    w2e.ApplyWCS2ECS(ExtrusionVector);
                    gPoint d = w2e.Transform(mAlignmentPoint - mInsertionPoint);
                    double len = Math.Sqrt(d.x * d.x + d.y * d.y);
                    // When the two points coincide, the normal Height, WidthFactor and Rotation
                    // are kept.
                    if (len > 0.0)
                    {
                        rotation = Math.Atan2(d.y, d.x);
                        sx = len / w;
                        // Example: points 10 apart on x with box width 4 give sx = 2.5 and
                        // rotation 0; Aligned then sets sy = 2.5 / 0.8 = 3.125 for WidthFactor
                        // 0.8, while Fit keeps sy = Height / ascent.
                        if (mHorJustify == VdConstHorJust.VdTextHorAligned) sy = sx / WidthFactor;
                    }
                }
                m.ScaleMatrix(sx, sy, 1.0);
                // Mirroring comes after scaling and before rotation, so backward text flips about
                // the justified point along the text's own x axis.
                if ((mFlag & VdConstTextstyleFlag.BACKWARD) != 0) m.ScaleMatrix(-1.0, 1.0, 1.0);
                if ((mFlag & VdConstTextstyleFlag.UPSIDEDOWN) != 0) m.ScaleMatrix(1.0, -1.0, 1.0);
                m.RotateZMatrix(rotation);
                // The plane from ExtrusionVector and then the move to InsertionPoint come last, so
                // all earlier steps happen around the insertion point.
                m.ApplyECS2WCS(ExtrusionVector);
                m.TranslateMatrix(mInsertionPoint);
                return m;
            }
        }
        public override Box BoundingBox
        {
            get
            {
                Box ret = new Box();
                Box box = TextBox;
                // Text with an empty box still has extents: a box holding only the insertion
                // point.
                if (box.IsEmpty) { ret.AddPoint(mInsertionPoint); return ret; }
                gPoints pts = box.GetPoints();
                // Transforming the box's points rather than the box keeps rotated, sheared or
                // mirrored text inside its extents.
                ECSMatrix.Transform(pts);
                ret.AddPoints(pts);
                return ret;
            }
        }
        /// <summary>The outline of the text box widened by BackGroundMaskOffset, in world coordinates.</summary>
        public vdPolyline GetBackgroundPolyline()
        {
            // Built in font units and sent through ECSMatrix so it follows the text's
            // justification, rotation and plane.
            Box box = new Box(TextBox);
            if (box.IsEmpty) return null;
            double sy = Height / GrStyle.Ascent;
            // The offset is in world units, so it is divided by the y scale first: offset 0.5 with
            // sy 2.5 adds 0.2 font units, which scale back to 0.5 vertically.
            if (sy != 0.0) box.AddWidth(BackGroundMaskOffset / sy);
            vdPolyline pl = new vdPolyline();
            // A new polyline each call, carrying this text's document and its defaults; the caller
            // owns it.
            pl.SetUnRegisterDocument(Document);
            pl.setDocumentDefaults();
            // Closed, so the box corners form a full outline without repeating the first point.
            pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
            pl.VertexList.AddRange(box.TogPoints());
            pl.Transformby(ECSMatrix);
            return pl;
        }
        public vdPolyline GetBackgroundBorderPolyline()
        {
            vdPolyline pl = GetBackgroundPolyline();
            // An empty text box gives no mask and no border.
            if (pl == null) return null;
            // The border settings come from this text's current border color and line weight.
            pl.PenColor = BackGroundMaskBorderColor;
            pl.LineWeight = BackGroundMaskBorderPenWidth;
            return pl;
        }
        public override gPoints GetGripPoints()
        {
            // The only grip is a copy of the insertion point, so grip index 0 is the one
            // MoveGripPointsAt handles.
            gPoints pts = new gPoints();
            pts.Add(new gPoint(mInsertionPoint));
            return pts;
        }
        /// <summary>INS snaps to the insertion point.</summary>
        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // Only the insertion point is offered; other snap modes or the pick point are not
            // used.
            return InsertionOsnap(object2viewcs, mode, mInsertionPoint, osnaps);
        }
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            // Any non-empty index list moves the insertion point through its setter, with events
            // and history.
            if (Indexes == null || Indexes.Count == 0) return;
            InsertionPoint = new gPoint(mInsertionPoint.x + dx, mInsertionPoint.y + dy, mInsertionPoint.z + dz);
        }
        /// <summary>Moves insertion to mat of ins and turns rotation / extrusion with it; returns the scales of the unit x and y directions.</summary>
        internal static void TransformPlacement(Matrix mat, ref gPoint ins, ref double rotation, ref Vector extrusion, out double xscale, out double yscale)
        {
            // Builds the text's current x and y unit directions in the world from its rotation and
            // plane.
            Matrix ecs = new Matrix();
            ecs.RotateZMatrix(rotation);
            ecs.ApplyECS2WCS(extrusion);
            gPoint px = ecs.Transform(new gPoint(1.0, 0.0, 0.0)), py = ecs.Transform(new gPoint(0.0, 1.0, 0.0));
            gPoint p0 = mat.Transform(ins);
            // The unit directions are measured after mat, so their lengths give the scale along
            // each text axis: a uniform scale of 2 gives xscale = yscale = 2.
            Vector nx = new Vector(mat.Transform(ins + px) - p0), ny = new Vector(mat.Transform(ins + py) - p0);
            xscale = nx.Length; yscale = ny.Length;
            Vector nz = Vector.CrossProduct(nx, ny);
            // If mat flattens the two directions onto one line the cross product cannot be
            // normalized and the old extrusion is kept.
            if (nz.Normalize()) extrusion = nz;
            Matrix w2e = new Matrix();
            w2e.ApplyWCS2ECS(extrusion);
            gPoint lx = w2e.Transform(nx);
            // Rotation is read again inside the new plane, so a mirror that flips the plane still
            // gives the right text angle.
            rotation = Math.Atan2(lx.y, lx.x);
            ins = p0;
        }
        public override void Transformby(Matrix mat)
        {
            gPoint ins = new gPoint(mInsertionPoint);
            // The alignment point is just transformed; only the insertion point goes through
            // TransformPlacement.
            gPoint align = mat.Transform(mAlignmentPoint);
            double rot = mRotation, xs, ys;
            Vector ext = new Vector(ExtrusionVector);
            TransformPlacement(mat, ref ins, ref rot, ref ext, out xs, out ys);
            InsertionPoint = ins;
            AlignmentPoint = align;
            Rotation = rot;
            ExtrusionVector = ext;
            // A zero y scale would make the width ratio divide by zero, so height and width factor
            // are then left as they were.
            if (ys != 0.0)
            {
                Height = Height * ys;
                // Example: scaling x by 3 and y by 1 keeps Height and multiplies WidthFactor by 3;
                // a zero field that fell back to the style's 0.8 becomes an explicit 2.4.
                if (!Globals.AreEqual(xs, ys, Globals.DefaultLinearEquality)) WidthFactor = WidthFactor * xs / ys;
            }
            // Runs last, after the text's own placement is set.
            base.Transformby(mat);
        }
        #endregion

        /// <summary>Fills the text box widened by BackGroundMaskOffset with BackGroundMaskColor and outlines it when BackgroundMaskBorder; in the units of TextBox.</summary>
        void DrawBackground(vdRender render)
        {
            Box box = new Box(TextBox);
            // Nothing is drawn for an empty box.
            if (box.IsEmpty) return;
            double sy = Height / GrStyle.Ascent;
            if (sy != 0.0) box.AddWidth(BackGroundMaskOffset / sy);
            gPoints pts = box.TogPoints();
            if (mBackGroundMask)
            {
                // A Background-type color uses the render's current background color, so the mask
                // hides what is behind the text in any view.
                System.Drawing.Color color = BackGroundMaskColor.ColorFlag == vdColor.ColorType.Background ? render.BkColor : BackGroundMaskColor.SystemColor;
                render.PushPenstyle(new vdGdiPenStyle(color));
                render.DrawSolidPolygon(this, pts, vdRender.PolygonType.polygonNormal);
                render.PopPenstyle();
            }
            if (mBackgroundMaskBorder)
            {
                // A ByBlock border pushes no pen and uses the pen already current from base.Draw;
                // push and pop follow the same test so they stay paired.
                if (!BackGroundMaskBorderColor.ByBlock) render.PushPenstyle(new vdGdiPenStyle(BackGroundMaskBorderColor.SystemColor));
                // The first point is added again at the end so the drawn line closes the box.
                pts.Add(new gPoint(pts[0]));
                render.DrawPLine(this, pts);
                if (!BackGroundMaskBorderColor.ByBlock) render.PopPenstyle();
            }
        }
        /// <summary>The start of drawing of every figure (pen pushed, Successed when it is to be drawn) without drawing the text; AfterDraw ends it.</summary>
        internal vdRender.DrawStatus PrepareBeforeDraw(vdRender render)
        {
            // Lets callers do their own drawing between this and AfterDraw.
            return base.Draw(render);
        }
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            // Locked on the figure so two threads drawing it at once do not interleave their
            // steps.
            lock (this)
            {
                // When ListStart reports true the method returns the render's status at once,
                // skipping base.Draw and AfterDraw.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus res = base.Draw(render);
                string str = GetDisplayString();
                // An empty display string draws neither text nor mask, but AfterDraw still runs.
                if (res == vdRender.DrawStatus.Successed && str.Length > 0)
                {
                    bool aligned = false;
                    // The flag remembers the push so the matching pop happens only when a push
                    // did.
                    if (mAlignToView) { render.PushAlignToView(vdRender.MatrixPushFlag.AlignToView, mInsertionPoint, ExtrusionVector, mAlignToViewSize, Height, mRotation); aligned = true; }
                    render.PushMatrix(ECSMatrix);
                    // The background is drawn before the string under the same matrix, so the text
                    // lies on top of it.
                    if (mBackGroundMask || mBackgroundMaskBorder) DrawBackground(render);
                    render.DrawString(this, GrStyle, CreateExtra(), str, TextBox);
                    render.PopMatrix();
                    if (aligned) render.PopAlignToView();
                    res = render.StatusDraw;
                }
                // Runs whatever base.Draw returned, to end the work base.Draw began.
                AfterDraw(render);
                if (ListEnd(render)) res = render.StatusDraw;
                return res;
            }
        }

        #region vdPrimary overrides
        internal override bool InternalsetDocumentDefaults()
        {
            // Stops when the base does, leaving style, height and thickness as they were.
            if (!base.InternalsetDocumentDefaults()) return false;
            mStyle = Document.ActiveTextStyle;
            if (mStyle == null) mStyle = Document.TextStyles.Standard;
            // A style height of 0 keeps the current height, 1.0 by default.
            if (mStyle != null && mStyle.Height != 0.0) mHeight = mStyle.Height;
            mThickness = Document.ActiveThickness;
            return true;
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // A style owned by another document is swapped for a copy inside this one, so the text
            // never points into a foreign document's table.
            if (mStyle != null && Document != null && mStyle.Document != Document) mStyle = Document.TextStyles.InsertCopyOf(mStyle);
            return true;
        }
        public override void InitializeProperties()
        {
            // Resets fields to their initializer values; mStyle keeps its value, and base runs
            // last.
            mTextString = "";
            mInsertionPoint = new gPoint();
            mAlignmentPoint = new gPoint();
            mHeight = 1.0;
            mRotation = 0.0;
            mWidthFactor = 1.0;
            mThickness = 0.0;
            mObliqueAngle = 0.0;
            mHorJustify = VdConstHorJust.VdTextHorLeft;
            mVerJustify = VdConstVerJust.VdTextVerBaseLine;
            mFlag = VdConstTextstyleFlag.LEFTTORIGHT;
            mExtrusionVector = new Vector();
            mExtraOveride = ExtraOverideFlags.None;
            mExtra = new grTextStyleExtra();
            mAlignToView = false;
            mAlignToViewSize = 0;
            mBackGroundMask = false;
            mBackGroundMaskOffset = 0.0;
            mBackgroundMaskBorder = false;
            base.InitializeProperties();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Matching an object to itself returns at once.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdText from = _from as vdText;
            // For a source that is not a vdText only the base properties are copied.
            if (from == null) return;
            TextString = from.TextString;
            InsertionPoint = from.InsertionPoint;
            AlignmentPoint = from.AlignmentPoint;
            // Same rule as SetDocument: a style from another document is copied into thisdocument.
            Style = (thisdocument != null && from.Style != null && from.Style.Document != thisdocument) ? thisdocument.TextStyles.InsertCopyOf(from.Style) : from.Style;
            Height = from.Height;
            Rotation = from.Rotation;
            // Raw field copy, so a 0 fallback stays 0 instead of becoming the source's effective
            // value; it raises no events and adds no history.
            mWidthFactor = from.mWidthFactor;
            Thickness = from.Thickness;
            HorJustify = from.HorJustify;
            VerJustify = from.VerJustify;
            Flag = from.Flag;
            ExtrusionVector = from.ExtrusionVector;
            // The override bits, mExtra and the oblique field are copied raw, so the result
            // follows the style exactly as the source does.
            mExtraOveride = from.mExtraOveride;
            mExtra.CopyFrom(from.mExtra);
            mObliqueAngle = from.mObliqueAngle;
            AlignToView = from.AlignToView;
            AlignToViewSize = from.AlignToViewSize;
            BackGroundMask = from.BackGroundMask;
            BackGroundMaskOffset = from.BackGroundMaskOffset;
            BackgroundMaskBorder = from.BackgroundMaskBorder;
            BackGroundMaskBorderPenWidth = from.BackGroundMaskBorderPenWidth;
            // Cloned so the two texts do not share one color object; a null source color leaves
            // this text's color unchanged.
            if (from.mBackGroundMaskColor != null) BackGroundMaskColor = (vdColor)from.mBackGroundMaskColor.Clone();
            if (from.mBackGroundMaskBorderColor != null) BackGroundMaskBorderColor = (vdColor)from.mBackGroundMaskBorderColor.Clone();
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // Once the object is found, or when this text is deleted, the style is not added.
            if (args.IsObjectFound || Deleted) return;
            args.AddItem(mStyle);
        }
        public override string ToString()
        {
            // The display name is looked up from the globalized dictionary by the runtime type
            // name.
            return MiviTro.Serialize.GlobalizedDictionary.Dictionary[GetType().Name];
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Raw fields are written, so the codes in the text and a zero WidthFactor fallback are
            // saved as they are.
            serializer.Serialize(mTextString, "TextString");
            serializer.Serialize(mInsertionPoint, "InsertionPoint");
            serializer.Serialize(mAlignmentPoint, "AlignmentPoint");
            serializer.Serialize(mStyle, "Style");
            serializer.Serialize(mHeight, "Height");
            serializer.Serialize(mRotation, "Rotation");
            serializer.Serialize(mWidthFactor, "WidthFactor");
            serializer.Serialize(mHorJustify, "HorJustify");
            serializer.Serialize(mVerJustify, "VerJustify");
            // The following fields are written only when they differ from their defaults; on
            // reading, a missing field keeps its initializer value.
            if (mThickness != 0.0) serializer.Serialize(mThickness, "Thickness");
            if (mFlag != VdConstTextstyleFlag.LEFTTORIGHT) serializer.Serialize(mFlag, "Flag");
            if (!ExtrusionVector.Is001()) serializer.Serialize(mExtrusionVector, "ExtrusionVector");
            // Bold, TextLine and the oblique angle are written only with override bits set, since
            // otherwise the style decides them.
            if (mExtraOveride != ExtraOverideFlags.None)
            {
                serializer.Serialize(mExtraOveride, "ExtraOveride");
                serializer.Serialize(mExtra.Bold, "ExtraBold");
                serializer.Serialize(mExtra.TextLine, "ExtraTextLine");
                serializer.Serialize(mObliqueAngle, "ObliqueAngle");
            }
            if (mAlignToView) serializer.Serialize(mAlignToView, "AlignToView");
            if (mAlignToViewSize != 0) serializer.Serialize(mAlignToViewSize, "AlignToViewSize");
            if (mBackGroundMask) serializer.Serialize(mBackGroundMask, "BackGroundMask");
            if (mBackGroundMaskOffset != 0.0) serializer.Serialize(mBackGroundMaskOffset, "BackGroundMaskOffset");
            if (mBackGroundMaskColor != null) serializer.Serialize(mBackGroundMaskColor, "BackGroundMaskColor");
            if (mBackgroundMaskBorder) serializer.Serialize(mBackgroundMaskBorder, "BackgroundMaskBorder");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Base fields are tried first; a name the base handles is not seen here.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                // Assigned directly, with no modify events or history and no ConvertString call.
                case "TextString": mTextString = (string)value; break;
                case "InsertionPoint": mInsertionPoint = (gPoint)value; break;
                case "AlignmentPoint": mAlignmentPoint = (gPoint)value; break;
                case "Style": mStyle = (vdTextstyle)value; break;
                case "Height": mHeight = (double)value; break;
                case "Rotation": mRotation = (double)value; break;
                case "WidthFactor": mWidthFactor = (double)value; break;
                case "HorJustify": mHorJustify = (VdConstHorJust)value; break;
                case "VerJustify": mVerJustify = (VdConstVerJust)value; break;
                case "Thickness": mThickness = (double)value; break;
                case "Flag": mFlag = (VdConstTextstyleFlag)value; break;
                case "ExtrusionVector": mExtrusionVector = (Vector)value; break;
                case "ExtraOveride": mExtraOveride = (ExtraOverideFlags)value; break;
                case "ExtraBold": mExtra.Bold = (bool)value; break;
                case "ExtraTextLine": mExtra.TextLine = (grTextStyleExtra.TextLineFlags)value; break;
                case "ObliqueAngle": mObliqueAngle = (double)value; break;
                case "AlignToView": mAlignToView = (bool)value; break;
                case "AlignToViewSize": mAlignToViewSize = (int)value; break;
                case "BackGroundMask": mBackGroundMask = (bool)value; break;
                case "BackGroundMaskOffset": mBackGroundMaskOffset = (double)value; break;
                case "BackGroundMaskColor": mBackGroundMaskColor = (vdColor)value; break;
                case "BackgroundMaskBorder": mBackgroundMaskBorder = (bool)value; break;
                // An unknown name returns false so the caller can handle it elsewhere.
                default: return false;
            }
            return true;
        }
        public override int GetCompareHash()
        {
            int hash = base.GetCompareHash();
            // Only text, insertion point, height and rotation are folded in, each step multiplying
            // by 23; texts differing in other settings add the same amount to the base hash.
            hash = hash * 23 + TextString.GetHashCode();
            hash = hash * 23 + mInsertionPoint.GetHashCode();
            hash = hash * 23 + mHeight.GetHashCode();
            hash = hash * 23 + mRotation.GetHashCode();
            return hash;
        }
        #endregion
    }
}
