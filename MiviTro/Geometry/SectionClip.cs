using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Professional.Constants;
using MiviTro.Render;
using MiviTro.Serialize;


namespace MiviTro.Geometry
{
    /// <summary>
    /// The enum is marked Flags, but CompletelyVisible is 0, so HasFlag(CompletelyVisible) is true
    /// for every value; compare with == instead. InVisible (1) and PartialVisible (2) are separate
    /// bits, so both together read as 3.
    /// </summary>
    [Flags,ComVisible(true)]
    public enum ClipTestFlag
    {
        CompletelyVisible=0,
        InVisible=1,
        PartialVisible=2,
        // the names vdSectionClips uses: part of the points cut away, all of them cut away
        InteriorClip=PartialVisible,
        ExteriorClip=InVisible,
    }

    /// <summary>
    /// Provides an interface for each section clip object.
    /// </summary>
    [ComVisible(true),
    Guid("866769FD-AA35-407b-B55C-A8A7C042DC9A")]
    public interface ISectionClip
    {
        /// <summary>
        /// Gets the cut contour of the section clip object.
        /// </summary>
        gPoint   OriginPoint { get;}

        /// <summary>
        /// Gets the normal-to-cutting-plane direction 
        /// of the cutting contour of the section clip object.
        /// </summary>
        Vector Direction { get;}

        /// <summary>
        /// Determines whether the current section clip object is enabled.
        /// </summary>
        bool   Enable{get;set;}

        /// <summary>
        /// Gets the object CS to section plane CS transformation matrix.
        /// </summary>
        Matrix Object2SectionMatrix {get;}

        /// <summary>
        /// Tests whether a given gPoint is visible with respect to the section clip object.
        /// </summary>
        bool   IsSectionVisible(gPoint pt);

        /// <summary>
        /// Gets the unique Id of the section.
        /// </summary>
        int    Id {get;}

        /// <summary>
        /// Determines if dark lines are drawn to the Session clip boundary.
        /// </summary>
        bool   DrawSectionLines {get;}

        /// <summary>
        /// The clipped endpoints come back through npt1 and npt2. Because they are ref parameters,
        /// both variables must be assigned before the call.
        /// </summary>
        bool ClipLine(gPoint p1,gPoint p2,ref gPoint npt1,ref gPoint npt2);
        
    }

    /// <summary>
    /// Provides an interface for a collection of section clip objects.
    /// </summary>
    [ComVisible(true),
    Guid("6F836701-E2DE-4644-8464-539356F46454")]
    public interface ISectionClips:IEnumerable
    {
        /// <summary>
        /// Returns the number of items of this collection.
        /// </summary>
        int    Count {get;}

        /// <summary>
        /// Gets a section clip object by its zero based index.
        /// </summary>
        ISectionClip GetItem(int index);
        /// <summary>
        /// Gets item,.
        /// </summary>
        ISectionClip GetItemAtIndex(int index);

        /// <summary>
        /// Searches for a spesific section clip object in this collection.
        /// </summary>
        bool       FindItem(ISectionClip item);

        /// <summary>
        /// Gets a section clip object by its unique Id.
        /// </summary>
        ISectionClip FindFromId(int Id);

        /// <summary>
        /// Tests whether a specific gPoint with respect to this collection of section clip objects.
        /// </summary>
        bool   IsSectionVisible(gPoint pt);

        /// <summary>
        /// Collects all cover faces for this collection of section clip .
        /// </summary>
        /// <param name="render">A valid vdRender object derived from vdRender.</param>
        /// <param name="vdContext">Rendering context in OpenGL.</param>
        /// <param name="listItem">Corresponding list item.</param>
        void CreateSectionCoverFacesList(vdRender render,IntPtr vdContext,IRenderListItem listItem);

        /// <summary>
        /// Tests whether the given set of gPoints is visible with respect to this collection of section clip objects.
        /// </summary>
        ClipTestFlag CLipPoints(gPoints pts);
        
        /// <summary>
        /// Generic types such as vdArray&lt;gPoints&gt; cannot be exposed to COM. This overload is
        /// therefore hidden, and COM clients see only the gPoints version.
        /// </summary>
        [ComVisible(false)]
        ClipTestFlag CLipPoints(vdArray<gPoints> pts); 
        
        /// <summary>
        /// Same signature as ISectionClip.ClipLine. As there, npt1 and npt2 are ref and must be
        /// assigned before the call.
        /// </summary>
        bool ClipLine(gPoint p1,gPoint p2,ref gPoint npt1,ref gPoint npt2);

        /// <summary>
        /// this property is for internal use only
        /// </summary>
        int NumofValid { get;}
    }

}
