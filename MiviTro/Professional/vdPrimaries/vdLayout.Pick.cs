using System.Drawing;
using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// Picking on a layout: the entities are drawn through a RenderSelect with the view of the
    /// layout, and the ones the selecting area takes come back.
    /// </summary>
    public partial class vdLayout
    {
        /// <summary>The size in pixels of the square a pick takes entities in (the pick size of the render properties).</summary>
        internal int PickSizePixels
        {
            get { vdRenderGlobalProperties p = ActiveRender.GlobalProperties; return p != null ? System.Math.Max(1, p.PickSizeScaled) : 10; }
        }

        /// <summary>True when a figure on a locked layer may be taken for what lockLayerMethod enables.</summary>
        static bool LockedLayerAllows(vdFigure fig, vdDocument.LockLayerMethodEnum lockLayerMethod)
        {
            if (fig == null || fig.Layer == null || !fig.Layer.Lock) return true;
            return (lockLayerMethod & (vdDocument.LockLayerMethodEnum.EnableGetObjectSnap | vdDocument.LockLayerMethodEnum.EnableAddToSelections | vdDocument.LockLayerMethodEnum.EnableModifyEntity)) != 0;
        }

        /// <summary>The entities under a pixel of the control, within SelectingSize pixels.</summary>
        public vdRender.DrawStatus Select3d(bool clearPrevious, vdglTypes.ScanFlag scanFlag, OsnapMode mode, vdEntities entities, vdDocument.LockLayerMethodEnum lockLayerMethod,
            Point Pt, int SelectingSize, bool BreakOnMessage, out RenderSelect.RenterSelectObjectArray selected)
        {
            gPoints pts = new gPoints();
            pts.Add(ActiveRender.View2PixelMatrix.GetInvertion().Transform(new gPoint(Pt.X, Pt.Y, 0.0)));
            return Select3d(clearPrevious, scanFlag, mode, entities, lockLayerMethod, RenderSelect.SelectingMode.Pick, true, pts, BreakOnMessage, false, out selected, SelectingSize);
        }

        /// <summary>The entities the selecting area takes; viewPoints are gPoints in view coordinates.</summary>
        public vdRender.DrawStatus Select3d(bool clearPrevious, vdglTypes.ScanFlag scanFlag, OsnapMode mode, vdEntities entities, vdDocument.LockLayerMethodEnum lockLayerMethod,
            RenderSelect.SelectingMode selectingMode, bool singlePoint, object viewPoints, bool BreakOnMessage, bool nearDepthOnly, out RenderSelect.RenterSelectObjectArray selected)
        {
            return Select3d(clearPrevious, scanFlag, mode, entities, lockLayerMethod, selectingMode, singlePoint, viewPoints, BreakOnMessage, nearDepthOnly, out selected, 10);
        }

        vdRender.DrawStatus Select3d(bool clearPrevious, vdglTypes.ScanFlag scanFlag, OsnapMode mode, vdEntities entities, vdDocument.LockLayerMethodEnum lockLayerMethod,
            RenderSelect.SelectingMode selectingMode, bool singlePoint, object viewPoints, bool BreakOnMessage, bool nearDepthOnly, out RenderSelect.RenterSelectObjectArray selected, int SelectingSize)
        {
            selected = new RenderSelect.RenterSelectObjectArray();
            if (entities == null) entities = Entities;
            if (entities == null) return vdRender.DrawStatus.Successed;
            RenderSelect sel = new RenderSelect(ActiveRender);
            sel.Init();
            sel.PickSize = SelectingSize;
            sel.SetSelectionProperties(clearPrevious, singlePoint ? RenderSelect.SelectingMode.Pick : selectingMode, Document != null ? Document.EntitySelectMode : MiviTro.Render.PickEntityMode.Auto,
                viewPoints as gPoints, scanFlag, false);
            sel.StartDraw(true);
            vdRender.DrawStatus status = vdRender.DrawStatus.Successed;
            foreach (vdFigure fig in entities)
            {
                if (fig.Deleted || !fig.IsVisible() || !LockedLayerAllows(fig, lockLayerMethod)) continue;
                if (!sel.IsBoundaryClip(fig.BoundingBox)) continue;
                fig.Draw(sel);
                if (BreakOnMessage && !sel.IsMessageQueEmpty())
                {
                    status = vdRender.DrawStatus.Break;
                    break;
                }
            }
            sel.EndDraw();
            sel.Finish();
            selected = sel.SelectedObjects;
            return status;
        }

        /// <summary>The hits of selected that the lock state of their layers allows; filter names what they are taken for.</summary>
        public RenderSelect.RenterSelectObjectArray getFilterSelect(RenderSelect.RenterSelectObjectArray selected, vdDocument.LockLayerMethodEnum lockLayerMethod, VdConstFilterFig filter)
        {
            if (selected == null) return null;
            RenderSelect.RenterSelectObjectArray ret = new RenderSelect.RenterSelectObjectArray();
            foreach (RenderSelect.RenterSelectObject item in selected)
                if (LockedLayerAllows(item.obj as vdFigure, lockLayerMethod)) ret.AddItem(item);
            return ret;
        }

        /// <summary>The entity under the cursor of action, as getFilterSelect allows it; null when none.</summary>
        public vdFigure getFilterSelect(BaseAction action, vdDocument.LockLayerMethodEnum lockLayerMethod, VdConstFilterFig filter)
        {
            if (action == null) return null;
            return GetEntityFromPoint(action.GdiMouseLocation, PickSizePixels, false, lockLayerMethod);
        }

        /// <summary>The outermost figure of the last drawn hit of tree that the lock state of its layer allows; null when none.</summary>
        public vdFigure FilterSelectedObject(RenderSelect.RenterSelectObjectArray tree, vdDocument.LockLayerMethodEnum lockLayerMethod, VdConstFilterFig filter)
        {
            RenderSelect.RenterSelectObjectArray allowed = getFilterSelect(tree, lockLayerMethod, filter);
            if (allowed == null || allowed.Count == 0) return null;
            return allowed[allowed.Count - 1].Outer() as vdFigure;
        }

        static vdFigure Closest(RenderSelect.RenterSelectObjectArray selected)
        {
            if (selected == null) return null;
            RenderSelect.RenterSelectObject item = selected.GetClosest();
            return item == null ? null : item.obj as vdFigure;
        }

        /// <summary>The entity of the layout under a pixel of the control, within SelectingSize pixels; null when none.</summary>
        public vdFigure GetEntityFromPoint(Point Pt, int SelectingSize, bool BreakOnMessage)
        {
            return GetEntityFromPoint(Pt, SelectingSize, BreakOnMessage, Document != null ? Document.LockLayerMethod : vdDocument.LockLayerMethodEnum.Default);
        }

        public vdFigure GetEntityFromPoint(Point Pt, int SelectingSize, bool BreakOnMessage, vdDocument.LockLayerMethodEnum lockLayerMethod)
        {
            RenderSelect.RenterSelectObjectArray selected;
            Select3d(true, vdglTypes.ScanFlag.NoMode, OsnapMode.NONE, null, lockLayerMethod, Pt, SelectingSize, BreakOnMessage, out selected);
            return Closest(selected);
        }

        /// <summary>The innermost figure under a pixel (a figure inside a block reference is taken itself), with its matrix to world and the outermost figure.</summary>
        public vdFigure GetInnerEntityFromPoint(out Matrix EcsToWorld, out vdFigure outermost, Point Pt, int SelectingSize, bool BreakOnMessage)
        {
            EcsToWorld = null;
            outermost = null;
            RenderSelect.RenterSelectObjectArray selected;
            Select3d(true, vdglTypes.ScanFlag.NoMode, OsnapMode.NONE, null, vdDocument.LockLayerMethodEnum.EnableAll, Pt, SelectingSize, BreakOnMessage, out selected);
            RenderSelect.RenterSelectObject item = selected == null ? null : selected.GetClosest();
            if (item == null || item.mFigStackItem == null || item.mFigStackItem.Length == 0) return null;
            RenderSelect.FigureStackItem inner = item.mFigStackItem[0];
            outermost = item.mFigStackItem[item.mFigStackItem.Length - 1].mFigure as vdFigure;
            EcsToWorld = inner.mMatrix * ActiveRender.View2Worldmatrix;
            return inner.mFigure as vdFigure;
        }

        /// <summary>Every level of figures under a pixel, the outermost first, with the matrices from them to world.</summary>
        public void GetInnerEntitiesListFromPoint(vdEntities entities, Point Pt, int SelectingSize, out vdArray<vdFigure> figures, out vdArray<Matrix> ecsToWorld, bool BreakOnMessage)
        {
            figures = new vdArray<vdFigure>();
            ecsToWorld = new vdArray<Matrix>();
            RenderSelect.RenterSelectObjectArray selected;
            gPoints pts = new gPoints();
            pts.Add(ActiveRender.View2PixelMatrix.GetInvertion().Transform(new gPoint(Pt.X, Pt.Y, 0.0)));
            Select3d(true, vdglTypes.ScanFlag.NoMode, OsnapMode.NONE, entities, vdDocument.LockLayerMethodEnum.EnableAll, RenderSelect.SelectingMode.Pick, true, pts, BreakOnMessage, false, out selected, SelectingSize);
            RenderSelect.RenterSelectObject item = selected == null ? null : selected.GetClosest();
            if (item == null || item.mFigStackItem == null) return;
            for (int i = item.mFigStackItem.Length - 1; i >= 0; i--)
            {
                figures.AddItem(item.mFigStackItem[i].mFigure as vdFigure);
                ecsToWorld.AddItem(item.mFigStackItem[i].mMatrix * ActiveRender.View2Worldmatrix);
            }
        }

        /// <summary>The entity under a pixel that shows a tool tip or a link.</summary>
        public vdFigure GetToolTipFigure(Point Pt, int SelectingSize, bool BreakOnMessage, out bool AllObjectsAreSearched)
        {
            RenderSelect.RenterSelectObjectArray selected;
            vdRender.DrawStatus status = Select3d(true, vdglTypes.ScanFlag.NoMode, OsnapMode.NONE, null, vdDocument.LockLayerMethodEnum.EnableAll, Pt, SelectingSize, BreakOnMessage, out selected);
            AllObjectsAreSearched = status != vdRender.DrawStatus.Break;
            return GetToolTipFigure(selected);
        }

        /// <summary>The last drawn of the hits that has a tool tip or a link.</summary>
        public vdFigure GetToolTipFigure(RenderSelect.RenterSelectObjectArray selected)
        {
            if (selected == null) return null;
            vdFigure ret = null;
            foreach (RenderSelect.RenterSelectObject item in selected)
            {
                vdFigure fig = item.obj as vdFigure;
                if (Document != null && Document.HasToolTipOrUrl(fig, true)) ret = fig;
            }
            return ret;
        }
    }
}
