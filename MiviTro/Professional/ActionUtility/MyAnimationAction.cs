/*
 * Example animation that orbits the camera around the drawing's extents and shows the frame rate
 * in a corner. Each tick, drawscene moves the camera along a circle around the extents' centre,
 * using the time since the previous tick. drawoverall then draws a lazily built text with the rate
 * derived from that time. Escape ends the action and P toggles pause.
 */
using System;
using MiviTro.Professional.ActionUtility;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using System.Windows.Forms;

namespace MiviTro.Professional.ActionUtility
{
    class MyAnimationAction : AnimationAction
    {
        /// <summary>
        /// Current angle on the orbit, carried from one frame to the next.
        /// </summary>
        double pos;
        vdText mtext;

        public MyAnimationAction(vdDocument doc,int interval)
            : base(doc,interval)
        {
            
        }

        public override void KeyDown(KeyEventArgs e)
        {
            if (e.KeyValue == 27)
            {
                FinishAction(this);
            }
			else if(e.KeyValue==(int)Keys.P)
            {
				if(IsPaused)
                {
					Play();
                }
				else
                {
					Pause();
                }

            }
        }

        public override void Show()
        {
            base.Show();
            ShowCursor(Cursors.SizeWE);
        }

        /// <summary>
        /// The camera distance is half the extents' diagonal plus the distance that fits the larger
        /// of that half-diagonal and half the thickness into half the lens angle. Example: width 6,
        /// height 8, thickness 2 and a 60° lens give dist 5, newdist 5 / tan 30° ≈ 8.66, and a
        /// total of ≈ 13.66.
        /// </summary>
        public override void drawscene(vdRender render)
        {
            Box box = render.DrawingExtents;

            if (!box.IsNormal) return;

            double dist = Math.Sqrt(box.Width * box.Width + box.Height * box.Height) / 2;

            if (Globals.AreEqualLength(dist, 0)) return;

            double angle = Globals.DegreesToRadians(render.LensAngle) / 2;
            double thickness = box.Thickness / 2;
            double newdist = Math.Max(dist, thickness) / Math.Tan(angle);
            dist = dist + newdist;

            // Example: dist 100 gives degreespersecond = 200π / 60000 ≈ 0.01047. A Period of 20 ms
            // then adds ≈ 0.01047 × 20 / 100 ≈ 0.00209 to pos, wrapped modulo 2π × dist.
            double degreespersecond = (dist * 2 * Math.PI) / (2 * 30 * 1000);
            double deg = (pos + degreespersecond * Period / dist) % (dist * 2 * Math.PI);

            pos = deg;


            gPoint center = box.MidPoint;
            gPoint vec = center.Polar(deg, dist);
            // The camera is raised by a quarter of the box thickness, so it looks slightly down at
            // the centre.
            vec.z = vec.z + thickness * 0.5;


            Matrix mat=new Matrix();
            mat.SetLookAt(vec,center,0);

            render.CurrentMatrix=mat;

            // With a look-at matrix centred on the box, the view centre becomes the origin. The
            // view size is 1.5 times the largest box dimension, so the whole model fits.
            render.ViewCenter = new gPoint();
            render.ViewSize = Math.Max(Math.Max(box.Width, box.Height), box.Thickness) * 1.5;
        }

        /// <summary>
        /// Built on first use and reused every frame; only its text and insertion point change
        /// later.
        /// </summary>
        vdText Text
        {
            get
            {
                if (mtext != null) return mtext;

                mtext = new vdText(document);
                mtext.TextString = "";
                mtext.InsertionPoint = new gPoint();
                mtext.HorJustify = MiviTro.Professional.Constants.VdConstHorJust.VdTextHorLeft;
                mtext.VerJustify = MiviTro.Professional.Constants.VdConstVerJust.VdTextVerBottom;
                mtext.Draw3DFlag = Draw3DFlagEnum.Always;
                mtext.PenColor = new vdColor(System.Drawing.Color.SkyBlue);
                mtext.BackGroundMask = true;
                mtext.BackgroundMaskBorder = true;
                mtext.BackGroundMaskOffset = .2;
                mtext.BackGroundMaskColor = new vdColor(System.Drawing.Color.LightGray);

                return mtext;
            }
        }

        /// <summary>
        /// Perspective is off while the label is drawn and restored after, so the text stays flat
        /// at a fixed pixel offset.
        /// </summary>
        public override void drawoverall(vdRender render, ref bool cancel)
        {
            vdRender.VdConstPerspectiveMod mod = render.PerspectiveMod;
            render.PerspectiveMod = MiviTro.Render.vdRender.VdConstPerspectiveMod.Off;
            
            // Puts the label 25 pixels in from the minimum corner of the clip bounds. Its depth is
            // that of the drawing's centre in the current view.
            gPoint pt = render.ClipBounds.ToBox().Min + new gPoint(render.PixelSize * 25, render.PixelSize * 25, 0);

            pt.z = render.CurrentMatrix.Transform(render.DrawingExtents.MidPoint).z;

            // Example: a Period of 20 ms shows "50 FPS"; the value is 1000 divided by the last
            // tick interval.
            Text.TextString = string.Format("{0,3} FPS", ((int)(1000d/Period)).ToString());            
            Text.InsertionPoint = pt;
            Text.Update();

            render.PushToViewMatrix();
            Text.Draw(render);
            render.PopMatrix();
            render.PerspectiveMod = mod;

            // Sets cancel to true for the code that raised OnDrawOverAll, after the label is
            // drawn.
            cancel = true;
        }

    }
}
