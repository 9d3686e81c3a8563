using System.Runtime.InteropServices;

namespace MiviTro.Render
{
    /// <summary>
    /// Which entity a pick takes when several lie under the cursor, and whether the entities
    /// inside block references are taken.
    /// </summary>
    [ComVisible(true)]
    public enum PickEntityMode
    {
        /// <summary>The renderer decides: the entity drawn last on top.</summary>
        Auto = 0,
        /// <summary>The entity drawn last.</summary>
        LatestEntity = 1,
        /// <summary>The wire geometry is tested first and the shaded faces after it.</summary>
        ObjectGeometricThenShaded = 2,
        /// <summary>The entity nearest to the cursor.</summary>
        Smart = 3,
        /// <summary>Block references are picked at their insertion point.</summary>
        InsertPoint = 4,
        /// <summary>The entities inside block references are taken as well.</summary>
        ALSO_BLOCK_REFERENCES = 5,
        /// <summary>The entity whose grip is under the cursor.</summary>
        gripOriented = 6,
    }
}
