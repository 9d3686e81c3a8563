/*
 * Builds and drags an on-screen section-cut marker: a line with three copies of the
 * "VDDIM_DEFAULT" block set beside it, all held in one insert that the Entity property returns.
 * When no insert is passed, the constructor creates a temporary block holding the line and the
 * three inserts, and each cursor move stretches the line through the reference point and re-places
 * the markers. When an existing insert is passed, its line stays as it is and each cursor move
 * only flips the markers to the side of the line the cursor is on. OnMyPositionChanged reads the
 * parts back from the block by position, so they must stay in that order.
 */
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.vdObjects;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.CommandActions
{
    [GuidAttribute("54417D90-3A64-4d5d-9013-AC545A3A271E")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComDefaultInterfaceAttribute(typeof(MiviTro.Actions.IBaseAction))]
    [ComVisibleAttribute(true)]
    public class ActionSectionClip : MiviTro.Professional.Actions.ActionEntity
    {
        /// <summary>
        /// Returned by Entity; the constructor builds it around a temporary block when no insert is
        /// passed, otherwise it is the caller's insert.
        /// </summary>
        vdInsert mMainInsert;
        vdBlock mMainBlk;
        /// <summary>
        /// Set only when the constructor builds the block; OnMyPositionChanged reads the line from
        /// entity 0 of the block instead of this field.
        /// </summary>
        vdLine mLine;
        /// <summary>
        /// Centre that the dragged line is kept about; stays a default gPoint when an existing
        /// insert is passed.
        /// </summary>
        gPoint midPointInUser = new gPoint();
        /// <summary>
        /// 0 when the constructor built the block, so the line follows the cursor; 1 for an
        /// existing insert, where only the marker side changes.
        /// </summary>
        int type;

        public ActionSectionClip(gPoint reference, vdLayout layout, vdInsert Ins)
            : base(reference, layout)
        {
            this.ValueTypeProp = valueType.RealWorldPoint;
            if (Ins == null)
            {
                mMainInsert = new vdInsert(layout.Document);
                mMainBlk = new vdBlock(layout.Document, "tmp");

                // The two points lie 0.1 either side of reference along angle 0, so their midpoint
                // is reference itself.
                gPoint temp = reference.Polar(0.0, 0.1);
                gPoint temp2 = reference.Polar(0.0, -0.1);

                mLine = new vdLine(layout.Document);

                midPointInUser = gPoint.MidPoint(temp, temp2);
                mLine.StartPoint = midPointInUser;

                // Adding order fixes the layout OnMyPositionChanged expects: entity 0 is the line,
                // entities 1 to 3 are the marker inserts.
                mMainBlk.Entities.AddItem(mLine);

                vdInsert ins = new vdInsert(layout.Document);
                ins.Block = layout.Document.Blocks.FindName("VDDIM_DEFAULT");
                mMainBlk.Entities.AddItem(ins);
                ins = new vdInsert(layout.Document);
                ins.Block = layout.Document.Blocks.FindName("VDDIM_DEFAULT");
                mMainBlk.Entities.AddItem(ins);
                ins = new vdInsert(layout.Document);
                ins.Block = layout.Document.Blocks.FindName("VDDIM_DEFAULT");
                mMainBlk.Entities.AddItem(ins);

                mMainInsert.Block = mMainBlk;
                type = 0;

            }
            else
            {
                type = 1;
                mMainBlk = Ins.Block;
                mMainInsert = Ins;
            }
        }



        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }

        public override vdFigure Entity
        {
            get
            {
                return mMainInsert;
            }
        }

        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }


        protected override void OnMyPositionChanged(gPoint newPosition)
        {
            // Requires the block layout line, insert, insert, insert; if entity 0 is not a vdLine,
            // nothing is moved.
            vdLine mLine = mMainBlk.Entities[0] as vdLine;
            if (mLine == null) return;

            vdInsert ins = mMainBlk.Entities[1] as vdInsert;
            vdInsert ins2 = mMainBlk.Entities[2] as vdInsert;
            vdInsert ins3 = mMainBlk.Entities[3] as vdInsert;

            if (type == 0)
            {
                // The start point goes the same distance from midPointInUser as the cursor, along
                // the angle GetAngle gives from the cursor to that centre, which keeps the line
                // centred on it.
                mLine.EndPoint = newPosition;
                mLine.StartPoint = midPointInUser.Polar(Globals.GetAngle(newPosition, midPointInUser),
                    midPointInUser.Distance2D(newPosition));
                double lenght = mLine.Length();
                if (lenght > 0.0)
                {
                    // Markers scale with the line: for a length of 20, toScale is 2 and the
                    // markers sit 2 units off the line, perpendicular to it, at distances 10,
                    // 0.333 and 19.667 along it.
                    double toScale = lenght / 10.0;
                    double ang = Globals.GetAngle(mLine.StartPoint, mLine.EndPoint) + 1.5707963267948;
                    ang = Globals.FixAngle(ang);
                    gPoint tmpPt = mLine.getPointAtDist(lenght / 2.0);
                    tmpPt = tmpPt.Polar(ang, toScale);
                    ins.InsertionPoint = tmpPt;
                    ins.Rotation = ang;
                    ins.Xscale = ins.Yscale = toScale;
                    ins.Update();

                    // The end markers are set a fixed fraction of toScale in from each end, so
                    // their inset grows with the line length.
                    tmpPt = mLine.getPointAtDist(0.16650 * toScale);
                    tmpPt = tmpPt.Polar(ang, toScale);

                    ins2.InsertionPoint = tmpPt;
                    ins2.Rotation = ang;
                    ins2.Xscale = ins2.Yscale = toScale;
                    ins2.Update();
                    tmpPt = mLine.getPointAtDist(lenght - 0.16650 * toScale);
                    tmpPt = tmpPt.Polar(ang, toScale);

                    ins3.InsertionPoint = tmpPt;
                    ins3.Rotation = ang;
                    ins3.Xscale = ins3.Yscale = toScale;
                    ins3.Update();
                }
            }
            else
            {
                double lenght = mLine.Length();
                if (lenght > 0.0)
                {
                    // The sign of TestOffsetSide picks the perpendicular direction: positive turns
                    // the marker angle a quarter turn one way, zero or negative turns it the other
                    // way.
                    double side = mLine.TestOffsetSide(newPosition);
                    double toScale = lenght / 10.0;
                    double ang = 0.0;
                    if (side > 0.0)
                    {
                        ang = Globals.GetAngle(mLine.StartPoint, mLine.EndPoint) + 1.5707963267948;
                    }
                    else
                    {
                        ang = Globals.GetAngle(mLine.StartPoint, mLine.EndPoint) - 1.5707963267948;
                    }
                    ang = Globals.FixAngle(ang);
                    gPoint tmpPt = mLine.getPointAtDist(lenght / 2.0);
                    tmpPt = tmpPt.Polar(ang, toScale);
                    ins.InsertionPoint = tmpPt;
                    ins.Rotation = ang;
                    ins.Xscale = ins.Yscale = toScale;
                    ins.Update();

                    tmpPt = mLine.getPointAtDist(0.16650 * toScale);
                    tmpPt = tmpPt.Polar(ang, toScale);

                    ins2.InsertionPoint = tmpPt;
                    ins2.Rotation = ang;
                    ins2.Xscale = ins2.Yscale = toScale;
                    ins2.Update();
                    tmpPt = mLine.getPointAtDist(lenght - 0.16650 * toScale);
                    tmpPt = tmpPt.Polar(ang, toScale);

                    ins3.InsertionPoint = tmpPt;
                    ins3.Rotation = ang;
                    ins3.Xscale = ins3.Yscale = toScale;
                    ins3.Update();
                }

            }
            // Runs in both modes, even when a zero-length line skips the marker updates.
            mLine.Update();
        }

    }
}
