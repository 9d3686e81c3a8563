/*
 * Tests two DXF readers: finding section markers in DXF text, and exploding a binary
 * proxy-graphics buffer into figures.
 */
using System.IO;
using System.Text;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using vdDXF;
using Xunit;

namespace Tests.Dxf
{
    public class DxfTests
    {
        [Fact]
        public void FindNextSectionNamesTheSectionsAndTheEnd()
        {
            // DXF text alternates group code lines and value lines. Code 0 with SECTION followed
            // by code 2 with ENTITIES names the section; the second call gets past the LINE and
            // ENDSEC records to EOF.
            string dxf = "0\nSECTION\n2\nENTITIES\n0\nLINE\n0\nENDSEC\n0\nEOF\n";
            using (StreamReader reader = new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(dxf))))
            {
                Assert.Equal(Section.Entities, vdDXF.Record.FindNextSection(reader));
                Assert.Equal(Section.EndOfFile, vdDXF.Record.FindNextSection(reader));
            }
        }

        [Fact]
        public void ExplodeProxiesMakesACircleOfAProxyCircle()
        {
            // BinaryWriter writes int as 4 bytes and double as 8. Header 4+4=8, thickness block
            // 4+4+8=16, circle block 4+4+7·8=64, total 88 as written in the header.
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(8 + 16 + 64); w.Write(0);       // header: whole size, type
            w.Write(16); w.Write(25); w.Write(3.0); // block: size, POXY_THICKNESS 3 for the figures after it
            w.Write(64); w.Write(2);                // block: size, POXY_CIRCLE
            w.Write(1.0); w.Write(2.0); w.Write(0.0); // center
            w.Write(5.0);                           // radius
            w.Write(0.0); w.Write(0.0); w.Write(1.0); // normal
            vdDocument doc = new vdDocument();
            doc.New();

            vdEntities ents = new MiviTro.Professional.vdObjects.ReadProxy().ExplodeProxies(ms.ToArray(), doc, null);

            vdCircle circle = Assert.IsType<vdCircle>(Assert.Single(ents));
            Assert.Equal(5.0, circle.Radius, 9);
            Assert.Equal(1.0, circle.Center.x, 9);
            Assert.Equal(2.0, circle.Center.y, 9);
            // The circle takes its thickness 3 from the thickness block that comes before it in
            // the buffer.
            Assert.Equal(3.0, circle.Thickness, 9);
        }
    }
}
