/*
 * Builds drawing entities for two commands and exposes static zoom helpers. CmdCircle3Tan takes
 * three lines, circles, arcs or points, from the arguments or by interactive picking. Points
 * become zero-radius circles and arcs become full circles. It sorts the mix into one of four cases
 * and asks the matching Apollonius solver for candidate circles. A ChooseCircle/CheckIntersects
 * pair then keeps only candidates that touch each input once and picks the one nearest a reference
 * point. CmdCircleDiameter builds a circle from a centre and a halved diameter. Both commands
 * raise start, end or error events on the document around their work.
 */
using System;
using System.Linq;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Exceptions;
using MiviTro.Serialize;
using MiviTro.Professional.CommandActions;
using System.Globalization;
using MiviTro.Generics;
using MiviTro.SolidModel;


namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
    {

        #region Modify
        #region CmdCircle3Tan
        #region Overloades

        /// <summary>
        /// Creates a circle tangent to the three given objects
        /// </summary>
        /// <param name="curve1">vdCurve, vdPoint</param>
        /// <param name="curve2">vdCurve, vdPoint</param>
        /// <param name="curve3">vdCurve, vdPoint</param>
        /// <returns>True if the cmd was succesful, False if not.</returns>
        public bool CmdCircle3Tan(object curve1, object curve2, object curve3)
        {
            // A true result from RaiseActionStart stops the command before any prompt or geometry
            // work, returning false without raising an error event.
            if (this.Document != null) if (this.Document.RaiseActionStart("CmdCircle3Tan")) return false;

            StatusCode ecode;
            vdFigure f1, f2, f3;
            vdCurve fig1 = curve1 as vdCurve;
            vdCurve fig2 = curve2 as vdCurve;
            vdCurve fig3 = curve3 as vdCurve;
            // checkIfPoint replaces each as-cast result: a vdPoint becomes a zero-radius vdCircle,
            // any other curve passes through, and anything else (null included) gives null, which
            // forces an interactive pick below.
            fig1 = checkIfPoint(curve1);
            fig2 = checkIfPoint(curve2);
            fig3 = checkIfPoint(curve3);

            gPoints upoints = new gPoints();
            gPoint p1 = null;
            gPoint p2 = null;
            gPoint p3 = null;
            gPoint apolCenter = null;
            gPoint center = null;
            double radius = 0;
            vdArray<Apollonius.ApolloniusCircle> apolCircles = new vdArray<Apollonius.ApolloniusCircle>();

            // Case code set by the classification below: 1 is three circles, 2 is one line with
            // two circles, 3 is two lines with one circle, 4 is three lines.
            int ctype = -1;

            #region object user

            // A user marker or an unusable argument starts a pick loop. It repeats until the
            // picked entity is a curve or a vdPoint, and any non-success status jumps straight to
            // the error exit.
            if (IsObjectUser(curve1) || fig1 == null)
            {
                Prompt("Select Curve 1 (Circle, Arc or Line) or vdPoint:");
                do
                {
                    // Besides the entity, the pick returns a point (p1 here). When all three
                    // inputs are picked, these points later set the reference used to choose among
                    // solutions.
                    ecode = this.Document.ActionUtility.getUserEntity(out f1, out p1);
                    if (ecode != StatusCode.Success) goto cmd_exit;
                    fig1 = f1 as vdCurve;
                    if (fig1 == null) fig1 = checkIfPoint(f1);
                }
                while (fig1 == null);
                Prompt(null);
            }
            if (IsObjectUser(curve2) || fig2 == null)
            {
                Prompt("Select Curve 2 (Circle, Arc or Line) or vdPoint:");
                do
                {
                    ecode = this.Document.ActionUtility.getUserEntity(out f2, out p2);
                    if (ecode != StatusCode.Success) goto cmd_exit;
                    fig2 = f2 as vdCurve;
                    if (fig2 == null) fig2 = checkIfPoint(f2);
                }
                while (fig2 == null);
                Prompt(null);
            }
            if (IsObjectUser(curve3) || fig3 == null)
            {
                Prompt("Select Curve 3 (Circle, Arc or Line) or vdPoint:");
                do
                {
                    ecode = this.Document.ActionUtility.getUserEntity(out f3, out p3);
                    if (ecode != StatusCode.Success) goto cmd_exit;
                    fig3 = f3 as vdCurve;
                    if (fig3 == null) fig3 = checkIfPoint(f3);
                }
                while (fig3 == null);
                Prompt(null);
            }

            #endregion

            // The reference point is taken from the picks only when all three were picked
            // interactively. Otherwise each case below derives it from the input geometry. It is
            // the midpoint of p3 and the midpoint of p1 and p2: picks at (0,0), (4,0) and (0,4)
            // give (2,0) first, then (1,2).
            if (p1 != null && p2 != null && p3 != null)
            {
                apolCenter = gPoint.MidPoint(p3, gPoint.MidPoint(p1, p2));//Main Center Point
            }

            //
            // Check if curves are valid
            //
            if (fig1.Equals(fig2)) goto cmd_exit;
            // Giving the same object twice leaves fewer than three distinct tangency targets, so
            // the command ends through the error exit.
            if (fig1.Equals(fig3)) goto cmd_exit;
            if (fig2.Equals(fig3)) goto cmd_exit;

            //COnvert arcs to circles
            if (fig1 is vdArc) fig1 = ArcToCircle(fig1 as vdArc);
            // Tangency is then solved against the whole circle of an arc, so a result may touch
            // the circle outside the arc's own span.
            if (fig2 is vdArc) fig2 = ArcToCircle(fig2 as vdArc);
            if (fig3 is vdArc) fig3 = ArcToCircle(fig3 as vdArc);

            // After the conversions only lines and circles are accepted, and a point arrives here
            // as a vdCircle of radius 0. Any other curve type ends the command with an error.
            if (!(fig1 is vdLine || fig1 is vdCircle) || !(fig2 is vdLine || fig2 is vdCircle) || !(fig3 is vdLine || fig3 is vdCircle)) goto cmd_exit;
            // XOR of three flags is true when an odd number of them are true. With all-lines and
            // all-circles already taken, the line XOR means exactly one line, and the circle XOR
            // means exactly one circle.
            if (fig1 is vdCircle && fig2 is vdCircle && fig3 is vdCircle) ctype = 1;//CCC
            else if (fig1 is vdLine && fig2 is vdLine && fig3 is vdLine) ctype = 4;//LLL
            else if ((fig1 is vdLine) ^ (fig2 is vdLine) ^(fig3 is vdLine))
            {
                // Example: line, circle, circle gives true ^ false ^ false = true, so case 2.
                ctype = 2;//LCC
            }
            else if ((fig1 is vdCircle) ^ (fig2 is vdCircle) ^ (fig3 is vdCircle))
            {
                // Example: line, line, circle makes the line XOR false (true ^ true ^ false),
                // while the circle XOR is true, so case 3.
                ctype = 3;//LLC
            }

            if (ctype == -1) goto cmd_exit;

            #region Apollonius

            if (ctype == 1)
            {
                // The solver works on bare centre and radius values, so a point input enters as a
                // circle of radius 0.
                Apollonius.ApolloniusCircle c1 = new Apollonius.ApolloniusCircle((fig1 as vdCircle).Center, (fig1 as vdCircle).Radius);
                Apollonius.ApolloniusCircle c2 = new Apollonius.ApolloniusCircle((fig2 as vdCircle).Center, (fig2 as vdCircle).Radius);
                Apollonius.ApolloniusCircle c3 = new Apollonius.ApolloniusCircle((fig3 as vdCircle).Center, (fig3 as vdCircle).Radius);
                apolCircles = Apollonius.CCC(c1, c2, c3);

                #region Set the main Center Point

                // Without three picks, the reference point comes from the input centres instead.
                if (apolCenter == null)
                {
                    apolCenter = gPoint.MidPoint(c1.Center, gPoint.MidPoint(c1.Center, c2.Center));
                }

                #endregion

                // The overload taking three circles filters with circle-circle tangency tests and
                // returns null when no candidate passes.
                Apollonius.ApolloniusCircle circle = ChooseCircle(apolCircles, c1, c2, c3, apolCenter);
                if (circle != null)
                {
                    center = circle.Center;
                    radius = circle.Radius;
                }
            }
            else if (ctype == 2)
            {
                Apollonius.ApolloniusLine l1;
                Apollonius.ApolloniusCircle c1, c2, c3;
                // The single line always becomes l1 and the circles keep their input order as c1
                // and c2. This matches the parameter order of Apollonius.LCC and of the
                // line-circle-circle ChooseCircle overload.
                if (fig1 is vdLine)
                {
                    l1 = new Apollonius.ApolloniusLine((fig1 as vdLine).StartPoint, (fig1 as vdLine).EndPoint);
                    c1 = new Apollonius.ApolloniusCircle((fig2 as vdCircle).Center, (fig2 as vdCircle).Radius);
                    c2 = new Apollonius.ApolloniusCircle((fig3 as vdCircle).Center, (fig3 as vdCircle).Radius);
                }
                else
                {
                    c1 = new Apollonius.ApolloniusCircle((fig1 as vdCircle).Center, (fig1 as vdCircle).Radius);
                    vdLine templine = fig2 is vdLine ? fig2 as vdLine : fig3 as vdLine;
                    l1 = new Apollonius.ApolloniusLine(templine.StartPoint, templine.EndPoint);
                    vdCircle tempc = fig2 is vdCircle ? fig2 as vdCircle : fig3 as vdCircle;
                    c2 = new Apollonius.ApolloniusCircle(tempc.Center, tempc.Radius);
                }
                // The reference point here mixes the line's midpoint with the midpoint between the
                // two circle centres.
                apolCircles = Apollonius.LCC(l1, c1, c2);

                #region Set the main Center Point

                if (apolCenter == null)
                {
                    apolCenter = gPoint.MidPoint(l1.MidPoint, gPoint.MidPoint(c1.Center, c2.Center));
                }

                #endregion

                // c3 is free in this case and is reused to hold the chosen solution, which may be
                // null.
                c3 = ChooseCircle(apolCircles, l1, c1, c2, apolCenter);

                if (c3 != null)
                {
                    center = c3.Center;
                    radius = c3.Radius;
                }
            }
            else if (ctype == 3)
            {
                Apollonius.ApolloniusLine l1, l2;
                Apollonius.ApolloniusCircle c1, c2;
                // The single circle always becomes c1 and the lines keep their input order as l1
                // and l2, as Apollonius.LLC and the matching ChooseCircle overload expect.
                if (fig1 is vdCircle)
                {
                    c1 = new Apollonius.ApolloniusCircle((fig1 as vdCircle).Center, (fig1 as vdCircle).Radius);
                    l1 = new Apollonius.ApolloniusLine((fig2 as vdLine).StartPoint, (fig2 as vdLine).EndPoint);
                    l2 = new Apollonius.ApolloniusLine((fig3 as vdLine).StartPoint, (fig3 as vdLine).EndPoint);
                }
                else
                {
                    l1 = new Apollonius.ApolloniusLine((fig1 as vdLine).StartPoint, (fig1 as vdLine).EndPoint);
                    vdLine templine = fig2 is vdLine ? fig2 as vdLine : fig3 as vdLine;
                    l2 = new Apollonius.ApolloniusLine(templine.StartPoint, templine.EndPoint);
                    vdCircle tempc = fig2 is vdCircle ? fig2 as vdCircle : fig3 as vdCircle;
                    c1 = new Apollonius.ApolloniusCircle(tempc.Center, tempc.Radius);
                }
                apolCircles = Apollonius.LLC(l1, l2, c1);

                #region Set the main Center Point

                if (apolCenter == null)
                {
                    apolCenter = gPoint.MidPoint(l1.MidPoint, gPoint.MidPoint(c1.Center, l2.MidPoint));
                }

                #endregion

                // Overload resolution on the static types (line, line, circle) selects the
                // overload whose tangency test uses circle-circle intersection for the third
                // input.
                c2 = ChooseCircle(apolCircles, l1, l2, c1, apolCenter);

                if (c2 != null)
                {
                    center = c2.Center;
                    radius = c2.Radius;
                }
            }
            else if (ctype == 4)
            {
                // All three lines go to the solver in input order, and the reference point uses
                // the three line midpoints.
                Apollonius.ApolloniusLine l1 = new Apollonius.ApolloniusLine((fig1 as vdLine).StartPoint, (fig1 as vdLine).EndPoint);
                Apollonius.ApolloniusLine l2 = new Apollonius.ApolloniusLine((fig2 as vdLine).StartPoint, (fig2 as vdLine).EndPoint);
                Apollonius.ApolloniusLine l3 = new Apollonius.ApolloniusLine((fig3 as vdLine).StartPoint, (fig3 as vdLine).EndPoint);
                apolCircles = Apollonius.LLL(l1, l2, l3);

                #region Set the main Center Point

                if (apolCenter == null)
                {
                    apolCenter = gPoint.MidPoint(l1.MidPoint, gPoint.MidPoint(l3.MidPoint, l2.MidPoint));
                }

                #endregion

                Apollonius.ApolloniusCircle circle = ChooseCircle(apolCircles, l1, l2, l3, apolCenter); ;
                if (circle != null)
                {
                    center = circle.Center;
                    radius = circle.Radius;
                }
            }

            #endregion

            // center stays null when the solver returned nothing or no candidate passed the
            // single-touch test. Control then falls into cmd_exit and the command reports an
            // error.
            if (center != null)
            {
                // The circle is created directly from the solver's centre and radius, added to the
                // action layout's entities and drawn before the end event is raised.
                vdFigures.vdCircle cir = new vdCircle(this.Document, center, radius);
                this.Document.ActionLayout.Entities.AddItem(cir);
                this.Document.ActionDrawFigure(cir);
                if (this.Document != null) this.Document.RaiseActionEnd("CmdCircle3Tan");
                return true;
            }

        // Shared failure path for every goto above: it clears the prompt, raises the error event
        // and returns false.
        cmd_exit:
            this.Document.Prompt(null);
            if (this.Document != null) this.Document.RaiseActionError("CmdCircle3Tan");
            return false;

        }

        /// <summary>
        /// A vdPoint is turned into a degenerate circle at its insertion point, created without a
        /// document, so the circle-based solvers and tangency tests can treat it like any circle.
        /// </summary>
        private vdCurve checkIfPoint(object fig1)
        {
            if (fig1 is vdPoint)
            {
                return new vdCircle(null, (fig1 as vdPoint).InsertionPoint, 0);
            }
            return fig1 as vdCurve;
        }

        /// <summary>
        /// Calculates the circle closest to the picked point,
        /// </summary>
        /// <param name="circles">Solution circles</param>
        private Apollonius.ApolloniusCircle ChooseCircle(vdArray<Apollonius.ApolloniusCircle> circles, Apollonius.ApolloniusLine l1,
            Apollonius.ApolloniusLine l2, Apollonius.ApolloniusLine l3, gPoint mPick)
        {
            // res holds the best candidate so far and cir_cent its touch-point reference. Both
            // stay null until the first candidate passes the test.
            Apollonius.ApolloniusCircle res = null;
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();
            gPoint p3 = new gPoint();
            gPoint cir_cent = null;

            // Each candidate must touch all three lines exactly once. An empty list or no passing
            // candidate returns null.
            foreach (Apollonius.ApolloniusCircle circle in circles)
            {
                if (CheckIntersects(circle, l1, l2, l3))
                {
                    Globals.IntersectionLC2D(l1.StartPoint, l1.EndPoint, circle.Center, circle.Radius, p1, p1);
                    Globals.IntersectionLC2D(l2.StartPoint, l2.EndPoint, circle.Center, circle.Radius, p2, p2);
                    Globals.IntersectionLC2D(l3.StartPoint, l3.EndPoint, circle.Center, circle.Radius, p3, p3);

                    // The touch points are combined like the pick points: touch points (2,0),
                    // (6,0) and (2,4) give (4,0) and then (3,2). That point is compared with
                    // mPick.
                    gPoint apolCenter = gPoint.MidPoint(p3, gPoint.MidPoint(p1, p2));
                    if (res == null)
                    {
                        res = circle;
                        cir_cent = apolCenter;
                        continue;
                    }
                    // A strict greater-than keeps the earlier candidate on equal distance, so ties
                    // go to the first circle in solver order.
                    if (cir_cent.Distance2D(mPick) > apolCenter.Distance2D(mPick))
                    {
                        res = circle;
                        cir_cent = apolCenter;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// A candidate is accepted only if every IntersectionLC2D call returns 1, read here as a
        /// single touch point. A candidate that crosses a line or misses it fails.
        /// </summary>
        private bool CheckIntersects(Apollonius.ApolloniusCircle c, Apollonius.ApolloniusLine l1,
            Apollonius.ApolloniusLine l2, Apollonius.ApolloniusLine l3)
        {
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();

            // The first count other than 1 ends the test, so later lines are not checked.
            int res = 0;
            res = Globals.IntersectionLC2D(l1.StartPoint, l1.EndPoint, c.Center, c.Radius, p1, p2);
            if (res != 1) return false;
            res = Globals.IntersectionLC2D(l2.StartPoint, l2.EndPoint, c.Center, c.Radius, p1, p2);
            if (res != 1) return false;
            res = Globals.IntersectionLC2D(l3.StartPoint, l3.EndPoint, c.Center, c.Radius, p1, p2);
            if (res != 1) return false;

            return true;
        }

        /// <summary>
        /// Calculates the circle closest to the picked point,
        /// </summary>
        /// <param name="circles">Solution circles</param>
        private Apollonius.ApolloniusCircle ChooseCircle(vdArray<Apollonius.ApolloniusCircle> circles, Apollonius.ApolloniusLine l1,
            Apollonius.ApolloniusLine l2, Apollonius.ApolloniusCircle cir, gPoint mPick)
        {
            // This is the same selection as the three-line overload, with the third target a
            // circle. Its touch point comes from IntersectionCC2D instead.
            Apollonius.ApolloniusCircle res = null;
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();
            gPoint p3 = new gPoint();
            gPoint cir_cent = null;

            foreach (Apollonius.ApolloniusCircle circle in circles)
            {
                // Overload resolution picks the line-line-circle CheckIntersects because the last
                // argument is an ApolloniusCircle.
                if (CheckIntersects(circle, l1, l2, cir))
                {
                    Globals.IntersectionLC2D(l1.StartPoint, l1.EndPoint, circle.Center, circle.Radius, p1, p1);
                    Globals.IntersectionLC2D(l2.StartPoint, l2.EndPoint, circle.Center, circle.Radius, p2, p2);
                    // p3 is filled from the circle-circle intersection of the input circle and the
                    // candidate.
                    Globals.IntersectionCC2D(cir.Center, cir.Radius, circle.Center, circle.Radius, p3, p3);

                    gPoint apolCenter = gPoint.MidPoint(p3, gPoint.MidPoint(p1, p2));
                    if (res == null)
                    {
                        res = circle;
                        cir_cent = apolCenter;
                        continue;
                    }
                    if (cir_cent.Distance2D(mPick) > apolCenter.Distance2D(mPick))
                    {
                        res = circle;
                        cir_cent = apolCenter;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Requires one touch point against each line and against the circle. The candidate tanC is
        /// passed as the second circle of IntersectionCC2D.
        /// </summary>
        private bool CheckIntersects(Apollonius.ApolloniusCircle tanC, Apollonius.ApolloniusLine l1,
            Apollonius.ApolloniusLine l2, Apollonius.ApolloniusCircle cir)
        {
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();

            int res = 0;
            res = Globals.IntersectionLC2D(l1.StartPoint, l1.EndPoint, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) return false;
            res = Globals.IntersectionLC2D(l2.StartPoint, l2.EndPoint, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) return false;
            // For a zero-radius circle made from a point, a count of 1 means the candidate passes
            // through that point.
            res = Globals.IntersectionCC2D(cir.Center, cir.Radius, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) return false;

            return true;
        }
        /// <summary>
        /// Calculates the circle closest to the picked point,
        /// </summary>
        /// <param name="circles">Solution circles</param>
        private Apollonius.ApolloniusCircle ChooseCircle(vdArray<Apollonius.ApolloniusCircle> circles, Apollonius.ApolloniusLine l1,
            Apollonius.ApolloniusCircle cir1, Apollonius.ApolloniusCircle cir2, gPoint mPick)
        {
            // This overload handles one line with two circles, in the order built for case 2, and
            // keeps the candidate whose touch-point reference lies nearest mPick.
            Apollonius.ApolloniusCircle res = null;
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();
            gPoint p3 = new gPoint();
            gPoint cir_cent = null;

            foreach (Apollonius.ApolloniusCircle circle in circles)
            {
                // Dispatches to the line-circle-circle CheckIntersects, which tests the line first
                // and then each circle.
                if (CheckIntersects(circle, l1, cir1, cir2))
                {
                    Globals.IntersectionLC2D(l1.StartPoint, l1.EndPoint, circle.Center, circle.Radius, p1, p1);
                    Globals.IntersectionCC2D(cir1.Center, cir1.Radius, circle.Center, circle.Radius, p2, p2);
                    Globals.IntersectionCC2D(cir2.Center, cir2.Radius, circle.Center, circle.Radius, p3, p3);

                    gPoint apolCenter = gPoint.MidPoint(p3, gPoint.MidPoint(p1, p2));
                    if (res == null)
                    {
                        res = circle;
                        cir_cent = apolCenter;
                        continue;
                    }
                    if (cir_cent.Distance2D(mPick) > apolCenter.Distance2D(mPick))
                    {
                        res = circle;
                        cir_cent = apolCenter;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// A candidate passes only when it touches the line and both circles exactly once. The
        /// first count other than 1 ends the test.
        /// </summary>
        private bool CheckIntersects(Apollonius.ApolloniusCircle tanC, Apollonius.ApolloniusLine l1,
            Apollonius.ApolloniusCircle cir1, Apollonius.ApolloniusCircle cir2)
        {
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();

            int res = 0;
            res = Globals.IntersectionLC2D(l1.StartPoint, l1.EndPoint, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) return false;
            res = Globals.IntersectionCC2D(cir1.Center, cir1.Radius, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) return false;
            res = Globals.IntersectionCC2D(cir2.Center, cir2.Radius, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) return false;

            return true;
        }

        /// <summary>
        /// Calculates the circle closest to the picked point,
        /// </summary>
        /// <param name="circles">Solution circles</param>
        private Apollonius.ApolloniusCircle ChooseCircle(vdArray<Apollonius.ApolloniusCircle> circles, Apollonius.ApolloniusCircle cir1,
            Apollonius.ApolloniusCircle cir2, Apollonius.ApolloniusCircle cir3, gPoint mPick)
        {
            // This overload handles the all-circle case and picks the passing candidate whose
            // weighted touch-point midpoint is closest to mPick.
            Apollonius.ApolloniusCircle res = null;
            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();
            gPoint p3 = new gPoint();
            gPoint cir_cent = null;

            foreach (Apollonius.ApolloniusCircle circle in circles)
            {
                if (CheckIntersects(circle, cir1, cir2, cir3))
                {
                    // The circle-only CheckIntersects has just run with a 0.0001 tolerance and
                    // restored the previous value. These calls therefore run under whatever
                    // tolerance was in effect before.
                    Globals.IntersectionCC2D(cir1.Center, cir1.Radius, circle.Center, circle.Radius, p1, p1);
                    Globals.IntersectionCC2D(cir2.Center, cir2.Radius, circle.Center, circle.Radius, p2, p2);
                    Globals.IntersectionCC2D(cir3.Center, cir3.Radius, circle.Center, circle.Radius, p3, p3);

                    gPoint apolCenter = gPoint.MidPoint(p3, gPoint.MidPoint(p1, p2));
                    if (res == null)
                    {
                        res = circle;
                        cir_cent = apolCenter;
                        continue;
                    }
                    if (cir_cent.Distance2D(mPick) > apolCenter.Distance2D(mPick))
                    {
                        res = circle;
                        cir_cent = apolCenter;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Unlike the other tests, this one temporarily replaces the static
        /// Globals.DefaultLinearEquality tolerance while counting circle-circle touch points.
        /// </summary>
        private bool CheckIntersects(Apollonius.ApolloniusCircle tanC, Apollonius.ApolloniusCircle cir1,
            Apollonius.ApolloniusCircle cir2, Apollonius.ApolloniusCircle cir3)
        {
            // The previous tolerance is saved in df so it can be restored on every return. Because
            // the value is static, leaving 0.0001 in place would change later comparisons
            // elsewhere.
            double df = Globals.DefaultLinearEquality;
            Globals.DefaultLinearEquality = 0.0001;

            gPoint p1 = new gPoint();
            gPoint p2 = new gPoint();
            int res = 0;
            res = Globals.IntersectionCC2D(cir1.Center, cir1.Radius, tanC.Center, tanC.Radius, p1, p2);
            // Each early false return restores df first, so the tolerance is put back whichever
            // circle fails.
            if (res != 1) { Globals.DefaultLinearEquality = df; return false; }
            res = Globals.IntersectionCC2D(cir2.Center, cir2.Radius, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) { Globals.DefaultLinearEquality = df; return false; }
            res = Globals.IntersectionCC2D(cir3.Center, cir3.Radius, tanC.Center, tanC.Radius, p1, p2);
            if (res != 1) { Globals.DefaultLinearEquality = df; return false; }

            Globals.DefaultLinearEquality = df;

            return true;
        }
        #endregion
        #endregion
        #endregion


        #region Draw Actions
        #region CircleDiameter

        /// <summary>
        /// Draw a circle that uses the specified diameter and center point in user space.
        /// </summary>
        /// <param name="CenterPoint">User defined center point.</param>
        /// <param name="Diameter">User defined diameter.</param>
        /// <returns>True if the cmd was succesful, False if not.</returns>
        public bool CmdCircleDiameter(object CenterPoint, object Diameter)
        {
            // A true result from RaiseActionStart ends the command immediately with false and no
            // error event.
            if (this.Document != null)
                if (this.Document.RaiseActionStart("CmdCircleDiameter"))
                    return false;

            Vector normal = new Vector();
            gPoint center = null;
            double radius = 0;
            // In user mode the centre is read interactively. Any result that is not a gPoint,
            // including null, goes to the error exit.
            if (IsObjectUser(CenterPoint))
            {
                this.Prompt("CenterPoint: ");
                object flag = this.Document.ActionUtility.getUserPoint();
                this.Prompt(null);
                if (flag == null || !(flag is gPoint))
                {
                    goto cmd_Cercle_exit;
                }
                center = (gPoint)flag;
            }
            else
            {
                // A supplied centre must already be a gPoint. Anything else, null included, gives
                // an error exit rather than an exception.
                center = CenterPoint as gPoint;
                if (center == null)
                {
                    goto cmd_Cercle_exit;
                }
            }
            if (IsObjectUser(Diameter))
            {
                // The interactive action reads a length from the given centre: a typed value is the
                // diameter and is halved, a picked point gives the radius (half its distance).
                ActionCircle actl = new ActionCircle(center, this.Document.ActiveLayOut, true);
                this.Document.ActionAdd(actl);
                this.Prompt("Diameter:");
                StatusCode code = this.Document.ActionWaitToFinish(actl, true);
                this.Prompt(null);
                if (code != StatusCode.Success)
                {
                    goto cmd_Cercle_exit;
                }
                // A typed value of 10 gives radius 5.
                radius = actl.IsParsed ? (double)((double)actl.Value / 2) : (double)actl.Value;
            }
            else
            {
                // A supplied diameter must be a boxed double: a boxed int such as 10 fails the
                // check. This path throws instead of raising the error event, although the start
                // event has already been raised.
                if (!(Diameter is double))
                {
                    throw new vdGeneralException("Wrong input value.");
                }
                // Example: a diameter of 7.0 gives a radius of 3.5.
                radius = (double)((double)Diameter / 2);
            }
            vdCircle cir = new vdCircle();
            // Undo recording is switched off while the circle is set up and transformed. PopEnable
            // restores the earlier state before the circle is added.
            this.Document.UndoHistory.PushEnable(false);
            cir.SetUnRegisterDocument(this.Document);
            // Properties and document defaults are applied before centre and radius, so the values
            // set next are the ones kept.
            cir.InitializeProperties();
            cir.setDocumentDefaults();
            cir.Center = center;
            cir.Radius = radius;
            cir.ExtrusionVector = normal;
            // Centre and radius are given in user coordinates. Transforming by User2WorldMatrix
            // places the circle in world coordinates before it is stored.
            cir.Transformby(this.Document.User2WorldMatrix);
            this.Document.UndoHistory.PopEnable();
            // The circle goes into the action layout's entities and is drawn right away.
            this.Document.ActionLayout.Entities.AddItem(cir);
            this.Document.ActionDrawFigure(cir);
            // This success path raises the action end event before returning.
            if (this.Document != null) this.Document.RaiseActionEnd("CmdCircleDiameter");
            return true;


        // Reached when a centre or interactive diameter could not be read. It raises the error
        // event and returns false.
        cmd_Cercle_exit:
            if (this.Document != null)
                this.Document.RaiseActionError("CmdCircleDiameter");
            return false;
        }

        #endregion
        #endregion

        #region Exposing Actions

        #region Zooming
        /// <summary>
        /// Zoom Extents. The drawing is zoomed so the objects fill the window.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomE_Ex(vdDocument doc)
        {
            // Each static helper builds a throwaway vdCommandAction for the document and passes a
            // one-letter mode to Zoom with no further arguments.
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Zoom("e", null, null);
        }
        /// <summary>
        /// Zoom All. A current measurement is restored from the active drawing database file acting as a template for this drawing. Zooms to the drawing limits of current layout.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomA_Ex(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Zoom("a", null, null);
        }
        /// <summary>
        /// Zoom Scale. The magnification of the current drawing is increased or decreased according an amount user's input.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomS_Ex(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Zoom("s", null, null);
        }
        /// <summary>
        /// Zoom Previous. Display the previous view of the drawing. Up to 10 previous views can be displayed.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomP_Ex(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Zoom("p", null, null);
        }
        /// <summary>
        /// Zoom Window. Zooms the display according to a window area defined by you. You are first prompted to define the corners of the window which define the magnification of zoom. 
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomW_Ex(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Zoom("w", null, null);
        }
        /// <summary>
        /// Zooms the drawing in about 20%.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomIn_Ex(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            // Scale mode with factor 1.2 enlarges the view. ZoomOut_Ex uses 0.8 for the opposite.
            ca.Zoom("s", 1.2, null);
        }

        /// <summary>
        /// Zooms the drawing out about 20%.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomOut_Ex(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            // 0.8 is the scale factor passed in Scale mode.
            ca.Zoom("s", 0.8, null);
        }
        /// <summary>
        /// Zoom. see the documentation of vdCommandAction.Zoom.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomEx(vdDocument doc)
        {
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Prompt("Select Zoom Type [Extends,All,Scale,Previous,Window]<Extends>:");
            // Each accepted entry lists a word and its short forms separated by semicolons.
            // "Extends" is the default answer.
            doc.ActionUtility.SetAcceptedStringValues(new string[] { "Extends;E;e", "All;A;a", "Scale;S;s", "Previous;P;p", "Window;W;w" }, "Extends");
            string userinput = doc.ActionUtility.getUserString();
            ca.Prompt(null);
            // A null or empty answer ends the method without zooming and without any event.
            if (userinput == null || userinput == "") return;

            // Lowercasing with the invariant culture makes the comparison with the five full words
            // independent of the current culture.
            switch (userinput.ToLower(CultureInfo.InvariantCulture))
            {
                case "extends":
                    ZoomE_Ex(doc);
                    break;
                case "all":
                    ZoomA_Ex(doc);
                    break;
                case "scale":
                    ZoomS_Ex(doc);
                    break;
                case "previous":
                    ZoomP_Ex(doc);
                    break;
                case "window":
                    ZoomW_Ex(doc);
                    break;
                default:
                    // Any text that is not one of the five lowercased words is passed unchanged to
                    // Zoom on a new instance.
                    new vdCommandAction(doc).Zoom(userinput, null, null);
                    break;
            }
        }

        /// <summary>
        /// Increases the magnification of the current view to nearly fill the drawing area measuring the size and location of all objects in the drawing and using that information to determine the magnification.
        /// </summary>
        /// <param name="doc">The document to which to apply the zoom.</param>
        public static void ZoomToObject_Ex(vdDocument doc)
        {
            // "o" asks Zoom for the object-based mode, with no further arguments.
            vdCommandAction ca = new vdCommandAction(doc);
            ca.Zoom("o",null,null);
        }
        #endregion

        #endregion

    }
}
