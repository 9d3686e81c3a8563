/*
 * Handlers raised around adding an item. Only the first one can set cancel through its ref
 * parameter.
 */
namespace MiviTro.Professional.vdCollections
{
    public delegate void AddItemEventHandler(object sender, object item, ref bool cancel);
	public delegate void AfterAddItemEventHandler(object sender, object item);
}
