/*
 * Delegate type whose handlers receive only the sender and return nothing.
 */
namespace MiviTro.Professional.vdCollections
{
    public delegate void RemoveAllItemsEventHandler(object sender);
}
