/*
 * Shows a grid of colour cells taken from a vdPalette and reports which palette colour index the
 * user clicks or hovers over. The chosen PaleteStyle fixes the list of palette indexes in
 * mColIndex. Each paint recomputes cell sizes from the control's size, redraws the grid into a
 * bitmap and outlines the selected and hovered cells. Mouse handlers turn pixel positions into
 * grid cells, map them through mColIndex and raise OnColorSelect or OnMouseOverColor with that
 * index. Cell sizes are zero until the first paint, so a selection made earlier is kept as an
 * index and placed on the grid during painting.
 */
namespace MiviTro.Professional.vdObjects
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using MiviTro.Geometry;
    using MiviTro.Serialize;
    using MiviTro.Render;
    using MiviTro.Professional.ActionUtilities ;
    using MiviTro.Professional.vdObjects;

    /// <summary>
    /// Selection is held twice: mSelIndex keeps the palette index and Selected keeps the pixel
    /// origin of its cell, and SelectColorByIndex, OnMouseClick and ClearSelection update both
    /// together.
    /// </summary>
    internal class vdPaletteControl : System.Windows.Forms.UserControl
    {

        private System.ComponentModel.IContainer components = null;

        vdPalette mPalette;
        Bitmap mPaletteImage;
        PaleteStyle mStyle;

        /// <summary>
        /// Cell width and height in pixels, set by CreateImage on every paint; both stay zero
        /// before the first paint, which SelectColorByIndex and OnMouseMove test for.
        /// </summary>
        float mColSize, mRowSize;
        int mRows, mCols;
        int[] mColIndex;//the index color for each cell.
        /// <summary>
        /// Palette colour index of the selected cell, not its position in the grid; -1 means
        /// nothing is selected.
        /// </summary>
        public int mSelIndex = -1;

        public event ColorSelectedHandler OnColorSelect;
        public event ColorSelectedHandler OnMouseOverColor;

        /// <summary>
        /// Yellow outline for the selected cell; the translucent black pen below (alpha 160, width
        /// 3) outlines the hovered cell.
        /// </summary>
        Pen mSelectedPen = new Pen(Color.Yellow, 2);
        Pen mPreviousSelectedPen = new Pen(Color.FromArgb(160, Color.Black), 3);

        /// <summary>
        /// Top-left pixel of the cell under the mouse, used for the hover outline; (-1, -1) means
        /// none. Selected holds the clicked cell the same way.
        /// </summary>
        Point PreviousSelected = new Point(-1, -1);
        Point Selected = new Point(-1, -1);

        /// <summary>
        /// Get/Sets the vdPalette.
        /// </summary>
        public vdPalette Palette
        {
            get { return mPalette; }
            set { mPalette = value; }
        }

        /// <summary>
        /// Gets/Sets the palette's color style
        /// <para><see cref="MiviTro.Professional.vdObjects.PaleteStyle"/></para>
        /// </summary>
        public PaleteStyle Style
        {
            get { return mStyle; }
            set
            {
                mStyle = value;
                // Rebuilds the index list for the new style; the grid itself changes on the next
                // paint.
                mColIndex = SetColIndexes(mStyle);
            }
        }

        /// <summary>
        /// Grid position of the last hovered cell, so OnMouseMove raises its event and repaints
        /// only when the mouse enters a different cell.
        /// </summary>
        int prevnum = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public vdPaletteControl()
            : this(null, PaleteStyle.AllColors)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="palette"><see cref="MiviTro.Professional.vdObjects.vdPalette"/></param>
        /// <param name="style"><see cref="MiviTro.Professional.vdObjects.PaleteStyle"/></param>
        public vdPaletteControl(vdPalette palette, PaleteStyle style)
        {
            this.mStyle = style;
            this.mPalette = palette;

            // mColIndex must exist before the control is first painted, since CreateImage reads
            // its length and entries.
            mColIndex = SetColIndexes(mStyle);

            InitializeComponent();

            this.Cursor = Cursors.Cross;
        }


        private void SelectColorEvent(int colorindex)
        {
            // Raises the event only when at least one handler is attached.
            if (this.OnColorSelect != null)
                this.OnColorSelect(colorindex);
        }

        private void MouseOverColorEvent(int colorindex)
        {
            if (this.OnMouseOverColor != null)
                this.OnMouseOverColor(colorindex);
        }
        //returns an array with the index colors to be used
        private int[] SetColIndexes(PaleteStyle style)
        {
            // Stays null for any style value other than the three handled below.
            int[] index = null;
            switch (style)
            {
                case PaleteStyle.AllColors:
                    index = new int[240];//240=10*24
                    int count = 0;
                    for (int i = 0; i < 10; i++)
                    {
                        for (int j = 0; j < 24; j++)
                        {
                            // Rows 0-4 step down by 2 from 17 and rows 5-9 step up by 2 from 10,
                            // and each column adds 10; for example row 0 gives 17, 27 … 247, row 4
                            // gives 9, 19 …, row 5 gives 10, 20 … and row 9 gives 18 … 248.
                            int num = 0;
                            if (i < 5)
                            {
                                num = 17 - i * 2 + (10 * j);
                            }
                            else
                            {
                                num = i * 2 + (10 * j);
                            }
                            index[count] = num;
                            count++;
                        }
                    }
                    break;
                case PaleteStyle.Standard:
                    index = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
                    break;
                case PaleteStyle.GrayShades:
                    index = new int[] { 249, 250, 251, 252, 253, 254 };
                    break;
            }
            return index;
        }

        /// <summary>
        /// Clears the selection on the palette
        /// </summary>
        public void ClearSelection()
        {
            if (Selected != new Point(-1, -1))
            {
                Selected = new Point(-1, -1);
                mSelIndex = -1;
            }
            // Invalidate followed by Update repaints at once instead of waiting for the message
            // queue.
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Highlight the color..
        /// </summary>
        /// <param name="index">the dwg color index</param>
        public void SelectColorByIndex(int index)
        {
            // An index that is not in the list leaves both Selected and mSelIndex unchanged.
            for (int i = 0; i <= mColIndex.GetUpperBound(0); i++)
            {
                if (mColIndex[i] == index)
                {
                    if (mColSize.Equals(0) || mRowSize.Equals(0))
                    {
                        // Not painted yet; CreateImage locates the cell from mSelIndex.
                        Selected = new Point(-1, -1);
                        mSelIndex = index;
                        continue;
                    }
                    // Entries are stored row by row; for example in AllColors index 27 is entry 1,
                    // giving row 0, column 1 and Selected = (round(mColSize), 0).
                    int row = (int)Math.Floor((float)i / (float)mCols);
                    int col = i - (mCols * row);
                    Selected = new Point((int)Math.Round(col * mColSize), (int)Math.Round(row * mRowSize));
                    mSelIndex = index;
                }
            }
        }

        void CreateImage()
        {
            //check the dimensions
            if (mStyle == PaleteStyle.AllColors)
            {
                // With the default 282 by 189 size, each cell is 11.75 by 18.9 pixels.
                mRowSize = this.Height / 10f;
                mColSize = this.Width / 24f;
                mRows = 10; mCols = 24;
            }
            else
            {
                // Other styles use one row of square cells; for Standard at 282 pixels wide, each
                // of the 9 cells is about 31.3 pixels square.
                mColSize = (float)this.Width / (float)mColIndex.Length;
                mRowSize = mColSize;
                mRows = 1; mCols = mColIndex.Length;
            }

            float x = 0, y = 0;
            // Sizes are truncated to whole pixels, so the bitmap can be slightly smaller than the
            // summed cell sizes.
            int height = (int)(mRows * mRowSize), width = (int)(mCols * mColSize);

            mPaletteImage = new Bitmap(width, height);
            Graphics gr = Graphics.FromImage(mPaletteImage);
            //init if the palette is null

            if (mPalette == null)
            {
                // Without a palette the grid is one flat colour chosen by style, with no cell
                // borders.
                Color baseColor = Color.Green;
                if (mStyle == PaleteStyle.GrayShades)
                    baseColor = Color.Gray;
                else if (mStyle == PaleteStyle.Standard)
                    baseColor = Color.Red;

                gr.FillRectangle(new SolidBrush(baseColor), 0, 0, mPaletteImage.Width, mPaletteImage.Height);
            }
            else
            {
                int index = 0;
                for (int i = 0; i < mRows; i++)
                {
                    for (int j = 0; j < mCols; j++)
                    {
                        // mColIndex is walked in row-major order, the same order OnMouseClick uses
                        // for y * mCols + x.
                        SolidBrush sb = new SolidBrush(mPalette[mColIndex[index]].SystemColor);
                        gr.FillRectangle(sb, x, y, mColSize, mRowSize);
                        gr.DrawRectangle(Pens.Black, x, y, mColSize, mRowSize);

                        x += mColSize;
                        index++;
                    }
                    x = 0;
                    y += mRowSize;
                }
            }

            // A selection requested before the first paint only set mSelIndex; now that cell sizes
            // are known, its cell position can be computed.
            if (Selected == new Point(-1, -1) && mSelIndex != -1)
                SelectColorByIndex(mSelIndex);

            if (Selected.X != -1)
                gr.DrawRectangle(mSelectedPen, Selected.X, Selected.Y, mColSize, mRowSize);

            // The hover outline is drawn after the selection outline, so it lies on top when both
            // mark the same cell.
            if (PreviousSelected.X != -1)
                gr.DrawRectangle(mPreviousSelectedPen, PreviousSelected.X, PreviousSelected.Y, mColSize, mRowSize);

            gr.Dispose();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The bitmap is rebuilt on every paint, so changes of size, style or palette show
            // without further calls.
            CreateImage();
            e.Graphics.DrawImage(mPaletteImage, 0, 0);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
                return;

            // Dividing the pixel by the cell size and truncating gives the cell; for example x =
            // 30 with 11.75-pixel columns is column 2.
            int x = (int)(e.X / mColSize);
            int y = (int)(e.Y / mRowSize);

            Selected = new Point((int)Math.Round(x * mColSize), (int)Math.Round(y * mRowSize));
            int index = y * mCols + x;
            // A click below the last cell of a one-row style gives an index past the end and
            // raises no event.
            if (index >= mColIndex.Length)
                return;
            if (index < 0)
                return;

            mSelIndex = mColIndex[index];
            SelectColorEvent(mSelIndex);
            this.Invalidate();
            this.Update();
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Before the first paint the cell sizes are zero and no cell can be found.
            if (mColSize.Equals(0) || mRowSize.Equals(0))
                return;
            int x = (int)(e.X / mColSize);
            int y = (int)(e.Y / mRowSize);
            // Clamped to the 24 by 10 AllColors grid; for one-row styles the num < len test below
            // drops positions past the last cell.
            if (x < 0) x = 0;
            if (x > 23) x = 23;
            if (y < 0) y = 0;
            if (y > 9) y = 9;
            int num = y * mCols + x;
            int len = mColIndex.GetLength(0);
            if (num < len)
            {
                if (prevnum == num)
                    return;
                prevnum = num;
                PreviousSelected = new Point((int)Math.Round(x * mColSize), (int)Math.Round(y * mRowSize));
                MouseOverColorEvent(mColIndex[y * mCols + x]);//give an event
                this.Invalidate();
                this.Update();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.Invalidate();
            this.Update();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clears only the hover outline; the clicked selection stays drawn.
            PreviousSelected = new Point(-1, -1);
            this.Invalidate();
            this.Update();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // vdPaletteControl
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.DoubleBuffered = true;
            this.Name = "vdPaletteControl";
            this.Size = new System.Drawing.Size(282, 189);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Releases the designer component container when disposing is true, then lets the base
        /// control clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
