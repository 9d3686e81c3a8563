/*
 * Delegate type with the same sender-only signature as RemoveAllItemsEventHandler.
 */
namespace MiviTro.Professional.vdCollections
{
    public delegate void UserChangedEventHandler(object sender);
}
