/*
 * A mouse action that draws an enlarged copy of the layout's memory bitmap in a square centred on
 * the cursor, framed in gray. It finishes on any mouse button, Enter, Escape or the extra key
 * code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// Shows the drawing under the cursor enlarged zoom times in a square of size pixels, until a mouse
    /// click, Enter, Escape or the extra cancel key.
    /// </summary>
    public sealed class ActionMagnifier : BaseAction
    {
        private vdLayout mLayout;
        private int mZoom;
        private int mSize;
        private int mExtraCancelKeyCode;

        public ActionMagnifier(vdLayout layout, int zoom, int size, int extraCancelKeyCode)
        {
            mLayout = layout;
            // Zoom is kept at 1 or more and size at 2 or more, so the drawn square never collapses
            // and the division in PureDraw never divides by zero.
            mZoom = Math.Max(zoom, 1);
            mSize = Math.Max(size, 2);
            mExtraCancelKeyCode = extraCancelKeyCode;
            this.ValueTypeProp |= valueType.Sysvar;
        }

        protected override void PureDraw()
        {
            base.PureDraw();
            Bitmap scene = mLayout.MemoryBitmap;
            Graphics g = Render != null ? Render.graphics : null;
            // Nothing is drawn when there is no bitmap or no render graphics.
            if (scene == null || g == null) return;
            Point c = GdiMouseLocation;
            // The source side is size divided by zoom, at least 1; for example, size 100 and zoom
            // 4 copy a 25 pixel square stretched to 100.
            int from = Math.Max(mSize / mZoom, 1);
            Rectangle dest = new Rectangle(c.X - mSize / 2, c.Y - mSize / 2, mSize, mSize);
            g.DrawImage(scene, dest, new Rectangle(c.X - from / 2, c.Y - from / 2, from, from), GraphicsUnit.Pixel);
            g.DrawRectangle(Pens.Gray, dest);
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            FinishAction(this);
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape || e.KeyValue == mExtraCancelKeyCode)
                FinishAction(this);
        }
    }
}
