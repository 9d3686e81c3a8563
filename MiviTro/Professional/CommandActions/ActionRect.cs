/*
 * Drives interactive drawing of a rectangle from a fixed corner. The rectangle's insertion point
 * is the reference point, and each cursor move sets width, height and rotation from the cursor
 * taken in the render's snap-angle frame. An optional pen style is locked only while the rectangle
 * draws, and Value reports the result as a vector.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Actions;

namespace MiviTro.Professional.CommandActions
{
	[Guid("4AB643E8-6540-4095-8DC2-A90D68279AA1")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[ComVisible(true)]
	public class ActionRect : ActionEntity
	{
		private vdGdiPenStyle mpenstyle = null;
		private vdRect rect;

		public ActionRect(gPoint reference, vdLayout layout) : this(reference, layout ,null)
		{
		}
	    public ActionRect(gPoint reference, vdLayout layout, vdGdiPenStyle penstyle) : base(reference, layout)
		{
			// Marks the reference point as the rectangle's first corner, the one that stays fixed.
			base.FixPointLocation = FixPointLocationEnum.CornerValue0 ;
			this.rect = new vdRect();
			// The rectangle is tied to the document for defaults but not registered in it, so it
			// serves as a preview only.
			this.rect.SetUnRegisterDocument(layout.Document);
			this.rect.setDocumentDefaults();
			this.rect.InsertionPoint = reference;
			this.rect.Width = 0.0;
			this.rect.Height = 0.0;
			this.mpenstyle = penstyle;
		}
		protected override vdRender.DrawStatus DrawEntity(vdRender vportRender = null)
		{
            if (mpenstyle!=null)
                this.Render.LockPenStyle = mpenstyle;
			vdRender.DrawStatus ss=base.DrawEntity(vportRender);
            if (mpenstyle!=null)
                this.Render.LockPenStyle = null;
			return ss;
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
				return this.rect;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Matrix m = new Matrix();
			m.TranslateMatrix(-rect.InsertionPoint.x, -rect.InsertionPoint.y, -rect.InsertionPoint.z);
			m.RotateZMatrix(-Render.SnapAngle);
			// Cursor in the rectangle's local frame: with insertion (1,1), snap angle 0 and cursor
			// (4,3), x = 3 and y = 2. Values can be negative when the cursor is left of or below
			// the corner.
			gPoint point = m.Transform(newPosition);
			rect.Rotation = Render.SnapAngle;
			rect.Width = point.x;
			rect.Height = point.y;
		}
		public override bool needUpdate
		{
			get
			{
				return true;
			}
		}
		public override object Value
		{
			get
			{
				object obj = base.Value;
				if (obj is MiviTro.Geometry.gPoint)
				{
					// Packs rotation, width and height into the three vector components rather
					// than a direction.
					return new Vector(rect.Rotation , rect.Width , rect.Height ) ;
				}
				return obj;
			}
		}
	}
}
