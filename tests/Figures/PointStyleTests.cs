/*
 * Draws one point at the view centre with a document point style size of 20, then paints the
 * layout once per point style mode into a fresh bitmap and reads pixels to tell which shape was
 * drawn.
 */
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Figures
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another, not in parallel.
    /// </summary>
    [Collection("GDI+ drawing")]
    public class PointStyleTests
    {
        [Fact]
        public void PointsDrawInTheDocumentsPointStyle()
        {
            using (System.Windows.Forms.Control control = new System.Windows.Forms.Control())
            {
                control.ClientSize = new Size(200, 100);
                vdDocument doc = new vdDocument();
                doc.New();
                doc.ActionControl = control;
                vdLayout layout = doc.ActiveLayOut;
                layout.Entities.AddItem(new vdPoint(doc, new gPoint(0, 0, 0)));
                layout.ViewCenter = new gPoint(0, 0, 0);
                layout.ViewSize = 100;
                doc.PointStyleSize = 20;
                // one unit a pixel: (5,5) is on the arms of a cross, (5,0) on those of a plus; each paint clears the last
                foreach (int mode in new int[] { 3, 2 })
                {
                    doc.PointStyleMode = mode;
                    using (Bitmap screen = new Bitmap(200, 100))
                    using (Graphics gr = Graphics.FromImage(screen))
                    {
                        layout.Paint(control, new System.Windows.Forms.PaintEventArgs(gr, new Rectangle(0, 0, 200, 100)));
                        // The corner pixel lies far from the point, so it gives the background
                        // colour.
                        int bk = screen.GetPixel(5, 5).ToArgb();
                        // The view centre falls on pixel (100,50), and screen y grows downward. So
                        // offset (5,5) lands on (105,45) and (5,0) on (105,50).
                        Assert.Equal(mode == 3, screen.GetPixel(105, 45).ToArgb() != bk);
                        Assert.Equal(mode == 2, screen.GetPixel(105, 50).ToArgb() != bk);
                    }
                }
                doc.ActionControl = null;
            }
        }
    }
}
