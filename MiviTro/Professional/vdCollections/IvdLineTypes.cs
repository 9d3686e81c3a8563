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
    [Guid("07181489-E14C-4FB1-AEB1-F22043A66AFA")]
    public interface IvdLineTypes : IvdBaseObject,IBaseObject,IEnumerable
    {
        /// <summary>
        /// Creates vdLineType with the given name and adds into the collection.
        /// </summary>
        vdLineType Add(string Name);
        void AddItem(vdLineType value);
        /// <summary>
        /// Returns the ByBlock linetype.
        /// </summary>
        vdLineType ByBlock{get;}
        /// <summary>
        /// Returns the ByLayer linetype.
        /// </summary>
        vdLineType ByLayer{get;}
        void ChangeOrder(vdLineType Object, bool ToBack);
        bool swap(vdLineType Object1, vdLineType Object2);
        int Count{get;}
        /// <summary>
        /// DPIDash, DPIDashDot, DPIDashDotDot and DPIDot are fixed linetypes exposed in the same
        /// way as Solid and Invisible.
        /// </summary>
        vdLineType DPIDash { get; }
        vdLineType DPIDashDot { get; }
        vdLineType DPIDashDotDot { get; }
        vdLineType DPIDot { get; }
        /// <summary>
        /// EnsureDefaults and InitDefaults are separate entry points. Only InitDefaults takes the
        /// owning document.
        /// </summary>
        void EnsureDefaults();
        bool FindItem(vdLineType item);
        /// <summary>
        /// Find an object which has the same 
        /// name with the given string in its colection. 
        /// Comparison does not case sensitive.
        /// </summary>
        vdLineType FindName(string Name);
        /// <summary>
        /// That method is used for initialize the list with the defaults.
        /// </summary>
        /// <param name="document"></param>
        void InitDefaults(vdDocument document);
        void InsertAt(int Index, vdLineType Object);
        /// <summary>
        /// Returns the Invisible linetype.
        /// </summary>
        vdLineType Invisible { get; }
        /// <summary>
        /// Returns a count of items, matching the Purge description in the text style collection.
        /// </summary>
        int Purge();
        /// <summary>
        /// Deletes all items form the collection.
        /// </summary>
        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdLineType Object);
        vdLineType Solid { get; }
        vdLineType this[int index]{get;}
        /// <summary>
        /// Declared on the linetype collection even though it names text styles.
        /// </summary>
        void UpdateTextStyles();
        string getUniqueTableName(string prefix);
        /// <summary>
        /// Takes the vdPrimary base type, so any primary can be passed to this check.
        /// </summary>
        bool  IsDefault(vdPrimary obj);
        /// <summary>
        /// redefineIfExist decides what happens when a loaded name is already in the collection.
        /// </summary>
        bool  Load(string Filename, bool redefineIfExist);
        /// <summary>
        /// This is the Stream overload of Load, with the same redefineIfExist rule.
        /// </summary>
        bool  Load(System.IO.Stream  stream, bool redefineIfExist);
        vdLineType Last { get; }

    }
}
