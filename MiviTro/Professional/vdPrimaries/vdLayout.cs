/*
 * Draws a layout's grid and snaps cursor points to that grid, to polar-tracking angles and to
 * orthogonal or isometric axes. DrawGrid fits the grid spacing to the zoom, clips the visible area
 * to the layout limits, and then draws either single points or a hatched rectangle.
 * GetMouseGridPos, FixPolarTrackPoint and GetMouseOrthoPoint each take a cursor point and return
 * it adjusted, or unchanged when their mode is off or no match is found. All of them work in a
 * snap frame that is rotated by the snap angle about the snap base. They read the Active* snap,
 * ortho and polar settings, the document matrices and the active action render.
 */
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;
using System;
using System.Drawing;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.DrawElements;
using MiviTro.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdPrimaries
{
    public partial class vdLayout : vdPrimary, MiviTro.Professional.UndoRedo.IInvalidate, IvdLayout
    {
        #region Grid & snap

        /// <summary>
        /// Draws the grid for one render pass. The Points style is drawn in the pass where
        /// IsBeforeDraw is false, and Dots and Lines in the pass where it is true. Render states
        /// are saved at the start and restored at the end.
        /// </summary>
        internal virtual void DrawGrid(MiviTro.Render.vdRender render, bool IsBeforeDraw)
        {
            IvdRenderingView view = render.OwnerObject as IvdRenderingView;
            if (view == null) return;

            if (!view.GridMode) return;
            // Each style draws in only one of the two passes, so it is never drawn twice. Any
            // style not listed here draws in both passes.
            switch (view.GridStyle)
            {
                case vdRender.GridDrawingStyle.Points:
                    if (IsBeforeDraw) return;
                    break;
                case vdRender.GridDrawingStyle.Dots:
                    if (!IsBeforeDraw) return;
                    break;
                case vdRender.GridDrawingStyle.Lines:
                    if (!IsBeforeDraw) return;
                    break;
            }

            // d_bound is a fraction of the render's pixel height and width. It caps how many grid
            // cells may span the view before the spacing is doubled.
            MiviTro.Geometry.Box limits = new MiviTro.Geometry.Box(this.Limits);
            double d_bound = 0.22;
            double gridX = view.GridSpaceX;
            double gridY = view.GridSpaceY;
            // A zero grid spacing falls back to the snap spacing on that axis.
            if (gridX == 0) gridX = view.SnapSpaceX;
            if (gridY == 0) gridY = view.SnapSpaceY;

            double alpha = view.SnapAngle;
            double sin_a = MiviTro.Geometry.Globals.Sin(alpha);
            double cos_a = MiviTro.Geometry.Globals.Cos(alpha);


            // For hexagonal points, rows are half the grid spacing apart. Columns are forced to
            // 2·√3 times the row step unless they already match within 1e-5. Example: spacing 10
            // gives gridY 5 and gridX 17.32.
            if (view.GridStyle == MiviTro.Render.vdRender.GridDrawingStyle.Points)
            {
                if (view.SnapStyle == vdRender.VdConstSnapStyle.VdSnapHexagonal)
                    gridY = gridY * 0.5;
                if (view.SnapStyle == vdRender.VdConstSnapStyle.VdSnapHexagonal && Math.Abs(gridY * 2.0 * 1.7320508075688772 / gridX - 1) > 0.00001)
                    gridX = gridY * 2.0 * 1.7320508075688772;
            }
            // alpha no longer holds the snap angle; sin_a and cos_a already hold its sine and
            // cosine. From here on alpha is the view size, the view height in view units.
            alpha = render.ViewSize;
            double aspect = (double)render.Width / (double)render.Height;
            int lWidth = render.Width;
            int lHeight = render.Height;
            gPoint z_dir = new gPoint(0, 0, 1);
            gPoint view_dir = new gPoint();
            // With z_dir fixed at (0,0,1), this value is always 1, so the first test of the loop
            // below is always false.
            view_dir.x = z_dir.z / Math.Sqrt(z_dir.x * z_dir.x + z_dir.y * z_dir.y + z_dir.z * z_dir.z);
            // Doubles both spacings while the number of cells across the view exceeds 22% of the
            // pixel count, which is about one cell per 4.5 pixels. Example: view size 100 over 500
            // pixels allows 110 rows, so gridY 0.5 (200 rows) is doubled once to 1 (100 rows). The
            // loop also stops once a spacing is more than half the limits' width or height.
            while (Math.Abs(view_dir.x) < MiviTro.Geometry.Globals.Sin(0.0174532925199433) || Math.Abs(alpha / (view_dir.x * gridY)) > lHeight * d_bound || Math.Abs(alpha * aspect / (view_dir.x * gridX)) > lWidth * d_bound)
            {
                if (Math.Abs(gridX) > limits.Width / 2 || Math.Abs(gridY) > limits.Height / 2)
                    break;
                gridX *= 2.0;
                gridY *= 2.0;
            }

            // Takes the four corners of the view rectangle around the view center, each with half
            // the view size in y and half times the aspect in x, and maps them to world
            // coordinates.
            MiviTro.Geometry.gPoint viewCenter = new MiviTro.Geometry.gPoint(render.ViewCenter);
            MiviTro.Geometry.gPoint LL = new MiviTro.Geometry.gPoint();
            MiviTro.Geometry.gPoint pt_scr = new MiviTro.Geometry.gPoint(0, 0, 0);
            pt_scr.x = viewCenter.x + 0.5 * alpha * aspect;
            pt_scr.y = viewCenter.y + 0.5 * alpha;
            MiviTro.Geometry.gPoint IR = render.ViewToRealWorldPoint(pt_scr);
            pt_scr.x = viewCenter.x - 0.5 * alpha * aspect;
            pt_scr.y = viewCenter.y - 0.5 * alpha;
            MiviTro.Geometry.gPoint UL = render.ViewToRealWorldPoint(pt_scr);
            pt_scr.x = viewCenter.x + 0.5 * alpha * aspect;
            pt_scr.y = viewCenter.y - 0.5 * alpha;
            MiviTro.Geometry.gPoint LR = render.ViewToRealWorldPoint(pt_scr);
            pt_scr.x = viewCenter.x - 0.5 * alpha * aspect;
            pt_scr.y = viewCenter.y + 0.5 * alpha;
            MiviTro.Geometry.gPoint UR = render.ViewToRealWorldPoint(pt_scr);

            // Moves the corners into user coordinates, so that they can be compared with Limits
            // and SnapBase.
            viewCenter = World2UserMatrix.Transform(viewCenter);
            pt_scr = World2UserMatrix.Transform(pt_scr);
            IR = World2UserMatrix.Transform(IR);
            UL = World2UserMatrix.Transform(UL);
            LR = World2UserMatrix.Transform(LR);
            UR = World2UserMatrix.Transform(UR);

            // The axis-aligned box around the four corners is the visible area in user
            // coordinates, flattened to z = 0.
            MiviTro.Geometry.gPoint drawMax = new MiviTro.Geometry.gPoint();
            MiviTro.Geometry.gPoint drawMin = new MiviTro.Geometry.gPoint();
            drawMax.x = Math.Max(UL.x, IR.x); drawMax.x = Math.Max(drawMax.x, LR.x); drawMax.x = Math.Max(drawMax.x, UR.x);
            drawMax.y = Math.Max(UL.y, IR.y); drawMax.y = Math.Max(drawMax.y, LR.y); drawMax.y = Math.Max(drawMax.y, UR.y);
            drawMin.x = Math.Min(UL.x, IR.x); drawMin.x = Math.Min(drawMin.x, LR.x); drawMin.x = Math.Min(drawMin.x, UR.x);
            drawMin.y = Math.Min(UL.y, IR.y); drawMin.y = Math.Min(drawMin.y, LR.y); drawMin.y = Math.Min(drawMin.y, UR.y);
            drawMin.z = 0;
            drawMax.z = 0;

            // Check the draw limits
            pt_scr.x = limits.Left; pt_scr.y = limits.Bottom; pt_scr.z = 0;
            viewCenter.x = limits.Right; viewCenter.y = limits.Top; viewCenter.z = 0;
            // pt_scr and viewCenter now hold the limits' lower-left and upper-right corners. If
            // the limits do not overlap the visible box, nothing is drawn.
            if (pt_scr.x >= drawMax.x || pt_scr.y >= drawMax.y || viewCenter.x <= drawMin.x || viewCenter.y <= drawMin.y)
                return;
            // Clips the visible box to the limits, so that grid points are only produced inside
            // both.
            if (pt_scr.y > drawMin.y) drawMin.y = pt_scr.y;
            if (pt_scr.x > drawMin.x) drawMin.x = pt_scr.x;
            if (viewCenter.y < drawMax.y) drawMax.y = viewCenter.y;
            if (viewCenter.x < drawMax.x) drawMax.x = viewCenter.x;

            //drawMax
            UR.x = (drawMax.x - view.SnapBase.x) * cos_a + (drawMax.y - view.SnapBase.y) * sin_a;
            UR.y = (view.SnapBase.x - drawMax.x) * sin_a + (drawMax.y - view.SnapBase.y) * cos_a;
            //drawMin
            UL.x = (drawMin.x - view.SnapBase.x) * cos_a + (drawMin.y - view.SnapBase.y) * sin_a;
            UL.y = (view.SnapBase.x - drawMin.x) * sin_a + (drawMin.y - view.SnapBase.y) * cos_a;

            pt_scr.x = Math.Min(UR.x, UL.x); pt_scr.y = Math.Min(UR.y, UL.y);
            viewCenter.x = Math.Max(UR.x, UL.x); viewCenter.y = Math.Max(UR.y, UL.y);

            // The other two corners of the clipped box are rotated in the same way. A rotated
            // rectangle needs all four corners to bound its range.
            LR.CopyFrom(drawMax);
            LR.y = drawMin.y;

            UR.x = (LR.x - view.SnapBase.x) * cos_a + (LR.y - view.SnapBase.y) * sin_a;
            UR.y = (view.SnapBase.x - LR.x) * sin_a + (LR.y - view.SnapBase.y) * cos_a;

            pt_scr.x = Math.Min(pt_scr.x, UR.x); pt_scr.y = Math.Min(pt_scr.y, UR.y);
            viewCenter.x = Math.Max(viewCenter.x, UR.x); viewCenter.y = Math.Max(viewCenter.y, UR.y);

            LR.CopyFrom(drawMax);
            LR.x = drawMin.x;

            UR.x = (LR.x - view.SnapBase.x) * cos_a + (LR.y - view.SnapBase.y) * sin_a;
            UR.y = (view.SnapBase.x - LR.x) * sin_a + (LR.y - view.SnapBase.y) * cos_a;

            pt_scr.x = Math.Min(pt_scr.x, UR.x); pt_scr.y = Math.Min(pt_scr.y, UR.y);
            viewCenter.x = Math.Max(viewCenter.x, UR.x); viewCenter.y = Math.Max(viewCenter.y, UR.y);

            // In hexagonal mode the column step used for alignment is half of gridX, so that row
            // starts can fall on a half column.
            double spacing = gridX;
            if (view.SnapStyle == MiviTro.Render.vdRender.VdConstSnapStyle.VdSnapHexagonal) spacing *= 0.5;
            // The (int) cast truncates toward zero, so the range ends become whole multiples of
            // the step. Example: 23.7 with step 10 gives 20, and -23.7 gives -20.
            int tmp = ((int)(pt_scr.x / spacing));
            pt_scr.x = tmp * spacing;
            tmp = ((int)(viewCenter.x / spacing));
            viewCenter.x = tmp * spacing;

            tmp = ((int)(pt_scr.y / gridY));
            pt_scr.y = tmp * gridY;
            tmp = ((int)(viewCenter.y / gridY));
            viewCenter.y = tmp * gridY;

            int offset = 0;
            // The row-parity flag comes from the indexes of the starting bottom row and of the
            // starting half column. It decides which hexagonal rows get the half-column shift.
            if (Math.IEEERemainder(Math.Round(pt_scr.y / gridY) + Math.Round(pt_scr.x / spacing), 2.0) == 0) offset = 0; else offset = 1;

            UR.z = 0;

            LL.CopyFrom(pt_scr);

            // Turns off depth, buffer ids and lighting, turns on the color buffer and switches to
            // true color. The old values are kept and restored after drawing.
            bool old_depth = render.EnableDepthBuffer(false);

            bool old_buffId = render.EnableBufferId(false);
            bool olfLigth = render.EnableLighting(false);
            bool old_col = render.EnableColorBuffer(true);
            vdRender.ColorDisplay old_color = render.ColorPalette;
            render.ColorPalette = vdRender.ColorDisplay.TrueColor;

            // Grid coordinates are in user space, so the user-to-world matrix is pushed for every
            // draw call below and popped after both branches.
            render.PushMatrix(User2WorldMatrix);
            if (view.GridStyle == vdRender.GridDrawingStyle.Points)
            {
                //rendering using grid style points
                MiviTro.Render.vdGdiPenStyle curStyle = new vdGdiPenStyle(render.GlobalProperties.GridColor, 255, false, 25);
                render.PushPenstyle(curStyle);
                // Walks the rows from the bottom of the snap-frame range up to its top, in steps
                // of gridY.
                while (LL.y <= viewCenter.y)
                {
                    // On hexagonal grids every other row, as chosen by offset, starts half a
                    // column to the left. Toggling offset on every row keeps the rows alternating.
                    if (view.SnapStyle == vdRender.VdConstSnapStyle.VdSnapHexagonal && offset == 1)
                        LL.x -= 0.5 * gridX;
                    offset = offset == 0 ? 1 : 0;
                    while (LL.x <= viewCenter.x)
                    {
                        // Rotates the grid point back by the snap angle and adds SnapBase, which
                        // gives user coordinates.
                        UR.x = LL.x * cos_a - LL.y * sin_a + view.SnapBase.x;
                        UR.y = LL.x * sin_a + LL.y * cos_a + view.SnapBase.y;
                        // The snap-frame range covers more than the clipped box once it is
                        // rotated, so each point is checked against the box, with a 1e-6
                        // tolerance.
                        if (UR.x >= drawMin.x - 0.000001 && UR.x <= drawMax.x + 0.000001 && UR.y >= drawMin.y - 0.000001 && UR.y <= drawMax.y + 0.000001)
                            render.DrawPoint(this, UR);
                        LL.x += gridX;
                    }
                    // Each row restarts at the aligned left end. The hexagonal shift is applied
                    // again at the start of the next row when it is needed.
                    LL.x = pt_scr.x;
                    LL.y += gridY;
                }
                render.PopPenstyle();
            }
            else
            {
                //Rendering using a pattern with lines or dots

                vdHatchPattern grid = new vdHatchPattern();
                grid.Name = "GRID";

                // By default the two line families run at 0° and 90°, spaced gridX and gridY
                // apart.
                double angle1 = 0;
                double angle2 = 90;
                double distX = gridX;
                double distY = gridY;

                // For hexagonal snap, the SnapIso value picks the pair of angles for the two
                // families, and both use the row spacing gridY.
                if (view.SnapStyle == vdRender.VdConstSnapStyle.VdSnapHexagonal)
                {
                    switch (view.SnapIso)
                    {
                        case vdRender.VdConstSnapIso.VdRectangular:
                            angle1 = 90;
                            angle2 = 150;
                            distX = distY = gridY;
                            break;
                        case vdRender.VdConstSnapIso.VdLeftIso:
                            angle1 = 30;
                            angle2 = 150;
                            distX = distY = gridY;
                            break;
                        case vdRender.VdConstSnapIso.VdTopIso:
                            angle1 = 90;
                            angle2 = 30;
                            distX = distY = gridY;
                            break;
                    }
                }

                // P1 lies distY from the origin along angle2, and P2 lies distX along angle1. The
                // family at angle1 is given P1, and the family at angle2 is given P2.
                gPoint MinPt = new gPoint();
                gPoint P1 = MinPt.Polar(Geometry.Globals.DegreesToRadians(angle2), distY);
                gPoint P2 = MinPt.Polar(Geometry.Globals.DegreesToRadians(angle1), distX);
                Geometry.Box patternBox = new MiviTro.Geometry.Box(drawMin, drawMax);
                bool patternRect = true;
                // For Dots, the rectangle boundary is not drawn, and the pattern box is grown
                // through AddWidth by 8 pixel sizes.
                if (view.GridStyle == vdRender.GridDrawingStyle.Dots)
                {
                    patternRect = false;
                    int pixOffset = 8;
                    patternBox.AddWidth(render.PixelSize * pixOffset);

                    // Dash arrays of half-mark, gap and half-mark add up to the spacing, which
                    // leaves an 8-pixel mark at each crossing. Example: distX 10 and pixel size
                    // 0.1 give 0.4, -9.2 and 0.4.
                    grid.PatternLines.AddItem(new grPatternLine(Globals.DegreesToRadians(angle1), MinPt.x, MinPt.y, P1.x, P1.y,
                        new double[] { render.PixelSize * pixOffset / 2, -(distX - render.PixelSize * pixOffset), render.PixelSize * pixOffset / 2 }, false));
                    grid.PatternLines.AddItem(new grPatternLine(Globals.DegreesToRadians(angle2), MinPt.x, MinPt.y, P2.x, P2.y,
                    new double[] { render.PixelSize * pixOffset / 2, -(distY - render.PixelSize * pixOffset), render.PixelSize * pixOffset / 2 }, false));

                }
                else
                {
                    // With empty dash arrays the families are drawn as continuous lines, and the
                    // rectangle boundary is drawn as well.
                    grid.PatternLines.AddItem(new grPatternLine(Globals.DegreesToRadians(angle1), MinPt.x, MinPt.y, P1.x, P1.y, new double[0], false));
                    grid.PatternLines.AddItem(new grPatternLine(Globals.DegreesToRadians(angle2), MinPt.x, MinPt.y, P2.x, P2.y, new double[0], false));
                }
                // A rectangle hatched with the grid pattern is built for this call only and covers
                // the clipped visible box. It is not added to any collection here.
                Professional.vdFigures.vdRect patRect = new Professional.vdFigures.vdRect();
                patRect.SetUnRegisterDocument(this.Document);
                patRect.setDocumentDefaults();
                patRect.InsertionPoint = patternBox.Min;
                patRect.Width = patternBox.Width;
                patRect.Height = patternBox.Height;
                patRect.HatchProperties = new Professional.vdObjects.vdHatchProperties(Constants.VdConstFill.VdFillModePattern);
                // The hatch origin and angle follow the snap base and snap angle, so that the
                // pattern lines up with the snapped points.
                patRect.HatchProperties.HatchOrigin = new Geometry.gPoint(view.SnapBase.x, view.SnapBase.y);
                patRect.HatchProperties.HatchAngle = view.SnapAngle;
                patRect.HatchProperties.DrawBoundary = patternRect;
                patRect.HatchProperties.HatchPattern = grid;

                // The pen color takes the grid color's alpha, so the grid can be drawn blended.
                vdColor aColor = new vdColor(render.GlobalProperties.GridColor);
                aColor.AlphaBlending = render.GlobalProperties.GridColor.A;

                patRect.PenColor = aColor;
                patRect.PenWidth = 0;
                patRect.LineWeight = VdConstLineWeight.LW_0;
                patRect.LineType = this.Document.LineTypes.Solid;

                render.PushPenstyle(Color.White, 1);

                // FixedShadeOnPenWidth is a static setting. It is set only around this Draw call
                // and then put back.
                float fileFixShade = vdRenderGlobalProperties.FixedShadeOnPenWidth;
                vdRenderGlobalProperties.FixedShadeOnPenWidth = 0.006f;
                patRect.Draw(render);
                vdRenderGlobalProperties.FixedShadeOnPenWidth = fileFixShade;
                render.PopPenstyle();

            }

            render.PopMatrix();

            MiviTro.Render.IvdOpenGLRender openglrender = render.OpenGLRender;
            if (openglrender != null)
                openglrender.Flush(-1); //flushing all pending GL lines

            // Restores the palette and buffer states that were saved before drawing.
            render.ColorPalette = old_color;
            render.EnableColorBuffer(old_col);
            render.EnableLighting(olfLigth);
            render.EnableDepthBuffer(old_depth);
            render.EnableBufferId(old_buffId);
        }

        /// <summary>
        /// Returns the cursor snapped to the nearest grid node, as a world point. It returns the
        /// input unchanged when snap is off, when the action excludes it, when the spacing is too
        /// small on screen, or when the node is too far away in pixels.
        /// </summary>
        gPoint GetMouseGridPos(gPoint _OldMousePos)
        {
            gPoint NewMousePos = new gPoint(_OldMousePos);
            // From here on each early return gives a copy of the input, so the caller's point is
            // never changed.
            if (!ActiveSnapMode) return NewMousePos;

            // Bit 1 of ActiveSnapModeAffect lets the active action veto snapping. The action is
            // left unsnapped when neither of the two low bits of its value type is set, or when
            // bit 128 is set.
            if ((((int)this.ActiveSnapModeAffect) & 1) != 0)
            {//internal action abort
                MiviTro.Actions.BaseAction tmpAct = OverAllActiveAction;
                if (tmpAct != null)
                {
                    bool bi1 = ((((int)tmpAct.ValueTypeProp) & 3) != 0);
                    bool bi2 = ((((int)tmpAct.ValueTypeProp) & 128) != 0);
                    if (!bi1 || bi2)
                        return NewMousePos;
                }
            }

            // Handlers of the filter event may change the point through ref. A true return ends
            // snapping with their point.
            if (Document.RaiseOnFilterSnapPoint(ref NewMousePos))
                return NewMousePos;

            // Maps the world cursor to view coordinates and then to a user-coordinate point. z is
            // forced to 0 for the grid math.
            NewMousePos = Document.World2ViewMatrix.Transform(_OldMousePos);
            NewMousePos = this.ViewToRealUCSPoint(NewMousePos, 0);

            gPoint SrcRealWorld = new gPoint(NewMousePos);
            gPoint DestRealWorld = new gPoint(NewMousePos);
            double f_dummy_z = 0;
            SrcRealWorld.z = f_dummy_z;
            DestRealWorld.z = f_dummy_z;


            gPoint TempSnapBase = new gPoint();
            gPoint inidPt = new gPoint();
            gPoint dtemp = new gPoint();
            MiviTro.Render.vdRender.VdConstSnapStyle SnapStyle = this.ActiveSnapStyle;
            double spaceX = ActiveSnapSpaceX;
            double spaceY = ActiveSnapSpaceY;

            // If either snap spacing is zero, both are taken from the grid spacing. The doubling
            // loops below then enlarge each spacing until it covers at least 2 pixels.
            if (ActiveSnapSpaceX == 0 || ActiveSnapSpaceY == 0)
            {
                spaceX = ActiveGridSpaceX;
                spaceY = ActiveGridSpaceY;
            }
            while ((spaceX / ActiveActionRender.PixelSize) < 2) spaceX *= 2; //for better screen view
            while ((spaceY / ActiveActionRender.PixelSize) < 2) spaceY *= 2; //for better screen view

            if ((spaceX / ActiveActionRender.PixelSize) < 2 || (spaceY / ActiveActionRender.PixelSize) < 2)
                return new gPoint(_OldMousePos);//abort computation


            // Hexagonal snap uses the same cell as DrawGrid: rows are half the spacing apart and
            // columns are 2·√3 rows apart unless already matching.
            if (SnapStyle == MiviTro.Render.vdRender.VdConstSnapStyle.VdSnapHexagonal)
                spaceY = spaceY * 0.5;
            double gamma = ActiveSnapAngle;

            double sin_g = MiviTro.Geometry.Globals.Sin(gamma);
            double cos_g = MiviTro.Geometry.Globals.Cos(gamma);
            inidPt.x = ActiveSnapBase.x;
            inidPt.y = ActiveSnapBase.y;
            inidPt.z = SrcRealWorld.z;
            if (SnapStyle == MiviTro.Render.vdRender.VdConstSnapStyle.VdSnapHexagonal && Math.Abs(spaceY * 2.0 * 1.7320508075688772 / spaceX - 1) > 0.00001)
            {
                spaceX = spaceY * 2.0 * 1.7320508075688772;
            }
            // The cursor relative to the snap base, rotated by minus the snap angle. Snap-frame x
            // and y are then plain cell units.
            dtemp.x = (SrcRealWorld.x - inidPt.x) * cos_g + (SrcRealWorld.y - inidPt.y) * sin_g;
            dtemp.y = (inidPt.x - SrcRealWorld.x) * sin_g + (SrcRealWorld.y - inidPt.y) * cos_g;

            dtemp.z = SrcRealWorld.z;

            // A cursor exactly on the snap base skips this block and snaps to the base.
            if (dtemp.x != 0 || dtemp.y != 0)
            {
                double handleX, handleY;
                // Splits each coordinate into the truncated cell index (gamma) and a signed
                // fraction in (-1, 1). TempSnapBase is the cell corner toward zero. After these
                // lines gamma holds the row index.
                handleX = ((double)((dtemp.x)) / spaceX);
                gamma = (int)handleX;
                handleX -= gamma;
                TempSnapBase.x = (gamma) * spaceX;

                handleY = ((double)((dtemp.y)) / spaceY);
                gamma = (int)handleY;
                handleY -= gamma;
                TempSnapBase.y = (gamma) * spaceY;
                TempSnapBase.z = SrcRealWorld.z;
                // Orthogonal snap rounds each axis to the nearest multiple, with fractions of ±0.5
                // moving away from zero. Example: spacing 10 and x = 17 give fraction 0.7, so the
                // result is 20; x = -17 gives -20.
                if (SnapStyle == MiviTro.Render.vdRender.VdConstSnapStyle.VdSnapOrthogonal)
                {
                    if (handleY <= -(0.5)) dtemp.y = TempSnapBase.y - spaceY;
                    else if (handleY >= 0.5) dtemp.y = TempSnapBase.y + spaceY;
                    else dtemp.y = TempSnapBase.y;

                    if (handleX <= -(0.5)) dtemp.x = TempSnapBase.x - spaceX;
                    else if (handleX >= 0.5) dtemp.x = TempSnapBase.x + spaceX;
                    else dtemp.x = TempSnapBase.x;
                }
                else if (Math.IEEERemainder(gamma, 2.0) != 0)
                {
                    // On odd rows the nodes sit at half columns. Closeness is an ellipse test on
                    // the fractions, with the x term weighted by 3 and a limit of 0.4375. Being
                    // near fraction (0, 1) snaps to the corner column on the next row out.
                    if ((((handleX) * (handleX) * 3) + (Math.Abs(1 - (handleY)) * Math.Abs(1 - (handleY)))) <= (0.25 * 0.25 * 3 + 0.5 * 0.5))
                    {
                        dtemp.x = TempSnapBase.x;
                        if (dtemp.y < 0)
                            dtemp.y = TempSnapBase.y - spaceY;
                        else
                            dtemp.y = TempSnapBase.y + spaceY;
                    }
                    else if ((((Math.Abs(1 - (handleX))) * (Math.Abs(1 - (handleX)))) * 3 + Math.Abs(1 - (handleY)) * Math.Abs(1 - (handleY))) <= (0.25 * 0.25 * 3 + 0.5 * 0.5))
                    {
                        // Near fraction (1, 1) the point moves one column and one row away from
                        // zero.
                        if (dtemp.x < 0)
                            dtemp.x = TempSnapBase.x - spaceX;
                        else
                            dtemp.x = TempSnapBase.x + spaceX;
                        if (dtemp.y < 0)
                            dtemp.y = TempSnapBase.y - spaceY;
                        else
                            dtemp.y = TempSnapBase.y + spaceY;
                    }
                    else
                    {
                        // Otherwise the node is on the same row, half a column away from zero.
                        dtemp.y = TempSnapBase.y;
                        if (dtemp.x < 0)
                            dtemp.x = TempSnapBase.x - 0.5 * spaceX;
                        else
                            dtemp.x = TempSnapBase.x + 0.5 * spaceX;
                    }
                }
                else if ((((handleX) * (handleX) * 3) + ((handleY) * (handleY))) <= (0.25 * 0.25 * 3 + 0.5 * 0.5))
                {
                    // On even rows, a point close to the cell corner snaps to the corner itself.
                    dtemp.CopyFrom(TempSnapBase);
                }
                else if ((((1 - Math.Abs(handleX)) * (1 - Math.Abs(handleX))) * 3 + (handleY) * (handleY)) <= (0.25 * 0.25 * 3 + 0.5 * 0.5))
                {
                    // Near a whole-column neighbour on the same row, the point moves one full
                    // column away from zero.
                    dtemp.y = TempSnapBase.y;
                    if (dtemp.x < 0)
                        dtemp.x = TempSnapBase.x - spaceX;
                    else
                        dtemp.x = TempSnapBase.x + spaceX;
                }
                else
                {
                    // Otherwise it takes the half-column node on the next row, away from zero on
                    // both axes.
                    if (dtemp.x < 0)
                        dtemp.x = TempSnapBase.x - 0.5 * spaceX;
                    else
                        dtemp.x = TempSnapBase.x + 0.5 * spaceX;
                    if (dtemp.y < 0)
                        dtemp.y = TempSnapBase.y - spaceY;
                    else
                        dtemp.y = TempSnapBase.y + spaceY;
                }
            }

            // Rotates back by the snap angle and adds the snap base, then moves the result to
            // world coordinates.
            DestRealWorld.x = dtemp.x * cos_g - dtemp.y * sin_g + inidPt.x;
            DestRealWorld.y = dtemp.x * sin_g + dtemp.y * cos_g + inidPt.y;
            DestRealWorld.z = f_dummy_z;

            DestRealWorld = Document.User2WorldMatrix.Transform(DestRealWorld);
            // Bit 2 of ActiveSnapModeAffect keeps the snap only if the node is within half the
            // pick size, in pixels, of the cursor on both screen axes.
            if ((((int)this.ActiveSnapModeAffect) & 2) != 0)
            {//based on pixel size
                gPoint v1 = ActiveActionRender.World2Pixelmatrix.Transform(DestRealWorld);
                gPoint v2 = ActiveActionRender.World2Pixelmatrix.Transform(_OldMousePos);
                double angle = Math.Abs(v1.x - v2.x);
                double angle2 = Math.Abs(v1.y - v2.y);
                double ss = ActiveActionRender.GlobalProperties.PickSize * 0.5;
                if (angle >= ss || angle2 >= ss)
                    return new gPoint(_OldMousePos);
            }
            return DestRealWorld;
        }

        /// <summary>
        /// Projects the cursor onto a line through referencePoint whose direction matches the
        /// action's parallel angle or a polar-tracking increment. success reports whether a
        /// direction matched; otherwise the input is returned as it is.
        /// </summary>
        gPoint FixPolarTrackPoint(MiviTro.Actions.BaseAction Action, gPoint inpt, gPoint referencePoint,out bool success)
        {
            success = false;
            if (referencePoint == null)
                return inpt;
            double dir = MiviTro.Geometry.Globals.GetAngle(referencePoint, inpt);
            double pixSize = ActiveActionRender.PixelSize;
            double dist = referencePoint.Distance2D(inpt);
            // A cursor within 5 pixel sizes of the reference has no reliable direction, so it is
            // left alone.
            if (Geometry.Globals.AreEqual(dist, 0, pixSize *5))
                return inpt;
            // The angle that 16 pixels make at the cursor's distance. Example: pixel size 0.1 and
            // distance 100 give atan(0.016), about 0.92°.
            double tol = System.Math.Atan((16 * pixSize) / (dist));
            // A non-negative ParalleAngle takes priority. It matches in either direction along the
            // line, and the projection below makes the sign of dir irrelevant.
            if (Action != null && Action.ParalleAngle >= 0)
            {
                bool d1 = Geometry.Globals.AreEqualAngle(Action.ParalleAngle, dir, tol);
                double rd = Geometry.Globals.PI + Action.ParalleAngle;
                bool d2 = Geometry.Globals.AreEqualAngle(rd, dir, tol);
                if (d1||d2)
                {
                    dir = Action.ParalleAngle;
                    success = true;
                }
            }
            
            if (!success) {
                if (!ActivePolarTrack)
                    return inpt;
                if (ActiveOrthoMode) return inpt;
                bool bextFilter=false;
                // Handlers may set dir and success, or set bextFilter to turn off the built-in
                // increments.
                Document.RaisePolarTrackAngleValidate(referencePoint, inpt, tol, ref dir, ref success, ref bextFilter);
                                      
                if (!bextFilter && !success)
                {
                    // A zero increment, after FixAngle, is treated as 180°.
                    double fullangle = Geometry.Globals.FixAngle(ActivePolarTrackAngle);
                    if (Geometry.Globals.AreEqualAngle(fullangle, 0, Geometry.Globals.DefaultAngularEquality))
                        fullangle = Globals.PI;

                    double alpha = this.ActiveSnapAngle;
                    // With the lock on, the tolerance is half an increment, so every direction
                    // snaps to the nearest increment.
                    if (this.ActivePolarTrackLock)
                    {
                        // uses both sides of targets
                        tol = fullangle / 2;
                    }
                    // The offset of dir from the previous multiple of the increment, measured from
                    // the snap angle. Example: increment 45°, dir 45.5° and tol 1° give diff 0.5°,
                    // so dir becomes 45°. At 47° without the lock, neither side is within 1°.
                    double diff = Geometry.Globals.FixAngle(dir - alpha) % fullangle;
                    if (diff < tol)
                    {
                        dir = dir - diff;
                        success = true;
                    }
                    else if (fullangle - diff < tol)
                    {
                        dir = dir + (fullangle - diff);
                        success = true;
                    }
                }
            }
            if (!success)
                return inpt;

            // result is a second point on the tracking line. The line from inpt through p2 is
            // perpendicular to it, so their intersection is inpt's perpendicular foot, written
            // into result.
            gPoint result = referencePoint.Polar(dir, dist);
            gPoint p2= inpt.Polar(dir+ Geometry.Globals.PI*0.5,1);
            int ret = Geometry.Globals.IntersectionLL2D(inpt,p2, referencePoint, result,result);
            if (ret != 1) return inpt;
            result.z = referencePoint.z;
            return result;
        }

        /// <summary>
        /// Constrains the cursor to the enabled ortho axis nearest to it on screen and returns a
        /// user-coordinate point. OrthoFixed is true only when an axis was applied.
        /// </summary>
        gPoint GetMouseOrthoPoint(MiviTro.Actions.BaseAction Action,gPoint OldMousePos, gPoint referencePoint, out bool OrthoFixed)
        {
            OrthoFixed = false;
            gPoint NewMousePos = new gPoint(OldMousePos);
            if (referencePoint == null || !ActiveOrthoMode) return NewMousePos;


            double angle1 = System.Math.PI * 0.5;
            double angle2 = 0;
            // Isometric styles replace the 0°/90° pair with the SnapIso angle pair. Unlisted
            // SnapIso values use the same pair as the left isometric case.
            if (ActiveSnapStyle != MiviTro.Render.vdRender.VdConstSnapStyle.VdSnapOrthogonal)
            {
                switch (ActiveSnapIso)
                {
                    case vdRender.VdConstSnapIso.VdRectangular:
                        angle1 = System.Math.PI * 0.5;
                        angle2 = System.Math.PI * 150.0 / 180.0;
                        break;
                    case vdRender.VdConstSnapIso.VdLeftIso:
                        angle1 = System.Math.PI / 6;
                        angle2 = System.Math.PI * 150.0 / 180.0;
                        break;
                    case vdRender.VdConstSnapIso.VdTopIso:
                        angle1 = System.Math.PI * 0.5;
                        angle2 = System.Math.PI / 6;
                        break;
                    default:
                        angle1 = System.Math.PI / 6;
                        angle2 = System.Math.PI * 150.0 / 180.0;
                        break;
                }
            }

            // Both axes turn with the snap angle. ot1 follows angle2, ot2 follows angle1, and ot3
            // is the z axis.
            angle1 += ActiveSnapAngle;
            angle2 += ActiveSnapAngle;

            MiviTro.Geometry.Vector ot1 = new Vector(angle2);
            MiviTro.Geometry.Vector ot2 = new Vector(angle1);
            MiviTro.Geometry.Vector ot3 = new Vector(0, 0, 1);
            MiviTro.Geometry.Vector directionVec = new MiviTro.Geometry.Vector(OldMousePos - referencePoint);
            MiviTro.Geometry.gPoint referencePointVec = new gPoint(referencePoint);

            // The axes, the cursor offset and the reference point are all taken user→world→view,
            // so the comparison is made as the screen shows it.
            Document.User2WorldMatrix.TransformVector(ot1, false);
            Document.World2ViewMatrix.TransformVector(ot1, false);
            Document.User2WorldMatrix.TransformVector(ot2, false);
            Document.World2ViewMatrix.TransformVector(ot2, false);
            Document.User2WorldMatrix.TransformVector(ot3, false);
            Document.World2ViewMatrix.TransformVector(ot3, false);
            Document.User2WorldMatrix.TransformVector(directionVec, false);
            Document.World2ViewMatrix.TransformVector(directionVec, false);
            
            referencePointVec = Document.User2WorldMatrix.Transform(referencePointVec);
            referencePointVec = Document.World2ViewMatrix.Transform(referencePointVec);


            // Dropping view z leaves screen-plane vectors. An axis seen end-on, such as z in a
            // plan view, gets zero length.
            MiviTro.Geometry.Vector ortHor = new MiviTro.Geometry.Vector(ot1.x, ot1.y, 0);
            MiviTro.Geometry.Vector ortVer = new MiviTro.Geometry.Vector(ot2.x, ot2.y, 0);
            MiviTro.Geometry.Vector ortZ = new MiviTro.Geometry.Vector(ot3.x, ot3.y, 0);
            MiviTro.Geometry.Vector direction = new MiviTro.Geometry.Vector(directionVec.x, directionVec.y, 0);

            // The screen distance from the cursor offset to each axis line through the origin.
            double d_hor = Geometry.Globals.distPointFromLine(direction, new gPoint(), ortHor, false);
            double d_ver = Geometry.Globals.distPointFromLine(direction, new gPoint(), ortVer, false);
            double d_z = Geometry.Globals.distPointFromLine(direction, new gPoint(), ortZ, false);
            
            MiviTro.Generics.vdArray<double> lst = new MiviTro.Generics.vdArray<double>();

            // Bits 1, 2 and 4 of ActiveOrthoModeAxis enable the axes. An axis with zero screen
            // length is left out of the choice.
            if ((((int)ActiveOrthoModeAxis) & 1) != 0 && !Globals.AreEqual(ortHor.Length, 0, Globals.DefaultVectorEquality))
                lst.AddItem(d_hor);
            if ((((int)ActiveOrthoModeAxis) & 2) != 0 && !Globals.AreEqual(ortVer.Length, 0, Globals.DefaultVectorEquality))
                lst.AddItem(d_ver);
            if ((((int)ActiveOrthoModeAxis) & 4) != 0 && !Globals.AreEqual(ortZ.Length, 0, Globals.DefaultVectorEquality))
                lst.AddItem(d_z);

            // The smallest distance chooses the axis. Each check below runs only while error is 0,
            // so on a tie z wins first, then the first axis, then the second.
            if (lst.Count > 0)
            {
                double min_dist = lst[0];
                foreach (double dd in lst) min_dist = System.Math.Min(min_dist, dd);
                gPoint fixedPoint = new gPoint();
                int error = 0;
                int ioff = -1;

                // For z, the cursor is dropped perpendicular onto the z axis on screen. A nonzero
                // result from IntersectionLL2D is taken as success.
                if ((((int)ActiveOrthoModeAxis) & 4)!=0 && error == 0 && min_dist == d_z)
                {
                    error = Geometry.Globals.IntersectionLL2D(
                            (gPoint)directionVec,
                            Geometry.gPoint.Polar((gPoint)directionVec, ot3.Angle2DDirection() + Geometry.Globals.HALF_PI, 1),
                            new gPoint(),
                            (gPoint)ot3,
                            fixedPoint);
                    if (error != 0)
                    {
                        double d = Geometry.Globals.getLineZatXY(new gPoint(), (gPoint)ot3, fixedPoint);
                        ioff = 2;
                    }
                }
                // The first axis is reached by sliding the cursor parallel to the other axis,
                // which is a skew projection that keeps isometric coordinates.
                if ((((int)ActiveOrthoModeAxis) & 1)!=0 && error == 0 && min_dist == d_hor)
                {
                    error = Geometry.Globals.IntersectionLL2D(
                            (gPoint)directionVec,
                            Geometry.gPoint.Polar((gPoint)directionVec, ot2.Angle2DDirection(), 1),
                            new gPoint(),
                            (gPoint)ot1,                        
                            fixedPoint);
                   if (error != 0)
                   {
                       double d = Geometry.Globals.getLineZatXY(new gPoint(), (gPoint)ot1, fixedPoint);
                       ioff = 0;
                   }
                }

                // The second axis is reached by sliding the cursor parallel to the first axis.
                if ((((int)ActiveOrthoModeAxis) & 2)!=0 && error == 0 && min_dist == d_ver)
                {
                    error = Geometry.Globals.IntersectionLL2D(
                            (gPoint)directionVec,
                            Geometry.gPoint.Polar((gPoint)directionVec, ot1.Angle2DDirection(), 1),
                            new gPoint(),
                            (gPoint)ot2,                        
                            fixedPoint);
                    if (error != 0)
                    {
                        double d = Geometry.Globals.getLineZatXY(new gPoint(), (gPoint)ot2, fixedPoint);
                        ioff = 1;
                    }
                }
                // The screen offset is added back to the reference's view position, and the sum is
                // taken view→world→user.
                if (error != 0)
                {
                    fixedPoint += referencePointVec;
                    NewMousePos = Document.View2WorldMatrix.Transform(fixedPoint);
                    NewMousePos = Document.World2UserMatrix.Transform(NewMousePos);
                    // angle2 is zero only when the axes are unrotated orthogonal ones, for example
                    // with orthogonal style and zero snap angle. The kept coordinates are then
                    // copied exactly from the reference, so no transform round-off is left.
                    if (angle2 == 0)
                    {
                        if (ioff == 1)
                        {
                            NewMousePos.x = referencePoint.x;
                            NewMousePos.z = referencePoint.z;
                        }
                        else if (ioff == 0)
                        {
                            NewMousePos.y = referencePoint.y;
                            NewMousePos.z = referencePoint.z;
                        }
                        else if (ioff == 2)
                        {
                            NewMousePos.y = referencePoint.y;
                            NewMousePos.x = referencePoint.x;
                        }
                    }
                    OrthoFixed = true;
                }
            }
            return NewMousePos;
        }

        #endregion
    }
}
