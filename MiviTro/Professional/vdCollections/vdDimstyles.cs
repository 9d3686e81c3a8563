namespace MiviTro.Professional.vdCollections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using MiviTro.Generics;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Serialize;

    /// <summary>
    /// Holds the dimension styles of one document, at most one per name and one per Id. The style named
    /// "Standard" is created on demand as the default.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("4A9D2C63-5E1B-4F7A-B8C2-9D0E1F2A3B42"),  ComDefaultInterface(typeof(IvdDimstyles)) , Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), GlobalizedCategory("Collections")]
    public class vdDimstyles : vdPrimaryTable<vdDimstyle>, IvdDimstyles
    {
        private vdDimstyle mStandard;
        #region "ctor Methods"
        public vdDimstyles()
            : base()
        {
        }
        #endregion
        protected override string NameOf(vdDimstyle item) { return item.Name; }
        protected override void SetName(vdDimstyle item, string name) { item.Name = name; }
        protected override bool IsVisibleOnForms(vdDimstyle item) { return item.VisibleOnForms; }

        #region "internal'Methods to Initialize Collection of vdDimstyles"
        /// <summary>
        /// <para>This vdDimstyle is the default vdDimstyle , used by entities on creation time.</para> 
        /// </summary>
        [vdOleHide()]
        public vdDimstyle Standard
        {
            get
            {
                // Reading Standard can add a style to the collection, or undelete one, as a side
                // effect.
                EnsureDefault(ref mStandard, "Standard");
                return mStandard;
            }
        }

        [vdOleHide()]
        public bool IsDefault(vdPrimary obj)
        {
            // Compares against the cached field without ensuring it first, so the result is false
            // for everything until Standard or EnsureDefaults has run once.
            return obj == mStandard;
        }
        #endregion

        #region "vdComponent Methods"
        ///<summary>
        ///<para>Ensures that this collection is valid, by reassigning the _default if needed.</para>
        ///</summary>
        [vdOleHide()]
        public override void EnsureDefaults()
        {
            EnsureDefault(ref mStandard, "Standard");
        }//public   void EnssureDefaults()
        #endregion

        /// <summary>Deletes the items nothing in the document uses and returns how many were deleted.</summary>
        public int Purge()
        {
            return PurgeUnused(vdTableDependeciesArgs.TableTypes.DimStyles, a => a.DimStyles);
        }

        /// <summary>Sets the text height of the styles that have none to the height of the document's active text style.</summary>
        public void ModifyDimTextHeight()
        {
            if (Document == null || Document.ActiveTextStyle == null) return;
            foreach (vdDimstyle style in this)
                if (style.TextHeight == 0.0 && Document.ActiveTextStyle.Height != 0.0) style.TextHeight = Document.ActiveTextStyle.Height;
        }
    };
}
