/*
 * Finds a closed boundary polygon, either around a given point or as an outer boundary, from a
 * document's entities. The boundary search itself is delegated to BoundPoly.getBoundaryPoly2, and
 * the polyline it returns is then checked and cleaned here. The public overloads turn boolean
 * options into BoundaryPolyFlags and end in the flag-based method. Each entry point swaps the
 * global linear and point tolerances for the requested equality, tightens them for cleanup, and
 * restores the earlier values before returning.
 */
namespace MiviTro.Render
{
    using System;
    using System.Windows.Forms;
    using MiviTro.Generics;
    using MiviTro.Geometry;
    using MiviTro.Professional.ActionUtilities;
    using MiviTro.Professional.Constants;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdFigures;
    using MiviTro.Professional.vdObjects;

    /// <summary>
    /// Calculates boundary polygons from drawing entities.
    /// </summary>
    public static class BoundaryPoly
    {
        /// <summary>
        /// Bit flags meant to be combined with bitwise OR; each flag is tested separately when the
        /// flags are decoded.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        [Flags]
        public enum BoundaryPolyFlags
        {
            /// <summary>
            /// No flags.
            /// </summary>
            None = 0,
            /// <summary>
            /// Set boundary poly to flat view in X,Y plane
            /// </summary>
            Flat2d = 1,
            /// <summary>
            /// Ignore entities with hatching inner points.
            /// </summary>
            IgnoreHatchedEntities = 2,
            /// <summary>
            /// Remove points in line.
            /// </summary>
            RemoveInlinePoints = 4,
            /// <summary>
            /// Accepts all the passed entities surrounded by a polyline and exclude any entities inside/outside of this polyline.
            /// </summary>
            UseAllPassedEntities = 8
        }

        #region Static Methods
        /// <summary>
        /// Forwards with Flat2d set to false; like every overload, returns null when no valid
        /// boundary is found.
        /// </summary>
        public static Vertexes getBoundaryPoly(gPoint origin, vdDocument document, vdEntities entities, double equality, bool IgnoreHatchedEntities, Keys CancelActionKey)
        {
            return getBoundaryPoly(origin, document, entities, equality, IgnoreHatchedEntities, CancelActionKey, false);
        }

        public static Vertexes getBoundaryPoly(gPoint origin, vdDocument document, vdEntities entities, double equality, bool IgnoreHatchedEntities, Keys CancelActionKey, bool Flat2d)
        {
            // This overload always requests inline-point removal; for example,
            // IgnoreHatchedEntities true and Flat2d false gives flags 4 | 2 = 6.
            BoundaryPolyFlags Flags = BoundaryPolyFlags.RemoveInlinePoints;
            if (IgnoreHatchedEntities)
                Flags |= BoundaryPolyFlags.IgnoreHatchedEntities;
            if (Flat2d)
                Flags |= BoundaryPolyFlags.Flat2d;
            return getBoundaryPoly(origin, document, entities, equality, CancelActionKey, Flags);
        }

        public static Vertexes getBoundaryPoly(gPoint origin, vdDocument document, vdEntities entities, double equality, Keys CancelActionKey, BoundaryPolyFlags Flags)
        {
            bool ignoreHatchedEntities = ((Flags & BoundaryPolyFlags.IgnoreHatchedEntities) != 0);
            bool Flat2d = ((Flags & BoundaryPolyFlags.Flat2d) != 0);
            bool RemoveInlinePoints = ((Flags & BoundaryPolyFlags.RemoveInlinePoints) != 0);
            bool UseAllPassedEntities = ((Flags & BoundaryPolyFlags.UseAllPassedEntities) != 0);

            // A zero equality becomes 1.4 times the active render's pixel size, so a pixel size of
            // 0.5 gives 0.7; this requires ActiveActionRender to be a vdRender.
            if (equality.Equals(0))
                equality = ((vdRender)document.ActiveActionRender).PixelSize * 1.4;
            // The current global tolerances are saved so that they can be restored on every path
            // before the method returns.
            double tmpEquality = Globals.DefaultLinearEquality;
            double tmpPointequality = Globals.DefaultPointEquality;

            Globals.DefaultLinearEquality = equality;
            Globals.DefaultPointEquality = equality;

            Vertexes poly = null;
            vdPolyline pl = null;
            bool ShowHatches = document.GlobalRenderProperties.ShowHatches;
            // Any exception from the search is swallowed: the progress meter is cleared, pl stays
            // null and the method returns null.
            try
            {
                pl = BoundPoly.getBoundaryPoly2(origin, document, entities, equality, ignoreHatchedEntities, CancelActionKey, Flat2d, UseAllPassedEntities, false);
            }
            catch 
            {
                document.MeterProgress.Clear();
            }
            // The saved hatch display setting is reassigned whether or not the search threw.
            document.GlobalRenderProperties.ShowHatches = ShowHatches;

            // The result is kept only when IsvalidBoundPoly returns 0, meaning the polyline is
            // closed within equality and contains origin, or has no vertices.
            if (pl != null && BoundaryPoly.IsvalidBoundPoly(origin, pl, equality) == 0)
            {
                poly = pl.VertexList;
                // From here on, closing and cleanup run with both global tolerances at 1e-8
                // instead of the search tolerance.
                Globals.DefaultLinearEquality = 0.00000001;
                Globals.DefaultPointEquality = 0.00000001;
                poly.makeClosed();
                if (RemoveInlinePoints)
                    poly.RemoveInLinePoints();
                // Equal points are removed after closing and inline removal, so duplicates left by
                // those steps are also dropped.
                poly.RemoveEqualPoints();
            }

            Globals.DefaultLinearEquality = tmpEquality;
            Globals.DefaultPointEquality = tmpPointequality;

            return poly;
        }

        /// <summary>
        /// Works like the flag-based getBoundaryPoly but passes true as the last search argument,
        /// uses a default point as origin and accepts any non-null polyline without the validity
        /// check.
        /// </summary>
        internal static Vertexes getOuterBoundaryPoly(vdDocument document, vdEntities entities, double equality, Keys CancelActionKey, BoundaryPolyFlags Flags)
        {
            bool ignoreHatchedEntities = ((Flags & BoundaryPolyFlags.IgnoreHatchedEntities) != 0);
            bool Flat2d = ((Flags & BoundaryPolyFlags.Flat2d) != 0);
            bool RemoveInlinePoints = ((Flags & BoundaryPolyFlags.RemoveInlinePoints) != 0);
            bool UseAllPassedEntities = ((Flags & BoundaryPolyFlags.UseAllPassedEntities) != 0);

            if (equality.Equals(0))
                equality = ((vdRender)document.ActiveActionRender).PixelSize * 1.4;
            double tmpEquality = Globals.DefaultLinearEquality;
            double tmpPointequality = Globals.DefaultPointEquality;
            
            Globals.DefaultLinearEquality = equality;
            Globals.DefaultPointEquality = equality;

            Vertexes poly = null;
            vdPolyline pl = null;
            gPoint origin = new gPoint();

            bool ShowHatches = document.GlobalRenderProperties.ShowHatches;
            try
            {
                pl = BoundPoly.getBoundaryPoly2(origin, document, entities, equality, ignoreHatchedEntities, CancelActionKey, Flat2d, UseAllPassedEntities, true);
            }
            catch 
            {
                document.MeterProgress.Clear();
            }
            document.GlobalRenderProperties.ShowHatches = ShowHatches;

            if (pl != null)
            {
                poly = pl.VertexList;
                Globals.DefaultLinearEquality = 0.00000001;
                Globals.DefaultPointEquality = 0.00000001;
                poly.makeClosed();
                if (RemoveInlinePoints)
                    poly.RemoveInLinePoints();
                poly.RemoveEqualPoints();
            }

            Globals.DefaultLinearEquality = tmpEquality;
            Globals.DefaultPointEquality = tmpPointequality;

            return poly;
        }

        /// <summary>
        /// Returns 0 when valid, and also for a null polyline or one with no vertices; returns 1
        /// when the start and end points differ by more than equality, and 2 when origin lies
        /// outside the sampled outline.
        /// </summary>
        internal static int IsvalidBoundPoly(gPoint origin,vdPolyline pl, double equality)
        {
            if (pl == null)
                return 0;
            if (pl.VertexList.Count == 0)
                return 0;//Its polyline vertex number is ZERO
            if (!pl.getStartPoint().AreEqual(pl.getEndPoint(),equality))
                return 1;//start point is not equal end point 
            // The inside test uses a Region built from the polyline's sample points, obtained with
            // arguments 0 and 0d.
            Region rg = new Region(pl.GetSamplePoints(0, 0d));
            if (!rg.IsPointInside(origin))
                return 2;//Origin point is not inside polyline
            return 0;
        }
        #endregion Static Methods
    }
}
