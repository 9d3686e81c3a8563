/*
 * Defines a custom figure that draws a single point, sized and turned relative to the view, by
 * wrapping a library point figure. The figure keeps its own insertion point on the wrapped point
 * and hands its document to that point when a document is selected. Draw pushes an align-to-view
 * matrix around the insertion point, draws the base figure and then the wrapped point, and pops
 * the matrix. createtest switches a document to OpenGL rendering and adds one such figure far from
 * the origin.
 */
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Professional.vdFigures;
using MiviTro.Serialize;

namespace SimpleCAD
{
    class dwPoint : vdFigure ,IvdProxyFigure, IAlignToView
    {
        /// <summary>
        /// Inner point that does the actual drawing; this figure forwards InsertionPoint to it and
        /// takes its own state from it.
        /// </summary>
        private MiviTro.Professional.vdFigures.vdPoint pt = new MiviTro.Professional.vdFigures.vdPoint();

        public dwPoint()
        {
            // The inner point takes its color from the enclosing block and is drawn in both 2D and
            // 3D modes.
            pt.PenColor = new vdColor(vdColor.ColorType.ccByBlock);
            pt.Draw3DFlag = Draw3DFlagEnum.Both;
        }

        bool mAlignToview = false;

        int mAlignToViewSize;

        public static void createtest(vdDocument doc)
        {
            doc.PointStyleMode = 34;
            doc.GlobalRenderProperties.OpenglCoordCorrectionLimit = 0;
            doc.Model.RenderMode = vdRender.Mode.OpenGLRender;
            doc.Redraw(true);

            dwPoint pl = new dwPoint();
            pl.AlignToView = true;
            pl.AlignToViewSize = 50;
            pl.SetUnRegisterDocument(doc);
            pl.setDocumentDefaults();


            pl.InsertionPoint = new gPoint(7000000, 7000000, 0);

            doc.Model.Entities.AddItem(pl);

            doc.CommandAction.Zoom("e", null);
        }
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
            // The inner point is not in any entity collection, so it gets its document only
            // through this override.
            pt.SetUnRegisterDocument(document);
        }
        public gPoint InsertionPoint
        {
            get
            {
                return pt.InsertionPoint;
            }
            set
            {
                pt.InsertionPoint = value;
            }
        }

        public override Draw3DFlagEnum Draw3DFlag
        {
            get
            {

                // The getter always reports Both, whatever was assigned through the setter.
                return Draw3DFlagEnum.Both;
            }
            set
            {
                base.Draw3DFlag = value;
            }
        }
        
        
     
        
        public override Box BoundingBox
        {
            get
            {
                // The box is built only while empty: the insertion point widened by 1, carrying
                // this figure's align-to-view setting.
                if (mBoundBox.IsEmpty)
                {
                    mBoundBox = new Box();
                    mBoundBox.AddPoint(InsertionPoint);
                    mBoundBox.AddWidth(1);
                    mBoundBox.AlignToView = AlignToView;
                }
                return mBoundBox;
            }
        }

          public bool AlignToView
        {
            get
            {
                return mAlignToview;
            }
            set
            {
                mAlignToview = value;
            }
        }

        public int AlignToViewSize
        {
            get
            {
                return mAlignToViewSize;
            }
            set
            {
                mAlignToViewSize = value;
            }
        }


        public override vdRender.DrawStatus Draw(vdRender render)
        {
            vdRender.DrawStatus status = vdRender.DrawStatus.Drawn;


            // Uses the full align-to-view matrix when AlignToView is true, otherwise the
            // point-right variant, scaled by AlignToViewSize; the returned flag decides whether a
            // pop is needed at the end.
            bool pushAlignToView = render.PushAlignToView(AlignToView
                                     ? vdRender.MatrixPushFlag.vdPushAlignToViewMatrix
              : vdRender.MatrixPushFlag.vdPushAlignToViewPointRight, InsertionPoint, Vector.v001, AlignToViewSize, 1.0, 0.0);



            if (!ListStart(render))
            {
                status = base.Draw(render);


                // The inner point is drawn only when the base figure reports Drawn.
                if (status == vdRender.DrawStatus.Drawn)
                {
                    pt.Update();
                    pt.Draw(render);
                }
               
                AfterDraw(render);


                // When the list ends, the renderer's overall draw status replaces the one from the
                // base draw.
                if (ListEnd(render))
                {

                    status = render.StatusDraw;


                }
            }
            // Pops only what was pushed above, whether or not ListStart skipped the drawing, so
            // the matrix stack stays balanced.
            if (pushAlignToView)
            {
                render.PopAlignToView();
            }
            return status;
        }

    }
}
