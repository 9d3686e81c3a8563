/*
 * Renders onto the screen itself, drawing every line with ControlPaint.DrawReversibleLine so that
 * drawing the same line again erases it. Position and mouse queries go through the wrapped control
 * in screen coordinates. Clip bounds come from the base render's min and max points. Text too
 * small to read is replaced by its box. Otherwise any underline, strike-out and overline is drawn,
 * SHX and then TTF drawing are tried, and only when both decline is a GDI+ outline flattened,
 * mapped to pixels and traced line by line.
 */
using System;

using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Actions
{
	/// <summary>
	/// This class takes advantage of the special properties of the
	/// screen as surface. 
	/// </summary>
	[ComVisible(false)]
	public sealed class ActionRenderScreen:ActionWrapperRender
	{
		public ActionRenderScreen(vdRender mcontrolRender)
			: base(mcontrolRender)
		{
		}
        /// <summary>
        /// Fixed at 96 whatever the actual display resolution.
        /// </summary>
        public override float DpiY
        {
            get { return (float)(96d); }
        }
        public override System.Drawing.Point UpperLeft
		{
            // Screen coordinates of the control's client origin; without a control the base value
            // is used.
            get{ if (control!=null) return control.PointToScreen(new System.Drawing.Point(0,0)); return base.UpperLeft;}
		}

		public override MiviTro.Render.ClipLineObj ClipBounds
		{
			get 
			{ 
				// The four fields are filled from GetMinPoint and GetMaxPoint, so the
				// constructor's zeros never survive.
				MiviTro.Render.ClipLineObj Bounds=new ClipLineObj(0,0,0,0);
				gPoint p1=GetMinPoint();
				gPoint p2=GetMaxPoint();	
				Bounds.Xmin=p1.x; ;
				Bounds.Ymin=p1.y;
				Bounds.Xmax=p2.x;
				Bounds.Ymax=p2.y;
				return Bounds ;
			}
		}

		public override System.Drawing.Point MousePosition()
		{
			// With a control this is the global cursor position in screen coordinates, not
			// relative to the control.
			if (control==null) return new System.Drawing.Point(0,0);
            return System.Windows.Forms.Control.MousePosition;
		}
		public override void Destroy(bool bFinalized)
		{
            // Releases this level's pointers before the base class cleans up; nothing is held
            // here.
            DestroyPtrs(bFinalized);
			base.Destroy(bFinalized);
		}
		public override void DestroyPtrs(bool bFinalized)
		{
		}
		public override void PixelLineDraw(MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint p2)
		{
            // Coordinates are truncated to whole pixels and used directly as screen points.
            System.Windows.Forms.ControlPaint.DrawReversibleLine(new System.Drawing.Point((int)p1.x, (int)p1.y), new System.Drawing.Point((int)p2.x, (int)p2.y), SystemPenColor);
        }
		public override void DrawString(object sender, MiviTro.Render.grTextStyle style,MiviTro.Render.grTextStyleExtra extra,string str,Box textBox)
		{
            // Must run before Ascent, Thickness and the base text box are read below.
            style.Calculate();

            vdRender render = this;

            grTextStyleExtra _extra = extra;
            if (_extra == null) _extra = style.Extra;
            // Copied into a new Box so the ExpandBy below does not alter the caller's box.
            Box _testBox =new Box( (textBox!=null)?textBox: style.GetBaseTextBox(str, _extra));
            double pScale = Math.Abs(CurrentMatrix.Properties.Scales.y);
            // On-screen ascent in pixels compared with the minimum text height; e.g. scale 1,
            // Ascent 2 and PixelSize 1 give 2 pixels, so if the minimum times 96 is 5 only the box
            // is drawn.
            if (pScale * style.Ascent / PixelSize < vdRenderGlobalProperties.MinTextHeight * DpiY)
            {
                DrawSolidBoundBox(this, _testBox);
                if (!Globals.AreEqual(style.Thickness, 0, Globals.DefaultLinearEquality))
                {
                    _testBox.ExpandBy(style.Thickness);
                    DrawBoundBox(this, _testBox);
                }
                return;
            }


            // With Ascent 10 and no offset, the underline sits at y = -12 and the overline further
            // down at y = 2.
            if (_extra.IsUnderLine)
                this.DrawLine(this, new gPoint(_testBox.Left, -style.Ascent * 0.2 - style.Ascent - style.TopLeftOffsetY),
                    new gPoint(_testBox.Right, -style.Ascent * 0.2 - style.Ascent - style.TopLeftOffsetY));

            if (_extra.IsStrikeOut)
                this.DrawLine(this, new gPoint(_testBox.Left, (_testBox.Top + _testBox.Bottom) / 2),
                    new gPoint(_testBox.Right, (_testBox.Top + _testBox.Bottom) / 2));

            if (_extra.IsOverLine)
                this.DrawLine(this, new gPoint(_testBox.Left, style.Ascent * 1.2-style.Ascent - style.TopLeftOffsetY),
                    new gPoint(_testBox.Right, style.Ascent * 1.2 - style.Ascent - style.TopLeftOffsetY));

            // Either drawer returning true means the text is done and no outline is built.
            if (style.DrawSHXString(sender, this, extra, str)) return;
            if (style.DrawTTFString(sender, render, extra, str)) return;


            System.Drawing.PointF[] points = null;
            byte[] pointTypes = null;

            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            // Style 1 selects bold in the GDI+ font style flags.
            path.AddString(str, style.FontFamily, (_extra.Bold) ? 1 : 0,
                style.EmHeight, new System.Drawing.Point(0, 0), new System.Drawing.StringFormat());


            // One pixel expressed in text units, floored at 0.25; e.g. PixelSize 2 and scale 4
            // give 0.5.
            float flatness = (float)(PixelSize / CurrentMatrix.Properties.Scales.y);
            flatness = Math.Max(0.25f, flatness);
            path.Flatten(new System.Drawing.Drawing2D.Matrix(), flatness);
            // An empty outline, such as from a blank string, leaves nothing to draw.
            if (path.PointCount == 0)
            {
                path.Dispose();
                return;
            }
            points = path.PathPoints;
            pointTypes = path.PathTypes;
            path.Dispose();
            // Outline points are mapped from world to pixel coordinates before drawing.
            World2Pixelmatrix.Transform(points);

            int len = points.Length;
            System.Drawing.PointF currPoint = points[0];
            System.Drawing.PointF lastPoint = points[0];
            for (int i = 0; i < len; i++)
            {
                if ((pointTypes[i] & 0x20) > 0) pointTypes[i] -= 0x20;// right-side text orientation rule
                if ((pointTypes[i] & 0x40) > 0) pointTypes[i] -= 0x40; // left-side text orientation rule
                // A closing point 0x81 loses 0x80 and becomes 2, which the mapping below turns
                // into 1, a close.
                if ((pointTypes[i] & 0x80) > 0)
                {
                    pointTypes[i] -= 0x80;
                    pointTypes[i]++;
                }//equals to closed path

                if (pointTypes[i] == 0) pointTypes[i] = 6;//MoveTo
                else if (pointTypes[i] == 1) pointTypes[i] = 2;//LineTo
                else if (pointTypes[i] == 2) pointTypes[i] = 1;//CloseFigure
                else if (pointTypes[i] == 3) pointTypes[i] = 2;
                else pointTypes[i] = 2;

                // lastPoint keeps the figure's start so a close can draw back to it.
                if (pointTypes[i] == 6)//MoveTo
                {
                    currPoint = points[i];
                    lastPoint = points[i];
                }
                else if (pointTypes[i] == 2 || pointTypes[i] == 4)//LineTo
                {
                    System.Windows.Forms.ControlPaint.DrawReversibleLine(new System.Drawing.Point((int)currPoint.X, (int)currPoint.Y), new System.Drawing.Point((int)points[i].X, (int)points[i].Y), SystemPenColor);
                    currPoint = points[i];
                }
                else if (pointTypes[i] == 1)//CloseFigure
                {
                    System.Windows.Forms.ControlPaint.DrawReversibleLine(new System.Drawing.Point((int)currPoint.X, (int)currPoint.Y), new System.Drawing.Point((int)points[i].X, (int)points[i].Y), SystemPenColor);
                    currPoint = points[i];
                    // Closes the figure from its last point back to its start.
                    System.Windows.Forms.ControlPaint.DrawReversibleLine(new System.Drawing.Point((int)points[i].X, (int)points[i].Y), new System.Drawing.Point((int)lastPoint.X, (int)lastPoint.Y), SystemPenColor);
                }
            }
		}
	}
}
