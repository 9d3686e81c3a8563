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
    /// Holds the blocks of one document, at most one per name and one per Id. The empty block
    /// VDDIM_NONE and the arrow block VDDIM_DEFAULT are created on demand for dimensions.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("1F3A5C7E-2B4D-4E6F-8A1C-3D5E7F9B1C24"),   Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter)), GlobalizedCategory("Collections")]
    public class vdBlocks : vdPrimaryTable<vdBlock>
    {
        private vdBlock mDimNone;
        private vdBlock mDimDefault;
        #region "ctor Methods"
        public vdBlocks()
            : base()
        {
        }
        #endregion
        protected override string NameOf(vdBlock item) { return item.Name; }
        protected override void SetName(vdBlock item, string name) { item.Name = name; }
        protected override bool IsVisibleOnForms(vdBlock item) { return item.VisibleOnForms; }

        #region "internal'Methods to Initialize Collection of vdBlocks"
        /// <summary>
        /// <para>This vdBlock is the default vdBlock , used by entities on creation time.</para> 
        /// </summary>
        [vdOleHide()]
        public vdBlock VDDIM_NONE
        {
            get
            {
                // Reading VDDIM_NONE can add a block to the collection, or undelete one, as a side
                // effect.
                EnsureDefault(ref mDimNone, "VDDIM_NONE");
                return mDimNone;
            }
        }
        /// <summary>The closed arrow block dimensions and leaders draw when their dimension style has no arrow block.</summary>
        [vdOleHide()]
        public vdBlock VDDIM_DEFAULT
        {
            get
            {
                EnsureDefault(ref mDimDefault, "VDDIM_DEFAULT");
                return mDimDefault;
            }
        }

        [vdOleHide()]
        public bool IsDefault(vdPrimary obj)
        {
            // Compares against the cached field without ensuring it first, so the result is false
            // for everything until VDDIM_NONE, VDDIM_DEFAULT or EnsureDefaults has run once.
            return obj == mDimNone || obj == mDimDefault;
        }

        //the arrow of VDDIM_DEFAULT is drawn in the new block before it is added;
        protected override void InitDefault(vdBlock item, string name)
        {
            if (name != "VDDIM_DEFAULT")
                return;
            vdFigures.vdPolyline arrow = new vdFigures.vdPolyline();
            arrow.SetUnRegisterDocument(Document);
            arrow.setDocumentDefaults();
            arrow.PenColor = new vdColor(vdColor.ColorType.ByBlock);
            arrow.Flag = Constants.VdConstPlineFlag.PlFlagCLOSE;
            arrow.VertexList.Add(new Geometry.gPoint(0.0, 0.0));
            arrow.VertexList.Add(new Geometry.gPoint(-1.0, 1.0 / 6.0));
            arrow.VertexList.Add(new Geometry.gPoint(-1.0, -1.0 / 6.0));
            item.Entities.AddItem(arrow);
        }
        #endregion

        #region "vdComponent Methods"
        ///<summary>
        ///<para>Ensures that this collection is valid, by reassigning the _default if needed.</para>
        ///</summary>
        [vdOleHide()]
        public override void EnsureDefaults()
        {
            EnsureDefault(ref mDimNone, "VDDIM_NONE");
            EnsureDefault(ref mDimDefault, "VDDIM_DEFAULT");
        }//public   void EnssureDefaults()
        #endregion

        /// <summary>Deletes the items nothing in the document uses and returns how many were deleted.</summary>
        public int Purge()
        {
            return PurgeUnused(vdTableDependeciesArgs.TableTypes.Blocks, a => a.Blocks);
        }
            /// <summary>A block named name holding copies of the model figures of document (its tables merged into this document); an existing block of that name is returned unless flag is CreateNew, which fills it anew (as a bound external reference); an empty name gives a block of no table (a preview).</summary>
        public vdBlock AddFromDocument(string name, vdDocument document, vdDocument.MergeTablesFlags flag)
        {
            if (document == null || Document == null) return null;
            vdBlock blk = FindName(name);
            if (blk != null && flag != vdDocument.MergeTablesFlags.CreateNew) return blk;
            if (blk != null) blk.Entities.RemoveAll();
            else blk = string.IsNullOrEmpty(name) ? new vdBlock(Document) : new vdBlock(Document, name);
            blk.InsUnits = document.InsUnits;
            blk.Origin = new MiviTro.Geometry.gPoint(document.BasePoint);
            foreach (vdPrimaries.vdFigure fig in document.Model.Entities)
            {
                if (fig.Deleted) continue;
                vdPrimaries.vdFigure copy = fig.Clone(Document) as vdPrimaries.vdFigure;
                if (copy != null) blk.Entities.AddItem(copy);
            }
            if (!string.IsNullOrEmpty(name)) AddItem(blk);
            blk.Update();
            return blk;
        }
        public vdBlock AddFromDocument(string name, vdDocument document, bool createNew)
        {
            return AddFromDocument(name, document, createNew ? vdDocument.MergeTablesFlags.CreateNew : (vdDocument.MergeTablesFlags)0);
        }
};
}
