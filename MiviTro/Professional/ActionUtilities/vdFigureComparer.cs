/*
 * Compares two collections of the same type and item type and reports, per item, whether it is
 * unchanged, changed, unmatched or not comparable, returning a count of differences or -1 for
 * unusable input. Items of the second collection are indexed twice: by compare hash, which marks
 * equal content, and by a hash of type plus handle id, which marks the same object. The first
 * collection is then walked, and each item consumes one content match if one exists, falling back
 * to a handle match. Live items left unmatched in the second collection are counted at the end.
 */
using System;
using System.Collections.Generic;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;

namespace MiviTro.Professional.ActionUtilities
{
    /// <summary>
    /// Status of one item: sourceobject is the item itself and withobject is its counterpart in the
    /// other collection. IsEmpty means a live item with no counterpart, and IsDeleted means a
    /// placeholder for a deleted item.
    /// </summary>
    class ObjectCompareStatus
    {

        public object sourceobject;
        public object withobject;
        public CompareStatusFlags mStatus = CompareStatusFlags.Empty;

        public bool IsEmpty
        {
            get { return mStatus == CompareStatusFlags.Empty && withobject == null && sourceobject != null; }
        }
        public bool IsDeleted
        {
            get { return mStatus == CompareStatusFlags.Empty && withobject == null && sourceobject == null; }
        }

        public override string ToString()
        {
            return string.Format("{0} - {1}", mStatus, this.sourceobject);
        }

        public enum CompareStatusFlags
        {
            Empty = 0, Same = 1, Different = 2, Incomparable = 3
        }
    }
    static class vdFigureComparer
    {

        /// <summary>
        /// Combines the type's hash and the HandleId hash using the factors 17 and 23 to key items
        /// that are the same object across collections.
        /// </summary>
        static int getobjectHandleHash(IVDHandle obj)
        {
            int hash = 17;
            hash = hash * 23 + obj.GetType().GetHashCode();
            hash = hash * 23 + obj.HandleId.GetHashCode();
            return hash;
        }

        internal static int GetDifferences2(IvdObjectCollection first, IvdObjectCollection second, ProgressMeter progress, out ObjectCompareStatus[] firstflags, out ObjectCompareStatus[] secondflags)
        {
            firstflags = null;
            secondflags = null;
            // -1 is returned for null inputs, the same instance, or collections that differ in
            // type or item type.
            if (first == null || second == null || first == second || first.GetType() != second.GetType() || ((Generics.IItemTypeCollection)first).ItemType != ((Generics.IItemTypeCollection)second).ItemType)
            {
                return -1;
            }
            Type tp = ((Generics.IItemTypeCollection)first).ItemType;
            // The item type must implement all three interfaces, because both loops cast each item
            // to them.
            if (tp.GetInterface("IvdDeleted", true) == null || tp.GetInterface("ICompareHash", true) == null || tp.GetInterface("IVDHandle", true) == null)
            {
                return -1;
            }

            int differences = 0;

            firstflags = new ObjectCompareStatus[first.Count];
            secondflags = new ObjectCompareStatus[second.Count];

            // tmphash maps a compare hash to a list of {item, index} pairs, so duplicate content
            // is matched in order; tmphash2 maps a handle hash to one pair.
            Dictionary<int, Generics.vdArray<Object>> tmphash = new Dictionary<int, Generics.vdArray<Object>>();
            Dictionary<int, Object> tmphash2 = new Dictionary<int, Object>();
            for (int i = 0; i < second.Count; i++)
            {
                object t1 = second.Item(i);
                if (((IvdDeleted)t1).Deleted)
                {
                    // Deleted items get an empty status without a source, so IsDeleted is true and
                    // they are not counted.
                    secondflags[i] = new ObjectCompareStatus();
                    continue;
                }

                secondflags[i] = new ObjectCompareStatus() { sourceobject = t1 };
                int hash = ((ICompareHash)t1).GetCompareHashCode();
                // A compare hash of 0 marks the item as incomparable; it is never indexed or
                // matched and is not counted as a difference.
                if (hash == 0)
                {
                    secondflags[i] = new ObjectCompareStatus() { mStatus = ObjectCompareStatus.CompareStatusFlags.Incomparable, sourceobject = t1 };
                    continue;
                }

                if (!tmphash.ContainsKey(hash))
                {
                    tmphash.Add(hash, new Generics.vdArray<object>(new object[] { new object[] { t1, i } }));
                }
                else
                {
                    tmphash[hash].AddItem(new object[] { t1, i });
                }
                int indexhash = getobjectHandleHash((IVDHandle)t1);
                tmphash2.Add(indexhash, new object[] { t1, i });
            }
            if (progress != null)
            {
                progress.start("Compare Drawings", first.Count);
            }
            for (int k = 0; k < first.Count; k++)
            {
                if (progress != null)
                    progress.Progress();

                object o = first.Item(k);
                if (((IvdDeleted)o).Deleted)
                {
                    firstflags[k] = new ObjectCompareStatus();
                    continue;
                }

                int id = ((ICompareHash)o).GetCompareHashCode();
                if (id == 0)
                {
                    firstflags[k] = new ObjectCompareStatus() { mStatus = ObjectCompareStatus.CompareStatusFlags.Incomparable, sourceobject = o };
                    continue;
                }
                if (tmphash.ContainsKey(id))
                {
                    // The first waiting pair is consumed, so each second item matches at most
                    // once; for example, two identical second items at indexes 3 and 7 pair with
                    // the first two equal items in order, and a third equal item gets no content
                    // match.
                    object[] o2_2 = (object[])tmphash[id][0];
                    int indextmp = (int)o2_2[1];
                    firstflags[k] = new ObjectCompareStatus() { mStatus = ObjectCompareStatus.CompareStatusFlags.Same, withobject = o2_2[0], sourceobject = o };
                    secondflags[indextmp] = new ObjectCompareStatus() { mStatus = ObjectCompareStatus.CompareStatusFlags.Same, withobject = o, sourceobject = o2_2[0] };
                    tmphash[id].RemoveAt(0);
                    if (tmphash[id].Count == 0)
                    {
                        tmphash.Remove(id);
                    }
                }
                else
                {
                    // With no content match, the same type and handle id means the same object
                    // with changed content, counted as one difference for the pair.
                    int ikey = getobjectHandleHash((IVDHandle)o);
                    if (tmphash2.ContainsKey(ikey))
                    {
                        object[] o2_2 = (object[])tmphash2[ikey];
                        int indextmp = (int)o2_2[1];
                        firstflags[k] = new ObjectCompareStatus() { mStatus = ObjectCompareStatus.CompareStatusFlags.Different, withobject = o2_2[0], sourceobject = o };
                        secondflags[indextmp] = new ObjectCompareStatus() { mStatus = ObjectCompareStatus.CompareStatusFlags.Different, withobject = o, sourceobject = o2_2[0] };
                        differences++;
                        // The matched second item is removed from the content lists so a later
                        // first item cannot also mark it Same.
                        int h2 = ((ICompareHash)o2_2[0]).GetCompareHashCode();
                        if (tmphash.ContainsKey(h2))
                        {
                            Generics.vdArray<Object> q = tmphash[h2];
                            for (int j = 0; j < q.Count; j++)
                            {
                                if ((int)((object[])q[j])[1] == indextmp) { q.RemoveAt(j); break; }
                            }
                            if (q.Count == 0) tmphash.Remove(h2);
                        }
                    }
                    else
                    {
                        // No match of either kind leaves an empty status with a source, counted as
                        // a difference.
                        firstflags[k] = new ObjectCompareStatus() { sourceobject = o };
                        differences++;
                    }
                }
            }

            if (progress != null)
            {
                progress.stop();
            }
            // Live unmatched second items are counted here; for example, first {A,B} against
            // second {A,B',C}, where B' shares B's handle, gives B Different plus C unmatched, for
            // a total of 2.
            foreach (ObjectCompareStatus ss in secondflags)
            {
                if (ss.IsEmpty)
                    differences++;
            }
            return differences;
        }
    }


}
