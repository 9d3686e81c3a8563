/*
 * Describes a dimension figure and builds its drawable parts on demand. Each style-backed setting
 * first looks in a per-dimension override dictionary and otherwise reads the vdDimstyle, or a
 * fixed constant when there is no style. CalculateEntities turns the definition points into a
 * cached list of lines, arrows and one text in world coordinates. Draw, BoundingBox, Explode and
 * the TextPosition getter all read that cache, and Update clears it. When a line or polyline is
 * set as ReferenceObj, the dimension listens for its changes and copies its points into DefPoint1
 * and DefPoint2. Serialize writes each override as an "Overwrite_" field, which DeSerialize parses
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A linear (rotated or aligned), radial, diameter or angular dimension: extension lines, dimension line, arrows and the measured text,
    /// with the settings of its vdDimstyle unless the dimension overrides them.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("8E4A6C29-3D1F-4B87-A5E2-9C7B1D3F5A84"), ComDefaultInterface(typeof(IvdDimension))]
    public class vdDimension : vdFigure, IvdDimension, IvdReferenceObj
    {
        /// <summary>The style settings a dimension can override; bit n of DimOverwriteValue (DimOverwriteValueEx for n of 32 and more) tells whether setting n is overridden.</summary>
        public enum DimOverWrite
        {
            /// <summary>
            /// Each value is both the key in mOverwrites and a bit index: values 0 to 31 are bits
            /// of DimOverwriteValue, and values 32 and up are bits of DimOverwriteValueEx after
            /// subtracting 32. The member name is also the modify-event name and the stored field
            /// suffix, so renaming a member changes the serialized field names.
            /// </summary>
            ArrowBlock = 0,
            ArrowBlock2 = 1,
            ArrowSize = 2,
            DecimalPrecision = 3,
            DimAdec = 4,
            DimAunit = 5,
            DimaZin = 6,
            DimLineColor = 7,
            DimLunit = 8,
            DimTm = 9,
            DimTol = 10,
            DimTp = 11,
            DimZin = 12,
            ExtLineColor = 13,
            ExtLineDist1 = 14,
            ExtLineDist2 = 15,
            ExtLineVisible = 16,
            LinearScaleFactor = 17,
            LineIsInvisible = 18,
            PostString = 19,
            ScaleFactor = 20,
            TextColor = 21,
            TextDist = 22,
            TextHeight = 23,
            TextHorRotation = 24,
            TextStyle = 25,
            TextVerJust = 26,
            TextMovement = 27,
            DiameterSymbol = 28,
            RadialSymbol = 29,
            LineForced = 30,
            /// <summary>
            /// Being value 31, this sets 1 &lt;&lt; 31, the sign bit, so DimOverwriteValue is
            /// negative whenever this setting is overridden.
            /// </summary>
            TextBackGroundMask = 31,
            /// <summary>
            /// This is the first value counted in DimOverwriteValueEx, where it becomes bit 0 (32 -
            /// 32).
            /// </summary>
            TextBackGroundMaskColor = 32,
            ExtLineFixedLength = 33,
            EnableExtLineFixedLength = 34,
            FractionalType = 35,
            TextBackgroundMaskBorder = 36,
            TextBackGroundMaskBorderPenWidth = 37,
            TextBackGroundMaskBorderColor = 38,
            TextBackGroundMaskOffset = 39,
            DimLineLineType = 40,
            ExtLineLineType1 = 41,
            ExtLineLineType2 = 42,
            DimLineLineWeight = 43,
            /// <summary>
            /// The highest value, 44, becomes bit 12 of DimOverwriteValueEx, so that mask never
            /// goes above 8191.
            /// </summary>
            ExtLineLineWeight = 44,
        }

        /// <summary>
        /// Supplies every setting that has no override. When it is null, each getter falls back to
        /// the constant it passes to Get&lt;T&gt;.
        /// </summary>
        vdDimstyle mStyle;
        /// <summary>
        /// A new dimension is linear and measured along Rotation until dimType is changed.
        /// </summary>
        VdConstDimType mDimType = VdConstDimType.dim_Rotated;
        /// <summary>
        /// Linear types measure from DefPoint1 to DefPoint2. Radial and diameter types run from
        /// DefPoint1 to LinePosition. Angular uses DefPoint1 as the center and DefPoint3 and
        /// DefPoint4 as points on the two legs.
        /// </summary>
        gPoint mDefPoint1 = new gPoint(), mDefPoint2 = new gPoint(), mDefPoint3 = new gPoint(), mDefPoint4 = new gPoint();
        gPoint mLinePosition = new gPoint();
        /// <summary>
        /// Null means no position has been computed yet. CalculateEntities fills in the default
        /// here unless the user chose the position.
        /// </summary>
        gPoint mTextPosition;
        string mDimText = "";
        double mRotation, mOblique, mHorizontalRotation;
        /// <summary>
        /// Any negative value, -1 by default, means "measure from the points"; 0 or more is a fixed
        /// value to show.
        /// </summary>
        double mMeasurement = -1.0;
        VdConstDimAngularType mAngularType = VdConstDimAngularType.Angle;
        Vector mExtrusionVector = new Vector();
        vdBlock mUserBlock;
        bool mDimTextAlignToView;
        int mDimTextAlignToViewSize;
        /// <summary>
        /// Values are stored boxed and unboxed by Get&lt;T&gt; with a direct cast, so each one must
        /// be boxed as exactly the property's type (for example a double for ArrowSize, not an
        /// int).
        /// </summary>
        Dictionary<DimOverWrite, object> mOverwrites = new Dictionary<DimOverWrite, object>();
        [IgnoreFromObjectWalker]
        vdEntities mEntities;

        /// <summary>
        /// Leaves mStyle null, so every style-backed getter returns its fixed constant until a
        /// style is set.
        /// </summary>
        public vdDimension() { }
        /// <summary>
        /// The document is attached before setDocumentDefaults because the defaults are read from
        /// it; InternalsetDocumentDefaults takes Document.ActiveDimStyle.
        /// </summary>
        public vdDimension(vdDocument document)
            : this()
        {
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }

        /// <summary>
        /// An override wins even when its value is null. Otherwise the style value, or the caller's
        /// fallback constant, is cast to T, and a null gives default(T). Example: ArrowSize with no
        /// style and no override receives a boxed 0.18 and returns 0.18.
        /// </summary>
        T Get<T>(DimOverWrite item, object styleValue)
        {
            object value;
            if (mOverwrites.TryGetValue(item, out value)) return (T)value;
            return (styleValue == null) ? default(T) : (T)styleValue;
        }
        /// <summary>
        /// Records an override even when the value equals the style's, so the dimension stops
        /// following later style edits until RemoveOverwriteValue is called.
        /// </summary>
        void SetOverwrite(DimOverWrite item, object value)
        {
            string name = item.ToString();
            // A false result from RaiseOnBeforeModify cancels the change: no history is written
            // and the dictionary is left as it was.
            if (!RaiseOnBeforeModify(name, value)) return;
            AddHistory(name, value);
            mOverwrites[item] = value;
            RaiseOnAfterModify(name);
        }
        /// <summary>
        /// True for any stored override, including one whose value matches the style.
        /// </summary>
        public bool HasOverwritevalue(DimOverWrite value)
        {
            return mOverwrites.ContainsKey(value);
        }
        /// <summary>Drops the override of a setting so the style's value is used again.</summary>
        public void RemoveOverwriteValue(DimOverWrite value)
        {
            // Returns without raising any modify events when the setting is not overridden.
            if (!mOverwrites.ContainsKey(value)) return;
            if (!RaiseOnBeforeModify(value.ToString(), null)) return;
            mOverwrites.Remove(value);
            RaiseOnAfterModify(value.ToString());
        }
        [Browsable(false)]
        public int DimOverwriteValue
        {
            // Computed fresh from the keys on each read, and only for values below 32. Example:
            // overrides of ArrowSize (2) and TextColor (21) give 4 | 2097152 = 2097156.
            get { int v = 0; foreach (DimOverWrite d in mOverwrites.Keys) if ((int)d < 32) v |= 1 << (int)d; return v; }
        }
        [Browsable(false)]
        public int DimOverwriteValueEx
        {
            // Example: an override of DimLineLineType (40) sets bit 8, so the result is 256.
            get { int v = 0; foreach (DimOverWrite d in mOverwrites.Keys) if ((int)d >= 32) v |= 1 << ((int)d - 32); return v; }
        }

        #region properties
        /// <summary>
        /// Every getter below reads this on each call, so changing the style changes every setting
        /// that is not overridden.
        /// </summary>
        public vdDimstyle Style
        {
            get { return mStyle; }
            set { Set(ref mStyle, value, "Style"); }
        }
        public VdConstDimType dimType
        {
            get { return mDimType; }
            set { Set(ref mDimType, value, "dimType"); }
        }
        public gPoint DefPoint1
        {
            get { return mDefPoint1; }
            // The getter returns the stored instance itself, so code that edits the returned point
            // changes the dimension without going through Set.
            set { Set(ref mDefPoint1, new gPoint(value), "DefPoint1"); }
        }
        public gPoint DefPoint2
        {
            get { return mDefPoint2; }
            set { Set(ref mDefPoint2, new gPoint(value), "DefPoint2"); }
        }
        public gPoint DefPoint3
        {
            get { return mDefPoint3; }
            set { Set(ref mDefPoint3, new gPoint(value), "DefPoint3"); }
        }
        public gPoint DefPoint4
        {
            get { return mDefPoint4; }
            set { Set(ref mDefPoint4, new gPoint(value), "DefPoint4"); }
        }
        /// <summary>A point the dimension line (or the arc of an angular dimension) passes through.</summary>
        public gPoint LinePosition
        {
            get { return mLinePosition; }
            set { Set(ref mLinePosition, new gPoint(value), "LinePosition"); }
        }
        /// <summary>Where the text is placed; the middle of the dimension line while UsingDefaultTextPosition.</summary>
        public gPoint TextPosition
        {
            // When nothing is stored yet, CalculateEntities computes the default position. With a
            // UserBlock it returns before placing any text, so the getter then falls back to a new
            // point at LinePosition.
            get { if (mTextPosition == null) { CalculateEntities(); } return (mTextPosition != null) ? mTextPosition : new gPoint(mLinePosition); }
            // Does not set mUserTextPosition. Unless that flag is set (as MoveGripPointsAt does
            // first), the next Update discards the value.
            set { Set(ref mTextPosition, (value == null) ? null : new gPoint(value), "TextPosition"); }
        }
        public bool UsingDefaultTextPosition
        {
            // True when no position is stored, or when the stored one is only the computed
            // default.
            get { return mTextPosition == null || !mUserTextPosition; }
            // Setting true clears the stored position so the next build recomputes it. Setting
            // false only marks the current position, possibly still null, as user-chosen.
            set { if (value) { mUserTextPosition = false; mTextPosition = null; } else mUserTextPosition = true; }
        }
        /// <summary>
        /// Decides whether Update, CalculateEntities, Transformby and Serialize keep the stored
        /// mTextPosition or treat it as a recomputable default.
        /// </summary>
        bool mUserTextPosition;
        /// <summary>The text drawn; "" shows the measurement and "&lt;&gt;" in it stands for the measurement.</summary>
        public string dimText
        {
            get { return mDimText; }
            // Null is stored as "", so GetFormattedText and Serialize can read mDimText without a
            // null check.
            set { Set(ref mDimText, (value == null) ? "" : value, "dimText"); }
        }
        /// <summary>The direction of the dimension line of a rotated dimension, in radians.</summary>
        public double Rotation
        {
            // Read by LineDirection for rotated dimensions, and for aligned ones whose points
            // coincide. Transformby recomputes it.
            get { return mRotation; }
            set { Set(ref mRotation, value, "Rotation"); }
        }
        /// <summary>The angle of the extension lines of a linear dimension from the dimension line's normal, in radians.</summary>
        public double Oblique
        {
            get { return mOblique; }
            set { Set(ref mOblique, value, "Oblique"); }
        }
        public double HorizontalRotation
        {
            // Used as the text angle only when TextHorRotation is DIMTEXT_HORIZONTAL.
            get { return mHorizontalRotation; }
            set { Set(ref mHorizontalRotation, value, "HorizontalRotation"); }
        }
        public VdConstDimAngularType AngularType
        {
            // Length turns the angular DimLength into an arc length, which is then formatted as a
            // length instead of an angle.
            get { return mAngularType; }
            set { Set(ref mAngularType, value, "AngularType"); }
        }
        public Vector ExtrusionVector
        {
            // Never returns null; a missing vector is replaced with a new one on first read.
            get { if (mExtrusionVector == null) mExtrusionVector = new Vector(); return mExtrusionVector; }
            set { Set(ref mExtrusionVector, new Vector(value), "ExtrusionVector"); }
        }
        /// <summary>A block drawn instead of the dimension's own lines and text; null for none.</summary>
        public vdBlock UserBlock
        {
            get { return mUserBlock; }
            set { Set(ref mUserBlock, value, "UserBlock"); }
        }
        public bool DimTextAlignToView
        {
            // Copied unchanged onto the generated text in AddText, together with
            // DimTextAlignToViewSize.
            get { return mDimTextAlignToView; }
            set { Set(ref mDimTextAlignToView, value, "DimTextAlignToView"); }
        }
        public int DimTextAlignToViewSize
        {
            get { return mDimTextAlignToViewSize; }
            set { Set(ref mDimTextAlignToViewSize, value, "DimTextAlignToViewSize"); }
        }
        /// <summary>The measured value (length, or angle in radians); setting a value of 0 or more shows it instead of the measured one, a negative value measures again.</summary>
        public double Measurement
        {
            // Example: the default -1 returns the measured DimLength, while a set value of 0
            // displays 0.
            get { return (mMeasurement >= 0.0) ? mMeasurement : DimLength; }
            set { Set(ref mMeasurement, value, "Measurement"); }
        }
        public vdBlock ArrowBlock
        {
            // Arrow at the first end: p1 of a linear dimension, the start of an angular arc, or
            // DefPoint1 of a diameter. When this is null, AddArrow uses the document's
            // VDDIM_DEFAULT block.
            get { return Get<vdBlock>(DimOverWrite.ArrowBlock, Style != null ? (object)Style.ArrowBlock : null); }
            set { SetOverwrite(DimOverWrite.ArrowBlock, value); }
        }
        public vdBlock ArrowBlock2
        {
            // Arrow at the second end: p2 of a linear dimension, the end of an angular arc, or
            // LinePosition of a radial or diameter dimension.
            get { return Get<vdBlock>(DimOverWrite.ArrowBlock2, Style != null ? (object)Style.ArrowBlock2 : null); }
            set { SetOverwrite(DimOverWrite.ArrowBlock2, value); }
        }
        public double ArrowSize
        {
            // Multiplied by Scale in AddArrow and used for all three insert scales.
            get { return Get<double>(DimOverWrite.ArrowSize, Style != null ? (object)Style.ArrowSize : 0.18); }
            set { SetOverwrite(DimOverWrite.ArrowSize, value); }
        }
        public short DecimalPrecision
        {
            // Number of decimals for lengths and for tolerance values alike.
            get { return Get<short>(DimOverWrite.DecimalPrecision, Style != null ? (object)Style.DecimalPrecision : (short)4); }
            set { SetOverwrite(DimOverWrite.DecimalPrecision, value); }
        }
        public short DimAdec
        {
            // Number of decimals for angles. It applies only to angular dimensions measured as
            // Angle.
            get { return Get<short>(DimOverWrite.DimAdec, Style != null ? (object)Style.DimAdec : (short)0); }
            set { SetOverwrite(DimOverWrite.DimAdec, value); }
        }
        public AUnits.AUnitType DimAunit
        {
            get { return Get<AUnits.AUnitType>(DimOverWrite.DimAunit, Style != null ? (object)Style.DimAunit : AUnits.AUnitType.au_DecimalDegrees); }
            set { SetOverwrite(DimOverWrite.DimAunit, value); }
        }
        public AUnits.AZeroSuppression DimaZin
        {
            get { return Get<AUnits.AZeroSuppression>(DimOverWrite.DimaZin, Style != null ? (object)Style.DimaZin : AUnits.AZeroSuppression.eAZAdd); }
            set { SetOverwrite(DimOverWrite.DimaZin, value); }
        }
        public vdColor DimLineColor
        {
            // Also used as the pen color of the arrows.
            get { return Get<vdColor>(DimOverWrite.DimLineColor, Style != null ? (object)Style.DimLineColor : new vdColor(vdColor.ColorType.ByBlock)); }
            set { SetOverwrite(DimOverWrite.DimLineColor, value); }
        }
        public LUnits.LUnitType DimLunit
        {
            get { return Get<LUnits.LUnitType>(DimOverWrite.DimLunit, Style != null ? (object)Style.DimLunit : LUnits.LUnitType.lu_Decimal); }
            set { SetOverwrite(DimOverWrite.DimLunit, value); }
        }
        public double DimTm
        {
            get { return Get<double>(DimOverWrite.DimTm, Style != null ? (object)Style.DimTm : 0.0); }
            set { SetOverwrite(DimOverWrite.DimTm, value); }
        }
        /// <summary>
        /// Adds the tolerance suffix only when DimTp or DimTm is non-zero.
        /// </summary>
        public bool DimTol
        {
            get { return Get<bool>(DimOverWrite.DimTol, Style != null ? (object)Style.DimTol : false); }
            set { SetOverwrite(DimOverWrite.DimTol, value); }
        }
        public double DimTp
        {
            get { return Get<double>(DimOverWrite.DimTp, Style != null ? (object)Style.DimTp : 0.0); }
            set { SetOverwrite(DimOverWrite.DimTp, value); }
        }
        public LUnits.LZeroSuppression DimZin
        {
            get { return Get<LUnits.LZeroSuppression>(DimOverWrite.DimZin, Style != null ? (object)Style.DimZin : LUnits.LZeroSuppression.eLZAdd); }
            set { SetOverwrite(DimOverWrite.DimZin, value); }
        }
        public vdColor ExtLineColor
        {
            get { return Get<vdColor>(DimOverWrite.ExtLineColor, Style != null ? (object)Style.ExtLineColor : new vdColor(vdColor.ColorType.ByBlock)); }
            set { SetOverwrite(DimOverWrite.ExtLineColor, value); }
        }
        public double ExtLineDist1
        {
            // Gap between the measured point and the start of its extension line, scaled by Scale,
            // unless a fixed length is enabled.
            get { return Get<double>(DimOverWrite.ExtLineDist1, Style != null ? (object)Style.ExtLineDist1 : 0.0625); }
            set { SetOverwrite(DimOverWrite.ExtLineDist1, value); }
        }
        public double ExtLineDist2
        {
            // How far an extension line runs past the dimension line or arc, scaled by Scale.
            get { return Get<double>(DimOverWrite.ExtLineDist2, Style != null ? (object)Style.ExtLineDist2 : 0.18); }
            set { SetOverwrite(DimOverWrite.ExtLineDist2, value); }
        }
        public bool ExtLineVisible
        {
            get { return Get<bool>(DimOverWrite.ExtLineVisible, Style != null ? (object)Style.ExtLineVisible : true); }
            set { SetOverwrite(DimOverWrite.ExtLineVisible, value); }
        }
        public double LinearScaleFactor
        {
            // Multiplies lengths only, never angles. Example: a measured 2.5 with factor 10 is
            // formatted as 25.
            get { return Get<double>(DimOverWrite.LinearScaleFactor, Style != null ? (object)Style.LinearScaleFactor : 1.0); }
            set { SetOverwrite(DimOverWrite.LinearScaleFactor, value); }
        }
        public bool LineIsInvisible
        {
            // Hides only the dimension line or arc. Arrows, extension lines and text are still
            // built.
            get { return Get<bool>(DimOverWrite.LineIsInvisible, Style != null ? (object)Style.LineIsInvisible : false); }
            set { SetOverwrite(DimOverWrite.LineIsInvisible, value); }
        }
        public string PostString
        {
            get { return Get<string>(DimOverWrite.PostString, Style != null ? (object)Style.PostString : ""); }
            set { SetOverwrite(DimOverWrite.PostString, value); }
        }
        public double ScaleFactor
        {
            // Read through Scale, which treats zero or a negative value as 1.
            get { return Get<double>(DimOverWrite.ScaleFactor, Style != null ? (object)Style.ScaleFactor : 1.0); }
            set { SetOverwrite(DimOverWrite.ScaleFactor, value); }
        }
        public vdColor TextColor
        {
            get { return Get<vdColor>(DimOverWrite.TextColor, Style != null ? (object)Style.TextColor : new vdColor(vdColor.ColorType.ByBlock)); }
            set { SetOverwrite(DimOverWrite.TextColor, value); }
        }
        public double TextDist
        {
            get { return Get<double>(DimOverWrite.TextDist, Style != null ? (object)Style.TextDist : 0.09); }
            set { SetOverwrite(DimOverWrite.TextDist, value); }
        }
        public double TextHeight
        {
            get { return Get<double>(DimOverWrite.TextHeight, Style != null ? (object)Style.TextHeight : 0.18); }
            set { SetOverwrite(DimOverWrite.TextHeight, value); }
        }
        public VdConstDimTextHorRot TextHorRotation
        {
            get { return Get<VdConstDimTextHorRot>(DimOverWrite.TextHorRotation, Style != null ? (object)Style.TextHorRotation : VdConstDimTextHorRot.DIMTEXT_ALIGN); }
            set { SetOverwrite(DimOverWrite.TextHorRotation, value); }
        }
        public vdTextstyle TextStyle
        {
            get { return Get<vdTextstyle>(DimOverWrite.TextStyle, Style != null ? (object)Style.TextStyle : null); }
            set { SetOverwrite(DimOverWrite.TextStyle, value); }
        }
        public VdConstDimTextVerJust TextVerJust
        {
            // Tested as flags in DefaultTextPosition; ABOVE is checked first.
            get { return Get<VdConstDimTextVerJust>(DimOverWrite.TextVerJust, Style != null ? (object)Style.TextVerJust : VdConstDimTextVerJust.DIMTEXT_ABOVE); }
            set { SetOverwrite(DimOverWrite.TextVerJust, value); }
        }
        public VdConstDimTextMovement TextMovement
        {
            get { return Get<VdConstDimTextMovement>(DimOverWrite.TextMovement, Style != null ? (object)Style.TextMovement : VdConstDimTextMovement.KeepDimLineWithText); }
            set { SetOverwrite(DimOverWrite.TextMovement, value); }
        }
        public string DiameterSymbol
        {
            get { return Get<string>(DimOverWrite.DiameterSymbol, Style != null ? (object)Style.DiameterSymbol : "%%c"); }
            set { SetOverwrite(DimOverWrite.DiameterSymbol, value); }
        }
        public string RadialSymbol
        {
            get { return Get<string>(DimOverWrite.RadialSymbol, Style != null ? (object)Style.RadialSymbol : "R"); }
            set { SetOverwrite(DimOverWrite.RadialSymbol, value); }
        }
        public bool LineForced
        {
            get { return Get<bool>(DimOverWrite.LineForced, Style != null ? (object)Style.LineForced : false); }
            set { SetOverwrite(DimOverWrite.LineForced, value); }
        }
        public bool TextBackGroundMask
        {
            get { return Get<bool>(DimOverWrite.TextBackGroundMask, Style != null ? (object)Style.TextBackGroundMask : false); }
            set { SetOverwrite(DimOverWrite.TextBackGroundMask, value); }
        }
        public vdColor TextBackGroundMaskColor
        {
            get { return Get<vdColor>(DimOverWrite.TextBackGroundMaskColor, Style != null ? (object)Style.TextBackGroundMaskColor : new vdColor(vdColor.ColorType.ByBlock)); }
            set { SetOverwrite(DimOverWrite.TextBackGroundMaskColor, value); }
        }
        public double ExtLineFixedLength
        {
            // When EnableExtLineFixedLength is true, the extension line starts this far (scaled)
            // before the dimension-line end instead of ExtLineDist1 from the measured point.
            get { return Get<double>(DimOverWrite.ExtLineFixedLength, Style != null ? (object)Style.ExtLineFixedLength : 0.0); }
            set { SetOverwrite(DimOverWrite.ExtLineFixedLength, value); }
        }
        public bool EnableExtLineFixedLength
        {
            get { return Get<bool>(DimOverWrite.EnableExtLineFixedLength, Style != null ? (object)Style.EnableExtLineFixedLength : false); }
            set { SetOverwrite(DimOverWrite.EnableExtLineFixedLength, value); }
        }
        public FractionalTypeEnum FractionalType
        {
            get { return Get<FractionalTypeEnum>(DimOverWrite.FractionalType, Style != null ? (object)Style.FractionalType : FractionalTypeEnum.Horizontal); }
            set { SetOverwrite(DimOverWrite.FractionalType, value); }
        }
        public bool TextBackgroundMaskBorder
        {
            get { return Get<bool>(DimOverWrite.TextBackgroundMaskBorder, Style != null ? (object)Style.TextBackgroundMaskBorder : false); }
            set { SetOverwrite(DimOverWrite.TextBackgroundMaskBorder, value); }
        }
        public VdConstLineWeight TextBackGroundMaskBorderPenWidth
        {
            get { return Get<VdConstLineWeight>(DimOverWrite.TextBackGroundMaskBorderPenWidth, Style != null ? (object)Style.TextBackGroundMaskBorderPenWidth : VdConstLineWeight.LW_0); }
            set { SetOverwrite(DimOverWrite.TextBackGroundMaskBorderPenWidth, value); }
        }
        public vdColor TextBackGroundMaskBorderColor
        {
            get { return Get<vdColor>(DimOverWrite.TextBackGroundMaskBorderColor, Style != null ? (object)Style.TextBackGroundMaskBorderColor : new vdColor(vdColor.ColorType.ByBlock)); }
            set { SetOverwrite(DimOverWrite.TextBackGroundMaskBorderColor, value); }
        }
        public double TextBackGroundMaskOffset
        {
            get { return Get<double>(DimOverWrite.TextBackGroundMaskOffset, Style != null ? (object)Style.TextBackGroundMaskOffset : 0.0); }
            set { SetOverwrite(DimOverWrite.TextBackGroundMaskOffset, value); }
        }
        public vdLineType DimLineLineType
        {
            // A null line type leaves the generated line with the default it got from
            // setDocumentDefaults.
            get { return Get<vdLineType>(DimOverWrite.DimLineLineType, Style != null ? (object)Style.DimLineLineType : null); }
            set { SetOverwrite(DimOverWrite.DimLineLineType, value); }
        }
        public vdLineType ExtLineLineType1
        {
            get { return Get<vdLineType>(DimOverWrite.ExtLineLineType1, Style != null ? (object)Style.ExtLineLineType1 : null); }
            set { SetOverwrite(DimOverWrite.ExtLineLineType1, value); }
        }
        public vdLineType ExtLineLineType2
        {
            get { return Get<vdLineType>(DimOverWrite.ExtLineLineType2, Style != null ? (object)Style.ExtLineLineType2 : null); }
            set { SetOverwrite(DimOverWrite.ExtLineLineType2, value); }
        }
        public VdConstLineWeight DimLineLineWeight
        {
            // Without a style, lines fall back to LW_BYBLOCK.
            get { return Get<VdConstLineWeight>(DimOverWrite.DimLineLineWeight, Style != null ? (object)Style.DimLineLineWeight : VdConstLineWeight.LW_BYBLOCK); }
            set { SetOverwrite(DimOverWrite.DimLineLineWeight, value); }
        }
        public VdConstLineWeight ExtLineLineWeight
        {
            get { return Get<VdConstLineWeight>(DimOverWrite.ExtLineLineWeight, Style != null ? (object)Style.ExtLineLineWeight : VdConstLineWeight.LW_BYBLOCK); }
            set { SetOverwrite(DimOverWrite.ExtLineLineWeight, value); }
        }
        #endregion

        #region reference object
        /// <summary>
        /// The figure whose modifications update DefPoint1 and DefPoint2.
        /// </summary>
        vdFigure mReferenceObj;
        /// <summary>
        /// For a polyline, the index of the segment's first vertex, boxed as an int. Any other
        /// content is ignored.
        /// </summary>
        object mParam1;
        /// <summary>
        /// Keeps Connect and Disconnect from adding or removing the handler twice.
        /// </summary>
        bool mConnected;
        /// <summary>The figure the dimension measures; its changes move the definition points (the segment param1 of a polyline).</summary>
        [Browsable(false)]
        public vdFigure ReferenceObj
        {
            get { return mReferenceObj; }
            set
            {
                // Assigning the same reference again raises no events and writes no history.
                if (mReferenceObj == value) return;
                if (!RaiseOnBeforeModify("ReferenceObj", value)) return;
                AddHistory("ReferenceObj", value);
                // The old figure is unsubscribed before the field changes; otherwise it would keep
                // moving this dimension.
                Disconnect();
                mReferenceObj = value;
                Connect();
                RaiseOnAfterModify("ReferenceObj");
            }
        }
        [Browsable(false)]
        public object param1
        {
            get { return mParam1; }
            // A plain assignment with no events and no rebuild. It takes effect the next time the
            // referenced figure changes.
            set { mParam1 = value; }
        }
        void Connect()
        {
            // Also called from SetDocument, so a reference loaded by DeSerialize is subscribed
            // once a document is set.
            if (mConnected || mReferenceObj == null) return;
            mReferenceObj.OnAfterModifyObjectEx += ReferenceObj_OnAfterModifyObjectEx;
            mConnected = true;
        }
        void Disconnect()
        {
            if (!mConnected || mReferenceObj == null) return;
            mReferenceObj.OnAfterModifyObjectEx -= ReferenceObj_OnAfterModifyObjectEx;
            mConnected = false;
        }
        void ReferenceObj_OnAfterModifyObjectEx(object sender, string propertyname)
        {
            // Deletion is handled through the ReferenceObj property, so the handler is
            // unsubscribed and the change recorded. No points are copied in this case.
            if (propertyname == "Deleted" && mReferenceObj != null && mReferenceObj.Deleted) { ReferenceObj = null; return; }
            vdLine line = mReferenceObj as vdLine;
            vdPolyline pline = mReferenceObj as vdPolyline;
            // A line is followed only by linear dimensions. Radial, diameter and angular types
            // keep their points.
            if (line != null && (mDimType == VdConstDimType.dim_Aligned || mDimType == VdConstDimType.dim_Rotated))
            {
                // Fields are assigned directly rather than through the DefPoint properties, so
                // these moves raise no modify events of their own.
                mDefPoint1 = new gPoint(line.StartPoint);
                mDefPoint2 = new gPoint(line.EndPoint);
            }
            else if (pline != null && mParam1 is int && (int)mParam1 >= 0 && (int)mParam1 + 1 < pline.VertexList.Count)
            {
                int i = (int)mParam1;
                mDefPoint1 = new gPoint(pline.VertexList[i]);
                mDefPoint2 = new gPoint(pline.VertexList[i + 1]);
            }
            // Update clears the cached entities and the default text position, so the next draw
            // rebuilds them from the new points.
            Invalidate();
            Update();
        }
        /// <summary>False when the referenced figure is in the selection too: the dimension then follows it.</summary>
        public bool ShouldBeTransformed(vdSelection selset, bool Disconnect)
        {
            // True when there is no reference or it is not selected. When the reference is
            // selected too, the dimension follows it instead of being moved itself.
            if (mReferenceObj == null || !selset.FindItem(mReferenceObj)) return true;
            return false;
        }
        void ISupportResolveReferenceObjects.ResolveReferences(vdFigure sourcefigure, ResolveReferenceObjects referenceObjects)
        {
            IvdReferenceObj fig = sourcefigure as IvdReferenceObj;
            // The resolver maps the source dimension's reference to its counterpart; the
            // ReferenceObj setter then subscribes to it.
            if (fig != null) ReferenceObj = referenceObjects.AddReference(fig.ReferenceObj);
        }
        void ISupportResolveReferenceObjects.OnAddToSameSelection(vdSelection selset) { }
        #endregion

        #region measure and layout
        Vector LineDirection
        {
            get
            {
                // An aligned dimension follows the line between its two points. When Normalize
                // reports failure (points that coincide), it falls back to Rotation.
                if (mDimType == VdConstDimType.dim_Aligned)
                {
                    Vector v = new Vector(mDefPoint2 - mDefPoint1);
                    if (v.Normalize()) return v;
                }
                // Example: a Rotation of 0 gives (1, 0, 0), and π/2 gives about (0, 1, 0).
                return new Vector(Math.Cos(mRotation), Math.Sin(mRotation), 0.0);
            }
        }
        static gPoint Project(gPoint p, gPoint origin, Vector dir)
        {
            // t is the dot product of (p - origin) with dir, so dir must be a unit vector.
            // Example: origin (0,2), dir (1,0), p (3,0) gives t = 3 and the point (3,2).
            double t = (p.x - origin.x) * dir.x + (p.y - origin.y) * dir.y + (p.z - origin.z) * dir.z;
            return new gPoint(origin.x + dir.x * t, origin.y + dir.y * t, origin.z + dir.z * t);
        }
        /// <summary>The measured length (or angle in radians for an angular dimension), before LinearScaleFactor.</summary>
        [Browsable(false)]
        public double DimLength
        {
            get
            {
                switch (mDimType)
                {
                    case VdConstDimType.dim_Radial:
                    case VdConstDimType.dim_Diameter:
                        // For a diameter, DefPoint1 and LinePosition are the two ends, so this is
                        // the full diameter and not a radius.
                        return gPoint.Distance(mDefPoint1, mLinePosition);
                    case VdConstDimType.dim_Angular:
                        {
                            // The counterclockwise sweep from leg 3 to leg 4, normalized by
                            // FixAngle. Example: legs at 0 and π/2 give π/2.
                            double a = Globals.FixAngle(Globals.GetAngle(mDefPoint1, mDefPoint4) - Globals.GetAngle(mDefPoint1, mDefPoint3));
                            // The radius used here is the distance to DefPoint3, not to
                            // LinePosition. Example: π/2 with DefPoint3 at distance 4 gives about
                            // 6.283.
                            if (mAngularType == VdConstDimAngularType.Length) return a * gPoint.Distance(mDefPoint1, mDefPoint3);
                            return a;
                        }
                    default:
                        {
                            Vector dir = LineDirection;
                            // Only the component along the dimension line counts. Example: points
                            // (0,0) and (3,4) measure 3 when rotated at 0, and 5 when aligned.
                            return gPoint.Distance(Project(mDefPoint1, mLinePosition, dir), Project(mDefPoint2, mLinePosition, dir));
                        }
                }
            }
        }
        /// <summary>The text shown: dimText with "&lt;&gt;" (or an empty dimText) replaced by the measurement in the style's units, its symbol and PostString.</summary>
        public string GetFormattedText()
        {
            string value;
            double m = Measurement;
            // Angles in radians are formatted with the angular unit settings and get no symbol.
            if (mDimType == VdConstDimType.dim_Angular && mAngularType == VdConstDimAngularType.Angle)
                value = new AUnits(DimAunit, DimAdec, DimaZin).FormatAngle(m);
            else
            {
                // Lengths are scaled first, then the radial or diameter symbol is put in front.
                value = new LUnits(DimLunit, DecimalPrecision, DimZin).FormatLength(m * LinearScaleFactor);
                if (mDimType == VdConstDimType.dim_Radial) value = RadialSymbol + value;
                else if (mDimType == VdConstDimType.dim_Diameter) value = DiameterSymbol + value;
            }
            // Tolerances use DimLunit and DecimalPrecision but are not scaled by
            // LinearScaleFactor. Equal values give the single symmetric form; otherwise
            // "+DimTp/-DimTm" is appended.
            if (DimTol && (DimTp != 0.0 || DimTm != 0.0))
            {
                LUnits lu = new LUnits(DimLunit, DecimalPrecision, DimZin);
                value += (DimTp == DimTm) ? " %%p" + lu.FormatLength(DimTp) : " +" + lu.FormatLength(DimTp) + "/-" + lu.FormatLength(DimTm);
            }
            // PostString comes after the tolerance.
            value += PostString;
            if (string.IsNullOrEmpty(mDimText)) return value;
            // Every "<>" is replaced by the value. A dimText without "<>" shows only its fixed
            // text.
            return mDimText.Replace("<>", value);
        }
        double Scale { get { double s = ScaleFactor; return (s > 0.0) ? s : 1.0; } }

        /// <summary>
        /// Builds one line in the dimension's document with the given pen color, line type and
        /// weight.
        /// </summary>
        vdLine NewLine(gPoint p1, gPoint p2, vdColor color, vdLineType lineType, VdConstLineWeight weight)
        {
            vdLine line = new vdLine();
            line.SetUnRegisterDocument(Document);
            line.setDocumentDefaults();
            line.StartPoint = new gPoint(p1);
            line.EndPoint = new gPoint(p2);
            line.PenColor = (vdColor)color.Clone();
            // A null line type leaves the line's default in place.
            if (lineType != null) line.LineType = lineType;
            line.LineWeight = weight;
            return line;
        }
        void AddArrow(vdEntities ents, vdBlock block, gPoint tip, double angle)
        {
            // Without a document there is no block table, so no arrow is added.
            if (Document == null) return;
            if (block == null) block = Document.Blocks.VDDIM_DEFAULT;
            // An empty or missing block produces no arrow at all rather than an empty insert.
            if (block == null || block.Entities.Count == 0) return;
            double size = ArrowSize * Scale;
            // Example: ArrowSize 0.18 with ScaleFactor 2 inserts the block at 0.36 in x, y and z.
            vdInsert ins = new vdInsert(Document, block, tip, angle, size, size, size);
            ins.PenColor = (vdColor)DimLineColor.Clone();
            ents.AddItem(ins);
        }
        void AddText(vdEntities ents, gPoint position, double angle)
        {
            vdText txt = new vdText(Document);
            txt.TextString = GetFormattedText();
            if (TextStyle != null) txt.Style = TextStyle;
            txt.Height = TextHeight * Scale;
            txt.PenColor = (vdColor)TextColor.Clone();
            txt.HorJustify = VdConstHorJust.VdTextHorCenter;
            txt.VerJustify = VdConstVerJust.VdTextVerCen;
            // Angles in (90°, 270°] are turned by π so the text is not upside down. Example: 180°
            // becomes 0 and 135° becomes -45°. The 1e-9 tolerance leaves exactly 90° unturned and
            // turns exactly 270°.
            if (TextHorRotation == VdConstDimTextHorRot.DIMTEXT_HORIZONTAL) angle = mHorizontalRotation;
            else if (angle > Math.PI / 2.0 + 1e-9 && angle <= 3.0 * Math.PI / 2.0 + 1e-9) angle -= Math.PI;
            txt.Rotation = angle;
            txt.InsertionPoint = position;
            txt.AlignToView = mDimTextAlignToView;
            txt.AlignToViewSize = mDimTextAlignToViewSize;
            txt.BackGroundMask = TextBackGroundMask;
            txt.BackGroundMaskColor = (vdColor)TextBackGroundMaskColor.Clone();
            txt.BackGroundMaskOffset = TextBackGroundMaskOffset;
            ents.AddItem(txt);
        }
        /// <summary>The text position above (or on) the dimension line at mid, for a line along angle.</summary>
        gPoint DefaultTextPosition(gPoint mid, double angle)
        {
            // Offset from the line = gap plus half the text height. Example: TextDist 0.09,
            // TextHeight 0.18 and Scale 1 give 0.18. Centered text keeps 0.
            double up = 0.0;
            VdConstDimTextVerJust just = TextVerJust;
            if ((just & VdConstDimTextVerJust.DIMTEXT_ABOVE) != 0) up = TextDist * Scale + TextHeight * Scale / 2.0;
            else if ((just & VdConstDimTextVerJust.DIMTEXT_BELOW) != 0) up = -(TextDist * Scale + TextHeight * Scale / 2.0);
            double a = Globals.FixAngle(angle);
            // Flipped on the same angle range that AddText turns, so "above" stays above the text
            // as it is read.
            if (a > Math.PI / 2.0 + 1e-9 && a <= 3.0 * Math.PI / 2.0 + 1e-9) up = -up;
            // Moves the point perpendicular to the line, to the left of the direction angle when
            // up is positive.
            return gPoint.Polar(mid, angle + Math.PI / 2.0, up);
        }
        /// <summary>Makes the lines, arrows and text of the dimension (in world coordinates).</summary>
        void CalculateEntities()
        {
            // The result is cached. Only Update, InitializeProperties and MatchProperties clear
            // it.
            if (mEntities != null) return;
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(Document);
            mEntities = ents;
            if (mUserBlock != null)
            {
                // The block is inserted at the origin with scale 1, so its contents are used in
                // world coordinates. No text is added, and mTextPosition is left unchanged.
                ents.AddItem(new vdInsert(Document, mUserBlock, new gPoint(), 0.0, 1.0, 1.0, 1.0));
                return;
            }
            double scale = Scale;
            vdColor dimColor = DimLineColor, extColor = ExtLineColor;
            gPoint textpos;
            double textangle;
            switch (mDimType)
            {
                case VdConstDimType.dim_Radial:
                case VdConstDimType.dim_Diameter:
                    {
                        // A single line from DefPoint1 to LinePosition with an outward arrow at
                        // LinePosition. A diameter also gets a reversed arrow at DefPoint1.
                        gPoint start = mDefPoint1;
                        gPoint end = mLinePosition;
                        double angle = Globals.GetAngle(start, end);
                        if (!LineIsInvisible) ents.AddItem(NewLine(start, end, dimColor, DimLineLineType, DimLineLineWeight));
                        AddArrow(ents, ArrowBlock2, end, angle);
                        if (mDimType == VdConstDimType.dim_Diameter) AddArrow(ents, ArrowBlock, start, angle + Math.PI);
                        textangle = angle;
                        textpos = DefaultTextPosition(gPoint.MidPoint(start, end), angle);
                        break;
                    }
                case VdConstDimType.dim_Angular:
                    {
                        // The arc radius comes from LinePosition, and the arc sweeps
                        // counterclockwise from the DefPoint3 leg to the DefPoint4 leg.
                        double radius = gPoint.Distance(mDefPoint1, mLinePosition);
                        double sa = Globals.GetAngle(mDefPoint1, mDefPoint3), ea = Globals.GetAngle(mDefPoint1, mDefPoint4);
                        double span = Globals.FixAngle(ea - sa);
                        // One chord per π/32 radians, with at least 8. Example: a span of π/2
                        // gives 16 chords, and a span of 0.1 gives 8.
                        int segments = Math.Max(8, (int)(span / (Math.PI / 32.0)));
                        gPoint prev = gPoint.Polar(mDefPoint1, sa, radius);
                        // When LineIsInvisible is true, the loop does not run and no chords are
                        // made.
                        for (int i = 1; i <= segments && !LineIsInvisible; i++)
                        {
                            gPoint p = gPoint.Polar(mDefPoint1, sa + span * i / segments, radius);
                            ents.AddItem(NewLine(prev, p, dimColor, DimLineLineType, DimLineLineWeight));
                            prev = p;
                        }
                        if (ExtLineVisible)
                        {
                            // Extension lines run along each leg from ExtLineDist1 out to
                            // ExtLineDist2 past the arc.
                            ents.AddItem(NewLine(gPoint.Polar(mDefPoint1, sa, ExtLineDist1 * scale), gPoint.Polar(mDefPoint1, sa, radius + ExtLineDist2 * scale), extColor, ExtLineLineType1, ExtLineLineWeight));
                            ents.AddItem(NewLine(gPoint.Polar(mDefPoint1, ea, ExtLineDist1 * scale), gPoint.Polar(mDefPoint1, ea, radius + ExtLineDist2 * scale), extColor, ExtLineLineType2, ExtLineLineWeight));
                        }
                        // Arrows are turned to the tangent of the arc, pointing away from the
                        // arc's interior at each end.
                        AddArrow(ents, ArrowBlock, gPoint.Polar(mDefPoint1, sa, radius), sa - Math.PI / 2.0);
                        AddArrow(ents, ArrowBlock2, gPoint.Polar(mDefPoint1, ea, radius), ea + Math.PI / 2.0);
                        double mida = sa + span / 2.0;
                        // The text follows the tangent at the middle of the arc.
                        textangle = mida - Math.PI / 2.0;
                        textpos = DefaultTextPosition(gPoint.Polar(mDefPoint1, mida, radius), textangle);
                        break;
                    }
                default:
                    {
                        Vector dir = LineDirection;
                        double angle = Math.Atan2(dir.y, dir.x);
                        // Both measured points are projected onto the line through LinePosition,
                        // which gives the ends of the dimension line.
                        gPoint p1 = Project(mDefPoint1, mLinePosition, dir), p2 = Project(mDefPoint2, mLinePosition, dir);
                        if (!LineIsInvisible) ents.AddItem(NewLine(p1, p2, dimColor, DimLineLineType, DimLineLineWeight));
                        if (ExtLineVisible)
                        {
                            // Each extension line runs from a measured point toward its
                            // projection.
                            AddExtLine(ents, mDefPoint1, p1, extColor, ExtLineLineType1, scale);
                            AddExtLine(ents, mDefPoint2, p2, extColor, ExtLineLineType2, scale);
                        }
                        double a12 = Globals.GetAngle(p1, p2);
                        // Both arrows point outward: the one at p1 faces away from p2.
                        AddArrow(ents, ArrowBlock, p1, a12 + Math.PI);
                        AddArrow(ents, ArrowBlock2, p2, a12);
                        textangle = angle;
                        textpos = DefaultTextPosition(gPoint.MidPoint(p1, p2), angle);
                        break;
                    }
            }
            // A user-chosen position is kept. Otherwise the computed default is stored, which is
            // what the TextPosition getter reads.
            if (!mUserTextPosition || mTextPosition == null) mTextPosition = textpos;
            AddText(ents, mTextPosition, Globals.FixAngle(textangle));
        }
        void AddExtLine(vdEntities ents, gPoint from, gPoint to, vdColor color, vdLineType lineType, double scale)
        {
            // Nothing is drawn when the measured point already lies on the dimension line.
            double len = gPoint.Distance(from, to);
            if (len == 0.0) return;
            double angle = Globals.GetAngle(from, to);
            // Example: from (0,0) to (0,2) with dist1 0.0625 and dist2 0.18 and no fixed length,
            // the line runs from (0,0.0625) to (0,2.18).
            gPoint start = EnableExtLineFixedLength ? gPoint.Polar(to, angle + Math.PI, ExtLineFixedLength * scale) : gPoint.Polar(from, angle, ExtLineDist1 * scale);
            ents.AddItem(NewLine(start, gPoint.Polar(to, angle, ExtLineDist2 * scale), color, lineType, ExtLineLineWeight));
        }
        /// <summary>Makes this an angular dimension of the angle between line 1 and line 2 (meeting where they intersect), its arc through ArcPoint.</summary>
        public void SetAngularFrom2Lines(gPoint Line1Start, gPoint Line1End, gPoint Line2Start, gPoint Line2End, gPoint ArcPoint)
        {
            gPoint center = new gPoint();
            // Parallel lines have no intersection (a count of 0), so the dimension is left
            // unchanged.
            if (Globals.IntersectionLL2D(Line1Start, Line1End, Line2Start, Line2End, center) == 0) return;
            dimType = VdConstDimType.dim_Angular;
            // For each line, the endpoint farther from the intersection marks its leg.
            gPoint p3 = gPoint.Distance(center, Line1Start) > gPoint.Distance(center, Line1End) ? Line1Start : Line1End;
            gPoint p4 = gPoint.Distance(center, Line2Start) > gPoint.Distance(center, Line2End) ? Line2Start : Line2End;
            double a3 = Globals.GetAngle(center, p3), a4 = Globals.GetAngle(center, p4), ap = Globals.GetAngle(center, ArcPoint);
            // Swaps the legs so ArcPoint lies inside the counterclockwise sweep from p3 to p4.
            // Example: legs at 0 and π/2 with ArcPoint at π swap, and the sweep from π/2 to 0 then
            // covers 3π/2.
            if (Globals.FixAngle(ap - a3) > Globals.FixAngle(a4 - a3)) { gPoint t = p3; p3 = p4; p4 = t; }
            // DefPoint2 is also set to the center, so BoundingBox's addition of DefPoint2 adds no
            // new extent.
            DefPoint1 = center;
            DefPoint2 = center;
            DefPoint3 = p3;
            DefPoint4 = p4;
            LinePosition = ArcPoint;
        }
        #endregion

        #region vdFigure overrides
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            // Drawing holds a lock on this instance so the cache is not rebuilt or read half-built
            // by another Draw call.
            lock (this)
            {
                // When ListStart returns true, the render's status is returned without drawing the
                // parts.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus res = base.Draw(render);
                if (res == vdRender.DrawStatus.Successed)
                {
                    // The cache must exist before it is enumerated below.
                    CalculateEntities();
                    foreach (vdFigure fig in mEntities)
                        if (fig.Draw(render) == vdRender.DrawStatus.Break) break;
                    res = render.StatusDraw;
                }
                // Runs whether or not the base draw succeeded.
                AfterDraw(render);
                if (ListEnd(render)) res = render.StatusDraw;
                return res;
            }
        }
        public override Box BoundingBox
        {
            get
            {
                CalculateEntities();
                Box box = new Box();
                foreach (vdFigure fig in mEntities) box.AddBox(fig.BoundingBox);
                // The definition points are added too, so the box covers the measured geometry
                // even when the parts omit it.
                box.AddPoint(mDefPoint1);
                // Radial and diameter types do not use DefPoint2, so it is left out of the box.
                if (mDimType != VdConstDimType.dim_Radial && mDimType != VdConstDimType.dim_Diameter) box.AddPoint(mDefPoint2);
                return box;
            }
        }
        public override void Update()
        {
            // Drops the parts and any computed text position, so the next CalculateEntities builds
            // both again from current values.
            mEntities = null;
            if (!mUserTextPosition) mTextPosition = null;
            base.Update();
        }
        public override vdEntities Explode()
        {
            CalculateEntities();
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(Document);
            foreach (vdFigure fig in mEntities)
            {
                // Parts that cannot be cloned as figures are skipped.
                vdFigure copy = fig.Clone(Document) as vdFigure;
                if (copy == null) continue;
                copy.Layer = Layer;
                // ByBlock colors, which most fallback settings use, are replaced by the
                // dimension's own pen color, since the clones no longer sit inside it.
                if (copy.PenColor.ByBlock) copy.PenColor = (vdColor)PenColor.Clone();
                ents.AddItem(copy);
            }
            return ents;
        }
        public override gPoints GetGripPoints()
        {
            // Grip indexes are text 0, DefPoint1 1, DefPoint2 2 and LinePosition 3, which is the
            // order MoveGripPointsAt expects. Reading TextPosition may build the parts.
            gPoints pts = new gPoints();
            pts.Add(new gPoint(TextPosition));
            pts.Add(new gPoint(mDefPoint1));
            pts.Add(new gPoint(mDefPoint2));
            pts.Add(new gPoint(mLinePosition));
            return pts;
        }
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null) return;
            gPoint d = new gPoint(dx, dy, dz);
            foreach (int i in Indexes)
            {
                // Indexes outside 0 to 3 are ignored.
                if (i == 1) DefPoint1 = mDefPoint1 + d;
                else if (i == 2) DefPoint2 = mDefPoint2 + d;
                else if (i == 3) LinePosition = mLinePosition + d;
                else if (i == 0) { mUserTextPosition = true; TextPosition = TextPosition + d; }
            }
            // A single Update after all moves rebuilds the parts once.
            Update();
        }
        public override void Transformby(Matrix mat)
        {
            // A unit segment along Rotation at DefPoint1 is transformed too, and its new angle
            // becomes the new Rotation. Example: a 90° rotation matrix turns a Rotation of 0 into
            // π/2.
            gPoint dir0 = new gPoint(mDefPoint1), dir1 = gPoint.Polar(mDefPoint1, mRotation, 1.0);
            DefPoint1 = mat.Transform(mDefPoint1);
            DefPoint2 = mat.Transform(mDefPoint2);
            DefPoint3 = mat.Transform(mDefPoint3);
            DefPoint4 = mat.Transform(mDefPoint4);
            LinePosition = mat.Transform(mLinePosition);
            // A default text position is not transformed; Update discards it and it is recomputed.
            if (mTextPosition != null && mUserTextPosition) TextPosition = mat.Transform(mTextPosition);
            Rotation = Globals.GetAngle(mat.Transform(dir0), mat.Transform(dir1));
            Update();
            base.Transformby(mat);
        }
        public override bool IsTableObjectDependOn(vdPrimary table)
        {
            // Compares by reference against the style and the user block, then asks the base
            // class.
            return object.ReferenceEquals(table, mStyle) || object.ReferenceEquals(table, mUserBlock) || base.IsTableObjectDependOn(table);
        }
        #endregion

        #region vdPrimary overrides
        internal override bool InternalsetDocumentDefaults()
        {
            if (!base.InternalsetDocumentDefaults()) return false;
            // Uses the active dimension style, or the document's Standard style when none is
            // active.
            mStyle = Document.ActiveDimStyle;
            if (mStyle == null) mStyle = Document.DimStyles.Standard;
            return true;
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // Subscribes to a reference that was set before a document was attached, such as one
            // loaded by DeSerialize.
            Connect();
            // A style that belongs to another document is replaced by a copy inserted into this
            // document's style table.
            if (mStyle != null && Document != null && mStyle.Document != Document) mStyle = Document.DimStyles.InsertCopyOf(mStyle);
            return true;
        }
        public override void InitializeProperties()
        {
            mDimType = VdConstDimType.dim_Rotated;
            mDefPoint1 = new gPoint(); mDefPoint2 = new gPoint(); mDefPoint3 = new gPoint(); mDefPoint4 = new gPoint();
            mLinePosition = new gPoint();
            mTextPosition = null;
            mUserTextPosition = false;
            mDimText = "";
            mRotation = mOblique = mHorizontalRotation = 0.0;
            mMeasurement = -1.0;
            mExtrusionVector = new Vector();
            // All overrides are removed, so every setting follows the style again.
            mOverwrites.Clear();
            mEntities = null;
            base.InitializeProperties();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying from itself returns at once and changes nothing.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdDimension from = _from as vdDimension;
            if (from == null) return;
            // Like SetDocument, a style from another document is replaced by a copy added to
            // thisdocument.
            Style = (thisdocument != null && from.Style != null && from.Style.Document != thisdocument) ? thisdocument.DimStyles.InsertCopyOf(from.Style) : from.Style;
            dimType = from.dimType;
            DefPoint1 = from.DefPoint1;
            DefPoint2 = from.DefPoint2;
            DefPoint3 = from.DefPoint3;
            DefPoint4 = from.DefPoint4;
            LinePosition = from.LinePosition;
            mUserTextPosition = from.mUserTextPosition;
            mTextPosition = (from.mTextPosition == null) ? null : new gPoint(from.mTextPosition);
            dimText = from.dimText;
            Rotation = from.Rotation;
            Oblique = from.Oblique;
            HorizontalRotation = from.HorizontalRotation;
            // The field is copied rather than the property, so the negative "measure again"
            // sentinel is kept. The getter would return the measured length instead.
            mMeasurement = from.mMeasurement;
            AngularType = from.AngularType;
            ExtrusionVector = from.ExtrusionVector;
            UserBlock = from.UserBlock;
            DimTextAlignToView = from.DimTextAlignToView;
            DimTextAlignToViewSize = from.DimTextAlignToViewSize;
            // A new dictionary, so later overrides on either dimension do not affect the other;
            // the stored values themselves are shared.
            mOverwrites = new Dictionary<DimOverWrite, object>(from.mOverwrites);
            mEntities = null;
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // Stops when the object being looked for is already found, or when this dimension is
            // deleted.
            if (args.IsObjectFound || Deleted) return;
            args.AddItem(mStyle);
            if (mStyle != null) mStyle.GetTableDependecies(args);
            args.AddItem(mUserBlock);
            // Table objects held as overrides, such as arrow blocks, line types or text styles,
            // are reported as dependencies too.
            foreach (object value in mOverwrites.Values)
                if (value is vdPrimary) args.AddItem((vdPrimary)value);
        }
        public override string ToString()
        {
            // Returns the localized name looked up by the class name, not the measured text.
            return GlobalizedDictionary.Dictionary[GetType().Name];
        }
        public override int GetCompareHash()
        {
            int hash = base.GetCompareHash();
            // Combines the type, DefPoint1, DefPoint2 and LinePosition with a factor of 23. The
            // other fields do not change the hash.
            hash = hash * 23 + mDimType.GetHashCode();
            hash = hash * 23 + mDefPoint1.GetHashCode();
            hash = hash * 23 + mDefPoint2.GetHashCode();
            hash = hash * 23 + mLinePosition.GetHashCode();
            return hash;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mStyle, "Style");
            serializer.Serialize(mDimType, "dimType");
            serializer.Serialize(mDefPoint1, "DefPoint1");
            serializer.Serialize(mDefPoint2, "DefPoint2");
            serializer.Serialize(mDefPoint3, "DefPoint3");
            serializer.Serialize(mDefPoint4, "DefPoint4");
            serializer.Serialize(mLinePosition, "LinePosition");
            // Only a user-chosen position is written; a default one is recomputed after loading.
            if (mUserTextPosition && mTextPosition != null) serializer.Serialize(mTextPosition, "TextPosition");
            if (mDimText.Length > 0) serializer.Serialize(mDimText, "dimText");
            serializer.Serialize(mRotation, "Rotation");
            if (mOblique != 0.0) serializer.Serialize(mOblique, "Oblique");
            if (mHorizontalRotation != 0.0) serializer.Serialize(mHorizontalRotation, "HorizontalRotation");
            // Written only for a fixed measurement. A missing field leaves the -1 default, so the
            // dimension measures again.
            if (mMeasurement >= 0.0) serializer.Serialize(mMeasurement, "Measurement");
            serializer.Serialize(mAngularType, "AngularType");
            // Omitted when the vector is (0,0,1).
            if (!ExtrusionVector.Is001()) serializer.Serialize(mExtrusionVector, "ExtrusionVector");
            if (mUserBlock != null) serializer.Serialize(mUserBlock, "UserBlock");
            if (mReferenceObj != null) serializer.Serialize(mReferenceObj, "ReferenceObj");
            if (mParam1 is int) serializer.Serialize((int)mParam1, "param1");
            if (mDimTextAlignToView) serializer.Serialize(mDimTextAlignToView, "DimTextAlignToView");
            if (mDimTextAlignToViewSize != 0) serializer.Serialize(mDimTextAlignToViewSize, "DimTextAlignToViewSize");
            // Each override is written under "Overwrite_" plus the enum name, for example
            // "Overwrite_ArrowSize".
            foreach (KeyValuePair<DimOverWrite, object> item in mOverwrites)
                serializer.Serialize(item.Value, "Overwrite_" + item.Key.ToString());
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields the base class recognizes are handled there first.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Style": mStyle = (vdDimstyle)value; break;
                case "dimType": mDimType = (VdConstDimType)value; break;
                case "DefPoint1": mDefPoint1 = (gPoint)value; break;
                case "DefPoint2": mDefPoint2 = (gPoint)value; break;
                case "DefPoint3": mDefPoint3 = (gPoint)value; break;
                case "DefPoint4": mDefPoint4 = (gPoint)value; break;
                case "LinePosition": mLinePosition = (gPoint)value; break;
                // The presence of this field means the position was user-chosen, matching the rule
                // Serialize uses.
                case "TextPosition": mTextPosition = (gPoint)value; mUserTextPosition = true; break;
                case "dimText": mDimText = (string)value; break;
                case "Rotation": mRotation = (double)value; break;
                case "Oblique": mOblique = (double)value; break;
                case "HorizontalRotation": mHorizontalRotation = (double)value; break;
                case "Measurement": mMeasurement = (double)value; break;
                case "AngularType": mAngularType = (VdConstDimAngularType)value; break;
                case "ExtrusionVector": mExtrusionVector = (Vector)value; break;
                case "UserBlock": mUserBlock = (vdBlock)value; break;
                // Assigned without subscribing; Connect in SetDocument adds the handler later.
                case "ReferenceObj": mReferenceObj = (vdFigure)value; break;
                case "param1": mParam1 = value; break;
                case "DimTextAlignToView": mDimTextAlignToView = (bool)value; break;
                case "DimTextAlignToViewSize": mDimTextAlignToViewSize = (int)value; break;
                default:
                    {
                        DimOverWrite item;
                        // "Overwrite_" is 10 characters long, so the rest is parsed as the enum
                        // name. Unknown names return false so the caller can treat the field as
                        // unhandled.
                        if (!fieldname.StartsWith("Overwrite_") || !Enum.TryParse(fieldname.Substring(10), out item)) return false;
                        // The value is stored as given, so it must already have the type the
                        // matching property unboxes.
                        mOverwrites[item] = value;
                        break;
                    }
            }
            return true;
        }
        #endregion
    }
}
