using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// The Guid fixes this interface's identity for COM clients. Members are exposed in declaration
    /// order, so reordering, inserting or changing a signature here breaks clients built against
    /// the old layout.
    /// </summary>
    [ComVisible(true)]
    [Guid("91A4E2D7-6A41-4643-A857-A19B438D38DA")]
    public interface IvdLights : IvdBaseObject, IBaseObject, IEnumerable
    {
        // Methods
        /// <summary>
        /// Creates Light objects and adds into the collection.
        /// </summary>
        vdLight Add(string Name);
        /// <summary>
        /// Adds an existing light. Add(string) is the overload that creates the light from a name.
        /// </summary>
        void AddItem(vdLight value);
        /// <summary>
        /// ToBack picks the direction of the move inside the collection's order.
        /// </summary>
        void ChangeOrder(vdLight Object, bool ToBack);
        /// <summary>
        /// Returns a bool so callers can tell whether the exchange of the two lights took place.
        /// </summary>
        bool swap(vdLight Object1, vdLight Object2);
        int Count{get;}
        vdLight Default { get; }
        /// <summary>
        /// Tests for the given instance, while FindName looks an item up by its name.
        /// </summary>
        bool FindItem(vdLight item);
        /// <summary>
        /// Find an object which has the same 
        /// name with the given string in its colection. 
        /// Comparison does not case sensitive.
        /// </summary>
        vdLight FindName(string Name);

        /// <summary>
        /// That method is used for initialize the list with the defaults.
        /// </summary>
        /// <param name="document"></param>
        void InitDefaults(vdDocument document);
        /// <summary>
        /// Index is a position in the same order that the indexer reads.
        /// </summary>
        void InsertAt(int Index, vdLight Object);
        /// <summary>
        /// Deletes all items form the collection.
        /// </summary>
        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdLight Object);


        // Properties
        vdLight this[int index]{get;}
        /// <summary>
        /// the last addition in the list
        /// </summary>
        vdLight Last { get; }

    }
}
