/*
 * Tests figure geometry: polyline bulges, params, breaking, offsets and mirroring; measures of
 * circles, arcs and ellipses; intersections, grips, meshes and polyface merging. Also covered are
 * drawing into bounding-box and bitmap renders, linetype padding, saving with a document, and
 * image display flags. Pline builds test polylines from flat (x, y, bulge) triples. The polyline
 * expectations all rest on its param rule: param k is vertex k and a segment spans one param unit.
 */
using System;
using System.Drawing;
using System.IO;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using Xunit;

namespace Tests.Figures
{
    public class FiguresTests
    {
        /// <summary>
        /// Reads the numbers in threes as x, y and bulge at z 0; the i + 2 &lt; Length test drops a
        /// trailing incomplete group.
        /// </summary>
        static vdPolyline Pline(params double[] xyb)
        {
            Vertexes v = new Vertexes();
            for (int i = 0; i + 2 < xyb.Length; i += 3) v.Add(new Vertex(xyb[i], xyb[i + 1], 0, xyb[i + 2]));
            vdPolyline pl = new vdPolyline();
            pl.VertexList = v;
            return pl;
        }

        [Fact]
        public void PolylineMeasuresItsBulgesAndBreaksInTwo()
        {
            // a straight side of 10 and a half circle of radius 5 back to the start (bulge 1)
            vdPolyline pl = Pline(0, 0, 0, 10, 0, 1, 0, 0, 0);
            // The bulge 1 on the second vertex makes the segment from (10,0) back to (0,0) a half
            // circle of radius 5. The length is 10 + 5π ≈ 25.708.
            Assert.Equal(10 + Math.PI * 5, pl.Length(), 6);
            // Three vertices give params 0, 1 and 2, so the end param is 2.
            Assert.Equal(2.0, pl.getEndParam(), 9);
            // Param 1.5 is halfway along the half circle, its top point (5,5).
            gPoint mid = pl.getPointAtParam(1.5);
            Assert.Equal(5.0, mid.x, 6);
            Assert.Equal(5.0, mid.y, 6);
            // Segment index 1 is the bulged one, so it comes out as an arc.
            Assert.IsType<vdArc>(pl.GetFigureAtSegmentIndex(1));

            vdPolyline open = Pline(0, 0, 0, 10, 0, 0, 20, 0, 0);
            vdFigure second;
            // Breaking at x=4 and x=14 drops the part between them, leaving 0→4 (length 4) in open
            // and 14→20 (length 6) in second.
            Assert.True(open.Break(new gPoint(4, 0), new gPoint(14, 0), out second));
            Assert.Equal(4.0, open.Length(), 6);
            Assert.Equal(6.0, ((vdPolyline)second).Length(), 6);
        }

        [Fact]
        public void CircleArcAndEllipseGiveTheirGeometry()
        {
            vdCircle c = new vdCircle(null, new gPoint(1, 1), 2);
            // For radius 2, 2πr and πr² are both 4π.
            Assert.Equal(4 * Math.PI, c.Length(), 9);
            Assert.Equal(4 * Math.PI, c.Area(), 9);
            Assert.True(c.PointOnCurve(new gPoint(3, 1), false));

            vdArc a = new vdArc(null, new gPoint(), 2, 0, Math.PI / 2);
            // A quarter arc of radius 2 has length 2·π/2 = π and ends at angle π/2, point (0,2).
            Assert.Equal(Math.PI, a.Length(), 9);
            Assert.True(a.getEndPoint().AreEqual(new gPoint(0, 2), 1e-9));

            vdEllipse e = new vdEllipse();
            e.MajorLength = 3;
            e.MinorLength = 2;
            // MajorLength and MinorLength act as semi-axes: area π·3·2 = 6π, and param π/2 gives
            // (0,2) at the end of the minor axis.
            Assert.Equal(6 * Math.PI, e.Area(), 6);
            Assert.True(e.getPointAtParam(Math.PI / 2).AreEqual(new gPoint(0, 2), 1e-9));
        }

        [Fact]
        public void FigureDrawsIntoARenderAndComputesItsBox()
        {
            vdPolyline pl = Pline(0, 0, 0, 10, 0, 0, 10, 5, 0);
            // BoundingBoxRender collects the extent of what is drawn between StartDraw and
            // EndDraw; for (0,0), (10,0), (10,5) that is 10 by 5.
            BoundingBoxRender r = new BoundingBoxRender(1.0);
            r.StartDraw(false);
            Assert.Equal(vdRender.DrawStatus.Successed, pl.Draw(r));
            r.EndDraw();
            Assert.Equal(10.0, r.BoundigBox.Width, 9);
            Assert.Equal(5.0, r.BoundigBox.Height, 9);
            Assert.Equal(10.0, pl.BoundingBox.Width, 9);

            pl.visibility = vdFigure.VisibilityEnum.Invisible;
            // IsVisible follows the visibility field.
            Assert.False(pl.IsVisible());
        }

        [Fact]
        public void ExtrudedCircleBecomesAMeshAndFacesExplodeToTheirVisibleEdges()
        {
            vdCircle c = new vdCircle(null, new gPoint(), 1);
            c.Thickness = 2;
            // Meshing the circle extruded by 2 gives a polyface whose box is 2 thick.
            vdPolyface pf = c.ToMesh(16);
            Assert.NotNull(pf);
            Assert.True(pf.FaceList.Count > 0);
            // Face records take five ints each, so FaceList length is a multiple of 5.
            Assert.Equal(0, pf.FaceList.Count % 5);
            Assert.Equal(2.0, pf.BoundingBox.Thickness, 6);

            vd3DFace f = new vd3DFace(null, new gPoint(0, 0), new gPoint(1, 0), new gPoint(1, 1), new gPoint(0, 1), 5);
            Assert.Equal(2, f.Explode().Count);
            // The four corners form a unit square, so the area is 1.
            Assert.Equal(1.0, f.Area(), 9);
        }

        [Fact]
        public void GeometryHelpersFindHullCircleAndEllipseCrossings()
        {
            gPoints pts = new gPoints();
            pts.Add(new gPoint(0, 0)); pts.Add(new gPoint(2, 0)); pts.Add(new gPoint(1, 1)); pts.Add(new gPoint(2, 2)); pts.Add(new gPoint(0, 2));
            gPoints hull = pts.GetOutlineBoundary();
            // Area 4 is the whole 2-by-2 square, so the inner point (1,1) leaves no dent in the
            // outline; Abs drops the sign of the area.
            Assert.Equal(5, hull.Count);
            Assert.Equal(4.0, Math.Abs(hull.Area()), 9);

            gPoint center = null;
            double radius = 0;
            Assert.True(pts.FindSmallestEnclosingCircle(ref center, ref radius));
            // The corners of the 2-by-2 square lie √2 from its centre (1,1), which makes √2 the
            // smallest enclosing radius.
            Assert.Equal(Math.Sqrt(2), radius, 9);

            gPoint i1 = new gPoint(), i2 = new gPoint();
            // The line along the x axis meets an ellipse of semi-axes 3 and 2 at the origin at x =
            // ±3, so the count is 2.
            Assert.Equal(2, Globals.IntersectionLE2D(new gPoint(-5, 0), new gPoint(5, 0), 3, 2, i1, i2));
            Assert.Equal(3.0, Math.Abs(i1.x), 9);
            // The distance from a colour to itself is 0.
            Assert.Equal(0.0, vdRender.ColorDistance(System.Drawing.Color.Red, System.Drawing.Color.Red));
        }

        [Fact]
        public void CircleArcAndEllipseEcsIsPlacedAtTheirCenter()
        {
            // vdLine.IntersectWith works in the curve's ECS with the curve at the origin (and the ellipse's major axis along x)
            vdLine l = new vdLine(new gPoint(5, 10), new gPoint(15, 10));
            gPoints ints = new gPoints();
            // With y=10 through the centre (10,10) and radius 2, the crossings are x=8 and x=12:
            // sum 20 and gap 4, in world coordinates.
            Assert.True(l.IntersectWith(new vdCircle(null, new gPoint(10, 10), 2), VdConstInters.VdIntOnBothOperands, ints));
            Assert.Equal(2, ints.Count);
            Assert.Equal(20.0, ints[0].x + ints[1].x, 9);
            Assert.Equal(4.0, Math.Abs(ints[0].x - ints[1].x), 9);
            ints = new gPoints();
            // The arc from π/2 to 3π/2 is the left half of the circle, so only x=8 remains.
            Assert.True(l.IntersectWith(new vdArc(null, new gPoint(10, 10), 2, Math.PI / 2, 3 * Math.PI / 2), VdConstInters.VdIntOnBothOperands, ints));
            Assert.Single(ints);
            Assert.Equal(8.0, ints[0].x, 9);
            vdEllipse e = new vdEllipse();
            e.Center = new gPoint(10, 0);
            e.MajorLength = 3;
            e.MinorLength = 1;
            // Major angle π/2 turns the major axis onto y, so the vertical line x=10 meets the
            // ellipse at y = ±3.
            e.MajorAngle = Math.PI / 2;
            ints = new gPoints();
            Assert.True(new vdLine(new gPoint(10, -10), new gPoint(10, 10)).IntersectWith(e, VdConstInters.VdIntOnBothOperands, ints));
            Assert.Equal(2, ints.Count);
            Assert.Equal(3.0, Math.Abs(ints[0].y), 9);
            // Param 0 is the end of the turned major axis, (10,3), and param π/2 is the end of the
            // minor axis at (9,0).
            Assert.True(e.getPointAtParam(0).AreEqual(new gPoint(10, 3), 1e-9));
            Assert.Equal(Math.PI / 2, e.getParamAtPoint(new gPoint(9, 0)), 9);
        }

        [Fact]
        public void ArcMeetsALineBeyondItsEndsWhenExtended()
        {
            // vdCurve.Extend asks the arc for the crossings with VdIntExtendThis: the arc is taken as its whole circle
            vdArc a = new vdArc(null, new gPoint(0, 0), 5, 0, Math.PI / 2);
            vdLine l = new vdLine(new gPoint(-10, -3), new gPoint(10, -3));
            gPoints ints = new gPoints();
            // With VdIntExtendThis the whole circle of radius 5 meets y=-3 at x = ±4 (a 3-4-5
            // triangle), giving sum 0 and gap 8.
            Assert.True(a.IntersectWith(l, VdConstInters.VdIntExtendThis, ints));
            Assert.Equal(2, ints.Count);
            Assert.Equal(0.0, ints[0].x + ints[1].x, 9);
            Assert.Equal(8.0, Math.Abs(ints[0].x - ints[1].x), 9);
            // The quarter arc lies above the x axis, so it has no crossing of its own with y=-3.
            Assert.False(a.IntersectWith(l, VdConstInters.VdIntOnBothOperands, new gPoints()));
        }

        [Fact]
        public void GripsAreInWorldCoordinates()
        {
            // vdLayout.getGripIndexes and the first commit's vdLine/vdRect take grips as world points
            vdCircle c = new vdCircle(null, new gPoint(3, 0, 5), 1);
            // An extrusion of -Z turns the figure's ECS, yet grip 0 is still the centre in world
            // coordinates.
            c.ExtrusionVector = new Vector(0, 0, -1);
            Assert.True(c.GetGripPoints()[0].AreEqual(new gPoint(3, 0, 5), 1e-9));
            vdArc a = new vdArc(null, new gPoint(3, 0, 5), 1, 0, Math.PI / 2);
            a.ExtrusionVector = new Vector(0, 0, -1);
            // Grip 1 of the arc is its start point.
            Assert.True(a.GetGripPoints()[1].AreEqual(a.getStartPoint(), 1e-9));

            // the grip boxes are drawn where the grips are
            vdCircle c2 = new vdCircle(null, new gPoint(10, 10), 1);
            BoundingBoxRender r = new BoundingBoxRender(1.0);
            r.StartDraw(false);
            // The grip boxes sit around the centre, so the middle of their combined box is
            // (10,10).
            c2.DrawGrips(r);
            r.EndDraw();
            Assert.True(r.BoundigBox.MidPoint.AreEqual(new gPoint(10, 10), 1e-6));

            // the nearest point of a figure without samples is its nearest (world) grip
            vdText t = new vdText();
            t.InsertionPoint = new gPoint(10, 10);
            t.HorJustify = VdConstHorJust.VdTextHorRight;
            // Only the insertion point is checked as the answer, even with right justification.
            Assert.True(t.getClosestPointTo(new gPoint(0, 0)).AreEqual(new gPoint(10, 10), 1e-9));
        }

        [Fact]
        public void PolylineParamRunsFromEachVertexToTheNextOnClockwiseBulges()
        {
            // bulge -1: a clockwise half circle from (0,0) over (5,5) to (10,0), then a straight side back
            vdPolyline pl = Pline(0, 0, -1, 10, 0, 0, 0, 0, 0);
            Assert.True(pl.getPointAtParam(0).AreEqual(new gPoint(0, 0), 1e-9));
            // The half circle spans params 0 to 1 about the centre (5,0), and param 0.25 is 45°
            // along it. That gives (5-5/√2, 5/√2) at distance 5·π/4 along the curve.
            Assert.True(pl.getPointAtParam(0.25).AreEqual(new gPoint(5 - 5 / Math.Sqrt(2), 5 / Math.Sqrt(2)), 1e-9));
            Assert.Equal(0.5, pl.getParamAtPoint(new gPoint(5, 5)), 9);
            Assert.Equal(Math.PI * 5 / 4, pl.getDistAtPoint(new gPoint(5 - 5 / Math.Sqrt(2), 5 / Math.Sqrt(2))), 9);
            // The top of the half circle is at y=5, and the straight side keeps the lowest y at 0.
            Assert.Equal(5.0, pl.BoundingBox.Max.y, 6);
            Assert.Equal(0.0, pl.BoundingBox.Min.y, 6);
        }

        [Fact]
        public void OffsetGoesToTheSideTestOffsetSideSigns()
        {
            // the offset commands multiply the distance by TestOffsetSide (+1 or -1) and pass it to getOffsetCurve, as for vdLine
            vdLine l = new vdLine(new gPoint(0, 0), new gPoint(10, 0));
            // A point above the left-to-right line gives +1, so offset 2 moves the line to y=2.
            Assert.Equal(1.0, l.TestOffsetSide(new gPoint(5, 3)));
            Assert.Equal(2.0, ((vdLine)l.getOffsetCurve(l.TestOffsetSide(new gPoint(5, 3)) * 2)[0]).StartPoint.y, 9);

            vdPolyline pl = Pline(0, 0, 0, 10, 0, 0, 10, 10, 0);
            double side = pl.TestOffsetSide(new gPoint(5, 3));
            Assert.Equal(1.0, Math.Abs(side));
            // (5,3) lies inside the corner of the L-shaped polyline, and offset 2 toward it gives
            // start (0,2) and the inner corner at (8,2).
            vdPolyline off = (vdPolyline)pl.getOffsetCurve(side * 2)[0];
            Assert.True(off.getStartPoint().AreEqual(new gPoint(0, 2), 1e-9));
            Assert.True(off.VertexList[1].AreEqual(new gPoint(8, 2), 1e-9));

            vdCircle c = new vdCircle(null, new gPoint(10, 10), 2);
            side = c.TestOffsetSide(new gPoint(20, 10));
            Assert.Equal(1.0, Math.Abs(side));
            // The point outside the circle grows the radius from 2 to 3. For the upper half arc,
            // the point near its centre shrinks the radius from 2 to 1.
            Assert.Equal(3.0, ((vdCircle)c.getOffsetCurve(side * 1)[0]).Radius, 9);
            vdArc a = new vdArc(null, new gPoint(10, 10), 2, 0, Math.PI);
            side = a.TestOffsetSide(new gPoint(10, 10.5));
            Assert.Equal(1.0, Math.Abs(side));
            Assert.Equal(1.0, ((vdArc)a.getOffsetCurve(side * 1)[0]).Radius, 9);
        }

        [Fact]
        public void MergedPolyfaceKeepsTheNoVertexIndexOfTriangles()
        {
            // a face record holds 1-based vertex indices (negative: hidden edge) and 0 for no fourth corner
            vdPolyface a = new vdPolyface();
            a.VertexList.Add(new gPoint(0, 0)); a.VertexList.Add(new gPoint(1, 0)); a.VertexList.Add(new gPoint(1, 1));
            // One triangle: 0 marks no fourth corner, as the comment above says.
            a.AddFaceItem(1, 2, 3, 0, -1);
            vdPolyface b = new vdPolyface();
            b.VertexList.Add(new gPoint(5, 0)); b.VertexList.Add(new gPoint(6, 0)); b.VertexList.Add(new gPoint(6, 1));
            b.AddFaceItem(1, -2, 3, 0, 7);
            Assert.True(a.MergePolyface(b));
            // b's face starts at index 5, after a's five-int record. Its vertex indices move up by
            // a's 3 vertices and keep their sign, 1→4 and -2→-5 and 3→6. The 0 stays 0, and the
            // fifth value 7 is copied unchanged.
            Assert.Equal(new int[] { 4, -5, 6, 0, 7 }, new int[] { a.FaceList[5], a.FaceList[6], a.FaceList[7], a.FaceList[8], a.FaceList[9] });
            // Each face is a triangle, so the merged polyface gives exactly two.
            Assert.Equal(2, a.GetTriangles().Count);
        }

        [Fact]
        public void AWireTriangleWithNoFourthVertexClosesBackToItsFirst()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdPolyface pf = new vdPolyface(doc);
            pf.VertexList.Add(new gPoint(10, 10)); pf.VertexList.Add(new gPoint(40, 10)); pf.VertexList.Add(new gPoint(40, 40));
            pf.AddFaceItem(1, 2, 3, 0, -1);
            pf.PenColor = new vdColor(Color.Red);
            // A 50-pixel render with view size 50 centred at (25,25) maps one world unit to one
            // pixel; Init runs after these settings and before StartDraw.
            Bitmap bmp = new Bitmap(50, 50, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapRenderEx r = new BitmapRenderEx(null);
            r.MemoryBitmap = bmp;
            r.graphics = Graphics.FromImage(bmp);
            r.Width = 50;
            r.Height = 50;
            r.ViewCenter = new gPoint(25, 25);
            r.ViewSize = 50;
            r.Init();
            r.StartDraw(false);
            r.Clear(Color.White, false);
            pf.Draw(r);
            r.EndDraw();
            r.graphics.Dispose();
            // the edge from the third vertex (40,40) back to the first (10,10) passes world (25,25)
            int red = 0;
            for (int x = 23; x <= 27; x++)
                for (int y = 23; y <= 27; y++)
                    if (bmp.GetPixel(x, y).R > 200 && bmp.GetPixel(x, y).G < 60) red++;
            Assert.True(red > 0);
        }

        [Fact]
        public void BoundingBoxTakesTheHeightOfTheLinetypeText()
        {
            // vdLine's box (first commit) is padded by half of CurrentLinetypeHeight
            vdLineType lt = new vdLineType();
            lt.Name = "WithText";
            LineTypeSegments segs = new LineTypeSegments();
            segs.AddItem(new LineTypeSegment(1.0));
            segs.AddItem(new LineTypeSegment(0.0) { Flag = LineTypeSegment.LineTypeElementType.Text, ShapeText = "GAS", ShapeScale = 0.5, ShapeOffsetY = -0.25 });
            lt.Segments = segs;
            vdLine l = new vdLine(new gPoint(0, 0), new gPoint(10, 0));
            l.LineType = lt;
            l.LineTypeScale = 2;
            // A horizontal line has zero height of its own, so a box 3 high is half of 3 above and
            // half below it.
            Assert.Equal(3.0, l.CurrentLinetypeHeight(), 9);
            Assert.Equal(3.0, l.BoundingBox.Height, 9);
        }

        [Fact]
        public void MirroredPolylineTurnsItsBulges()
        {
            // a half circle from (0,0) to (10,0) counterclockwise (below the chord), mirrored in x: it goes above
            vdPolyline pl = Pline(0, 0, 1, 10, 0, 0);
            Matrix m = new Matrix();
            // Scaling y by -1 mirrors across the x axis, so the bulge must turn for the arc
            // midpoint to land at (5,5).
            m.ScaleMatrix(1, -1, 1);
            pl.Transformby(m);
            Assert.True(pl.getPointAtParam(0.5).AreEqual(new gPoint(5, 5), 1e-9));
        }

        [Fact]
        public void FiguresAreSavedAndOpenedWithADocument()
        {
            string file = Path.Combine(Path.GetTempPath(), "figures_" + Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                vdPolyline pl = new vdPolyline(doc);
                pl.VertexList.Add(new Vertex(0, 0, 0, 0.5));
                pl.VertexList.Add(new Vertex(10, 0, 0, 0));
                pl.VertexList.Add(new Vertex(10, 10, 0, 0));
                // The bulge 0.5 on the first vertex and the close flag have to survive the file,
                // as the length compared after opening shows.
                pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
                pl.PenColor = new vdColor(Color.Red);
                doc.Model.Entities.AddItem(pl);
                doc.Model.Entities.AddItem(new vdCircle(doc, new gPoint(5, 5), 3));
                vdCircle c2 = new vdCircle(doc, new gPoint(), 1);
                c2.Thickness = 2;
                doc.Model.Entities.AddItem(c2.ToMesh(8));
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                // Figures come back in the order they were added: polyline, circle, then the mesh.
                Assert.Equal(3, doc2.Model.Entities.Count);
                vdPolyline p2 = Assert.IsType<vdPolyline>(doc2.Model.Entities[0]);
                Assert.Equal(0.5, p2.VertexList[0].Bulge, 9);
                Assert.Equal(pl.Length(), p2.Length(), 9);
                // Assert.Same checks that the opened polyline refers to doc2's own Standard layer
                // object.
                Assert.Same(doc2.Layers.Standard, p2.Layer);
                // Colours are compared as ARGB values, since a named Color and one read from a
                // file need not be equal as Color values.
                Assert.Equal(Color.Red.ToArgb(), p2.PenColor.SystemColor.ToArgb());
                Assert.Equal(3.0, Assert.IsType<vdCircle>(doc2.Model.Entities[1]).Radius, 9);
                Assert.True(Assert.IsType<vdPolyface>(doc2.Model.Entities[2]).FaceList.Count > 0);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void AnImageDrawsOnlyWithTheShowBitAndKeysOutItsTransparentColourOnlyWithTheTransparentBit()
        {
            using (System.Windows.Forms.Control control = new System.Windows.Forms.Control())
            using (Bitmap bmp = new Bitmap(40, 40))
            {
                control.ClientSize = new Size(200, 100);
                vdDocument doc = new vdDocument();
                doc.New();
                doc.ActionControl = control;
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Red);
                    g.FillRectangle(Brushes.Blue, 20, 0, 20, 40);
                }
                vdImageDef def = new vdImageDef();
                def.SetUnRegisterDocument(doc);
                def.setDocumentDefaults();
                def.Image.SelectImage(bmp);
                // Red is the key colour: the red half is left out only when the display carries
                // the transparent-colour bit.
                def.Transparency = Color.Red;
                // one unit a pixel: the image covers pixels 80..120 x 30..70, red left of 100 and blue right
                vdImage image = new vdImage(doc, def, new gPoint(-20, -20, 0), 1.0, 0);
                vdLayout layout = doc.ActiveLayOut;
                layout.Entities.AddItem(image);
                layout.ViewCenter = new gPoint(0, 0, 0);
                layout.ViewSize = 100;
                // Three display modes: show only, show with transparent colour, and
                // VdImageShowRect.
                foreach (VdConstImg display in new[] { VdConstImg.IMG_Show, VdConstImg.IMG_Show | VdConstImg.IMG_TransparentColor, VdConstImg.VdImageShowRect })
                {
                    image.Display = display;
                    using (Bitmap screen = new Bitmap(200, 100))
                    using (Graphics gr = Graphics.FromImage(screen))
                    {
                        layout.Paint(control, new System.Windows.Forms.PaintEventArgs(gr, new Rectangle(0, 0, 200, 100)));
                        // Pixel (90,50) falls in the red half: it stays red only with plain
                        // IMG_Show, is keyed out with the transparency bit, and is not drawn with
                        // VdImageShowRect.
                        Assert.Equal(display == VdConstImg.IMG_Show, screen.GetPixel(90, 50).ToArgb() == Color.Red.ToArgb());
                        // Pixel (110,50) falls in the blue half: it is drawn in the first two
                        // modes and not with VdImageShowRect.
                        Assert.Equal(display != VdConstImg.VdImageShowRect, screen.GetPixel(110, 50).ToArgb() == Color.Blue.ToArgb());
                    }
                }
                // The document is detached from the control before the using block disposes it.
                doc.ActionControl = null;
            }
        }
    }
}
