using System;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using System.Runtime.InteropServices ;
namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Provides members for defining the operation for the VBoolean function.
    /// </summary>
    [ComVisible(true),
    Guid("16654E80-E033-4e79-A3E5-BE47670CE7F1")]
    public enum BooleanOperation
    {
       /// <summary>
       /// Solid Union operation, the two faces are merged to generate a new face.
       /// </summary>
        Union=0,

        /// <summary>
        /// The second face is substracted from the first.
        /// </summary>
        Substraction,

        /// <summary>
        /// Only common parts of the two faces are preserved to create a new 
        /// vdFace.
        /// </summary>
        Intersection,

        /// <summary>
        /// Similar to Substraction  but vice versa .
        /// </summary>
        ReverseSubsctraction,

        /// <summary>
        /// Second vdFace clips the first vdFace.
        /// Every face from the first vdFace, that is inside the second , is preserved.
        /// </summary>
        Clip,
        /// <summary>
        /// Union is 0 and the rest count up implicitly, so Merge is 5. Inserting a member above it
        /// renumbers Merge and every value stored or passed as an int.
        /// </summary>
        Merge,
    }
}
