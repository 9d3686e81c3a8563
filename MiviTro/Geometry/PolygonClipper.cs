/*
 * Clips polygons given as gPoints contours and converts the results into point lists. A list of
 * contours is folded left to right: each new contour is clipped against the running result with
 * its own operation. The result is turned into triangle strips, which are returned as contours,
 * triangle point lists or a polyface. getCountours and getCountoursTriangles give every output
 * point the z of the first input point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MiviTro.Generics;
using MiviTro.Geometry.GpcWrapper;

namespace MiviTro.Geometry
{
    public static class PolygonClipper
    {
        public static uint StackOverflowLimit = 500;

        /// <summary>
        /// clippoly must be a ClippingPolygon, otherwise null is returned. inputCountours[0] is
        /// read, so inputCountours must hold at least one entry.
        /// </summary>
        public static vdArray<gPoints> getCountours(object clippoly, vdArray<gPoints> inputCountours)
        {
            ClippingPolygon pl = clippoly as ClippingPolygon;

            if (pl == null)
                return null;
            vdArray<gPoints> outputCountours = new vdArray<gPoints>();

            foreach (ClippingVertexList l in pl.ToTristrip().Strip)
                outputCountours.AddItem(l.TriStripToCountour());

            double zVal = 0;
            // z is copied only when the first input contour has points; otherwise the outputs keep
            // the z the conversion produced.
            if (inputCountours[0].Count > 0)
            {
                zVal = inputCountours[0][0].z;

                foreach (gPoints pts in outputCountours)
                {
                    foreach (gPoint p in pts)
                    {
                        p.z = zVal;
                    }

                }
            }

            return outputCountours;
        }

        public static ClippingPolyFace getCountoursPolyface(vdArray<gPoints> inputCountours,
            vdArray<ClippingOperation> operationFlag)
        {
            if (inputCountours == null || inputCountours.Count == 0)
                return null;

            ClippingPolygon toPoly = getCountoursPolygon(inputCountours, operationFlag);
            ClippingPolyFace result = new ClippingPolyFace();
            // The ClippingPolyFace created above is replaced by the conversion result.
            result = toPoly.ToTristrip().ToPolyface();
            return result;
        }

        /// <summary>
        /// Same flow as getCountours, but each strip is kept as its raw strip vertices through
        /// ToPoints instead of being turned into an outline.
        /// </summary>
        public static vdArray<gPoints> getCountoursTriangles(object clippoly, vdArray<gPoints> inputCountours)
        {
            ClippingPolygon pl = clippoly as ClippingPolygon;

            if (pl == null)
                return null;
            vdArray<gPoints> outputCountours = new vdArray<gPoints>();

            foreach (ClippingVertexList l in pl.ToTristrip().Strip)
                outputCountours.AddItem(l.ToPoints());

            double zVal = 0;
            if (inputCountours[0].Count > 0)
            {
                zVal = inputCountours[0][0].z;

                foreach (gPoints pts in outputCountours)
                {
                    foreach (gPoint p in pts)
                    {
                        p.z = zVal;
                    }

                }
            }

            return outputCountours;
        }

        public static object getCountoursPolygonObject(vdArray<gPoints> inputCountours,
            vdArray<ClippingOperation> operationFlag)
        {
            return getCountoursPolygon(inputCountours, operationFlag);
        }

        /// <summary>
        /// Sequentially clip an array of polygons using an array of clipping operator.
        /// </summary>
        /// <param name="inputCountours"></param>
        /// <param name="operationFlag"></param>
        /// <returns></returns>
        internal static ClippingPolygon getCountoursPolygon(vdArray<gPoints> inputCountours,
            vdArray<ClippingOperation> operationFlag)
        {
            if (inputCountours == null || inputCountours.Count == 0)
                return null;

            // The counts must match even though operationFlag[0] is never read, since i starts at
            // 1.
            if (inputCountours.Count != operationFlag.Count)
                throw new Exception("Arrays must have equal size");

            // The stack never holds more than two polygons. Each new contour is pushed, then the
            // pair is popped and the older result is clipped by the newer contour. For contours
            // c0,c1,c2 with flags [-,Union,Diff], the result is (c0 Union c1) Diff c2.
            Stack<ClippingPolygon> cps = new Stack<ClippingPolygon>();

            int i = 1;

            ClippingPolygon p1;
            foreach (gPoints gpts in inputCountours)
            {
                p1 = new ClippingPolygon(gpts);
                cps.Push(p1);

                if (cps.Count == 2)
                {
                    ClippingPolygon p2 = cps.Pop();
                    ClippingPolygon p3 = cps.Pop();
                    cps.Push(p3.Clip(operationFlag[i], p2));
                    i++;
                }
            }

            //Pop the final
            ClippingPolygon p4 = cps.Pop();

            return p4;
        }

        /// <summary>
        /// Sequentially clip an array of polygons using an array of clipping operator.
        /// </summary>
        /// <param name="inputCountours"></param>
        /// <param name="operationFlag"></param>
        /// <returns></returns>
        public static vdArray<gPoints> getClipCountours(vdArray<gPoints> inputCountours,
            vdArray<ClippingOperation> operationFlag)
        {
            if (inputCountours == null || inputCountours.Count == 0)
                return null;

            if (inputCountours.Count != operationFlag.Count)
                throw new Exception("Arrays must have equal size");

            Stack<vdgpcgeo.Poly> clippers = new Stack<vdgpcgeo.Poly>();

            int i = 1;

            foreach (gPoints gpts in inputCountours)
            {
                vdgpcgeo.PolyDefault p1 = new vdgpcgeo.PolyDefault(gpts);
                clippers.Push(p1);

                if (clippers.Count == 2)
                {
                    vdgpcgeo.Poly p2 = clippers.Pop();
                    vdgpcgeo.Poly p3 = clippers.Pop();
                    // p3, the accumulated result, is the subject and p2, the newest contour, is
                    // the clip polygon, so order matters for difference.
                    vdgpcgeo.Poly p4= vdgpcgeo.Clip.clip(vdgpcgeo.Clip.convert(operationFlag[i]),
                        p3, p2, typeof(vdgpcgeo.PolyDefault));
                    clippers.Push(p4);
                    i++;
                }
            }

            //Pop the final
            vdgpcgeo.Poly p5 = clippers.Pop();

            // A difference with an empty polygon leaves p5's shape as it is, and this call is used
            // only to get its triangle-strip form.
            var p6=vdgpcgeo.Clip.clip_tristrip(vdgpcgeo.Clip.OperationType.GPC_DIFF,
                p5,new vdgpcgeo.PolyDefault());

            vdArray<gPoints> result = new vdArray<gPoints>();

            foreach (ClippingVertexList l in p6.Strip)
                result.AddItem(l.TriStripToCountour());

            return result;
        }

        /// <summary>
        /// Builds an outline from a strip by walking the odd indices forward, then the even indices
        /// backward. With 5 points it gives 0,1,3,4,2,0, and with 6 points it gives 0,1,3,5,4,2,0.
        /// The outline ends back on the first point, and z is dropped. At least one point is
        /// required.
        /// </summary>
        public static gPoints TriStripToCountourPoints(gPoints TriStrip)
        {
            int l = TriStrip.Count;
            gPoints gpts = new gPoints();
            gpts.Add(new gPoint(TriStrip[0].x, TriStrip[0].y));
            for (int i = 1; i < l; i += 2)
            {
                gpts.Add(new gPoint(TriStrip[i].x, TriStrip[i].y));
            }

            int temp = l - 1;
            // When l is even, the last index is odd, so the backward walk starts one lower, at the
            // last even index.
            if ((double)(l - 1) % 2 != 0)
                temp--;

            for (int i = temp; i >= 0; i -= 2)
            {
                gpts.Add(new gPoint(TriStrip[i].x, TriStrip[i].y));
            }

            return gpts;
        }
    }
}
