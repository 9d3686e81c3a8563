using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// A named set of figures of a document (a selection): it does not own its figures, it refers
    /// to them; Select fills it from the entities of the active layout.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdSelection))]
    [Guid("8E4A1C3B-6A0D-4B7E-9F2C-5D1E7A3B9C40")]
    public class vdSelection : vdBaseObject, IvdSelection, IEnumerable, IFindFigureItem
    {
        /// <summary>The checks AddItem makes before it adds a figure.</summary>
        public enum AddItemCheck
        {
            /// <summary>The figure is added as it is.</summary>
            Nochecking = 0,
            /// <summary>Invisible figures, figures on frozen or off layers and deleted figures are not added.</summary>
            RemoveInVisibleEntities = 1,
            /// <summary>Figures on locked layers are not added.</summary>
            RemoveLockLayerEntities = 2,
        }

        /// <summary>What a drag and drop of the selection may do, as System.Windows.Forms.DragDropEffects.</summary>
        [Flags]
        public enum DragDropEffects
        {
            None = 0,
            Copy = 1,
            Move = 2,
            Link = 4,
            Scroll = -2147483648,
            All = Copy | Move | Scroll,
        }

        /// <summary>What a user selection ended with.</summary>
        public enum SelectionStatus
        {
            selCancel = 0,
            selSelection = 1,
            selKeyWord = 2,
        }

        vdArray<vdFigure> mItems = new vdArray<vdFigure>();
        string mName = "";
        bool mHighLight = false;
        bool mFreezeEvents = false;

        public vdSelection()
        {
        }

        public vdSelection(string name)
            : this()
        {
            mName = name;
        }

        /// <summary>Raised after a figure is added, unless FreezeEvents is on.</summary>
        public event EventHandler OnSelectionModified;

        /// <summary>Raised by RaiseOnUserChanged, after a caller changed the set by hand.</summary>
        public event UserChangedEventHandler OnUserChanged;

        /// <summary>Tells the handlers of OnUserChanged that the set was changed (once, after many changes).</summary>
        public void RaiseOnUserChanged()
        {
            if (!mFreezeEvents && OnUserChanged != null) OnUserChanged(this);
        }

        void RaiseModified()
        {
            if (!mFreezeEvents && OnSelectionModified != null) OnSelectionModified(this, EventArgs.Empty);
        }

        public string Name { get { return mName; } set { mName = value; } }
        public bool HighLight { get { return mHighLight; } set { mHighLight = value; foreach (vdFigure f in mItems) f.HighLight = value; } }
        public bool FreezeEvents { get { return mFreezeEvents; } set { mFreezeEvents = value; } }
        /// <summary>False: adding a figure adds the other figures of its groups too; true: only the figure.</summary>
        public bool IgnoreGroups { get; set; }
        public int Count { get { return mItems.Count; } }
        public vdFigure this[int index] { get { return mItems[index]; } }
        public vdFigure Last { get { return mItems.Count == 0 ? null : mItems[mItems.Count - 1]; } }
        /// <summary>The internal array of the figures.</summary>
        public vdArray<vdFigure> ArrayItems { get { return mItems; } }
        public IEnumerator GetEnumerator() { return mItems.GetEnumerator(); }
        public vdFigure[] ToArray()
        {
            vdFigure[] ret = new vdFigure[mItems.Count];
            for (int i = 0; i < ret.Length; i++) ret[i] = mItems[i];
            return ret;
        }
        public override string ToString() { return mName; }

        bool Accept(vdFigure value, AddItemCheck checking)
        {
            if (value == null) return false;
            if ((checking & AddItemCheck.RemoveInVisibleEntities) != 0 && (value.Deleted || !value.IsVisible())) return false;
            if ((checking & AddItemCheck.RemoveLockLayerEntities) != 0 && value.Layer != null && value.Layer.Lock) return false;
            return true;
        }

        /// <summary>Adds value unless the check refuses it or, with checkExisting, it is in the set already; true when added.</summary>
        public bool AddItem(vdFigure value, bool checkExisting, AddItemCheck checking)
        {
            if (!Accept(value, checking)) return false;
            if (checkExisting && FindItem(value)) return false;
            mItems.AddItem(value);
            if (mHighLight) value.HighLight = true;
            RaiseModified();
            return true;
        }

        /// <summary>Adds value, unless it is in the set already.</summary>
        public bool AddItem(vdFigure value)
        {
            return AddItem(value, true, AddItemCheck.Nochecking);
        }

        public void AddRange(vdSelection set, AddItemCheck checking)
        {
            if (set == null) return;
            foreach (vdFigure f in set) AddItem(f, true, checking);
        }

        public void AddRange(vdEntities set, AddItemCheck checking)
        {
            if (set == null) return;
            foreach (vdFigure f in set) AddItem(f, true, checking);
        }

        public bool FindItem(vdFigure item)
        {
            if (item == null) return false;
            foreach (vdFigure f in mItems) if (object.ReferenceEquals(f, item)) return true;
            return false;
        }

        public void InsertAt(int Index, vdFigure Object) { mItems.InsertAt(Index, Object); }
        public void RemoveAt(int Index) { mItems.RemoveAt(Index); }
        public bool RemoveItem(vdFigure Object) { return mItems.RemoveItem(Object); }
        public void RemoveAll() { mItems.RemoveAll(); }
        public void ChangeOrder(vdFigure Object, bool ToBack) { mItems.ChangeOrder(Object, ToBack); }
        public bool swap(vdFigure Object1, vdFigure Object2) { return mItems.Swap(Object1, Object2); }

        public Box GetBoundingBox()
        {
            Box box = new Box();
            foreach (vdFigure f in mItems)
            {
                Box b = f.BoundingBox;
                if (b != null && !b.IsEmpty) box.AddBox(b);
            }
            return box;
        }

        public void Invalidate()
        {
            foreach (vdFigure f in mItems) f.Invalidate();
        }

        public void Transformby(Matrix mat)
        {
            foreach (vdFigure f in mItems) f.Transformby(mat);
        }

        public void ShowGrips(bool nvalue)
        {
            foreach (vdFigure f in mItems) f.ShowGrips = nvalue;
        }

        public void Update()
        {
            foreach (vdFigure f in mItems) f.Update();
        }

        /// <summary>Adds the entities of the active layout the filter accepts.</summary>
        public void FilterSelect(vdFilterObject filter)
        {
            vdDocument doc = Document;
            if (filter == null || doc == null || doc.ActiveLayOut == null || doc.ActiveLayOut.Entities == null) return;
            foreach (vdFigure f in doc.ActiveLayOut.Entities)
                if (filter.Matches(f)) AddItem(f, true, AddItemCheck.Nochecking);
        }

        /// <summary>Keeps the figures the filter accepts; true when some were removed.</summary>
        public bool ApplyFilter(vdFilterObject filter)
        {
            if (filter == null) return false;
            bool removed = false;
            for (int i = mItems.Count - 1; i >= 0; i--)
                if (!filter.Matches(mItems[i]))
                {
                    mItems.RemoveAt(i);
                    removed = true;
                }
            return removed;
        }

        /// <summary>Draws the figures of the set with render; the lights are those of the render.</summary>
        public void Draw(vdRender render, vdLights Lights)
        {
            Draw(render);
        }

        /// <summary>
        /// Draws the figures into gr (whose image is MemoryGraphicsBitmap) over bkcolor, the area
        /// (world, the bounding box of the set when null) filling imagesize.
        /// </summary>
        public void RenderToGraphics(Graphics gr, Bitmap MemoryGraphicsBitmap, Color bkcolor, vdRender matchingRenderProperties, Size imagesize, Box renderingArea)
        {
            if (gr == null || imagesize.Width <= 0 || imagesize.Height <= 0) return;
            Box area = (renderingArea != null && !renderingArea.IsEmpty) ? renderingArea : GetBoundingBox();
            GDIPlusRender r = new GDIPlusRender(matchingRenderProperties);
            r.graphics = gr;
            r.MemoryBitmap = MemoryGraphicsBitmap;
            r.UpperLeft = new Point(0, 0);
            r.Width = imagesize.Width;
            r.Height = imagesize.Height;
            r.CurrentMatrix = new Matrix();
            if (!area.IsEmpty)
            {
                double w = area.Max.x - area.Min.x, h = area.Max.y - area.Min.y;
                r.ViewCenter = new gPoint((area.Min.x + area.Max.x) / 2.0, (area.Min.y + area.Max.y) / 2.0);
                double size = Math.Max(h, w * imagesize.Height / imagesize.Width) * 1.05;
                r.ViewSize = size > 0.0 ? size : 1.0;
            }
            r.BkColor = bkcolor;
            r.StartDraw(true);
            if (!r.Started) return;
            r.Clear(bkcolor);
            Draw(r);
            r.EndDraw();
        }

        /// <summary>A new image of the figures (see RenderToGraphics); the caller disposes it.</summary>
        public Bitmap ToImage(Color bkcolor, vdRender matchingRenderProperties, Size imagesize, Box renderingArea)
        {
            if (imagesize.Width <= 0 || imagesize.Height <= 0) imagesize = new Size(128, 128);
            Bitmap bmp = new Bitmap(imagesize.Width, imagesize.Height);
            using (Graphics gr = Graphics.FromImage(bmp))
            {
                gr.Clear(bkcolor);
                RenderToGraphics(gr, bmp, bkcolor, matchingRenderProperties, imagesize, renderingArea);
            }
            return bmp;
        }

        /// <summary>
        /// The clipboard data of the set: its image and the copies of its figures as a .vdml drawing
        /// (its bytes, and its stream under format when given), in the user system of world2user
        /// with basepoint (world) at the origin.
        /// </summary>
        public System.Windows.Forms.DataObject ToDataObject(Matrix world2user, gPoint basepoint, Size imagesize, object format)
        {
            System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
            vdDocument doc = Document;
            data.SetImage(ToImage(Color.White, doc != null ? doc.ActiveRender : null, imagesize, null));
            gPoint userBase = world2user.Transform(basepoint);
            Matrix toUser = new Matrix(world2user);
            toUser.TranslateMatrix(-userBase.x, -userBase.y, -userBase.z);
            vdDocument copies = ToDocument(null);
            foreach (vdFigure f in copies.Model.Entities) f.Transformby(toUser);
            System.IO.MemoryStream vdml = copies.ToStream();
            if (format != null) data.SetData(format.ToString(), vdml);
            data.SetData(vdDocument.ClipboardVDMLBytesFormat, vdml.ToArray());
            return data;
        }

        /// <summary>Draws the figures of the set with render.</summary>
        public void Draw(vdRender render)
        {
            if (render == null) return;
            foreach (vdFigure f in mItems)
            {
                if (f.Deleted) continue;
                f.Draw(render);
            }
        }

        /// <summary>
        /// Adds the entities of the active layout that the selecting area takes; pts are in view
        /// coordinates (one point for Pick, a polygon or rectangle corners for window and
        /// crossing, a polyline for fence, none for ALL). True when the selection ran.
        /// </summary>
        public bool Select(RenderSelect.SelectingMode mode, gPoints pts)
        {
            vdDocument doc = Document;
            if (doc == null || doc.ActiveLayOut == null) return false;
            vdEntities entities = doc.ActiveLayOut.Entities;
            if (entities == null) return false;
            if (mode == RenderSelect.SelectingMode.ALL)
            {
                foreach (vdFigure f in entities) AddItem(f, true, AddItemCheck.RemoveInVisibleEntities);
                return true;
            }
            // the last-selection of points (a cutting edge's samples) takes the items they pass over
            if (mode == RenderSelect.SelectingMode.SelectLast && pts != null) mode = RenderSelect.SelectingMode.FENCEPOINT;
            if (mode == RenderSelect.SelectingMode.SelectLast)
            {
                for (int i = entities.Count - 1; i >= 0; i--)
                    if (AddItem(entities[i], true, AddItemCheck.RemoveInVisibleEntities) || FindItem(entities[i])) break;
                return true;
            }
            vdRender layoutRender = doc.ActiveLayOut.Render;
            if (layoutRender == null) return false;
            RenderSelect sel = new RenderSelect(layoutRender);
            sel.Init();
            sel.SetSelectionProperties(true, mode, MiviTro.Render.PickEntityMode.Auto, pts, vdglTypes.ScanFlag.NoMode, false);
            sel.StartDraw(true);
            foreach (vdFigure f in entities)
            {
                if (f.Deleted || !f.IsVisible()) continue;
                if (!sel.IsBoundaryClip(f.BoundingBox)) continue;
                f.Draw(sel);
            }
            sel.EndDraw();
            sel.Finish();
            foreach (RenderSelect.RenterSelectObject item in sel.SelectedObjects)
                AddItem(item.obj as vdFigure, true, AddItemCheck.Nochecking);
            return true;
        }

        /// <summary>A new document holding copies of the figures, moved so that basepoint goes to the origin.</summary>
        public vdDocument ToDocument(gPoint basepoint)
        {
            vdDocument doc = new vdDocument();
            Matrix m = new Matrix();
            if (basepoint != null) m.TranslateMatrix(-basepoint.x, -basepoint.y, -basepoint.z);
            foreach (vdFigure f in mItems)
            {
                vdFigure copy = f.Clone(doc) as vdFigure;
                if (copy == null) continue;
                copy.Transformby(m);
                doc.Model.Entities.AddItem(copy);
            }
            return doc;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mName, "Name");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "Name")
            {
                mName = (string)value;
                return true;
            }
            return false;
        }
    }
}
