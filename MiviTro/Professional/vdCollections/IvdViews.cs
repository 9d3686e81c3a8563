using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;


namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a COM-visible contract. It has no positional edits or reordering.
    /// </summary>
    [ComVisible(true)]
    [Guid("A1F68979-001B-42a5-9CD7-956519810B01")]
    public interface IvdViews : IvdBaseObject,IBaseObject,IEnumerable
    {
        /// <summary>
        /// Adds an existing view. Add(string) is the overload that creates one from a name.
        /// </summary>
        void AddItem(vdView value);

        /// <summary>
        /// Creates a new view with the name and adds into the collection.
        /// </summary>

        vdView Add(string Name);

        /// <summary>
        /// Retruns a vdView object with the given name in the collection
        /// </summary>
        vdView FindName(string name);
        bool FindItem(vdView item);
        void RemoveAll();
        bool RemoveItem(vdView Object);

        vdView Last { get; }
        int Count { get; }
        /// <summary>
        /// The indexer is read-only.
        /// </summary>
        vdView this[int index] { get; }

    }
}
