using System;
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
    /// Interface for vdMText
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.GuidAttribute("4CE22D8B-447A-40C9-96B5-0AF85BE91400")]
    public interface IvdMText :

        vdPrimaries.IvdFigure
    {
        /// <summary>
        /// Wrap width of the text box. Lines longer than this break onto new lines.
        /// </summary>
        Double BoxWidth { get; set; }
        Double Height { get; set; }
        VdConstHorJust HorJustify { get; set; }
        gPoint InsertionPoint { get; set; }
        vdMText.LineSpaceFlag LineSpaceStyle { get; set; }
        /// <summary>
        /// Multiplies the normal line gap; with LineSpaceStyle it sets the gap between rows.
        /// </summary>
        double LineSpacingFactor { get; set; }
        double Rotation { get; set; }
        vdPrimaries.vdTextstyle Style { get; set; }
        /// <summary>
        /// Read-only extent of the laid-out text; changes whenever the text, height or width
        /// change.
        /// </summary>
        Box TextBox { get; }
        /// <summary>
        /// Raw content, which may hold formatting codes; BreakCharacters controls whether those
        /// codes are read.
        /// </summary>
        string TextString { get; set; }
        Double Thickness { get; set; }
        VdConstVerJust VerJustify { get; set; }
        Vector ExtrusionVector { get; set; }
        bool BackGroundMask { get; set; }
        double BackGroundMaskOffset { get; set; }
        vdColor BackGroundMaskColor { get; set; }
        bool BackgroundMaskBorder { get; set; }
        VdConstLineWeight BackGroundMaskBorderPenWidth { get; set; }
        vdColor BackGroundMaskBorderColor { get; set; }

        /// <summary>
        /// Returns a polyline argin that is used to create the content box.
        /// </summary>
        vdPolyline GetBackgroundBorderPolyline();
        /// <summary>
        /// Text style flags for this text.
        /// </summary>
        VdConstTextstyleFlag Flag { get; set; }
        /// <summary>
        /// When true, it checks for certain characters to create different behavior.
        /// We recommend, when using CAD semantics to use false value for correctly export procedures.
        /// </summary>
        bool BreakCharacters { get; set; }

        /// <summary>
        /// Returns the content as RTF; setContentsRTF is the way back in.
        /// </summary>
        string contentsRTF();
        void setContentsRTF(string text);
    }
}
