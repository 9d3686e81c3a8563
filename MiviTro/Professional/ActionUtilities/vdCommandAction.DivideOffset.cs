/*
 * Implements divide and offset commands that work on a single curve of the document's action
 * layout. Each Cmd method raises an action-start event, takes the curve and its numeric input
 * either from the user (when IsObjectUser accepts the argument) or from the argument itself, and
 * then changes the layout inside an undo group. It finishes by raising ActionEnd or ActionError.
 * CmdDivideToCurves breaks the curve in place, CmdDivide replaces it with a polyline,
 * CmdDivideToPoints adds point entities, and CmdOffset adds offset copies on a chosen side. The
 * static Ex helpers build a command object for a document and call a command with null arguments.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using MiviTro.Serialize;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
	{
		/// <summary>
		/// Breaks the curve at its division points, so it becomes a chain of separate curves, and
		/// returns true when the break loop finishes.
		/// </summary>
		public bool CmdDivideToCurves(Object entity,Object numSegments)
		{
			// A true result from RaiseActionStart cancels the command before any input is
			// requested.
			if (Document!=null && Document.RaiseActionStart("CmdDivideToCurves"))
			{
				return false;
			}
			StatusCode ret;
			vdFigure fig;
			vdCurve curve;
			gPoint pnt=null;
			if (IsObjectUser(entity))
			{
				this.Prompt("Select Entity:");
				ret=Document.ActionUtility.getUserEntity(out fig,out pnt,vdDocument.LockLayerMethodEnum.EnableAll);
				this.Prompt(null);
				// Any status other than a left click fails the command, and so does a selection
				// that is not a vdCurve.
				if (ret!=StatusCode.MouseLeftPressed || !(fig is vdCurve))
				{
					if (Document!=null)
					{
						Document.UndoHistory.StoreUndoGroup(false,"DIVIDETOCURVES");
						Document.RaiseActionError("CmdDivideToCurves");
					}
					return false;
				}
				curve=(vdCurve)fig;
			}
			else
			{
				// Both type tests must pass, so null or any non-curve object fails here.
				if (!(entity is vdFigure) || !(entity is vdCurve))
				{
					if (Document!=null)
					{
						Document.UndoHistory.StoreUndoGroup(false,"DIVIDETOCURVES");
						Document.RaiseActionError("CmdDivideToCurves");
					}
					return false;
				}
				curve=(vdCurve)entity;
			}
			int numSeg;
			if (IsObjectUser(numSegments))
			{
				Prompt("Number Of Segments:");
				ret=Document.ActionUtility.getUserInt(out numSeg);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed)
				{
					if (Document!=null)
					{
						Document.UndoHistory.StoreUndoGroup(false,"DIVIDETOCURVES");
						Document.RaiseActionError("CmdDivideToCurves");
					}
					return false;
				}
			}
			else
			{
				// numSegments must be a boxed int; any other boxed type makes this cast throw.
				numSeg=(int)numSegments;
			}
			// The undo group opens before the first change, and every exit after this point closes
			// it with StoreUndoGroup(false).
			Document.UndoHistory.StoreUndoGroup(true,"DIVIDETOCURVES");			
			bool EnableFullCircleArc=Document.EnableFullCircleArc;
			gPoints pnts=new gPoints();
			pnts=curve.Divide(numSeg);
			// An arc whose fixed start and end angles are equal spans a full turn, for example
			// start 1.0 and end 1.0. It is divided as a circle with the same center and radius so
			// the points cover all 360 degrees, and its angles are reset to 0..2π.
			if (curve is vdArc && EnableFullCircleArc)
			{
				vdArc arc=curve as vdArc;
				if (Globals.AreEqual(Globals.FixAngle(arc.StartAngle),Globals.FixAngle(arc.EndAngle),Globals.DefaultAngularEquality))
				{
					vdCircle cir=new vdCircle(Document,arc.Center,arc.Radius);
					pnts=cir.Divide(numSeg);
					arc.StartAngle=0;
					arc.EndAngle=Math.PI*2;
				}
			}
			// At least two division points are needed to make any cut.
			if (pnts!=null && pnts.Count>=2)
			{
				vdCurve k=curve;
				// Each Break splits the current piece at one point, and the returned remainder
				// becomes k for the next cut. With 5 points, cuts are attempted at indices 0 to 3,
				// and the last point is never used. For an ellipse, index 0 is skipped, so the
				// cuts start at pnts[1].
				for (int i = 0; i < pnts.Count - 1; i++)
				{
					if (i==0 && k is vdEllipse)
						continue;
					if (k==null)
						continue;
					vdFigure fig1;
					// Passing the same point as both break points splits the curve at that single
					// location.
					k.Break(pnts[i],pnts[i],out fig1);
					if (fig1!=null)
					{
						// A piece that is not a curve stops the loop with an error, and any cuts
						// already made stay inside the closed undo group.
						if (!(fig1 is vdCurve))
						{
							if (Document!=null)
							{
								Document.UndoHistory.StoreUndoGroup(false,"DIVIDETOCURVES");
								Document.RaiseActionError("CmdDivideToCurves");
							}
							return false;
						}
						k=fig1 as vdCurve;
						// If the first piece is a full-turn arc, its angles are normalized the
						// same way as the source arc.
						if (i==0 && fig1 is vdArc)
						{
							vdArc fig2=fig1 as vdArc;
							if (Globals.AreEqual(Globals.FixAngle(fig2.StartAngle),Globals.FixAngle(fig2.EndAngle),Globals.DefaultAngularEquality))
							{
								fig2.StartAngle=0;
								fig2.EndAngle=Math.PI*2;
							}
						}
						Document.ActionDrawFigure(fig1);
						k.Invalidate();
					}
				}
				if (Document!=null)
				{
					Document.UndoHistory.StoreUndoGroup(false,"DIVIDETOCURVES");
					Document.RaiseActionEnd("CmdDivideToCurves");
				}
				return true;
			}
			if (Document!=null)
			{
				Document.UndoHistory.StoreUndoGroup(false,"DIVIDETOCURVES");
				Document.RaiseActionError("CmdDivideToCurves");
			}
			return false;
		}

		/// <summary>
		/// Divides a user selected curve and replaces it with a polyline through the points of division
		/// </summary>
		public static void DivideEx(vdDocument doc)
		{
			vdCommandAction cmd=new vdCommandAction(doc);
			cmd.CmdDivide(null,null);
		}

		/// <summary>
		/// Executes the divide command
		/// </summary>
		/// <param name="entity">The object to divide</param>
		/// <param name="numSegments">The number of segments</param>
		public bool CmdDivide(Object entity,Object numSegments)
		{
			if (Document!=null && Document.RaiseActionStart("CmdDivide"))
			{
				return false;
			}
			StatusCode ret;
			vdFigure fig;
			vdCurve curve;
			gPoint pnt=null;
			if (IsObjectUser(entity))
			{
				this.Prompt("Select Entity:");
				ret=Document.ActionUtility.getUserEntity(out fig,out pnt,vdDocument.LockLayerMethodEnum.EnableAll);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed || !(fig is vdCurve))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdDivide");
					return false;
				}
				curve=(vdCurve)fig;
			}
			else
			{
				if (!(entity is vdFigure) || !(entity is vdCurve))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdDivide");
					return false;
				}
				curve=(vdCurve)entity;
			}
			int numSeg;
			if (IsObjectUser(numSegments))
			{
				Prompt("Number Of Segments:");
				ret=Document.ActionUtility.getUserInt(out numSeg);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed)
				{
					if (Document!=null)
						Document.RaiseActionError("CmdDivide");
					return false;
				}
			}
			else
			{
				numSeg=(int)numSegments;
			}
			// A vdImage never reaches Divide and ends in ActionError. An ellipse counts as closed
			// only when its start and end angles are exactly equal, with no tolerance.
			bool closed=false;
			if (!(curve is vdImage))
			{
				if (curve is vdPolyline)
				{
					closed=((vdPolyline)curve).Flag==VdConstPlineFlag.PlFlagCLOSE;
				}
				else if (curve is vdCircle)
				{
					closed=true;
				}
				else if (curve is vdRect)
				{
					closed=true;
				}
				else if (curve is vdEllipse)
				{
					vdEllipse ell=curve as vdEllipse;
					closed=ell.StartAngle==ell.EndAngle;
				}
				gPoints pnts=new gPoints();
				pnts=curve.Divide(numSeg);
				if (pnts!=null && pnts.Count>=2)
				{
					// The polyline is initialized without a registered owner, given the curve's
					// properties by MatchProperties, and its vertex list is then cleared before
					// the points are copied in.
					vdPolyline pl=new vdPolyline();
					Document.UndoHistory.StoreUndoGroup(true,"DIVIDE");
					pl.SetUnRegisterDocument(Document);
					pl.InitializeProperties();
					pl.setDocumentDefaults();
					pl.MatchProperties(curve,null);
					pl.VertexList.RemoveAll();
					foreach (gPoint ppp in pnts)
					{
						pl.VertexList.Add(ppp);
					}
					// On a closed curve the last division point coincides with the first, so it is
					// removed and the CLOSE flag draws the closing segment instead.
					if (closed)
					{
						pl.VertexList.RemoveAt(pl.VertexList.Count-1);
						pl.Flag=VdConstPlineFlag.PlFlagCLOSE;
					}
					else
					{
						pl.Flag=VdConstPlineFlag.PlFlagOPEN;
					}
					// The new polyline is added to the layout and the source curve is marked
					// Deleted in the same undo group, so a single undo restores the original.
					Document.ActionLayout.Entities.AddItem(pl);
					Document.ActionDrawFigure(pl);
					curve.Invalidate();
					curve.Deleted=true;
					Document.UndoHistory.StoreUndoGroup(false,"DIVIDE");
					if (Document!=null)
					{
						Document.RaiseActionEnd("CmdDivide");
					}
					return true;
				}
			}
			if (Document!=null)
				Document.RaiseActionError("CmdDivide");
			return false;
		}
		/// <summary>
		/// Runs CmdDivideToPoints for the given document with null arguments.
		/// </summary>
		public static void DivideToPointsEx(vdDocument doc)
		{
			vdCommandAction cmd=new vdCommandAction(doc);
			cmd.CmdDivideToPoints(null,null);
		}
		/// <summary>
		/// Leaves the curve unchanged and adds one vdPoint entity at each division point, all
		/// inside a single undo group.
		/// </summary>
		public bool CmdDivideToPoints(Object entity,Object numSegments)
		{
			if (Document!=null && Document.RaiseActionStart("CmdDivideToPoints"))
			{
				return false;
			}
			StatusCode ret;
			vdFigure fig;
			vdCurve curve;
			gPoint pnt=null;
			if (IsObjectUser(entity))
			{
				this.Prompt("Select Entity:");
				ret=Document.ActionUtility.getUserEntity(out fig,out pnt,vdDocument.LockLayerMethodEnum.EnableAll);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed || !(fig is vdCurve))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdDivideToPoints");
					return false;
				}
				curve=(vdCurve)fig;
			}
			else
			{
				if (!(entity is vdFigure) || !(entity is vdCurve))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdDivideToPoints");
					return false;
				}
				curve=(vdCurve)entity;
			}
			int numSeg;
			if (IsObjectUser(numSegments))
			{
				Prompt("Number Of Segments:");
				ret=Document.ActionUtility.getUserInt(out numSeg);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed)
				{
					if (Document!=null)
						Document.RaiseActionError("CmdDivideToPoints");
					return false;
				}
			}
			else
			{
				numSeg=(int)numSegments;
			}
			bool closed=false;
			if (!(curve is vdImage))
			{
				if (curve is vdPolyline)
				{
					closed=((vdPolyline)curve).Flag==VdConstPlineFlag.PlFlagCLOSE;
				}
				else if (curve is vdCircle)
				{
					closed=true;
				}
				else if (curve is vdRect)
				{
					closed=true;
				}
				else if (curve is vdEllipse)
				{
					vdEllipse ell=curve as vdEllipse;
					closed=ell.StartAngle==ell.EndAngle;
				}
				gPoints pnts=new gPoints();
				pnts=curve.Divide(numSeg);
				if (pnts!=null && pnts.Count>=2)
				{
					// A closed curve ends where it starts, so its last division point is dropped.
					if (closed) pnts.RemoveLast();
					Document.UndoHistory.StoreUndoGroup(true,"CmdDivideToPoints");
					foreach (gPoint ppp in pnts)
					{
						vdPoint p=new vdPoint(Document);
						// A new gPoint is built from ppp, so the entity does not hold the instance
						// stored in pnts.
						p.InsertionPoint=new gPoint(ppp);
						Document.ActionLayout.Entities.AddItem(p);
						Document.ActionDrawFigure(p);
					}
					Document.UndoHistory.StoreUndoGroup(false,"CmdDivideToPoints");
					if (Document!=null)
					{
						Document.RaiseActionEnd("CmdDivideToPoints");
					}
					return true;
				}
			}
			if (Document!=null)
				Document.RaiseActionError("CmdDivideToPoints");
			return false;
		}
		
		/// <summary>
		/// Returns a vdPolyline.
		/// </summary>
		/// <returns>Returns a vdPolyline.</returns>
		public vdPolyline getUserPolyline()
		{
			return this.getUserPolyline(false);
		}

		/// <summary>
		/// Adds offset copies of a curve at a distance on the side of a picked point. The distance
		/// used is stored in Document.OffsetDistance.
		/// </summary>
		public bool CmdOffset(Object entity,Object dist,Object side)
		{
			if (Document!=null && Document.RaiseActionStart("CmdOffset"))
			{
				return false;
			}
			StatusCode ret;
			vdFigure fig;
			vdCurve curve;
			gPoint pnt=null;
			if (IsObjectUser(entity))
			{
				this.Prompt("Select Entity:");
				ret=Document.ActionUtility.getUserEntity(out fig,out pnt,vdDocument.LockLayerMethodEnum.EnableAll);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed || !(fig is vdCurve))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdOffset");
					return false;
				}
				curve=(vdCurve)fig;
			}
			else
			{
				if (!(entity is vdFigure) || !(entity is vdCurve))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdOffset");
					return false;
				}
				curve=(vdCurve)entity;
			}
			
			double distanse;
			if (IsObjectUser(dist))
			{
				double olddist=Document.OffsetDistance;
				// The prompt shows the previous offset distance, and that value is passed to
				// SetAcceptedStringValues.
				Document.Prompt(GlobalizedDictionary.Dictionary["Select Distance:"]+"("+olddist.ToString()+")");
				Document.ActionUtility.SetAcceptedStringValues(new string[]{},olddist);
				Object cmdVal = Document.ActionUtility.getUserDist(null);
				Document.Prompt(null);
				// Only a boxed double from getUserDist is accepted; null or any other result
				// fails.
				if (cmdVal == null || !(cmdVal is double))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdOffset");
					return false;
				}
				distanse=(double)cmdVal;
				Document.OffsetDistance=distanse;
			}
			else
			{
				// A distance supplied by the caller must be a boxed double, so a boxed int also
				// fails here.
				if (!(dist is double) || !(dist is double))
				{
					if (Document!=null)
						Document.RaiseActionError("CmdOffset");
					return false;
				}
				distanse=(double)dist;
				Document.OffsetDistance=distanse;
			}
			gPoint pnt2;
			if (IsObjectUser(side))
			{
				this.Prompt("Select Side to Offset:");
				// ActionOffset runs as an interactive action, and ActionWaitToFinish blocks until
				// it ends. The picked point is read from action.Value.
				MiviTro.Professional.ActionUtility.ActionOffset action=new MiviTro.Professional.ActionUtility.ActionOffset(this.Document.ActiveLayOut,curve,distanse);
				Document.ActionAdd(action);
				ret=Document.ActionWaitToFinish(action,true);
				this.Prompt(null);
				if (ret!=StatusCode.MouseLeftPressed)
				{
					if (Document!=null)
						Document.RaiseActionError("CmdOffset");
					return false;
				}
				pnt2=action.Value as gPoint;
			}
			else
			{
				if (side==null)
				{
					if (Document!=null)
						Document.RaiseActionError("CmdOffset");
					return false;
				}
				// Any non-null side that is not a gPoint leaves pnt2 null.
				pnt2=side as gPoint;
			}
			if (!(curve is vdImage))
			{
				// The picked point is moved to world space, projected onto the curve's own plane
				// by zeroing its ECS z, and moved back to world space, so the side test ignores
				// height above the curve.
				gPoint pnt3=Document.User2WorldMatrix.Transform(pnt2);
				Matrix ecs=curve.ECSMatrix;
				Matrix ic=ecs.GetInvertion();
				gPoint pp=vdLayout.WorldToRealECSPoint(pnt3,ic);
				pp.z=0;
				pnt3=ecs.Transform(pp);
				// The factor returned by TestOffsetSide scales the distance and selects the side;
				// for example, a factor of -1 turns 2.5 into -2.5.
				distanse*=curve.TestOffsetSide(pnt3);
				// When getOffsetCurve returns null, nothing is added, yet the command still raises
				// ActionEnd and returns true.
				vdCurves offsets=curve.getOffsetCurve(distanse);
				if (offsets!=null)
				{
					Document.UndoHistory.StoreUndoGroup(true,"OFFSET");
					foreach (vdCurve offcurve in offsets)
					{
						// Each offset curve has its owner cleared before the layout's entity list
						// takes it.
						offcurve.InternalSetOwner(null);
						Document.ActionLayout.Entities.AddItem(offcurve);
						Document.ActionDrawFigure(offcurve);
					}
					Document.UndoHistory.StoreUndoGroup(false,"OFFSET");
				}
				if (Document!=null)
				{
					Document.RaiseActionEnd("CmdOffset");
				}
				return true;
			}
			if (Document!=null)
				Document.RaiseActionError("CmdOffset");
			return false;
		}
		/// <summary>
		/// Executes the polyline command
		/// </summary>
		public static void PolylineEx(vdDocument doc)
		{
			vdCommandAction cmd=new vdCommandAction(doc);
			cmd.CmdPolyLine(null);
		}
	}
}
