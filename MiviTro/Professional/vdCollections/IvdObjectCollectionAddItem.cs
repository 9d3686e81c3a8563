namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Interface for collection that support adding generic objects
    /// </summary>
    public interface IvdObjectCollectionAddItem
    {
        /// <summary>
        /// Adds an item typed as plain object, so any type check on the added value belongs to the
        /// implementing collection.
        /// </summary>
        void AddItem(object value);
    }
}
