/*
 * Saves drawing documents to .vdml files and opens them into new documents. The checks are that a
 * line, the read-only permission, the GPS map and the view settings come back. Zoom windows on the
 * model and on a viewport are checked without files. Each file test uses a unique temp name and
 * deletes the file in finally.
 */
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
            // The "N" format gives the Guid without hyphens, making each temp file name unique.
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
                // Points are compared with a tolerance of 1e-9 because the coordinates were
                // written and parsed back.
                Assert.True(line.StartPoint.AreEqual(new gPoint(1, 2, 0), 1e-9));
                Assert.True(line.EndPoint.AreEqual(new gPoint(4, 6, 0), 1e-9));
                Assert.NotNull(doc2.Layers.Standard);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void AFileOpenedWithoutEditPermissionKeepsItsFiguresAndTakesNoNewOne()
        {
            string file = Path.Combine(Path.GetTempPath(), "document_readonly_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                doc.Model.Entities.AddItem(new vdLine(doc, new gPoint(1, 2, 0), new gPoint(4, 6, 0)));
                // Read permission is stored in the file; the save itself still succeeds.
                doc.FileProperties.FilePermissions = vdFileProperties.FilePermissionsEnum.Read;
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                Assert.Equal(1, doc2.Model.Entities.Count);
                // Adding to the opened read-only document is ignored without an exception, so the
                // count stays 1.
                doc2.Model.Entities.AddItem(new vdLine(doc2, new gPoint(0, 0, 0), new gPoint(5, 0, 0)));
                Assert.Equal(1, doc2.Model.Entities.Count);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void TheGpsMapOfTheFilePropertiesComesBackFromAVdmlFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "document_gps_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                // The map ties two positions, given as strings, to the drawing corners (0,0) and
                // (1000,1000); the check compares both maps through their ToString text.
                doc.FileProperties.Gps_Map = new GPS.GPS_MAP(null, new GPS.GPS_POSITION("37.9,23.7"), new GPS.GPS_POSITION("38.0,23.8"), new gPoint(0, 0, 0), new gPoint(1000, 1000, 0));
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                Assert.NotNull(doc2.FileProperties.Gps_Map);
                Assert.Equal(doc.FileProperties.Gps_Map.ToString(), doc2.FileProperties.Gps_Map.ToString());
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void TheViewSettingsOfTheLayoutComeBackFromAVdmlFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "document_view_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                // These settings are set on the document but read back from doc2.Model, so the
                // document's view values belong to the model layout.
                doc.PerspectiveMod = MiviTro.Render.vdRender.VdConstPerspectiveMod.PerspectON;
                doc.LensAngle = 75;
                doc.ColorPalette = MiviTro.Render.vdRender.ColorDisplay.GrayScale;
                doc.Model.ShowUCSAxis = false;
                Assert.True(doc.SaveAs(file));

                vdDocument doc2 = new vdDocument();
                Assert.True(doc2.Open(file));
                Assert.Equal(MiviTro.Render.vdRender.VdConstPerspectiveMod.PerspectON, doc2.Model.PerspectiveMod);
                // The third argument compares to 9 decimal places.
                Assert.Equal(75.0, doc2.Model.LensAngle, 9);
                Assert.Equal(MiviTro.Render.vdRender.ColorDisplay.GrayScale, doc2.Model.ColorPalette);
                Assert.False(doc2.Model.ShowUCSAxis);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }

        [Fact]
        public void ZoomWindowTakesViewCorners()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            Matrix m = new Matrix();
            m.TranslateMatrix(10, 0, 0);
            // The view matrix shifts by 10 in x, yet the centre below is (2,1), the plain midpoint
            // of the two corners. So ZoomWindow takes the corners as view coordinates and does not
            // pass them through this matrix.
            doc.Model.World2ViewMatrix = m;
            doc.ZoomWindow(new gPoint(0, 0, 0), new gPoint(4, 2, 0));
            Assert.True(doc.Model.ViewCenter.AreEqual(new gPoint(2, 1, 0), 1e-9));
            // ViewSize is the view height: the window is 4 wide and 2 high, so the height is 2
            // unless the width needs more, 4 / aspect. With no render size the aspect is taken as
            // 1, which gives 4.
            double aspect = doc.Model.Render.Height > 0 && doc.Model.Render.Width > 0 ? (double)doc.Model.Render.Width / doc.Model.Render.Height : 1.0;
            Assert.Equal(System.Math.Max(2.0, 4.0 / aspect), doc.Model.ViewSize, 9);
        }

        [Fact]
        public void ViewportZoomWindowTakesViewCornersAndFitsExactly()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdViewport vp = new vdViewport(doc);
            vp.Width = 40;
            vp.Height = 20;
            Matrix m = new Matrix();
            m.TranslateMatrix(10, 0, 0);
            vp.World2ViewMatrix = m;
            vp.ZoomWindow(new gPoint(0, 0, 0), new gPoint(4, 2, 0));
            Assert.True(vp.ViewCenter.AreEqual(new gPoint(2, 1, 0), 1e-9));
            // The 40 by 20 viewport has aspect 2, like the 4 by 2 window, so 4 / 2 equals the
            // height 2 and the window fits with no margin.
            Assert.Equal(2.0, vp.ViewSize, 9);
        }
    }
}
