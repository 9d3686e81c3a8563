using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace Tests.Serialize
{
    public class ActivatorTests
    {
        class RecordingActivator : MiviTro.Serialize.Activator
        {
            public List<string> Added = new List<string>();
            protected override void OnAddAssemplyForType(string TypeFullName, Assembly asm, string dllName, string dllPathName, ref bool cancelAdd)
            {
                Added.Add(TypeFullName + (asm == null ? " failed" : " loaded"));
            }
        }

        [Fact]
        public void CustomTypesLoadTheirDllOnceWhenNamed()
        {
            // the dll is found beside the library
            MiviTro.Serialize.Activator.LoadCustomAssemblyTypes("ICSharpCode.SharpZipLib.Zip.ZipFile", "ICSharpCode.SharpZipLib.dll");
            MiviTro.Serialize.Activator.LoadCustomAssemblyTypes("No.Such.Thing", "NoSuchThing.dll");
            RecordingActivator activator = new RecordingActivator();

            Assert.Equal(typeof(ICSharpCode.SharpZipLib.Zip.ZipFile), activator.GeTypeFromString("ZipFile"));
            Assert.Equal(typeof(ICSharpCode.SharpZipLib.Zip.ZipFile), activator.GeTypeFromString("ZipFile"));
            Assert.Null(activator.GeTypeFromString("Thing"));
            Assert.Null(activator.CreateInstance("Thing"));
            Assert.Equal(new[] { "ICSharpCode.SharpZipLib.Zip.ZipFile loaded", "No.Such.Thing failed" }, activator.Added);
        }
    }
}
