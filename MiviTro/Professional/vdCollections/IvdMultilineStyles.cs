/*
 * Declares a COM-visible, enumerable contract for a collection of vdMultilineStyle items, with
 * creation by name, lookup, removal, read-only indexing and a Standard style.
 */
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// The Guid fixes the COM interface identity, so changing it breaks COM clients built against
    /// it.
    /// </summary>
    [ComVisible(true),
    Guid("CECFF2A7-8801-41fa-BDA4-296801526336")]
    public interface IvdMultilineStyles : IvdBaseObject,IBaseObject,IEnumerable
    {
        void AddItem(vdMultilineStyle value);
        vdMultilineStyle Add(string Name);
        vdMultilineStyle FindName(string Name);
        bool FindItem(vdMultilineStyle item);
        void RemoveAll();
        bool RemoveItem(vdMultilineStyle Object);
        string getUniqueTableName(string prefix);
        int Count { get;}
        vdMultilineStyle this[int index]{get;}
        vdMultilineStyle Standard { get;}
    }
}
