using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a COM-visible contract. Unlike most of the tables, it has no InsertAt, RemoveAt,
    /// ChangeOrder or swap.
    /// </summary>
    [ComVisible(true),
    Guid("7EDE0AC4-01DB-43f6-9DD1-F848F30738A5")]
    public interface IvdNamedUCSs : IvdBaseObject, IBaseObject, IEnumerable
    {
        /// <summary>
        /// Adds the given ucs to the collection.
        /// </summary>

        void AddItem(vdNamedUCS value);
        /// <summary>
        /// Creates new named ucs with theat name and adds to the collection.
        /// </summary>

        vdNamedUCS Add(string Name);
        /// <summary>
        /// Returns the ucs with the given name
        /// </summary>
        vdNamedUCS FindName(string name);
        /// <summary>
        /// True, if the given ucs found in the collection.
        /// </summary>

        bool FindItem(vdNamedUCS item);
        /// <summary>
        /// Deletes all items form the collection.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// Deletes the given ucs from the collection.
        /// </summary>
        bool RemoveItem(vdNamedUCS Object);

        /// <summary>
        /// Last is the most recent addition, as the other collections describe it.
        /// </summary>
        vdNamedUCS Last { get; }
        int Count { get; }

        /// <summary>
        /// The indexer is read-only. Change contents through AddItem, Add and the Remove methods.
        /// </summary>
        vdNamedUCS this[int index] { get; }

    }
}
