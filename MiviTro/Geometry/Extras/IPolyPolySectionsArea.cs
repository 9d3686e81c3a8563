using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Geometry.Extras
{
    /// <summary>
    /// This interface describes a PolyPolySectionsArea component.  
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("4F097B3D-328C-4e13-AAE7-686096318E03")]
    public interface IPolyPolySectionsArea
    {
        #region Public Properties
        /// <summary>
        /// Will be used as the path on which we will set the form sections.
        /// </summary>
        gPoints ExistingPathPoints { get;set; }
        /// <summary>
        /// Forms sections will be created on the ExistingPathPoints path.
        /// </summary>
        gPoints FormPathPoints { get;set; }
        /// <summary>
        /// This Points will be added to the section polygons.
        /// </summary>
        gPoints AdditionalSectionPathPoints { get;set;}
        /// <summary>
        /// Starting section on a x coordinate from the begining of the path, it has no effect
        /// in case Existing and forms paths are different. In this case you should change the
        /// path that you "cut off" or add points to it.
        /// </summary>
        double StartXSection { get;set; }
        /// <summary>
        /// End section on a x coordinate from the begining of the path, it has no effect
        /// in case Existing and forms paths are different. In this case you should change the
        /// path that you "cut off" or add points to it.
        /// </summary>
        double EndXSection { get;set; }
        /// <summary>
        /// Starting section on a y coordinate from the begining of the path, it has no effect
        /// in case Existing and forms paths are different. In this case you should change the
        /// path that you "cut off" or add points to it. 
        /// </summary>
        double StartYSection { get;set; }
        /// <summary>
        /// End section on a y coordinate from the begining of the path, it has no effect
        /// in case Existing and forms paths are different. In this case you should change the
        /// path that you "cut off" or add points to it.
        /// </summary>
        double EndYSection { get;set; }
        /// <summary>
        /// Returns/Sets the creation type of the polypolysection component. 
        /// </summary>
        PolyPolySectionsArea.SectionFlag SupportedSections { get;set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns the newly created gPoints that define each section 
        /// </summary>
        /// <param name="result">Holds the gPoints</param>
        void GetSections(out gPoints[] result);
        #endregion
    }

}
