using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using System.Windows.Forms;


namespace MiviTro.Professional.Actions
{
    /// <summary>
    /// Drag of the selected grips of one figure: previews the moved shape while the mouse moves,
    /// then applies the move when the point is picked.
    /// </summary>
    internal class ActionMoveGrips : ActionGetRefPoint
    {
        Int32Array mIndexes;
        vdFigure mfig;
        ActionGripOn mbase;

        public ActionMoveGrips(ActionGripOn abase, vdFigure fig, Int32Array indexes)
            : base()
        {
            mfig = fig;
            mIndexes = indexes;
            mbase = abase;
            OnFinish += new ActionFinish(ActionMoveGrips_OnFinish);
            OnCancel += new ActionCancel(ActionMoveGrips_OnCancel); 
        }
        void ActionMoveGrips_OnCancel(BaseAction theAction)
        { 
            OnFinish -= new ActionFinish(ActionMoveGrips_OnFinish);
            OnCancel -= new ActionCancel(ActionMoveGrips_OnCancel);
            mbase.mLayout.RefreshGraphicsControl(Render.control);
        }

        


        /// <summary>
        /// Both handlers detach themselves so the action reacts to only one finish or cancel.
        /// </summary>
        void ActionMoveGrips_OnFinish(BaseAction theAction)
        {
            OnFinish -= new ActionFinish(ActionMoveGrips_OnFinish);
            OnCancel -= new ActionCancel(ActionMoveGrips_OnCancel);
            gPoint point = this.Value as gPoint;
            // The offset is the picked point minus the reference point, so a pick at 5,3,0 from a
            // reference at 2,1,0 moves the grips by 3,2,0.
            double x = point.x - this.ReferencePoint.x;
            double y = point.y - this.ReferencePoint.y;
            double z = point.z - this.ReferencePoint.z;
            mbase.mLayout.RefreshGraphicsControl(Render.control);

            mfig.Invalidate();

            //store an undo group for this function all new undo values are sored as a part of one undo group
            mfig.Document.UndoHistory.StoreUndoGroup(true);
            //the figure knows how to move the grip point at spesified index
            mfig.MoveGripPointsAt(mIndexes, x, y, z);

            //close the undo group so the grip move is undone as one unit
            mfig.Document.UndoHistory.StoreUndoGroup(false);

            mfig.Invalidate();
        }

        public override void ScreenPaint(ActionWrapperRender render)
        {
            if (!m_Started) return;
           base.ScreenPaint(render);

            mbase.ScreenPaint();
        }
        public override void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
            base.MouseMove(e, cursorpos, orthoPoint);
        }
        /// <summary>
        /// Returns the picked point (the object snap under the cursor, else the ortho point), so the offset
        /// applied on finish follows it, not the raw cursor; the cursor points stay as they were.
        /// </summary>
        public override object Value
        {
            get
            {
                gPoint point1 = new gPoint(MouseLocation);
                gPoint point2 = new gPoint(OrthoPoint);
                object value = base.Value;
                MouseLocation.CopyFrom(point1);
                OrthoPoint.CopyFrom(point2);
                return value;
            }
        }
        /// <summary>
        /// Overrides PureDraw() function
        /// </summary>
        /// <param name="hide">If true the action escapes from drawingmode to screenmode. Only for this operation.</param>
        protected override void PureDraw()
        {
            // Nothing is drawn before the first mouse position is known.
            if (MouseLocation == null) return;
            base.PureDraw();

            double x = OrthoPoint.x - this.ReferencePoint.x;
            double y = OrthoPoint.y - this.ReferencePoint.y;
            double z = OrthoPoint.z - this.ReferencePoint.z;

            //clone the figure and move relevant grip points to st location
            vdFigure fg = mfig.Clone(null) as vdFigure;
            fg.MoveGripPointsAt(mIndexes, x, y, z);
            
            //draw tthe figure in highlighted mode
            Render.PushHighLightFilter(vdRender.HighLightFilter.Small);
            fg.Draw(Render);
            Render.PopHighLightFilter();
          
        }
    }
}
