/*
 * Builds dimensions and points in a vdDocument from interactive user input or from supplied
 * geometry, and offers static entry points that run fixed 3D view commands. CmdDim turns its
 * DefPoints argument (user picks, a figure, two or three gPoints, or a {figure, pick point} pair)
 * into up to three definition points in user coordinates. It then takes the dimension line
 * position from an interactive ActionDimension or from Position, and builds the vdDimension with
 * undo recording suspended. It adds the dimension to the action layout and links it back to its
 * source figure. Every path that reaches the EndOfFunction1 label writes the saved
 * World2UserMatrix back and raises the end or error event; the early returns after the recursive
 * calls skip that block.
 */
namespace MiviTro.Professional.ActionUtilities
{
    using System;
    using System.Xml.Serialization;
    using MiviTro.Geometry;
    using MiviTro.Serialize;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdFigures;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Generics;
    using MiviTro.Actions;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Professional.Constants;
    using MiviTro.Professional.CommandActions;
	using MiviTro.Professional.Utilities;
	


    #region vdCommandAction
		/// <summary>
		/// Represents a command utility
		/// </summary>
		public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
	{
        #region Priv.methods

        /// <summary>
        /// Creates one dimension of the given type and returns true only when it was added to the
        /// layout. DefPoints and Position are each either something IsObjectUser accepts, which
        /// makes the method ask the user, or concrete data. AutoRotated lets the interactive
        /// position step choose the rotation, unless the picked points line up on an axis.
        /// </summary>
        private bool CmdDim(VdConstDimType Type, object DefPoints, object Position, double Rotation, bool AutoRotated)
		{
			
			// A true result from RaiseActionStart cancels the command before any prompt, and the
			// method returns false without raising an end or error event.
			if(Document!=null)
				if(Document.RaiseActionStart("CmdDim"))
					return false;

			vdFigures.vdDimension existDim = null;
			gPoint start_dim = null , end_dim = null ,line_dim = null , first_angle_dim = null;

			VdConstDimType dType;
			bool ret;

			// Taken from World2UserMatrix and written back into it at EndOfFunction1, so the
			// document's view transform after the command matches what it was before, whichever
			// path got there.
			Matrix userToworld = new Matrix(Document.World2UserMatrix);
			// Starts as the user-to-world transform applied to the finished dimension. The radial
			// and diameter branch replaces it with the figure's ECSMatrix, because that branch
			// builds its points in the figure's own plane.
			Matrix worldTouser = Document.User2WorldMatrix;
			ret = false;
			

			vdFigure figure = null;
			object[] existEntity = null;
			ActionDimension action = null;

			dType = Type;

			#region EntityDefPoints

			gPoint objPointObject = null;
		
			vdFigure curvefigure=null;
			int exist_index = -1 ;
			double existRadius = 0 ; 
			double dimRotation = 0 ;
			
			// Stays true unless the definition points came in as raw gPoints. In that case the
			// line or arc built below is only temporary, and it is not stored as the dimension's
			// ReferenceObj.
			bool changesPosPoint = true;
			
			#region user defpoints
			if (IsObjectUser(DefPoints))
			{
				#region DiameterOrRadial
				// Radial and diameter dimensions need a curve rather than points. The picked
				// entity and pick point are passed to the four-argument CmdDim overload, and its
				// result is returned directly.
				if (dType == VdConstDimType.dim_Diameter || dType == VdConstDimType.dim_Radial)
				{
					Prompt("Select a Circle or Arc:");

					StatusCode statusEntity = Document.ActionUtility.getUserEntity(out curvefigure, out objPointObject, vdDocument.LockLayerMethodEnum.EnableAll);
					Prompt(null);
					if (statusEntity == StatusCode.Normal)
					{
						bool ret1 = CmdDim(Type, new object[] { curvefigure, objPointObject }, Position, Rotation);
						if (ret1)
						{
							if(Document!=null)
								Document.RaiseActionEnd("CmdDim");
						}
						else if(Document!=null) 
							Document.RaiseActionError("CmdDim");

						return ret1;
					}
					else goto EndOfFunction1;
				}
				#endregion
				#region Angular
				else if (dType == VdConstDimType.dim_Angular)
				{
					// Collects, in order, the vertex and the two endpoints that define the angle.
					// Both endpoints are asked for relative to the vertex, and a cancelled or
					// failed pick at any step ends the command with an error.
					Prompt("Angle Vertex:");
					
			
					StatusCode statusPoint = Document.ActionUtility.getUserPoint(out start_dim) ;
					Prompt(null);
					if (statusPoint != StatusCode.Normal) goto EndOfFunction1;

			
					Prompt("First Angle Endpoint:");
					statusPoint = Document.ActionUtility.getUserRefPoint(start_dim, out end_dim);
					Prompt(null);
					if (statusPoint != StatusCode.Normal) goto EndOfFunction1;

				      
					Prompt("Second Angle Endpoint:");
                    statusPoint = Document.ActionUtility.getUserRefPoint(start_dim, out first_angle_dim);
					Prompt(null);
                    if (statusPoint != StatusCode.Normal) goto EndOfFunction1;
					
				}
				#endregion
				#region AlignedOrLinear
				else
				{
					// Aligned and linear dimensions need two points. The second is asked for
					// relative to the first.
					Prompt("First Point:");
					
			
					StatusCode statusPoint = Document.ActionUtility.getUserPoint(out start_dim) ;
					Prompt(null);
					if (statusPoint != StatusCode.Normal) goto EndOfFunction1;

			
					Prompt("Second Point:");
					statusPoint = Document.ActionUtility.getUserRefPoint(start_dim, out end_dim);
					Prompt(null);
					if (statusPoint != StatusCode.Normal) goto EndOfFunction1;
				}
				#endregion
			}
			#endregion
			#region not user defpoints
			else
			{
				#region A figure
				if (DefPoints is vdFigure)
				{
					vdFigure fig = DefPoints as vdFigure;

					if (fig == null)										goto EndOfFunction1;
					figure = fig;

					vdOsnapPoints osnaps = new vdOsnapPoints(null);
					// Collects the figure's End snap points, and the first one becomes the pick
					// point that stands in for a user click on the figure.
					bool ver = fig.getOsnapPoints(new Matrix(),OsnapMode.End,null,null,-1,osnaps);
					if(!ver)		goto EndOfFunction1;
					existEntity = new object[] {fig,osnaps[0]};
					
				}
				#endregion

				#region gPoints
				else if (DefPoints is gPoints)
				{
					gPoints p = DefPoints as gPoints;
					// Two points describe a line. They are passed through User2WorldMatrix before
					// the line is built, and the stored pick point is p[0] taken back through the
					// saved World2User matrix.
					if (p.Count == 2)
					{
						changesPosPoint = false;
						worldTouser.Transform(p);
						figure = new vdLine( p[0], p[1]);
						existEntity = new object[]{figure,userToworld.Transform(p[0])};
					}
					else if (p.Count == 3)
					{
						changesPosPoint = false;
						vdArc arcf = new vdArc() ;
						figure = arcf;
						arcf.Center = p[0];
						arcf.Radius = arcf.Center.Distance3D(p[1]);
						arcf.StartAngle = arcf.Center.GetAngle(p[1]);
						arcf.EndAngle =  arcf.Center.GetAngle(p[2]);
						arcf.Transformby(worldTouser);
						existEntity = new object[]{figure,p[1]};
					}
					else goto EndOfFunction1;
				}
				#endregion
					#region others
				else if(DefPoints is object[])
				{
					// Accepts only a two-element array holding a figure followed by its pick
					// point. Any other shape ends the command with an error.
					existEntity = (object[]) DefPoints;
					if (existEntity.Length != 2) goto EndOfFunction1;
					if (!(existEntity[0] is vdFigure && existEntity[1] is gPoint)) goto EndOfFunction1;
						
					figure = existEntity[0]as vdFigure;
				}
					#endregion


				#region DiametrOrRadial

				if (figure == null) goto EndOfFunction1;
				
				// Angular dimensions take their vertex and endpoints from an arc, either given
				// directly or as the arc segment of a non-spline polyline under the pick point. A
				// line segment or a missing segment index ends the command.
				if (dType == VdConstDimType.dim_Angular)
				{
					vdArc arc = null;
					if (figure is vdArc)
					{
						arc = figure as vdArc;
					
					}
					else if (figure is vdPolyline)
					{
						vdPolyline polyline = figure as vdPolyline;
						if (polyline.SPlineFlag!=0)						goto EndOfFunction1;
						if (!(existEntity[1] is gPoint)) goto EndOfFunction1;
						gPoint point = new gPoint(existEntity[1] as gPoint);
						point = Document.User2WorldMatrix.Transform(point);
						
						vdCurve track = polyline.GetSegmentAtPoint(point);

						if (track is vdLine) goto EndOfFunction1;
					
						arc = track as vdArc;

						if(arc == null)			goto EndOfFunction1;
            
						exist_index = polyline.SegmentIndexFromPoint(point);
						if(exist_index == -1)			goto EndOfFunction1;

					}
					else goto EndOfFunction1;
					
					if (arc != null)
					{
						if(arc != null)
						{
							// The centre is moved into the arc's own plane so that Polar can place
							// both endpoints at the start and end angles, one radius away. All
							// three points are then taken back to world coordinates through
							// ECSMatrix and then to user coordinates.
							start_dim = arc.ECSMatrix.GetInvertion().Transform(arc.Center);
							end_dim = gPoint.Polar(start_dim , arc.StartAngle , arc.Radius);
                            first_angle_dim = gPoint.Polar(start_dim, arc.EndAngle, arc.Radius);
							start_dim = arc.ECSMatrix.Transform(start_dim);
							start_dim = Document.World2UserMatrix.Transform(start_dim);
							end_dim = arc.ECSMatrix.Transform(end_dim);
							end_dim = Document.World2UserMatrix.Transform(end_dim);
							first_angle_dim = arc.ECSMatrix.Transform(first_angle_dim);
							first_angle_dim = Document.World2UserMatrix.Transform(first_angle_dim);
						}

					}		
				}
					#region Radial OrDiameter
				else if (dType == VdConstDimType.dim_Diameter || dType == VdConstDimType.dim_Radial)
				{
					// The pick point is converted to world coordinates, snapped to the closest
					// point on the curve, and moved into the curve's plane. It is then projected
					// from the centre at exactly the curve's radius, so the dimension line lands
					// on the circle.
					line_dim = existEntity[1] as gPoint ;

					line_dim = Document.User2WorldMatrix.Transform(line_dim);
					if (figure is vdCircle)
					{
						line_dim = (figure as vdCircle).getClosestPointTo(line_dim);
						if (line_dim == null)							goto EndOfFunction1;
						line_dim = figure.ECSMatrix.GetInvertion().Transform(line_dim);
						existRadius = (figure as vdCircle).Radius;
						start_dim = figure.ECSMatrix.GetInvertion().Transform((figure as vdCircle).Center);
						line_dim = gPoint.Polar(start_dim, 
							Globals.GetAngle(start_dim, line_dim), existRadius);
					}
					else if (figure is vdArc)
					{
						line_dim = (figure as vdArc).getClosestPointTo(line_dim);
						if (line_dim == null)								goto EndOfFunction1;
						line_dim = figure.ECSMatrix.GetInvertion().Transform(line_dim);
						existRadius = (figure as vdArc).Radius;
						start_dim = figure.ECSMatrix.GetInvertion().Transform((figure as vdArc).Center);
						line_dim = gPoint.Polar(start_dim, 
							Globals.GetAngle(start_dim, line_dim), existRadius);
					}
					else if (figure is vdPolyline)
					{
						// For a polyline, the segment under the pick point must be an arc. The
						// dimension is created by a recursive call on that segment, and the last
						// entity in the layout is then taken as the new dimension so that it can
						// be linked to the whole polyline and its segment index.
						vdPolyline polyline = (vdPolyline) figure;
						line_dim = existEntity[1] as gPoint ;
						line_dim = Document.User2WorldMatrix.Transform(line_dim);
						
						exist_index = polyline.SegmentIndexFromPoint(line_dim);
						if(exist_index == -1)	goto EndOfFunction1;
						vdCurve curve =polyline.GetFigureAtSegmentIndex(exist_index);
						if(curve == null || !(curve is vdArc))		goto EndOfFunction1;
						bool ret1 = false;
						if(Type == VdConstDimType.dim_Radial)
						{
							ret1 = CmdDim(VdConstDimType.dim_Radial , new object[]{curve,existEntity[1]},Position,Rotation);
							if(ret1)
							{
								existDim = Document.ActionLayout.Entities.Last as vdDimension;
							}

						}
						else if(Type == VdConstDimType.dim_Diameter)
						{
							ret1 = CmdDim(VdConstDimType.dim_Diameter , new object[]{curve,existEntity[1]},Position,Rotation);
							if(ret1)
							{
								existDim = Document.ActionLayout.Entities.Last as vdDimension;
							}

						}
						if(existDim != null)
						{
							if(figure is vdPolyline)
							{
								existDim.ReferenceObj = figure;
								existDim.param1 = exist_index;
							}
							if(ret1)
							{
								if(Document!=null)
									Document.RaiseActionEnd("CmdDim");
							}
							else if(Document!=null) 
								Document.RaiseActionError("CmdDim");
						}					
								
						return ret1;
					}
					else goto EndOfFunction1;
				
					if (dType == VdConstDimType.dim_Diameter)
					{
						start_dim = gPoint.Polar(start_dim, (Globals.GetAngle(line_dim, start_dim )),existRadius);
					
					}

				
					worldTouser = figure.ECSMatrix;
				}
					#endregion Radial Or Diameter
					#region Aligned OrLinear
				else if (dType == VdConstDimType.dim_Aligned || dType == VdConstDimType.dim_Linear)
				{
					// A line supplies both definition points directly. Its world endpoints are
					// converted into user coordinates.
					if (figure is vdLine)
					{
						start_dim = (figure as vdLine).StartPoint;
						end_dim = (figure as vdLine).EndPoint;
						start_dim = Document.World2UserMatrix.Transform(start_dim);
						end_dim = Document.World2UserMatrix.Transform(end_dim);
						
					}
					else if (figure is vdPolyline)
					{
						vdPolyline polyline = figure as vdPolyline;
						line_dim = existEntity[1] as gPoint ;
						line_dim = Document.User2WorldMatrix.Transform(line_dim);
						
						// For a polyline, a line segment is dimensioned by a recursive aligned
						// call and then linked to the polyline with its segment index. An arc
						// segment is measured between its start and end points instead.
						exist_index = polyline.SegmentIndexFromPoint(line_dim);
						if(exist_index == -1)	goto EndOfFunction1;
						vdCurve curve =polyline.GetFigureAtSegmentIndex(exist_index);
						if(curve == null)		goto EndOfFunction1;
						
						if(curve is vdLine)
						{
							bool ret1 = CmdDim(VdConstDimType.dim_Aligned , new object[]{curve,existEntity[1]},Position,Rotation);
							if(ret1)
								existDim = Document.ActionLayout.Entities.Last as vdDimension;
							if(existDim != null)
							{
								if(figure is vdPolyline)
								{
									existDim.ReferenceObj = figure;
									existDim.param1 = exist_index;
								}
								if(ret1)
								{
									if(Document!=null)
										Document.RaiseActionEnd("CmdDim");
								}
								else if(Document!=null) 
									Document.RaiseActionError("CmdDim");
							}					
								
							return ret1;
						}
						else if(curve is vdArc)
						{
							start_dim = (curve as vdArc).getStartPoint();
							end_dim = (curve as vdArc).getEndPoint();
							
							start_dim = Document.World2UserMatrix.Transform(start_dim);
							end_dim = Document.World2UserMatrix.Transform(end_dim);
						}
						else goto EndOfFunction1;
					
					}
					else goto EndOfFunction1;


				}
				else goto EndOfFunction1;
					#endregion
				#endregion DiametrOrRadial
			}

			#endregion

			#endregion
			#region defpoints

			/* Get "Position" DefPoint - Not if dimType = Diameter or Radial */
			if (IsObjectUser(Position))
			{
				// Radial and diameter dimensions skip this step, because their line position was
				// already fixed on the curve above.
				if (dType != VdConstDimType.dim_Diameter && dType != VdConstDimType.dim_Radial)
				{
					Prompt("Position:");

					if (AutoRotated)
					{
						// Points with equal x make a vertical measurement, so the rotation becomes
						// about π/2 radians; equal y gives 0. Either case turns auto rotation off.
						// If both coordinates match, the y test runs second and leaves 0.
						if (start_dim.x==end_dim.x)
						{
							Rotation = 1.5707963267948;
							AutoRotated = false;
						}
						if (start_dim.y==end_dim.y)
						{
							Rotation = 0;
							AutoRotated = false;
						}
					}
  
                    // Runs an interactive dimension preview built from the collected points. When
                    // it finishes normally, its Value is the chosen line position and its entity
                    // carries the rotation used later when AutoRotated is still set.
                    action = new ActionDimension(dType, start_dim, end_dim, first_angle_dim, Rotation, Document.ActiveLayOut, AutoRotated);

					Document.ActionAdd(action);
					StatusCode status = Document.ActionWaitToFinish(action , true);
					Prompt(null);
					if (status != StatusCode.Normal) goto EndOfFunction1;	
	
					line_dim = action.Value as gPoint;

					dimRotation = (action.Entity as vdDimension).Rotation;
				}
			}
			else
			{
				if (dType != VdConstDimType.dim_Diameter && dType != VdConstDimType.dim_Radial)
				{
					line_dim = Position as gPoint;
				}
			}
			#endregion
			
			// The dimension is set up while undo recording is disabled, so that its initial
			// property assignments are not recorded one by one.
			existDim = new vdDimension( );
                        existDim.SetUnRegisterDocument(Document);
			Document.UndoHistory.PushEnable(false);
			existDim.InitializeProperties();
			existDim.setDocumentDefaults();
			existDim.dimType = dType;
			existDim.DefPoint1 = start_dim;
			if (end_dim != null) existDim.DefPoint2 = end_dim;
            if (first_angle_dim != null) existDim.DefPoint3 = first_angle_dim;
            // Angular dimensions keep the vertex in DefPoint1 and move the two endpoints into
            // DefPoint3 and DefPoint4. Here Rotation also acts as a flag: a value of exactly 1
            // selects the Length angular type.
            if (existDim.dimType == VdConstDimType.dim_Angular)
            {
                existDim.DefPoint1 = start_dim;
                existDim.DefPoint3 = end_dim;
                existDim.DefPoint4 = first_angle_dim;
                if (Rotation == 1)
                    existDim.AngularType = VdConstDimAngularType.Length;
            }
			if (!AutoRotated)	existDim.Rotation = Rotation;
			else	existDim.Rotation= dimRotation;
			if (line_dim != null)
				existDim.LinePosition = line_dim;
		
			#region update
			existDim.Update();
			existDim.Transformby(worldTouser);
			gPoint p1, p2;
			// Sends the origin and the unit x point of the dimension's own plane through ECSMatrix
			// and World2UserMatrix. The angle between the results is how the dimension's x-axis
			// appears in user space; with both matrices at identity it is the angle from (0,0) to
			// (1,0), which is 0.
			p1 = Document.World2UserMatrix.Transform (existDim.ECSMatrix.Transform(new gPoint(0.0, 0.0)));
			p2 = Document.World2UserMatrix.Transform (existDim.ECSMatrix.Transform(new gPoint(1.0, 0.0)));
			existDim.HorizontalRotation = p1.GetAngle(p2);
			existDim.Update();
			Document.UndoHistory.PopEnable();
			// Paired with the StoreUndoGroup(false) call that follows the addition of the
			// dimension to the layout.
			Document.UndoHistory.StoreUndoGroup(true, "CmdDim");

			#endregion

			#region diametr radial location
			// Radial and diameter dimensions get an interactive grip move that starts at the text
			// position in user coordinates. The selection holds only the new dimension, with grip
			// index 0. If this step is cancelled, the dimension is never added to the layout.
			if (existDim.dimType == VdConstDimType.dim_Diameter || 
				existDim.dimType == VdConstDimType.dim_Radial)
			{
				Prompt("Location:");
			
				vdSelection sel=new vdSelection("test");
				sel.AddItem(existDim, false, vdSelection.AddItemCheck.Nochecking);
				vdArray<MiviTro.Geometry.Int32Array> arr=new vdArray<MiviTro.Geometry.Int32Array>();
				MiviTro.Geometry.Int32Array  arr1=new MiviTro.Geometry.Int32Array();
				arr1.AddItem(0);
				arr.AddItem(arr1);
					
				gPoint textGrip = existDim.TextPosition;
				textGrip = Document.World2UserMatrix.Transform(textGrip);
				CmdMoveGripPoints action2=new CmdMoveGripPoints(textGrip,Document.ActiveLayOut,sel,arr);
		


				Document.ActionAdd(action2);
				StatusCode status=Document.ActionWaitToFinish(action2 , true);
				Prompt(null);
				if (status != StatusCode.Normal) goto EndOfFunction1;	
			}
			#endregion

			#region Finalize
                        // The dimension joins the layout only after every interactive step has
                        // succeeded.
                        Document.ActionLayout.Entities.AddItem(existDim);

			// Links the dimension to its source figure when that figure came from the document and
			// not from raw gPoints. For polylines, the segment index is also stored in param1.
			if (dType == VdConstDimType.dim_Diameter || dType == VdConstDimType.dim_Radial)
			{
				if(changesPosPoint)
					existDim.ReferenceObj = figure;
			}
			else if ((dType == VdConstDimType.dim_Aligned || dType == VdConstDimType.dim_Linear) && figure is vdLine)
			{
				if(changesPosPoint)
					existDim.ReferenceObj = figure;
			}
			else if (dType == VdConstDimType.dim_Angular && figure is vdArc)
			{
				if(changesPosPoint)
					existDim.ReferenceObj = figure;
			}
			else if (figure is vdPolyline)
			{
				if(changesPosPoint)
				{
					existDim.ReferenceObj = figure;
					existDim.param1 = exist_index;
				}
			}

			Document.UndoHistory.StoreUndoGroup(false, "CmdDim");
			Document.ActionDrawFigure(existDim);

			ret = true;
			#endregion

			// Every failure path and the success path meet here. The matrix is restored with undo
			// disabled, so the restore itself is not recorded.
			EndOfFunction1:

			#region restore matrix
			Document.UndoHistory.PushEnable(false);
			Document.World2UserMatrix = userToworld;
			Document.UndoHistory.PopEnable();
			#endregion restore matrix

			if(ret)
			{
				if(Document!=null)
					Document.RaiseActionEnd("CmdDim");
			}
			else if(Document!=null) 
				Document.RaiseActionError("CmdDim");

			return ret;
		}
        #endregion
		#region interface methods
				
		/// <summary>
		/// Creates a new point.
		/// </summary>
		/// <param name="doc">Related document.</param>
		/// <remarks>
		/// The method uses the document CurrentPointStyle, current points size and
		/// current point size are document properties.
		/// </remarks>
        public static void PointEx(vdDocument doc)
		{
			// Uses a throwaway command object for this document and passes null as the point.
			// Whether null leads to an interactive pick is left to IsObjectUser inside CmdPoint.
			vdCommandAction action = new vdCommandAction(doc);
			action.CmdPoint(null);
		}
		
		/// <summary>
		/// Creates a new point. 
		/// </summary>
		/// <param name="point">A gPoint in user coordinate system for the point.</param>
		/// <returns>True if have successfully create the point.</returns>
		/// <remarks>
		/// The method uses the document CurrentPointStyle, current points size and
		/// current point size are document properties.
		/// </remarks>
        public bool CmdPoint(Object point)
		{
			if(Document!=null)
				if(Document.RaiseActionStart("CmdPoint"))
					return false;
					
			gPoint place;
			// Asks for a location only when IsObjectUser accepts the argument; otherwise the
			// argument is used directly as a gPoint.
			if (IsObjectUser(point))
			{
				Prompt("Point:");
				StatusCode status = Document.ActionUtility.getUserPoint(out place);
				Prompt(null);
				if (status != StatusCode.Normal) goto exitfunction;	
			}
			else
				place = point as gPoint;
			
            vdFigures.vdPoint npoint = new vdFigures.vdPoint();
			npoint.SetUnRegisterDocument(Document);
			// Undo recording is disabled while defaults and the position are applied, and
			// re-enabled before the point is added to the layout and drawn.
			Document.UndoHistory.PushEnable(false);
			npoint.InitializeProperties();
			npoint.setDocumentDefaults();
			npoint.InsertionPoint = place;
			npoint.Transformby(Document.User2WorldMatrix);
			Document.UndoHistory.PopEnable();
			Document.ActionLayout.Entities.AddItem(npoint);
			Document.ActionDrawFigure(npoint);

			if(Document!=null)
				Document.RaiseActionEnd("CmdPoint");

			return true;

			exitfunction:
			if(Document!=null) Document.RaiseActionError("CmdPoint");
						
			return false;
		}

        #region View3D
        /// <summary>
        /// Each static wrapper in this region creates a command object for the given document and
        /// passes one fixed command string to View3D. The wrappers differ only in that string.
        /// </summary>
        public static void View3D_Render(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("RENDER");
        }
        public static void View3D_RenderOn(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("RENDERON");
        }
        public static void View3D_Shade(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("SHADE");
        }
        public static void View3D_ShadeOn(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("SHADEON");
        }
        public static void View3D_Hide(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("HIDE");
        }
        public static void View3D_Wire(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("WIRE");
        }
        public static void View3D_Wire2d(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("WIRE2D");
        }
        public static void View3D_Vrot(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VROT");
        }
        public static void View3D_VCrot(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VCROT");
        }
        public static void View3D_VWorld(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VWORLD");
        }
        public static void View3D_VBottom(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VBOTTOM");
        }
        public static void View3D_VTop(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VTOP");
        }
        public static void View3D_VBack(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VBACK");
        }
        public static void View3D_VFront(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VFRONT");
        }
        public static void View3D_VLeft(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VLEFT");
        }
        public static void View3D_VRight(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VRIGHT");
        }
        public static void View3D_VINE(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VINE");
        }
        public static void View3D_VINW(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VINW");
        }
        public static void View3D_VISE(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VISE");
        }
        public static void View3D_VISW(vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            action.View3D("VISW");
        }
        #endregion

		#endregion
		}
		#endregion
}
