/*
 * Declares a COM-visible, enumerable contract for a list of vdCurves with ordering, insertion and
 * removal, plus hatch-validity checks and cloning into a vdPolyCurves.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdCollections
{
    [ComVisible(true),
    Guid("12644E3B-FC5A-463B-82FF-53232CF740D4")]
    public interface IvdPolyCurves : IvdBaseObject,IBaseObject,IEnumerable
    {
        void AddItem(vdCurves value);
        void ChangeOrder(vdCurves Object, bool ToBack);
        /// <summary>
        /// swap returns a bool result, unlike ChangeOrder, which reports nothing to the caller.
        /// </summary>
        bool swap(vdCurves Object1, vdCurves Object2);
        int Count { get; }
        bool FindItem(vdCurves item);
        void InsertAt(int Index, vdCurves Object);
        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdCurves Object);
        vdCurves this[int index]{get;}
        void MakeHatchValid();
        bool IsHatchValid();
        bool IsComplexOperation();
        vdPolyCurves Clone();
    }
}
