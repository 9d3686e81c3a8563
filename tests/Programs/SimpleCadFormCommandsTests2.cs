using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD Form1's own commands (doevents to xprint) typed in its command line, as a user answers them.</summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadFormCommandsTests2
    {
        [Fact]
        public void ThreeDPathSweepsTheSectionMiteredAtTheCorner()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("polyline", "0,0", "100,0", "100,100", "");
                s.Type("circle", "-50,0", "5");
                s.Type("3dpath", new gPoint(50, 0), new gPoint(-45, 0), "-50,0");
                Assert.Equal(0, s.Unanswered);
                vdPolyface sweep = s.Doc.Model.Entities.OfType<vdPolyface>().Single();
                // the section square to the path at its start and end, and in the plane that halves the corner
                Assert.All(sweep.VertexList, p => Assert.True(Math.Abs(p.x) < 1e-6 || Math.Abs(p.y - 100) < 1e-6 || Math.Abs(p.x + p.y - 100) < 1e-6, p.ToString()));
                Assert.Equal(5.0, sweep.VertexList.Max(p => p.z), 6);
            }
        }

        [Fact]
        public void W2vTakesTheTypedScalesAngleAndOriginAndEnterKeepsEachDefault()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("w2v", "", "", "", "");
                Assert.Equal(0, s.Unanswered);
                Assert.True(s.Doc.World2ViewMatrix.IsEqualMatrix(new Matrix(), 1e-9));
                s.Type("w2v", "2", "3", "30", "5,5");
                Assert.Equal(0, s.Unanswered);
                Matrix want = new Matrix();
                want.ScaleMatrix(2, 3, 1);
                want.RotateZMatrix(Math.PI / 6);
                want.TranslateMatrix(new gPoint(5, 5));
                Assert.True(s.Doc.World2ViewMatrix.IsEqualMatrix(want, 1e-9));
            }
        }
    }
}
