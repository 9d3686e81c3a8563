/*
 * COM-visible contracts for comparing two drawings. The settings interface holds the highlight
 * colors, a fade for objects that differ, a decimal precision and a collection limit. The results
 * interface gives, for each of the two drawings, selections of common, exclusive, modified and
 * incomparable objects, plus a count of differences.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;
using System.Drawing;
using MiviTro.Professional.Constants;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("FF9FDE50-8A60-45F8-84D4-CE2F93DC62DB")]
    public interface IvdCompareDocumentSettings
    {
        Color SameObjectsColor { get; set; }
        /// <summary>
        /// A byte, so the fade ranges from 0 to 255.
        /// </summary>
        byte DifferentObjectsFadeEffect { get; set; }
        Color IncomparableObjectsColor { get; set; }
        Color NoMatchingObjectsColor1 { get; set; }
        Color NoMatchingObjectsColor2 { get; set; }
        Color RectangleColor { get; set; }
        int DecimalPrecision { get; set; }
        int CollectionLimit { get; set; }
    }

    /// <summary>
    /// Eight get-only selections, four per drawing.
    /// </summary>
    [ComVisible(true), Guid("6C511ADD-1F30-4323-AE30-9BF640E6C4FD")]
    public interface IvdCompareResults
    {
        vdSelection Drawing1Common { get; }
        vdSelection Drawing1Exclusive { get; }
        vdSelection Drawing1Modified { get; }
        vdSelection Drawing1Incomparable { get; }
        vdSelection Drawing2Common { get; }
        vdSelection Drawing2Exclusive { get; }
        vdSelection Drawing2Modified { get; }
        vdSelection Drawing2Incomparable { get; }
        /// <summary>
        /// NumberofDiffs is a plain int count, given beside the selections.
        /// </summary>
        int NumberofDiffs { get; }
        string ToString();
    }
}
