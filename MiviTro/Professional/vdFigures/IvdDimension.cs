/*
 * Declares the COM-visible contract for a dimension figure. It extends IvdFigure with settable
 * definition points, unit and precision settings, text placement and style, and the look of the
 * arrows, dimension line and extension lines, plus background-mask options, a few read-only values
 * and some methods. Callers work with an implementation only through these members. Because the
 * interface is exposed to COM with a fixed GUID, its member order sets the layout that COM clients
 * bind to, so adding or moving members can break those clients.
 */
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface for the vdDimension.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("3E76064B-F794-42DA-91B7-9C687F90782E")]
    public interface IvdDimension :
        vdPrimaries.IvdFigure
    {
        vdPrimaries.vdBlock ArrowBlock { get; set; }
        vdPrimaries.vdBlock ArrowBlock2 { get; set; }
        double ArrowSize { get; set; }
        short DecimalPrecision { get; set; }
        gPoint DefPoint1 { get; set; }
        gPoint DefPoint2 { get; set; }
        gPoint DefPoint3 { get; set; }
        gPoint DefPoint4 { get; set; }
        System.Int16 DimAdec { get; set; }
        Geometry.AUnits.AUnitType DimAunit { get; set; }
        Geometry.AUnits.AZeroSuppression DimaZin { get; set; }
        /// <summary>
        /// This property has only a getter, so callers can read the length but cannot set it
        /// through this interface; Measurement further down has both accessors.
        /// </summary>
        double DimLength { get; }
        vdColor DimLineColor { get; set; }
        Geometry.LUnits.LUnitType DimLunit { get; set; }
        /// <summary>
        /// Both overwrite values are read-only ints; HasOverwritevalue below is the query that
        /// takes a single vdDimension.DimOverWrite value and answers with a bool.
        /// </summary>
        int DimOverwriteValue { get; }
        int DimOverwriteValueEx { get; }
        string dimText { get; set; }
        double DimTm { get; set; }
        bool DimTol { get; set; }
        double DimTp { get; set; }
        VdConstDimType dimType { get; set; }
        Geometry.LUnits.LZeroSuppression DimZin { get; set; }
        vdColor ExtLineColor { get; set; }
        double ExtLineDist1 { get; set; }
        double ExtLineDist2 { get; set; }
        bool ExtLineVisible { get; set; }
        /// <summary>
        /// Takes no arguments, so the text it returns is built from state the instance already
        /// holds rather than from anything the caller passes.
        /// </summary>
        string GetFormattedText();
        bool HasOverwritevalue(vdDimension.DimOverWrite value);
        double LinearScaleFactor { get; set; }
        bool LineIsInvisible { get; set; }
        gPoint LinePosition { get; set; }
        string PostString { get; set; }
        double Rotation { get; set; }
        double Oblique { get; set; }
        double ScaleFactor { get; set; }
        vdPrimaries.vdDimstyle Style { get; set; }
        vdColor TextColor { get; set; }
        double TextDist { get; set; }
        double TextHeight { get; set; }
        VdConstDimTextHorRot TextHorRotation { get; set; }
        gPoint TextPosition { get; set; }
        vdPrimaries.vdTextstyle TextStyle { get; set; }
        VdConstDimTextVerJust TextVerJust { get; set; }
        bool UsingDefaultTextPosition { get; set; }

        Geometry.Vector ExtrusionVector { get; set; }
        VdConstDimTextMovement TextMovement { get; set; }
        vdBlock UserBlock { get; set; }

        double Measurement { get; set; }
        double HorizontalRotation { get; set; }
        VdConstDimAngularType AngularType { get; set; }

        /// <summary>
        /// Each line is given by its start and end point, plus a fifth point named ArcPoint; the
        /// method returns nothing, so its effect shows only in the dimension's properties
        /// afterwards.
        /// </summary>
        void SetAngularFrom2Lines(gPoint Line1Start, gPoint Line1End, gPoint Line2Start, gPoint Line2End, gPoint ArcPoint);
        bool DimTextAlignToView { get; set; }
        int DimTextAlignToViewSize { get; set; }
        bool LineForced { get; set; }
        bool TextBackGroundMask { get; set; }
        vdColor TextBackGroundMaskColor { get; set; }

        /// <summary>
        /// ExtLineFixedLength and EnableExtLineFixedLength are separate settable members, and this
        /// contract enforces no order for setting them.
        /// </summary>
        double ExtLineFixedLength { get; set; }
        bool EnableExtLineFixedLength { get; set; }
        FractionalTypeEnum FractionalType { get; set; }
        bool TextBackgroundMaskBorder { get; set; }
        VdConstLineWeight TextBackGroundMaskBorderPenWidth { get; set; }
        vdColor TextBackGroundMaskBorderColor { get; set; }
        double TextBackGroundMaskOffset { get; set; }
        /// <summary>
        /// Specifies the line type of the dimention line
        /// </summary>
        vdLineType DimLineLineType { get; set; }
        /// <summary>
        /// specifies the line type of the first extension line
        /// </summary>
        vdLineType ExtLineLineType1 { get; set; }
        /// <summary>
        /// specifies the line type of the second extension line
        /// </summary>
        vdLineType ExtLineLineType2 { get; set; }
        /// <summary>
        /// specifies the line weight of the dimention line
        /// </summary>
        VdConstLineWeight DimLineLineWeight { get; set; }
        /// <summary>
        /// specifies the line weight of the first and the second extension line
        /// </summary>
        VdConstLineWeight ExtLineLineWeight { get; set; }
    }
}
