/*
 * Round-trips a SimpleCAD drawing through .vdcl bytes and streams, and checks vdDocument.Compare
 * on a drawing changed by typed commands. The first test saves a drawing, reloads its bytes with
 * LoadFromMemory from a stream left at its end, writes the compressed stream back to a file and
 * opens it. The second takes a snapshot with ToStream and LoadFromMemory, edits the live drawing,
 * and sorts the figures into common, modified and exclusive ones. The third runs the compare
 * command on two saved files. Temporary folders get unique names and are deleted in finally blocks
 * even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>A drawing of SimpleCAD kept in memory as .vdcl, and compared with its changed copy.</summary>
    [Collection("GDI+ drawing")]
    public class DocumentMemoryAndCompareTests
    {
        [Fact]
        public void VdclBytesLoadFromMemoryAndToStreamCompressedOpensAsVdcl()
        {
            // A new GUID in the folder name keeps runs apart; the whole folder is deleted in the
            // finally block.
            string folder = Path.Combine(Path.GetTempPath(), "vdcl_memory_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("line", "0,0", "40,10", "");
                    s.Type("circle", "30,0", "15");
                    Assert.True(s.Doc.SaveAs(Path.Combine(folder, "saved.vdcl")));
                }
                // as SimpleCAD's url command downloads a .vdcl: the bytes written to memory, the stream left at their end
                MemoryStream mem = new MemoryStream();
                byte[] bytes = File.ReadAllBytes(Path.Combine(folder, "saved.vdcl"));
                mem.Write(bytes, 0, bytes.Length);
                vdDocument doc = new vdDocument();
                // The stream is not rewound, so the test passes only if LoadFromMemory, called
                // with true, reads the data from its start.
                Assert.True(doc.LoadFromMemory(mem, true));
                // The figures come back in the order they were typed, the line first.
                Assert.Equal(new[] { "vdLine", "vdCircle" }, doc.Model.Entities.Cast<vdFigure>().Select(f => f.GetType().Name));

                // ToStream(true) gives the compressed form; written under a .vdcl name, Open must
                // read it as that format.
                File.WriteAllBytes(Path.Combine(folder, "memory.vdcl"), doc.ToStream(true).ToArray());
                vdDocument opened = new vdDocument();
                Assert.True(opened.Open(Path.Combine(folder, "memory.vdcl")));
                Assert.Equal(15.0, opened.Model.Entities.OfType<vdCircle>().Single().Radius, 9);
                Assert.True(opened.Model.Entities.OfType<vdLine>().Single().EndPoint.AreEqual(new gPoint(40, 10), 1e-9));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CompareFindsTheRedrawnLineCommonTheMovedCircleModifiedAndTheNewLineExclusive()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "30,0", "5");
                s.Type("line", "0,0", "10,0", "");
                vdDocument before = new vdDocument();
                // before is a separate document loaded from the live one's stream, so the commands
                // that follow change only s.Doc.
                Assert.True(before.LoadFromMemory(s.Doc.ToStream()));

                // Erasing the last figure, the line, and drawing the same line again gives a new
                // figure equal to the old one: the common pair.
                s.Type("erase", "last", "");
                s.Type("line", "0,0", "10,0", "");
                // The point 35,0 lies on the circle of centre 30,0 and radius 5, so it picks the
                // circle. Enter ends the selection, and the base 0,0 to 0,5 moves the circle up 5:
                // the modified pair.
                s.Type("move", new gPoint(35, 0), "", "0,0", "0,5");
                s.Type("line", "0,20", "10,20", "");
                Assert.Equal(0, s.Unanswered);

                IvdCompareResults result = before.Compare(s.Doc);
                // Once deleted figures are left out, the live model reads circle, redrawn line,
                // new line, and the indices below rely on that order.
                vdFigure[] after = s.Doc.Model.Entities.Cast<vdFigure>().Where(f => !f.Deleted).ToArray();
                // There are two differences, the moved circle and the new line at y 20; the
                // redrawn line counts as common.
                Assert.Equal(2, result.NumberofDiffs);
                Assert.Same(before.Model.Entities.OfType<vdLine>().Single(), Assert.Single(result.Drawing1Common.Cast<vdFigure>()));
                Assert.Same(after[1], Assert.Single(result.Drawing2Common.Cast<vdFigure>()));
                Assert.Same(before.Model.Entities.OfType<vdCircle>().Single(), Assert.Single(result.Drawing1Modified.Cast<vdFigure>()));
                Assert.Same(after[0], Assert.Single(result.Drawing2Modified.Cast<vdFigure>()));
                Assert.Same(after[2], Assert.Single(result.Drawing2Exclusive.Cast<vdFigure>()));
                Assert.Empty(result.Drawing1Exclusive);
            }
        }

        [Fact]
        public void CompareTypedWithTwoFileNamesOfBracesShowsTheComparison()
        {
            string folder = Path.Combine(Path.GetTempPath(), "compare_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("circle", "30,0", "5");
                    Assert.True(s.Doc.SaveAs(Path.Combine(folder, "plan{1}.vdml")));
                    s.Type("line", "0,0", "10,0", "");
                    Assert.True(s.Doc.SaveAs(Path.Combine(folder, "plan{2}.vdml")));
                    // Both paths go on one typed line, separated by a space, with the braces in
                    // the file names kept as they are.
                    Assert.True(s.Type("compare " + Path.Combine(folder, "plan{1}.vdml") + " " + Path.Combine(folder, "plan{2}.vdml")));
                    // The compared drawing takes a name made of both file names without their
                    // folders.
                    Assert.Equal("Compare plan{1}.vdml with plan{2}.vdml", s.Doc.FileName);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
