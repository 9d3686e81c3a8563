/*
 * Lets an implementing type expose an IvdObjectCollection through one read-only property.
 */
namespace MiviTro.Professional.vdCollections
{
    public interface IExplodedCollection
    {
        IvdObjectCollection ExplodedCollection { get; }
    }
}
