/*
 * Compares strings without regard to case, so "Tag" and "TAG" are equal and must hash alike.
 */
using System;
using System.Collections.Generic;

namespace MiviTro.Professional.vdCollections
{
    class vdStringEqualityComparer : IEqualityComparer<String>
    {

        #region IEqualityComparer<string> Members

        public bool Equals(string x, string y)
        {
            return (String.Compare(x, y, true) == 0);
        }

        public int GetHashCode(string obj)
        {
            // Lowercasing makes case-only differences hash equally; obj must be non-null.
            return obj.ToLower().GetHashCode();
        }

        #endregion
    }
}
