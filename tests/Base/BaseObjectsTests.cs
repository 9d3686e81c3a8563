using System.Drawing;
using System.IO;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;
using Activator = MiviTro.Serialize.Activator;

namespace Tests.Base
{
    public class BaseObjectsTests
    {
        [Fact]
        public void ColorTextAndIndexesRoundTrip()
        {
            vdColor c = new vdColor();
            Assert.True(c.ByLayer);
            c.FromString("10,20,30");
            Assert.Equal(vdColor.ColorType.ByColor, c.ColorFlag);
            Assert.Equal("10,20,30", c.ToString());
            c.ColorIndex = 0;
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), c.SystemColor.ToArgb());
            Assert.Equal(1, c.OldColorIndex);
            c.FromString("ByBlock");
            Assert.True(c.ByBlock);
            Assert.Equal(256, c.OldColorIndex);
            Assert.Equal(255, new vdPalette().Count);
        }

        [Fact]
        public void HandleReadsAndWritesHex()
        {
            vdHandle h = new vdHandle("1A");
            Assert.Equal(26UL, h.Value);
            Assert.Equal("1A", h.ToStringValue());
            Assert.True(h.Equals(new vdHandle(26)));
        }

        [Fact]
        public void XPropertyFollowsTheTransformation()
        {
            vdXProperty p = new vdXProperty("pos", new gPoint(1, 2, 3));
            p.TransformID = vdXProperty.TransformationType.WorldSpacePosition;
            Matrix m = new Matrix();
            m.TranslateMatrix(10, 0, 0);
            p.Transformby(m);
            Assert.True(((gPoint)p.PropValue).AreEqual(new gPoint(11, 2, 3), 1e-9));
        }

        [Fact]
        public void CloneCopiesLabelAndXProperties()
        {
            vdLine line = new vdLine(new gPoint(0, 0, 0), new gPoint(1, 1, 0));
            line.Label = "wall";
            line.XProperties.Add("height", 2.5);
            vdLine copy = (vdLine)line.Clone(null);
            Assert.Equal("wall", copy.Label);
            Assert.Equal(2.5, (double)copy.XProperties["height"]);
            Assert.NotSame(line.XProperties, copy.XProperties);
        }

        [Fact]
        public void ColorSavesAndReadsBack()
        {
            vdColor c = new vdColor(Color.FromArgb(128, 1, 2, 3));
            MemorySerializer writer = new MemorySerializer(0);
            writer.WriteBegin();
            writer.Serialize(c, null);
            writer.WriteEnd();
            MemoryStream ms = writer.ToMemoryStream();
            writer.Dispose();
            Activator activator = new Activator();
            activator.AddAssemplyTypes(typeof(vdColor).Assembly, "MiviTro");
            vdColor back = (vdColor)new MemoryDeSerializer(ms, activator).Read()[0];
            Assert.True(back.Equals(c));
            Assert.Equal(128, back.AlphaBlending);
        }

        [Fact]
        public void FilterMatchesTypeAndLabel()
        {
            vdLine line = new vdLine(new gPoint(0, 0, 0), new gPoint(1, 1, 0));
            line.Label = "a";
            vdFilterObject filter = new vdFilterObject();
            filter.Types.AddItem("vdLine");
            Assert.True(filter.Matches(line));
            filter.Labels.AddItem("b");
            Assert.False(filter.Matches(line));
        }

        [Fact]
        public void DeleteAndReorderAreUndone()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLine a = new vdLine(doc, new gPoint(0, 0, 0), new gPoint(1, 1, 0));
            vdLine b = new vdLine(doc, new gPoint(0, 0, 0), new gPoint(2, 1, 0));
            doc.Model.Entities.AddItem(a);
            doc.Model.Entities.AddItem(b);
            a.Deleted = true;
            doc.Model.Entities.ChangeOrder(a, false);
            Assert.Same(b, doc.Model.Entities[0]);
            doc.UndoHistory.Undo();
            Assert.Same(a, doc.Model.Entities[0]);
            doc.UndoHistory.Undo();
            Assert.False(a.Deleted);
        }
    }
}
