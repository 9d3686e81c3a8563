/*
 * COM-visible settings for a measured grid. They cover whether and when the grid is drawn, its
 * colors, line weights and alpha blending, and optional value labels with a text style, size, gap,
 * number format and placement. Grid spacing inputs go through SetMeasuredSpaceParameters or
 * through LockGridLineDistance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("2FD5E46B-0269-455b-BB90-DF0D4ED36EA7")]
    public interface IGridMeasured
    {
        bool DrawBefore { get; set; }
        GridMeasured.GridMeasuredValuesPlacementFlag Placement { get; set; }
        ushort TextSize { get; set; }
        ushort TextGap { get; set; }
        ushort MinGridLineDistance { get; set; }
        string NumericFormat { get; set; }
        vdTextstyle TextStyle { get; set; }
        vdColor TextColor { get; set; }
        bool DisplayText { get; set; }
        VdConstLineWeight LineWeight { get; set; }
        byte AlphaBlending { get; set; }
        /// <summary>
        /// Takes the array of minimum logical spacings and the multiplier in one call, so both
        /// spacing inputs are set together rather than through separate properties.
        /// </summary>
        void SetMeasuredSpaceParameters(double[] MinumLogicalSpaces, double SpaceMultiplier);
        bool Visible { get; set; }
        vdColor GridColor { get; set; }
        bool ViewOnlyInUCS { get; set; }
        double LockGridLineDistance { get; set; }
        VdConstLineWeight LineWeightMinor { get; set; }
        /// <summary>
        /// Unlike GridColor, the minor line color is a plain System.Drawing.Color and not a
        /// vdColor.
        /// </summary>
        Color GridColorMinor { get; set; }
    }
}
