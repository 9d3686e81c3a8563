/*
 * Declares a COM-visible, enumerable contract for an untyped object list with indexed get and set,
 * bulk append and capacity reservation.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdCollections
{
    [ComVisible(true)]
    [Guid("0707D520-EC6B-42CE-A2E7-2B03E996F671")]
   public interface IvdObjectArray : IEnumerable
    {
       void AddItem(object value);
       void AddRange(vdObjectArray c, bool cloneItems = false);
       int Count { get; }
       void RemoveAll();
       object this[int index] { get; set; }
       string ToString();
       void EnsureCapacity(int capacity);
    }
}
