using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Represents a collection of TransformedFigure objects.
    /// </summary>
    [ComVisible(true)]
    [Guid("4E4C2EA6-4720-4988-A6FA-E0A33BD13B26")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterfaceAttribute(typeof(ITransformedFigureArray))]
    public class TransformedFigureArray : IEnumerable, ITransformedFigureArray
    {
        /// <summary>
        /// Item order follows insertion order, which SelectedObject fills from its figure stack.
        /// </summary>
        private Generics.vdArray<TransformedFigure> mItems = new Generics.vdArray<TransformedFigure>();
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TransformedFigureArray()
        {
        }
        /// <summary>
        /// Internal, so callers can only read the array. It is filled while a SelectedObject is
        /// built.
        /// </summary>
        internal void Add(TransformedFigure item)
        {
            mItems.AddItem(item);
        }
        /// <summary>
        /// Gets the number of elements contained in the array.
        /// </summary>
        public int Count
        {
            get
            {
                return mItems.Count;
            }
        }
        /// <summary>
        /// Gets the element at specified index.
        /// </summary>
        public TransformedFigure this[int index]
        {
            get
            {
                return mItems[index];
            }
        }
        /// <summary>
        /// Returns an enumerator interface to enumerate this array. 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }
}
