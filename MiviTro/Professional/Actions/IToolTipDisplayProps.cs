using System;
using System.Drawing;

using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.Constants ;
using MiviTro.Professional.Utilities ;
using MiviTro.Render ;
using MiviTro.Serialize;
using System.Runtime.InteropServices ;

namespace MiviTro.Professional.Actions
{ 
    [ComVisible(true),
    Guid("335BD6A9-B038-41e1-B897-D5F113B0E5C0")]
    public interface IToolTipDisplayProps
    {
        /// <summary>
        /// Font style and alignment are passed as plain ints and the three colors as strings. A
        /// client without System.Drawing types can therefore set the whole look in one call.
        /// </summary>
        void Modify(String FontFamilyName,int FontSize,int FontStyle,int Aligment,String TextColor,String BkColor,String FrameColor);
        /// <summary>
        /// Modifies the text offset position of the displayed string.
        /// </summary>
        void SetOffsetXY(int x, int y);

        /// <summary>
        /// Indicates whether the control displays the Text from top to bottom and left to right (when true) or vice versa (when false).
        /// </summary>
        bool                        UseReverseOrder        { get;set;}

        /// <summary>
        /// Determines the alignment of the text displayed.
        /// </summary>
        ToolTipDisplayProps.JustifyFlag           Justify  { get;set;}

        /// <summary>
        /// Determines the visibility state of the tool tip in relation to the cursor position.
        /// </summary>
        ToolTipDisplayProps.VisibilityFlag       visibility { get;set;}

        /// <summary>
        /// Determines the horizontal distance between each characters of the Text displayed in the popup box.
        /// </summary>
        int                         Gap     { get;set;}
        
        /// <summary>
        /// Despite its name, this holds a whole System.Drawing.Font, not just a style. The int
        /// FontStyle parameter of Modify is a separate value.
        /// </summary>
        System.Drawing.Font         FontStyle  { get;set;}
        /// <summary>
        /// Determines the font color of the text displayed in the popup box.
        /// </summary>
        System.Drawing.Color        TextColor        { get;set;}
        
        /// <summary>
        /// Determines the color of the inner area of the popup box.
        /// </summary>
        System.Drawing.Color        BkColor          { get;set;}

        /// <summary>
        /// Determines the frame color of the popup box.
        /// </summary>
        System.Drawing.Color        FrameColor       { get;set;}
        /// <summary>
        /// Gets and sets the tooltip offset..
        /// </summary>
        Point ToolTipOffset { get; set; }

    }
}
