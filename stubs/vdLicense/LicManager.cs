// A stand-in for the licence manager of the components (the licence keys are checked by an outside
// licence server that cannot be had). It always refuses: Validate returns no licence, so the
// components run in evaluation mode as they do without a key.
using System;
using System.Reflection;

namespace MiviTro.Professional
{
    internal static class LicManager
    {
        /// <summary>The licence of type for instance; always null (not licensed).</summary>
        internal static object Validate(Type type, object instance, Assembly callingAssembly)
        {
            return null;
        }
    }
}
