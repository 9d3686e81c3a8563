/*
 * Holds two dimension-placing actions. ActionDimensionFixedPosition builds one dimension whose
 * first definition point and line position are fixed when it is created, and lets its second
 * definition point follow the cursor until the action finishes; typing undo or u drops it.
 * ActionDimensionContinuous builds a preview dimension from two given points with undo recording
 * off and draws it in screen mode. The last dimension's second point follows the cursor, a right
 * click finishes and Escape cancels, and its value is the two starting points.
 */
using System;
using MiviTro.Actions;
using MiviTro.Professional.Actions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;


namespace MiviTro.Professional.CommandActions
{
	internal class ActionDimensionFixedPosition  : ActionEntity
    {
        #region Private Variables
        private vdDimension dim;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ActionDimensionFixedPosition(MiviTro.Professional.vdPrimaries.vdLayout layout, VdConstDimType type, MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint Position, double rotation)
			: base(p1, layout)
        {
            // The dimension is tied to the layout's document and takes its defaults before the
            // given type, points and rotation override them.
            dim = new vdDimension();
            dim.SetUnRegisterDocument(layout.Document);
            dim.setDocumentDefaults();

			dim.dimType = type;
			dim.DefPoint1 = p1;
			// The second point starts at the cursor's current world position, in a new gPoint, and
			// is moved by OnMyPositionChanged afterwards.
			dim.DefPoint2 = new MiviTro.Geometry.gPoint(layout.CurrentCursorPosInWCS());
			dim.LinePosition = Position;
			dim.Rotation = rotation;
            FixPointLocation = FixPointLocationEnum.FullScreen;

		}
        #endregion

        #region Overrides
        public override bool HideRubberLine
        {
            get { return false; }
        }
        public override vdFigure Entity
        {
            get
            {
                return dim;
            }
        }
        protected override void OnMyPositionChanged(MiviTro.Geometry.gPoint newPosition)
        {
			// Only DefPoint2 follows the cursor, so the measured span changes while the line
			// position and rotation stay as given.
			dim.DefPoint2 = newPosition;
        }
        public override bool needUpdate
        {
            get
            {
                // Always true, so the preview is redrawn on every update.
                return true;
            }
        }
		public override bool Parse(string value, MiviTro.Geometry.Matrix user2world, MiviTro.Geometry.LUnits lunits, MiviTro.Geometry.AUnits aunits)
		{
			object val;
			bool OK = ParseAcceptedValues(value, out val);
            if (val is string)
            {
				// The check reads the raw value lowercased, not val, so "UNDO" and "U" also match.
				string s = value.ToLower();
                //undo
                if (s == "undo" || s == "u")
                {
                    // With dim cleared, Entity returns null, so the finished action yields no
                    // dimension.
                    dim = null;
                    FinishAction(this);
                    return true;
                }
            }
			// Anything that is not undo, including undo when val is not a string, goes to the base
			// parser.
			return base.Parse(value, user2world, lunits, aunits);
		}

		public override void MouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.MouseDown(e);
		}
        #endregion
    }

	/// <summary>
	/// Shows a preview dimension between two given points while waiting for a right click or
	/// Escape.
	/// </summary>
	internal class ActionDimensionContinuous :BaseAction
	{
		private vdLayout mLayout=null;
		
		double mDimRotation;
		VdConstDimType mDimType;
		MiviTro.Geometry.gPoint mPos = new MiviTro.Geometry.gPoint();
        MiviTro.Geometry.gPoints mReturnPoints = new MiviTro.Geometry.gPoints();
		/// <summary>
		/// Every item added here is a vdDimension, which DrawItems and OnPositionChanged rely on.
		/// </summary>
		vdEntities mEntities = new vdEntities(); //Holds the current rubber band entities

		public ActionDimensionContinuous(vdLayout layout, MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint p2, MiviTro.Geometry.gPoint pos, double Rotation, VdConstDimType DimType)
		{
			mLayout = layout;
			mPos.CopyFrom(pos);
			mReturnPoints.Add(p1);
			mReturnPoints.Add(p2);
			mDimRotation = Rotation;
			mDimType = DimType;
			// The constructor adds the first dimension, so mEntities is never empty when
			// OnPositionChanged reads Last.
			AddDim(p1, p2, pos);
		}

		private void AddDim(MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint p2, MiviTro.Geometry.gPoint pos)
		{
            vdDimension dim = new vdDimension();
            vdDocument doc = mLayout.Document;
            dim.SetUnRegisterDocument(doc);
            // Undo recording is turned off while the preview dimension is set up, so the preview
            // leaves no undo entries; the previous state is popped once the setup is done.
            doc.UndoHistory.PushEnable(false);
            dim.InitializeProperties();
            dim.setDocumentDefaults();
			dim.dimType = mDimType;
			dim.DefPoint1 = p1;
			dim.DefPoint2 = p2;
			dim.LinePosition = pos;
			dim.Rotation = mDimRotation;
			mEntities.AddItem(dim);
			doc.UndoHistory.PopEnable();
		}

		protected void DrawItems(MiviTro.Render.vdRender render)
		{
			// The foreach casts each item to vdDimension, so any other entity type in mEntities
			// would throw.
			foreach (vdDimension line in mEntities)
			{
				line.Draw(render);
			}
		}

		protected void DrawSelection(ActionWrapperRender render)
		{
			// The render is started and ended here only if it was not already started, so a
			// caller's open drawing is left open.
			bool started = render.Started;
			bool OnScreenModeSaved = render.SetScreenMode(true);
			if (!started)
				render.StartDraw(true);
			if (render.Started)
			{
				mLayout.Document.PushFreezeActionsTrue();
				// Frozen layers and frozen actions are pushed before drawing and popped in reverse
				// order after it.
				mLayout.Document.PushLayoutFrozenLayers(mLayout.ActiveViewPort);
				DrawItems(render);
				mLayout.Document.PopLayoutFrozenLayers();
				mLayout.Document.PopFreezeActions();

				if (!started)
					render.EndDraw();
			}
			// The screen mode saved at the start is restored whether or not drawing ran.
			render.SetScreenMode(OnScreenModeSaved);
		}

		protected override void OnPositionChanged(MiviTro.Geometry.gPoint newPosition)
		{
			vdDimension dim = mEntities.Last as vdDimension;
			// The last dimension's second point follows the cursor; the first point and line
			// position stay fixed.
			dim.DefPoint2 = newPosition;
		}

		public override void ScreenPaint(ActionWrapperRender render)
		{
			if (!IsStarted)
				return;
			base.ScreenPaint(render);
			DrawSelection(render);
		}

		public override void MouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			if (!IsStarted)
				return;

			// If the action is hidden it is shown first, and the click is ignored if it still is
			// not visible.
			if (!m_Visible)
				Show();
			if (!m_Visible)
				return;

			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				// A right click finishes the action, which keeps the two starting points as its
				// value.
				FinishAction(this);
				return;
			}
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;
			DrawSelection(Render);
		}

		public override bool UserWaiting
		{
			get
			{
				return true;
			}
		}

		public override bool Parse(string value, MiviTro.Geometry.Matrix user2world, MiviTro.Geometry.LUnits lunits, MiviTro.Geometry.AUnits aunits)
		{
			// Typed input is never accepted.
			return false;
		}

		public override object Value
		{
			get
			{
                // A new collection is returned with the two points from the constructor, so
                // callers cannot change mReturnPoints through it.
                MiviTro.Geometry.gPoints a = new MiviTro.Geometry.gPoints();
				a.AddRange(mReturnPoints);
				return a;
			}
		}

		public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.KeyDown(e);
			// Key value 27 is Escape, which cancels instead of finishing.
			if (e.KeyValue == 27)
			{
				CancelAction(this);
			}
		}

		public override bool ShowOnPaint
		{
			get
			{
				return true;
			}
		}


		public override bool ContainsScreenPaints
		{
			get
			{
				// True once the constructor has added its dimension.
				return mEntities != null && mEntities.Count > 0;
			}
		}

		public override void Start()
		{
			base.Start();
			// The preview is drawn as soon as the action starts, without waiting for a mouse move.
			DrawSelection(Render);
		}

		protected override void End()
		{
            base.End();
			// Refreshing the control after the base End clears the screen-mode preview.
			mLayout.RefreshGraphicsControl(Render.control);
   
		}

	}

}
