using System;
using System.Collections;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Serialize;

namespace MiviTro.Render
{
    public partial class RenderSelect
    {
    /// <summary>
    /// One pick hit: the object, a private copy of the transform it was drawn with, the hit segment
    /// and its distance from the view center.
    /// </summary>
    public class RenterSelectObject : BaseObject
    {
        public bool Deleted=false; 
        public FigureStackItem[] mFigStackItem;
        public object obj;
        public Matrix mat;
        public int segmentIndex=-1;
        public double DistFromViewCenter=float.MaxValue;

        /// <summary>
        /// One part of a hit figure: its segment (or point) index, two user ids, the face it lies
        /// on and its depth.
        /// </summary>
        public struct SEGMENT_ID
        {
            public int segmentIndex;
            public int userId1;
            public int userId2;
            public int faceIndex;
            public double z;
            public SEGMENT_ID(int segmentIndex, int userId1, int userId2, int faceIndex, double z)
            {
                this.segmentIndex = segmentIndex;
                this.userId1 = userId1;
                this.userId2 = userId2;
                this.faceIndex = faceIndex;
                this.z = z;
            }
        }

        /// <summary>The parts of the figure that were hit; one item per hit segment.</summary>
        public vdArray<SEGMENT_ID> segments = new vdArray<SEGMENT_ID>();

        public RenterSelectObject(object _obj, double dist, Matrix _mat,int  segment, Stack<FigureStackItem> FigStackItem)
        {
            if (segment != -1) segments.AddItem(new SEGMENT_ID(segment, -1, 0, 0, 0.0));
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

        /// <summary>The user id the figure gave the part that was hit (its segment); -1 for none.</summary>
        public int UserId { get { return segmentIndex; } }

        /// <summary>The outermost figure of the hit (the one that holds the others); the object when it was drawn on its own.</summary>
        public object Outer()
        {
            if (mFigStackItem == null || mFigStackItem.Length == 0) return obj;
            return mFigStackItem[mFigStackItem.Length - 1].mFigure;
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
        /// <summary>The selection renderer filling this array while it draws.</summary>
        internal RenderSelect Owner;

        /// <summary>Parts of the figure being drawn that it found hit itself; they go to its hit.</summary>
        public void Add(vdArray<RenterSelectObject.SEGMENT_ID> segments)
        {
            if (Owner != null) Owner.AddSegments(segments);
        }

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
                        obj.segments.AddRange(value.segments);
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
}
