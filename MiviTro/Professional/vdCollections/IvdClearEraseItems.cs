namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Interface for collections that can clear their erased items.
    /// </summary>
    public interface IvdClearEraseItems
    {
        /// <summary>
        /// Clears all items from the internal erase item tracking buffer.
        /// </summary>
        void ClearEraseItems();
    }
}
