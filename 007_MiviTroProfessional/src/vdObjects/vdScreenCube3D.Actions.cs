using System;
using System.Collections.Generic;
using System.Drawing;
using MiviTro.Serialize ;
using MiviTro .Geometry ;
using MiviTro .DrawElements ;
using MiviTro .Actions ;
using MiviTro .Generics ;
using MiviTro .Render ;
using MiviTro .Professional .vdFigures ;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.ActionUtility;
using System.Windows.Forms;

namespace MiviTro.Professional.vdObjects
{
	// The actions the view cube starts when it is dragged (pan, rotation), kept apart from the cube itself.
	partial class vdScreenCube3D
	{
		internal override BaseAction SetLayoutAction(vdLayout layout,BaseAction activeAction,vdLayout.MessageType msgType, System.EventArgs args)
		{
			int pressedButton = 0;
			if (args is MouseEventArgs)
				pressedButton = ((MouseEventArgs)args).Button.GetHashCode () + BaseAction.PressedKeyCode.GetHashCode ();
			if (this.IsActionValid() == false || (activeAction.Render != null && ((vdRender)activeAction.Render).IsLock == true))
			{
				DeActivated();
				return activeAction;
			}
			if ((activeAction.ValueTypeProp & BaseAction.ValueTypeFlag.DisableAllAction) == BaseAction.ValueTypeFlag.DisableAllAction)
			{
				DeActivated();
				return activeAction;
			}
			// A drag with the pan button hands control to a pan action, fed the same event so it
			// starts at the current point.
			if (msgType == vdLayout.MessageType.MouseMove && pressedButton == this.Document .PanMouseButton.GetHashCode() )
			{
				DeActivated();
				Point pt= new Point (((MouseEventArgs)args).X,((MouseEventArgs)args).Y);
				ActionPan act = new ActionPan(pt,layout );
				layout.ActionAdd(act);
				if (act.IsStarted)
					act.MouseDown((MouseEventArgs)args);
				return act;
			}
			if (msgType == vdLayout.MessageType.MouseMove && ((MouseEventArgs) args).Button  == MouseButtons.Left)
			{

				Point scPoint= new Point (((MouseEventArgs)args).X,((MouseEventArgs)args).Y);
				// A left drag rotates in cube mode when the cube is shown, or in compass mode when
				// the cursor is over the compass. Otherwise the method falls through and this
				// block stays the action.
				ActionUserDynamicRot.RotationTypeFlag type = ActionUserDynamicRot.RotationTypeFlag.Default ;
				if (this.Cube .visibility == vdFigure.VisibilityEnum.Visible)
					type = ActionUserDynamicRot.RotationTypeFlag.cube ;
				RenderSelect.RenterSelectObjectArray entities = this.HitTestEx2(this.Document, scPoint);
				if (entities != null)
				{
					vdFigure outer = entities[0].Outer() as vdFigure;
					if (outer as compass != null)
						type = ActionUserDynamicRot.RotationTypeFlag.compass ;
				}
				if (type != ActionUserDynamicRot.RotationTypeFlag.Default )
				{
				DeActivated();
				ActionDynamicRotScreenCube act = new ActionDynamicRotScreenCube(scPoint,layout,type );
				layout.ActionAdd(act);
				if (act.IsStarted)
					act.MouseDown((MouseEventArgs)args);
				return act;
				}
			}
			activeAction.DeActivated ();
			return this;
			}
	}
}
