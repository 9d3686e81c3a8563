using System;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures.vdMText;
using MiviTro.Professional.vdCommandLine;
using MiviTro.TrueTypeChar;
using MiviTro.Geometry.Translator;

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
        VdConstTextstyleFlag Flag { get; set; }
    }
}
