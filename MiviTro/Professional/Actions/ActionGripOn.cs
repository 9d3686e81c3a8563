/*
 * Keeps the set of figures whose grips are shown on a layout and handles the mouse, key and paint
 * calls an owning action passes on to it. GripSelection builds that set on first use and ties its
 * change events to the document, so each change reaches the document's grip notice. MouseDown
 * either hands a grip under the cursor to a new ActionMoveGrips or adds or removes the picked
 * figure, and ScreenPaint draws the grips of the set. After Dispose the layout is null, so
 * MouseDown returns at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Actions
{
    /// <summary>
    /// The grips of the startup action: a click on an entity shows its grips, a click on a grip
    /// starts moving it (ActionMoveGrips), Shift+click on a figure hides its grips, Escape hides them all.
    /// </summary>
    internal class ActionGripOn : IDisposable
    {
        internal vdLayout mLayout;
        vdViewport mViewport;
        BaseAction mOwner;
        ActionWrapperRender mRender;
        vdSelection mGrips;

        public ActionGripOn(vdLayout layout, vdViewport viewport, BaseAction owner)
        {
            mLayout = layout;
            mViewport = viewport;
            mOwner = owner;
        }

        public ActionWrapperRender Render
        {
            // An explicitly set render wins; otherwise the owner action's render is used, so grips
            // are found and drawn in the owner's view.
            get { return mRender != null ? mRender : mOwner.Render; }
            set { mRender = value; }
        }

        /// <summary>The figures that show their grips.</summary>
        public vdSelection GripSelection()
        {
            if (mGrips == null)
            {
                mGrips = new vdSelection("GripSelection");
                // The document is attached only if the layout has one when the set is first built;
                // later calls return the same set unchanged.
                if (mLayout != null && mLayout.Document != null) mGrips.SetUnRegisterDocument(mLayout.Document);
                // a figure added, or the set changed by hand (RaiseOnUserChanged), tells the document
                mGrips.OnSelectionModified += delegate { RaiseGripSelectionModified(); };
                mGrips.OnUserChanged += delegate { RaiseGripSelectionModified(); };
            }
            return mGrips;
        }

        void RaiseGripSelectionModified()
        {
            if (mLayout != null && mLayout.Document != null) mLayout.Document.RaiseGripSelectionModified(mLayout, mGrips);
        }

        /// <summary>Hides the grips of every figure but keep (null hides them all).</summary>
        public void ClearAllGrips(vdFigure keep)
        {
            vdSelection grips = GripSelection();
            // Walks backwards so RemoveAt does not shift the figures still to visit: with three
            // figures and keep at index 1, index 2 and then index 0 are removed.
            for (int i = grips.Count - 1; i >= 0; i--)
            {
                vdFigure fig = grips[i];
                if (fig == keep) continue;
                fig.ShowGrips = false;
                grips.RemoveAt(i);
            }
            // Raised once after the loop, even when nothing was removed, so the document gets a
            // single notice.
            grips.RaiseOnUserChanged();
            if (mLayout != null) mLayout.Redraw(true);
        }

        /// <summary>The figure and grip index whose grip box holds pixel, false when none.</summary>
        bool FindGrip(Point pixel, out vdFigure figure, out int index, out gPoint world)
        {
            figure = null;
            index = -1;
            world = null;
            ActionWrapperRender r = Render;
            if (r == null) return false;
            // Half the grip box in pixels: GripSizeScaled 10 gives 5, so the hit area is 11 pixels
            // square; without a usable size 5 is used.
            int half = (r.GlobalProperties != null && r.GlobalProperties.GripSizeScaled > 1) ? r.GlobalProperties.GripSizeScaled / 2 : 5;
            foreach (vdFigure fig in GripSelection())
            {
                gPoints grips = fig.GetGripPoints();
                if (grips == null) continue;
                for (int i = 0; i < grips.Count; i++)
                {
                    gPoint w = new gPoint(grips[i]);
                    gPoint p = r.World2Pixelmatrix.Transform(w);
                    // The first grip in selection order whose box holds the pixel wins, not the
                    // nearest one.
                    if (Math.Abs(p.x - pixel.X) <= half && Math.Abs(p.y - pixel.Y) <= half)
                    {
                        figure = fig;
                        index = i;
                        world = w;
                        return true;
                    }
                }
            }
            return false;
        }

        public void MouseDown(MouseEventArgs e)
        {
            if (mLayout == null || e.Button != MouseButtons.Left) return;
            vdFigure fig;
            int index;
            gPoint world;
            if (FindGrip(e.Location, out fig, out index, out world))
            {
                Int32Array indexes = new Int32Array();
                indexes.AddItem(index);
                ActionMoveGrips move = new ActionMoveGrips(this, fig, indexes);
                // The reference point is the grip's own world position, so ActionMoveGrips
                // measures its offset from the grip.
                move.ReferencePoint = world;
                mLayout.ActionAdd(move);
                // Returning here keeps a grip click from also picking the figure beneath it.
                return;
            }
            fig = mLayout.GetEntityFromPoint(e.Location, mLayout.PickSizePixels, false);
            // A click on empty space changes nothing.
            if (fig == null) return;
            // Shift+click leaves the figure out again, as the selecting actions do
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
            {
                if (GripSelection().RemoveItem(fig))
                {
                    fig.ShowGrips = false;
                    GripSelection().RaiseOnUserChanged();
                    mLayout.Redraw(true);
                }
                return;
            }
            // Grips are shown and the view redrawn only when AddItem reports the figure was added.
            if (GripSelection().AddItem(fig, true, vdSelection.AddItemCheck.RemoveInVisibleEntities))
            {
                fig.ShowGrips = true;
                mLayout.Redraw(true);
            }
        }

        /// <summary>
        /// Does nothing; a grip drag runs in the ActionMoveGrips that MouseDown starts.
        /// </summary>
        public void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
        }

        public void KeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) ClearAllGrips(null);
        }

        /// <summary>Draws the grips of the figures that show them on the screen image.</summary>
        public void ScreenPaint()
        {
            ActionWrapperRender r = Render;
            // Uses the field, not GripSelection, so painting never creates an empty set.
            if (r == null || mGrips == null) return;
            foreach (vdFigure fig in mGrips) fig.DrawGrips(r);
        }

        public void Dispose()
        {
            // Drops the references only; ShowGrips on the figures is left as it was.
            mLayout = null;
            mOwner = null;
            mGrips = null;
        }
    }
}
