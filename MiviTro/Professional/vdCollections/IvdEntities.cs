using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Specifies a collection of figures.
    /// </summary>
    [Guid("5A8E2C41-7B3D-4F96-A0C5-9D1E6B2F7A38"), ComVisible(true)]
    public interface IvdEntities : IvdBaseObject, IBaseObject, IEnumerable
    {
        int Count { get; }
        vdFigure this[int index] { get; }
        void AddItem(vdFigure value);
        bool FindItem(vdFigure item);
        bool RemoveItem(vdFigure Object);
        void RemoveAll();
    }
}
