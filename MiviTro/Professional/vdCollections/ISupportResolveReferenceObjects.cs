/*
 * Implemented by objects that relink references from a source figure and respond when added to a
 * selection set.
 */
namespace MiviTro.Professional.vdCollections
{
    public interface ISupportResolveReferenceObjects
    {
        void ResolveReferences(MiviTro.Professional.vdPrimaries.vdFigure sourcefigure, ResolveReferenceObjects referenceObjects);
        void OnAddToSameSelection(vdSelection selset);
    }
}
