namespace MiviTro.SolidModel
{
    /// <summary>
    /// The operation of <see cref="Pface3pt.Combine"/>. For each operation Combine keeps the parts
    /// of mesh A and of mesh B as follows; the rest is marked deleted.
    /// </summary>
    public enum BooleanOperation
    {
        /// <summary>
        /// All of A and all of B, without splitting.
        /// </summary>
        kUnion,
        /// <summary>
        /// A inside or on B, and B inside A.
        /// </summary>
        kDifference,
        /// <summary>
        /// A outside B, and B inside A.
        /// </summary>
        kExclusiveOr,
        /// <summary>
        /// A outside or on B, and B outside A.
        /// </summary>
        kMinimum,
        /// <summary>
        /// A inside B, and B outside A.
        /// </summary>
        kIntersection,
        /// <summary>
        /// A inside or on B; B is not added.
        /// </summary>
        kInsert
    }
}
