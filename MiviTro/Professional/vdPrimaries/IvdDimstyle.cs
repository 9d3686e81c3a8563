using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using System;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Defines the DIMStyle properties
    /// </summary>
    [ComVisibleAttribute(true), Guid("BDDFEC06-9752-46D6-A2E1-9C82121C04C0")]
    public interface IvdDimstyle : IvdPrimary
    {
        /// <summary>
        /// Gets or sets the arrow block.
        /// </summary>
        /// <value>
        /// The arrow block.
        /// </value>
        vdBlock ArrowBlock { get; set; }
        /// <summary>
        /// Gets or sets the arrow block for the second arrow head 
        /// </summary>
        /// <value>
        /// The arrow block2.
        /// </value>
        vdBlock ArrowBlock2 { get; set; }
        /// <summary>
        /// Gets or sets the size of the arrow.
        /// </summary>
        /// <value>
        /// The size of the arrow.
        /// </value>
        double ArrowSize { get; set; }
        /// <summary>
        /// Gets or sets a value indicating the precision of the nuber of decimal places in the Angular text
        /// </summary>
        /// <value>
        /// The decimal precision.
        /// </value>
        short DecimalPrecision { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the precision of the nuber of decimal places in the Angular units
        /// </summary>
        /// <value>
        /// The DIM adec.
        /// </value>
        short DimAdec { get; set; }

        /// <summary>
        /// Gets or sets the type of the DIM aunit .
        /// </summary>
        /// <value>
        /// The type of the DIM aunit.
        /// </value>
        AUnits.AUnitType DimAunit { get; set; }

        /// <summary>
        /// Gets or sets the DIM azin.
        /// </summary>
        /// <value>
        /// The DIM azin.
        /// </value>
        AUnits.AZeroSuppression DimaZin { get; set; }

        /// <summary>
        /// Gets or sets the color of the dimension line.
        /// </summary>
        /// <value>
        /// The color of the dimension line.
        /// </value>
        vdColor DimLineColor { get; set; }

        /// <summary>
        /// Gets or sets the type of the dimension units.
        /// </summary>
        /// <value>
        /// The type of the dimension units.
        /// </value>
        LUnits.LUnitType DimLunit { get; set; }

        /// <summary>
        /// Lower tolerance value appended to the measured dimension text. When DimTol makes the
        /// lower tolerance equal the upper one, DimTp governs both and this value is ignored. For
        /// example, with DimTp 0.1 and DimTm 0.05 the text reads +0.1 / -0.05.
        /// </summary>
        double DimTm { get; set; }
            
        /// <summary>
        /// Gets or sets a value indicating the upper and lower tollerance.
        /// If true the lower value is the same as upper 
        /// </summary>
        /// <value>
        ///   <c>true</c> if [dim tol]; otherwise, <c>false</c>.
        /// </value>
        bool DimTol { get; set; }

        /// <summary>
        /// Upper tolerance value appended to the measured dimension text, shown with a plus sign.
        /// When DimTol is true it also stands in for the lower value, giving a symmetric tolerance
        /// such as ±0.1.
        /// </summary>
        double DimTp { get; set; }
        
        /// <summary>
        /// Gets or sets the DIM zin.
        /// </summary>
        /// <value>
        /// The DIM zin.
        /// </value>
        LUnits.LZeroSuppression DimZin { get; set; }

        /// <summary>
        /// Gets or sets the color of the extension line.
        /// </summary>
        /// <value>
        /// The color of the extension line.
        /// </value>
        vdColor ExtLineColor { get; set; }

        /// <summary>
        /// Gets or sets the ext line dist1.
        /// </summary>
        /// <value>
        /// The ext line dist1.
        /// </value>
        double ExtLineDist1 { get; set; }
        
        /// <summary>
        /// Gets or sets the ext line dist2.
        /// </summary>
        /// <value>
        /// The ext line dist2.
        /// </value>
        double ExtLineDist2 { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ext line visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [ext line visible]; otherwise, <c>false</c>.
        /// </value>
        bool ExtLineVisible { get; set; }

        /// <summary>
        /// Gets or sets the linear scale factor.
        /// </summary>
        /// <value>
        /// The linear scale factor.
        /// </value>
        double LinearScaleFactor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether line is invisible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is invisible; otherwise, <c>false</c>.
        /// </value>
        bool LineIsInvisible { get; set; }

        /// <summary>
        /// Gets or sets the name of vdDimstyle instance.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the post string.
        /// </summary>
        /// <value>
        /// The post string.
        /// </value>
        string PostString { get; set; }

        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        /// <value>
        /// The scale factor.
        /// </value>
        double ScaleFactor { get; set; }


        /// <summary>
        /// Gets or sets the color of the text.
        /// </summary>
        /// <value>
        /// The color of the text.
        /// </value>
        vdColor TextColor { get; set; }

        /// <summary>
        /// Gets or sets the text dist.
        /// </summary>
        /// <value>
        /// The text dist.
        /// </value>
        double TextDist { get; set; }

        /// <summary>
        /// Gets or sets the height of the text.
        /// </summary>
        /// <value>
        /// The height of the text.
        /// </value>
        double TextHeight { get; set; }
        /// <summary>
        /// Gets or sets the text text horisontally alignment.
        /// </summary>
        /// <value>
        /// The VdConstDimTextHorRot enumerator object.
        /// </value>
        VdConstDimTextHorRot TextHorRotation { get; set; }
        /// <summary>
        /// Gets or sets the textstyle.
        /// </summary>
        /// <value>
        /// The vdTextStyle.
        /// </value>
        vdTextstyle TextStyle { get; set; }

        /// <summary>
        /// Gets or sets the text text vertically alignment.
        /// </summary>
        /// <value>
        /// The VdConstDimTextVerJust.
        /// </value>
        VdConstDimTextVerJust TextVerJust { get; set; }

        /// <summary>
        /// Gets or sets the text text vertically and horizontally position.
        /// </summary>
        /// <value>
        /// The text movement.
        /// </value>
        VdConstDimTextMovement TextMovement { get; set; }

        /// <summary>
        /// Gets or sets the diameter symbol.
        /// </summary>
        /// <value>
        /// The diameter symbol.
        /// </value>
        string DiameterSymbol { get; set; }

        /// <summary>
        /// Gets or sets the radial symbol.
        /// </summary>
        /// <value>
        /// The radial symbol.
        /// </value>
        string RadialSymbol { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [visible on forms].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visible on forms]; otherwise, <c>false</c>.
        /// </value>
        bool VisibleOnForms { get; set; }

        /// <summary>
        /// Forces the dimension line to be drawn between the extension lines even when the text is
        /// placed outside them.
        /// </summary>
        bool LineForced { get; set; }

        /// <summary>
        /// When true, the area behind the dimension text is filled with TextBackGroundMaskColor so
        /// that geometry underneath does not show through the text.
        /// </summary>
        bool TextBackGroundMask { get; set; }
        /// <summary>
        /// The fill colour of that mask; it is only used while TextBackGroundMask is true.
        /// </summary>
        vdColor TextBackGroundMaskColor { get; set; }
        /// <summary>
        /// Length used for the extension lines when EnableExtLineFixedLength is true; otherwise the
        /// extension lines run from the measured points and this value has no effect.
        /// </summary>
        double ExtLineFixedLength { get; set; }
        /// <summary>
        /// Switches the extension lines to the fixed length given by ExtLineFixedLength.
        /// </summary>
        bool EnableExtLineFixedLength { get; set; }
        /// <summary>
        /// Controls how fractional units are stacked when the dimension text is written as a
        /// fraction.
        /// </summary>
        FractionalTypeEnum FractionalType { get; set; }



        /// <summary>
        /// Draws a border around the text background mask; the pen width and colour come from the
        /// two properties that follow.
        /// </summary>
        bool TextBackgroundMaskBorder { get; set; }
        
        /// <summary>
        /// Pen width of the mask border, used only when TextBackgroundMaskBorder is true.
        /// </summary>
        VdConstLineWeight TextBackGroundMaskBorderPenWidth { get; set; }
        
        /// <summary>
        /// Colour of the mask border, used only when TextBackgroundMaskBorder is true.
        /// </summary>
        vdColor TextBackGroundMaskBorderColor { get; set; }
        
        /// <summary>
        /// Margin by which the mask extends beyond the text extents on each side. For example, an
        /// offset of 0.5 around text 2 wide and 1 high gives a mask 3 wide and 2 high.
        /// </summary>
        double TextBackGroundMaskOffset { get; set; }

        /// <summary>
        /// Line type for the dimension line. The two properties that follow set the first and
        /// second extension lines separately, so each can be styled on its own.
        /// </summary>
        vdLineType DimLineLineType { get; set; }
        vdLineType  ExtLineLineType1  { get; set; }
        vdLineType  ExtLineLineType2  { get; set; }
        /// <summary>
        /// Line weight of the dimension line, kept separate from the weight shared by both
        /// extension lines below.
        /// </summary>
        VdConstLineWeight DimLineLineWeight { get; set; }
        VdConstLineWeight ExtLineLineWeight { get; set; }
    }
}
