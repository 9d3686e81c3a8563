using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a COM-visible contract, so member order and signatures must stay as published.
    /// </summary>
    [ComVisible(true)]
    [Guid("9418305D-B269-4EBB-800D-360A23BFBF02")]
    public interface IvdTextstyles : IvdBaseObject, IBaseObject, IEnumerable
    {
        /// <summary>
        /// Creates a text style material object with the given name and adds into the collection.
        /// </summary>

        vdTextstyle Add(string Name);
        void AddItem(vdTextstyle value);
        void ChangeOrder(vdTextstyle Object, bool ToBack);
        bool swap(vdTextstyle Object1, vdTextstyle Object2);
        /// <summary>
        /// Returns the number of textstyles in the collection.
        /// </summary>
        int Count { get; }
        /// <summary>
        /// EnsureDefaults and InitDefaults are separate entry points. Only InitDefaults takes the
        /// owning document.
        /// </summary>
        void EnsureDefaults();
        bool FindItem(vdTextstyle item);
        /// <summary>
        /// Find an object which has the same 
        /// name with the given string in its colection. 
        /// Comparison does not case sensitive.
        /// </summary>

        vdTextstyle FindName(string Name);
        /// <summary>
        /// That method is used for initialize the list with the defaults.
        /// </summary>
        /// <param name="document"></param>

        void InitDefaults(vdDocument document);
        void InsertAt(int Index, vdTextstyle Object);
        /// <summary>
        /// Remove unused items from the collection and returns the number of items have been removed.
        /// </summary>

        int Purge();
        /// <summary>
        /// Deletes all items form the collection.
        /// </summary>

        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdTextstyle Object);
        /// <summary>
        /// Standard is the named default text style.
        /// </summary>
        vdTextstyle Standard { get; }

        vdTextstyle this[int index] { get; }

        string getUniqueTableName(string prefix);
        /// <summary>
        /// Takes the vdPrimary base type, so any primary can be passed to this check.
        /// </summary>
        bool IsDefault(vdPrimary obj);

        vdTextstyle Last { get; }
    }
}
