/*
 * Drives vdCommandAction against a freshly created document and checks the figures each command
 * leaves in the model. The circle test then arrays that circle into a grid and checks it by adding
 * up the centers rather than finding each copy. The chamfer test checks both trimmed lines, the
 * new joining line and the refusal for parallel lines.
 */
using MiviTro.Geometry;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Actions
{
    public class CommandsTests1
    {
        /// <summary>
        /// New() is called before the document is handed out, so Model.Entities exists for the
        /// commands to append to.
        /// </summary>
        static vdDocument NewDocument()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            return doc;
        }

        [Fact]
        public void CircleAndRectangularArrayAddFiguresWithTheGivenSizes()
        {
            vdDocument doc = NewDocument();
            vdCommandAction cmd = new vdCommandAction(doc);
            Assert.True(cmd.CmdCircle(new gPoint(3, 4), 2.5));
            // CmdCircle appends its figure, so the last entity is the circle just made.
            vdCircle circle = Assert.IsType<vdCircle>(doc.Model.Entities[doc.Model.Entities.Count - 1]);
            Assert.Equal(2.5, circle.Radius, 9);
            Assert.Equal(3.0, circle.Center.x, 9);
            Assert.Equal(4.0, circle.Center.y, 9);

            // 2 rows 10 apart by 3 columns 5 apart: the circle and 5 copies
            Assert.True(cmd.CmdArrayRectangular(circle, 2, 3, 10.0, 5.0));
            int count = 0;
            double sumX = 0, sumY = 0;
            foreach (vdFigure f in doc.Model.Entities)
            {
                vdCircle c = f as vdCircle;
                // Deleted figures are still in the collection, so they are skipped along with
                // anything that is not a circle.
                if (c == null || f.Deleted) continue;
                count++;
                Assert.Equal(2.5, c.Radius, 9);
                sumX += c.Center.x;
                sumY += c.Center.y;
            }
            Assert.Equal(6, count);
            // Each of the 3 column offsets (0, 5, 10) appears in 2 rows, giving 18 + 30 = 48; in y
            // each of the 2 row offsets (0, 10) appears in 3 columns, giving 24 + 30 = 54.
            Assert.Equal(6 * 3.0 + 2 * (0 + 5 + 10), sumX, 9);
            Assert.Equal(6 * 4.0 + 3 * 10, sumY, 9);
        }

        [Fact]
        public void ChamferTrimsBothLinesAtTheirDistancesAndJoinsTheEnds()
        {
            vdDocument doc = NewDocument();
            vdLine a = new vdLine(doc, new gPoint(0, 0), new gPoint(10, 0));
            vdLine b = new vdLine(doc, new gPoint(12, 2), new gPoint(12, 10));
            doc.Model.Entities.AddItem(a);
            doc.Model.Entities.AddItem(b);
            vdSelection sel = new vdSelection();
            sel.AddItem(a, false, vdSelection.AddItemCheck.Nochecking);
            sel.AddItem(b, false, vdSelection.AddItemCheck.Nochecking);
            // the lines meet (extended) at (12,0): a is cut 3 before it, b 4 above it
            Assert.True(new vdCommandAction(doc).CmdChamfer(sel, 3.0, 4.0, null, null, "distances", true, true));
            // 12 - 3 = 9, while the far end at x = 0 is left alone.
            Assert.Equal(9.0, a.EndPoint.x, 9);
            Assert.Equal(0.0, a.StartPoint.x, 9);
            Assert.Equal(4.0, b.StartPoint.y, 9);
            Assert.Equal(10.0, b.EndPoint.y, 9);
            vdLine c = Assert.IsType<vdLine>(doc.Model.Entities[doc.Model.Entities.Count - 1]);
            // The joining line runs from (9,0) to (12,4), a 3-4-5 triangle, so its length is 5.
            Assert.Equal(5.0, c.Length(), 9);

            // parallel lines have no corner
            vdLine d = new vdLine(doc, new gPoint(0, 5), new gPoint(10, 5));
            doc.Model.Entities.AddItem(d);
            vdSelection par = new vdSelection();
            par.AddItem(a, false, vdSelection.AddItemCheck.Nochecking);
            par.AddItem(d, false, vdSelection.AddItemCheck.Nochecking);
            // With no corner to cut, the command returns false.
            Assert.False(new vdCommandAction(doc).CmdChamfer(par, 1.0, 1.0, null, null, null, true, true));
        }
    }
}
