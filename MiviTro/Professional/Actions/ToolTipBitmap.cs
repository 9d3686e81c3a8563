/*
 * Draws a framed tooltip with multi-line text onto a render's bitmap graphics, near a point in the
 * render's coordinates. Callers set TestPoint, Text and optionally isDownVerJust, then call Draw.
 * Draw measures the text, sizes a box from it and keeps that box inside the viewport. It then
 * fills the box, writes the text and outlines it using the font, colors, alignment and offset held
 * in the shared ToolTipDisplayProps. A COM-visible interface for setting those display properties
 * is also declared.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Actions;//for the actions ToolTipDisplayProps class
using MiviTro.Render;

namespace MiviTro.Professional.Actions
{
    internal class ToolTipBitmap
    {
        private System.Drawing.Point mTestPoint;
        private object mToolObject;
        /// <summary>
        /// When false, Draw places the box above the point and pins it to the viewport top. When
        /// true, the box stays at the point and is pinned to the viewport bottom.
        /// </summary>
        internal bool isDownVerJust = false;
        public System.Drawing.Point TestPoint 
        { 
            get { return mTestPoint; } 
            set { mTestPoint = value; } 
        }
   
        public object ToolObject
        {
            get { return mToolObject; }
            set { mToolObject = value; }
        }

        public string Text
        {
            get { return mText; }
            set
            {
                // Turns each two-character backslash-n sequence into a real newline, which Draw
                // later splits on to count rows. A null value throws here.
                mText = value.Replace("\\n", "\n");
            }
        }
        private string mText = "";

        #region Display Related Members
        public MiviTro.Actions.ToolTipDisplayProps mToolTipDispProps = new MiviTro.Actions.ToolTipDisplayProps();
        #endregion  //Display Related Members

        #region Constructor
        public ToolTipBitmap( MiviTro.Actions.ToolTipDisplayProps _ToolTipDispProps )
        {
            // A null argument keeps the default properties built by the field initializer.
            if( _ToolTipDispProps != null )
	    {
                mToolTipDispProps = _ToolTipDispProps;
	    }
        }
        #endregion  //Constructor

        public void Draw(MiviTro.Actions.ActionWrapperRender Render)
        {
            if( Text == "" )
            {
	        return;
            }

            //draw according to the viewport;
            System.Drawing.Point TestP = new System.Drawing.Point(TestPoint.X - Render.UpperLeft.X, TestPoint.Y - Render.UpperLeft.Y);

            //correct the point according to the mouse position
            TestP.X = TestP.X + Render.UpperLeft.X;
            TestP.Y = TestP.Y + Render.UpperLeft.Y;

            //correct the point according to tooltip basic offset
            TestP.X = TestP.X + mToolTipDispProps.ToolTipOffset.X;
            // Subtracting and then adding UpperLeft cancel out, so TestP ends as TestPoint plus
            // ToolTipOffset.
            TestP.Y = TestP.Y + mToolTipDispProps.ToolTipOffset.Y;

            // Draw starts a session only when none is open and ends only the session it started,
            // so a caller's open session is left running.
            bool bStarted = Render.Started;
            if (!bStarted)
                Render.StartDraw(true);

            if (Render.Started)
            {
                // UnLock here is paired with Lock after drawing; the drawing happens between them.
                Render.UnLock(false);
                Graphics gr = Render.BitmapGraphics;

                SizeF sz = gr.MeasureString(Text, mToolTipDispProps.FontStyle);
                string[] txt = Text.Split('\n');
                int est = 1;
                if (txt != null) est = txt.Length;
                // The height of one row is the measured height divided by the line count, e.g. 45
                // over 3 lines gives 15.
                float rowHieght = sz.Height/ est;

                int xsz = (int)(1 + (sz.Width * 1.02f));
                // Width gets 2% padding plus 1, so 100 becomes 103. Height gets 15% of a row plus
                // 1, so 45 with 15-pixel rows becomes 48.
                int ysz = (int)(1 + sz.Height + rowHieght*0.15f);

                //arrange the X to be stayed in the screen
                    if (TestP.X + xsz > Render.Width + Render.UpperLeft.X)
                        TestP.X = Render.Width + Render.UpperLeft.X - xsz;

                if (!isDownVerJust)
                {
                    TestP.Y -= ysz;
                    // After moving up by the box height, the box snaps to the viewport top if a
                    // further box height above it would cross that edge.
                    if (TestP.Y - ysz < Render.UpperLeft.Y)
	                    TestP.Y = Render.UpperLeft.Y;//stuck the y to be on top of the viewport
                }
                else if (TestP.Y + ysz > Render.Height + Render.UpperLeft.Y)
                    TestP.Y = Render.Height + Render.UpperLeft.Y - ysz;//stuck the y to be on bottom of the viewport


                Rectangle rect = new Rectangle(TestP.X,TestP.Y,xsz,ysz);
                gr.FillRectangle(new SolidBrush(mToolTipDispProps.BkColor), rect);
                StringFormat strFormat = new StringFormat();
                strFormat.Alignment = mToolTipDispProps.ToolTipAligment;
                strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
                gr.DrawString(Text, mToolTipDispProps.FontStyle, new SolidBrush(mToolTipDispProps.TextColor), rect, strFormat);

                Pen pen = new Pen(mToolTipDispProps.FrameColor, 1);
                gr.DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
                // These lines add a second pixel just inside the bottom and right sides, so those
                // edges look thicker.
                gr.DrawLine(pen, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
                gr.DrawLine(pen, rect.Right - 1, rect.Bottom, rect.Right - 1, rect.Top);


                Render.Lock();

                if (!bStarted)
                    Render.EndDraw();
            }
        }
    }

    /// <summary>
    /// The fixed Guid gives COM clients a stable interface identity for calling Modify and
    /// SetOffsetXY.
    /// </summary>
    [ComVisible(true), Guid("335BD6A9-B038-41e1-B897-D5F113B0E5C0")]
    public interface IToolTipDisplayProps
    {
        bool UseReverseOrder { get; set; }
        void Modify(string FontFamilyName, int FontSize, int FontStyle, int Aligment, string TextColor, string BkColor, string FrameColor);
        void SetOffsetXY(int x, int y);
    }
}
