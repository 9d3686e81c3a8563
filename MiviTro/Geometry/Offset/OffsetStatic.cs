using System;


namespace MiviTro.Geometry.Offset
{
    /// <summary>
    /// Static class comprised of functions to offset polylines.
    /// A polyline is an  object that consists of line and arc segments. Offset means creating a copy of an existing polyline 
    /// at a constant distance, extending or shortening it as needed to join it continuously. 
    /// </summary>
    public static class OffsetStatic
    {
        #region Flags
        /// <summary>
        /// flags passed to arcs tesselation
        /// </summary>
        public static OffsetFlag OffsetFlags
        {
            get
            {
                return mOffsetFlag;
            }
            set
            {
                mOffsetFlag = value;
            }
        }
        private static OffsetFlag mOffsetFlag = OffsetFlag.TryKeepInLinePoints;
        /// <summary>
        /// Offset flags
        /// </summary>
        [Flags]
        [System.Runtime.InteropServices.ComVisible(true)]
        public enum OffsetFlag
        {
            /// <summary>
            /// none
            /// </summary>
            None = 0x0000,
            /// <summary>
            /// Terminate tesselation on last arc point. Set this flag to try to create an arc with circumference exactly at the last arc point.
            /// </summary>
            TryKeepInLinePoints = 0x0001,
        }
        #endregion

        /// <summary>
        /// Offset all the polyine segments (line & arcs) of the <see cref="Vertexes"/> with the <paramref name="offset"/> value. 
        /// </summary>
        /// <param name="verts">Vertexes of the polyline to offset</param>
        /// <param name="offset">Offset value</param>
        /// <returns>The offset polyline for offset connected polyline segments (arcs and lines)</returns>
        public static MiviTro.Generics.vdArray<Vertexes> Offset(Vertexes verts, double offset)
        {
            return OffsetStatic.Offset(verts, null, offset);

        }
        /// <summary>
        /// Tests self-intersection with point and linear tolerances of 0.0001, then restores the
        /// previous global values so later geometry work keeps the caller's tolerances.
        /// </summary>
        private static bool SelfIntersect(MiviTro.Geometry.Vertexes verts)
        {
            double OldPointEquality = Globals.DefaultPointEquality;
            double OldLinearEquality = Globals.DefaultLinearEquality;
            Globals.DefaultPointEquality = 0.0001;
            Globals.DefaultLinearEquality = 0.0001;
            var intersect1 = verts.SelfIntersect();
            Globals.DefaultPointEquality = OldPointEquality;
            Globals.DefaultLinearEquality = OldLinearEquality;
            return intersect1;
        }
        /// <summary>
        /// Offset all the polyine segments (line & arcs) of the <see cref="Vertexes"/> with the <paramref name="offset"/> value. 
        /// </summary>
        /// <param name="verts">Vertexes of the polyline to offset</param>
        /// <param name="lineSegments">Vertexes of the segmented lines to offset</param>
        /// <param name="offset">Offset value</param>
        /// <returns>The offset polyline for offset connected polyline segments (arcs and lines)</returns>
        public static MiviTro.Generics.vdArray<Vertexes> Offset(Vertexes verts, Vertexes lineSegments, double offset)
        {
            MiviTro.Generics.vdArray<Vertexes> res = null;
            // Fewer than two vertices cannot form a segment, so null is returned. A null verts is
            // allowed and falls through to lineSegments.
            if (verts != null && verts.Count < 2) return res;
            bool hasArcs = verts != null && verts.HasBulges();
            if (verts != null && (PlineOperations.UseAdvancedAlgorithm & PlineOperations.AdvancedAlgorithm.UseOffset) != 0)
            {
                // Uses the same 0.0001 tolerance as the self-intersection test in the fallback.
                var result = PlineOperations.NewOffset(PlineOperations.OffsetFlags.None, 0.0001, verts, offset, out res);
                // A negative result skips the advanced output and uses the fallback methods.
                if (result >= 0)
                {
                    // A successful advanced result is returned when it is null, has several
                    // pieces, or is one piece with no more vertices than the input. It is also
                    // always returned when the input has arcs or more than 256 vertices. Otherwise
                    // the fallback methods below run.
                    if ((res == null || res.Count > 1 || (res.Count == 1 && res[0].Count <= verts.Count))
                        || hasArcs || verts.Count > 256)
                    {
                        return res;
                    }
                }
            }
            // Stays null when the polyline has no bulges, so the straight-segment methods handle
            // it.
            Vertexes arcToOffset = null;
            if (hasArcs)
            {
                arcToOffset = OffsetArcs.getOffsetArcs(verts, offset);
            }
            // The arc-aware offset is used only when it has at least two vertices and does not
            // cross itself. Otherwise the straight-segment offset is used, preferring lineSegments
            // over verts.
            if (arcToOffset != null && arcToOffset.Count > 1 && !SelfIntersect(arcToOffset))
            {
                res = new Generics.vdArray<Vertexes>();
                res.AddItem(arcToOffset);
            }
            else if (lineSegments != null)
            {
                res = OffsetLines.getOffsetLines(lineSegments, offset);
            }
            else if (verts != null)
            {
                res = OffsetLines.getOffsetLines(verts, offset);
            }

            // Null when the advanced method is disabled or failed and both verts and lineSegments
            // are null.
            return res;

        }


        /// <summary>
        /// Gets the polyline starting/ending point width attributes of the polyline segments (constant width vs double widths). 
        /// </summary>
        /// <param name="_verts">Vertexes of the polyline offset</param>
        /// <param name="isClosed">Whether the polyline is closed.</param>
        /// <param name="constantWidth">The constant width of the polyline. If the <paramref name="widths"/> is null 
        /// the weights of the segments of the offset polyline are calculated from this value</param>
        /// <param name="widths">The segment widths. If these are not null they are used as starting/ending points of the offset polyline segments</param>
        /// <param name="curveResolution">Curve resolution of arc segments</param>
        /// <param name="pixelSize">Pixel size.</param>
        /// <param name="SegmentsFlag">An array of flags for the segments of the offset polyline. 
        /// Segment flags indicate whether the width is constant or starting and ending points.</param>
        /// <returns>An array of polylines</returns>
        public static MiviTro.Generics.vdArray<gPoints> getPolyWidth(Vertexes _verts, bool isClosed, double constantWidth, DoubleArray widths, int curveResolution, double pixelSize, out MiviTro.Generics.vdArray<int> SegmentsFlag)
        {
            return OffsetArcs.getPolyWidth(_verts, isClosed, constantWidth, widths, curveResolution, pixelSize, out SegmentsFlag);

        }

    }
}
