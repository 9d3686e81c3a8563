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
    /// Holds the text styles of one document, at most one per name and one per Id. The style named
    /// "Standard" is created on demand as the default.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("8C0E3B51-6B4D-4C8E-9D61-3A4F0C1B2E71"),  ComDefaultInterface(typeof(IvdTextstyles)) , Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), GlobalizedCategory("Collections")]
    public class vdTextstyles : vdPrimaryTable<vdTextstyle>, IvdTextstyles
    {
        private vdTextstyle mStandard;
        #region "ctor Methods"
        public vdTextstyles()
            : base()
        {
        }
        #endregion
        protected override string NameOf(vdTextstyle item) { return item.Name; }
        protected override void SetName(vdTextstyle item, string name) { item.Name = name; }
        protected override bool IsVisibleOnForms(vdTextstyle item) { return item.VisibleOnForms; }

        #region "internal'Methods to Initialize Collection of vdTextstyles"
        /// <summary>
        /// <para>This vdTextstyle is the default vdTextstyle , used by entities on creation time.</para> 
        /// </summary>
        [vdOleHide()]
        public vdTextstyle Standard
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
            return PurgeUnused(vdTableDependeciesArgs.TableTypes.TextStyles, a => a.TextStyles);
        }
    };
}
