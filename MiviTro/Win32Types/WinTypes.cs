using System;

namespace Win32Types
{
    /// <summary>
    /// Win32 POINT layout: two 32-bit ints in x, y order, so field order must not change.
    /// </summary>
    internal struct POINT
    {
        public int x;
        public int y;

        public POINT(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public POINT(System.Drawing.Point point)
        {
            this.x = point.X;
            this.y = point.Y;
        }
    }

    internal struct RECT
    {
        public int left, top, right, bottom;

        /// <summary>
        /// Setting the location moves the rectangle; right and bottom shift by the same delta so
        /// width and height stay as they were. Example: left=10, right=50, new x=30 gives right=70,
        /// width still 40.
        /// </summary>
        public POINT Location
        {
            // Return the location of the top-left corner
            get
            {
                return new POINT(left, top);
            }
            set
            {
                // Preserve width and height
                right -= (left - value.x);
                bottom -= (top - value.y);

                // Assign new X and Y coordinates
                left = value.x;
                top = value.y;
            }
        }

        /// <summary>
        /// Math.Abs keeps the result non-negative even when right &lt; left; the setter assumes a
        /// non-negative width and only moves right.
        /// </summary>
        internal uint Width
        {
            // NOTE: Right > Left and Bottom > Top on Windows
            get { return (uint)Math.Abs(right - left); }
            set { right = left + (int)value; }
        }

        internal uint Height
        {
            // NOTE: Right > Left and Bottom > Top on Windows
            get { return (uint)Math.Abs(bottom - top); }
            set { bottom = top + (int)value; }
        }

        public override string ToString()
        {
            return left.ToString() + ":" + top.ToString() + ":" + right.ToString() + ":" + bottom.ToString();
        }
    }

    /// <summary>
    /// Defines a Win32 WINDOWPOS that receives attributes of a window.
    /// </summary>
    internal struct WINDOWPOS
    {
        public IntPtr hwnd;
        public IntPtr hwndAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;
        public override string ToString()
        {
            // flags is shown as SWP_Flags names, so unknown bits print as a number.
            return x.ToString() + ":" + y.ToString() + ":" + cx.ToString() + ":" + cy.ToString()+":"+((SWP_Flags)flags).ToString();
        }
    }
}
