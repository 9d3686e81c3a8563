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
            Assert.Equal(10 + Math.PI * 5, pl.Length(), 6);
            Assert.Equal(2.0, pl.getEndParam(), 9);
            gPoint mid = pl.getPointAtParam(1.5);
            Assert.Equal(5.0, mid.x, 6);
            Assert.Equal(5.0, mid.y, 6);
            Assert.IsType<vdArc>(pl.GetFigureAtSegmentIndex(1));

            vdPolyline open = Pline(0, 0, 0, 10, 0, 0, 20, 0, 0);
            vdFigure second;
            Assert.True(open.Break(new gPoint(4, 0), new gPoint(14, 0), out second));
            Assert.Equal(4.0, open.Length(), 6);
            Assert.Equal(6.0, ((vdPolyline)second).Length(), 6);
        }

        [Fact]
        public void CircleArcAndEllipseGiveTheirGeometry()
        {
            vdCircle c = new vdCircle(null, new gPoint(1, 1), 2);
            Assert.Equal(4 * Math.PI, c.Length(), 9);
            Assert.Equal(4 * Math.PI, c.Area(), 9);
            Assert.True(c.PointOnCurve(new gPoint(3, 1), false));

            vdArc a = new vdArc(null, new gPoint(), 2, 0, Math.PI / 2);
            Assert.Equal(Math.PI, a.Length(), 9);
            Assert.True(a.getEndPoint().AreEqual(new gPoint(0, 2), 1e-9));

            vdEllipse e = new vdEllipse();
            e.MajorLength = 3;
            e.MinorLength = 2;
            Assert.Equal(6 * Math.PI, e.Area(), 6);
            Assert.True(e.getPointAtParam(Math.PI / 2).AreEqual(new gPoint(0, 2), 1e-9));
        }

        [Fact]
        public void FigureDrawsIntoARenderAndComputesItsBox()
        {
            vdPolyline pl = Pline(0, 0, 0, 10, 0, 0, 10, 5, 0);
            BoundingBoxRender r = new BoundingBoxRender(1.0);
            r.StartDraw(false);
            Assert.Equal(vdRender.DrawStatus.Successed, pl.Draw(r));
            r.EndDraw();
            Assert.Equal(10.0, r.BoundigBox.Width, 9);
            Assert.Equal(5.0, r.BoundigBox.Height, 9);
            Assert.Equal(10.0, pl.BoundingBox.Width, 9);

            pl.visibility = vdFigure.VisibilityEnum.Invisible;
            Assert.False(pl.IsVisible());
        }

        [Fact]
        public void ExtrudedCircleBecomesAMeshAndFacesExplodeToTheirVisibleEdges()
        {
            vdCircle c = new vdCircle(null, new gPoint(), 1);
            c.Thickness = 2;
            vdPolyface pf = c.ToMesh(16);
            Assert.NotNull(pf);
            Assert.True(pf.FaceList.Count > 0);
            Assert.Equal(0, pf.FaceList.Count % 5);
            Assert.Equal(2.0, pf.BoundingBox.Thickness, 6);

            vd3DFace f = new vd3DFace(null, new gPoint(0, 0), new gPoint(1, 0), new gPoint(1, 1), new gPoint(0, 1), 5);
            Assert.Equal(2, f.Explode().Count);
            Assert.Equal(1.0, f.Area(), 9);
        }

        [Fact]
        public void GeometryHelpersFindHullCircleAndEllipseCrossings()
        {
            gPoints pts = new gPoints();
            pts.Add(new gPoint(0, 0)); pts.Add(new gPoint(2, 0)); pts.Add(new gPoint(1, 1)); pts.Add(new gPoint(2, 2)); pts.Add(new gPoint(0, 2));
            gPoints hull = pts.GetOutlineBoundary();
            Assert.Equal(5, hull.Count);
            Assert.Equal(4.0, Math.Abs(hull.Area()), 9);

            gPoint center = null;
            double radius = 0;
            Assert.True(pts.FindSmallestEnclosingCircle(ref center, ref radius));
            Assert.Equal(Math.Sqrt(2), radius, 9);

            gPoint i1 = new gPoint(), i2 = new gPoint();
            Assert.Equal(2, Globals.IntersectionLE2D(new gPoint(-5, 0), new gPoint(5, 0), 3, 2, i1, i2));
            Assert.Equal(3.0, Math.Abs(i1.x), 9);
            Assert.Equal(0.0, vdRender.ColorDistance(System.Drawing.Color.Red, System.Drawing.Color.Red));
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
                Assert.Equal(3, doc2.Model.Entities.Count);
                vdPolyline p2 = Assert.IsType<vdPolyline>(doc2.Model.Entities[0]);
                Assert.Equal(0.5, p2.VertexList[0].Bulge, 9);
                Assert.Equal(pl.Length(), p2.Length(), 9);
                Assert.Same(doc2.Layers.Standard, p2.Layer);
                Assert.Equal(Color.Red.ToArgb(), p2.PenColor.SystemColor.ToArgb());
                Assert.Equal(3.0, Assert.IsType<vdCircle>(doc2.Model.Entities[1]).Radius, 9);
                Assert.True(Assert.IsType<vdPolyface>(doc2.Model.Entities[2]).FaceList.Count > 0);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
}
