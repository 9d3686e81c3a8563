/*
 * Checks two library routines directly, with no form: the default gray palette, and the offset and
 * roof tests of OffsetLines applied to a square.
 */
using System.Drawing;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Geometry.Offset;
using MiviTro.Render;
using Xunit;

namespace Tests.Programs
{
    public class ProgramsTests
    {
        /// <summary>
        /// The outline is closed by repeating the first corner as the fifth point.
        /// </summary>
        static gPoints Square(double size)
        {
            return new gPoints(new gPoint[] { new gPoint(0, 0), new gPoint(size, 0), new gPoint(size, size), new gPoint(0, size), new gPoint(0, 0) });
        }

        [Fact]
        public void GrayPaletteRunsFromBlackToWhite()
        {
            // A palette of two levels holds only its two ends, pure black and pure white.
            Color[] palette = ImagePalette.DefaultGrayPallete(2);
            Assert.Equal(2, palette.Length);
            Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), palette[0].ToArgb());
            Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), palette[1].ToArgb());
            // Zero levels gives null, not an empty array.
            Assert.Null(ImagePalette.DefaultGrayPallete(0));
        }

        [Fact]
        public void OffsetTestGivesTheOffsetLinesAndTheRoof()
        {
            vdArray<gPoints> lines = OffsetLines.test("all_offset_lines", new object[] { Square(10), 1.0 }) as vdArray<gPoints>;
            Assert.NotNull(lines);
            Assert.Equal(1, lines.Count);
            Box box = lines[0].GetBox();
            // Offsetting the 10-unit square by 1 on every side leaves a width of 10 − 2 = 8.
            Assert.Equal(8.0, box.Width, 6);

            vdArray<gPoints>[] roof = OffsetLines.test("roof", Square(10)) as vdArray<gPoints>[];
            Assert.NotNull(roof);
            Assert.True(roof[0].Count >= 4);
            Assert.True(roof[1].Count >= 2);
            // The last element of the roof's second array starts above the ground plane, so the
            // roof rises.
            Assert.True(roof[1][roof[1].Count - 1][0].z > 0);
        }
    }
}
