/*
 * Checks the static resource lookups of vdResourceManager. Without a resource assembly, images and
 * cursors come from the assembly of the given type. Setting ResourceAssemblyName to a file loads
 * that assembly and fills GlobalizedDictionary from the key=value lines of the vdres.txt in its
 * folder. That static state is set inside try and reset in finally, so the last asserts see the
 * defaults again.
 */
using System.IO;
using MiviTro.Serialize;
using Xunit;

namespace Tests.Serialize
{
    public class ResourceManagerTests
    {
        [Fact]
        public void FindsResourcesAndTheDictionaryOfTheResourceAssembly()
        {
            // Without a resource assembly the images come from the assembly of the given type, under the caller's prefix.
            System.Drawing.Bitmap warning = vdResourceManager.GetResourceBitmap(typeof(System.Drawing.Bitmap), "Warning.ico", "", "", false);
            Assert.NotNull(warning);
            Assert.True(warning.Width > 0);
            Assert.NotNull(vdResourceManager.GetResourceCursor(typeof(System.Windows.Forms.Form), "splitterwe.cur", "", "System.Windows.Forms.", true));
            // The same cursor lookup with the last argument false finds nothing.
            Assert.Null(vdResourceManager.GetResourceCursor(typeof(System.Windows.Forms.Form), "splitterwe.cur", "", "System.Windows.Forms.", false));
            Assert.Null(vdResourceManager.GetResourceBytes(typeof(System.Drawing.Bitmap), "NoSuch.bin", "", "", false));

            // A resource assembly brings the texts of the vdres.txt beside it.
            string assemblyFile = typeof(ResourceManagerTests).Assembly.Location;
            string dictionaryFile = Path.Combine(Path.GetDirectoryName(assemblyFile), "vdres.txt");
            // Two entries, one per line; the space around the second equals sign is dropped, so
            // Color reads back as Colour.
            File.WriteAllText(dictionaryFile, "Layer=Layer of drawing\nColor = Colour\n");
            try
            {
                vdResourceManager.ResourceAssemblyName = assemblyFile;
                Assert.Same(typeof(ResourceManagerTests).Assembly, vdResourceManager.ResourceAssembly);
                Assert.Equal("Layer of drawing", GlobalizedDictionary.Dictionary["Layer"]);
                Assert.Equal("Colour", GlobalizedDictionary.Dictionary["Color"]);
                // A key absent from the file comes back unchanged as its own text.
                Assert.Equal("Width", GlobalizedDictionary.Dictionary["Width"]);
            }
            finally
            {
                File.Delete(dictionaryFile);
                vdResourceManager.ResourceAssemblyName = "";
            }
            Assert.Null(vdResourceManager.ResourceAssembly);
            Assert.Equal("Layer", GlobalizedDictionary.Dictionary["Layer"]);
        }
    }
}
