/*
 * Defines a closed polyline that labels its sample points with their index numbers. createtest
 * sets the standard text style's font and OpenGL font outlines, switches the document to OpenGL
 * rendering, and adds a 2-by-2 square with corners at (10,0) and (12,2). Draw draws the polyline,
 * then a point and a text label at every sample point. Explode returns the base exploded figures
 * plus one text entity per sample point, so the labels remain once the polyline is exploded. Both
 * methods move the sample points by ECSMatrix before placing markers.
 */
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using SimpleCAD;

namespace SimpleCAD
{
    class vdtest : vdPolyline
    {
        public static void createtest(vdDocument doc)
        {
            doc.TextStyles.Standard.FontFile = "txt.shx";
            doc.GlobalRenderProperties.OpenglUseFontOutLines = vdRenderGlobalProperties.OpenGLUseFontOutLinesFlag.Yes;
            doc.GlobalRenderProperties.OpenglCoordCorrectionLimit = 0;
            doc.Model.ShowUCSAxis = false;
            doc.Model.RenderMode = vdRender.Mode.OpenGLRender;
            doc.Redraw(true);

            Matrix tr = new Matrix();
            vdtest pl = new vdtest();
            pl.SetUnRegisterDocument(doc);
            pl.setDocumentDefaults();


            Vertex[] ps = new Vertex[4];
            ps[0] = new Vertex(10, 0, 0);
            ps[1] = new Vertex(12, 0, 0);
            ps[2] = new Vertex(12, 2, 0);
            ps[3] = new Vertex(10, 2, 0);

            Vertexes list = new Vertexes(ps);
            // The vertices are run through a newly constructed matrix before they are assigned to
            // the polyline.
            tr.Transform(list);

            pl.VertexList = list;
            pl.Flag = MiviTro.Professional.Constants.VdConstPlineFlag.Closed;

            doc.Model.Entities.AddItem(pl);

            // Zooms to the drawing extents so that the new square is in view.
            doc.CommandAction.Zoom("e", null);
        }

        public override Draw3DFlagEnum Draw3DFlag
        {
            get
            {

                return base.Draw3DFlag;
            }
            set
            {
                base.Draw3DFlag = value;
            }
        }
        public override vdEntities Explode()
        {

            // A new collection tied to this figure's document; the base explosion result is copied
            // into it so that labels can be appended.
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(this.Document);
            vdEntities ex = base.Explode();
            foreach (vdFigure g in ex)
            {
                ents.AddItem(g);
            }

            gPoints pts = GetSamplePoints(0, 0);
            // Sample points come in the polyline's own coordinate system and are moved by
            // ECSMatrix so that the labels land where the polyline is drawn.
            ECSMatrix.Transform(pts);

            for (int i = 0; i < pts.Count; i++)
            {
                vdText txt = new vdText(Document);
                txt.MatchProperties(this, Document);
                txt.Draw3DFlag = Draw3DFlagEnum.Render3D;

                gPoint pt = new gPoint(pts[i]);

                txt.InsertionPoint = pt;
                // Labels are numbered from 0 in sample order, so the first point is labelled "0"
                // and the next "1".
                txt.TextString = i.ToString();
                txt.HorJustify = VdConstHorJust.JUST_LEFT;
                txt.VerJustify = VdConstVerJust.JUST_BOTTOM;


                // Each label keeps a fixed on-screen size of 10 and faces the viewer, as in Draw.
                txt.AlignToViewSize = 10;
                txt.AlignToView = true;


                ents.AddItem(txt);
            }

            return ents;

        }
        public override vdRender.DrawStatus Draw(vdRender render)
        {

            if (!ListStart(render))
            {
                PrepareBeforeDraw(render);
                base.Draw(render);

                gPoints pts = GetSamplePoints(0, 0);
                ECSMatrix.Transform(pts);


                // One point and one text object are created before the loop and reused: each pass
                // resets the insertion point and string and calls Update before Draw, so every
                // marker is drawn with its own position.
                vdPoint pt = new vdPoint(Document);
                pt.MatchProperties(this, Document);
                pt.Draw3DFlag = Draw3DFlagEnum.Render3D;
                vdText txt = new vdText(Document);
                txt.MatchProperties(this, Document);
                txt.Draw3DFlag = Draw3DFlagEnum.Render3D;

                for (int i = 0; i < pts.Count; i++)
                {
                    gPoint pt1 = new gPoint(pts[i]);

                    pt.InsertionPoint = pt1;

                    pt.AlignToViewSize = 10;
                    pt.AlignToView = true;

                    pt.Update();
                    pt.Draw(render);

                    txt.InsertionPoint = pt1;
                    txt.TextString = i.ToString();
                    txt.HorJustify = VdConstHorJust.JUST_LEFT;
                    txt.VerJustify = VdConstVerJust.JUST_BOTTOM;


                    txt.AlignToViewSize = 10;
                    txt.AlignToView = true;

                    txt.Update();
                    txt.Draw(render);

                }

                AfterDraw(render);
                ListEnd(render);
            }
            // Returns the renderer's status, not the value from base.Draw, including when
            // ListStart skipped the body.
            return render.StatusDraw;
        }
    }
}
