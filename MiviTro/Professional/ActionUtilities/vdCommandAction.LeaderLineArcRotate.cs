using System;
using System.Collections.Generic;
using System.Linq;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Actions;
using System.Windows.Forms;
using System.Drawing;
using MiviTro.Professional.CommandActions;
using MiviTro.Generics;
using MiviTro.Render;
namespace MiviTro.Professional.ActionUtilities
{
	/// <summary>
	/// This class implements the vdCommandAction custom command. You can use this 
	/// class for implementing your custom commands for each Command method (CmdLine,
	/// CmdCircle etc.) will execute a MiviTro command, as a result you can use 
	/// this class for programming the functionality of the MiviTro application.
	///
	/// Helpfull methods : Document.ActionAdd(), document.ActionUtility methods, 
	/// document.Model.CloneSelectionSet() etc.
	///</summary>
	public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
	{
		/// <summary>
		/// Assigning this function to an actionMacro button will enable the user to draw 
		/// a leader and then type the lines of its text until the user ends the command.
		/// </summary>
		/// <exclude />
		public bool CmdLeader(object ParamVertexlist, object Text)
		{
			//Raise Document.OnActionStart event this event occurs when a new action is going
			//to execute your inspectors and observers should check this event.
			if (Document != null)
				if (Document.RaiseActionStart("CmdLeader"))
					return false;
#region draw_leader
			// The leader vertices are collected here, starting with the picked start point.
			MiviTro.Geometry.Vertexes vertexList = new MiviTro.Geometry.Vertexes(3);

			if (IsObjectUser(ParamVertexlist))
			{
				Document.Prompt("Specify Start Point:");
				object pnt = Document.ActionUtility.getUserPoint();
				Document.Prompt(null);
				MiviTro.Geometry.gPoint pnt1 = pnt as MiviTro.Geometry.gPoint;

				if (pnt1 == null)
				{
					Document.RaiseActionError("CmdLeader");//Raise OnActionError event on error
					return false;
				}
				vertexList.Add(pnt1);
				MiviTro.Geometry.gPoint pnt_ = null;
				MiviTro.Actions.StatusCode code = default(MiviTro.Actions.StatusCode);
				while (true)
				{
					Document.Prompt("Specify Next Point:");
					MiviTro.Professional.vdFigures.ActionLeader ptx = new MiviTro.Professional.vdFigures.ActionLeader(MiviTro.Professional.vdFigures.vdLeader.DimLeaderType.Line_with_Arrow, vertexList, Document.ActiveLayOut);
					// Accepting an empty string lets the user end the leader with Enter. The Value
					// is then not a point, so the loop below breaks.
					ptx.SetAcceptedStringValues(new string[] { "" }, null);
					Document.ActionAdd(ptx);
					code = Document.ActionWaitToFinish(ptx, true);
					Document.Prompt(null);

					pnt_ = ptx.Value as MiviTro.Geometry.gPoint;
					// The loop ends on any status other than FINISHED, or when the value is not a
					// point. This is the only way out of the loop.
					if (code != MiviTro.Actions.StatusCode.FINISHED || pnt_ == null) break;
					MiviTro.Geometry.Vertex vertex = new MiviTro.Geometry.Vertex(pnt_);

					// Each finished pick overwrites the last entry of the list rather than
					// appending to it.
					vertexList[vertexList.Count - 1] = vertex;
				}
				// The last entry is dropped after the final, unfinished pick. A leader needs at
				// least two vertices, so fewer than two raises an error.
				vertexList.RemoveAt(vertexList.Count - 1);
				if (vertexList.Count < 2)
				{
					Document.RaiseActionError("CmdLeader");//Raise OnActionError event on error
					return false;
				}
			}
			else
			{
				// With no user input, the caller must pass a ready Vertexes list. Any other type
				// is an error.
				if (ParamVertexlist is MiviTro.Geometry.Vertexes)
					vertexList = (MiviTro.Geometry.Vertexes)ParamVertexlist;
				else
				{
					Document.RaiseActionError("CmdLeader");//Raise OnActionError event on error
					return false;
				}
			}
			vdLeader leader = new vdLeader();
			// Undo is disabled while the leader is set up, so its property changes are not
			// recorded one by one. The add is recorded inside the undo group that opens below.
			Document.UndoHistory.PushEnable(false);//disables the undo.
			leader.SetUnRegisterDocument(Document);
			leader.InitializeProperties();
			leader.setDocumentDefaults();
			leader.VertexList = vertexList;
			leader.Update();
			// The vertices are taken in user coordinates and moved into world coordinates. The
			// text direction is transformed the same way so the two stay consistent.
			leader.Transformby(Document.User2WorldMatrix);
			Document.User2WorldMatrix.TransformVector(leader.HorizontalDirection);
			Document.UndoHistory.PopEnable();
			// This opens the undo group that the closing StoreUndoGroup(false) after the text is
			// added ends. The leader and its text then undo as one step.
			Document.UndoHistory.StoreUndoGroup(true, "AddLeader");
			Document.ActionLayout.Entities.AddItem(leader);
			Document.ActionDrawFigure(leader);
			string txt = "";
			if (IsObjectUser(Text))
			{
				Document.Prompt("Leader's First Line:");
				txt = Document.ActionUtility.getUserString();
				Document.Prompt(null);
				// An empty first line ends the command successfully, leaving a leader without
				// text.
				if (txt == null || txt == "")
				{
					Document.UndoHistory.StoreUndoGroup(false, "AddLeader");
					Document.RaiseActionEnd("CmdLeader");//Raise OnActionEnd event on success
					return true;
				}
				if (txt != "")
				{
					// The text is never emptied inside this loop, so it only stops when
					// getUserString returns null.
					do
					{
						Document.Prompt("Leader's Next Line:");
						string txt1 = Document.ActionUtility.getUserString();
						Document.Prompt(null);
						if (txt1 == null) break;
						// \N separates lines inside the multi-line text string. For example, "A",
						// "B" gives "A\NB".
						txt += "\\N" + txt1;
					} while (txt != "");
				}
			}
			else if (Text is string)
				txt = (string)Text;
			else
			{
				Document.RaiseActionError("CmdLeader");//Raise OnActionError event on error
				return false;
			}
			// A string passed by the caller may also be empty. In that case the leader is kept and
			// no text is created.
			if (txt == null || txt == "")
			{
				Document.UndoHistory.StoreUndoGroup(false, "AddLeader");
				Document.RaiseActionEnd("CmdLeader");//Raise OnActionEnd event on success
				return true;
			}
			vdMText mt = new vdMText();
			// Undo is off again while the text is configured and attached to the leader.
			Document.UndoHistory.PushEnable(false);//disables the undo.
			mt.SetUnRegisterDocument(Document);
			mt.setDocumentDefaults();
			mt.MatchProperties(leader, Document);
			mt.ExtrusionVector = leader.ExtrusionVector;
			mt.TextString = txt;
			// The text height follows the leader style.
			mt.Height = leader.Style.TextHeight;
			// The box width is read from the bounding box after the string and height are set, so
			// it fits the text as typed.
			mt.BoxWidth = mt.BoundingBox.Width;
			mt.VerJustify = VdConstVerJust.VdTextVerBottom;
			mt.HorJustify = VdConstHorJust.VdTextHorLeft;
			// Text rotation follows the Z angle of the user coordinate system, so the text reads
			// along the current UCS X axis.
			mt.Rotation = Document.User2WorldMatrix.Properties.Zangle;
			// The last vertex is moved into the leader's ECS, offset 0.2 along the text rotation,
			// and moved back. For example, with rotation 0, an ECS end point (10,5) puts the text
			// at (10.2,5).
			MiviTro.Geometry.gPoint pntx = leader.ECSMatrix.GetInvertion().Transform(leader.VertexList.Last());
			pntx = leader.ECSMatrix.Transform(pntx.Polar(mt.Rotation, 0.2));
			mt.InsertionPoint = pntx;
			mt.Update();
			// Attaching the text changes the leader, so it is invalidated and updated again before
			// it is drawn.
			leader.LeaderMText = mt;
			leader.Invalidate();
			leader.Update();
			Document.UndoHistory.PopEnable();//enables the undo

			Document.ActionLayout.Entities.AddItem(mt);
			Document.UndoHistory.StoreUndoGroup(false, "AddLeader");
			Document.ActionDrawFigure(mt);
			Document.ActionDrawFigure(leader);
#endregion//draw_leader

			//Raise Document.OnActionEnd event this event occurs when a action is ended.
			if (Document != null)
				Document.RaiseActionEnd("CmdLeader");
			return true;
		}
		/// <summary>
		/// Assigning this function to an actionMacro button will enable the user to draw 
		/// line segments until the user ends the command.
		/// </summary>
		/// <exclude />
		public bool CmdLine(object ParamList)
		{
			//Raise Document.OnActionStart event this event occurs when a new action is going
			//to execute your inspectors and observers should check this event.
			if (Document != null)
				if (Document.RaiseActionStart("CmdLine"))
					return false;

			if (IsObjectUser(ParamList))
			{
				MiviTro.Geometry.gPoint firstpoint;
				// Both stacks grow in step. pointList holds every picked point, and lineList holds
				// one line per point after the first.
				System.Collections.Generic.Stack<MiviTro.Geometry.gPoint> pointList = new Stack<MiviTro.Geometry.gPoint>();
				System.Collections.Generic.Stack<vdLine> lineList = new Stack<vdLine>();
				Prompt("First Point:");
				StatusCode code = Document.ActionUtility.getUserPoint(out firstpoint);
				Prompt(null);
				// If no first point is picked, nothing is created and the error event is raised.
				if (code != StatusCode.FINISHED) goto error;
				// Undo stays disabled while picking, so the lines added and undone during the
				// command leave no undo records of their own.
				Document.UndoHistory.PushEnable(false);
				MiviTro.Geometry.gPoint pntFirst = (MiviTro.Geometry.gPoint)firstpoint;
				pointList.Push(new MiviTro.Geometry.gPoint(firstpoint));
				while (code == StatusCode.FINISHED)
				{
					MiviTro.Professional.CommandActions.ActionLine cAction = new MiviTro.Professional.CommandActions.ActionLine(pointList.Peek(), Document.ActiveLayOut);

					// Close is offered only from three points on, when at least two segments
					// exist. Undo is offered from the second point on.
					if (pointList.Count > 2)
					{
						cAction.SetAcceptedStringValues(new string[] { "Undo;U;u", "Close;C;c" }, null); // setting possible string accepting values.
						Prompt("Next Point [Undo,Close]:");
					}
					else if (pointList.Count == 1)
						Prompt("Next Point:");
					else
					{
						cAction.SetAcceptedStringValues(new string[] { "Undo;U;u" }, null); // setting possible string accepting values.
						Prompt("Next Point [Undo]:");
					}
					Document.ActionAdd(cAction);
					code = Document.ActionWaitToFinish(cAction, true);
					Prompt(null);

					if (code == StatusCode.FINISHED)
					{
						firstpoint = cAction.Value as MiviTro.Geometry.gPoint;
						// Undo marks the last line as deleted and drops its end point, so the next
						// segment starts from the previous point.
						if (cAction.Value is string && ((string)cAction.Value).CompareTo("Undo") == 0)
						{
							//Erase Last Item
							if (lineList.Count > 0)
							{
								vdLine tmp = lineList.Peek();
								tmp.Invalidate();
								tmp.Deleted = true;
								lineList.Pop();
							}
							pointList.Pop();
						}
						else
						{
							if (cAction.Value is string && ((string)cAction.Value).CompareTo("Close") == 0)
							{
								// Close sets the next point to a copy of the first point. It then
								// falls through to the else branch below to draw the closing
								// segment, and UserExit ends the loop.
								firstpoint = (MiviTro.Geometry.gPoint)pntFirst.Clone();
								code = StatusCode.UserExit;
							}
							// An empty string, from pressing Enter, stops the command without
							// adding a segment.
							if (cAction.Value is string && ((string)cAction.Value).CompareTo("") == 0)
							{
								code = StatusCode.UserExit; //Stop line command
							}
							else
							{
								vdLine l = new vdLine();
								l.SetUnRegisterDocument(Document);
								l.InitializeProperties();
								l.setDocumentDefaults();
								l.StartPoint = pointList.Peek();
								// The new point is pushed after the line takes the previous point
								// as its start.
								l.EndPoint = firstpoint;
								pointList.Push(new MiviTro.Geometry.gPoint(firstpoint));
								// Points are picked in user coordinates, and each line is moved
								// into world coordinates before it is added.
								l.Transformby(Document.User2WorldMatrix);
								Document.ActionLayout.Entities.AddItem(l);
								Document.ActionDrawFigure(l);
								lineList.Push(l);
							}
						}
					}
				}
				Document.UndoHistory.PopEnable();//enables the undo                 
				// With fewer than two points no segment exists, so the command reports an error.
				if (pointList.Count < 2) goto error;
				// Once undo is re-enabled, each line records its Deleted property as true inside
				// one LINE group. Undoing the group then removes all lines drawn by the command at
				// once.
				Document.UndoHistory.StoreUndoGroup(true, "LINE");
				vdLine[] lines = lineList.ToArray();
				foreach (vdLine l in lines)
					l.AddHistoryEx("Deleted", true);
				Document.UndoHistory.StoreUndoGroup(false, "LINE");
			}
			else
			{
				MiviTro.Geometry.gPoints list = ParamList as MiviTro.Geometry.gPoints;
				// A point list needs at least two points. For n points, n-1 connected lines are
				// made; for example, 4 points give 3 lines.
				if (list == null || list.Count < 2) goto error;

				Document.UndoHistory.StoreUndoGroup(true, "LINE");
				for (int i = 1; i < list.Count; i++)
				{
					vdLine l = new vdLine();
					l.SetUnRegisterDocument(Document);
					l.InitializeProperties();
					l.setDocumentDefaults();
					l.StartPoint = list[i - 1];
					l.EndPoint = list[i];

					l.Transformby(Document.User2WorldMatrix);
					Document.ActionLayout.Entities.AddItem(l);
					Document.ActionDrawFigure(l);
				}
				Document.UndoHistory.StoreUndoGroup(false, "LINE");
			}
			//Raise Document.OnActionEnd event this event occurs when a action is ended.
			if (Document != null)
				Document.RaiseActionEnd("CmdLine");

			return true;
		error:
			if (Document != null)
				Document.RaiseActionError("CmdLine");
			return false;

		}
		/// <exclude/> 
		public static void ArcEx(vdDocument doc)
		{
			vdCommandAction action = new vdCommandAction(doc);
			action.CmdArc(null, null, null, null);
		}
		/// <summary>
		/// Creates an arc either from a center point, a radius and a start and end angle,
		/// or from three points. Any parameter passed as user input is asked from the user.
		/// </summary>
		/// <param name="CenterPoint">
		///If parameter CenterPoint is not null,the point is used as the Center property of 
		///the created vdArc. The strings "3p" and "E3p" select an arc from three points.
		///</param>
		/// <param name="Radius">
		///If parameter Radius is not null,the value is used as the Radius property of 
		///the created vdArc. For an arc from three points it is the first point.
		///</param>
		/// <param name="StartAngle">
		///If parameter StartAngle is not null,the value is used as the StartAngle property of 
		///the created vdArc. For an arc from three points it is the second point.
		///</param>
		/// <param name="EndAngle">
		///If parameter EndAngle is not null,the value is used as the EndAngle property of 
		///the created vdArc. For an arc from three points it is the third point.
		///</param>
		/// <exclude/>                          
		public bool CmdArc(object CenterPoint, object Radius, object StartAngle, object EndAngle)
		{
			//Raise Document.OnActionStart event this event occurs when a new action is going
			//to execute your inspectors and observers should check this event.
			if (Document != null)
				if (Document.RaiseActionStart("CmdArc"))
					return false;

			#region draw_arc
			MiviTro.Geometry.Vector extrVect = new Geometry.Vector();
			MiviTro.Geometry.gPoint pnt = null;
			double radius = 0.0; //the radius inserted by the user
			double startAngle = 0.0; //the start angle inserted by the user
			double endAngle = 0.0;   //the end angle inserted by the user
			// alt_id is 0 for an arc from a centre and 1 for an arc from three points. It stays -1
			// only on paths that jump to error.
			int alt_id = -1;
			// Mid means the second point lies on the arc between the first and third. End is used
			// for the E3p option.
			MiviTro.Professional.CommandActions.ActionArc3P.ArcPointType arcPointType = MiviTro.Professional.CommandActions.ActionArc3P.ArcPointType.Mid;
			StatusCode code;
			if (IsObjectUser(CenterPoint))
			{			
				Prompt("Center Point or [3p,E3p]:");
				//Attention::
				//If you are going to get a user input that could be a point or a string
				//you should set the value SetAcceptedStringValues like;
				Document.ActionUtility.SetAcceptedStringValues(new string[] { "3p;3P;3", "E3p;e3p;E3P;E3p;E;e" }, null);
				object pnt0 = Document.ActionUtility.getUserPoint();
				Prompt(null);
				
				// Typed input is compared case-sensitively here. Strings passed by the caller are
				// compared ignoring case below.
				if (pnt0 is string && string.Compare((string)pnt0, "3p") == 0)
					alt_id = 1;
				else
				if (pnt0 is string && string.Compare((string)pnt0, "E3p") == 0)
				{
					alt_id = 1;
					arcPointType = MiviTro.Professional.CommandActions.ActionArc3P.ArcPointType.End;					
				}
				else
				if (pnt0 is MiviTro.Geometry.gPoint)
				{
					alt_id = 0;
					pnt = (MiviTro.Geometry.gPoint)(pnt0);								
				}
				else
					goto error;							
			}
			else
			{
				
				//The user has given a string command, we continue to get the input for other function parameters
				if (CenterPoint is string && string.Compare((string)CenterPoint, "3p",true)==0)
					alt_id = 1;											
				else
				if (CenterPoint is string && string.Compare((string)CenterPoint, "E3p",true) == 0)
				{
					alt_id = 1;
					arcPointType = MiviTro.Professional.CommandActions.ActionArc3P.ArcPointType.End;	
				}
				else
				{
					pnt = CenterPoint as MiviTro.Geometry.gPoint;
					if (pnt == null) goto error;
					alt_id = 0;
				}
			}

			switch (alt_id)
			{
				case 0://center_point
					if (IsObjectUser(Radius))
					{
						Prompt("Radius:");
						object dstence = Document.ActionUtility.getUserDist(pnt);
						Prompt(null);
						if (dstence == null) goto error;
						// Radius, StartAngle and EndAngle given by the caller in the centre form
						// are cast directly, so they must be boxed doubles.
						radius = (double)(dstence);
					}
					else
						radius = (double)(Radius);
					if (IsObjectUser(StartAngle))
					{
						Prompt("StartAngle:");
						object dstence = Document.ActionUtility.getUserAngle(pnt);
						Prompt(null);
						if (dstence == null) goto error;
						startAngle = (double)(dstence);
					}
					else
						startAngle = (double)(StartAngle);
					if (IsObjectUser(EndAngle))
					{
						Prompt("EndAngle:");
						// The rubber-band arc previews the end angle from the centre, radius and
						// start angle already known.
						MiviTro.Professional.CommandActions.ActionArc arc = new MiviTro.Professional.CommandActions.ActionArc(pnt, radius, startAngle, Document.ActiveLayOut);
						Document.ActionAdd(arc);							
						code = Document.ActionWaitToFinish(arc,true);
						Prompt(null);
						if (code != StatusCode.FINISHED) goto error;
						endAngle = (double)(arc.Value);
					}
					else
						endAngle = (double)(EndAngle);
					break;
				case 1://three point arc
					MiviTro.Geometry.gPoint pnt1;
					if (IsObjectUser(Radius))
					{
						Prompt("First Point:");
						code=Document.ActionUtility.getUserPoint(out pnt1);
						Prompt(null);
						if (code != StatusCode.FINISHED) goto error;
					}
					else
					{
						pnt1 = Radius as MiviTro.Geometry.gPoint;
						if (pnt1 == null) goto error;
					}
					MiviTro.Geometry.gPoint pnt2;
					if (IsObjectUser(StartAngle))
					{
						Prompt("Second Point:");
						code = Document.ActionUtility.getUserRefPoint(pnt1, out pnt2);
						Prompt(null);
						if (code != StatusCode.FINISHED) goto error;
					}
					else
					{
						pnt2 = StartAngle as MiviTro.Geometry.gPoint;
						if (pnt2 == null) goto error;
					}
					MiviTro.Geometry.gPoint pnt3;
					if (IsObjectUser(EndAngle))
					{								
  						Prompt("Third Point:");
						MiviTro.Professional.CommandActions.ActionArc3P arc3P = new MiviTro.Professional.CommandActions.ActionArc3P(pnt1, pnt2, Document.ActiveLayOut,arcPointType);
						Document.ActionAdd(arc3P);						
						code = Document.ActionWaitToFinish(arc3P,true);
						Prompt(null);
						
						if (code != StatusCode.FINISHED) goto error;  
						// The interactive three-point action supplies the finished arc. Its
						// centre, radius, angles and extrusion are copied instead of recomputed.
						pnt =((vdArc)arc3P.Entity).Center;
						radius = ((vdArc)arc3P.Entity).Radius;
						startAngle =((vdArc)arc3P.Entity).StartAngle;
						endAngle = ((vdArc)arc3P.Entity).EndAngle;
						extrVect = ((vdArc)arc3P.Entity).ExtrusionVector;															
					}
					else
					{
						pnt3 = EndAngle as MiviTro.Geometry.gPoint;
						if (pnt3 == null) goto error;
						// Collinear points give no normal, and the default vector is used instead.
						if (!Geometry.Vector.CalculateNormal3P(pnt1, pnt2, pnt3, out extrVect))
							extrVect = new Geometry.Vector();
						MiviTro.Geometry.Matrix m1 = new MiviTro.Geometry.Matrix();
						// The points are mapped into the plane of the arc so ArcFrom3Points can
						// work in that plane. Only the centre is mapped back, while the angles
						// stay in that plane to match the extrusion vector.
						m1.ApplyWCS2ECS(extrVect);//transforms the matrix m1 with axis the extrvect
						switch (arcPointType)
						{
							case MiviTro.Professional.CommandActions.ActionArc3P.ArcPointType.Mid:
								MiviTro.Geometry.Globals.ArcFrom3Points(m1.Transform(pnt1), m1.Transform(pnt3), m1.Transform(pnt2), out pnt, out radius, out startAngle, out endAngle);
								break;
							case  MiviTro.Professional.CommandActions.ActionArc3P.ArcPointType.End:
								// For End, the second point given is treated as an arc end and the
								// third as the point between; for Mid the third is the arc end.
								MiviTro.Geometry.Globals.ArcFrom3Points(m1.Transform(pnt1), m1.Transform(pnt2), m1.Transform(pnt3), out pnt, out radius, out startAngle, out endAngle);
								break;
						}
						pnt=m1.GetInvertion().Transform(pnt);
					}
					break;
			}
			
			vdArc arc1 = new vdArc();
			Document.UndoHistory.PushEnable(false);//disables the undo.
			arc1.SetUnRegisterDocument(Document);
			arc1.InitializeProperties();
			arc1.setDocumentDefaults();
			arc1.Center = pnt;
			// The radius can come back signed from distance input, so only its magnitude is
			// stored.
			arc1.Radius = Math.Abs(radius);
			arc1.StartAngle = startAngle;
			arc1.EndAngle = endAngle;
			arc1.ExtrusionVector=extrVect;
			// All values are in user coordinates and are moved to world coordinates as the last
			// step.
			arc1.Transformby(Document.User2WorldMatrix);

			Document.UndoHistory.PopEnable();//enables the undo
			Document.ActionLayout.Entities.AddItem(arc1);
			Document.ActionDrawFigure(arc1);
#endregion//draw_arc

			//Raise Document.OnActionEnd event this event occurs when a action is ended.
			if (Document != null)
				Document.RaiseActionEnd("CmdArc");
			return true;

		error:
			if (Document != null)
				Document.RaiseActionError("CmdArc");
			return false;
		}
		//functions that demostrate how to action util for manipulating
		//selection set
		/// <exclude/> 
		public static void RotateEx(vdDocument doc)
		{
			vdCommandAction action = new vdCommandAction(doc);
			action.CmdRotate(null, null, null, null);
		}
		/// <summary>
		/// Rotates the selected entities around a base point.
		/// </summary>
		/// <param name="SelSet">
		///If this param is not null, the parameter is ignored and the vdSelection 
		///is used from the selection named "FENBEREL_PREVIOUS_SELSET"
		///</param>
		/// <param name="BasePoint">
		///If param BasePoint is not null,all the selected items from SelSet are rotated relative 
		///to the basepoint
		///</param>
		/// <param name="Rotation">
		///If param Rotation is a double,the rotation angle is used to rotate the
		///selection set items. The reference angle passed to
		///CmdRotate(object SelSet,object BasePoint, object RefAngle, object Rotation) is 0.
		///</param>
		/// <exclude/>
		public bool CmdRotate(object SelSet, object BasePoint, object Rotation)
		{
			// A fixed reference angle of 0.0 makes the rotation angle absolute.
			return CmdRotate(SelSet, BasePoint, 0.0, Rotation);
		}
		/// <summary>
		/// Rotates the selected entities around a base point, optionally relative to a reference angle.
		/// </summary>
		/// <param name="SelSet">
		///If this param is not null, the parameter is ignored and the vdSelection 
		///is used from the selection named "FENBEREL_PREVIOUS_SELSET"
		///</param>
		/// <param name="BasePoint">
		///If param BasePoint is not null,all the selected items from SelSet are rotated relative 
		///to the basepoint
		///</param>
		/// <param name="RefAngle">
		///If param RefAngle is a double,the reference angle is used to rotate the
		///selection set items, or if param RefAngle is not null the user inputs 
		///a reference angle and then a rotation angle.
		/// do not pass a null.
		///</param>
		/// <param name="Rotation">
		///If param Rotation is a double,the rotation angle is used to rotate the
		///selection set items, or If param Rotation is null, the user inputs a rotation angle
		///</param>
		/// <exclude/>
		public bool CmdRotate(object SelSet, object BasePoint, object RefAngle, object Rotation)
		{
			//Raise Document.OnActionStart event this event occurs when a new action is going
			//to execute your inspectors and observers should check this event.
			if (Document != null)
				if (Document.RaiseActionStart("CmdRotate"))
					return false;
			#region draw_rotate
			MiviTro.Geometry.Matrix m1 = new MiviTro.Geometry.Matrix();
			if (!CmdSelect(SelSet))
				goto error;
			MiviTro.Geometry.gPoint basePoint = null;
			double refAngle = 0.0;
			double rotationAngle = 0.0;
			StatusCode code;
			// The rotation works on the selection named FENBEREL_PREVIOUS_SELSET, which CmdSelect
			// fills.
			MiviTro.Professional.vdCollections.vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
			if (IsObjectUser(BasePoint))
			{
				Prompt("Base Point:");
				code = Document.ActionUtility.getUserPoint(out basePoint);
				Prompt(null);
				if (code != StatusCode.FINISHED) goto error;
			}
			else
			{
				basePoint = BasePoint as MiviTro.Geometry.gPoint;
				if (basePoint == null) goto error;
			}
			
			if (IsObjectUser(RefAngle))
			{
				// The reference angle is asked first only when the rotation is given by the
				// caller. When both are user input, the reference stays 0 unless the user picks
				// the Reference option.
				if (!IsObjectUser(Rotation))
				{
					Prompt("Reference Angle:");
					object dangle = Document.ActionUtility.getUserAngle(null);
					Prompt(null);
					if (dangle == null) goto error;
					refAngle = (double)(dangle);
				}
			}
			else
			{
				if (!(RefAngle is double)) goto error;
				refAngle = (double)RefAngle;
			}
			
			bool execLoop=false;
			do
			{
				// The Reference option re-runs this loop with the new reference angle. Every other
				// path clears execLoop and leaves the loop.
				rotationAngle = 0.0;
				if (IsObjectUser(Rotation))
				{
					ActionGetTranfromSelection ss = new ActionGetTranfromSelection(basePoint, Document.ActiveLayOut, selSet, ActionTransformParameter.RotationRef, refAngle);
					if (IsObjectUser(RefAngle))
					{
						Prompt("Rotation angle or [Reference] angle:");
						ss.SetAcceptedStringValues(new string[] { "Reference;R;r" }, null);							
						execLoop = true;
					}
					else
					{
						Prompt("Rotation:");
						execLoop = false;
					}															
					Document.ActionAdd(ss);//Start the selset action
					code = Document.ActionWaitToFinish(ss,true);
					Prompt(null);
					if (code != StatusCode.FINISHED) goto error;
					if (ss.Value is string && ((string)ss.Value).CompareTo("Reference") == 0)
					{
						Prompt("Reference angle:");
						object dangle = Document.ActionUtility.getUserAngle(null);
						Prompt(null);
						if (dangle == null) goto error;
						refAngle = (double)(dangle);
						execLoop = true;
						continue;
					}
					if (code != StatusCode.FINISHED) goto error;
					if (ss.Value is MiviTro.Geometry.gPoint)
					{							
						// A picked point gives the angle from the base point to that point.
						rotationAngle=Geometry.Globals.GetAngle(basePoint, (MiviTro.Geometry.gPoint)(ss.Value));
						execLoop = false;
					}
					else
						if (ss.Value is double)
						{
							rotationAngle = (double)ss.Value;
							execLoop = false;
						}
						else
						{
							execLoop = false;
							goto error;
						}
				}
				else
				{
					if (!(Rotation is double)) { execLoop = false; goto error; }
					execLoop = false;
					rotationAngle = (double)Rotation;
				}
			} while (execLoop);
			
			m1 = new MiviTro.Geometry.Matrix();
			// The order here matters. The matrix moves world to user coordinates, moves the base
			// point to the origin, rotates about Z, moves back, and returns to world coordinates.
			// For example, a reference of 30 degrees and a rotation of 90 degrees turn the
			// selection by 60 degrees.
			m1.Multiply(Document.World2UserMatrix); // WCS->UCS
			m1.TranslateMatrix(-basePoint.x, -basePoint.y, -basePoint.z); //translated back to 0,0,0
			m1.RotateZMatrix((rotationAngle-refAngle));//rotation in Z axe in Z plane only
			m1.TranslateMatrix(basePoint.x, basePoint.y, basePoint.z); //translated back
			m1.Multiply(Document.User2WorldMatrix);			
//start transformation
			Document.UndoHistory.StoreUndoGroup(true, "ROTATE");
			TimeStart(Document, selSet.Count);
			// The box before the rotation is kept so the redraw below covers both the old and new
			// positions.
			MiviTro.Geometry.Box clipArea = selSet.GetBoundingBox();
			vdArray<vdViewport> vports = new vdArray<vdViewport>();
			vdArray<System.Double> hv = new vdArray<System.Double>();
            
            #region vplayout_transform
            foreach (vdFigure fig in selSet)
            {
                vdViewport vp = fig as vdViewport;
                if (vp != null)
                {
                    vports.AddItem(vp);
                    // Viewport heights are saved before transforming so the view size can be
                    // rescaled afterwards.
                    hv.AddItem(vp.Height);
                    // A viewport without a clip object gets a rectangle of its own size, so its
                    // outline is rotated with it.
                    if (vp.ClipObj == null)
                    {
                        vdRect rect = new vdRect(Document, new Geometry.gPoint(vp.Center - new Geometry.gPoint(vp.Width * 0.5, vp.Height * 0.5)), vp.Width, vp.Height, 0);
                        rect.Transformby(m1);
                        Document.ActionLayout.Entities.AddItem(rect);
                        vp.ClipObj = rect;
                    }
                }
            }
            #endregion//vplayout_transform

            foreach (vdFigure fig in selSet)
				if (!(fig is IvdReferenceObj) || (((IvdReferenceObj)fig).ShouldBeTransformed(selSet, true)))
				{
					fig.Transformby(m1);
					TimeUpdateDraw(Document);
				}

			for (int i = 0; i < vports.Count; i++)
			{
                vdViewport vp = vports[i];
                vp.ModifyClipObj();
                // The view size is scaled by the ratio of new to old height. For example, a height
                // going from 10 to 20 doubles ViewSize.
                vp.ViewSize *= vp.Height / hv[i];                
				MiviTro.Geometry.Matrix v_w = new MiviTro.Geometry.Matrix(vp.World2ViewMatrix);
				v_w.TranslateMatrix(vp.ViewCenter * -1.0);
				// The view contents are turned by the same angle about the view centre, so the
				// viewport shows the same area rotated.
				v_w.RotateZMatrix((rotationAngle - refAngle));//rotation in Z axe in Z plane only                
				v_w.TranslateMatrix(vp.ViewCenter);                
				vp.World2ViewMatrix = v_w;				
			}

			TimeStop(Document);
			Document.UndoHistory.StoreUndoGroup(false, "ROTATE");						
			clipArea.AddBox(selSet.GetBoundingBox());
			// The invalidated area is widened by half a grip size in pixels, so the grips at the
			// edges are redrawn too.
			Document.Invalidate(clipArea, Document.ActiveActionRender.PixelSize * (1 + Document.ActiveActionRender.GlobalProperties.GripSizeScaled / 2));
#endregion//draw_rotate

			//Raise Document.OnActionEnd event this event occurs when a action is ended.
			if (Document != null)
				Document.RaiseActionEnd("CmdRotate");
			return true;
		error:
			if (Document != null)
				Document.RaiseActionError("CmdRotate");
			return false;
		}
		/// <exclude/> 
		public static void CopyEx(vdDocument doc)
		{
			vdCommandAction action = new vdCommandAction(doc);
			action.CmdCopy(null, null, null, true);
		}
		/// <summary>
		/// The CmdCopy command creates a duplicate copy or the selected entities to the 
		/// directed point.
		/// </summary>
		/// <param name="SelSet">
		///If this param is not null, the parameter is ignored and the vdSelection 
		///is used from the selection named "FENBEREL_PREVIOUS_SELSET"
		///</param>
		/// <param name="FromPoint">
		///If param FromPoint is not null,all the selected items from SelSet are translated from FromPoint to ToPoint
		///</param>
		/// <param name="ToPoint">
		///If param ToPoint is not null,all the selected items from SelSet are translated from FromPoint to ToPoint
		///</param>
		/// <exclude/>
		public bool CmdCopy(object SelSet, object FromPoint, object ToPoint)
		{
			// false is passed as the fourth argument here, unlike CopyEx, which passes true.
			return CmdCopy(SelSet, FromPoint, ToPoint, false);
		}
	}
}
