using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;



namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a COM-visible contract, so member order and signatures must stay as published.
    /// </summary>
    [ComVisible(true),
    Guid("BBC28B9C-A3F8-497A-AA70-B3FC3D37173C")]
    public interface IvdXProperties : IvdBaseObject,IBaseObject,IEnumerable
    {
        vdXProperty Add(string Name);
        void AddItem(vdXProperty value);
        void ChangeOrder(vdXProperty Object, bool ToBack);
        bool swap(vdXProperty Object1, vdXProperty Object2);
        /// <summary>
        /// the number of pairs in the list
        /// </summary>
        int Count { get; }
        bool FindItem(vdXProperty item);
        vdXProperty FindName(string Name);
        /// <summary>
        /// Returns a new vdXProperties collection built from the items matched by Name.
        /// </summary>
        vdXProperties GetFilterData(string Name);
        void InsertAt(int Index, vdXProperty Object);
        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdXProperty Object);
        vdXProperty this[int index]{get;}
        /// <summary>
        /// that function overloaded tansformation matrix in order to transform the data that are stored into vdXPrpoperties object. 
        /// </summary>
        /// <param name="mat">Transformation Matrix</param>
        void Transformby(Matrix mat);
        /// <summary>
        /// Returns only the names of the properties, as a StringArray.
        /// </summary>
        StringArray GetNames();
        string getUniqueTableName(string prefix);
        vdXProperty Last { get; }
        /// <summary>
        /// Returns a vdXProperties collection whose items are sorted.
        /// </summary>
        vdXProperties GetSortedXproperties();

        //Marhsaling struct has been added. Otherwise double.NaN due to com marshaling would not be passed with correct values.
        void Add(string Name, [MarshalAs(UnmanagedType.Struct)] object value);
    }
}
