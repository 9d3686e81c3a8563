/*
 * Checks text, multiline text, block insert, attribute and dimension entities against worked
 * values. It covers text style lookup, bounding boxes and justification, the pixels the bitmap
 * renderer draws, percent-code substitution, and splitting multiline text into lines. It also
 * covers attribute creation and sync, a save-and-reopen round trip, and dimension lengths and
 * grips. Each test builds its own document, through NewDocument or a bare vdDocument, so no
 * document is shared between tests.
 */
using System.Drawing;
using System.Drawing.Imaging;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Text
{
    public class TextTests
    {
        static vdDocument NewDocument()
        {
            // New() is called before the document is handed out; the first test depends on it
            // already having a standard text style.
            vdDocument doc = new vdDocument();
            doc.New();
            return doc;
        }

        [Fact]
        public void TextStylesHaveAStandardStyleAndFindByName()
        {
            vdDocument doc = NewDocument();
            Assert.NotNull(doc.TextStyles.Standard);
            vdTextstyle style = doc.TextStyles.Add("Notes");
            // "Notes" is added but "notes" is looked up, and the same object comes back, so name
            // lookup ignores case.
            Assert.Same(style, doc.TextStyles.FindName("notes"));
            Assert.NotNull(style.GrTextStyle);
        }

        [Fact]
        public void TextBoundingBoxFollowsHeightAndJustification()
        {
            vdDocument doc = NewDocument();
            // With height 2 and the default justification, the box starts at the insertion x of 10
            // and its top lies near 20 + 2, between 21.9 and 22.1.
            vdText left = new vdText(doc, "Hello", new gPoint(10, 20, 0), 2.0);
            Box box = left.BoundingBox;
            Assert.Equal(10.0, box.Left, 6);
            Assert.True(box.Top > 20.0 + 1.9 && box.Top < 20.0 + 2.1);
            vdText right = new vdText(doc, "Hello", new gPoint(10, 20, 0), 2.0);
            // Right justification makes the insertion point the right edge, so the box's Right
            // becomes 10 instead of its Left.
            right.HorJustify = VdConstHorJust.VdTextHorRight;
            Assert.Equal(10.0, right.BoundingBox.Right, 6);
        }

        [Fact]
        public void TextDrawsItsPixelsInsideItsBoundingBox()
        {
            vdDocument doc = NewDocument();
            // "HI" is drawn at height 40 in red, so its pixels can be told apart from the white
            // background below.
            vdText txt = new vdText(doc, "HI", new gPoint(20, 20, 0), 40.0);
            txt.PenColor = new vdColor(Color.Red);
            Bitmap bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            BitmapRenderEx r = new BitmapRenderEx(null);
            r.MemoryBitmap = bmp;
            r.graphics = Graphics.FromImage(bmp);
            r.Width = 200;
            r.Height = 100;
            // The pixel loop compares column x with world x and 100 - y with world y, so it relies
            // on this view showing world 0..200 by 0..100 at one unit per pixel.
            r.ViewCenter = new gPoint(100, 50);
            r.ViewSize = 100;
            // The renderer's bitmap, size and view are all set before Init, and the text is drawn
            // between StartDraw and EndDraw, in that order.
            r.Init();
            r.StartDraw(false);
            r.Clear(Color.White, false);
            txt.Draw(r);
            r.EndDraw();
            // The Graphics is disposed before the bitmap's pixels are read back.
            r.graphics.Dispose();
            Box box = txt.BoundingBox;
            int inside = 0, outside = 0;
            for (int x = 0; x < 200; x++)
                for (int y = 0; y < 100; y++)
                {
                    Color c = bmp.GetPixel(x, y);
                    // Only clearly red pixels count, so the white background and faint edge pixels
                    // below 128 red are ignored.
                    if (c.R > 128 && c.G < 128 && c.B < 128)
                    {
                        // Rows grow downward while world y grows upward, hence 100 - y; the 2-unit
                        // margin allows for edge pixels just outside the box.
                        if (x >= box.Left - 2 && x <= box.Right + 2 && 100 - y >= box.Bottom - 2 && 100 - y <= box.Top + 2) inside++; else outside++;
                    }
                }
            // More than 100 red pixels shows the text was drawn, and none outside shows nothing
            // spills past the bounding box.
            Assert.True(inside > 100, "text pixels: " + inside);
            Assert.Equal(0, outside);
        }

        [Fact]
        public void TextDisplayStringReplacesPercentCodes()
        {
            // "%%d" becomes the degree sign and "%%c" becomes "Ø", so "45%%d %%c10" displays as
            // "45° Ø10".
            vdText txt = new vdText(NewDocument(), "45%%d %%c10", new gPoint(), 1.0);
            Assert.Equal("45\u00B0 \u00D810", txt.GetDisplayString());
        }

        [Fact]
        public void MTextSplitsParagraphsIntoLines()
        {
            vdDocument doc = NewDocument();
            // "\\P" in the C# literal is the two characters \P, which split the paragraphs. The
            // third line is wrapped in "{\\C1;...}", yet its exploded text is plain "third".
            vdMText mtext = new vdMText(doc, "first\\Psecond\\P{\\C1;third}", new gPoint(), 1.0);
            MiviTro.Professional.vdCollections.vdEntities lines = mtext.Explode();
            Assert.Equal(3, lines.Count);
            Assert.Equal("third", ((vdText)lines[2]).TextString);
            // The index of "second" in the raw string is 7: the 5 characters of "first" plus the 2
            // of \P.
            Assert.Equal(mtext.TextString.IndexOf("second"), mtext.FindRealPosition(2, 0));
            // The second line starts below the first, at a smaller y.
            Assert.True(mtext.GetLineStartPoint(1).y < mtext.GetLineStartPoint(0).y);
        }

        [Fact]
        public void MTextOnTheBaseLineKeepsTheTopPlacementAsTheEditorCursorDoes()
        {
            vdDocument doc = NewDocument();
            vdMText top = new vdMText(doc, "a\\Pb", new gPoint(), 1.0);
            vdMText baseline = new vdMText(doc, "a\\Pb", new gPoint(), 1.0);
            baseline.VerJustify = VdConstVerJust.VdTextVerBaseLine;
            // Baseline vertical justification leaves the first line at the same y as the default,
            // to nine decimals.
            Assert.Equal(top.GetLineStartPoint(0).y, baseline.GetLineStartPoint(0).y, 9);
        }

        [Fact]
        public void InsertDrawsTheBlockAtItsPlaceWithAttributes()
        {
            vdDocument doc = NewDocument();
            vdBlock block = doc.Blocks.Add("Door");
            block.Entities.AddItem(new vdLine(doc, new gPoint(0, 0, 0), new gPoint(1, 0, 0)));
            vdAttribDef def = new vdAttribDef(doc);
            def.TagString = "NUMBER";
            def.ValueString = "1";
            block.Entities.AddItem(def);
            // With the 2.0 factors, the block's unit line runs from x 5 to 7. So Left is 5 and
            // Right is at least 7, since the attribute may widen the box.
            vdInsert ins = new vdInsert(doc, block, new gPoint(5, 5, 0), 0.0, 2.0, 2.0, 2.0);
            // One attribute is built from the single definition and carries its default value "1".
            ins.CreateDefaultAttributes();
            Assert.Equal(1, ins.Attributes.Count);
            Assert.Equal("1", ins.Attributes[0].ValueString);
            Box box = ins.BoundingBox;
            Assert.Equal(5.0, box.Left, 6);
            Assert.True(box.Right >= 7.0 - 1e-6);
        }

        [Fact]
        public void AttributeSyncKeepsTheAttributeWhoseTagDiffersOnlyInCase()
        {
            vdDocument doc = NewDocument();
            vdBlock block = doc.Blocks.Add("Door");
            vdAttribDef def = new vdAttribDef(doc);
            def.TagString = "NUMBER";
            def.ValueString = "1";
            block.Entities.AddItem(def);
            vdInsert ins = new vdInsert(doc, block, new gPoint(5, 5, 0), 0.0, 1.0, 1.0, 1.0);
            doc.Model.Entities.AddItem(ins);
            ins.CreateDefaultAttributes();
            // The attribute's tag now differs from the definition's "NUMBER" only in case. After
            // AttributeSync it is still the only attribute and keeps the value 7, so the tag match
            // ignores case.
            ins.Attributes[0].TagString = "number";
            ins.Attributes[0].ValueString = "7";
            block.AttributeSync();
            Assert.Equal(1, ins.Attributes.Count);
            Assert.Equal("7", ins.Attributes[0].ValueString);
        }

        [Fact]
        public void SaveAndOpenKeepsTextsBlocksInsertsAndDimensions()
        {
            // A GUID in "N" form keeps the temporary file name unique; the finally block deletes
            // the file even when an assert fails.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "text_roundtrip_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = NewDocument();
                doc.Model.Entities.AddItem(new vdText(doc, "Label", new gPoint(1, 2, 0), 0.5));
                doc.Model.Entities.AddItem(new vdMText(doc, "a\\Pb", new gPoint(0, 5, 0), 0.25));
                vdBlock block = doc.Blocks.Add("Box");
                block.Entities.AddItem(new vdLine(doc, new gPoint(0, 0, 0), new gPoint(1, 1, 0)));
                doc.Model.Entities.AddItem(new vdInsert(doc, block, new gPoint(3, 3, 0), 0.0, 1.0, 1.0, 1.0));
                vdDimension dim = new vdDimension(doc);
                dim.DefPoint1 = new gPoint(0, 0, 0);
                dim.DefPoint2 = new gPoint(4, 0, 0);
                dim.LinePosition = new gPoint(0, -1, 0);
                doc.Model.Entities.AddItem(dim);
                // The four entities are added as text, multiline text, insert, dimension, and the
                // reopened document is checked by index, so this order must survive the round
                // trip.
                Assert.True(doc.SaveAs(file));

                // The file is opened into a bare document, without New().
                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                Assert.Equal(4, doc2.Model.Entities.Count);
                vdText txt = Assert.IsType<vdText>(doc2.Model.Entities[0]);
                Assert.Equal("Label", txt.TextString);
                Assert.Equal(0.5, txt.Height, 9);
                Assert.NotNull(txt.Style);
                Assert.Equal("a\\Pb", Assert.IsType<vdMText>(doc2.Model.Entities[1]).TextString);
                vdInsert ins = Assert.IsType<vdInsert>(doc2.Model.Entities[2]);
                // The reopened insert points to the very block that the reopened block table finds
                // as "Box".
                Assert.Same(doc2.Blocks.FindName("Box"), ins.Block);
                Assert.Equal(1, ins.Block.Entities.Count);
                // The dimension from (0,0) to (4,0) measures 4.
                Assert.Equal(4.0, Assert.IsType<vdDimension>(doc2.Model.Entities[3]).DimLength, 9);
            }
            finally
            {
                if (System.IO.File.Exists(file)) System.IO.File.Delete(file);
            }
        }

        [Fact]
        public void RotatedDimensionMeasuresAlongItsRotation()
        {
            vdDocument doc = NewDocument();
            vdDimension dim = new vdDimension(doc);
            dim.dimType = VdConstDimType.dim_Rotated;
            dim.DefPoint1 = new gPoint(0, 0, 0);
            dim.DefPoint2 = new gPoint(3, 4, 0);
            dim.LinePosition = new gPoint(0, 6, 0);
            dim.Rotation = 0.0;
            // Rotated with Rotation 0, only the x difference from (0,0) to (3,4) counts: 3.
            Assert.Equal(3.0, dim.DimLength, 9);
            dim.dimType = VdConstDimType.dim_Aligned;
            // Aligned measures the straight distance: sqrt(3² + 4²) = 5, which also appears in the
            // formatted text.
            Assert.Equal(5.0, dim.DimLength, 9);
            Assert.Contains("5", dim.GetFormattedText());
            Assert.False(dim.BoundingBox.IsEmpty);
        }

        [Fact]
        public void RadialDimensionMeasuresFromTheCenterToTheLinePositionAndDragsItsTextByGripZero()
        {
            // the radius command sets the centre as DefPoint1 and the picked point of the circle as LinePosition
            vdDocument doc = NewDocument();
            vdDimension dim = new vdDimension(doc);
            dim.dimType = VdConstDimType.dim_Radial;
            dim.DefPoint1 = new gPoint(10, 10, 0);
            dim.LinePosition = new gPoint(13, 14, 0);
            // Radial length is the distance from DefPoint1 to LinePosition: from (10,10) to
            // (13,14), that is sqrt(9 + 16) = 5.
            Assert.Equal(5.0, dim.DimLength, 9);
            Assert.True(dim.BoundingBox.Min.x > 5.0);
            dim.dimType = VdConstDimType.dim_Diameter;
            dim.DefPoint1 = new gPoint(7, 6, 0);
            // Diameter here is also the distance from DefPoint1 to LinePosition, not twice the
            // radius: from (7,6) to (13,14), that is sqrt(36 + 64) = 10.
            Assert.Equal(10.0, dim.DimLength, 9);
            // then it drags grip 0 from the text position to place the text
            gPoint text = new gPoint(dim.TextPosition);
            // Grip 0 sits at the text position.
            Assert.Equal(text.x, dim.GetGripPoints()[0].x, 9);
            Int32Array grips = new Int32Array();
            grips.AddItem(0);
            // Moving only grip 0 by (1, 2, 0) shifts the text x by 1 and leaves DefPoint1 at x 7.
            dim.MoveGripPointsAt(grips, 1, 2, 0);
            Assert.Equal(text.x + 1, dim.TextPosition.x, 9);
            Assert.Equal(7.0, dim.DefPoint1.x, 9);
        }
    }
}
