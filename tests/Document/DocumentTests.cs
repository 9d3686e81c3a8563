using System.IO;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;

namespace Tests.Document
{
    public class DocumentTests
    {
        [Fact]
        public void SaveAndOpenVdmlGivesTheFigureBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "document_roundtrip_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                doc.Model.Entities.AddItem(new vdLine(doc, new gPoint(1, 2, 0), new gPoint(4, 6, 0)));
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                Assert.Equal(1, doc2.Model.Entities.Count);
                vdLine line = Assert.IsType<vdLine>(doc2.Model.Entities[0]);
                Assert.True(line.StartPoint.AreEqual(new gPoint(1, 2, 0), 1e-9));
                Assert.True(line.EndPoint.AreEqual(new gPoint(4, 6, 0), 1e-9));
                Assert.NotNull(doc2.Layers.Standard);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
}
