using System;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// The base of the drawing figures. Holds only what its callers use so far.
    /// </summary>
    public class vdFigure
    {
        /// <summary>
        /// Flags that the render global properties hold for figures
        /// (<see cref="MiviTro.Render.vdRenderGlobalProperties.globalParallelFor"/>).
        /// </summary>
        [Flags]
        public enum vdFigureSerializeFlags
        {
            /// <summary>
            /// Loops over the items of a figure (for example the triangles of a solid) may run in parallel.
            /// </summary>
            UseParallelFor = 1
        }
    }
}
