/*
 * A selection-mode renderer that draws nothing: every primitive call is ignored, every boundary
 * test passes, and its only real work is to pass the figure stack to a callback each time a figure
 * is pushed. StartDraw and EndDraw just set and clear a flag that the Started property exposes, so
 * a caller that checks Started after StartDraw sees true.
 */
using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.Professional.vdObjects
{
    internal class RenderFilterSelect : vdRender
    {
        bool started;
        /// <summary>
        /// The delegate is stored as the event's handler, so PushDrawFigureList invokes it; a null
        /// delegate leaves the event empty and pushes then notify nobody.
        /// </summary>
        public RenderFilterSelect(OnFigureDrawStackChangedDelegate callmethod)
        {
            OnFigureDrawStackChanged = callmethod;
        }
        public override vdRender.DisplayMode Display
        {
            get
            {
                return DisplayMode.Selection;
            }
        }
        /// <summary>
        /// Ignored so that no pixel output is produced while figures are walked.
        /// </summary>
        public override void ClipPixelLineDraw(object sender, gPoint p1, gPoint p2)
        {
            return;
        }
        /// <summary>
        /// Returning true means no figure is ever rejected by its bounding box, so every figure
        /// drawn through this renderer reaches the push callback.
        /// </summary>
        public override bool IsBoundaryClip(Box bound)
        {
            return true;
        }
        event OnFigureDrawStackChangedDelegate OnFigureDrawStackChanged;
        public override vdRender.DrawStatus PushDrawFigureList(object obj)
        {
            // The base push runs first, so the callback receives DrawFigureList already holding
            // obj; the base status is returned unchanged.
            vdRender.DrawStatus retVal = base.PushDrawFigureList(obj);
            if (OnFigureDrawStackChanged != null)
                OnFigureDrawStackChanged(DrawFigureList);
            return retVal;
        }
        public override vdRender.DrawStatus PopDrawFigureList()
        {
            // Pops are not reported; only pushes raise the event.
            vdRender.DrawStatus retVal = base.PopDrawFigureList();
            return retVal;
        }
        public override bool Started
        {
            get
            {
                return started;
            }
        }
        public override void StartDraw(bool updateproperties)
        {
            started = true;
        }
        public override void EndDraw()
        {
            // An EndDraw without a prior StartDraw returns early and leaves the flag false.
            if (!Started)
                return;
            started = false;
        }
        public override void Destroy(bool bFinalized)
        {
        }
        public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
        {
        }
        public override void DrawBoundBox(object sender, Box box)
        {
        }
        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
        }
        public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
        {
        }
        public override void DrawImagePolygon(object sender, ImageBind cImage, double angle, Vector scale, gPoints inpoints)
        {
        }
        public override void DrawLight(object sender, IRenderingLight light)
        {
        }
        public override void DrawInfinityLine(object sender, gPoint basept, Vector direction, bool isRay)
        {
        }
        public override void DrawLine(object sender, gPoint sp, gPoint ep)
        {
        }
        public override void DrawPLine(object sender, gPoints points)
        {
        }
        public override void DrawPLine(object sender, gPoints points, double thickness, vdRender.PolylineFlag plineFlag)
        {
        }
        public override void DrawPoint(object sender, gPoint pt)
        {
        }
        /// <summary>
        /// Reports Off without drawing; this is the only draw override here that returns a status.
        /// </summary>
        public override vdRender.DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
        {
            return vdRender.DrawStatus.Off;
        }
        public override void DrawPolygon(object sender, gPoints points, Vector PlaneNormal, bool FillOn)
        {
        }
        public override void DrawSolidBoundBox(object sender, Box box)
        {
        }
        public override void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
        {
        }
    }
}
