/*
 * Tests the document's named tables (layers, line types, multiline styles, hatch patterns, lights,
 * groups, views, UCSs), along with section clips, images and viewports. NewDocument gives each
 * test a document with its standard items. The save tests write a .vdml to a unique temp file,
 * open it in a second document and compare. The drawing tests render into bitmaps through Drawn or
 * an inline render and read pixels back; ViewCenter and ViewSize fix how many pixels one world
 * unit takes, with world y pointing up and pixel rows counting down.
 */
using System;
using System.IO;
using System.Text;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Tables
{
    public class TablesTests
    {
        /// <summary>
        /// New fills the standard items the tests use, such as layer "0", the ByLayer line type and
        /// the standard multiline style.
        /// </summary>
        static vdDocument NewDocument()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            return doc;
        }

        [Fact]
        public void LayersAddFindRenameAndKeepTheDefault()
        {
            vdDocument doc = NewDocument();
            vdLayer walls = doc.Layers.Add("Walls");
            // FindName ignores case: "walls" finds "Walls".
            Assert.Same(walls, doc.Layers.FindName("walls"));
            // Adding a name already present gives back the existing layer, not a second one.
            Assert.Same(walls, doc.Layers.Add("Walls"));
            walls.Name = "Doors";
            // The rename updates the lookup, so the old name finds nothing.
            Assert.Null(doc.Layers.FindName("Walls"));
            Assert.Same(walls, doc.Layers.FindName("Doors"));
            Assert.Equal("0", doc.Layers.Standard.Name);
            Assert.True(doc.Layers.IsDefault(doc.Layers.Standard));
            // The default layer refuses to be deleted; any exception type passes.
            Assert.ThrowsAny<Exception>(() => doc.Layers.Standard.Deleted = true);
        }

        [Fact]
        public void TheActiveLayerRefusesToFreeze()
        {
            vdDocument doc = NewDocument();
            vdLayer walls = doc.Layers.Add("Walls");
            doc.ActiveLayer = walls;
            // Freezing the active layer throws and leaves Frozen false, while the standard layer,
            // not active here, can be frozen.
            Assert.Throws<MiviTro.Professional.Exceptions.InvalidPropertyValueException>(() => walls.Frozen = true);
            Assert.False(walls.Frozen);
            doc.Layers.Standard.Frozen = true;
            Assert.True(doc.Layers.Standard.Frozen);
        }

        [Fact]
        public void TheDocumentsTablesOwnTheirItemsSoARenameReachesTheLookup()
        {
            vdDocument doc = NewDocument();
            vdLineType dash = doc.LineTypes.Add("Dash");
            // The owner is the table itself, which is how a rename below reaches the table's name
            // lookup.
            Assert.Same(doc.LineTypes, dash.Owner);
            dash.Name = "Dots";
            Assert.Null(doc.LineTypes.FindName("Dash"));
            Assert.Same(dash, doc.LineTypes.FindName("Dots"));
            // Renaming a second line type to a name already taken throws.
            Assert.ThrowsAny<Exception>(() => doc.LineTypes.Add("Other").Name = "Dots");
        }

        [Fact]
        public void MultilineStyleElementsMadeBareTakeTheByLayerLineType()
        {
            vdDocument doc = NewDocument();
            foreach (vdMultilineStyleElement e in doc.MultilineStyles.Standard.Elements)
                Assert.Same(doc.LineTypes.ByLayer, e.ElementLineType);
            vdMultilineStyle wall = doc.MultilineStyles.Add("Wall");
            vdMultilineStyleElement added = new vdMultilineStyleElement();
            wall.Elements.Add(added);
            // The bare element added to a new style gets a line type named like ByLayer; only the
            // name is compared, not the object.
            Assert.Equal(doc.LineTypes.ByLayer.Name, added.ElementLineType.Name);
        }

        [Fact]
        public void HatchPatternsLoadThePatFormat()
        {
            vdDocument doc = NewDocument();
            // The header is "*NAME, description", then one line per family: angle, origin x,y,
            // offset x,y and optional dashes. The first family has no dashes; the second has .25
            // and -.125.
            string pat = "*MYLINES, two families\n45, 0,0, 0,.125\n135, 0,0, 0,.125, .25,-.125\n";
            Assert.True(doc.HatchPatterns.Load(new MemoryStream(Encoding.ASCII.GetBytes(pat)), false));
            vdHatchPattern p = doc.HatchPatterns.FindName("MYLINES");
            Assert.NotNull(p);
            Assert.Equal(2, p.PatternLines.Count);
            // 45 degrees is read as π/4 radians.
            Assert.Equal(Math.PI / 4.0, p.PatternLines[0].Angle, 9);
            Assert.Equal(2, p.PatternLines[1].Dashes.Count);
            // the offset across a 45 degree line is kept as a vector of the plane (as the dialog and the layout grid read it)
            Assert.Equal(-0.125 * Math.Sqrt(0.5), p.PatternLines[0].Offset.x, 9);
            Assert.Equal(0.125 * Math.Sqrt(0.5), p.PatternLines[0].Offset.y, 9);
            Assert.True(doc.HatchPatterns.Solid.IsSolid());
        }

        [Fact]
        public void TheLayoutGridsPatternRepeatsAlongItsOffsetFromAWorldOrigin()
        {
            // the layout's grid: vertical lines 10 apart, offset given as the plane vector (10, 0)
            vdDocument doc = NewDocument();
            vdHatchPattern grid = new vdHatchPattern();
            // Angle π/2 makes vertical lines, offset (10, 0) steps them 10 along x, and the empty
            // array gives no dashes.
            grid.PatternLines.AddItem(new MiviTro.DrawElements.grPatternLine(Math.PI / 2.0, 0, 0, 10, 0, new double[0], false));
            // The rectangle runs from x 1 to 29, so of the lines through x 0, 10, 20 and 30 only
            // 10 and 20 fall inside, two in all.
            vdRect rect = new vdRect(doc, new gPoint(1, 1), 28, 28, 0);
            rect.HatchProperties = new vdHatchProperties(MiviTro.Professional.Constants.VdConstFill.VdFillModePattern);
            rect.HatchProperties.HatchPattern = grid;
            vdEntities lines = rect.HatchProperties.Explode();
            Assert.Equal(2, lines.Count);
            // the hatch origin (0,0) is a world point, as the layout gives its snap base: lines at x 10 and 20, not 11 and 21
            for (int i = 0; i < 2; i++)
            {
                vdPolyline pl = Assert.IsType<vdPolyline>(lines[i]);
                // Both vertices share x, so each piece is vertical.
                Assert.Equal(pl.VertexList[0].x, pl.VertexList[1].x, 9);
                Assert.Equal(10.0 * (i + 1), pl.VertexList[0].x, 9);
            }
        }

        [Fact]
        public void APreviewCopyOfAPatternTurnsWithoutTouchingTheDocumentsPattern()
        {
            vdDocument doc = NewDocument();
            // One family: angle 0, origin (1,0), offset (0,.5), dashes .25 and -.125.
            string pat = "*STEP, one family\n0, 1,0, 0,.5, .25,-.125\n";
            Assert.True(doc.HatchPatterns.Load(new MemoryStream(Encoding.ASCII.GetBytes(pat)), false));
            vdHatchPattern p = doc.HatchPatterns.FindName("STEP");
            // Clone gives the preview its own lines, so the Transform below leaves the loaded
            // pattern as it was.
            MiviTro.DrawElements.grPatternLines preview = (MiviTro.DrawElements.grPatternLines)p.PatternLines.Clone();
            // Turn by π/2 and scale by 2. Origin (1,0) turns to (0,1) and scales to (0,2). Offset
            // (0,.5) turns to (-.5,0) and scales to (-1,0). The .25 dash doubles to .5.
            preview.Transform(Math.PI / 2.0, 2.0);
            Assert.Equal(Math.PI / 2.0, preview[0].Angle, 9);
            Assert.Equal(2.0, preview[0].Origin.y, 9);
            Assert.Equal(-1.0, preview[0].Offset.x, 9);
            Assert.Equal(0.0, preview[0].Offset.y, 9);
            Assert.Equal(0.5, preview[0].Dashes[0], 9);
            // The loaded pattern still has its original angle, origin, offset and dash.
            Assert.Equal(0.0, p.PatternLines[0].Angle, 9);
            Assert.Equal(1.0, p.PatternLines[0].Origin.x, 9);
            Assert.Equal(0.5, p.PatternLines[0].Offset.y, 9);
            Assert.Equal(0.25, p.PatternLines[0].Dashes[0], 9);
        }

        [Fact]
        public void SectionClipHidesTheBackSideAndCutsLines()
        {
            vdSectionClip clip = new vdSectionClip();
            clip.OriginPoint = new gPoint(0, 0, 0);
            clip.Direction = new Vector(1, 0, 0);
            // With the origin at 0 and direction +x, points with x above 0 are visible and those
            // below are not.
            Assert.True(clip.IsSectionVisible(new gPoint(1, 5, 0)));
            Assert.False(clip.IsSectionVisible(new gPoint(-1, 5, 0)));
            gPoint a = new gPoint(), b = new gPoint();
            // A line crossing the plane is cut to its visible part, x 0 to 2, while a line wholly
            // behind the plane gives false.
            Assert.True(clip.ClipLine(new gPoint(-2, 0, 0), new gPoint(2, 0, 0), ref a, ref b));
            Assert.Equal(0.0, a.x, 9);
            Assert.Equal(2.0, b.x, 9);
            Assert.False(clip.ClipLine(new gPoint(-2, 0, 0), new gPoint(-1, 0, 0), ref a, ref b));
        }

        [Fact]
        public void ImageDefRotatesItsBitmap()
        {
            vdImageDef img = new vdImageDef();
            img.Image.SelectImage(new System.Drawing.Bitmap(4, 2));
            // The 4 by 2 bitmap turned 90 degrees becomes 2 wide and 4 high.
            img.ApplyRotationFlip(MiviTro.Render.vdRotateFlipTypeEnum.Rotate90FlipNone);
            Assert.Equal(2, img.Width);
            Assert.Equal(4, img.Height);
            Assert.True(img.IsEmbedded);
        }

        [Fact]
        public void ViewportMapsTheViewCenterToItsCenter()
        {
            vdViewport vp = new vdViewport();
            vp.Center = new gPoint(10, 20, 0);
            vp.Width = 40;
            vp.Height = 30;
            vp.ViewCenter = new gPoint(100, 100, 0);
            vp.ViewSize = 300;
            // The scale is Height over ViewSize, 30/300 = 0.1. Model (100,250) lies 150 above the
            // view centre, which maps to 15 above the paper centre, giving (10,35).
            Matrix m = vp.Model2PaperMatrix;
            Assert.True(m.Transform(new gPoint(100, 100, 0)).AreEqual(new gPoint(10, 20, 0), 1e-9));
            Assert.True(m.Transform(new gPoint(100, 250, 0)).AreEqual(new gPoint(10, 35, 0), 1e-9));
        }

        [Fact]
        public void PrimariesListKeepsEachObjectOnce()
        {
            vdPrimariesList list = new vdPrimariesList();
            vdLayer lay = new vdLayer();
            // The second AddItem of the same layer is ignored, so Count stays 1 and one RemoveItem
            // empties the list.
            list.AddItem(lay);
            list.AddItem(lay);
            Assert.Equal(1, list.Count);
            Assert.True(list.RemoveItem(lay));
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void TablesComeBackFromAVdmlFile()
        {
            // A unique name keeps runs apart, and the finally deletes the file even when an assert
            // fails.
            string file = Path.Combine(Path.GetTempPath(), "tables_roundtrip_" + Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = NewDocument();
                vdLayer walls = doc.Layers.Add("Walls");
                // Non-default layer settings, a renamed light, a loaded pattern and a section are
                // saved, then checked after reopening.
                walls.Frozen = true;
                walls.Plot = false;
                doc.Lights.Add("Lamp").Name = "Sun";
                Assert.NotNull(doc.Lights.FindName("Sun"));
                doc.HatchPatterns.Load(new MemoryStream(Encoding.ASCII.GetBytes("*MYLINES\n45, 0,0, 0,.125, .25,-.125\n")), false);
                vdSectionClip clip = new vdSectionClip();
                clip.Name = "Cut";
                clip.Direction = new Vector(0, 1, 0);
                doc.Model.Sections.AddItem(clip);
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                // A second, fresh document opens the file, so nothing can come from the first
                // one's memory.
                Assert.True(doc2.Open(file));
                vdLayer walls2 = doc2.Layers.FindName("Walls");
                Assert.NotNull(walls2);
                Assert.True(walls2.Frozen);
                Assert.False(walls2.Plot);
                // Looking up "sun" finds the light renamed "Sun".
                Assert.NotNull(doc2.Lights.FindName("sun"));
                vdHatchPattern p = doc2.HatchPatterns.FindName("MYLINES");
                Assert.NotNull(p);
                Assert.Equal(2, p.PatternLines[0].Dashes.Count);
                Assert.Equal(1, doc2.Model.Sections.Count);
                Assert.Equal(1.0, doc2.Model.Sections[0].Direction.y, 9);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void MultilineStylesGroupsViewsAndUcssComeBackFromAVdmlFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "tables2_roundtrip_" + Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = NewDocument();
                doc.ActiveMultiLineStyle = doc.MultilineStyles.Add("Wall");
                doc.Groups.Add("Doors");
                doc.Groups.IgnoreGroups = true;
                doc.Views.Add("Front");
                doc.NamedUCSs.Add("Roof");
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                Assert.NotNull(doc2.MultilineStyles.FindName("Wall"));
                // The active style comes back as the very object held in the table.
                Assert.Same(doc2.MultilineStyles.FindName("Wall"), doc2.ActiveMultiLineStyle);
                Assert.NotNull(doc2.Groups.FindName("Doors"));
                Assert.True(doc2.Groups.IgnoreGroups);
                Assert.NotNull(doc2.Views.FindName("Front"));
                Assert.NotNull(doc2.NamedUCSs.FindName("Roof"));
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void HatchPropertiesFillSolidAndWithPatternLines()
        {
            vdDocument doc = NewDocument();
            // A solid red square from (10,10) to (40,40).
            vdRect solid = new vdRect(doc, new gPoint(10, 10), 30, 30, 0);
            vdHatchProperties hp = new vdHatchProperties(MiviTro.Professional.Constants.VdConstFill.VdFillModeSolid);
            hp.FillColor = new vdColor(System.Drawing.Color.Red);
            solid.HatchProperties = hp;
            doc.Model.Entities.AddItem(solid);

            doc.HatchPatterns.Load(new MemoryStream(Encoding.ASCII.GetBytes("*ROWS\n0, 0,0, 0,10\n")), false);
            vdRect lined = new vdRect(doc, new gPoint(60, 10), 30, 30, 0);
            vdHatchProperties hp2 = new vdHatchProperties(MiviTro.Professional.Constants.VdConstFill.VdFillModePattern);
            hp2.FillColor = new vdColor(System.Drawing.Color.Blue);
            hp2.HatchPattern = doc.HatchPatterns.FindName("ROWS");
            // The origin (0,5) puts rows at y 5, 15, 25, 35 and 45; only 15, 25 and 35 lie inside
            // the square's y 10..40.
            hp2.HatchOrigin = new gPoint(0, 5);
            lined.HatchProperties = hp2;
            doc.Model.Entities.AddItem(lined);

            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(100, 50, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            MiviTro.Render.BitmapRenderEx r = new MiviTro.Render.BitmapRenderEx(null);
            r.MemoryBitmap = bmp;
            r.graphics = System.Drawing.Graphics.FromImage(bmp);
            r.Width = 100;
            r.Height = 50;
            r.ViewCenter = new gPoint(50, 25);
            // A 50 pixel high bitmap showing 50 units makes one unit one pixel, centred so that
            // world (50,25) is pixel (50,25).
            r.ViewSize = 50;
            r.Init();
            r.StartDraw(false);
            r.Clear(System.Drawing.Color.White, false);
            solid.Draw(r);
            lined.Draw(r);
            r.EndDraw();
            r.graphics.Dispose();

            // world (25,25) is pixel (25,25): inside the solid square
            System.Drawing.Color c = bmp.GetPixel(25, 25);
            Assert.True(c.R > 200 && c.G < 60 && c.B < 60, c.ToString());
            // the pattern draws rows at world y 15, 25, 35 (pixel rows 35, 25, 15) inside x 60..90 and leaves the rows between white
            int blueRows = 0, whiteRows = 0;
            // Rows 12..38 take in the three lines with a margin; anti-aliasing may colour a
            // neighbouring row, hence the range of 3 to 6 blue rows.
            for (int y = 12; y <= 38; y++)
            {
                System.Drawing.Color p = bmp.GetPixel(75, y);
                if (p.B > 200 && p.R < 60) blueRows++;
                else if (p.R > 200 && p.G > 200 && p.B > 200) whiteRows++;
            }
            Assert.InRange(blueRows, 3, 6);
            Assert.True(whiteRows > 15, "white rows " + whiteRows);
        }

        [Fact]
        public void AMovedPolyhatchMovesItsHatchOriginOnce()
        {
            vdDocument doc = NewDocument();
            Vertexes v = new Vertexes();
            v.Add(new Vertex(0, 0, 0)); v.Add(new Vertex(10, 0, 0)); v.Add(new Vertex(10, 10, 0)); v.Add(new Vertex(0, 10, 0));
            vdPolyhatch ph = vdPolyhatch.CreateHatchedPolyline(v);
            ph.SetUnRegisterDocument(doc);
            ph.setDocumentDefaults();
            ph.HatchProperties = new vdHatchProperties(MiviTro.Professional.Constants.VdConstFill.VdFillModeSolid);
            ph.HatchProperties.HatchOrigin = new gPoint(1, 2);
            Matrix m = new Matrix();
            m.TranslateMatrix(5, 0, 0);
            // Moving 5 along x takes the origin from (1,2) to (6,2); moving it twice would give
            // 11.
            ph.Transformby(m);
            Assert.Equal(6.0, ph.HatchProperties.HatchOrigin.x, 9);
            Assert.Equal(2.0, ph.HatchProperties.HatchOrigin.y, 9);
        }

        [Fact]
        public void ASolidPolyhatchLeavesItsIslandUnfilled()
        {
            vdDocument doc = NewDocument();
            vdCurves curves = new vdCurves();
            // An outer square 0..10 and an inner one 3..7, as closed polylines in one curve list;
            // the inner one is the island.
            foreach (double[] sq in new[] { new double[] { 0, 10 }, new double[] { 3, 7 } })
            {
                Vertexes v = new Vertexes();
                v.Add(new Vertex(sq[0], sq[0], 0)); v.Add(new Vertex(sq[1], sq[0], 0)); v.Add(new Vertex(sq[1], sq[1], 0)); v.Add(new Vertex(sq[0], sq[1], 0));
                vdPolyline pl = new vdPolyline(doc, v);
                pl.Flag = MiviTro.Professional.Constants.VdConstPlineFlag.PlFlagCLOSE;
                curves.AddItem(pl);
            }
            vdPolyCurves polycurves = new vdPolyCurves();
            polycurves.AddItem(curves);
            vdPolyhatch ph = new vdPolyhatch(doc, polycurves, new vdColor(System.Drawing.Color.Red), false);
            ph.Update();

            // 100 pixels over 10 units gives 10 pixels per unit about (5,5). Pixel (15,50) is
            // world (1.5,5), inside the ring; pixel (50,50) is world (5,5), inside the island.
            System.Drawing.Bitmap bmp = Drawn(ph, 100, 100, new gPoint(5, 5), 10);

            System.Drawing.Color ring = bmp.GetPixel(15, 50), island = bmp.GetPixel(50, 50);
            Assert.True(ring.R > 200 && ring.G < 60, ring.ToString());
            Assert.True(island.R > 200 && island.G > 200, island.ToString());
        }

        [Fact]
        public void ViewportDrawsTheModelInsideItsFrameOnly()
        {
            vdDocument doc = NewDocument();
            vdLine line = new vdLine(doc, new gPoint(-100, 0, 0), new gPoint(200, 0, 0));
            line.PenColor = new vdColor(System.Drawing.Color.Red);
            doc.Model.Entities.AddItem(line);
            vdViewport vp = new vdViewport(doc);
            vp.Center = new gPoint(50, 25);
            vp.Width = 40;
            vp.Height = 20;
            vp.ViewCenter = new gPoint(0, 0);
            // The frame spans paper x 30..70 and y 15..35; ViewSize 20 over Height 20 shows the
            // model at scale 1 about model (0,0).
            vp.ViewSize = 20;

            System.Drawing.Bitmap bmp = Drawn(vp, 100, 50, new gPoint(50, 25), 50);

            // the model x axis crosses the viewport (paper x 30..70) at paper y 25, pixel row 25
            System.Drawing.Color inside = bmp.GetPixel(50, 25);
            Assert.True(inside.R > 200 && inside.G < 60, inside.ToString());
            // Pixel (10,25) is paper x 10, left of the frame, where the longer line must not show.
            System.Drawing.Color outside = bmp.GetPixel(10, 25);
            Assert.True(outside.R > 200 && outside.G > 200, outside.ToString());
        }

        /// <summary>figure drawn by a GDI+ render on a white bitmap of width by height pixels, showing size units about center.</summary>
        static System.Drawing.Bitmap Drawn(vdFigure figure, int width, int height, gPoint center, double size)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            MiviTro.Render.GDIPlusRender r = new MiviTro.Render.GDIPlusRender(null);
            r.MemoryBitmap = bmp;
            r.graphics = System.Drawing.Graphics.FromImage(bmp);
            r.Width = width;
            r.Height = height;
            r.ViewCenter = center;
            r.ViewSize = size;
            // Init and StartDraw come before drawing and EndDraw after, and the Graphics made for
            // the bitmap is disposed before the bitmap is returned.
            r.Init();
            r.StartDraw(false);
            r.Clear(System.Drawing.Color.White, false);
            figure.Draw(r);
            r.EndDraw();
            r.graphics.Dispose();
            return bmp;
        }

        /// <summary>
        /// Renders the viewport as in the previous test and reads the pixel at the frame centre,
        /// where the model x axis crosses.
        /// </summary>
        static System.Drawing.Color ViewportPixelAtItsCenter(vdViewport vp)
        {
            return Drawn(vp, 100, 50, new gPoint(50, 25), 50).GetPixel(50, 25);
        }

        [Fact]
        public void ALayerFrozenInTheViewportHidesTheFiguresOfBlocksToo()
        {
            vdDocument doc = NewDocument();
            vdBlock block = doc.Blocks.Add("Door");
            vdLine line = new vdLine(doc, new gPoint(-100, 0, 0), new gPoint(200, 0, 0));
            line.PenColor = new vdColor(System.Drawing.Color.Red);
            line.Layer = doc.Layers.Add("Walls");
            block.Entities.AddItem(line);
            doc.Model.Entities.AddItem(new vdInsert(doc, block, new gPoint(0, 0, 0), 0.0, 1.0, 1.0, 1.0));
            vdViewport vp = new vdViewport(doc);
            vp.Center = new gPoint(50, 25);
            vp.Width = 40;
            vp.Height = 20;
            vp.ViewCenter = new gPoint(0, 0);
            vp.ViewSize = 20;
            // Before freezing, the red line inside the inserted block shows at the centre.
            Assert.True(ViewportPixelAtItsCenter(vp).G < 60);
            // Freezing goes by layer name in this viewport's list, not on the layer object.
            vp.FrozenLayerList.AddItem("Walls");
            System.Drawing.Color frozen = ViewportPixelAtItsCenter(vp);
            Assert.True(frozen.R > 200 && frozen.G > 200, frozen.ToString());
        }
    }
}
