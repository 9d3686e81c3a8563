using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Serialize;

namespace MiviTro.Render
{
    /// <summary>
    /// One pick hit: the object, a private copy of the transform it was drawn with, the hit segment
    /// and its distance from the view center.
    /// </summary>
    public class RenterSelectObject : BaseObject
    {
        public bool Deleted=false; 
        public object[] mFigStackItem;
        public object obj;
        public Matrix mat;
        public int segmentIndex=-1;
        public double DistFromViewCenter=float.MaxValue;

        public RenterSelectObject(object _obj, double dist, Matrix _mat,int  segment, Stack<FigureStackItem> FigStackItem)
        {
            DistFromViewCenter = dist;
            obj = _obj;
            // Cloned so later changes to the renderer's current matrix do not alter the recorded
            // hit.
            mat = (Matrix)_mat.Clone();
            segmentIndex = segment;
            if (FigStackItem != null)
            {
                mFigStackItem = FigStackItem.ToArray();
            }
        }

        /// <summary>
        /// Identity is the object combined with its transform, so the same object drawn under two
        /// transforms counts as two hits.
        /// </summary>
        public override int GetHashCode()
        {
            return this.obj.GetHashCode() ^ this.mat.GetHashCode();
        }
    }

    /// <summary>
    /// Make sure the array won't contain nulls
    /// </summary>
    /// 
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class RenterSelectObjectArray : vdArray<RenterSelectObject>
    {
        Dictionary<int, object> mdictionary = new Dictionary<int, object>();
        Dictionary<int, object> mdictionaryIdWithFalseTest = new Dictionary<int, object>();

        internal void AddFalseTestObjectId(object sender)
        {
            BaseObject entRef = sender as BaseObject;
            if (entRef == null) return;
            if (mdictionaryIdWithFalseTest.ContainsKey(entRef.Id)) return;

            mdictionaryIdWithFalseTest.Add(entRef.Id, entRef);
        }

        /// <summary>
        /// Matching ids alone are not enough; the stored object must be the very same instance.
        /// </summary>
        internal bool ContainsObjectAsFalseTest(object sender)
        {
            BaseObject entRef = sender as BaseObject;
            if (entRef == null) return false;
            if (!mdictionaryIdWithFalseTest.ContainsKey(entRef.Id)) return false;

            BaseObject vdEntRef = mdictionaryIdWithFalseTest[entRef.Id] as BaseObject;
            if (!object.ReferenceEquals(vdEntRef,entRef)) return false;

            return true;
        }

        public bool Contains(object obj)
        {
            // Contains is keyed by hash code only, so two different hits with equal hashes are
            // treated as one.
            int code = obj.GetHashCode();

            if (mdictionary.ContainsKey(code)) return true;

            return false;
        }

        /// <summary>
        /// Find RenterSelectObject in the list.
        /// </summary>
        /// <param name="sender"></param>
        /// <returns>null if not found</returns>
        internal RenterSelectObject FindItem(object sender, Matrix renderCurrentMatrix)
        {
            // Must combine hashes exactly as RenterSelectObject.GetHashCode does, or lookups would
            // miss stored hits.
            int code=sender.GetHashCode()^renderCurrentMatrix.GetHashCode ();

            if (!mdictionary.ContainsKey(code)) return null;
            return mdictionary[code] as RenterSelectObject;
        }

        /// <summary>
        /// If there are more than one in the chain of traversable items return the first
        /// If there are more than one in exactly the same "level" with same distance , return the first found.
        /// </summary>
        /// <returns></returns>
        public RenterSelectObject GetClosest()
        {
            if (this.Count == 0) return null;

            RenterSelectObject toReturn = null;
            double dist = float.MaxValue;

            foreach (RenterSelectObject obj in this)
            {
                // Using <= means that among equal distances the last one enumerated wins.
                if (obj.DistFromViewCenter <= dist)
                {
                    toReturn = obj;
                    dist = obj.DistFromViewCenter;
                }
            }

            return toReturn;
        }

        public override bool AddItem(RenterSelectObject value)
        {
            if (value == null) return false;
            if (value.obj == null) return false;
            
            // Objects marked as excluded from picking are refused before any duplicate check.
            if (ContainsObjectAsFalseTest(value.obj)) return false;

            // A duplicate is reported as added but not stored again; it only updates the existing
            // hit.
            if (Contains(value))
            {
                if (value.segmentIndex != -1)
                {
                    RenterSelectObject obj = mdictionary[value.GetHashCode()] as RenterSelectObject;
                    if (obj != null)
                    {
                        obj.segmentIndex = value.segmentIndex;
                        // Keeps the nearer distance, e.g. stored 5.0 and new 3.0 leave 3.0.
                        obj.DistFromViewCenter = Math.Min(obj.DistFromViewCenter, value.DistFromViewCenter);
                    }
                }
                return true;
            }

            if (base.AddItem(value))
            {
                mdictionary.Add(value.GetHashCode(), value);
                return true; 
            }

            return false;
        }
    }
}
