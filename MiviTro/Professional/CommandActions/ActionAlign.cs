/*
 * Collects points for an align command and draws the first six as guides. The first pair is shown
 * as a move line with a filled arrow, the second as a rotation line with a curved arrow, and the
 * third as a 3D rotation line labelled "3D". Left clicks in MouseDown and typed coordinates in
 * Parse both append to retPoints, and Value hands out a new list built from it. Mouse moves only
 * record the current snapped location, which DrawItems uses as the free end of the pair that is
 * still open. A right click finishes the action and Escape cancels it.
 */
using System;
using System.Collections.Generic;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.CommandActions
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("988D8B0F-634C-4e3a-960E-A52A88A745F6")]
    internal class ActionAlign : BaseAction
    {
        /// <summary>
        /// Every accepted point in pick order. Indexes 0-1, 2-3 and 4-5 form the move, rotate and
        /// 3D rotate pairs that DrawItems draws.
        /// </summary>
        gPoints retPoints;
        vdLayout mLayout;
        /// <summary>
        /// Last snapped cursor location, set by OnPositionChanged. It stays null until the first
        /// move, and DrawItems draws nothing while it is null.
        /// </summary>
        gPoint mcurrentPoint;
        /// <summary>
        /// Scratch matrix that each draw helper resets to identity and rebuilds before pushing it
        /// on the render, so nothing carries over between calls.
        /// </summary>
        Matrix mMatrix;
        /// <summary>
        /// Arrow glyph in unit-size local coordinates, pointing along +x. The draw helpers scale,
        /// rotate and translate it onto a guide line.
        /// </summary>
        vdPolyline mMoveArrow;
        vdArc mRotateArrow;
        vdText mRotate3DText;
        /// <summary>
        /// Scale computed by the most recent draw helper call; every call overwrites it.
        /// </summary>
        double mScale = 1.0;

        public ActionAlign(vdLayout layout)
        {
            mLayout = layout;
            retPoints = new gPoints();
            // Makes the action accept typed input as 3D points.
            this.ValueTypeProp = BaseAction.valueType._3DPOINT;

            // The eight vertices trace a closed arrow pointing along +x. The head runs from x=0 to
            // x=0.25 and is 0.5 high; the shaft runs from x=-0.25 to 0 and is 0.1 high. The last
            // vertex repeats the first to close the outline, and the solid hatch fills it.
            mMoveArrow = new vdPolyline(mLayout.Document);
            mMoveArrow.VertexList.Add(new gPoint(0.25, 0));
            mMoveArrow.VertexList.Add(new gPoint(0, 0.25));
            mMoveArrow.VertexList.Add(new gPoint(0, 0.05));
            mMoveArrow.VertexList.Add(new gPoint(-0.25, 0.05));
            mMoveArrow.VertexList.Add(new gPoint(-0.25, -0.05));
            mMoveArrow.VertexList.Add(new gPoint(0, -0.05));
            mMoveArrow.VertexList.Add(new gPoint(0, -0.25));
            mMoveArrow.VertexList.Add(new gPoint(0.25, 0));
            mMoveArrow.HatchProperties = new vdHatchProperties(VdConstFill.VdFillModeSolid);
            mMoveArrow.PenColor.ByBlock = true;

            // Unit arc centred on the origin, running from 315 degrees to 225 degrees. Only its
            // center, angles and radius are read, by DrawRotateLine and DrawRotateLine3D, which
            // pass them to render.DrawArc.
            mRotateArrow = new vdArc(mLayout.Document);
            mRotateArrow.Radius = 1.0;
            mRotateArrow.Center = new gPoint();
            mRotateArrow.StartAngle = 2 * Math.PI - Globals.DegreesToRadians(45.0);
            mRotateArrow.EndAngle = Math.PI + Globals.DegreesToRadians(45.0);
            mRotateArrow.PenColor.ByBlock = true;

            // Label drawn inside the rotate arc by DrawRotateLine3D. It has height 0.7 and is
            // centred on the origin, so it scales together with the arc.
            mRotate3DText = new vdText(mLayout.Document, "3D", new gPoint(), 0.7);
            mRotate3DText.HorJustify = VdConstHorJust.VdTextHorCenter;
            mRotate3DText.VerJustify = VdConstVerJust.VdTextVerCen;
            mRotate3DText.PenColor.ByBlock = true;

            mMatrix = new Matrix();
        }
        public override bool UserWaiting
        {
            get
            {
                return true;
            }
        }
        public override bool WaitingPoint
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Returns a new gPoints list filled from retPoints, so the caller gets a list object
        /// separate from the one this action keeps appending to.
        /// </summary>
        public override object Value
        {
            get
            {
                gPoints retId = new gPoints();
                retId.AddRange(retPoints);
                return retId;
            }
        }

        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            if (e.KeyValue == 27)//27==ESCAPE KEY
                CancelAction(this);
        }

        public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            gPoint pnt = new gPoint();
            if (value.StartsWith("@"))
            {
                value = value.Substring(1);
                //rel
                if (value.IndexOf('<') == -1)
                {
                    // Example: "@3,4" gives pnt (3,4,0), which is later added to the reference
                    // point expressed in user coordinates.
                    string[] strs = value.Split(new char[] { ',' });
                    if (strs.Length < 2)
                        return false;
                    if (strs.Length > 0)
                        pnt.x = lunits.LengthFromString(strs[0]);
                    if (strs.Length > 1)
                        pnt.y = lunits.LengthFromString(strs[1]);
                    if (strs.Length > 2)
                        pnt.z = lunits.LengthFromString(strs[2]);
                }
                else
                {
                    //polar
                    string[] strs = value.Split(new char[] { '<' });
                    if (strs.Length != 2)
                        return false;
                    double len = lunits.LengthFromString(strs[0]);
                    double ang = aunits.AngleFromString(strs[1]);
                    // The polar offset lies in the XY plane; a length of 2 at an angle of 0 gives
                    // the offset (2,0,0).
                    pnt = new gPoint(Globals.Cos(ang) * len, Globals.Sin(ang) * len);
                }

                // The typed point replaces the mouse position. The osnap markers are cleared,
                // MouseLocation and OrthoPoint are set to the world point, and GdiMouseLocation is
                // its pixel projection truncated to integers.
                Hide();
                SetOsnapPoints(null, null);
                if (ReferencePoint != null)
                    pnt = (gPoint)(user2world.GetInvertion().Transform(ReferencePoint) + pnt);
                MouseLocation = user2world.Transform(pnt);
                OrthoPoint.CopyFrom(MouseLocation);

                gPoint p = Render.World2Pixelmatrix.projectTransform(MouseLocation);
                GdiMouseLocation = new Point((int)p.x, (int)p.y);
            }
            else
            {
                //abs
                string[] strs = value.Split(new char[] { ',' });
                // A single value is read as a distance d rather than as a coordinate.
                if (strs.Length == 1)
                {
                    //metric
                    Matrix i = user2world.GetInvertion();
                    double d = lunits.LengthFromString(strs[0]);
                    OsnapPoint curoff = this.CurrentOsnap;
                    // When snapped to an intersection on a line segment, the distance is measured
                    // from the segment end nearer the cursor, toward the cursor. The segment ends
                    // are first brought into world space through the ECS, object-to-view and
                    // view-to-world matrices.
                    if (curoff != null && curoff.Mode == OsnapMode.Intersection && curoff.ObjectSnap is ILineSegment)
                    {
                        ILineSegment lt = (curoff.ObjectSnap as ILineSegment);
                        Matrix mt = lt.ECSMatrix.GetInvertion().multiply(curoff.Object2view).multiply(Render.View2Worldmatrix);
                        gPoint sp = mt.Transform(lt.StartPoint);
                        gPoint ep = mt.Transform(lt.EndPoint);
                        gPoint pt = OsnapOrthoMouseLocation;
                        if (pt.Distance2D(sp) < pt.Distance2D(ep))
                            pnt = i.Transform(sp + (gPoint)(new Vector(sp, pt) * d));
                        else
                            pnt = i.Transform(ep + (gPoint)(new Vector(ep, pt) * d));
                    }
                    else
                    {
                        // Otherwise the distance is taken from the reference point toward the
                        // current ortho point, with both converted to user coordinates by the
                        // inverse matrix.
                        pnt = i.Transform(ReferencePoint);
                        pnt = pnt + (gPoint)(new Vector(pnt, i.Transform(OrthoPoint)) * d);
                    }
                }
                else
                {
                    //abs
                    if (strs.Length < 2)
                        return false;
                    if (strs.Length > 0)
                        pnt.x = lunits.LengthFromString(strs[0]);
                    if (strs.Length > 1)
                        pnt.y = lunits.LengthFromString(strs[1]);
                    if (strs.Length > 2)
                        pnt.z = lunits.LengthFromString(strs[2]);
                }

                Hide();
                SetOsnapPoints(null, null);
                MouseLocation = user2world.Transform(pnt);
                OrthoPoint.CopyFrom(MouseLocation);
                gPoint p = Render.World2Pixelmatrix.projectTransform(MouseLocation);
                GdiMouseLocation = new Point((int)p.x, (int)p.y);
            }
            // OrthoPoint was just set from the parsed point, so every input form appends that
            // location. A new gPoint is stored because OrthoPoint is later updated in place with
            // CopyFrom.
            retPoints.Add(new gPoint(OrthoPoint));
            return true;
        }

        /// <summary>
        /// Clicks are ignored before the action starts, and also when the action cannot be made
        /// visible.
        /// </summary>
        public override void MouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (!IsStarted)
                return;
            if (!m_Visible)
                Show();
            if (!m_Visible)
                return;
            // A right click ends the action with the points gathered so far.
            if (e.Button == MouseButtons.Right)
            {
                FinishAction(this);
                return;
            }
            if (e.Button != MouseButtons.Left)
                return;

            // A left click stores the snapped, ortho-constrained cursor location and redraws the
            // guides at once.
            retPoints.Add(new gPoint(OsnapOrthoMouseLocation));

            DrawSelection(Render);
        }

        /// <summary>
        /// Only records the snapped cursor, which DrawItems uses as the open end of the current
        /// pair.
        /// </summary>
        protected override void OnPositionChanged(gPoint newPosition)
        {
            mcurrentPoint = new gPoint(OsnapOrthoMouseLocation);
        }

        /// <summary>
        /// Draws the base action first, then the guides on top of it.
        /// </summary>
        protected override void PureDraw()
        {
            base.PureDraw();
            DrawSelection(Render);
        }

        /// <summary>
        /// Repaints the layout's graphics control after the base ending, so the view is redrawn
        /// once the action has ended.
        /// </summary>
        protected override void End()
        {
            base.End();
            mLayout.RefreshGraphicsControl(Render.control);
        }

        /// <summary>
        /// Starts a draw pass only when none is running, and ends only a pass it started itself, so
        /// it works both inside PureDraw and from MouseDown. The freeze and frozen-layer states
        /// pushed around DrawItems are popped in reverse order.
        /// </summary>
        protected void DrawSelection(ActionWrapperRender render)
        {
            bool started = render.Started;
              if (!started)
                render.StartDraw(true);
            if (render.Started)
            {
                mLayout.Document.PushFreezeActionsTrue();
                mLayout.Document.PushLayoutFrozenLayers(mLayout.ActiveViewPort);//just give hint not to be affected by layers,inserting objects
                DrawItems(render);
                mLayout.Document.PopLayoutFrozenLayers();
                mLayout.Document.PopFreezeActions();
                if (!started)
                    render.EndDraw();
            }
        }

        /// <summary>
        /// Draws the rubber line from pt1 to pt2 with a filled arrow at its midpoint, scaled to one
        /// eighth of the line length and turned to the line's angle. For example, a line of length
        /// 8 gives scale 1, so the arrow is 0.5 long. A zero-length line gets no arrow, and the pen
        /// pushed first is popped on every path.
        /// </summary>
        private void DrawMoveLine(MiviTro.Actions.ActionWrapperRender render, gPoint pt1, gPoint pt2)
        {
            render.PushPenstyle(render.GlobalProperties.RubberBandColor, true);
            render.DrawLine(this, pt1, pt2);
            mScale = pt1.Distance3D(pt2) / 8.0;
            if (!Globals.AreEqualLength(mScale, 0.0))
            {
                mMatrix.IdentityMatrix();
                mMatrix.ScaleMatrix(mScale, mScale, 1.0);
                mMatrix.RotateZMatrix(Globals.GetAngle(pt1, pt2));
                mMatrix.TranslateMatrix(gPoint.MidPoint(pt1, pt2));
                render.PushMatrix(mMatrix);
                mMoveArrow.Draw(render);
                render.PopMatrix();
            }
            render.PopPenstyle();
        }
        /// <summary>
        /// Draws the rubber line with a rotate symbol at its midpoint. The unit arc is scaled to
        /// one fifteenth of the line length, so a line of length 15 gives radius 1. The arrow glyph
        /// is turned 225 degrees and shifted by (0.7071, -0.7071) times the scale, which is the
        /// arc's point at its 315-degree start angle.
        /// </summary>
        private void DrawRotateLine(MiviTro.Actions.ActionWrapperRender render, gPoint pt1, gPoint pt2)
        {
            render.PushPenstyle(render.GlobalProperties.RubberBandColor, true);
            render.DrawLine(this, pt1, pt2);
            mScale = pt1.Distance3D(pt2) / 15.0;
            if (!Globals.AreEqualLength(mScale, 0.0))
            {
                mMatrix.IdentityMatrix();
                mMatrix.ScaleMatrix(mScale, mScale, 1.0);
                mMatrix.TranslateMatrix(gPoint.MidPoint(pt1, pt2));
                render.PushMatrix(mMatrix);
                render.DrawArc(this, mRotateArrow.Center, mRotateArrow.StartAngle, mRotateArrow.EndAngle, mRotateArrow.Radius);
                render.PopMatrix();

                mMatrix.IdentityMatrix();
                mMatrix.ScaleMatrix(mScale, mScale, 1.0);
                mMatrix.RotateZMatrix(225.0 * Globals.CTDR);

                mMatrix.TranslateMatrix(gPoint.MidPoint(pt1, pt2));
                mMatrix.TranslateMatrix(0.7071 * mScale, -0.7071 * mScale, 0.0);

                render.PushMatrix(mMatrix);
                mMoveArrow.Draw(render);
                render.PopMatrix();
            }
            render.PopPenstyle();
        }

        /// <summary>
        /// Works like DrawRotateLine, but also draws the "3D" label under the arc's matrix, so the
        /// label sits at the arc's centre.
        /// </summary>
        private void DrawRotateLine3D(MiviTro.Actions.ActionWrapperRender render, gPoint pt1, gPoint pt2)
        {
            render.PushPenstyle(render.GlobalProperties.RubberBandColor, true);
            render.DrawLine(this, pt1, pt2);
            mScale = pt1.Distance3D(pt2) / 15.0;
            if (!Globals.AreEqualLength(mScale, 0.0))
            {
                mMatrix.IdentityMatrix();
                mMatrix.ScaleMatrix(mScale, mScale, 1.0);
                mMatrix.TranslateMatrix(gPoint.MidPoint(pt1, pt2));
                render.PushMatrix(mMatrix);
                render.DrawArc(this, mRotateArrow.Center, mRotateArrow.StartAngle, mRotateArrow.EndAngle, mRotateArrow.Radius);
                mRotate3DText.Draw(render);
                render.PopMatrix();

                mMatrix.IdentityMatrix();
                mMatrix.ScaleMatrix(mScale, mScale, 1.0);
                mMatrix.RotateZMatrix(225.0 * Globals.CTDR);

                mMatrix.TranslateMatrix(gPoint.MidPoint(pt1, pt2));
                mMatrix.TranslateMatrix(0.7071 * mScale, -0.7071 * mScale, 0.0);

                render.PushMatrix(mMatrix);
                mMoveArrow.Draw(render);
                render.PopMatrix();
            }
            render.PopPenstyle();
        }

        /// <summary>
        /// Chooses guides from the point count. One point draws a move line to the cursor and two
        /// close the move pair. Three add a rotate line to the cursor and four close it. Five add a
        /// 3D rotate line to the cursor, and six or more draw all three closed pairs, ignoring any
        /// point past the sixth.
        /// </summary>
        protected void DrawItems(MiviTro.Actions.ActionWrapperRender render)
        {
            int count = retPoints.Count;
            if (count == 0 || mcurrentPoint == null)
                return;
            if (count == 1)
                DrawMoveLine(render, retPoints[0], mcurrentPoint);
            else if (count == 2)
                DrawMoveLine(render, retPoints[0], retPoints[1]);
            else if (count == 3)
            {
                DrawMoveLine(render, retPoints[0], retPoints[1]);
                DrawRotateLine(render, retPoints[2], mcurrentPoint);
            }
            else if (count == 4)
            {
                DrawMoveLine(render, retPoints[0], retPoints[1]);
                DrawRotateLine(render, retPoints[2], retPoints[3]);
            }
            else if (count == 5)
            {
                DrawMoveLine(render, retPoints[0], retPoints[1]);
                DrawRotateLine(render, retPoints[2], retPoints[3]);
                DrawRotateLine3D(render, retPoints[4], mcurrentPoint);
            }
            else if (count > 5)
            {
                DrawMoveLine(render, retPoints[0], retPoints[1]);
                DrawRotateLine(render, retPoints[2], retPoints[3]);
                DrawRotateLine3D(render, retPoints[4], retPoints[5]);
            }
        }
    }
}
