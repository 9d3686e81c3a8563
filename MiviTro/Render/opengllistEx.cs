/*
 * Subclasses opengllist with the same render-taking constructor, then validates lists straight
 * after construction.
 */
using MiviTro.Geometry;
using MiviTro.Professional;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

using MiviTro.Serialize;
using MiviTro.Professional.Constants;

namespace MiviTro.Render
{
    public class opengllistEx:opengllist
    {
        public opengllistEx(vdRender OriginalRender)
            : base(OriginalRender)
        {
            // Base construction finishes first, so validation runs on a fully built base.
            ValidateLists();
        }
    }
}
