/*
 * Runs a selection pass over an entity list and turns the hits into SelectedObject items, each
 * with its world transform and owner chain. The box, window/crossing and fence entry points only
 * choose a RenderSelect mode and points, then call GetTransformedSelectedObjectsEx, which draws
 * candidate entities into a RenderSelect and expands each hit's figure stack into items. A
 * dictionary of owner entities, filled as items are added, is what Contains checks, so each new
 * item is filtered against the owners of items already added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.WinMessages;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true)]
    [Guid("5BF39D13-874E-404d-8404-2C6FB90FB45B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterfaceAttribute(typeof(ISelectedObjectArray))]
    public class SelectedObjectArray : IEnumerable, ISelectedObjectArray
    {
        /// <summary>
        /// Keys and values are the same owner entity, so it acts as a set of every owner recorded
        /// by AddItem.
        /// </summary>
        private Dictionary<object, object> mdictionary = new Dictionary<object, object>();
        private Generics.vdArray<SelectedObject> mItems = new Generics.vdArray<SelectedObject>();
        /// <summary>
        /// Private, so instances come only from the static selection methods.
        /// </summary>
        private SelectedObjectArray()
        {
        }
        public static SelectedObjectArray GetTransformedSelectedObjects(vdEntities entities, Box SelectionViewBox,
            vdRender RenderingContext, vdSectionClips sectionClips, bool IgnoreLockLayers, bool BreakOnMessage)
        {
            gPoints points = new gPoints();
            // The box's points become the selection polygon, and crossing mode is requested.
            points.AddRange(SelectionViewBox);
            // The global vector tolerance is tightened to 1e-8 for this selection and set back to
            // its saved value afterwards.
            double eq = Globals.DefaultVectorEquality;
            Globals.DefaultVectorEquality = 1e-8;
            SelectedObjectArray selectedObjects = GetTransformedSelectedObjects(entities, points, true, RenderingContext, sectionClips, IgnoreLockLayers,
                false);
            Globals.DefaultVectorEquality = eq;
            return selectedObjects;
        }
        public static SelectedObjectArray GetTransformedSelectedObjects(vdEntities entities, gPoints SelectionViewPolygon, bool isCrossing,
            vdRender RenderingContext, vdSectionClips sectionClips, bool IgnoreLockLayers, bool BreakOnMessage)
        {
            // Crossing maps to CROSSINGWINDOW, otherwise WINDOW.
            if (isCrossing)
                return GetTransformedSelectedObjectsEx(RenderSelect.SelectingMode.CROSSINGWINDOW, entities, SelectionViewPolygon, RenderingContext, sectionClips, IgnoreLockLayers, BreakOnMessage);
            else
                return GetTransformedSelectedObjectsEx(RenderSelect.SelectingMode.WINDOW, entities, SelectionViewPolygon, RenderingContext, sectionClips, IgnoreLockLayers, BreakOnMessage);
        }

        public static SelectedObjectArray GetTransformedSelectedObjectsFence(vdEntities entities, gPoints SelectionViewPolygon,
            vdRender RenderingContext, vdSectionClips sectionClips, bool IgnoreLockLayers, bool BreakOnMessage)
        {
            // Fence selection passes the points with POLYLINE mode.
            return GetTransformedSelectedObjectsEx(RenderSelect.SelectingMode.POLYLINE, entities, SelectionViewPolygon, RenderingContext, sectionClips, IgnoreLockLayers, BreakOnMessage);
        }

        internal static SelectedObjectArray GetTransformedSelectedObjectsEx(RenderSelect.SelectingMode mode, vdEntities entities, gPoints SelectionViewPolygon,
            vdRender RenderingContext, vdSectionClips sectionClips, bool IgnoreLockLayers, bool BreakOnMessage)
        {
            vdRender.DrawStatus retStatus = vdRender.DrawStatus.Off;
            int count = entities.Count;
            RenderSelect mselection = new RenderSelect(RenderingContext);
            mselection.Init();
            PickEntityMode entpickmode = PickEntityMode.LatestEntity;
            mselection.SetSelectionProperties(true, mode, entpickmode,
                SelectionViewPolygon, vdglTypes.ScanFlag.BORDER, false);
            // THROW_VDEXCEPTION2 is chosen when BreakOnMessage is true, otherwise
            // CUSTOM_MESSAGE_HANDLING.
            mselection.BreakOnMessage = BreakOnMessage ? MessageManager.BreakMessageMethod.THROW_VDEXCEPTION2 : MessageManager.BreakMessageMethod.CUSTOM_MESSAGE_HANDLING;

            mselection.StartDraw(true);
            // If the renderer did not start, no entity is drawn and the code goes straight to
            // Finish.
            if (mselection.Started)
            {
                // Section clips are applied before any entity is drawn, so they are in force for
                // every hit test.
                sectionClips.ApplySectionClips(mselection);
                // Entities are visited from the last to the first.
                for (int i = count - 1; i >= 0; i--)
                {
                    vdFigure fig = entities[i];
                    // The abort check comes before each draw: once a draw has returned Abort or a
                    // message is waiting in the queue, the loop stops and the remaining entities
                    // are not tested.
                    if (retStatus == vdRender.DrawStatus.Abort || !mselection.IsMessageQueEmpty())
                    {
                        retStatus = vdRender.DrawStatus.Abort;
                        break;
                    }
                    // Invisible entities, entities on locked layers when IgnoreLockLayers is set,
                    // and entities whose bounding box fails the renderer's boundary test are
                    // skipped without drawing.
                    if (!fig.IsVisible())
                        continue;
                    if (IgnoreLockLayers && fig.Layer != null && fig.Layer.Lock)
                        continue;
                    if (!mselection.IsBoundaryClip(fig.BoundingBox))
                        continue;
                    retStatus = fig.Draw(mselection);
                }

                mselection.EndDraw();
            }
            mselection.Finish();
            SelectedObjectArray selArray = new SelectedObjectArray();
            // Every figure on a hit's stack becomes a candidate; for a stack [insert, line], one
            // candidate selects the insert with the line as owner and another selects the line
            // with the insert as owner.
            foreach (RenderSelect.RenterSelectObject item in mselection.SelectedObjects)
            {
                for (int i = 0; i < item.mFigStackItem.Length; i++)
                {
                    if (item.mFigStackItem == null || item.mFigStackItem.Length == 0)
                        continue;
                    RenderSelect.FigureStackItem it = item.mFigStackItem[i];
                    SelectedObject obj = new SelectedObject(it.mFigure as vdFigure, it.mMatrix, item.mFigStackItem, RenderingContext.View2Worldmatrix);
                    // Candidates without an entity are dropped, as are those whose entity an
                    // earlier AddItem recorded as an owner; in the [insert, line] example the
                    // insert is added first and records the line, so the line candidate is then
                    // skipped.
                    if (obj.SelectedEntity != null && obj.SelectedEntity.Entity != null && !selArray.Contains(obj))
                        selArray.AddItem(obj);
                }
            }
            return selArray;
        }

        /// <summary>
        /// Appends the item and records each of its owners' entities once, which is what later
        /// Contains calls test.
        /// </summary>
        private void AddItem(SelectedObject obj)
        {
            mItems.AddItem(obj);
            foreach (TransformedFigure item in obj.Owners)
            {
                if (!mdictionary.ContainsKey(item.Entity))
                    mdictionary.Add(item.Entity, item.Entity);
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the array.
        /// </summary>
        public int Count
        {
            get
            {
                return mItems.Count;
            }
        }

        /// <summary>
        /// Gets the element at specified index.
        /// </summary>
        public SelectedObject this[int index]
        {
            get
            {
                return mItems[index];
            }
        }
        /// <summary>
        /// Returns an enumerator interface to enumerate this array. 
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        /// <summary>
        /// Returns false for an item without an entity, otherwise whether that entity is among the
        /// recorded owners.
        /// </summary>
        internal bool Contains(SelectedObject obj)
        {
            if (obj.SelectedEntity == null || obj.SelectedEntity.Entity == null)
                return false;
            return mdictionary.ContainsKey(obj.SelectedEntity.Entity);
        }
    }
}
