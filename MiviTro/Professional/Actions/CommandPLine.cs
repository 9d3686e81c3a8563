/*
 * Runs an interactive polyline command as a chain of point, number and keyword prompts, then
 * builds the resulting vdPolyline in the document. OnStateChanged handles each step by CurrentId:
 * step 1 asks for a start point, step 2 starts the vertex list, and later steps branch on
 * usertype, which records what the pending prompt returns. Each branch either edits the shared
 * Vertexes list and queues one next prompt with ActionAdd, or calls Finished on Close. An arc
 * segment is stored as a bulge on the vertex that starts it, copied from the Vertex that an arc
 * sub-action returns. Successed turns the collected UCS points into world coordinates, adds the
 * polyline to the action layout and raises the action-end event.
 */
using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;

namespace MiviTro.Professional.Actions
{
	/// <summary>
	/// OnCanceled is empty, so a canceled command adds nothing to the document through this class.
	/// </summary>
	internal class CommandPLine : ActionGroupCommand
	{
		/// <summary>
		/// Holds the object passed to Init until step 2 replaces it with a new Vertexes list;
		/// Successed accepts either a Vertexes or a gPoints here.
		/// </summary>
		private object vertexes;
		/// <summary>
		/// Set only by the Close answers; Successed then sets the polyline's close flag.
		/// </summary>
		private bool isclosed;
		/// <summary>
		/// Which kind of answer the pending prompt returns, chosen by the branch that queued it;
		/// each arc branch that appends a vertex resets it to Arc, and only the Line answer returns
		/// it to Line.
		/// </summary>
		private CommandPLine.UserGetEnum usertype;
		/// <summary>
		/// Included angle carried from the angle prompt to the end point, center or chord-direction
		/// prompts that use it; it keeps its earlier value when the angle prompt returns something
		/// other than a double.
		/// </summary>
		private double includeArcAngle;
		/// <summary>
		/// Arc radius kept from a radius prompt for the end point or chord-direction prompt that
		/// follows it.
		/// </summary>
		private double radius;

		/// <summary>
		/// Returns every field to its starting state, so a reused command starts in Line mode with
		/// no vertexes, not closed, and zero angle and radius.
		/// </summary>
		protected override void ReleaseFields()
		{
			this.vertexes = null;
			this.isclosed = false;
			this.usertype = CommandPLine.UserGetEnum.Line;
			this.includeArcAngle = 0.0;
			this.radius = 0.0;
		}

		protected override string CommandName()
		{
			return "CmdPolyLine";
		}

		/// <summary>
		/// Only the first parameter is read; the step 1 check in OnStateChanged decides whether it
		/// is kept as the vertex list or replaced by the user's points.
		/// </summary>
		protected override void Init(object[] parameters)
		{
			this.vertexes = parameters[0];
		}

		/// <summary>
		/// From step 3 on, after the start point has been taken, this always reports the action as
		/// not canceled; the first two steps use the base class rule.
		/// </summary>
		protected override bool IsActionCanceled(BaseAction theAction)
		{
			if (this.CurrentId >= 3U)
			{
				return false;
			}
			return base.IsActionCanceled(theAction);
		}

		protected override void OnCanceled()
		{
		}

		/// <summary>
		/// Builds the entity from whichever list type vertexes holds; on the interactive path it is
		/// the Vertexes list filled in OnStateChanged.
		/// </summary>
		protected override void Successed()
		{
			vdPolyline vdPolyline;
			if (this.vertexes is Vertexes)
			{
				vdPolyline = new vdPolyline(this.Document, this.vertexes as Vertexes);
			}
			else
			{
				vdPolyline = new vdPolyline(this.Document, this.vertexes as gPoints);
			}
			// Every prompt passes ValuePointCoordinateSystem.UCS, so the points are in UCS and the
			// polyline is moved to world coordinates before it is added.
			vdPolyline.Transformby(this.Document.User2WorldMatrix);
			if (this.isclosed)
			{
				// Only reached after a Close answer; otherwise the flag keeps whatever the
				// vdPolyline constructor set.
				vdPolyline.Flag = MiviTro.Professional.Constants.VdConstPlineFlag.PlFlagCLOSE;
			}
			// The entity is added to the action layout, then drawn, and only then are listeners
			// told that the command named by CommandName has ended.
			this.Document.ActionLayout.Entities.AddItem(vdPolyline);
			this.Document.ActionDrawFigure(vdPolyline);
			this.Document.RaiseActionEnd(this.CommandName());
		}

		/// <summary>
		/// CurrentId selects the step: 1 starts, 2 receives the start point, and every later step
		/// is routed by usertype. Each branch that continues queues exactly one new action with
		/// ActionAdd and returns.
		/// </summary>
		protected override void OnStateChanged(BaseAction theAction)
		{
			if (this.CurrentId == 1U)
			{
				// When Init was given a value that IsObjectUser does not accept, no prompt is
				// shown and Finished is called at once, leaving that value as the vertex list.
				if (!ActionGroupCommand.IsObjectUser(this.vertexes))
				{
					this.Finished(theAction);
					return;
				}
				// Asks for the start point as a plain point, without object snap; its answer
				// arrives at step 2.
				this.ActionAdd(new ActionGetPoint(), BaseAction.valueType.usePoints, null, ValuePointCoordinateSystem.UCS, "Specify Start Point:", null, null, null);
				return;
			}
			else
			{
				if (this.CurrentId == 2U)
				{
					// The Init value is dropped here and a fresh list starts with the picked
					// point; since Undo keeps at least one vertex, this start point is never
					// removed.
					this.vertexes = new Vertexes();
					((Vertexes)this.vertexes).Add(theAction.Value as gPoint);
					// ActionPolyLine gets the last vertex as its base point and the live list, and
					// the same point is the prompt's reference; each keyword entry gives the word
					// compared against theAction.Value, followed by its short forms.
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Next Point or [Arc,Close,Undo]:", new string[]
					{
						"Arc;A;a",
						"Close;C;c",
						"Undo;U;u"
					}, null, null);
					return;
				}
				// Every case reads theAction.Value according to usertype, so each state must match
				// what the action queued for it returns: a point, a double, a keyword or a Vertex
				// carrying a bulge.
				switch (this.usertype)
				{
				case CommandPLine.UserGetEnum.Line:
					// Close finishes at once without adding another vertex; isclosed makes
					// Successed set the close flag.
					if (theAction.Value.Equals("Close"))
					{
						this.isclosed = true;
						this.Finished(theAction);
						return;
					}
					if (theAction.Value.Equals("Undo"))
					{
						// Undo drops the newest vertex but never the start point: [P0,P1,P2]
						// becomes [P0,P1], [P0] stays unchanged, and the prompt restarts from the
						// new last vertex.
						if (((Vertexes)this.vertexes).Count > 1)
						{
							((Vertexes)this.vertexes).RemoveAt(((Vertexes)this.vertexes).Count - 1);
						}
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Next Point or [Arc,Close,Undo]:", new string[]
						{
							"Arc;A;a",
							"Close;C;c",
							"Undo;U;u"
						}, null, null);
						return;
					}
					// Switches to arc mode without adding a vertex; this arc keyword list is the
					// one every arc branch shows again after an arc is appended.
					if (theAction.Value.Equals("Arc"))
					{
						this.usertype = CommandPLine.UserGetEnum.Arc;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
						{
							"Angle;A;a",
							"CEnter;CE;ce",
							"Close;C;c",
							"Line;L;l",
							"Radius;R;r",
							"Tangetial;T;t",
							"Undo;U;u"
						}, null, null);
						return;
					}
					// Any other answer, such as a value that is neither a point nor a known
					// keyword, adds nothing and only repeats the line prompt.
					if (theAction.Value is gPoint)
					{
						// the segment to the new point is a line, also after an arc
						((Vertexes)this.vertexes).Last().Bulge = 0.0;
						((Vertexes)this.vertexes).Add((gPoint)theAction.Value);
					}
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Next Point or [Arc,Close,Undo]:", new string[]
					{
						"Arc;A;a",
						"Close;C;c",
						"Undo;U;u"
					}, null, null);
					return;
				case CommandPLine.UserGetEnum.Arc:
					if (theAction.Value.Equals("Close"))
					{
						this.isclosed = true;
						this.Finished(theAction);
						return;
					}
					// In arc mode Undo also clears the bulge of the vertex left last, because that
					// vertex carried the arc leading to the removed one; the mode stays Arc.
					if (theAction.Value.Equals("Undo"))
					{
						if (((Vertexes)this.vertexes).Count > 1)
						{
							((Vertexes)this.vertexes).RemoveAt(((Vertexes)this.vertexes).Count - 1);
						}
						((Vertexes)this.vertexes).Last().Bulge = 0.0;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
						{
							"Angle;A;a",
							"CEnter;CE;ce",
							"Close;C;c",
							"Line;L;l",
							"Radius;R;r",
							"Tangetial;T;t",
							"Undo;U;u"
						}, null, null);
						return;
					}
					// Returning to line mode clears the last bulge so no arc stays pending on the
					// vertex the next line starts from.
					if (theAction.Value.Equals("Line"))
					{
						this.usertype = CommandPLine.UserGetEnum.Line;
						((Vertexes)this.vertexes).Last().Bulge = 0.0;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Next Point or [Arc,Close,Undo]:", new string[]
						{
							"Arc;A;a",
							"Close;C;c",
							"Undo;U;u"
						}, null, null);
						return;
					}
					// The next answer is the center point, handled in the ArcCenter case.
					if (theAction.Value.Equals("CEnter"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcCenter;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify center point of arc:", null, null, null);
						return;
					}
					// Asks for a double, not a point; the ArcAngle case stores it in
					// includeArcAngle.
					if (theAction.Value.Equals("Angle"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcAngle;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useDouble, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Included Angle of Arc:", null, null, null);
						return;
					}
					// Accepts either a picked point or a typed number; the ArcRadius case turns
					// either into a distance.
					if (theAction.Value.Equals("Radius"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcRadius;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPointsOrDouble, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify radius of arc: ", null, null, null);
						return;
					}
					// The string compared here must stay spelled exactly like the first field of
					// the "Tangetial;T;t" entry in the arc keyword lists, or this branch is never
					// reached.
					if (theAction.Value.Equals("Tangetial"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcTangential;
						this.ActionAdd(new ActionPolyLineEndArcPtTangetial((Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPointsOrDouble, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify End Point of Arc:", null, null, null);
						return;
					}
					// Any other value is taken as the arc's second point; if it is not a gPoint,
					// the as-cast passes null to ActionPolyLineSecondArcPt.
					this.usertype = CommandPLine.UserGetEnum.ArcSecondPoint;
					this.ActionAdd(new ActionPolyLineSecondArcPt(((Vertexes)this.vertexes).Last().AsgPoint(), theAction.Value as gPoint, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify End Point of Arc:", null, null, null);
					return;
				// The answer is the arc center, passed with the last vertex to
				// ActionPolyLineEndArcPtCenter for the end point prompt.
				case CommandPLine.UserGetEnum.ArcCenter:
					this.usertype = CommandPLine.UserGetEnum.ArcCenterEndPoint;
					this.ActionAdd(new ActionPolyLineEndArcPtCenter(((Vertexes)this.vertexes).Last().AsgPoint(), theAction.Value as gPoint, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify End Point of Arc:", null, null, null);
					return;
				case CommandPLine.UserGetEnum.ArcAngle:
					// A non-double answer leaves includeArcAngle at its earlier value, which is
					// 0.0 right after ReleaseFields.
					if (theAction.Value is double)
					{
						this.includeArcAngle = (double)theAction.Value;
					}
					this.usertype = CommandPLine.UserGetEnum.ArcAngleEndPoint;
					this.ActionAdd(new ActionPolyLineEndArcPtAngle(((Vertexes)this.vertexes).Last().AsgPoint(), this.includeArcAngle, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify End Point of Arc or [CEnter,Radius]:", new string[]
					{
						"CEnter;CE;ce",
						"Radius;R;r"
					}, null, null);
					return;
				case CommandPLine.UserGetEnum.ArcAngleEndPoint:
					// Besides an end point, the user may switch to giving a center or a radius
					// while keeping the angle already entered.
					if (theAction.Value.Equals("CEnter"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcAngleCenter;
						this.ActionAdd(new ActionPolyLineEndArcPtAngle_Center(((Vertexes)this.vertexes).Last().AsgPoint(), this.includeArcAngle, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify center point of arc:", null, null, null);
						return;
					}
					if (theAction.Value.Equals("Radius"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcAngleRadius;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPointsOrDouble, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify radius of arc:", null, null, null);
						return;
					}
					// This and the other end-point cases share one pattern: the returned Vertex's
					// bulge goes onto the current last vertex, which starts the arc, and a copy of
					// the Vertex is appended as the arc's end. For example, [P0] with an end
					// Vertex E of bulge b becomes [P0 with bulge b, copy of E].
					Vertex vertex = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex));
					// After an arc is appended the command stays in arc mode and shows the arc
					// prompt again from the new end point.
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				case CommandPLine.UserGetEnum.ArcAngleRadius:
					// A picked point gives the radius as its distance from the last vertex.
					this.radius = (theAction.Value is gPoint) ? ((Vertexes)this.vertexes).Last().AsgPoint().Distance3D((gPoint)theAction.Value) : (double)theAction.Value;
					// With angle and radius both fixed, only the chord direction is left to ask
					// for.
					this.usertype = CommandPLine.UserGetEnum.ArcAngleRadiusChordDir;
					this.ActionAdd(new ActionPolyLineEndArcPtAngle_Radius_Direction(((Vertexes)this.vertexes).Last().AsgPoint(), this.includeArcAngle, this.radius, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify direction of chord for arc:", null, null, null);
					return;
				case CommandPLine.UserGetEnum.ArcRadius:
					// A picked point gives the radius as its distance from the last vertex.
					this.radius = (theAction.Value is gPoint) ? ((Vertexes)this.vertexes).Last().AsgPoint().Distance3D((gPoint)theAction.Value) : (double)theAction.Value;
					// For example, last vertex (0,0,0) and a picked (3,4,0) give radius 5.0; the
					// next prompt takes an end point or the Angle keyword.
					this.usertype = CommandPLine.UserGetEnum.ArcRadiusEnd_or_Angle;
					this.ActionAdd(new ActionPolyLineEndArcPtRadius(((Vertexes)this.vertexes).Last().AsgPoint(), this.radius, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify endpoint of arc or [Angle]:", new string[]
					{
						"Angle;A;a"
					}, null, null);
					return;
				case CommandPLine.UserGetEnum.ArcRadiusEnd_or_Angle:
					// Angle leads to the same chord-direction step as the angle-then-radius path,
					// with the two values entered in the other order.
					if (theAction.Value.Equals("Angle"))
					{
						this.usertype = CommandPLine.UserGetEnum.ArcRadiusAngle;
						this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useDouble, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Included Angle of Arc:", null, null, null);
						return;
					}
					Vertex vertex2 = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex2.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex2));
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				case CommandPLine.UserGetEnum.ArcRadiusAngle:
					// Unlike the ArcAngle case, the value is cast without a type check, so this
					// step relies on the double-only prompt queued for it.
					this.includeArcAngle = (double)theAction.Value;
					this.usertype = CommandPLine.UserGetEnum.ArcAngleRadiusChordDir;
					this.ActionAdd(new ActionPolyLineEndArcPtAngle_Radius_Direction(((Vertexes)this.vertexes).Last().AsgPoint(), this.includeArcAngle, this.radius, (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify direction of chord for arc:", null, null, null);
					return;
				// Reached after Angle then CEnter; the returned Vertex is appended as in the
				// ArcAngleEndPoint case.
				case CommandPLine.UserGetEnum.ArcAngleCenter:
				{
					Vertex vertex3 = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex3.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex3));
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				}
				// Last step of both the angle-then-radius and the radius-then-angle paths.
				case CommandPLine.UserGetEnum.ArcAngleRadiusChordDir:
				{
					Vertex vertex4 = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex4.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex4));
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				}
				// Result of the tangential end point prompt, appended like every other arc end.
				case CommandPLine.UserGetEnum.ArcTangential:
				{
					Vertex vertex5 = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex5.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex5));
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				}
				// Result of the second-point path, whose action was given the start vertex and the
				// picked second point.
				case CommandPLine.UserGetEnum.ArcSecondPoint:
				{
					Vertex vertex6 = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex6.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex6));
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				}
				// Result of the center path once the end point is chosen.
				case CommandPLine.UserGetEnum.ArcCenterEndPoint:
				{
					Vertex vertex7 = theAction.Value as Vertex;
					((Vertexes)this.vertexes).Last().Bulge = vertex7.Bulge;
					((Vertexes)this.vertexes).Add(new Vertex(vertex7));
					this.usertype = CommandPLine.UserGetEnum.Arc;
					this.ActionAdd(new ActionPolyLine(((Vertexes)this.vertexes).Last().AsgPoint(), (Vertexes)this.vertexes, this.Document.ActiveLayOut), BaseAction.valueType.useOsnapPoints, ((Vertexes)this.vertexes).Last().AsgPoint(), ValuePointCoordinateSystem.UCS, "Specify Second Point of Arc or [Angle,CEnter,Close,Line,Radius,Tangential,Second pt,Undo]:", new string[]
					{
						"Angle;A;a",
						"CEnter;CE;ce",
						"Close;C;c",
						"Line;L;l",
						"Radius;R;r",
						"Tangetial;T;t",
						"Undo;U;u"
					}, null, null);
					return;
				}
				// Every member of UserGetEnum has a case above, so this is only reached for a
				// value outside the enum, and it queues no action.
				default:
					return;
				}
			}
		}

		/// <summary>
		/// Names the answer the pending prompt will return; the arc states form paths such as
		/// ArcAngle, then ArcAngleEndPoint, then ArcAngleRadius, then ArcAngleRadiusChordDir, each
		/// ending back at Arc when a Vertex is appended.
		/// </summary>
		private enum UserGetEnum
		{
			Line,
			Arc,
			ArcAngle,
			ArcAngleCenter,
			ArcAngleRadius,
			ArcAngleRadiusChordDir,
			ArcAngleEndPoint,
			ArcCenter,
			ArcCenterEndPoint,
			ArcRadius,
			ArcRadiusAngle,
			ArcRadiusEnd_or_Angle,
			ArcTangential,
			ArcSecondPoint
		}
	}
}
