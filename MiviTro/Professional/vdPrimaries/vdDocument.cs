/*
 * Collects the table items (layers, blocks, dimension styles, line types, text styles, image
 * definitions, hatch patterns, multiline styles) that are reached while objects are traversed, and
 * supplies a property-grid converter for image definitions. A table takes part only when its
 * collection is non-null, so the constructors decide what gets collected: they either allocate
 * empty collections chosen by TableTypes flags, take collections from the caller, or take a
 * document's own tables. During a traversal, AddItem sorts each item into its matching collection
 * and notes whether the break object has appeared, while AddSearchObject records visited objects
 * by Id. The converter resolves a typed name to an image definition through the document found
 * from the descriptor context.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Professional.Components;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Exposed to COM with no generated class interface, so COM clients reach its members only
    /// through IvdTableDependeciesArgs.
    /// </summary>
    [Guid("D8CF2B42-386E-4cb0-933C-84B8A74BC0CD")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IvdTableDependeciesArgs))]
    public class vdTableDependeciesArgs : IvdTableDependeciesArgs, IDisposable
    {
        /// <summary>
        /// Bit flags, one per table, that can be OR-ed together; for example Layers | Blocks is 3,
        /// and All is 255, the sum of all eight single flags.
        /// </summary>
        [ComVisible(true)]
        [Flags]
        public enum TableTypes
        {
            None = 0,
            Layers = 1,
            Blocks = 2,
            DimStyles = 4,
            LineTypes = 8,
            TextStyles = 16,
            ImageDefs = 32,
            HatchPatterns = 64,
            MultiLineStyles = 128,
            All = 255,

        }

        /// <summary>
        /// Objects already visited in this traversal, keyed by Id, so two objects that share an Id
        /// count as the same one.
        /// </summary>
        System.Collections.Generic.Dictionary<int, BaseObject> msearchedobjects = new System.Collections.Generic.Dictionary<int, BaseObject>();

        /// <summary>
        /// Returns true when the object is recorded for the first time and false when its Id was
        /// already recorded, which lets a caller tell that it has reached an object before.
        /// </summary>
        internal bool AddSearchObject(BaseObject bobj)
        {
            // A null object is reported as new but is never stored.
            if ((object)bobj == null) return true;
            bool alreadyExists = msearchedobjects.ContainsKey(bobj.Id);
            if (alreadyExists)
            {
                return false;
            }
            msearchedobjects.Add(bobj.Id, bobj);
            return true;
        }

        /// <summary>
        /// Builds the flag set from whichever of the seven given tables are non-null; with only
        /// layers and blocks passed, the result is 3.
        /// </summary>
        internal static TableTypes GetTableTypes(vdLayers layers, vdBlocks blocks,
            vdDimstyles dimStyles, vdLineTypes lineTypes, vdTextstyles textStyles,
            vdImages imageDefs, vdHatchPatterns hatchPatterns)
        {
            TableTypes tabletypes = TableTypes.None;
            if (layers != null)
                tabletypes |= TableTypes.Layers;
            if (blocks != null)
                tabletypes |= TableTypes.Blocks;
            if (dimStyles != null)
                tabletypes |= TableTypes.DimStyles;
            if (lineTypes != null)
                tabletypes |= TableTypes.LineTypes;
            if (textStyles != null)
                tabletypes |= TableTypes.TextStyles;
            if (imageDefs != null)
                tabletypes |= TableTypes.ImageDefs;
            if (hatchPatterns != null)
                tabletypes |= TableTypes.HatchPatterns;
            return tabletypes;
        }

        /// <summary>
        /// Reports the flags for this instance's seven tables as they are now, so after Dispose it
        /// returns None.
        /// </summary>
        internal TableTypes GetTableTypes()
        {
            return GetTableTypes(mLayers, mBlocks, mDimStyles, mLineTypes, mTextStyles, mImageDefs, mHatchPatterns);
        }

        /// <summary>
        /// Stores the given collections as they are, so a null argument means that table is not
        /// collected; breakObjectFound sets the starting found state, and the multiline style table
        /// stays null.
        /// </summary>
        internal vdTableDependeciesArgs(vdLayers layers, vdBlocks blocks,
            vdDimstyles dimstyles, vdLineTypes linetypes,
            vdTextstyles textstyles, vdImages images,
            vdHatchPatterns hatchpatterns, object breakOnObject,
            bool breakObjectFound)
        {
            mLayers = layers;
            mBlocks = blocks;
            mDimStyles = dimstyles;
            mLineTypes = linetypes;
            mTextStyles = textstyles;
            mImageDefs = images;
            mHatchPatterns = hatchpatterns;
            mBreakOnObject = breakOnObject;
            mIsObjectFound = breakObjectFound;
        }

        /// <summary>
        /// Collects every table and has no break object, so IsObjectFound stays false.
        /// </summary>
        public vdTableDependeciesArgs() : this(null, TableTypes.All)
        {
        }

        /// <summary>
        /// Object whose appearance in AddItem is recorded; it is compared by reference.
        /// </summary>
        private object mBreakOnObject;
        private vdLayers mLayers;
        private vdBlocks mBlocks;
        private vdDimstyles mDimStyles;
        private vdLineTypes mLineTypes;
        private vdTextstyles mTextStyles;
        private vdImages mImageDefs;
        private vdHatchPatterns mHatchPatterns;
        private vdMultilineStyles mMultiLineStyles;
        /// <summary>
        /// Once set it stays true, but IsObjectFound reports it only while a break object is set.
        /// </summary>
        private bool mIsObjectFound;
        #region NetInterops
        /// <summary>
        /// The chained call first allocates empty tables, then each one is replaced by the
        /// document's own collection, so AddItem on this instance adds into the document's tables.
        /// </summary>
        internal vdTableDependeciesArgs(vdDocument doc) : this(null, TableTypes.All)
        {
            this.mLayers = doc.Layers;
            this.mBlocks = doc.Blocks;
            this.mDimStyles = doc.DimStyles;
            this.mLineTypes = doc.LineTypes;
            this.mTextStyles = doc.TextStyles;
            this.mImageDefs = doc.Images;
            this.mHatchPatterns = doc.HatchPatterns;
            this.mMultiLineStyles = doc.MultilineStyles;
        }

        /// <summary>
        /// Specifies the layers going to collect while traversing the document. Null if they are not collected.
        /// </summary>
        public vdLayers Layers { get { return this.mLayers; } }
        /// <summary>
        /// Specifies the block table left empty to traverse the entire objects
        /// </summary>
        public vdBlocks Blocks { get { return this.mBlocks; } }
        /// <summary>
        /// Specifies the DimStyles table left empty to traverse the entire objects
        /// </summary>
        public vdDimstyles DimStyles { get { return this.mDimStyles; } }
        /// <summary>
        /// Specifies the LineTypes contained by the document table left empty to traverse the entire objects
        /// </summary>
        public vdLineTypes LineTypes { get { return this.mLineTypes; } }
        /// <summary>
        /// Specifies the TextStyles contained by the document table left empty to traverse the entire objects
        /// </summary>
        public vdTextstyles TextStyles { get { return this.mTextStyles; } }
        /// <summary>
        /// Specifies the ImageDefinitions contained by the document table left empty to traverse the entire objects
        /// </summary>
        public vdImages ImageDefs { get { return this.mImageDefs; } }
        /// <summary>
        /// Specifies the HatchPatterns contained by the document table left empty to traverse the entire objects
        /// </summary>
        public vdHatchPatterns HatchPatterns { get { return this.mHatchPatterns; } }
        /// <summary>
        /// Specifies the MultilineStyles contained by the document table left empty to traverse the entire objects
        /// </summary>
        public vdMultilineStyles MultilineStyles { get { return this.mMultiLineStyles; } }

        /// <summary>
        /// Specifies the object that we going to search, if zero to traverse to end
        /// </summary>
        public object BreakOnObject { get { return this.mBreakOnObject; } }
        /// <summary>
        /// If breakObject defined during the traverse will be set if the breakobject is found
        /// </summary>
        public bool IsObjectFound { get { return BreakOnObject != null && mIsObjectFound; } }

        /// <summary>
        /// Adds an item on an apropriate table. Block, Layer, DimStyle ... etc.
        /// </summary>
        /// <param name="obj">Value to be inserted :Block, Layer, DimStyle ... etc</param>
        public void AddItem(object obj)
        {
            // Because of the else-if chain, an item goes into at most one table, and an item whose
            // table is null is skipped.
            if (obj == null) return;
            if (mLayers != null && obj is vdLayer)
                mLayers.AddItem(obj);
            else if (mBlocks != null && obj is vdBlock)
                mBlocks.AddItem(obj);
            else if (mDimStyles != null && obj is vdDimstyle)
                mDimStyles.AddItem(obj);
            else if (mLineTypes != null && obj is vdLineType)
                mLineTypes.AddItem(obj);
            else if (mTextStyles != null && obj is vdTextstyle)
                mTextStyles.AddItem(obj);
            else if (mImageDefs != null && obj is vdImageDef)
                mImageDefs.AddItem(obj);
            else if (mHatchPatterns != null && obj is vdHatchPattern)
                mHatchPatterns.AddItem(obj);
            else if (mMultiLineStyles != null && obj is vdMultilineStyle)
                mMultiLineStyles.AddItem(obj);
            // Checked even when the item went into no table; for example, with the break object
            // set to a layer and a null layer table, passing that layer still sets the found
            // state.
            mIsObjectFound = mIsObjectFound || this.BreakOnObject == obj;
        }

        /// <summary>
        /// Only drops the table references; afterwards AddItem stores nothing and GetTableTypes
        /// returns None.
        /// </summary>
        public void Dispose()
        {
            mLayers = null;
            mBlocks = null;
            mDimStyles = null;
            mLineTypes = null;
            mTextStyles = null;
            mImageDefs = null;
            mHatchPatterns = null;
            mMultiLineStyles = null;
        }

        /// <summary>
        /// Each flag in types creates an empty collection for its table; passing Layers | Blocks
        /// (3) collects only layers and blocks, and every other table stays null and is ignored.
        /// </summary>
        public vdTableDependeciesArgs(object breakOnObject, TableTypes types)
        {
            this.mBreakOnObject = breakOnObject;

            if ((types & TableTypes.Layers) == TableTypes.Layers)
                mLayers = new vdLayers();

            if ((types & TableTypes.Blocks) == TableTypes.Blocks)
                mBlocks = new vdBlocks();

            if ((types & TableTypes.DimStyles) == TableTypes.DimStyles)
                mDimStyles = new vdDimstyles();

            if ((types & TableTypes.LineTypes) == TableTypes.LineTypes)
                mLineTypes = new vdLineTypes();

            if ((types & TableTypes.TextStyles) == TableTypes.TextStyles)
                mTextStyles = new vdTextstyles();

            if ((types & TableTypes.ImageDefs) == TableTypes.ImageDefs)
                mImageDefs = new vdImages();

            if ((types & TableTypes.HatchPatterns) == TableTypes.HatchPatterns)
                mHatchPatterns = new vdHatchPatterns();

            if ((types & TableTypes.MultiLineStyles) == TableTypes.MultiLineStyles)
                mMultiLineStyles = new vdMultilineStyles();
        }
        #endregion
    }
    /// <summary>
    /// Type converter that lets a property grid show and accept image definitions by name from the
    /// document that owns the edited object.
    /// </summary>
    public class ImageDefTypeConverterNoExpand : TypeConverter
    {

        /// <summary>
        /// Returning true makes the property grid offer the list from GetStandardValues.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Without a context no document can be found, so no source type is accepted, not even
            // string.
            if (context == null) return false;
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string sValue = (string)value;

                    // The document is looked up from the descriptor context; if none is found, the
                    // result is null rather than an error.
                    vdDocument lholder = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
                    object ret = null;
                    if (lholder != null)
                    {
                        // The string is used as a name and looked up in the document's image
                        // table; the result is whatever FindName returns.
                        ret = lholder.Images.FindName(sValue);
                    }
                    return ret;
                }
                catch
                {
                    // Any failure during the lookup is reported as NotSupportedException carrying
                    // the text that could not be converted.
                    throw new System.NotSupportedException("Can not convert '" + (string)value + "' to type ImageDefinition");
                }
            }
            // Values that are not strings are handled by the base TypeConverter.
            return base.ConvertFrom(context, culture, value);
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdDocument lholder = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
            if (lholder == null)
            {
                // With no document, the drop-down list is empty instead of failing.
                return new StandardValuesCollection(new string[0]);
            }
            // Only image definitions that are not deleted and are marked visible on forms are
            // offered.
            return new StandardValuesCollection(lholder.Images.GetNotDeletedItemsAndVisibleOnForms());
        }
    }
}
