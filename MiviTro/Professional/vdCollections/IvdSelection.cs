using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;


namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// This is a COM-visible contract, so member order and signatures must stay as published.
    /// </summary>
    [ComVisible(true),
    Guid("D295F472-51A8-4623-A3CE-76F8182903A6")]
    public interface IvdSelection : IvdBaseObject,IBaseObject,IEnumerable
    {
        /// <summary>
        /// Adds a new vdFigure entity into collection. 
        /// </summary>
        /// <param name="value">The entity that will be added.</param>
        /// <returns>True if the figure added to selection set.</returns>
        bool AddItem(vdFigure value, bool checkExisting, vdSelection.AddItemCheck checking);
		
		/// <summary>
        /// Copying items from the given vdSelection  collection.
        /// </summary>
        /// <param name="set">Collection of objects that will be appended this set</param>
        void AddRange(vdSelection set,vdSelection.AddItemCheck checking);

        /// <summary>
        /// Copying items from the given vdEntities  collection.
        /// </summary>
        /// <param name="set">Collection of objects that will be appended this set</param>
        void AddRange(vdEntities set, vdSelection.AddItemCheck checking);
        /// <summary>
        /// Selecting objects by applying filters.
        /// </summary>
        /// <param name="filter">Given filter object.</param>
        void FilterSelect(vdFilterObject filter);
        /// <summary>
        /// Returns a bool, while FilterSelect returns nothing. Keep that difference in mind before
        /// swapping one call for the other.
        /// </summary>
        bool ApplyFilter(vdFilterObject filter);
        /// <summary>
        /// ToBack picks the direction of the move inside the selection order.
        /// </summary>
        void ChangeOrder(vdFigure Object, bool ToBack);
        bool swap(vdFigure Object1, vdFigure Object2);
        /// <summary>
        /// the number of figures in the collection
        /// </summary>
        int Count{get;}
        /// <summary>
        /// Draws given selection with given render and lights objects
        /// </summary>
        void Draw(vdRender render, vdLights Lights);
        /// <summary>
        /// True if the given object exists in the collection
        /// </summary>
        bool FindItem(vdFigure item);
        /// <summary>
        /// Calculates the boundingbox of the selection.
        /// </summary>
        Box GetBoundingBox();
        /// <summary>
        /// Index is a position in the same order that the indexer reads.
        /// </summary>
        void InsertAt(int Index, vdFigure Object);
        /// <summary>
        /// Invalidates all objects in the selection.
        /// </summary>
        void Invalidate();
        /// <summary>
        /// Gets or sets the name of the selection collection.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Deletes all objects from the collection.
        /// </summary>
        void RemoveAll();
        /// <summary>
        /// RemoveAt works by position. RemoveItem works by instance and reports through its bool
        /// result.
        /// </summary>
        void RemoveAt(int Index);
        /// <summary>
        /// The given figure removed from the collection.
        /// </summary>
        bool RemoveItem(vdFigure Object);
        /// <summary>
        /// Draws into a caller-supplied Graphics and Bitmap. ToImage is the variant that returns a
        /// new Bitmap instead.
        /// </summary>
        void RenderToGraphics(Graphics gr, Bitmap MemoryGraphicsBitmap, Color bkcolor, vdRender matchingRenderProperties, Size imagesize, Box renderingArea);
        /// <summary>
        /// Selecting inside a given area of the figures which are contained in that selection.
        /// </summary>
        /// <param name="mode">The selecting method.</param>
        /// <param name="pts">Array of points that corresponds to selecting area.</param>
        bool Select(RenderSelect.SelectingMode mode, gPoints pts);
        /// <summary>
        /// Displays the grips for all objects in the selection.
        /// </summary>
        void ShowGrips(bool nvalue);
         /// <summary>
         /// The indexer is read-only. Change contents through AddItem, InsertAt and the Remove
         /// methods.
         /// </summary>
         vdFigure this[int index]{get;}
        /// <summary>
        /// basepoint is the point the copied figures are placed relative to in the new vdDocument.
        /// </summary>
        vdDocument ToDocument(gPoint basepoint);
        /// <summary>
        /// A Bitmap is IDisposable, so the caller owns the returned image and must dispose it.
        /// </summary>
        Bitmap ToImage(Color bkcolor, vdRender matchingRenderProperties, Size imagesize, Box renderingArea);
        /// <summary>
        /// Applies mat to the figures held in the selection.
        /// </summary>
        void Transformby(Matrix mat);
        /// <summary>
        /// Gets or sets whether the selection image highlighted.
        /// </summary>
        bool HighLight { get; set; }
        /// <summary>
        /// Gets or sets whether events will raise instantly.
        /// </summary>
        bool FreezeEvents { get; set; }
        /// <summary>
        /// the last addition in the list
        /// </summary>
        vdFigure Last { get; }
        /// <summary>
        /// Returns an array, so later changes to the selection's membership do not change an array
        /// already returned.
        /// </summary>
        vdFigure[] ToArray();
    }
}
