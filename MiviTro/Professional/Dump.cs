using MiviTro.Generics;
using MiviTro.Render;

namespace MiviTro.Professional
{
    /// <summary>
    /// Helper Class to save API dump information.
    /// </summary>
    public static class Dump
    {
        /// <summary>
        /// Gets whether API dump information is enabled. It always returns true; setting it has no effect.
        /// </summary>
        public static bool StartUp
        {
            get { return true; }
            // The assigned value is discarded, and the getter stays true whatever is set.
            set
            {
            }
        }
    }
}
