using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>A distance typed at a point prompt goes that far along the cursor's direction, whatever the cursor's distance.</summary>
    [Collection("GDI+ drawing")]
    public class TypedDistanceTests
    {
        static SimpleCadSession Session()
        {
            SimpleCadSession s = new SimpleCadSession();
            s.Doc.ViewCenter = new gPoint(25, 0);
            s.Doc.ViewSize = 200;
            Application.DoEvents();
            return s;
        }

        [Fact]
        public void LineTakesATypedLengthAlongTheCursor()
        {
            using (SimpleCadSession s = Session())
            {
                s.Type("line", "0,0", (System.Action)delegate { s.MoveTo(new gPoint(50, 0)); }, "10", "");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Last();
                Assert.Equal(10.0, line.Length(), 6);
                Assert.True(line.EndPoint.AreEqual(new gPoint(10, 0)), line.EndPoint.ToString());
            }
        }

        [Fact]
        public void HelixTakesATypedBaseRadiusWithTheCursorAway()
        {
            using (SimpleCadSession s = Session())
            {
                s.Type("helix", "50,0", (System.Action)delegate { s.MoveTo(new gPoint(0, 0)); }, "10", "3", "10");
                Assert.Equal(10.0, s.Doc.Model.Entities.OfType<vdHelix>().Last().BaseRadius, 6);
            }
        }
    }
}
