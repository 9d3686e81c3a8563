using System.Runtime.InteropServices;
using System.Collections;
using MiviTro.Geometry;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines the image collection
    /// </summary>
    [ComVisibleAttribute(true), Guid("4EE72E3F-1AD0-4648-A10C-CF813713BE7B")]
    public interface IvdMappedImages : IvdBaseObject,
                                       IBaseObject,
                                       IEnumerable
    {
        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        void AddItem(vdMappedImage item);

        /// <summary>
        /// Gets the number of <see cref="vdMappedImage"/> stored in the collection.
        /// </summary>
        /// <value>The number of <see cref="vdMappedImage"/> stored in the collection.</value>
        int Count { get; }

        /// <summary>
        /// Returns the vdMappedImage object at the specified index.
        /// </summary>
        vdMappedImage this[int index] { get; }

        /// <summary>
        /// Copies the specified from.
        /// </summary>
        /// <param name="from">The from.</param>
        void CopyFrom(vdMappedImages from);

        /// <summary>
        /// Transforms all <see cref="vdMappedImage"/>s by the specified matrix.
        /// </summary>
        /// <param name="mat">matrix</param>
        void Transformby(Matrix mat);

        /// <summary>
        /// Removes all items.
        /// </summary>
        void RemoveAll();
    }
}
