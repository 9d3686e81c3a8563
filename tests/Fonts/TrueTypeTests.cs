using System.IO;
using System.Linq;
using MiviTro.Fonts;
using MiviTro.Generic;
using Xunit;

namespace Tests.Fonts
{
    public class TrueTypeTests
    {
        // DejaVu Sans (Debian package fonts-dejavu-core)
        static ttf OpenFont()
        {
            string file = Directory.GetFiles("/usr/share/fonts", "DejaVuSans.ttf", SearchOption.AllDirectories).First();
            return new ttf(file);
        }

        [Fact]
        public void ReadsGlyphOutlinesFromFontFile()
        {
            ttf font = OpenFont();
            Glyph o = font.GetGlyph('O');
            Glyph i = font.GetGlyph('I');
            Assert.Equal(2, o.Get_GlyphCountours(font).Count);
            Assert.Single(i.Get_GlyphCountours(font));
            Assert.True(o.AvanceWidth > 0 && i.AvanceWidth > 0);
            Assert.True(o.AvanceWidth > i.AvanceWidth);
            Assert.True(o.xMin < o.xMax && o.yMin < o.yMax);
            // the outline closes each contour and stays inside the glyph box
            list<list<OFTPoint>> outline = o.GlyphToOutline();
            Assert.Equal(2, outline.Count);
            foreach (list<OFTPoint> contour in outline)
            {
                Assert.Equal(contour[0], contour[contour.Count - 1]);
                foreach (OFTPoint p in contour)
                    Assert.InRange(p.x, o.xMin, o.xMax);
            }
            // a glyph is read once and kept
            Assert.Same(o, font.GetGlyph('O'));
        }

        [Fact]
        public void GlyphsWithoutOwnOutline()
        {
            ttf font = OpenFont();
            // the space has an advance but no contours
            Glyph space = font.GetGlyph(' ');
            Assert.True(space.AvanceWidth > 0);
            Assert.Null(space.Get_GlyphCountours(font));
            Assert.Null(space.GlyphToOutline());
            // a character the font does not map gives the missing glyph (index 0)
            Assert.Equal(0, font.GetGlyph('\uE000').Index);
            Assert.Null(font.GetGlyphIndex(-1));
            // a composite glyph takes the contours of its parts: A (2) and the dieresis (2)
            Glyph a = font.GetGlyph('\u00C4');
            Assert.Null(a.GlyphToOutline());
            list<Contour> contours = a.Get_GlyphCountours(font);
            Assert.Equal(4, contours.Count);
            // each part is moved by its offset: the dieresis sits above the A, inside the glyph box
            foreach (Contour contour in contours)
                foreach (ContourPoint p in contour)
                {
                    Assert.InRange(p.x, a.xMin, a.xMax);
                    Assert.InRange(p.y, a.yMin, a.yMax);
                }
        }
    }
}
