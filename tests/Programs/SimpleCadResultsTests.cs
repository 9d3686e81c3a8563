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
    }
}
