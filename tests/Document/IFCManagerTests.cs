/*
 * Saves a document holding one line to an IFC file and opens that file into a second document. The
 * opened content arrives as one IFC document entity with one site and one product.
 */
using System.IO;
using System.Linq;
using MiviTro.Advanced;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.vdIFC;
using Xunit;

namespace Tests.Document
{
    public class IFCManagerTests
    {
        [Fact]
        public void SaveAndOpenIfcGivesTheSiteAndProductBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "document_ifc_" + System.Guid.NewGuid().ToString("N") + ".ifc");
            try
            {
                vdDocument doc = new vdDocument();
                doc.New();
                doc.Model.Entities.AddItem(new vdLine(doc, new gPoint(0, 0, 0), new gPoint(10, 0, 0)));
                Assert.True(IFCManager.Save(doc, file));

                vdDocument doc2 = new vdDocument();
                doc2.New();
                Assert.True(IFCManager.Open(doc2, file));
                // The opened IFC document is appended after the entities doc2 already had, so it
                // is read from the last index.
                vdIFCDocument ifc = Assert.IsType<vdIFCDocument>(doc2.Model.Entities[doc2.Model.Entities.Count - 1]);
                vdIFCSite site = Assert.Single(ifc.Project.Sites);
                // The site name prefix, product name and Beam type asserted here are the ones
                // IFCManager.Save writes for this document.
                Assert.StartsWith("Test_", site.Name);
                vdIFCProduct product = Assert.Single(site.Products);
                Assert.Equal("Test", product.Name);
                Assert.Equal(vdIFCProduct.IfcElementTypeName.Beam, product.ElementType);
            }
            finally
            {
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
}
