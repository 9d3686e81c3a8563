/*
 * Defines a closed polyline that, under the OpenGL renderer, draws itself as a magenta line strip
 * through its sample points and caches those calls in an OpenGL display list. Update raises a flag
 * so that the next Draw rebuilds the list; otherwise Draw just replays the existing list. Under
 * any other renderer it falls back to the normal polyline drawing. createtest adds one 2-by-2
 * square to a document switched to OpenGL rendering.
 */
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Render.OpenGL;
using MiviTro.Professional.vdFigures;

namespace SimpleCAD
{
    class vdtest2 : vdPolyline
    {
        public static void createtest(vdDocument doc)
        {
            doc.GlobalRenderProperties.OpenglCoordCorrectionLimit = 0;
            doc.Model.RenderMode = vdRender.Mode.OpenGLRender;
            doc.Redraw(true);

            vdtest2 pl = new vdtest2();
            pl.SetUnRegisterDocument(doc);
            pl.setDocumentDefaults();


            pl.VertexList = new Vertexes(new Vertex[]
            {
            new Vertex(10,0,0),
            new Vertex(12,0,0),
            new Vertex(12,2,0),
            new Vertex(10,2,0)
            });
            pl.Flag = MiviTro.Professional.Constants.VdConstPlineFlag.Closed;

            doc.Model.Entities.AddItem(pl);

            doc.CommandAction.Zoom("e", null);
        }
        public override void Update()
        {
            base.Update();
            // Set after the base update so that the next Draw recompiles the display list from the
            // updated geometry.
            mbUpdate = true;
        }
        /// <summary>
        /// OpenGL display list name; 0 means none has been allocated yet.
        /// </summary>
        uint listid;
        bool mbUpdate = false;
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            IvdOpenGLRender dev = render.OpenGLRender;
            if (dev != null)
            {

                // On the first draw listid is 0, which is never a valid list name, so glIsList
                // fails and the list is built.
                if (!mbUpdate && OpenGLImports.glIsList(listid) != 0)
                {
                    dev.PushOffsetMatrix(true);
                    OpenGLImports.glCallList(listid);
                    dev.PopOffsetMatrix(true);
                }
                else
                {
                    mbUpdate = false;
                    gPoints pts = GetSamplePoints(0, 0);

                    dev.PushOffsetMatrix(false);
                    render.CloseOpenPolygon();
                    // A list name is generated only once and then reused, so each rebuild
                    // overwrites the same list.
                    if (listid == 0) listid = OpenGLImports.glGenLists(1);
                    // Compile-and-execute records the calls and draws them in the same pass, so
                    // the frame that rebuilds the list is still drawn.
                    OpenGLImports.glNewList(listid, OpenGLImports.ListMode.GL_COMPILE_AND_EXECUTE);
                    // Saves the current color, enable and color-buffer state so that the magenta
                    // color and disabled lighting and alpha test are undone by glPopAttrib below.
                    OpenGLImports.glPushAttrib(OpenGLImports.AttribMask.GL_CURRENT_BIT | OpenGLImports.AttribMask.GL_ENABLE_BIT | OpenGLImports.AttribMask.GL_COLOR_BUFFER_BIT);

                    OpenGLImports.glDisable(OpenGLImports.GLCap.GL_ALPHA_TEST);
                    OpenGLImports.glDisable(OpenGLImports.GLCap.GL_LIGHTING);
                    OpenGLImports.glColor4ub(255, 0, 255, 255);
                    OpenGLImports.glColorMask(1, 1, 1, 1);

                    OpenGLImports.glBegin(OpenGLImports.Primitives.GL_LINE_STRIP);
                    for (int i = 0; i < pts.Count; i++)
                    {
                        dev.Vertex3d(pts[i]);
                    }
                    OpenGLImports.glEnd();

                    OpenGLImports.glPopAttrib();

                    OpenGLImports.glEndList();
                    dev.PopOffsetMatrix(false);
                }
                return render.StatusDraw;
            }
            return base.Draw(render);
        }
    }
}
