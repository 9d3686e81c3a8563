/*
 * Two type converters turn a string into one of the document's text styles, falling back to the
 * Standard style, and list the styles a property grid may offer; they differ only in their base
 * class. vdTextstyle holds one named style's settings. Nearly every setter asks
 * RaiseOnBeforeModify first (a false answer drops the change), then calls AddHistory, assigns the
 * field and calls RaiseOnAfterModify. GrTextStyle builds its render style on first use and is
 * rebuilt after a font change. Serialize writes the name, font, height and width factor always and
 * other settings only when they differ from their field defaults, and DeSerialize reads them back
 * by field name.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Generics;
using System.ComponentModel;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.vdPrimaries
{   
    /// <summary>
    /// Same conversions as TextstyleTypeConverter, but derived straight from TypeConverter instead
    /// of vdPrimaryTableObjectConverter.
    /// </summary>
    public class TextstyleTypeConverterNoExpand : TypeConverter
    {              
        /// <summary>
        /// Returning true lets a property grid ask GetStandardValues for the list of choices.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Without a context there is no document to look names up in, so strings are refused.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (context == null)
                return false;
            if (sourceType == typeof(String))
                return true;

            // Any source type other than String goes to TypeConverter's own rules.
            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// A string becomes the document's text style of that name, or the Standard style when none
        /// matches.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            String m;
            if (value is String)
            {
                try
                {
                    m = (String)value;
                    // doc can be null here, for example when the context leads to no document.
                    vdDocument doc=Utilities.TypeConverterUtilities.getDocument(context);
                    object retValue = null;
                    if (doc != null)
                    {
                        retValue = doc.TextStyles.FindName(m);
                    }
                    // A null document also reaches this line, so reading TextStyles throws and the
                    // catch reports it as NotSupportedException.
                    if (retValue == null)
                    {
                        retValue = doc.TextStyles.Standard;
                    }
                    return retValue;
                }
                catch
                {
                    throw new NotSupportedException("Can not convert '" + (String)value + "' to type TextStyle");
                }


            }
            else
            {
                // Non-string input goes to TypeConverter, which throws NotSupportedException for a
                // type it cannot convert.
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Lists the document's styles that are not deleted and are visible on forms; with no
        /// document the list is empty.
        /// </summary>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
            if (doc == null)
                return new TypeConverter.StandardValuesCollection(new string[0]);
            return new TypeConverter.StandardValuesCollection(doc.TextStyles.GetNotDeletedItemsAndVisibleOnForms());
        }
    }

    /// <summary>
    /// Converts text styles to a String value and back
    /// </summary>
    public class TextstyleTypeConverter : vdPrimaryTableObjectConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Without a context there is no document to look names up in, so strings are refused.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (context == null)
                return false;
            if (sourceType == typeof(String))
                return true;

            // Any source type other than String goes to vdPrimaryTableObjectConverter.
            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// A string becomes the document's text style of that name, or the Standard style when none
        /// matches.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            String m;
            if (value is String)
            {
                try
                {
                    m = (String)value;
                    vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
                    object retValue = null;
                    if (doc != null)
                    {
                        retValue = doc.TextStyles.FindName(m);
                    }
                    // A null document also reaches this line, so reading TextStyles throws and the
                    // catch reports it as NotSupportedException.
                    if (retValue == null)
                    {
                        retValue = doc.TextStyles.Standard;
                    }
                    return retValue;
                }
                catch
                {
                    throw new NotSupportedException("Can not convert '" + (String)value + "' to type TextStyle");
                }


            }
            else
            {
                // Non-string input goes to vdPrimaryTableObjectConverter.
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Lists the document's styles that are not deleted and are visible on forms; with no
        /// document the list is empty.
        /// </summary>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
            if (doc == null)
                return new TypeConverter.StandardValuesCollection(new string[0]);
            return new TypeConverter.StandardValuesCollection(doc.TextStyles.GetNotDeletedItemsAndVisibleOnForms());
        }
    }

    /// <summary>
    /// A named text style of the document: the font, height, width factor and the extra settings texts take from it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("2B4F4E53-91A5-4D0C-8B1B-6A2D6E0A7C21"), System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdTextstyle))]
    [TypeConverter(typeof(TextstyleTypeConverter))]
    public class vdTextstyle : vdPrimary, IvdTextstyle, ICompareHash
    {
        /// <summary>
        /// Stays null until it is set or Name is read. The Name getter then stores "Standard" here,
        /// and Serialize writes this field, not the property.
        /// </summary>
        string mName;
        string mFontFile = "Arial";
        string mBigFontFile = "";
        /// <summary>
        /// 0 is the default, and Serialize always writes it.
        /// </summary>
        double mHeight;
        double mWidthFactor = 1.0;
        double mObliqueAngle;
        VdConstTextstyleFlag mFlag = VdConstTextstyleFlag.LEFTTORIGHT;
        grTextStyle.VdConstCodePage mCodePage = grTextStyle.VdConstCodePage.Document;
        /// <summary>
        /// Holds the bold, italic and text-line settings. The Extra setter puts a new object in
        /// place of null, so this is never null.
        /// </summary>
        grTextStyleExtra mExtra = new grTextStyleExtra();
        bool mDrawOutline;
        bool mVisibleOnForms = true;
        bool mBackGroundMask;
        double mBackGroundMaskOffset;
        vdColor mBackGroundMaskColor;
        bool mBackgroundMaskBorder;
        VdConstLineWeight mBackGroundMaskBorderPenWidth = VdConstLineWeight.LW_0;
        vdColor mBackGroundMaskBorderColor;
        /// <summary>
        /// A cached render style that stays null until GrTextStyle is read. The FontFile setter and
        /// the FontFile case of DeSerialize set it back to null.
        /// </summary>
        [IgnoreFromObjectWalker]
        grTextStyle mGrTextStyle;

        /// <summary>
        /// Leaves every field at its initializer and attaches no document.
        /// </summary>
        public vdTextstyle() { }
        public vdTextstyle(vdDocument document)
            : this()
        {
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }
        /// <summary>
        /// Name and FontFile go through their setters, so events and history fire. A fontfile that
        /// is not a valid table name makes the Name setter throw InvalidTableNameException. If
        /// fontfile equals the current FontFile, that setter returns before doing anything.
        /// </summary>
        public vdTextstyle(vdDocument document, string fontfile)
            : this(document)
        {
            Name = fontfile;
            FontFile = fontfile;
        }

        /// <summary>The render style of this text style, made again when the font changes.</summary>
        [System.ComponentModel.Browsable(false)]
        public grTextStyle GrTextStyle
        {
            get
            {
                // The render style is made once with the current font. It is made again only after
                // FontFile has reset the cache.
                if (mGrTextStyle == null)
                {
                    mGrTextStyle = new grTextStyle2(this);
                    mGrTextStyle.FontFile = FontFile;
                }
                // Extra is assigned on every read, so a grTextStyleExtra swapped in through the
                // Extra setter reaches the cached style without rebuilding it.
                mGrTextStyle.Extra = mExtra;
                return mGrTextStyle;
            }
        }
        public string Name
        {
            get { if (mName == null) mName = "Standard"; return mName; }
            set
            {
                // The invariant-culture comparison is case-sensitive, so "standard" to "Standard"
                // still goes ahead as a rename. It compares with the field, so while mName is
                // null, setting "Standard" is not skipped.
                if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
                // When RaiseOnBeforeModify returns false, the rename is dropped without an error.
                if (!RaiseOnBeforeModify("Name", value)) return;
                // The name is checked after the before-modify event and before the owning
                // collection is touched.
                if (!Exceptions.InvalidTableNameException.IsTableNameValid(value)) throw new Exceptions.InvalidTableNameException();
                vdCollections.vdTextstyles owner = Owner as vdCollections.vdTextstyles;
                // The owner is told before mName changes, so the Name passed here is still the old
                // name. IsDefault is likewise asked about the style under its old name.
                if (owner != null) owner.Rename(this, Name, value, owner.IsDefault(this));
                AddHistory("Name", value);
                mName = value;
                RaiseOnAfterModify("Name");
            }
        }
        public string FontFile
        {
            get { return mFontFile; }
            // Resetting mGrTextStyle makes the next GrTextStyle read build a render style with the
            // new font. BigFontFile below does not reset it.
            set { if (mFontFile == value) return; if (!RaiseOnBeforeModify("FontFile", value)) return; AddHistory("FontFile", value); mFontFile = value; mGrTextStyle = null; RaiseOnAfterModify("FontFile"); }
        }
        public string BigFontFile
        {
            get { return mBigFontFile; }
            set { if (mBigFontFile == value) return; if (!RaiseOnBeforeModify("BigFontFile", value)) return; AddHistory("BigFontFile", value); mBigFontFile = value; RaiseOnAfterModify("BigFontFile"); }
        }
        /// <summary>The fixed height of the style; 0 leaves the height to each text.</summary>
        public double Height
        {
            get { return mHeight; }
            // Unlike Name and FontFile, this setter has no equal-value check, so setting the same
            // height still fires both events and adds history. The same holds for the setters that
            // follow.
            set { if (!RaiseOnBeforeModify("Height", value)) return; AddHistory("Height", value); mHeight = value; RaiseOnAfterModify("Height"); }
        }
        public double WidthFactor
        {
            get { return mWidthFactor; }
            set { if (!RaiseOnBeforeModify("WidthFactor", value)) return; AddHistory("WidthFactor", value); mWidthFactor = value; RaiseOnAfterModify("WidthFactor"); }
        }
        public double ObliqueAngle
        {
            get { return mObliqueAngle; }
            set { if (!RaiseOnBeforeModify("ObliqueAngle", value)) return; AddHistory("ObliqueAngle", value); mObliqueAngle = value; RaiseOnAfterModify("ObliqueAngle"); }
        }
        public VdConstTextstyleFlag Flag
        {
            get { return mFlag; }
            set { if (!RaiseOnBeforeModify("Flag", value)) return; AddHistory("Flag", value); mFlag = value; RaiseOnAfterModify("Flag"); }
        }
        public grTextStyle.VdConstCodePage CodePage
        {
            get { return mCodePage; }
            set { if (!RaiseOnBeforeModify("CodePage", value)) return; AddHistory("CodePage", value); mCodePage = value; RaiseOnAfterModify("CodePage"); }
        }
        [System.ComponentModel.Browsable(false)]
        public grTextStyleExtra Extra
        {
            get { return mExtra; }
            // A null value is stored as a fresh grTextStyleExtra, which keeps Bold and the other
            // flags readable.
            set { if (!RaiseOnBeforeModify("Extra", value)) return; AddHistory("Extra", value); mExtra = (value != null) ? value : new grTextStyleExtra(); RaiseOnAfterModify("Extra"); }
        }
        public bool Bold
        {
            get { return mExtra.Bold; }
            // The flag is changed inside the shared mExtra object. Because GrTextStyle hands that
            // same object on, the cached render style sees the change.
            set { if (!RaiseOnBeforeModify("Bold", value)) return; AddHistory("Bold", value); mExtra.Bold = value; RaiseOnAfterModify("Bold"); }
        }
        public bool IsItalic
        {
            get { return mExtra.IsItalic; }
            set { if (!RaiseOnBeforeModify("IsItalic", value)) return; AddHistory("IsItalic", value); mExtra.IsItalic = value; RaiseOnAfterModify("IsItalic"); }
        }
        public bool IsUnderLine
        {
            get { return mExtra.IsUnderLine; }
            // Serialize has no field of this name and writes mExtra.TextLine instead. The same
            // holds for IsOverLine and IsStrikeOut.
            set { if (!RaiseOnBeforeModify("IsUnderLine", value)) return; AddHistory("IsUnderLine", value); mExtra.IsUnderLine = value; RaiseOnAfterModify("IsUnderLine"); }
        }
        public bool IsOverLine
        {
            get { return mExtra.IsOverLine; }
            set { if (!RaiseOnBeforeModify("IsOverLine", value)) return; AddHistory("IsOverLine", value); mExtra.IsOverLine = value; RaiseOnAfterModify("IsOverLine"); }
        }
        public bool IsStrikeOut
        {
            get { return mExtra.IsStrikeOut; }
            set { if (!RaiseOnBeforeModify("IsStrikeOut", value)) return; AddHistory("IsStrikeOut", value); mExtra.IsStrikeOut = value; RaiseOnAfterModify("IsStrikeOut"); }
        }
        public bool DrawOutline
        {
            get { return mDrawOutline; }
            set { if (!RaiseOnBeforeModify("DrawOutline", value)) return; AddHistory("DrawOutline", value); mDrawOutline = value; RaiseOnAfterModify("DrawOutline"); }
        }
        [System.ComponentModel.Browsable(false)]
        public bool VisibleOnForms
        {
            get { return mVisibleOnForms; }
            // This setter skips the modify events and history that the other setters use.
            set { mVisibleOnForms = value; }
        }
        public bool BackGroundMask
        {
            get { return mBackGroundMask; }
            set { if (!RaiseOnBeforeModify("BackGroundMask", value)) return; AddHistory("BackGroundMask", value); mBackGroundMask = value; RaiseOnAfterModify("BackGroundMask"); }
        }
        public double BackGroundMaskOffset
        {
            get { return mBackGroundMaskOffset; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskOffset", value)) return; AddHistory("BackGroundMaskOffset", value); mBackGroundMaskOffset = value; RaiseOnAfterModify("BackGroundMaskOffset"); }
        }
        public vdColor BackGroundMaskColor
        {
            // The color is created on first read. After that the field is non-null, so Serialize
            // writes it from then on.
            get { if (mBackGroundMaskColor == null) mBackGroundMaskColor = new vdColor(vdColor.ColorType.Background); return mBackGroundMaskColor; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskColor", value)) return; AddHistory("BackGroundMaskColor", value); mBackGroundMaskColor = value; RaiseOnAfterModify("BackGroundMaskColor"); }
        }
        public bool BackgroundMaskBorder
        {
            get { return mBackgroundMaskBorder; }
            set { if (!RaiseOnBeforeModify("BackgroundMaskBorder", value)) return; AddHistory("BackgroundMaskBorder", value); mBackgroundMaskBorder = value; RaiseOnAfterModify("BackgroundMaskBorder"); }
        }
        public VdConstLineWeight BackGroundMaskBorderPenWidth
        {
            get { return mBackGroundMaskBorderPenWidth; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskBorderPenWidth", value)) return; AddHistory("BackGroundMaskBorderPenWidth", value); mBackGroundMaskBorderPenWidth = value; RaiseOnAfterModify("BackGroundMaskBorderPenWidth"); }
        }
        public vdColor BackGroundMaskBorderColor
        {
            // The color is created on first read with ByBlock as its default.
            get { if (mBackGroundMaskBorderColor == null) mBackGroundMaskBorderColor = new vdColor(vdColor.ColorType.ByBlock); return mBackGroundMaskBorderColor; }
            set { if (!RaiseOnBeforeModify("BackGroundMaskBorderColor", value)) return; AddHistory("BackGroundMaskBorderColor", value); mBackGroundMaskBorderColor = value; RaiseOnAfterModify("BackGroundMaskBorderColor"); }
        }

        public override bool Deleted
        {
            get { return base.Deleted; }
            set
            {
                // Setting the current value again returns before the checks below.
                if (Deleted == value) return;
                // Only deleting is guarded, and only when a document is attached. The document's
                // default style, or a style InternalIsTableObjectDependOn reports as depended on,
                // throws CannotDeleteException.
                if (value && Document != null && (Document.TextStyles.IsDefault(this) || Document.InternalIsTableObjectDependOn(this, true)))
                    throw new Exceptions.CannotDeleteException(this);
                base.Deleted = value;
            }
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            // When AddSearchObject returns false, this style and its base dependencies are not
            // walked again.
            if (!args.AddSearchObject(this)) return;
            base.GetTableDependecies(args);
        }
        public override string ToString()
        {
            // An unnamed style shows as "Standard", because the getter supplies it.
            return Name;
        }
        public override void MatchProperties(vdPrimary from, vdDocument thisdocument)
        {
            // Matching a style to itself would only repeat events and history, so it returns at
            // once.
            if (this == from) return;
            base.MatchProperties(from, thisdocument);
            vdTextstyle source = from as vdTextstyle;
            if (source == null) return;
            // Going through the Name setter checks the name and renames the style in its owning
            // collection. An invalid name throws here, after the base properties have already been
            // copied.
            Name = source.Name;
            FontFile = source.FontFile;
            BigFontFile = source.BigFontFile;
            Height = source.Height;
            WidthFactor = source.WidthFactor;
            ObliqueAngle = source.ObliqueAngle;
            Flag = source.Flag;
            CodePage = source.CodePage;
            // The flags are copied into this style's own mExtra, so the two styles never share one
            // object.
            mExtra.CopyFrom(source.mExtra);
            DrawOutline = source.DrawOutline;
            VisibleOnForms = source.VisibleOnForms;
            BackGroundMask = source.BackGroundMask;
            BackGroundMaskOffset = source.BackGroundMaskOffset;
            BackgroundMaskBorder = source.BackgroundMaskBorder;
            BackGroundMaskBorderPenWidth = source.BackGroundMaskBorderPenWidth;
            // The colors are cloned so the styles do not share one vdColor. If the source never
            // created a color, this style keeps its own.
            if (source.mBackGroundMaskColor != null) BackGroundMaskColor = (vdColor)source.mBackGroundMaskColor.Clone();
            if (source.mBackGroundMaskBorderColor != null) BackGroundMaskBorderColor = (vdColor)source.mBackGroundMaskBorderColor.Clone();
        }
        /// <summary>
        /// Two styles get the same hash when their names match ignoring case and their font, height
        /// and width factor match. For example "Std" and "STD", both Arial, height 2.5 and width
        /// factor 1, hash alike. No other setting counts. In C#'s default unchecked context, hash *
        /// 23 wraps on overflow instead of throwing.
        /// </summary>
        public int GetCompareHashCode()
        {
            int hash = Name.ToUpperInvariant().GetHashCode();
            hash = hash * 23 + (FontFile == null ? 0 : FontFile.GetHashCode());
            hash = hash * 23 + mHeight.GetHashCode();
            hash = hash * 23 + mWidthFactor.GetHashCode();
            return hash;
        }
        public override void Serialize(Serializer serializer)
        {
            // The base fields are written first, and DeSerialize also gives them to the base
            // first.
            base.Serialize(serializer);
            serializer.Serialize(mName, "Name");
            serializer.Serialize(mFontFile, "FontFile");
            // Each skipped field is at its initializer value, so on reading a missing field leaves
            // that default. For example, ObliqueAngle 0 is never written and reads back as 0.
            if (!string.IsNullOrEmpty(mBigFontFile)) serializer.Serialize(mBigFontFile, "BigFontFile");
            serializer.Serialize(mHeight, "Height");
            serializer.Serialize(mWidthFactor, "WidthFactor");
            if (mObliqueAngle != 0.0) serializer.Serialize(mObliqueAngle, "ObliqueAngle");
            if (mFlag != VdConstTextstyleFlag.LEFTTORIGHT) serializer.Serialize(mFlag, "Flag");
            if (mCodePage != grTextStyle.VdConstCodePage.Document) serializer.Serialize(mCodePage, "CodePage");
            if (mExtra.Bold) serializer.Serialize(true, "Bold");
            if (mExtra.IsItalic) serializer.Serialize(true, "IsItalic");
            // TextLine is written whole, which carries the underline, overline and strike-out
            // choices.
            if (mExtra.TextLine != grTextStyleExtra.TextLineFlags.None) serializer.Serialize(mExtra.TextLine, "TextLine");
            if (mDrawOutline) serializer.Serialize(mDrawOutline, "DrawOutline");
            // The default is true, so only false needs writing.
            if (!mVisibleOnForms) serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
            if (mBackGroundMask) serializer.Serialize(mBackGroundMask, "BackGroundMask");
            if (mBackGroundMaskOffset != 0.0) serializer.Serialize(mBackGroundMaskOffset, "BackGroundMaskOffset");
            if (mBackGroundMaskColor != null) serializer.Serialize(mBackGroundMaskColor, "BackGroundMaskColor");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets the first look at each field. It and this switch return true
            // when they used the field.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                // Each value is unboxed straight to the field's type, so a value of another type,
                // such as a boxed int for Height, throws InvalidCastException.
                case "Name": mName = (string)value; break;
                // This clears the cached render style, just as the FontFile setter does, so it is
                // rebuilt with the loaded font.
                case "FontFile": mFontFile = (string)value; mGrTextStyle = null; break;
                case "BigFontFile": mBigFontFile = (string)value; break;
                case "Height": mHeight = (double)value; break;
                case "WidthFactor": mWidthFactor = (double)value; break;
                case "ObliqueAngle": mObliqueAngle = (double)value; break;
                case "Flag": mFlag = (VdConstTextstyleFlag)value; break;
                case "CodePage": mCodePage = (grTextStyle.VdConstCodePage)value; break;
                case "Bold": mExtra.Bold = (bool)value; break;
                case "IsItalic": mExtra.IsItalic = (bool)value; break;
                case "TextLine": mExtra.TextLine = (grTextStyleExtra.TextLineFlags)value; break;
                case "DrawOutline": mDrawOutline = (bool)value; break;
                case "VisibleOnForms": mVisibleOnForms = (bool)value; break;
                case "BackGroundMask": mBackGroundMask = (bool)value; break;
                case "BackGroundMaskOffset": mBackGroundMaskOffset = (double)value; break;
                case "BackGroundMaskColor": mBackGroundMaskColor = (vdColor)value; break;
                // Returning false leaves an unknown field name to the caller.
                default: return false;
            }
            return true;
        }
    }
}
