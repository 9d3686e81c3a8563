// A stand-in for the vdgrAPI library (the native drawing API the document touches at start-up so
// that it is loaded), which cannot be had here. Only its Dump.StartUp switch is named.
namespace vdgrAPI
{
    public static class Dump
    {
        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public static bool StartUp { get { return true; } set { } }
    }
}
