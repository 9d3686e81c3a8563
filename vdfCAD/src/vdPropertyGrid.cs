using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.Tools.PropertyGrid
{
    /// <summary>The framed control's property grid (a value set reaches the objects shown and the view) that shows a selection as its objects, at most MaxSelectedObjectDisplay of them.</summary>
    public class vdPropertyGrid : vdControls.vdPropertyGrid
    {
        private int mMaxSelectedObjectDisplay = 100;

        /// <summary>The most objects of a selection that the grid shows together.</summary>
        public int MaxSelectedObjectDisplay
        {
            get { return mMaxSelectedObjectDisplay; }
            set { mMaxSelectedObjectDisplay = Math.Max(value, 1); }
        }

        public new object SelectedObject
        {
            get { return base.SelectedObject; }
            set
            {
                vdSelection selection = value as vdSelection;
                if (selection == null)
                {
                    base.SelectedObject = value;
                    return;
                }
                List<object> objects = new List<object>();
                foreach (object obj in (IEnumerable)selection)
                {
                    if (objects.Count == mMaxSelectedObjectDisplay) break;
                    objects.Add(obj);
                }
                base.SelectedObjects = objects.ToArray();
            }
        }
    }
}
