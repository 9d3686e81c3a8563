using System;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD's commands as a user types them, checked by the drawing they leave.</summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadResultsTests
    {
        [Fact]
        public void DimContinuousAddsADimensionForEachNextPoint()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("dimcontinuous", "", "0,0", "10,0", "5,5", "20,0", "35,0", Keys.Escape);
                Assert.Equal(0, s.Unanswered);
                // the first dimension, then one from the end of the one before to each next point
                Assert.Equal(new[] { 10.0, 10.0, 15.0 }, s.Doc.Model.Entities.OfType<vdDimension>().Select(d => Math.Round(d.DefPoint1.Distance2D(d.DefPoint2), 6)));
            }
        }

        [Fact]
        public void DimPolylineDimensionsTheClickedSegment()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("polyline", "0,0", "40,0", "40,30", "");
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // a click a little beside the second segment
                s.Type("dimpolyline", new gPoint(40 + 1.4 * pixel, 12), "50,15");
                Assert.Equal(0, s.Unanswered);
                vdDimension dim = s.Doc.Model.Entities.OfType<vdDimension>().Single();
                Assert.Equal(30.0, dim.DefPoint1.Distance2D(dim.DefPoint2), 6);
            }
        }
    }
}
