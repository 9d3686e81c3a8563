/*
 * Holds the settings of one named dimension style inside a document and keeps them in step with
 * the document's change events, history, table references and serialization. Every property setter
 * except Name and VisibleOnForms goes through one generic helper. That helper asks
 * RaiseOnBeforeModify for permission, calls AddHistory, writes the field and then raises
 * RaiseOnAfterModify. Name follows the same sequence but adds validation and a rename in the
 * owning collection. Color properties are created lazily as ByBlock on first read, and Serialize
 * writes them only when non-null, while DeSerialize writes every backing field directly and
 * bypasses the setters. A second class lets property grids show a style as its name and turn a
 * typed name back into a style of the current document.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// A named dimension style: the arrows, lines, text and units that dimensions and leaders take unless they override them.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("7D2E4C19-3B6A-4F58-A1E2-5C9D8B7A6F31"), ComDefaultInterface(typeof(IvdDimstyle))]
    public class vdDimstyle : vdPrimary, IvdDimstyle, ICompareHash
    {
        /// <summary>
        /// Stays null until a name is set, deserialized or first read; the Name getter then stores
        /// and returns "Standard", so Name itself never returns null.
        /// </summary>
        string mName;
        /// <summary>
        /// Defaults to true and is written by Serialize only when false, so a stream without this
        /// key restores the default.
        /// </summary>
        bool mVisibleOnForms = true;
        vdBlock mArrowBlock = null;
        vdBlock mArrowBlock2 = null;
        double mArrowSize = 0.18;
        short mDecimalPrecision = 4;
        short mDimAdec = 0;
        AUnits.AUnitType mDimAunit = AUnits.AUnitType.au_DecimalDegrees;
        AUnits.AZeroSuppression mDimaZin = AUnits.AZeroSuppression.eAZAdd;
        /// <summary>
        /// This and the other vdColor fields stay null until their getter first runs or a value is
        /// assigned. A null color is skipped by Serialize and MatchProperties.
        /// </summary>
        vdColor mDimLineColor = null;
        LUnits.LUnitType mDimLunit = LUnits.LUnitType.lu_Decimal;
        double mDimTm = 0.0;
        bool mDimTol = false;
        double mDimTp = 0.0;
        LUnits.LZeroSuppression mDimZin = LUnits.LZeroSuppression.eLZAdd;
        vdColor mExtLineColor = null;
        double mExtLineDist1 = 0.0625;
        double mExtLineDist2 = 0.18;
        bool mExtLineVisible = true;
        double mLinearScaleFactor = 1.0;
        bool mLineIsInvisible = false;
        string mPostString = "";
        double mScaleFactor = 1.0;
        vdColor mTextColor = null;
        double mTextDist = 0.09;
        double mTextHeight = 0.18;
        VdConstDimTextHorRot mTextHorRotation = VdConstDimTextHorRot.DIMTEXT_ALIGN;
        /// <summary>
        /// Null after the parameterless constructor; the document constructor fills it through
        /// InternalsetDocumentDefaults.
        /// </summary>
        vdTextstyle mTextStyle = null;
        VdConstDimTextVerJust mTextVerJust = VdConstDimTextVerJust.DIMTEXT_ABOVE;
        VdConstDimTextMovement mTextMovement = VdConstDimTextMovement.KeepDimLineWithText;
        string mDiameterSymbol = "%%c";
        string mRadialSymbol = "R";
        bool mLineForced = false;
        bool mTextBackGroundMask = false;
        vdColor mTextBackGroundMaskColor = null;
        double mExtLineFixedLength = 0.0;
        bool mEnableExtLineFixedLength = false;
        FractionalTypeEnum mFractionalType = FractionalTypeEnum.Horizontal;
        bool mTextBackgroundMaskBorder = false;
        VdConstLineWeight mTextBackGroundMaskBorderPenWidth = VdConstLineWeight.LW_0;
        vdColor mTextBackGroundMaskBorderColor = null;
        double mTextBackGroundMaskOffset = 0.0;
        /// <summary>
        /// The three line type references may stay null; GetTableDependecies and MatchProperties
        /// handle them together with the two arrow blocks and the text style.
        /// </summary>
        vdLineType mDimLineLineType = null;
        vdLineType mExtLineLineType1 = null;
        vdLineType mExtLineLineType2 = null;
        VdConstLineWeight mDimLineLineWeight = VdConstLineWeight.LW_BYBLOCK;
        VdConstLineWeight mExtLineLineWeight = VdConstLineWeight.LW_BYBLOCK;

        /// <summary>
        /// Leaves the style without a document and runs no document defaults, so mTextStyle stays
        /// null until it is assigned or deserialized.
        /// </summary>
        public vdDimstyle() { }
        /// <summary>
        /// The document must be registered first, because setDocumentDefaults leads to
        /// InternalsetDocumentDefaults, which reads Document to pick the text style.
        /// </summary>
        public vdDimstyle(vdDocument document)
            : this()
        {
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }
        /// <summary>
        /// The name is applied through the Name setter after the defaults. It is therefore
        /// validated and raises the modify events like any other rename.
        /// </summary>
        public vdDimstyle(vdDocument document, string name)
            : this(document)
        {
            Name = name;
        }

        /// <summary>
        /// Shared path of every ordinary setter. If RaiseOnBeforeModify returns false, the field is
        /// left as it was and neither history nor the after-modify event happens. There is no
        /// equality check, so assigning the current value again still records history and raises
        /// both events.
        /// </summary>
        void Set<T>(ref T field, T value, string name)
        {
            if (!RaiseOnBeforeModify(name, value)) return;
            AddHistory(name, value);
            field = value;
            RaiseOnAfterModify(name);
        }

        public string Name
        {
            // Reading a never-set name stores "Standard" into mName, so a later Serialize writes
            // that name rather than null.
            get { if (mName == null) mName = "Standard"; return mName; }
            set
            {
                // The comparison is culture-invariant and case-sensitive. Setting the same text
                // returns before any event, but changing "dim1" to "DIM1" goes through the full
                // rename.
                if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
                if (!RaiseOnBeforeModify("Name", value)) return;
                // The check runs after the before-modify event. A rejected name throws
                // InvalidTableNameException with mName, history and the owner left unchanged.
                if (!Exceptions.InvalidTableNameException.IsTableNameValid(value)) throw new Exceptions.InvalidTableNameException();
                vdCollections.vdDimstyles owner = Owner as vdCollections.vdDimstyles;
                // Called while mName still holds the old name, so the collection receives the old
                // name from the getter, the new one, and whether this style is its default. A
                // style without a vdDimstyles owner skips this step.
                if (owner != null) owner.Rename(this, Name, value, owner.IsDefault(this));
                AddHistory("Name", value);
                mName = value;
                RaiseOnAfterModify("Name");
            }
        }
        /// <summary>
        /// Writes the field directly: no before or after events and no history entry, unlike the
        /// other setters.
        /// </summary>
        [Browsable(false)]
        public bool VisibleOnForms
        {
            get { return mVisibleOnForms; }
            set { mVisibleOnForms = value; }
        }
        public vdBlock ArrowBlock
        {
            get { return mArrowBlock; }
            set { Set(ref mArrowBlock, value, "ArrowBlock"); }
        }
        public vdBlock ArrowBlock2
        {
            get { return mArrowBlock2; }
            set { Set(ref mArrowBlock2, value, "ArrowBlock2"); }
        }
        public double ArrowSize
        {
            get { return mArrowSize; }
            set { Set(ref mArrowSize, value, "ArrowSize"); }
        }
        public short DecimalPrecision
        {
            get { return mDecimalPrecision; }
            set { Set(ref mDecimalPrecision, value, "DecimalPrecision"); }
        }
        public short DimAdec
        {
            get { return mDimAdec; }
            set { Set(ref mDimAdec, value, "DimAdec"); }
        }
        public AUnits.AUnitType DimAunit
        {
            get { return mDimAunit; }
            set { Set(ref mDimAunit, value, "DimAunit"); }
        }
        public AUnits.AZeroSuppression DimaZin
        {
            get { return mDimaZin; }
            set { Set(ref mDimaZin, value, "DimaZin"); }
        }
        public vdColor DimLineColor
        {
            // The getter changes state: the first read stores a new ByBlock color. After that,
            // Serialize writes this color even if no caller ever assigned one. The other color
            // getters below behave the same way.
            get { if (mDimLineColor == null) mDimLineColor = new vdColor(vdColor.ColorType.ByBlock); return mDimLineColor; }
            set { Set(ref mDimLineColor, value, "DimLineColor"); }
        }
        public LUnits.LUnitType DimLunit
        {
            get { return mDimLunit; }
            set { Set(ref mDimLunit, value, "DimLunit"); }
        }
        public double DimTm
        {
            get { return mDimTm; }
            set { Set(ref mDimTm, value, "DimTm"); }
        }
        public bool DimTol
        {
            get { return mDimTol; }
            set { Set(ref mDimTol, value, "DimTol"); }
        }
        public double DimTp
        {
            get { return mDimTp; }
            set { Set(ref mDimTp, value, "DimTp"); }
        }
        public LUnits.LZeroSuppression DimZin
        {
            get { return mDimZin; }
            set { Set(ref mDimZin, value, "DimZin"); }
        }
        public vdColor ExtLineColor
        {
            get { if (mExtLineColor == null) mExtLineColor = new vdColor(vdColor.ColorType.ByBlock); return mExtLineColor; }
            set { Set(ref mExtLineColor, value, "ExtLineColor"); }
        }
        public double ExtLineDist1
        {
            get { return mExtLineDist1; }
            set { Set(ref mExtLineDist1, value, "ExtLineDist1"); }
        }
        public double ExtLineDist2
        {
            get { return mExtLineDist2; }
            set { Set(ref mExtLineDist2, value, "ExtLineDist2"); }
        }
        public bool ExtLineVisible
        {
            get { return mExtLineVisible; }
            set { Set(ref mExtLineVisible, value, "ExtLineVisible"); }
        }
        public double LinearScaleFactor
        {
            get { return mLinearScaleFactor; }
            set { Set(ref mLinearScaleFactor, value, "LinearScaleFactor"); }
        }
        public bool LineIsInvisible
        {
            get { return mLineIsInvisible; }
            set { Set(ref mLineIsInvisible, value, "LineIsInvisible"); }
        }
        public string PostString
        {
            get { return mPostString; }
            set { Set(ref mPostString, value, "PostString"); }
        }
        public double ScaleFactor
        {
            get { return mScaleFactor; }
            set { Set(ref mScaleFactor, value, "ScaleFactor"); }
        }
        public vdColor TextColor
        {
            get { if (mTextColor == null) mTextColor = new vdColor(vdColor.ColorType.ByBlock); return mTextColor; }
            set { Set(ref mTextColor, value, "TextColor"); }
        }
        public double TextDist
        {
            get { return mTextDist; }
            set { Set(ref mTextDist, value, "TextDist"); }
        }
        public double TextHeight
        {
            get { return mTextHeight; }
            set { Set(ref mTextHeight, value, "TextHeight"); }
        }
        public VdConstDimTextHorRot TextHorRotation
        {
            get { return mTextHorRotation; }
            set { Set(ref mTextHorRotation, value, "TextHorRotation"); }
        }
        /// <summary>
        /// Can return null for a style built with the parameterless constructor that has not been
        /// deserialized or assigned a text style.
        /// </summary>
        public vdTextstyle TextStyle
        {
            get { return mTextStyle; }
            set { Set(ref mTextStyle, value, "TextStyle"); }
        }
        public VdConstDimTextVerJust TextVerJust
        {
            get { return mTextVerJust; }
            set { Set(ref mTextVerJust, value, "TextVerJust"); }
        }
        public VdConstDimTextMovement TextMovement
        {
            get { return mTextMovement; }
            set { Set(ref mTextMovement, value, "TextMovement"); }
        }
        public string DiameterSymbol
        {
            get { return mDiameterSymbol; }
            set { Set(ref mDiameterSymbol, value, "DiameterSymbol"); }
        }
        public string RadialSymbol
        {
            get { return mRadialSymbol; }
            set { Set(ref mRadialSymbol, value, "RadialSymbol"); }
        }
        public bool LineForced
        {
            get { return mLineForced; }
            set { Set(ref mLineForced, value, "LineForced"); }
        }
        public bool TextBackGroundMask
        {
            get { return mTextBackGroundMask; }
            set { Set(ref mTextBackGroundMask, value, "TextBackGroundMask"); }
        }
        public vdColor TextBackGroundMaskColor
        {
            get { if (mTextBackGroundMaskColor == null) mTextBackGroundMaskColor = new vdColor(vdColor.ColorType.ByBlock); return mTextBackGroundMaskColor; }
            set { Set(ref mTextBackGroundMaskColor, value, "TextBackGroundMaskColor"); }
        }
        public double ExtLineFixedLength
        {
            get { return mExtLineFixedLength; }
            set { Set(ref mExtLineFixedLength, value, "ExtLineFixedLength"); }
        }
        public bool EnableExtLineFixedLength
        {
            get { return mEnableExtLineFixedLength; }
            set { Set(ref mEnableExtLineFixedLength, value, "EnableExtLineFixedLength"); }
        }
        public FractionalTypeEnum FractionalType
        {
            get { return mFractionalType; }
            set { Set(ref mFractionalType, value, "FractionalType"); }
        }
        public bool TextBackgroundMaskBorder
        {
            get { return mTextBackgroundMaskBorder; }
            set { Set(ref mTextBackgroundMaskBorder, value, "TextBackgroundMaskBorder"); }
        }
        public VdConstLineWeight TextBackGroundMaskBorderPenWidth
        {
            get { return mTextBackGroundMaskBorderPenWidth; }
            set { Set(ref mTextBackGroundMaskBorderPenWidth, value, "TextBackGroundMaskBorderPenWidth"); }
        }
        public vdColor TextBackGroundMaskBorderColor
        {
            get { if (mTextBackGroundMaskBorderColor == null) mTextBackGroundMaskBorderColor = new vdColor(vdColor.ColorType.ByBlock); return mTextBackGroundMaskBorderColor; }
            set { Set(ref mTextBackGroundMaskBorderColor, value, "TextBackGroundMaskBorderColor"); }
        }
        public double TextBackGroundMaskOffset
        {
            get { return mTextBackGroundMaskOffset; }
            set { Set(ref mTextBackGroundMaskOffset, value, "TextBackGroundMaskOffset"); }
        }
        public vdLineType DimLineLineType
        {
            get { return mDimLineLineType; }
            set { Set(ref mDimLineLineType, value, "DimLineLineType"); }
        }
        public vdLineType ExtLineLineType1
        {
            get { return mExtLineLineType1; }
            set { Set(ref mExtLineLineType1, value, "ExtLineLineType1"); }
        }
        public vdLineType ExtLineLineType2
        {
            get { return mExtLineLineType2; }
            set { Set(ref mExtLineLineType2, value, "ExtLineLineType2"); }
        }
        public VdConstLineWeight DimLineLineWeight
        {
            get { return mDimLineLineWeight; }
            set { Set(ref mDimLineLineWeight, value, "DimLineLineWeight"); }
        }
        public VdConstLineWeight ExtLineLineWeight
        {
            get { return mExtLineLineWeight; }
            set { Set(ref mExtLineLineWeight, value, "ExtLineLineWeight"); }
        }

        /// <summary>
        /// Returns false without touching the text style when the base defaults fail. Otherwise it
        /// takes the document's active text style and falls back to the collection's Standard style
        /// when none is active. The field is written directly, so no modify events or history are
        /// produced.
        /// </summary>
        internal override bool InternalsetDocumentDefaults()
        {
            if (!base.InternalsetDocumentDefaults()) return false;
            mTextStyle = Document.ActiveTextStyle;
            if (mTextStyle == null) mTextStyle = Document.TextStyles.Standard;
            return true;
        }
        public override bool Deleted
        {
            get { return base.Deleted; }
            set
            {
                // Setting the current value again does nothing, so only a real change can throw
                // below.
                if (Deleted == value) return;
                // Deleting is refused when this is the document's default dimension style or when
                // InternalIsTableObjectDependOn reports another table object using it. Undeleting
                // never throws, and a style without a document can always be deleted.
                if (value && Document != null && (Document.DimStyles.IsDefault(this) || Document.InternalIsTableObjectDependOn(this, true)))
                    throw new Exceptions.CannotDeleteException(this);
                base.Deleted = value;
            }
        }
        /// <summary>
        /// Reports the table objects this style refers to. When AddSearchObject returns false,
        /// nothing is added.
        /// </summary>
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            if (!args.AddSearchObject(this)) return;
            base.GetTableDependecies(args);
            // Stops once the search has found its object or when this style is deleted, so a
            // deleted style contributes none of its references.
            if (args.IsObjectFound || Deleted) return;
            // Only the six table references are added, possibly as nulls; colors, weights and
            // numeric settings are not table objects.
            args.AddItem(mTextStyle);
            args.AddItem(mArrowBlock);
            args.AddItem(mArrowBlock2);
            args.AddItem(mDimLineLineType);
            args.AddItem(mExtLineLineType1);
            args.AddItem(mExtLineLineType2);
        }
        public override string ToString()
        {
            // Goes through the Name getter, so an unnamed style prints as "Standard".
            return Name;
        }
        public override void MatchProperties(vdPrimary from, vdDocument thisdocument)
        {
            // Copying a style onto itself would only re-raise events for unchanged values, so it
            // returns at once.
            if (this == from) return;
            base.MatchProperties(from, thisdocument);
            vdDimstyle source = from as vdDimstyle;
            // A source that is not a vdDimstyle gets only the base properties copied.
            if (source == null) return;
            // Uses the setter, so copying the name can throw InvalidTableNameException or rename
            // this style inside its owning collection before any other property is copied.
            Name = source.Name;
            VisibleOnForms = source.VisibleOnForms;
            // A block from a different document is copied into thisdocument's Blocks through
            // InsertCopyOf, and that copy is referenced. If thisdocument is null, the source block
            // is null, or both already share the document, the same block object is referenced.
            // For example, a style matched from another drawing gets its own arrow block instead
            // of a cross-document reference.
            ArrowBlock = (thisdocument != null && source.ArrowBlock != null && source.ArrowBlock.Document != thisdocument) ? thisdocument.Blocks.InsertCopyOf(source.ArrowBlock) : source.ArrowBlock;
            ArrowBlock2 = (thisdocument != null && source.ArrowBlock2 != null && source.ArrowBlock2.Document != thisdocument) ? thisdocument.Blocks.InsertCopyOf(source.ArrowBlock2) : source.ArrowBlock2;
            ArrowSize = source.ArrowSize;
            DecimalPrecision = source.DecimalPrecision;
            DimAdec = source.DimAdec;
            DimAunit = source.DimAunit;
            DimaZin = source.DimaZin;
            // Reads the source's backing field, not its getter, so a source color that was never
            // created is not forced into existence. In that case this style keeps its own current
            // color. When present, the color is cloned so the two styles do not share one
            // instance.
            if (source.mDimLineColor != null) DimLineColor = (vdColor)source.mDimLineColor.Clone();
            DimLunit = source.DimLunit;
            DimTm = source.DimTm;
            DimTol = source.DimTol;
            DimTp = source.DimTp;
            DimZin = source.DimZin;
            if (source.mExtLineColor != null) ExtLineColor = (vdColor)source.mExtLineColor.Clone();
            ExtLineDist1 = source.ExtLineDist1;
            ExtLineDist2 = source.ExtLineDist2;
            ExtLineVisible = source.ExtLineVisible;
            LinearScaleFactor = source.LinearScaleFactor;
            LineIsInvisible = source.LineIsInvisible;
            PostString = source.PostString;
            ScaleFactor = source.ScaleFactor;
            if (source.mTextColor != null) TextColor = (vdColor)source.mTextColor.Clone();
            TextDist = source.TextDist;
            TextHeight = source.TextHeight;
            TextHorRotation = source.TextHorRotation;
            // Same cross-document rule as the arrow blocks, using the target document's TextStyles
            // collection.
            TextStyle = (thisdocument != null && source.TextStyle != null && source.TextStyle.Document != thisdocument) ? thisdocument.TextStyles.InsertCopyOf(source.TextStyle) : source.TextStyle;
            TextVerJust = source.TextVerJust;
            TextMovement = source.TextMovement;
            DiameterSymbol = source.DiameterSymbol;
            RadialSymbol = source.RadialSymbol;
            LineForced = source.LineForced;
            TextBackGroundMask = source.TextBackGroundMask;
            if (source.mTextBackGroundMaskColor != null) TextBackGroundMaskColor = (vdColor)source.mTextBackGroundMaskColor.Clone();
            ExtLineFixedLength = source.ExtLineFixedLength;
            EnableExtLineFixedLength = source.EnableExtLineFixedLength;
            FractionalType = source.FractionalType;
            TextBackgroundMaskBorder = source.TextBackgroundMaskBorder;
            TextBackGroundMaskBorderPenWidth = source.TextBackGroundMaskBorderPenWidth;
            if (source.mTextBackGroundMaskBorderColor != null) TextBackGroundMaskBorderColor = (vdColor)source.mTextBackGroundMaskBorderColor.Clone();
            TextBackGroundMaskOffset = source.TextBackGroundMaskOffset;
            // The three line types follow the same rule through the target document's LineTypes
            // collection.
            DimLineLineType = (thisdocument != null && source.DimLineLineType != null && source.DimLineLineType.Document != thisdocument) ? thisdocument.LineTypes.InsertCopyOf(source.DimLineLineType) : source.DimLineLineType;
            ExtLineLineType1 = (thisdocument != null && source.ExtLineLineType1 != null && source.ExtLineLineType1.Document != thisdocument) ? thisdocument.LineTypes.InsertCopyOf(source.ExtLineLineType1) : source.ExtLineLineType1;
            ExtLineLineType2 = (thisdocument != null && source.ExtLineLineType2 != null && source.ExtLineLineType2.Document != thisdocument) ? thisdocument.LineTypes.InsertCopyOf(source.ExtLineLineType2) : source.ExtLineLineType2;
            DimLineLineWeight = source.DimLineLineWeight;
            ExtLineLineWeight = source.ExtLineLineWeight;
        }
        public int GetCompareHashCode()
        {
            // The name is upper-cased with the invariant culture before hashing, so "Dim1" and
            // "DIM1" give the same code, and an unnamed style hashes as "STANDARD".
            return Name.ToUpperInvariant().GetHashCode();
        }
        public override void Serialize(Serializer serializer)
        {
            // The base data is written first. Each key written here must match a case in
            // DeSerialize, or the value is not restored.
            base.Serialize(serializer);
            // Writes the raw field, so an unnamed style that was never read is written as null
            // rather than "Standard".
            serializer.Serialize(mName, "Name");
            // Only the non-default false is written; a missing key leaves the field's initial true
            // on load.
            if (!mVisibleOnForms) serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
            serializer.Serialize(mArrowBlock, "ArrowBlock");
            serializer.Serialize(mArrowBlock2, "ArrowBlock2");
            serializer.Serialize(mArrowSize, "ArrowSize");
            serializer.Serialize(mDecimalPrecision, "DecimalPrecision");
            serializer.Serialize(mDimAdec, "DimAdec");
            serializer.Serialize(mDimAunit, "DimAunit");
            serializer.Serialize(mDimaZin, "DimaZin");
            // Colors are written only when they exist. A style whose color getter was never read
            // reloads with null and shows ByBlock again on first read.
            if (mDimLineColor != null) serializer.Serialize(mDimLineColor, "DimLineColor");
            serializer.Serialize(mDimLunit, "DimLunit");
            serializer.Serialize(mDimTm, "DimTm");
            serializer.Serialize(mDimTol, "DimTol");
            serializer.Serialize(mDimTp, "DimTp");
            serializer.Serialize(mDimZin, "DimZin");
            if (mExtLineColor != null) serializer.Serialize(mExtLineColor, "ExtLineColor");
            serializer.Serialize(mExtLineDist1, "ExtLineDist1");
            serializer.Serialize(mExtLineDist2, "ExtLineDist2");
            serializer.Serialize(mExtLineVisible, "ExtLineVisible");
            serializer.Serialize(mLinearScaleFactor, "LinearScaleFactor");
            serializer.Serialize(mLineIsInvisible, "LineIsInvisible");
            serializer.Serialize(mPostString, "PostString");
            serializer.Serialize(mScaleFactor, "ScaleFactor");
            if (mTextColor != null) serializer.Serialize(mTextColor, "TextColor");
            serializer.Serialize(mTextDist, "TextDist");
            serializer.Serialize(mTextHeight, "TextHeight");
            serializer.Serialize(mTextHorRotation, "TextHorRotation");
            serializer.Serialize(mTextStyle, "TextStyle");
            serializer.Serialize(mTextVerJust, "TextVerJust");
            serializer.Serialize(mTextMovement, "TextMovement");
            serializer.Serialize(mDiameterSymbol, "DiameterSymbol");
            serializer.Serialize(mRadialSymbol, "RadialSymbol");
            serializer.Serialize(mLineForced, "LineForced");
            serializer.Serialize(mTextBackGroundMask, "TextBackGroundMask");
            if (mTextBackGroundMaskColor != null) serializer.Serialize(mTextBackGroundMaskColor, "TextBackGroundMaskColor");
            serializer.Serialize(mExtLineFixedLength, "ExtLineFixedLength");
            serializer.Serialize(mEnableExtLineFixedLength, "EnableExtLineFixedLength");
            serializer.Serialize(mFractionalType, "FractionalType");
            serializer.Serialize(mTextBackgroundMaskBorder, "TextBackgroundMaskBorder");
            serializer.Serialize(mTextBackGroundMaskBorderPenWidth, "TextBackGroundMaskBorderPenWidth");
            if (mTextBackGroundMaskBorderColor != null) serializer.Serialize(mTextBackGroundMaskBorderColor, "TextBackGroundMaskBorderColor");
            serializer.Serialize(mTextBackGroundMaskOffset, "TextBackGroundMaskOffset");
            serializer.Serialize(mDimLineLineType, "DimLineLineType");
            serializer.Serialize(mExtLineLineType1, "ExtLineLineType1");
            serializer.Serialize(mExtLineLineType2, "ExtLineLineType2");
            serializer.Serialize(mDimLineLineWeight, "DimLineLineWeight");
            serializer.Serialize(mExtLineLineWeight, "ExtLineLineWeight");
        }
        /// <summary>
        /// Returns true when the key was handled here or by the base, and false for a key neither
        /// one knows.
        /// </summary>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base gets the first chance at every key, so a key the base handles never reaches
            // the switch below.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            // Each case unboxes the value to the field's exact type. A value boxed as another
            // numeric type, such as an int for DecimalPrecision, throws InvalidCastException.
            // Fields are written directly, so loading raises no modify events, records no history
            // and does not rename the style in its owner.
            switch (fieldname)
            {
                case "Name": mName = (string)value; break;
                case "VisibleOnForms": mVisibleOnForms = (bool)value; break;
                case "ArrowBlock": mArrowBlock = (vdBlock)value; break;
                case "ArrowBlock2": mArrowBlock2 = (vdBlock)value; break;
                case "ArrowSize": mArrowSize = (double)value; break;
                case "DecimalPrecision": mDecimalPrecision = (short)value; break;
                case "DimAdec": mDimAdec = (short)value; break;
                case "DimAunit": mDimAunit = (AUnits.AUnitType)value; break;
                case "DimaZin": mDimaZin = (AUnits.AZeroSuppression)value; break;
                case "DimLineColor": mDimLineColor = (vdColor)value; break;
                case "DimLunit": mDimLunit = (LUnits.LUnitType)value; break;
                case "DimTm": mDimTm = (double)value; break;
                case "DimTol": mDimTol = (bool)value; break;
                case "DimTp": mDimTp = (double)value; break;
                case "DimZin": mDimZin = (LUnits.LZeroSuppression)value; break;
                case "ExtLineColor": mExtLineColor = (vdColor)value; break;
                case "ExtLineDist1": mExtLineDist1 = (double)value; break;
                case "ExtLineDist2": mExtLineDist2 = (double)value; break;
                case "ExtLineVisible": mExtLineVisible = (bool)value; break;
                case "LinearScaleFactor": mLinearScaleFactor = (double)value; break;
                case "LineIsInvisible": mLineIsInvisible = (bool)value; break;
                case "PostString": mPostString = (string)value; break;
                case "ScaleFactor": mScaleFactor = (double)value; break;
                case "TextColor": mTextColor = (vdColor)value; break;
                case "TextDist": mTextDist = (double)value; break;
                case "TextHeight": mTextHeight = (double)value; break;
                case "TextHorRotation": mTextHorRotation = (VdConstDimTextHorRot)value; break;
                case "TextStyle": mTextStyle = (vdTextstyle)value; break;
                case "TextVerJust": mTextVerJust = (VdConstDimTextVerJust)value; break;
                case "TextMovement": mTextMovement = (VdConstDimTextMovement)value; break;
                case "DiameterSymbol": mDiameterSymbol = (string)value; break;
                case "RadialSymbol": mRadialSymbol = (string)value; break;
                case "LineForced": mLineForced = (bool)value; break;
                case "TextBackGroundMask": mTextBackGroundMask = (bool)value; break;
                case "TextBackGroundMaskColor": mTextBackGroundMaskColor = (vdColor)value; break;
                case "ExtLineFixedLength": mExtLineFixedLength = (double)value; break;
                case "EnableExtLineFixedLength": mEnableExtLineFixedLength = (bool)value; break;
                case "FractionalType": mFractionalType = (FractionalTypeEnum)value; break;
                case "TextBackgroundMaskBorder": mTextBackgroundMaskBorder = (bool)value; break;
                case "TextBackGroundMaskBorderPenWidth": mTextBackGroundMaskBorderPenWidth = (VdConstLineWeight)value; break;
                case "TextBackGroundMaskBorderColor": mTextBackGroundMaskBorderColor = (vdColor)value; break;
                case "TextBackGroundMaskOffset": mTextBackGroundMaskOffset = (double)value; break;
                case "DimLineLineType": mDimLineLineType = (vdLineType)value; break;
                case "ExtLineLineType1": mExtLineLineType1 = (vdLineType)value; break;
                case "ExtLineLineType2": mExtLineLineType2 = (vdLineType)value; break;
                case "DimLineLineWeight": mDimLineLineWeight = (VdConstLineWeight)value; break;
                case "ExtLineLineWeight": mExtLineLineWeight = (VdConstLineWeight)value; break;
                // Unknown keys are left to the caller. Fields whose keys never appear keep their
                // declared defaults, including null colors and the true of mVisibleOnForms.
                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Converts dimension styles to their name and back, derived straight from TypeConverter so the style is not expanded.
    /// </summary>
    public class DimstyleTypeConverterNoExpand : TypeConverter
    {
        /// <summary>
        /// Tells the property grid to offer a list of choices, which GetStandardValues supplies.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Without a context there is no way to reach a document, so text input is refused.
            if (context == null) return false;
            if (sourceType == typeof(String)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Only strings are handled here; other values go to the base TypeConverter.
            if (!(value is String)) return base.ConvertFrom(context, culture, value);
            try
            {
                // Looks up the typed name in the context's document. A name with no match yields
                // the collection's Standard style instead of null. For example, typing "Missing"
                // selects Standard.
                vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
                object retValue = doc.DimStyles.FindName((String)value);
                if (retValue == null) retValue = doc.DimStyles.Standard;
                return retValue;
            }
            catch
            {
                // Any exception in the lookup becomes a NotSupportedException naming the typed
                // text. This includes the NullReferenceException raised when no document is found.
                throw new NotSupportedException("Can not convert '" + (String)value + "' to type Dimstyle");
            }
        }
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Without a document the grid gets an empty list rather than an error.
            vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
            if (doc == null) return new TypeConverter.StandardValuesCollection(new string[0]);
            // The choices come from the collection's GetNotDeletedItemsAndVisibleOnForms.
            return new TypeConverter.StandardValuesCollection(doc.DimStyles.GetNotDeletedItemsAndVisibleOnForms());
        }
    }
}
