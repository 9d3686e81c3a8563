/*
 * Previews breaking a curve between a fixed first point and a second point that follows the
 * cursor. The constructor stores the first point in world coordinates, and each cursor move snaps
 * the second point onto the original curve. Each redraw breaks a fresh clone between the two
 * points and draws the resulting pieces with a thickened pen in the curve's own colour.
 */
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.DrawElements;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionBreak : ActionGetPoint
    {
        vdCurve mBreakFigure = null;
        vdCurve mOriginalFigure = null;
        vdLayout mlayout = null;
        gPoint mFirstpt = null;
        gPoint mSecondpt = null;

        public ActionBreak(vdLayout layout, vdCurve BreakFigure, gPoint Firstpt)
        {
            this.ValueTypeProp |= valueType.Numeric;
            this.ValuePointCS = ValuePointCoordinateSystem.ECS;

            mOriginalFigure = BreakFigure;
            mlayout = layout;
            mFirstpt = new gPoint(Firstpt);
            mFirstpt = layout.Document.User2WorldMatrix.Transform(mFirstpt);
        }

        private void DrawFigs()
        {
            vdFigure newFig = null;
            // Before the first cursor move both points coincide, so the clone is broken at a
            // single point.
            if (mSecondpt == null)
                mSecondpt = new gPoint(mFirstpt);

            // Cloning on every draw leaves the original unchanged and starts each preview from the
            // unbroken shape.
            mBreakFigure = mOriginalFigure.Clone(mlayout.Document) as vdCurve;

            bool breakResult = mBreakFigure.Break(mFirstpt, mSecondpt, out newFig);

            vdGdiPenStyle orignPenStyle = mOriginalFigure.GetRenderPenStyle(Render);
            // Pixel width converted to hundredths of a millimetre: 1 pixel at 96 dpi gives 1 / 96
            // * 25.4 * 100 ≈ 26.5, so the pen below gets 26.5 + 150 = 176.5.
            double paintwidth = orignPenStyle.GetPixelWidth(Render) / Render.DpiY * 25.4 * 100;

            vdGdiPenStyle pen = new vdGdiPenStyle(orignPenStyle.GetFinalColor(Render), 255);
            pen.SetLwWidth(paintwidth+150);

            Render.LockPenStyle = pen;

            // For circles and rectangles only the extra figure returned by Break is drawn.
            if (!(mBreakFigure is vdCircle ) && !(mBreakFigure is vdRect))
                mBreakFigure.Draw(this.Render);

            if (newFig != null)
                newFig.Draw(this.Render);

            Render.LockPenStyle = null;
        }
        protected override void PureDraw()
        {
            base.PureDraw();
            DrawFigs();
        }
        protected override void OnPositionChanged(gPoint newPosition)
        {
            mSecondpt = mlayout.Document.User2WorldMatrix.Transform(newPosition);
            mSecondpt = mOriginalFigure.getUserPointNearest(mlayout.Document, mSecondpt);
        }
    }
}
