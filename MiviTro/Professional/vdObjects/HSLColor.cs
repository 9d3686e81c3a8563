/*
 * A WinForms colour picker: a field of hue (0 to 360, left to right) against saturation (100 to 0,
 * top to bottom) at luminance 0.5, and a strip of luminance (100 to 0) for the current hue and
 * saturation. A left-button press picks the area, Pick turns the point into Hue, Saturation or
 * Luminance, and then raises OnColorChange with CurentColor, which FromHSL builds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>HSL colour picker: a hue/saturation field (hue 0-360 across, saturation 0-100 down) and a luminance strip (0-100) at the right.</summary>
    internal class HSLColor : UserControl
    {
        /// <summary>
        /// On a control 228 pixels wide, the field is 200 wide, pixels 200 to 207 are a gap and the
        /// strip covers 208 to 227.
        /// </summary>
        const int StripWidth = 20;
        const int Gap = 8;
        /// <summary>
        /// The start values give pure red.
        /// </summary>
        int mHue, mSat = 100, mLum = 50;
        /// <summary>
        /// The cached field image; OnPaint builds it when it is null and OnResize drops it.
        /// </summary>
        Bitmap mField;
        bool mDragField, mDragStrip;

        public event ColorChangedHandler OnColorChange;

        public HSLColor()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The setters clamp and repaint but don't raise OnColorChange; only Pick does.
        /// </summary>
        public int Hue { get { return mHue; } set { mHue = Math.Max(0, Math.Min(360, value)); Invalidate(); } }
        public int Saturation { get { return mSat; } set { mSat = Math.Max(0, Math.Min(100, value)); Invalidate(); } }
        public int Luminance { get { return mLum; } set { mLum = Math.Max(0, Math.Min(100, value)); Invalidate(); } }

        public Color CurentColor
        {
            get { return FromHSL(mHue, mSat / 100.0, mLum / 100.0); }
            set { SelectFromColor(value); }
        }

        /// <summary>Sets hue, saturation and luminance from a colour without raising OnColorChange.</summary>
        public void SelectFromColor(Color color)
        {
            // GetBrightness is the HSL lightness, which matches what FromHSL takes.
            mHue = (int)Math.Round(color.GetHue());
            mSat = (int)Math.Round(color.GetSaturation() * 100.0);
            mLum = (int)Math.Round(color.GetBrightness() * 100.0);
            Invalidate();
        }

        /// <summary>
        /// Max(1, ...) keeps the Bitmap sizes and the divisors in OnPaint and Pick above zero.
        /// </summary>
        Rectangle FieldRect { get { return new Rectangle(0, 0, Math.Max(1, ClientSize.Width - StripWidth - Gap), Math.Max(1, ClientSize.Height)); } }
        Rectangle StripRect { get { return new Rectangle(ClientSize.Width - StripWidth, 0, StripWidth, Math.Max(1, ClientSize.Height)); } }

        public static Color FromHSL(double h, double s, double l)
        {
            // For h = 120, s = 1, l = 0.25: c = 0.5, hp = 2 and x = 0, so g = 0.5 and m = 0,
            // giving (0, 128, 0).
            double c = (1 - Math.Abs(2 * l - 1)) * s;
            double hp = (h % 360) / 60.0;
            double x = c * (1 - Math.Abs(hp % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (hp < 1) { r = c; g = x; } else if (hp < 2) { r = x; g = c; } else if (hp < 3) { g = c; b = x; }
            else if (hp < 4) { g = x; b = c; } else if (hp < 5) { r = x; b = c; } else { r = c; b = x; }
            double m = l - c / 2;
            return Color.FromArgb(ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }
        static int ToByte(double v) { return Math.Max(0, Math.Min(255, (int)Math.Round(v * 255))); }

        protected override void OnResize(EventArgs e)
        {
            if (mField != null) { mField.Dispose(); mField = null; }
            base.OnResize(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle fr = FieldRect, sr = StripRect;
            if (mField == null)
            {
                // Calling SetPixel for every pixel is slow, which is why the image is cached.
                mField = new Bitmap(fr.Width, fr.Height);
                for (int x = 0; x < fr.Width; x++)
                    for (int y = 0; y < fr.Height; y++)
                        mField.SetPixel(x, y, FromHSL(360.0 * x / fr.Width, 1.0 - (double)y / fr.Height, 0.5));
            }
            e.Graphics.DrawImage(mField, fr.Location);
            for (int y = 0; y < sr.Height; y++)
                using (Pen p = new Pen(FromHSL(mHue, mSat / 100.0, 1.0 - (double)y / sr.Height)))
                    e.Graphics.DrawLine(p, sr.Left, y, sr.Right, y);
            // With a 200 by 100 field, hue 90 and saturation 75 put the marker at (50, 25).
            int cx = fr.Width * mHue / 360, cy = fr.Height * (100 - mSat) / 100;
            e.Graphics.DrawEllipse(Pens.Black, cx - 4, cy - 4, 8, 8);
            int ly = sr.Height * (100 - mLum) / 100;
            e.Graphics.DrawRectangle(Pens.Black, sr.Left - 2, ly - 2, sr.Width + 3, 4);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) return;
            // A press in the gap clears both flags, so Pick ignores it and the moves that follow
            // it.
            mDragField = FieldRect.Contains(e.Location);
            mDragStrip = !mDragField && StripRect.Contains(e.Location);
            Pick(e.Location);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left) Pick(e.Location);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mDragField = mDragStrip = false;
        }

        void Pick(Point pt)
        {
            if (mDragField)
            {
                Rectangle fr = FieldRect;
                // Clamping first keeps a drag outside the area at its edge: with width 200, x = 50
                // gives hue 90 and x = 300 gives 360.
                Hue = 360 * Math.Max(0, Math.Min(fr.Width, pt.X)) / fr.Width;
                Saturation = 100 - 100 * Math.Max(0, Math.Min(fr.Height, pt.Y)) / fr.Height;
            }
            else if (mDragStrip)
            {
                Rectangle sr = StripRect;
                Luminance = 100 - 100 * Math.Max(0, Math.Min(sr.Height, pt.Y)) / sr.Height;
            }
            else return;
            if (OnColorChange != null) OnColorChange(CurentColor);
        }
    }
}
