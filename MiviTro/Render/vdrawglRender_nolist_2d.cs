/*
 * Two-dimensional wireframe renderer on top of the no-list renderer: lights, section clips, alpha
 * blending, edge passes and mapped images are reported unsupported or ignored, and the render mode
 * is fixed to Wire2d. Each drawing method follows the same sequence: return early when
 * TestDrawBreak reports a break, build a native element with ElementInit, feed vertices through
 * ElementSetVertex, issue ElementDraw, and finish with TestTimerEvent. When ElementInit returns a
 * zero pointer, that primitive is silently skipped. Polyface drawing walks a face list in groups
 * of five and switches palette pen styles as the style index changes, then restores the pen-style
 * stack.
 */
using System;

using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.DrawElements;
using static MiviTro.Render.vdglTypes;



namespace MiviTro.Render
{
	/// <summary>
	//   2d οθόνη χωρίς λίστες
	/// </summary>
	internal class vdrawglRender_nolist_2d : vdrawglRender_nolist 
	{
		
		public vdrawglRender_nolist_2d(vdRender OriginalRender)
			:base(OriginalRender)
		{
		}

		
		#region Properties

        public override bool SupportLights
        {
            get { return false; }
        }
        public override bool SupportSectionClips
        {
            get { return false; }
        }
        public override bool IsWire2d
        {
            get { return true; }
        }

		#endregion

        /// <summary>
        /// Section clipping is a no-op here, matching SupportSectionClips returning false.
        /// </summary>
        public override void ClearAllSectionClips()
        {
            //do nothing
        }
        public override void ApplySectionClips(ISectionClips sections)
        {
            //do nothing
        }


        internal override bool SupportAlphaBlending
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returning false reports that no blending pass was started, consistent with
        /// SupportAlphaBlending being false.
        /// </summary>
        public override bool StartBlendingRender()
        {
            return false;
        }
        public override void StopBlendingRender()
        {
        }
        public override bool StartEdgeRender()
        {
            return false;
        }
        public override void StopEdgeRender()
        {
        }

        public override vdRender.Mode RenderMode
        {
            get
            {
                return vdRender.Mode.Wire2d;
            }
        }

        public override void DrawBindMappedImageList(IRenderListItem sender, ISupportdMappedImages polyface)
        {
            //do nothing . no images supported
        }


        /// <summary>
        /// Draws a thick polyline as vertical side walls, one quad per segment, extruded along z by
        /// the thickness.
        /// </summary>
        public override void DrawPLine(object sender, gPoints points, double thickness, vdRender.PolylineFlag plineFlag)
        {
            if (this.TestDrawBreak())
                return;

            // With zero thickness, or a view looking straight along the z axis (where the walls
            // would be seen edge-on), the plain polyline overload is used instead.
            if (Globals.AreEqual(thickness, 0, Globals.DefaultLinearEquality)
                || this.ViewDir.Equals(0, 0, 1, Globals.DefaultVectorEquality)
                || this.ViewDir.Equals(0, 0, -1, Globals.DefaultVectorEquality))
            {
                DrawPLine(sender, points);
                return;
            }

            vdglTypes.FLAG_ELEMENT element_flag = FLAG_ELEMENT.PRIMITIVE_QUADS;

            gPoint pt1 = new gPoint();
            gPoint pt1b = new gPoint();
            gPoint pt2 = new gPoint();
            gPoint pt2b = new gPoint();


            // pt1 and pt1b hold the previous vertex at its base and raised by thickness. For
            // points (0,0,0),(10,0,0) and thickness 2 the first quad is
            // (0,0,0),(10,0,0),(10,0,2),(0,0,2).
            pt1.CopyFrom(points[0]);
            pt1b.CopyFrom(points[0]); pt1b.z += thickness;


            for (int i = 1; i < points.Count; i++)
            {

                if (this.TestDrawBreak())
                    break;

                pt2.CopyFrom(points[i]);
                pt2b.CopyFrom(points[i]); pt2b.z += thickness;

                // Vertices are sent in the order pt1, pt2, pt2b, pt1b so they go round the quad's
                // outline instead of crossing it.
                IntPtr pElement = ElementInit(sender, element_flag, -1);
                if (pElement != IntPtr.Zero)
                {
                    ElementSetVertex(this.vdContext, pElement, pt1, vdglTypes.FLAG_VERTEX.DEFAULT, -1);
                    ElementSetVertex(this.vdContext, pElement, pt2, vdglTypes.FLAG_VERTEX.DEFAULT, -1);
                    ElementSetVertex(this.vdContext, pElement, pt2b, vdglTypes.FLAG_VERTEX.DEFAULT, -1);
                    ElementSetVertex(this.vdContext, pElement, pt1b, vdglTypes.FLAG_VERTEX.DEFAULT, -1);

                    ElementDraw(this.vdContext, pElement);
                }

                // Values are copied rather than references assigned, so pt1 and pt2 stay separate
                // objects; otherwise the next CopyFrom into pt2 would also move pt1.
                pt1.CopyFrom(pt2);
                pt1b.CopyFrom(pt2b);
            }


            TestTimerEvent();
        }


        /// <summary>
        /// Material bind, material matrix and polygon type are not used here; every point becomes
        /// one vertex of a single element built with the caller's flag.
        /// </summary>
        internal override void  Pure_DrawSolidPolygon(object sender, ImageBind materilaBind, Matrix materialMatrix, gPoints ptfs, vdRender.PolygonType ptype, vdglTypes.FLAG_ELEMENT eflag)
        {
            IntPtr pElement = ElementInit(sender, eflag, -1);
            if (pElement != IntPtr.Zero)
            {
                for (int i = 0; i < ptfs.Count; i++)
                    ElementSetVertex(this.vdContext, pElement, ptfs[i], vdglTypes.FLAG_VERTEX.DEFAULT, -1);
                ElementDraw(this.vdContext, pElement);
            }
        }


        public override void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
        {
            if (this.TestDrawBreak())
                return;

            vdglTypes.FLAG_ELEMENT flag = FLAG_ELEMENT.ENABLE_BORDERLINES | FLAG_ELEMENT.PRIMITIVE_BUFFER;
            gPoints points = inpoints;

            // A triangle strip is converted with gPointsFromTriangleStrip, and TRIANGLE_STRIP is
            // added to the element flag.
            if (ptype == vdRender.PolygonType.TriangleStrip)
            {
                flag |= FLAG_ELEMENT.TRIANGLE_STRIP;
                points = gPoints.gPointsFromTriangleStrip(inpoints);
            }

            // When no material is bound and the printing fill style is neither UseObject nor
            // Solid, grHatch fills the polygon and the element path is skipped.
            if (this.PenStyle.MaterialBind == null && PenStyle.PrintingExtra != null && PenStyle.PrintingExtra.FillStyle!=PSFillStyleFlag.UseObject  && PenStyle.PrintingExtra.FillStyle!=PSFillStyleFlag.Solid)
            {
                grHatch.FillPolygon(sender, this, PenStyle.PrintingExtra.FillStyle, points);

                TestTimerEvent();
                return;
            }

            Pure_DrawSolidPolygon(sender,null,null,points, ptype, flag);

            TestTimerEvent();
        }




        /// <summary>
        /// An empty ring list returns before any pattern is bound or element created.
        /// </summary>
        internal override void DrawHatchedPolyPolygon(object sender, Generics.vdArray<gPoints> inpoints, grPattern pattern, gPoint origin, vdglTypes.FLAG_ELEMENT eflag, bool forcePolygonClip, Vector normal)
        {
            if (this.TestDrawBreak())
                return;

            if (inpoints.Count == 0)
                return;

            IntPtr hPattern = BindPattern(pattern);

            IntPtr pElement = this.ElementInit(sender,eflag, -1);
            if (pElement != IntPtr.Zero)
            {
                // A null origin anchors the pattern at 0,0,0.
                if (origin != null)                    
                    this.vdgl.ElementSetPattern(this.vdContext, pElement, hPattern, origin.x,origin.y,origin.z);
                else
                    this.vdgl.ElementSetPattern(this.vdContext, pElement, hPattern, 0,0,0);

                for (int i = 0; i < inpoints.Count; i++)
                {
                    for (int j = 0; j < inpoints[i].Count; j++)
                    {
                        // END_OF_POLY marks the last vertex of each ring, so several rings share
                        // one element yet stay separate loops; with rings of 4 and 3 points, the
                        // 4th and 7th vertices sent carry the flag.
                        this.ElementSetVertex(this.vdContext, pElement, inpoints[i][j], FLAG_VERTEX.DEFAULT | (j == inpoints[i].Count - 1 ? FLAG_VERTEX.END_OF_POLY : 0), -1);
                    }
                }
                this.ElementDraw(this.vdContext, pElement);
            }

            TestTimerEvent();
        }



        /// <summary>
        /// FaceList holds five integers per face: four 1-based vertex indices, where a negative
        /// sign sets INVIS on that vertex, followed by a palette style index. For a face of
        /// 1,-2,3,4,5, vertices 1 to 4 are used, vertex 2 is invisible, and style 5 is applied.
        /// </summary>
        internal override DrawStatus SimpleDrawPolyface(object sender, Int32Array FaceList, gPoints VertexList, bool isMappedImagesCreateList)
        {
            if (this.TestDrawBreak())
                return StatusDraw;

            int i = 0;

            int v1,v2,v3,v4;

            gPoint p1, p2, p3, p4;

            int style=-1;
            int oldStyle = -1;
            vdGdiPenStyle neowStyle = null;


            // The stack depth is recorded so that any style still pushed when the loop ends can be
            // popped back to this level.
            int counter = PenStyleStack.Count;
        
            for (i = 0; i < FaceList.Count; i += 5)
            {
                if (this.TestDrawBreak())
                    break;

                v1 = FaceList[i+0];
                p1 = VertexList[Math.Abs(v1) - 1];

                v2 = FaceList[i+1];
                p2 = VertexList[Math.Abs(v2) - 1];

                v3 = FaceList[i+2];
                p3 = VertexList[Math.Abs(v3) - 1];

                v4 = FaceList[i+3];
                p4 = VertexList[Math.Abs(v4) - 1];

                style = FaceList[i+4];

                //change styles
                if (oldStyle != style)
                {
                    // A style already pushed by an earlier face is popped first. A new one is
                    // pushed only when a palette exists and the index is not negative, so a
                    // negative index leaves the outer pen style in effect.
                    oldStyle = style;
                    if (neowStyle != null)
                    {
                        PopPenstyle();
                        neowStyle = null;
                    }

                    if (this.Palette != null && style >= 0 && neowStyle == null)
                    {
                        neowStyle = Palette[style];
                        PushPenstyle(neowStyle);
                    }
                }

                vdglTypes.FLAG_ELEMENT element_flag = FLAG_ELEMENT.PRIMITIVE_QUADS;
                IntPtr pElement = this.ElementInit(sender,element_flag, -1);
                if (pElement != IntPtr.Zero)
                {
                    this.ElementSetVertex(this.vdContext, pElement, p1, (v1 < 0 ? vdglTypes.FLAG_VERTEX.INVIS : 0), -1);
                    this.ElementSetVertex(this.vdContext, pElement, p2, (v2 < 0 ? vdglTypes.FLAG_VERTEX.INVIS : 0), -1);
                    this.ElementSetVertex(this.vdContext, pElement, p3, (v3 < 0 ? vdglTypes.FLAG_VERTEX.INVIS : 0), -1);

                    // When the fourth index equals the third or the first, compared by absolute
                    // value, the face is a triangle and only three vertices are sent; for example
                    // 1,2,3,3.
                    bool useCore = Math.Abs(v4) == Math.Abs(v3) || Math.Abs(v4) == Math.Abs(v1);

                    if (!useCore)
                        this.ElementSetVertex(this.vdContext, pElement, p4, (v4 < 0 ? vdglTypes.FLAG_VERTEX.INVIS : 0), -1);

                    this.ElementDraw(this.vdContext, pElement);
                }
                TestTimerEvent();
            }

            // Restores the recorded stack depth even if a draw break ended the loop early.
            while (PenStyleStack.Count > counter)
                PopPenstyle();


            TestTimerEvent();
            return StatusDraw;
        }


        public override DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
        {
            if (this.TestDrawBreak())
                return StatusDraw;

            // Mapped-image list creation is not requested from this entry point.
            return SimpleDrawPolyface(sender, FaceList, VertexList,false);
        }

        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            if (this.TestDrawBreak())
                return;
            FLAG_ELEMENT element_flag = FLAG_ELEMENT.PRIMITIVE_QUADS;
            IntPtr pElement = this.ElementInit(sender,element_flag, -1);
            if (pElement != IntPtr.Zero)
            {
                // Each visibility flag selects DEFAULT or INVIS for the vertex that starts the
                // matching edge.
                ElementSetVertex(this.vdContext, pElement, p1, (visible1 ? vdglTypes.FLAG_VERTEX.DEFAULT : vdglTypes.FLAG_VERTEX.INVIS), -1);
                ElementSetVertex(this.vdContext, pElement, p2, (visible2 ? vdglTypes.FLAG_VERTEX.DEFAULT : vdglTypes.FLAG_VERTEX.INVIS), -1);
                ElementSetVertex(this.vdContext, pElement, p3, (visible3 ? vdglTypes.FLAG_VERTEX.DEFAULT : vdglTypes.FLAG_VERTEX.INVIS), -1);
                ElementSetVertex(this.vdContext, pElement, p4, (visible4 ? vdglTypes.FLAG_VERTEX.DEFAULT : vdglTypes.FLAG_VERTEX.INVIS), -1);
                ElementDraw(this.vdContext, pElement);
            }
            TestTimerEvent();
        }


	} //end class
} //namespace
