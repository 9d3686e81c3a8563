using System.Reflection;
using vdVersionInfo;


// GENERAL INFORMATION ABOUT THIS ASSEMBLY
// General Information about an assembly is (still) controlled through a set of attributes.
// Change the values in the attributes to change the information associated with the assembly.
[assembly: AssemblyDescription("Contains the library classes for solid modeling manipulation of MiviTro Professional 5 and MiviTro Professional 6")]
[assembly: AssemblyCompany("MiviTro Solutions")]
[assembly: AssemblyProduct("MiviTro Developer Essentials package for Solid Modeling")]
[assembly: AssemblyCopyright("c MiviTro Solutions")]
[assembly: AssemblyFileVersion(Constants.Standard)]
[assembly: AssemblyVersion(Constants.Standard)]
#if SIGN
[assembly: AssemblyKeyFile(@"..\mivitro.snk")]
#endif
[assembly: AssemblyTitle("MiviTro Professional v.6 Solid Model Library, versions:" + Constants.Standard)]
