/*
 * Maps elevations to colors and returns, for any elevation, either the exact stored color or a
 * color interpolated between neighboring entries. Entries come from SetAt, Add, DeSerialize, or
 * the nested pair objects, all of which write the same sorted list. Serialize writes the two
 * flags, then one "elevation,R,G,B" text item per entry, and DeSerialize parses those items back.
 * Enumeration yields pair objects bound to this collection, so edits made through them change the
 * stored entries.
 */
using System;
using System.Collections.Generic;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using MiviTro.Geometry;
using System.Drawing.Design;

namespace MiviTro.Render
{
    [TypeConverter(typeof(vdBaseObjectExpandableObjectConverter))]
    [Editor(typeof(vdCollectionDialogEditorNOSorted), typeof(UITypeEditor))]
    [ComVisible(true), Guid("8354A437-1585-4c79-A2FC-099A2238B5BC"), ComDefaultInterface(typeof(IElevatedGradientColors)), ClassInterface(ClassInterfaceType.None)]
    public class ElevatedGradientColors : BaseObject, IElevatedGradientColors, IElevatedColors, IVDSerialise, System.Collections.IEnumerable, ICloneable
    {

        private bool mIgnoreForWireEdges;

        public bool IgnoreForWireEdges
        {
            get { return mIgnoreForWireEdges; }
            set { mIgnoreForWireEdges = value; }
        }

        private bool mIsIndexed;

        public bool IsIndexed
        {
            get { return mIsIndexed; }
            set { mIsIndexed = value; }
        }

        /// <summary>
        /// Kept sorted by elevation, so Elevations comes out ascending, which the segment search in
        /// GetAt relies on. Setting an existing key replaces its color instead of adding a
        /// duplicate.
        /// </summary>
        SortedList<double, Color> mItems = new SortedList<double, Color>();

        public ElevatedGradientColors()
        {
        }

        public int Count
        {
            get { return mItems.Count; }
        }


        [XmlIgnore]
        public DoubleArray Elevations
        {
            get
            {
                DoubleArray dblArray = new DoubleArray();
                foreach (KeyValuePair<double, Color> kv in mItems)
                {
                    dblArray.Add(kv.Key);
                }
                return dblArray;
            }
        }

        /// <summary>
        /// An exact key match returns the stored color, or defaultValue if that color is empty. An
        /// indexed collection or an empty one returns defaultValue for any other elevation.
        /// Otherwise the result comes from linear RGB interpolation inside the range, or the end
        /// entry's color outside it.
        /// </summary>
        public Color GetAt(double Elevation, Color defaultValue)
        {
            if (mItems.ContainsKey(Elevation))
            {
                Color col = mItems[Elevation];
                if (col.IsEmpty)
                    return defaultValue;
                return col;
            }
            if (IsIndexed)
                return defaultValue;
            if (mItems.Count == 0)
                return defaultValue;
            // Elevations builds a fresh array on each read, so it is taken once here.
            DoubleArray elevations = Elevations;
            // Starting at the range ends means an elevation outside the range finds no segment and
            // falls into one of the clamping branches below.
            double min = elevations[0], max = elevations[elevations.Count - 1];
            for (int i = 0; i < elevations.Count - 1; i++)
            {
                if (Elevation >= elevations[i] && Elevation <= elevations[i + 1])
                {
                    min = elevations[i];
                    max = elevations[i + 1];
                    break;
                }
            }
            // Example: entries at 0 and 100, Elevation -5, gives min 0, so the color stored at 0
            // is returned unchanged.
            if (Elevation < min)
                return mItems[min];
            else if (Elevation > max)
                return mItems[max];
            else
            {
                Color colorMin = mItems[min], colorMax = mItems[max];
                // With a single entry, min equals max, but a non-matching elevation is then below
                // or above it and takes a clamping branch, so this division is not reached with a
                // zero span.
                double dif = (Elevation - min) / (max - min);
                // Example: 0→(0,0,0) and 100→(200,100,50) at Elevation 25 gives dif 0.25 and
                // (50,25,12). The byte casts drop the fraction, so 12.5 becomes 12.
                return vdGdiPenStyle.FromArgb((byte)(colorMin.R + (colorMax.R - colorMin.R) * dif),
                    (byte)(colorMin.G + (colorMax.G - colorMin.G) * dif),
                    (byte)(colorMin.B + (colorMax.B - colorMin.B) * dif));
            }
        }

        public void SetAt(double Elevation, Color colorValue)
        {
            mItems[Elevation] = colorValue;
        }


        [XmlIgnore]
        public Color this[double ElevationKey]
        {
            get
            {
                // Passing Color.Empty as the default lets callers tell "no color" apart from any
                // real color.
                return GetAt(ElevationKey, Color.Empty);
            }
        }

        public void Clear()
        {
            mItems.Clear();
        }

        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(IsIndexed, "IsIndexed");
            serializer.Serialize(IgnoreForWireEdges, "IgnoreForWireEdges");
            foreach (KeyValuePair<double, Color> kv in mItems)
            {
                // Only R, G and B are written, so alpha is not kept through serialization.
                serializer.Serialize(string.Format("{0},{1},{2},{3}",
                    Serializer.DoubleToString(kv.Key, serializer.DoublePrecisionFormat),
                    kv.Value.R.ToString(), kv.Value.G.ToString(), kv.Value.B.ToString()), "_Item");
            }
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "_Item" && value != null && value is string)
            {
                // Expects exactly the four comma-separated fields written by Serialize. Fields 1
                // to 3 must parse as bytes (0 to 255).
                string[] line = ((string)value).Split(',');
                double elevation = double.Parse(line[0], MiviTro.Serialize.Activator.GetNumberFormat());
                Color col = vdGdiPenStyle.FromArgb(byte.Parse(line[1]), byte.Parse(line[2]), byte.Parse(line[3]));
                mItems[elevation] = col;
            }
            else if (fieldname == "IsIndexed")
                IsIndexed = (bool)value;
            else if (fieldname == "IgnoreForWireEdges")
                IgnoreForWireEdges = (bool)value;
            else return false;
            return true;
        }

        #region ICloneable Members

        /// <summary>
        /// Color is a struct, so the copied entries do not share state with this instance.
        /// </summary>
        public object Clone()
        {
            ElevatedGradientColors other = new ElevatedGradientColors();
            other.IsIndexed = IsIndexed;
            other.IgnoreForWireEdges = IgnoreForWireEdges;
            foreach (KeyValuePair<double, Color> kv in mItems)
            {
                other.mItems[kv.Key] = kv.Value;
            }
            return other;
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Snapshots the current keys. Each pair reads and writes its color through this collection
        /// rather than holding a copy.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            vdArray<vdElevatedGradientColorKeyValuePair> elements = new vdArray<vdElevatedGradientColorKeyValuePair>();
            foreach (KeyValuePair<double, Color> kv in mItems)
            {
                elements.AddItem(new vdElevatedGradientColorKeyValuePair(this, kv.Key));
            }
            return elements.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Only pair objects are accepted, and anything else is ignored. A detached pair supplies
        /// its locally stored color.
        /// </summary>
        public void Add(object item)
        {
            vdElevatedGradientColorKeyValuePair pair = item as vdElevatedGradientColorKeyValuePair;
            if (pair == null)
                return;
            mItems[pair.Key] = pair.Value;
        }

        /// <summary>
        /// Created without an owner, the pair holds its own key and color. Created with an owner,
        /// its key is fixed and its Value is a live view of the owner's entry.
        /// </summary>
        public class vdElevatedGradientColorKeyValuePair
        {

            double mKey;

            ElevatedGradientColors mOwner;

            Color mColor = Color.Empty;

            public vdElevatedGradientColorKeyValuePair()
            {
                
            }

            public vdElevatedGradientColorKeyValuePair(ElevatedGradientColors owner, double key)
            {
                this.mKey = key;
                this.mOwner = owner;
            }

            [MiviTro.Serialize.ScriptSerialize]
            [Browsable(false)]
            public double Key
            {
                get { return mKey; }
                set
                {
                    // Key changes are ignored once the pair is bound, so the key cannot drift from
                    // the owner entry it refers to.
                    if(mOwner==null)
                        mKey = value;
                }
            }
            [MiviTro.Serialize.ScriptSerialize]
            [Browsable(true)]
            public Color Value
            {
                get
                {
                    if (mOwner == null)
                        return mColor;
                    return mOwner.GetAt(Key, Color.Empty);
                }
                set
                {
                    // Also stored locally so a detached pair keeps the value. For a bound pair the
                    // owner's entry is what reads return.
                    mColor = value;
                    if (mOwner != null)
                        this.mOwner.SetAt(Key, value);
                }
            }

            public override string ToString()
            {
                return Key.ToString();
            }

        }

    }
}
