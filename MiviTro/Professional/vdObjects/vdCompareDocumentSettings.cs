/*
 * Holds display settings for comparing two documents: five colors and a byte fade amount kept per
 * instance with fixed defaults, plus two numeric limits that are not kept in the instance but read
 * and written through static members of MiviTro.Geometry.Globals. Because of that, setting
 * DecimalPrecision or CollectionLimit on any instance changes the value seen by every other
 * instance and by any code reading those globals. Both limits are clamped on write, so
 * out-of-range input is corrected silently rather than rejected.
 */
using MiviTro.Geometry;
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdCompareDocumentSettings))]
    [Guid("62C45E28-CD8E-4B10-952D-5E3BE5CB8C22")]
    [System.ComponentModel.TypeConverter(typeof(MiviTro.Serialize.vdBaseObjectExpandableObjectConverter))]
    public class vdCompareDocumentSettings: IvdCompareDocumentSettings
    {
        private System.Drawing.Color mSameObjectsColor = System.Drawing.Color.Gray;
        /// <summary>
        /// Stored as a byte, so the setter accepts only 0 to 255; the default is 25 and the setter
        /// applies no further check.
        /// </summary>
        private byte mDifferentObjectsFadeEffect = 25;
        private System.Drawing.Color mIncomparableObjectsColor = System.Drawing.Color.LightGray;
        private System.Drawing.Color mNoMatchingObjectsColor1 = System.Drawing.Color.Red;
        private System.Drawing.Color mNoMatchingObjectsColor2 = System.Drawing.Color.Green;
        private System.Drawing.Color mRectangleColor = System.Drawing.Color.Yellow;

        public System.Drawing.Color SameObjectsColor
        {
            get
            {
                return mSameObjectsColor;
            }
            set
            {
                mSameObjectsColor = value;
            }
        }

        public byte DifferentObjectsFadeEffect
        {
            get
            {
                return mDifferentObjectsFadeEffect;
            }
            set
            {
                mDifferentObjectsFadeEffect = value;
            }
        }

        public System.Drawing.Color IncomparableObjectsColor
        {
            get
            {
                return mIncomparableObjectsColor;
            }
            set
            {
                mIncomparableObjectsColor = value;
            }
        }

        public System.Drawing.Color NoMatchingObjectsColor1
        {
            get
            {
                return mNoMatchingObjectsColor1;
            }
            set
            {
                mNoMatchingObjectsColor1 = value;
            }
        }

        public System.Drawing.Color NoMatchingObjectsColor2
        {
            get
            {
                return mNoMatchingObjectsColor2;
            }
            set
            {
                mNoMatchingObjectsColor2 = value;
            }
        }

        public System.Drawing.Color RectangleColor
        {
            get
            {
                return mRectangleColor;
            }
            set
            {
                mRectangleColor = value;
            }
        }

        /// <summary>
        /// Backed by the shared global rather than a field; the setter clamps to 0..12, so 15 is
        /// stored as 12 and -3 as 0, while the getter returns whatever the global currently holds.
        /// </summary>
        public int DecimalPrecision
        {
            get
            {
                return MiviTro.Geometry.Globals.CompareDecimalPrecision;
            }
            set
            {
                MiviTro.Geometry.Globals.CompareDecimalPrecision = Math.Max(0, Math.Min(12, value));
            }
        }

        /// <summary>
        /// Also backed by a shared global; only a lower bound of 0 is applied, so -5 becomes 0 and
        /// any positive value, however large, is kept as given.
        /// </summary>
        public int CollectionLimit
        {
            get
            {
                return MiviTro.Geometry.Globals.CompareCollectionLimit;
            }
            set
            {
                MiviTro.Geometry.Globals.CompareCollectionLimit = Math.Max(0, value);
            }
        }
    }
}
