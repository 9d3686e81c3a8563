/*
 * Lets the user set the thickness of a copy of a curve or polyhatch by moving the cursor, using
 * the cursor's z coordinate in user space. While the action is active it turns the document's
 * ortho mode on and maps it to the Z axis. The previous settings are saved first and put back when
 * the action is deactivated or ends, with undo recording switched off for both changes. Value
 * returns the parsed typed entry if there is one, otherwise the last thickness taken from the
 * cursor.
 */
using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Professional.CommandActions
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IBaseAction))]
	[Guid("204D2D08-00FA-4424-92C3-6A56E7186924")]
	internal class ActionThickness : ActionEntity
    {
        private vdFigure mCurve;
        private double mThickness;

        bool OrthoPropsSet = false;
        bool orthoMode;
        vdRender.OrthoModeAxisEnum orthomodeaxis;
        public ActionThickness(gPoint reference1, vdLayout layout, vdFigure curve)
            : base(reference1, layout)
        {
            ValueTypeProp |= valueType.StringParse;

            // The action edits a clone, not the figure passed in; a figure that is neither a
            // vdPolyhatch nor a vdCurve becomes null through the as cast, and no reference point
            // is set.
            if (curve is vdPolyhatch)
                mCurve = curve.Clone(layout.Document) as vdPolyhatch;
            else 
                mCurve = curve.Clone(layout.Document) as vdCurve;

            ValueTypeProp |= valueType.SingleRun;

            if (mCurve is vdCurve)
            {
                // Lines and polylines measure from their start point; other curves use the origin
                // of their ECS transformed to world.
                if (mCurve is vdPolyline || mCurve is vdLine)
                    ReferencePoint = ((vdCurve)mCurve).getStartPoint();
                else
                    ReferencePoint = curve.ECSMatrix.Transform(0, 0, 0);
            }
            else if (mCurve is vdPolyhatch)
            {
                // The base point is the box centre lowered to ZMin, so the thickness is measured
                // from the hatch's lowest z.
                gPoint p = ((vdPolyhatch)mCurve).BoundingBox.MidPoint;
                p.z = ((vdPolyhatch)mCurve).BoundingBox.ZMin;
                ReferencePoint = p;
            }
        }
        private void setOrthoProps()
        {
            // This guard stops a second call from saving the forced ortho values as the originals.
            if (OrthoPropsSet)
                return;
            OrthoPropsSet = true;
            orthoMode = Layout.Document.OrthoMode;
            orthomodeaxis = Layout.Document.OrthoModeAxis;
            // PushEnable(false) and PopEnable keep these ortho changes out of the undo history.
            Layout.Document.UndoHistory.PushEnable(false);
            Layout.Document.OrthoMode = true;
            Layout.Document.OrthoModeAxis = vdRender.OrthoModeAxisEnum.MapZ;
            Layout.Document.UndoHistory.PopEnable();
        }
        private void RestoreOrthoProps()
        {
            if (!OrthoPropsSet)
                return;
            OrthoPropsSet = false;
            Layout.Document.UndoHistory.PushEnable(false);
            Layout.Document.OrthoMode = orthoMode;
            Layout.Document.OrthoModeAxis = orthomodeaxis;
            Layout.Document.UndoHistory.PopEnable();
        }
        public override bool Activated()
        {
            if (!base.Activated()) 
                return false;

            setOrthoProps();

            return true;
        }
        public override bool DeActivated()
        {
            if (!base.DeActivated())
                return false;

            RestoreOrthoProps();

            return true;
        }
        protected override void End()
        {
            base.End();
            // If DeActivated already restored the settings, the OrthoPropsSet flag makes this call
            // do nothing.
            RestoreOrthoProps();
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
                return mCurve;
            }
        }
        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }
        protected override bool IsEntityInUserCS
        {
            get { return false; }
        }
        public override Object Value
        {
            get
            {
                if (IsParsed)
                {
                    return mUserValue;
                }
                else
                {
                    return mThickness;
                }
            }
        }
        protected override void OnMyPositionChanged(gPoint newPosition)
        {
            // The world position is converted to user coordinates first, so a cursor at user z = 5
            // gives a thickness of 5.
            gPoint pSelPoint = Layout.World2UserMatrix.Transform(newPosition);

            if (mCurve is vdPolyhatch)
                ((vdPolyhatch)mCurve).Thickness = mThickness = pSelPoint.z;
            else
                ((vdCurve)mCurve).Thickness = mThickness = pSelPoint.z;
        }
    }
}
