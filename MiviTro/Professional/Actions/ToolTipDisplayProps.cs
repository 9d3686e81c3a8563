/*
 * Holds the appearance settings of a tooltip box (font, colors, alignment, justification, gap,
 * offset and visibility) and draws it through an ActionWrapperRender. Draw measures the text with
 * the current font and places the box around the test point according to Justify, Gap and
 * ToolTipOffset. It then clamps the box into the render area and paints the background, text and
 * frame on the render's bitmap graphics. Modify and SetOffsetXY set several properties at once
 * from plain strings and integers, with ColorFromString parsing the color strings.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using MiviTro.Serialize;
using System.Runtime.InteropServices;
using MiviTro.Actions;
using MiviTro.Geometry;

namespace MiviTro.Professional.Actions
{
    /// <summary>
    /// Descrines the tooltip properties .The tooltip is a small window shoved when ever the cursor is over a navigation area.
    /// Defines the parameters of the tooltip window.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IToolTipDisplayProps))]
    [Guid("B88EFC3C-4F69-467d-85DE-29AA0304F3E7")]
    [TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
    public class ToolTipDisplayProps : BaseObject,IToolTipDisplayProps
    {
        #region ENUMS
        #region VisibilityFlag enum
        [TypeConverter(typeof(EnumTypeConverter)),
           Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor)), ComVisible(true)]
        public enum VisibilityFlag
        {
            Hide = 0,
            Show = 1
        }
        #endregion

        #region JustifyFlag enum
        [TypeConverter(typeof(EnumTypeConverter)),
           Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor)), ComVisible(true)]
        public enum JustifyFlag
        {
            Right_Bottom = 0,
            Right_Top = 1,
            Left_Bottom = 2,
            Left_Top = 3,
        }
        #endregion
        #endregion

        #region mambers

        Font mFont;

        VisibilityFlag mVisibility = VisibilityFlag.Show;
        Color mTextColor = Color.Black;
        Color mBkColor = Color.WhiteSmoke;
        Color mFrameColor = Color.Black;
        StringAlignment mToolTipAligment = StringAlignment.Center;
        /// <summary>
        /// Set from the constructor argument, which defaults to Right_Bottom.
        /// </summary>
        ToolTipDisplayProps.JustifyFlag mjustify;
        Point mToolTipOffset = new Point(0, 0);
        Boolean mUseReverseOrder = true;
        int mGap = 5;

        #endregion

        
        #region Properties

        #region Visibility

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("visibility"), GlobalizedDescription("Get/Set the Visibility of the object.")]
        public VisibilityFlag visibility
        {
            get { return mVisibility; }
            set { mVisibility = value; }
        }
        #endregion

        /// <summary>
        /// Gap is applied on both axes, in the direction chosen by Justify, before ToolTipOffset is
        /// added.
        /// </summary>
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("Gap"), GlobalizedDescription("Get/Set a gap in pixels additionally added to the tool tip relative to the draw position.")]
        public int Gap
        {
            get { return mGap; }
            set { mGap = value; }
        }

        #region Justify
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("Justify"), GlobalizedDescription("Get /Set the aligment of the tool tip relative to the cursor position.")]
        public JustifyFlag Justify
        {
            get { return this.mjustify; }
            set { this.mjustify = value; }
        }
        #endregion

        /// <summary>
        /// Does nothing when hidden or when the text is null or empty. A literal backslash followed
        /// by n in the text becomes a line break. If the render has not been started yet, Draw
        /// starts and ends it itself; if a caller already started it, that session is left open.
        /// All painting happens between UnLock(false) and Lock.
        /// </summary>
        public void Draw(ActionWrapperRender Render,System.Drawing.Point TestPoint, string Text)
        {
            if (visibility == VisibilityFlag.Hide)
                return;
            if (Text == "" || Text == null) return;
            Text=Text.Replace("\\n","\n");
            Point upperLeft = new Point(TestPoint.X - Render.UpperLeft.X, TestPoint.Y - Render.UpperLeft.Y);
            upperLeft.X = upperLeft.X + Render.UpperLeft.X;
            upperLeft.Y = upperLeft.Y + Render.UpperLeft.Y;
            // Records whether the render was already started, so that only a session opened here
            // is ended here.
            bool invisible = Render.Started;
            if(!invisible)
            Render.StartDraw(true);
            if (Render.Started)
            {
                Render.UnLock(false);
                Graphics grp = Render.BitmapGraphics;
                SizeF size= grp.MeasureString(Text, FontStyle);
                string[] strings;
     
                strings = Text.Split('\n');
                
                int rowCount=1;
                if (strings!=null)
                {
                    rowCount=strings.Length;
                }
                // The measured height covers all lines, so dividing by the line count gives the
                // height of one row.
                float rowHeight=size.Height/rowCount;
                
                // The box is 2 percent wider than the text plus one pixel, and taller by 15
                // percent of one row plus one pixel. Example: text measured at 100 by 30 with two
                // lines gives a row height of 15, w = 103 and h = 33.
                int w=(int)(1 + size.Width*1.02f);
                int h=(int)(1 + size.Height+rowHeight*0.15f);

                // Right_Top puts the box above and to the right of the point, Left_Bottom below
                // and to the left, and Left_Top above and to the left. Any other value, including
                // Right_Bottom, puts it below and to the right. Gap moves the box further away on
                // both axes.
                if (Justify == ToolTipDisplayProps.JustifyFlag.Right_Top)
                {
                    upperLeft.Y -= h;
                    upperLeft.X += Gap;
                    upperLeft.Y -= Gap;
                }
                else if (Justify == ToolTipDisplayProps.JustifyFlag.Left_Bottom)
                {
                    upperLeft.X -= w;
                    upperLeft.X -= Gap;
                    upperLeft.Y += Gap;
                }
                else if (Justify == ToolTipDisplayProps.JustifyFlag.Left_Top)
                {
                    upperLeft.X -= w;
                    upperLeft.Y -= h;
                    upperLeft.X -= Gap;
                    upperLeft.Y -= Gap;
                }
                else
                {
                    upperLeft.X += Gap;
                    upperLeft.Y += Gap;
                }
                upperLeft.X = upperLeft.X + ToolTipOffset.X;
                upperLeft.Y = upperLeft.Y + ToolTipOffset.Y;

                // Pulls the box back inside the right and bottom edges of the render area. Left
                // and top are then clamped to 0, and that clamp wins when the box is larger than
                // the area.
                if ((upperLeft.X + w) > (Render.Width + Render.UpperLeft.X)) 
                    upperLeft.X = Render.Width + Render.UpperLeft.X - w;
                if ((upperLeft.Y + h) > (Render.Height + Render.UpperLeft.Y)) 
                    upperLeft.Y = Render.Height + Render.UpperLeft.Y - h;

                upperLeft.X = Math.Max(upperLeft.X, 0);
                upperLeft.Y = Math.Max(upperLeft.Y, 0);

                
                Rectangle rect = new Rectangle(upperLeft.X, upperLeft.Y, w, h);
                grp.FillRectangle(new SolidBrush(BkColor), rect);
                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = this.ToolTipAligment;
                // Text is centered vertically in the box and aligned horizontally by
                // ToolTipAligment.
                stringFormat.LineAlignment = StringAlignment.Center;
                grp.DrawString(Text, FontStyle, new SolidBrush(TextColor), rect, stringFormat);
                Pen p = new Pen(FrameColor, 1);
                // After the frame, two extra lines drawn one pixel inside the bottom and right
                // edges thicken those two sides.
                grp.DrawRectangle(p, rect.Left, rect.Top, rect.Width, rect.Height);
                //shadow
                grp.DrawLine(p, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                grp.DrawLine(p, rect.Right - 1, rect.Bottom, rect.Right - 1, rect.Top);
                Render.Lock();
                if(!invisible)
                    Render.EndDraw();
            }
        }



        #region UseReverseOrder

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("UseReverseOrder"), GlobalizedDescription("Get/Set the order that used to find a tooltip under the cursor.")]
        public Boolean UseReverseOrder
        {
            get { return mUseReverseOrder; }
            set { mUseReverseOrder = value; }
        }

        #endregion
        #region FontStyle

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("FontStyle"), GlobalizedDescription("Get/Set the font style used to draw the text inside the tooltip window.")]
        [TypeConverter(typeof(vdDummyFontExpandableConverter))]
        public System.Drawing.Font FontStyle
        {
            // Falls back to the system default font when no font is set, including when the
            // constructor failed to create its font.
            get
            {
                if (mFont == null)
                    mFont = System.Drawing.SystemFonts.DefaultFont;
                return mFont;
            }
            set
            {
                mFont = value;
            }
        }

        #endregion

        #region ToolTipAligment

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("ToolTipAligment"), GlobalizedDescription("Specifies the alignment of a text string relative to its layout rectangle.")]
        public StringAlignment ToolTipAligment
        {
            get { return mToolTipAligment; }
            set { mToolTipAligment = value; }
        }
        #endregion

        #region TextColor

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("TextColor"), GlobalizedDescription("Get/Set the color used to draw the text inside the tooltip window")]
        public System.Drawing.Color TextColor
        {
            get { return mTextColor; }
            set { mTextColor = value; }
        }
        #endregion

        #region BkColor

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("BkColor"), GlobalizedDescription("Get/Set the color used to fill the background of the tooltip window.")]
        public System.Drawing.Color BkColor
        {
            get { return mBkColor; }
            set { mBkColor = value; }
        }
        #endregion

        #region FrameColor

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("FrameColor"), GlobalizedDescription("Get/Set the color used to draw a frame rectangle of the tooltip window.")]
        public System.Drawing.Color FrameColor
        {
            get { return mFrameColor; }
            set { mFrameColor = value; }
        }
        #endregion

        #region ToolTipOffset

        [GlobalizedCategory("Misc"), GlobalizedDisplayName("ToolTipOffset"), GlobalizedDescription("Get/Set a Point that Indicates the offset of the tooltip from the cursor in pixels.")]
        public System.Drawing.Point ToolTipOffset
        {
            get { return mToolTipOffset; }
            set { mToolTipOffset = value; }
        }
        #endregion

        

        #endregion
        
   
        /// <summary>
        /// Creates a 12 point generic sans serif font. Any failure is swallowed, and FontStyle then
        /// supplies the system default font.
        /// </summary>
        public ToolTipDisplayProps(JustifyFlag justify = JustifyFlag.Right_Bottom)
        {
            Justify=justify;
            try
            {
                mFont = new Font(FontFamily.GenericSansSerif, 12, System.Drawing.FontStyle.Regular);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the description of the current font, or of the system default font when none is
        /// set.
        /// </summary>
        public override string ToString()
        {
            return FontStyle.ToString();
        }
        /// <summary>
        /// Parses "(r,g,b)" or "(r,g,b,a)" with decimal byte components; the outer parentheses are
        /// optional. Input without a comma, with fewer than three parts, or with a part that is not
        /// a number from 0 to 255 yields Gray. Example: "(255,0,0,128)" gives red with alpha 128,
        /// and "255,0,0" gives opaque red.
        /// </summary>
        static System.Drawing.Color ColorFromString(string color)
        {
            try
            {
                if (color != null && color.IndexOf(',') != -1)
                {
                    color = color.Trim('(', ')');
                    string[] vs = color.Split(',');
                    if (vs.Length >= 3)
                    {
                        byte alpha = 255;
                        if (vs.Length == 4)
                        {
                            alpha = Byte.Parse(vs[3]);
                        }
                        return System.Drawing.Color.FromArgb(alpha,byte.Parse(vs[0]), byte.Parse(vs[1]), byte.Parse(vs[2]));
                    }
                }
            }
            catch { }
            return System.Drawing.Color.Gray;
        }
        /// <summary>
        /// FontSize is in points. FontStyle and Aligment are cast straight to the FontStyle and
        /// StringAlignment enums, so the caller passes their numeric values. Each color string goes
        /// through ColorFromString, so a malformed string gives Gray instead of an exception. The
        /// parameter named FontStyle hides the property, which is why this.FontStyle is used.
        /// </summary>
        public void Modify(string FontFamilyName,int FontSize,int FontStyle,int Aligment,string TextColor,string BkColor,string FrameColor)
        {
            this.FontStyle = new Font(FontFamilyName, FontSize, (System.Drawing.FontStyle)FontStyle,
                GraphicsUnit.Point);
            this.ToolTipAligment = (StringAlignment)Aligment;
            this.TextColor = ColorFromString(TextColor);
            this.BkColor = ColorFromString(BkColor);
            this.FrameColor = ColorFromString(FrameColor);        
        }
        /// <summary>
        /// Replaces ToolTipOffset, which Draw adds after Justify and Gap have placed the box.
        /// </summary>
        public void SetOffsetXY(int x,int y)
        {
            ToolTipOffset=new Point(x,y);
        }
        
    }



}
