using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// Lets the user select entities: a click takes the entity under the cursor (Shift+click
    /// leaves it out again), a click on empty space starts a window (dragged right) or crossing
    /// (dragged left) rectangle, and the key words All, W, C, WP, CP, F (FP) take the entities of
    /// the layout, of a window, of a crossing rectangle, of a polygon or along a fence; Prev, Last,
    /// Fi and Ls take the previous selection, the last entity drawn, the entities the filter
    /// dialog gives and those of a lasso. Enter or the right button ends it; its value is the
    /// selection.
    /// </summary>
    internal class ActionSelectEntities : BaseAction
    {
        protected vdLayout mLayout;
        protected vdSelection mSelection;
        bool mUseTransparentFill;

        public ActionSelectEntities(vdLayout layout, vdSelection selset, bool useTransparentFill)
        {
            mLayout = layout;
            mUseTransparentFill = useTransparentFill;
            mSelection = selset;
            if (mSelection == null)
            {
                mSelection = new vdSelection();
                if (layout != null && layout.Document != null) mSelection.SetUnRegisterDocument(layout.Document);
            }
            ValueTypeProp = valueType.OBJECTSELECT;
        }

        public override bool UserWaiting { get { return true; } }

        public override object Value { get { return mSelection; } }

        /// <summary>Called after the entities of an area were added; pts is the area (view coordinates), null after a pick.</summary>
        protected virtual void OnGetUserParsed(gPoints pts)
        {
        }

        /// <summary>Draws the selected entities in the highlight color.</summary>
        protected virtual vdRender.DrawStatus DrawItems(BaseAction action, vdRender vportRender = null)
        {
            vdRender r = vportRender != null ? (vdRender)vportRender : Render;
            if (r == null) return vdRender.DrawStatus.Successed;
            r.PushPenstyle(new vdGdiPenStyle(Color.FromArgb(255, 0, 128, 255)));
            r.LockPenStyle = new vdGdiPenStyle(Color.FromArgb(255, 0, 128, 255));
            foreach (vdFigure fig in mSelection)
                if (!fig.Deleted) fig.Draw(r);
            r.LockPenStyle = null;
            r.PopPenstyle();
            return vdRender.DrawStatus.Successed;
        }

        protected override void PureDraw()
        {
            DrawItems(this, null);
            base.PureDraw();
        }

        void SelectArea(RenderSelect.SelectingMode mode, gPoints viewPoints)
        {
            if (viewPoints == null || viewPoints.Count == 0) return;
            mSelection.Select(mode, viewPoints);
            OnGetUserParsed(viewPoints);
            Hide();
            Show();
        }

        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                FinishAction(this);
                return;
            }
            if (e.Button != MouseButtons.Left || mLayout == null) return;
            vdFigure fig = mLayout.GetEntityFromPoint(new Point(e.X, e.Y), mLayout.PickSizePixels, false);
            if (fig != null)
            {
                if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0) mSelection.RemoveItem(fig);
                else mSelection.AddItem(fig, true, vdSelection.AddItemCheck.RemoveInVisibleEntities);
                OnGetUserParsed(null);
                Hide();
                Show();
                return;
            }
            gPoint corner = Render.View2PixelMatrix.GetInvertion().Transform(new gPoint(e.X, e.Y, 0.0));
            Box box;
            if (mLayout.ActionUtility.getUserRectViewCS(corner, out box) != StatusCode.Success || box == null) return;
            gPoints area = new gPoints();
            area.AddRange(box);
            gPoint other = box.Min.Equals(corner) ? box.Max : box.Min;
            SelectArea(other.x < corner.x ? RenderSelect.SelectingMode.CROSSINGWINDOW : RenderSelect.SelectingMode.WINDOW, area);
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            if (e.KeyCode == Keys.Enter) FinishAction(this);
            else if (e.KeyCode == Keys.Escape) CancelAction(this);
        }

        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!IsStarted || value == null || mLayout == null) return false;
            string v = value.Trim().ToUpperInvariant();
            Box box;
            switch (v)
            {
                case "":
                    FinishAction(this);
                    return true;
                case "ALL":
                case "A":
                    mSelection.Select(RenderSelect.SelectingMode.ALL, null);
                    OnGetUserParsed(null);
                    return true;
                case "PREV":
                    AddSelection(mLayout.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET"));
                    return true;
                case "LAST":
                    mSelection.Select(RenderSelect.SelectingMode.SelectLast, null);
                    AddSelection(null);
                    return true;
                case "FI":
                    AddSelection(MiviTro.Professional.Dialogs.frmFilterEntities.Show(mLayout.Document, mLayout.Document.ActionControl));
                    return true;
                case "LS":
                    vdSelection lasso;
                    gPoints lassoPoints;
                    if (mLayout.ActionUtility.getUserStartLassoSelection(false, null, out lasso, out lassoPoints) == StatusCode.Success) AddSelection(lasso);
                    return true;
                case "W":
                case "C":
                    if (mLayout.ActionUtility.getUserRectViewCS(null, out box) == StatusCode.Success && box != null)
                    {
                        gPoints area = new gPoints();
                        area.AddRange(box);
                        SelectArea(v == "W" ? RenderSelect.SelectingMode.WINDOW : RenderSelect.SelectingMode.CROSSINGWINDOW, area);
                    }
                    return true;
                case "WP":
                    SelectArea(RenderSelect.SelectingMode.WINDOW, mLayout.ActionUtility.getUserPerigramViewCS(true, false));
                    return true;
                case "CP":
                    SelectArea(RenderSelect.SelectingMode.CROSSINGWINDOW, mLayout.ActionUtility.getUserPerigramViewCS(true, true));
                    return true;
                case "F":
                case "FP":
                    SelectArea(RenderSelect.SelectingMode.FENCEPOINT, mLayout.ActionUtility.getUserPerigramViewCS(false, true));
                    return true;
                case "GRIP":
                    // the figures that show their grips replace the selection; none: not taken
                    vdSelection grips = mLayout.GetGripSelection();
                    if (grips == null || grips.Count == 0) return false;
                    mSelection.RemoveAll();
                    mSelection.AddRange(grips, vdSelection.AddItemCheck.Nochecking);
                    OnGetUserParsed(null);
                    return true;
            }
            return false;
        }

        /// <summary>Adds the entities of selection (none when null) and shows them selected.</summary>
        void AddSelection(vdSelection selection)
        {
            if (selection != null)
                foreach (vdFigure fig in selection) mSelection.AddItem(fig, true, vdSelection.AddItemCheck.RemoveInVisibleEntities);
            OnGetUserParsed(null);
            Hide();
            Show();
        }
    }
}
