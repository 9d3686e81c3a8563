using System.Linq;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>vdCommandAction's commands typed by name in SimpleCAD's command line, their prompts answered as a user does.</summary>
    [Collection("GDI+ drawing")]
    public class TypedCommandsTests
    {
        [Fact]
        public void ThicknessTakesTheTypedThickness()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                Assert.True(s.Type("thickness", new gPoint(5, 0), "3"));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(3.0, s.Doc.Model.Entities.OfType<vdLine>().Single().Thickness, 9);
            }
        }
    }
}
