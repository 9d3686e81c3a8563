using System;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// An object that gives a hash of its contents (not of its identity), so objects with the same
    /// geometry and properties can be found as equal candidates.
    /// </summary>
    public interface ICompareHash
    {
        /// <summary>
        /// A hash of the contents; equal contents give equal hashes.
        /// </summary>
        int GetCompareHashCode();
    }
}
