using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;


namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// This is a COM-visible contract, so member order and signatures must stay as published.
    /// </summary>
    [ComVisible(true)]
    [Guid("A2D938D6-C4A7-4341-AC66-BA1841DC8B53")]
    public interface IvdArcAlignedText : MiviTro.Professional.vdPrimaries.IvdFigure
    {
        bool Bold { get; set; }
        double Height { get; set; }
        double ObliqueAngle { get; set; }
        vdTextstyle Style { get; set; }
        string TextString { get; set; }
        double Thickness { get; set; }
        double WidthFactor { get; set; }
        Vector ExtrusionVector { get; set; }
        
        /// <summary>
        /// ArcOffset, LeftOffset and RightOffset place the text relative to the arc.
        /// </summary>
        double ArcOffset { get;set;}
        double LeftOffset { get;set;}
        double RightOffset { get;set;}
        gPoint Center { get; set; } // : The "center" of the arc
        double Radius { get; set; } // : The radius of the arc
        double EndAngle { get; set; }// : Angle to the end point
        double StartAngle { get; set; }// : Angle to the start point
        /// <summary>
        /// IsClockWise sets the direction from StartAngle to EndAngle.
        /// </summary>
        bool IsClockWise { get; set; }// : Clockwise flag
        
        /// <summary>
        /// The enums are nested in vdArcAlignedText, so COM clients need that class's type library
        /// entries.
        /// </summary>
        vdArcAlignedText.OrientationEnum Orientation { get; set; }// : Text orientation
        vdArcAlignedText.SideEnum Side { get; set; }// : Text Side
    }
}
