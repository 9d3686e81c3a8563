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
    Guid("784A65DC-901B-4B5B-9AF6-4C51272E2CD6")]
    public interface IvdSectionClips : IvdBaseObject,IBaseObject,IEnumerable
    {
        // Methods
        /// <summary>
        /// Creates a SectionClip object and adds into the collection.
        /// </summary>
        vdSectionClip Add(string Name);
        void AddItem(vdSectionClip value);
        void ChangeOrder(vdSectionClip Object, bool ToBack);
        bool swap(vdSectionClip Object1, vdSectionClip Object2);
        /// <summary>
        /// the number of section clips in the list
        /// </summary>
        int Count { get; }
        bool FindItem(vdSectionClip item);
        /// <summary>
        /// Find an object which has the same 
        /// name with the given string in its colection. 
        /// Comparison does not case sensitive.
        /// </summary>
        vdSectionClip FindName(string Name);
        void InsertAt(int Index, vdSectionClip Object);
        /// <summary>
        /// Deletes all items form the collection.
        /// </summary>
        void RemoveAll();
        void RemoveAt(int Index);
        bool RemoveItem(vdSectionClip Object);        
        vdSectionClip this[int index]{get;}
        /// <summary>
        /// pt is given in object coordinates, and object2World maps it into world space before the
        /// clips are tested.
        /// </summary>
        bool IsSectionVisible(gPoint pt, Matrix object2World );
        /// <summary>
        /// This is the gPoints form of the single-point test, using the same object2World
        /// transform.
        /// </summary>
        bool IsSectionVisible(gPoints pts, Matrix object2World );
        vdSectionClip Last { get; }
        /// <summary>
        /// prefix is the start of the generated name.
        /// </summary>
        string getUniqueTableName(string prefix);

        /// <summary>
        /// npt1 and npt2 are passed by ref so the method can return the clipped end points. The
        /// bool reports the outcome of the clip.
        /// </summary>
        bool  ClipLine(gPoint p1, gPoint p2, ref gPoint npt1, ref gPoint npt2 );
    }
}
