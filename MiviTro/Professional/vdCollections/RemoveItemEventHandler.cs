/*
 * Delegate type whose handlers receive the sender and one untyped item object.
 */
namespace MiviTro.Professional.vdCollections
{
    public delegate void RemoveItemEventHandler(object sender,object item);
}
