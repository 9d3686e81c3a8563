using MiviTro.Geometry;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Actions
{
    public class CommandsTests2
    {
        static vdDocument NewDocument()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            return doc;
        }

        static vdFigure LastEntity(vdDocument doc)
        {
            return doc.Model.Entities[doc.Model.Entities.Count - 1];
        }

        [Fact]
        public void RectangleFromTwoCornersAndMirrorAboutALineCopiesOrMoves()
        {
            vdDocument doc = NewDocument();
            vdCommandAction cmd = new vdCommandAction(doc);
            Assert.True(cmd.CmdRect(new gPoint(1, 2), new gPoint(4, 6)));
            vdRect rect = Assert.IsType<vdRect>(LastEntity(doc));
            Assert.Equal(3.0, rect.Width, 9);
            Assert.Equal(4.0, rect.Height, 9);
            Assert.Equal(1.0, rect.InsertionPoint.x, 9);
            Assert.Equal(2.0, rect.InsertionPoint.y, 9);

            // about the line x = 0: a copy at (-1,2)-(-4,6), the source kept
            vdLine line = new vdLine(doc, new gPoint(1, 2), new gPoint(4, 6));
            doc.Model.Entities.AddItem(line);
            int count = doc.Model.Entities.Count;
            Assert.True(cmd.CmdMirror(line, new gPoint(0, 0), new gPoint(0, 5), true));
            Assert.Equal(count + 1, doc.Model.Entities.Count);
            vdLine copy = Assert.IsType<vdLine>(LastEntity(doc));
            Assert.Equal(-1.0, copy.StartPoint.x, 9);
            Assert.Equal(2.0, copy.StartPoint.y, 9);
            Assert.Equal(-4.0, copy.EndPoint.x, 9);
            Assert.Equal(6.0, copy.EndPoint.y, 9);
            Assert.Equal(1.0, line.StartPoint.x, 9);

            // about the diagonal y = x without keeping: the line itself is mirrored to (2,1)-(6,4)
            Assert.True(cmd.CmdMirror(line, new gPoint(0, 0), new gPoint(1, 1), false));
            Assert.Equal(count + 1, doc.Model.Entities.Count);
            Assert.Equal(2.0, line.StartPoint.x, 9);
            Assert.Equal(1.0, line.StartPoint.y, 9);
            Assert.Equal(6.0, line.EndPoint.x, 9);
            Assert.Equal(4.0, line.EndPoint.y, 9);
        }

        [Fact]
        public void SphereFacesRemovedWithTheirUnusedVertices()
        {
            vdDocument doc = NewDocument();
            vdCommandAction cmd = new vdCommandAction(doc);
            // 4 segments around, 2 from pole to pole: top, one ring of 4 at the equator, bottom
            Assert.True(cmd.CmdSphere(new gPoint(1, 2, 3), 2.0, 4, 2));
            vdPolyface pf = Assert.IsType<vdPolyface>(LastEntity(doc));
            Assert.Equal(6, pf.VertexList.Count);
            Assert.Equal(8 * 5, pf.FaceList.Count);
            foreach (gPoint p in pf.VertexList)
                Assert.Equal(2.0, p.Distance3D(new gPoint(1, 2, 3)), 9);

            // faces 0,2,4,6 are the top ones: the bottom half stays, the top pole goes
            Int32Array top = new Int32Array();
            foreach (int i in new[] { 0, 2, 4, 6 }) top.Add(i);
            Assert.True(cmd.CmdRemovePolyfaceFaces(pf, top, true));
            Assert.Equal(4 * 5, pf.FaceList.Count);
            Assert.Equal(5, pf.VertexList.Count);
            foreach (gPoint p in pf.VertexList)
                Assert.True(p.z <= 3.0 + 1e-9);
            for (int i = 0; i < pf.FaceList.Count; i++)
                if (i % 5 != 4) Assert.InRange(System.Math.Abs(pf.FaceList[i]), 1, 5);
        }

        [Fact]
        public void TrimAndExtendTakeTheirPointsInUserCoordinates()
        {
            vdDocument doc = NewDocument();
            vdCommandAction cmd = new vdCommandAction(doc);
            Matrix w2u = new Matrix();
            w2u.TranslateMatrix(-10, 0, 0); // user x = world x - 10
            doc.ActiveLayOut.World2UserMatrix = w2u;
            vdLine edge = new vdLine(doc, new gPoint(15, -5), new gPoint(15, 5));
            vdLine far = new vdLine(doc, new gPoint(30, -5), new gPoint(30, 5));
            vdLine near = new vdLine(doc, new gPoint(0, -5), new gPoint(0, 5));
            vdLine line = new vdLine(doc, new gPoint(10, 0), new gPoint(20, 0));
            foreach (vdLine l in new[] { edge, far, near, line }) doc.Model.Entities.AddItem(l);

            // user (2,0) is world (12,0): the piece left of the edge goes (the line is left empty and deleted, a new line holds the rest)
            vdSelection edges = new vdSelection();
            edges.SetUnRegisterDocument(doc);
            edges.AddItem(edge);
            int count = doc.Model.Entities.Count;
            Assert.True(cmd.CmdTrim(edges, new object[] { line, new gPoint(2, 0) }, false));
            Assert.True(line.Deleted);
            Assert.Equal(count + 1, doc.Model.Entities.Count);
            line = Assert.IsType<vdLine>(LastEntity(doc));
            Assert.Equal(15.0, System.Math.Min(line.StartPoint.x, line.EndPoint.x), 9);
            Assert.Equal(20.0, System.Math.Max(line.StartPoint.x, line.EndPoint.x), 9);

            // user (8,0) is world (18,0), near the right end: it reaches x = 30
            vdSelection bounds = new vdSelection();
            bounds.SetUnRegisterDocument(doc);
            bounds.AddItem(far);
            bounds.AddItem(near);
            Assert.True(cmd.CmdExtend(bounds, new object[] { line, new gPoint(8, 0) }, false));
            Assert.Equal(15.0, System.Math.Min(line.StartPoint.x, line.EndPoint.x), 9);
            Assert.Equal(30.0, System.Math.Max(line.StartPoint.x, line.EndPoint.x), 9);

            // world 18 to 20: the piece a break leaves is added by the curve to its entities, once
            count = doc.Model.Entities.Count;
            Assert.True(cmd.CmdBreak(line, new gPoint(8, 0), new gPoint(10, 0)));
            Assert.Equal(count + 1, doc.Model.Entities.Count);
            vdLine piece = Assert.IsType<vdLine>(LastEntity(doc));
            Assert.Equal(20.0, System.Math.Min(piece.StartPoint.x, piece.EndPoint.x), 9);
            Assert.Equal(18.0, System.Math.Max(line.StartPoint.x, line.EndPoint.x), 9);
        }

        [Fact]
        public void SliceTakesItsOriginInUserCoordinates()
        {
            vdDocument doc = NewDocument();
            vdCommandAction cmd = new vdCommandAction(doc);
            Matrix w2u = new Matrix();
            w2u.TranslateMatrix(-10, 0, 0); // user x = world x - 10
            doc.ActiveLayOut.World2UserMatrix = w2u;
            // a sphere about world (10,0,0), cut through its center
            Assert.True(cmd.CmdSphere(new gPoint(0, 0, 0), 2.0, 4, 2));
            vdPolyface pf = Assert.IsType<vdPolyface>(LastEntity(doc));
            // every vertex coloured red: the kept part stays red
            pf.GradientColors = new MiviTro.Render.ElevatedGradientColors();
            pf.GradientColors.IsIndexed = true;
            for (int i = 0; i < pf.VertexList.Count; i++) pf.GradientColors.SetAt(i, System.Drawing.Color.Red);
            Assert.True(cmd.CmdSlice(pf, new gPoint(0, 0, 0), new Vector(1, 0, 0), false));
            for (int i = 0; i < pf.VertexList.Count; i++) Assert.Equal(System.Drawing.Color.Red.ToArgb(), pf.Colors.GetAt(i, System.Drawing.Color.Empty).ToArgb());
            // half of it is left: with the origin taken as world (0,0,0) nothing or all would be
            Assert.NotEqual(0, pf.VertexList.Count);
            double side = pf.VertexList[0].x < 10.0 - 1e-9 || pf.VertexList[1].x < 10.0 - 1e-9 ? -1.0 : 1.0;
            foreach (gPoint p in pf.VertexList) Assert.True(side * (p.x - 10.0) >= -1e-9);
        }
    }
}
