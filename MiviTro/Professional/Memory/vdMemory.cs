using System;
namespace MiviTro.Professional.Memory
{
    ///<summary>
    ///MiviTro.Professional.Memory class is a static class containing utilities and methods for memory garbage collect.
    ///</summary>
    public static class vdMemory
    {
        /// <summary>
        /// Forces a garbage collection and waits for the pending finalizers.
        /// </summary>
        public static void Collect()
        {
            GC.Collect();
            // Blocks until finalizers queued by the collection have run. Objects they release are
            // reclaimed only by a later collection.
            GC.WaitForPendingFinalizers();
        }
    }
}
