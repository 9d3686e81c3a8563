/*
 * Defines a contract for drawing entities with section clips and lights, and for tracking added,
 * erased or modified figures.
 */
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Render
{
    public interface IvdRenderFigureDraw
    {
        /// <summary>
        /// Status goes by reference, letting the implementation update it.
        /// </summary>
        bool PureDrawEntities(vdEntities entities, vdSectionClips sections, vdLights lights, bool FireMeterProgress, int breakdrawtime, ref vdRender.DrawStatus status);
        void FigureErased(vdFigure fig);
        void FigureAdded(vdFigure fig);
        void FigureModified(vdFigure fig);

        bool IsAllListCreated { get;}
        bool Isvalid { get;}
    }
}
