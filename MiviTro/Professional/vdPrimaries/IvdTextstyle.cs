/*
 * Declares the COM-visible text style contract: font and big-font files, flags, height, width
 * factor, oblique angle, code page, the bold, italic, underline, overline, strike-out and outline
 * switches, and the background mask settings. Unlike the layout, line type and multiline style
 * interfaces, it does not inherit IvdPrimary.
 */
using System;
using MiviTro.Serialize;
using gi = MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Actions;
using MiviTro.Generics;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
    [ComVisible(true)]
    [Guid("F6C35F73-F01C-4A21-A318-EB9CD2FE66D3")]
    public interface IvdTextstyle
    {
        string BigFontFile
        {
            get;
            set;
        }

        gi.grTextStyleExtra Extra
        {
            get;
            set;
        }

        VdConstTextstyleFlag Flag
        {
            get;
            set;
        }

        string FontFile
        {
            get;
            set;
        }

        /// <summary>
        /// GrTextStyle is get-only while Extra can be set, so through this interface the
        /// grTextStyle object itself is never replaced.
        /// </summary>
        gi.grTextStyle GrTextStyle
        {
            get;
        }

        double Height
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        double WidthFactor
        {
            get;
            set;
        }

        bool IsItalic
        {
            get;
            set;
        }

        bool IsOverLine
        {
            get;
            set;
        }

        bool IsUnderLine
        {
            get;
            set;
        }

        bool IsStrikeOut
        {
            get;
            set;
        }

        bool Bold
        {
            get;
            set;
        }

        bool DrawOutline
        {
            get;
            set;
        }

        gi.grTextStyle.VdConstCodePage CodePage
        {
            get;
            set;
        }

        double ObliqueAngle
        {
            get;
            set;
        }

        bool VisibleOnForms
        {
            get;
            set;
        }

        /// <summary>
        /// The background mask is spread over six members: the switch, its offset and color, and a
        /// border switch with its own pen width and color.
        /// </summary>
        bool BackGroundMask
        {
            get;
            set;
        }

        double BackGroundMaskOffset
        {
            get;
            set;
        }

        vdColor BackGroundMaskColor
        {
            get;
            set;
        }

        bool BackgroundMaskBorder
        {
            get;
            set;
        }

        VdConstLineWeight BackGroundMaskBorderPenWidth
        {
            get;
            set;
        }

        vdColor BackGroundMaskBorderColor
        {
            get;
            set;
        }
    }
}
