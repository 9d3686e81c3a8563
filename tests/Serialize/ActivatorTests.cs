/*
 * Tests MiviTro.Serialize.Activator: custom types named together with a dll, lookup of types by
 * short name, and the conversion of text codes in strings. A subclass records each assembly-load
 * callback, so the first test can check which dlls were loaded, which failed, and that each loads
 * once.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace Tests.Serialize
{
    public class ActivatorTests
    {
        /// <summary>
        /// Keeps one entry per OnAddAssemplyForType call, so the test can see the loads in the
        /// order they happened.
        /// </summary>
        class RecordingActivator : MiviTro.Serialize.Activator
        {
            public List<string> Added = new List<string>();
            protected override void OnAddAssemplyForType(string TypeFullName, Assembly asm, string dllName, string dllPathName, ref bool cancelAdd)
            {
                // A null assembly is recorded as a failed load.
                Added.Add(TypeFullName + (asm == null ? " failed" : " loaded"));
            }
        }

        [Fact]
        public void CustomTypesLoadTheirDllOnceWhenNamed()
        {
            // the dll is found beside the library
            MiviTro.Serialize.Activator.LoadCustomAssemblyTypes("ICSharpCode.SharpZipLib.Zip.ZipFile", "ICSharpCode.SharpZipLib.dll");
            // A dll that cannot be found; its type later resolves to null.
            MiviTro.Serialize.Activator.LoadCustomAssemblyTypes("No.Such.Thing", "NoSuchThing.dll");
            RecordingActivator activator = new RecordingActivator();

            Assert.Equal(typeof(ICSharpCode.SharpZipLib.Zip.ZipFile), activator.GeTypeFromString("ZipFile"));
            // Asked twice, yet Added ends with a single "loaded" entry for this type, so the
            // second lookup does not load the dll again.
            Assert.Equal(typeof(ICSharpCode.SharpZipLib.Zip.ZipFile), activator.GeTypeFromString("ZipFile"));
            Assert.Null(activator.GeTypeFromString("Thing"));
            Assert.Null(activator.CreateInstance("Thing"));
            Assert.Equal(new[] { "ICSharpCode.SharpZipLib.Zip.ZipFile loaded", "No.Such.Thing failed" }, activator.Added);
        }

        [Fact]
        public void TypesAreKnownByTheShortNamesTheFilesUse()
        {
            MiviTro.Serialize.Activator activator = new MiviTro.Serialize.Activator();
            activator.AddAssemplyTypes(typeof(MiviTro.Geometry.gPoint).Assembly, "MiviTro");
            // the sample program asks by the name of a property's type
            Assert.True(activator.ContainsType("gPoint"));
            // Only the short name is registered; the full name is not found.
            Assert.False(activator.ContainsType("MiviTro.Geometry.gPoint"));
            Assert.False(activator.ContainsType("NoSuchType"));
        }

        [Fact]
        public void DrawingTextCodesBecomeTheirCharacters()
        {
            // \U+XXXX is a unicode character, \M+nXXXX the two bytes of a double-byte code page (1: Japanese);
            // a code that is not complete stays as it is
            Assert.Equal("caf\u00e9 \u3000x \\U+12", MiviTro.Serialize.Activator.ConvertString("caf\\U+00E9 \\M+18140x \\U+12"));
        }
    }
}
