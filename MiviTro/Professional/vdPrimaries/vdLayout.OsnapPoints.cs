/*
 * Finds the object-snap candidates around a cursor pixel for this layout and returns them as an
 * OsnapPoints collection. An optional depth-buffer pass can produce a single near-depth point.
 * Unless that point is the only mode requested, the figures under the pick box are gathered:
 * either the action's existing selection or a fresh Select3d scan, then filtered for object snaps.
 * Candidates then come from the action's extension marks, its temporary osnaps, each figure's own
 * snap points per requested mode, and intersections between stacked figures. Every loop shares one
 * time budget and a message-queue check, so a long scan can stop early with DrawStatus set to
 * BreakOn. Document actions stay frozen during the scan, and the static intersection view matrix
 * is swapped under a lock and then restored.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Drawing;

using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.WinMessages;

namespace MiviTro.Professional.vdPrimaries
{
	public partial class vdLayout : vdPrimary, MiviTro.Professional.UndoRedo.IInvalidate, IvdLayout, IvdRenderingView, IgrPrinterProperties, MiviTro.Render.IHasDocument, MiviTro.Actions.IBaseActionContainer, MiviTro.Render.Ilayout
	{
		#region Private Functions
		/// <summary>
		/// Pt and SelectingSize are in pixels. pickpoi is in view coordinates, because View2PixelI
		/// converts it back to pixels. LastPoi is the default reference point handed to each
		/// figure. ApparentEntitity is only read for ParallelLines. BreakOnMessage turns on
		/// interruption by pending window messages and the maximum osnap count. Action, when
		/// present, supplies the selection, the extension marks and the temporary osnaps.
		/// </summary>
		private OsnapPoints GetOsnapPoints(Point Pt, int SelectingSize, gPoint pickpoi, gPoint LastPoi, OsnapMode mode, OsnapPoint ApparentEntitity, bool BreakOnMessage, BaseAction Action, bool isIdle)
		{
			if (mode == OsnapMode.NoOsnap)
				return null;

			// HasFlag means any mask that includes TempOsnap gives no result, even when other
			// modes are combined with it.
			if (mode.HasFlag( OsnapMode.TempOsnap))
				return null;
			if (pickpoi == null)
				return null;

			MiviTro.Render.vdRender r = Document.ActiveRender;
			vdRender.DrawStatus DrawStatus = vdRender.DrawStatus.Init;
			vdRender.DrawStatus status = vdRender.DrawStatus.Init;
			// The pick tolerance is the world size of SelectingSize pixels. For example, PixelSize
			// 0.01 with SelectingSize 10 gives 0.1. The maximum count is DefaultMaximumOsnaps only
			// when breaking on messages, otherwise 0.
			vdOsnapPoints osnapPts = new vdOsnapPoints(Document, pickpoi, ( BreakOnMessage ?  OsnapPoints.DefaultMaximumOsnaps: 0), r.PixelSize * SelectingSize,r.PixelSize);
			osnapPts.Location = Pt;
			osnapPts.RenderingObject = r;
			// The box is centred on Pt. For SelectingSize 9, (int)4.5 gives 4, so the box starts 4
			// pixels left of and above Pt and spans 9 pixels.
			Rectangle selectRect = new Rectangle(Pt.X - (int)(SelectingSize * 0.5), Pt.Y - (int)(SelectingSize * 0.5), SelectingSize, SelectingSize);
			// With value 0, every IsMessageQueEmpty call below is made without a break method, so
			// only BreakOnMessage enables Both.
			MessageManager.BreakMessageMethod breakmethod = 0;
			if (BreakOnMessage)
				 breakmethod = MessageManager.BreakMessageMethod.Both;

			// Window handle whose message queue is polled by every break check in this method.
			IntPtr controlHandle = ((vdRender)ActiveActionRender).WindowControlHandle;

			PickEntityMode SelectType = Document.GetEntitySelectMode(r);

			OsnapPoint nearestDepthOsnap = null;
			bool nearestDepthOnly = false;
			// The depth pass runs only for the ObjectGeometricThenShaded select mode, and only
			// when the NearDepthSelection bits are all set in mode.
			if (SelectType == PickEntityMode.ObjectGeometricThenShaded && (mode & OsnapMode.NearDepthSelection) == OsnapMode.NearDepthSelection)
			{
				gPoint nearestDepth = null;
				// status keeps the depth pass result separately, so an interruption here is merged
				// into drawstatus2 later even though DrawStatus is overwritten.
				gPoint cpoint = r.GetNearestDepthAtPixel(Pt, SelectingSize, BreakOnMessage, ref status);
				DrawStatus = status;
				if (cpoint != null)
				{
					// Unless the lock-layer method includes EnableGetObjectSnap, a depth hit whose
					// pixel ID has its lowest bit set is dropped.
					if ((Document.LockLayerMethod & MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableGetObjectSnap) == 0)
					{
						uint currentSelectedID = r.GetIdAtPixel((int)cpoint.x, (int)cpoint.y);
						if ((currentSelectedID & 1u) != 0u)
						{
							cpoint = null;
						}
					}
					if (cpoint != null)
						nearestDepth = r.View2Worldmatrix.Transform(r.UnprojectPixel2View(cpoint + new gPoint(r.UpperLeft.X, r.UpperLeft.Y)));
				}
				if (nearestDepth != null)
				{
					nearestDepthOsnap = new OsnapPoint(nearestDepth, OsnapMode.NearDepthSelection, r.CurrentMatrix, Matrix.Identity, OsnapPoint.PointCoordSystem.World, this, r);
					// When mode is exactly NearDepthSelection, the whole entity scan below is
					// skipped and the depth point becomes the only candidate, added near the end.
					nearestDepthOnly = mode == OsnapMode.NearDepthSelection;
				}
			}
			if (!nearestDepthOnly)
			{
				RenderSelect.RenterSelectObjectArray selectedObjects = null;
				vdFigure mparent = null;
				// Paired with PopFreezeActions at the end of this block. The loops below leave
				// only through break, so every path through the block reaches the pop.
				Document.PushFreezeActionsTrue();
				if (Action != null)
				{
					// The action's selection and its draw status are reused. Select3d runs again
					// only when that status is Successed but no selection is stored.
					selectedObjects = Action.SelectedEntities;
					DrawStatus = Action.MouseArgs.EntityDrawStatus;
					if (DrawStatus == vdRender.DrawStatus.Successed && selectedObjects == null)
						DrawStatus = Select3d(true, vdglTypes.ScanFlag.Hashed, mode, null, Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableGetObjectSnap, Pt, SelectingSize, BreakOnMessage, out selectedObjects);
				}
				else
				{
					DrawStatus = Select3d(true, vdglTypes.ScanFlag.Hashed, mode, null, Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableGetObjectSnap, Pt, SelectingSize, BreakOnMessage, out selectedObjects);
				}
				selectedObjects = getFilterSelect( selectedObjects, MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableGetObjectSnap, MiviTro.Professional.Constants.VdConstFilterFig.FILTERFIG_OBJECT_SNAPS );
				
				// drawstatus2 keeps any interruption from the selection or depth passes.
				// DrawStatus is reset so the time checks of the next phase start fresh.
				vdRender.DrawStatus drawstatus2 = DrawStatus;
				if (drawstatus2 != vdRender.DrawStatus.BreakOn && status == vdRender.DrawStatus.BreakOn)
					drawstatus2 = vdRender.DrawStatus.BreakOn;

				DrawStatus = vdRender.DrawStatus.Init;
				// Each break test means: already BreakOn, or more than breakOn milliseconds have
				// passed since ticks2 while the queue of controlHandle holds a message. The &&
				// binds tighter than the ||.
				int ticks2 = Environment.TickCount;
				int breakOn = 20;
				breakOn = Document.GlobalRenderProperties.TimerBreakForSelect;

				if (Action != null)
				{
					// Pick box rebuilt around pickpoi in pixels. Temporary osnaps are tested
					// against it further down.
					Point locationPixel = r.View2PixelI(pickpoi);
					Rectangle SelectingRect = new Rectangle(locationPixel.X - SelectingSize / 2, locationPixel.Y - SelectingSize / 2, SelectingSize, SelectingSize);
					vdArray<OsnapPoint> newOnaps = new vdArray<OsnapPoint>();
					// Half the pick box, in world units. Both extension tests use it.
					double deviation = r.PixelSize * SelectingSize / 2.0;
					foreach (OsnapPoint extMark in Action.ExtensionMarks)
					{
						if (DrawStatus == vdRender.DrawStatus.BreakOn || (Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false)
						{
							DrawStatus = vdRender.DrawStatus.BreakOn;
							break;
						}
						gPoint respt = null;
						//[extensions]
						if ((mode & OsnapMode.Extension) != 0 && extMark.Mode == OsnapMode.Extension && extMark.ObjectSnap is ISegment)
						{
							ISegment segmn = extMark.ObjectSnap as ISegment;
							Matrix world2objMat = segmn.ECSMatrix.GetInvertion();
							Matrix obj2worldMat = extMark.Object2World;
							Matrix world2OsnapMat = obj2worldMat.GetInvertion();
							// Despite the name, this maps the mark's object coordinates into view
							// coordinates. Osnapobj2Screen is the same product, and its inverse
							// takes view points back to the mark's object coordinates.
							Matrix world2ScreenMatrx = obj2worldMat * r.CurrentMatrix;
							Matrix Osnapobj2Screen = extMark.Object2World * r.CurrentMatrix;
							Matrix screenOsnapobj2World = Osnapobj2Screen.GetInvertion();

							if (extMark.ObjectSnap is ILineSegment)
							{
								ILineSegment line = extMark.ObjectSnap as ILineSegment;
								gPoint sPt = world2ScreenMatrx.Transform(line.StartPoint);
								gPoint ePt = world2ScreenMatrx.Transform(line.EndPoint);

								// The line's endpoints are moved into view space first, so the
								// distance to pickpoi compares like with like against deviation.
								if (Globals.distPointFromLine(pickpoi, sPt, ePt, true) < deviation)
								{
									if (!Action.IsOrthoPointFixed && !Action.IsPolarTrackOn  || Action.ReferencePoint == null)//the orthmode is off
									{
										// With no fixed ortho point and no polar tracking, or with
										// no reference point at all, the candidate is the nearest
										// point on the line to the pick. getLineZatXY is applied
										// to it before it is mapped to world.
										gPoint worldPt = Globals.LineNearestTo(sPt, ePt, pickpoi, false, true, false);
										Globals.getLineZatXY(sPt, ePt, worldPt);
										respt = r.View2Worldmatrix.Transform(worldPt);
										// CustomData keeps the originating mark on the new
										// candidate.
										newOnaps.AddItem(new OsnapPoint(respt, extMark.Mode, extMark.Object2World * r.CurrentMatrix, extMark.Object2World, OsnapPoint.PointCoordSystem.World, extMark.ObjectSnap, osnapPts.RenderingObject as IvdRenderViewProperties) { CustomData = extMark });


									}
									else//has refpoint and orthmod on  or polartrack
									{
										// In ortho or polar mode the work happens in the mark's
										// object coordinates. The line is intersected with the
										// line from the reference point through the ortho point,
										// and a candidate is added only when an intersection
										// exists.
										sPt = line.StartPoint;
										ePt = line.EndPoint;
										gPoint refpt = world2OsnapMat.Transform(Action.ReferencePoint);
										gPoint ort = world2OsnapMat.Transform(Action.OrthoPoint);
										gPoint resPt = new gPoint();
										int intersections = Globals.IntersectionLL2D(sPt, ePt, refpt, ort, resPt);
										if (intersections > 0)
										{
											respt = obj2worldMat.Transform(resPt);
											newOnaps.AddItem(new OsnapPoint(respt, extMark.Mode, extMark.Object2World * r.CurrentMatrix, extMark.Object2World, OsnapPoint.PointCoordSystem.World, extMark.ObjectSnap, osnapPts.RenderingObject as IvdRenderViewProperties) { CustomData = extMark });
										}

									}
								}
							}
							else if (extMark.ObjectSnap is IArcSegment)
							{
								IArcSegment arc = extMark.ObjectSnap as IArcSegment;
								gPoint arcCenterInObjectECS = world2objMat.Transform(arc.Center);
								// The pick point is placed on the z=0 plane of the mark's object,
								// as seen through the view, and then brought into object
								// coordinates.
								gPoint pickPointOnObjectECS = Globals.getPlaneZatXY(Osnapobj2Screen, pickpoi, 0);
								pickPointOnObjectECS = screenOsnapobj2World.Transform(pickPointOnObjectECS);
								// The pick must lie within deviation of the circle. For example,
								// radius 5 with deviation 0.1 accepts a pick at distance 5.07 from
								// the centre and rejects one at 5.2.
								if (Globals.AreEqual(arcCenterInObjectECS.Distance2D(pickPointOnObjectECS) - arc.Radius, 0.0d, deviation))
								{
									gPoint res = new gPoint();
									gPoint res2 = new gPoint();
									gPoint ref1 = arcCenterInObjectECS;
									gPoint ref2 = pickPointOnObjectECS;
									// By default the intersecting line runs radially from the
									// centre through the pick point. In ortho or polar mode with a
									// reference point, it is the reference-to-ortho line instead.
									if (Action.IsOrthoPointFixed || Action.IsPolarTrackOn)
									{
										if (Action.ReferencePoint != null)
										{
											ref1 = world2OsnapMat.Transform(Action.ReferencePoint);//Ref. point in ExtensionMark Object coords
											ref2 = world2OsnapMat.Transform(Action.OrthoPoint);//Ortho Point in ExtensionMark  Object Coords
										}
									}

									int intersections = 0;
									intersections = Globals.IntersectionLC2D(ref1, ref2, arcCenterInObjectECS, arc.Radius, res, res2);
									// When there are two intersections, the one nearer the pick
									// point is kept.
									if (intersections > 1)
										if (pickPointOnObjectECS.Distance2D(res2) < pickPointOnObjectECS.Distance2D(res))
											res = res2;
									if (intersections > 0 && res != null)
									{
										// z is zeroed so the point stays on the arc's plane before
										// it is mapped to world.
										res.z = 0;
										respt = extMark.Object2World.Transform(res);
										newOnaps.AddItem(new OsnapPoint(respt, extMark.Mode, extMark.Object2World * r.CurrentMatrix, extMark.Object2World, OsnapPoint.PointCoordSystem.World, extMark.ObjectSnap, osnapPts.RenderingObject as IvdRenderViewProperties));
									}
								}
							}
						}

					}

					// Each pair of new extension candidates is intersected. Both members of a pair
					// are moved to the first point after shortByPointOrigin2d relative to pickpoi,
					// and each records the other as its ReferenceObjectSnap. A later pair that
					// includes the same candidate overwrites the earlier result.
					for (int i = 0; i < newOnaps.Count - 1; i++)
					{
						if (DrawStatus == vdRender.DrawStatus.BreakOn || (Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false)
						{
							DrawStatus = vdRender.DrawStatus.BreakOn;
							break;
						}
						OsnapPoint lineosnap = newOnaps[i];
						for (int j = i + 1; j < newOnaps.Count; j++)
						{
							// This break only leaves the inner loop. The outer loop sees BreakOn
							// on its next pass and stops as well.
							if (DrawStatus == vdRender.DrawStatus.BreakOn || (Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false)
							{
								DrawStatus = vdRender.DrawStatus.BreakOn;
								break;
							}
							OsnapPoint osnapExtLineOrArc = newOnaps[j];
							gPoints intresult = lineosnap.IntersectWith(osnapExtLineOrArc);
							if (intresult!=null)
							{
								r.CurrentMatrix.Transform(intresult);
								intresult.shortByPointOrigin2d(pickpoi);
								foreach (gPoint pt in intresult)
								{
									lineosnap.SetValue(pt.x, pt.y, pt.z);
									osnapExtLineOrArc.SetValue(pt.x, pt.y, pt.z);
									lineosnap.ReferenceObjectSnap = osnapExtLineOrArc;
									osnapExtLineOrArc.ReferenceObjectSnap=lineosnap;
									break;
								}
							}
						}

					}

					// Candidates are added only after the pairwise adjustment, and the scratch
					// list is then emptied.
					foreach (OsnapPoint aNew in newOnaps)
					{
						osnapPts.AddItem(aNew);
					}
					newOnaps.RemoveAll();

					foreach (OsnapPoint tempOsnap in Action.TemporaryOsnaps)
					{
						if (DrawStatus == vdRender.DrawStatus.BreakOn || (Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false)
						{
							DrawStatus = vdRender.DrawStatus.BreakOn;
							break;
						}

						gPoint worldRef = null;
						// A temporary osnap qualifies when its mode shares a flag with the
						// requested mode. It is kept when its OsnapSizeScaled marker square,
						// centred on its pixel, overlaps the pick box.
						if ((tempOsnap.Mode & mode) != OsnapMode.NoOsnap)
						{

							worldRef = tempOsnap.GetPosition(OsnapPoint.PointCoordSystem.World);
							var screenPoint = r.CurrentMatrix.Transform(worldRef);
							var localScreen = r.View2PixelI(screenPoint);
							Rectangle osnapRect = new Rectangle(localScreen.X - r.GlobalProperties.OsnapSizeScaled / 2, localScreen.Y - r.GlobalProperties.OsnapSizeScaled / 2, r.GlobalProperties.OsnapSizeScaled, r.GlobalProperties.OsnapSizeScaled);
							if (osnapRect.IntersectsWith(SelectingRect))
								osnapPts.AddItem(new OsnapPoint(worldRef, tempOsnap.Mode, tempOsnap.Object2World * r.CurrentMatrix, tempOsnap.Object2World, OsnapPoint.PointCoordSystem.World, tempOsnap.ObjectSnap, osnapPts.RenderingObject as IvdRenderViewProperties));
						}
					}
				}
				// Interruptions from every phase so far are folded into drawstatus2. DrawStatus
				// and the clock restart for the figure scan.
				if (DrawStatus == vdRender.DrawStatus.BreakOn || drawstatus2 == vdRender.DrawStatus.BreakOn)
					DrawStatus = vdRender.DrawStatus.BreakOn;
				drawstatus2 = DrawStatus;

				DrawStatus = vdRender.DrawStatus.Init;
				ticks2 = Environment.TickCount;
				if (selectedObjects != null)
				{
					// Globals.IntersectionViewMatrix is static, so it is set to the current view
					// matrix under the shared lock. The previous value is saved and put back
					// before the lock is released.
					lock (Globals.ThreadSafeStaticObject)
					{
						Matrix IntMatrix = Globals.IntersectionViewMatrix;
						Globals.IntersectionViewMatrix = new Matrix(r.CurrentMatrix);
						foreach (RenderSelect.RenterSelectObject selecObject in selectedObjects)
						{
							if (osnapPts.IsAllOsnapsFind || DrawStatus == vdRender.DrawStatus.BreakOn || ((Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false))
							{
								DrawStatus = vdRender.DrawStatus.BreakOn;
								break;
							}

							// mFigStackItem holds the figure stack of one selected object, each
							// entry with its own matrix. Index 0 is treated as the top figure.
							for (int i = 0; i < selecObject.mFigStackItem.Length; i++)
							{

								if (osnapPts.IsAllOsnapsFind || DrawStatus == vdRender.DrawStatus.BreakOn || ((Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false))
								{
									DrawStatus = vdRender.DrawStatus.BreakOn;
									break;
								}
								mparent = selecObject.mFigStackItem[i].mFigure as vdFigure;
								if (mparent != null)
								{
									Matrix ObjTrans = selecObject.mFigStackItem[i].mMatrix;

									// With ParallelLines and a figure as the apparent entity, the
									// regular modes are replaced by apparent intersections between
									// that entity and this figure. This runs only at stack index
									// 0, and only when the figure or its transform differs from
									// the apparent entity. Polyhatches are excluded on both sides.
									if ((mode & OsnapMode.ParallelLines) == OsnapMode.ParallelLines && ApparentEntitity != null && ApparentEntitity.ObjectSnap is vdFigure)
									{
										if ((!ReferenceEquals(ApparentEntitity.ObjectSnap, mparent) || !ObjTrans.Equals(ApparentEntitity.Object2view)) && i <= 0)
										{


											vdFigure otherFig = ApparentEntitity.ObjectSnap as vdFigure;
											if (otherFig != null && !(otherFig is vdPolyhatch) && !(mparent is vdPolyhatch))
											{//use intersection API

												gPoints intPts = new gPoints();
												intPts.MethodApplyFlag = gPoints.MethodApplyFlags.OnIntersectionPointCalculate;
												//transform the figure at the same plane with otherFig
												Matrix trans = mparent.ECSMatrix.GetInvertion() * ObjTrans * ApparentEntitity.Object2view.GetInvertion() * otherFig.ECSMatrix;



												vdFigure extParent = mparent;
												vdPolyline plineOfSegment = extParent as vdPolyline;
												if (plineOfSegment != null)
												{
													// For a polyline, only the figure of the picked
													// segment is intersected.
													extParent = plineOfSegment.GetFigureAtSegmentIndex(selecObject.segmentIndex);
												}
												if (extParent!=null)
												{
													if (!trans.IsUnitMatrix())
													{
														// A clone is transformed so the figure stored in the
														// document is left unchanged. No clone is made when
														// trans is the identity.
														extParent = (vdFigure)extParent.Clone(null, (byte)CloneUnFlags.Clone);
														extParent.Transformby(trans);
													}


													//we need to remove the transparency of overlapping figures. except the reference one.
													vdOsnapPoints.globalFlags |= 1;
													bool res = otherFig.IntersectWith(extParent, VdConstInters.VdIntExtendBoth, intPts);
													// XOR clears the bit that the |= above just set,
													// leaving the other bits as they were.
													vdOsnapPoints.globalFlags ^= 1;

													if (res)
													{
														foreach (gPoint pt in intPts)
														{
															//In intersect api result points are always at WCS
															osnapPts.AddItem(new OsnapPoint(pt, OsnapMode.IntersectionOSnap, ApparentEntitity.Object2view, otherFig.ECSMatrix, OsnapPoint.PointCoordSystem.World, new object[] { otherFig, selecObject.mFigStackItem[i].mFigure }, osnapPts.RenderingObject as IvdRenderViewProperties));
														}
													}
												}

											}
										}
									}
									else
									{
										// Each requested mode is taken separately in this order,
										// and the figure is asked once per selected segment.
										OsnapMode[] aosmodes = new[] { OsnapMode.Extension, OsnapMode.Center, OsnapMode.Endpoint, OsnapMode.Midpoint, OsnapMode.Node, OsnapMode.Perpendicular, OsnapMode.QuadrantOSnap, OsnapMode.Tangent, OsnapMode.ParallelLines, OsnapMode.Nearest, OsnapMode.Insert, OsnapMode.Top };

										foreach (OsnapMode os in aosmodes)
										{
											OsnapMode osmode = (mode & os);
											if (osmode != OsnapMode.NoOsnap)
											{
												OsnapPoints osnpts = osnapPts;
												// Extension results go into the action's
												// ExtensionMarks instead of the result. That
												// collection is what the extension pass above reads.
												if (osmode == OsnapMode.Extension)
												{
													if (Action == null)
														continue;//during dynamic extension cannot elicit another extension !!!
													else
														osnpts = Action.ExtensionMarks;
												}
												for (int s = 0; s < selecObject.segments.Count; s++)
												{
													if (osnapPts.IsAllOsnapsFind || DrawStatus == vdRender.DrawStatus.BreakOn || ((Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false))
													{
														DrawStatus = vdRender.DrawStatus.BreakOn;
														break;
													}
													bool isHandled = false;
													// Special case for dragging one grip of a single
													// line, or of a two-vertex straight polyline, while
													// Insert is requested. Grip 1 uses the start as
													// reference and grip 0 uses the end. Any other index
													// keeps LastPoi.
													if ((mode & OsnapMode.Insert) == OsnapMode.Insert && selecObject.segments.Count == 1 && Action is CmdMoveGripPoints)
													{
														CmdMoveGripPoints glipAction = Action as CmdMoveGripPoints;
														if (glipAction.GripIndexes.Count == 1 && glipAction.GripIndexes[0].Count == 1 && glipAction.GripIndexes[0].Count == 1 && glipAction.Selection.Count == 1)
														{
															if (glipAction.Selection[0] is vdLine)
															{
																vdLine line = glipAction.Selection[0] as vdLine;
																gPoint referenceP = LastPoi;
																if (glipAction.GripIndexes[0][0] == 1)
																{
																	referenceP = line.StartPoint;
																}
																else if (glipAction.GripIndexes[0][0] == 0)
																{
																	referenceP = line.EndPoint;
																}
																isHandled = mparent.getOsnapPoints(ObjTrans, osmode, pickpoi, referenceP, selecObject.segments[s].segmentIndex, osnpts);
															}
															else if (glipAction.Selection[0] is vdPolyline)
															{
																vdPolyline pl = glipAction.Selection[0] as vdPolyline;
																// Only a polyline with Flag 0, no spline, exactly
																// two vertices and a zero first bulge takes this
																// path.
																if (pl.Flag == 0 && pl.SPlineFlag == 0 && pl.VertexList.Count == 2 && pl.VertexList[0].Bulge == 0)
																{
																	gPoint referenceP = LastPoi;

																	if (glipAction.GripIndexes[0][0] == 1)
																	{
																		referenceP = pl.VertexList[0];
																	}
																	else if (glipAction.GripIndexes[0][0] == 0)
																	{
																		referenceP = pl.VertexList[1];
																	}
																	isHandled = mparent.getOsnapPoints(ObjTrans, osmode, pickpoi, referenceP, selecObject.segments[s].segmentIndex, osnpts);
																}
															}
														}
													}

													// Default query, used when the special case did not
													// apply or the figure returned false.
													if (!isHandled)
													{
														mparent.getOsnapPoints(ObjTrans, osmode, pickpoi,
															LastPoi, selecObject.segments[s].segmentIndex, osnpts);
													}
												}
											}
										}

										// When a polyline vertex is dragged with Nearest, the
										// figure is queried again using each neighbouring vertex,
										// moved to view space, as reference point. For example,
										// grip 3 of 5 vertices uses vertices 2 and 4, while grip 0
										// uses only vertex 1. The full mode mask is passed here,
										// not a single mode.
										if ((mode & OsnapMode.Nearest) == OsnapMode.Nearest && selecObject.segments.Count == 1 && Action is CmdMoveGripPoints)
										{
											CmdMoveGripPoints glipAction = Action as CmdMoveGripPoints;

											if (glipAction.GripIndexes.Count == 1 && glipAction.GripIndexes[0].Count == 1 && glipAction.Selection.Count == 1 && glipAction.Selection[0] is vdPolyline)
											{
												vdPolyline pl = glipAction.Selection[0] as vdPolyline;
												if (pl.SPlineFlag == 0)
												{
													int selectedGrip = glipAction.GripIndexes[0][0];
													if (selectedGrip < pl.VertexList.Count)
													{
														if (selectedGrip > 0)
														{
															mparent.getOsnapPoints(ObjTrans, mode, pickpoi, Document.World2ViewMatrix.Transform(pl.VertexList[selectedGrip - 1]), selecObject.segments[0].segmentIndex, osnapPts);
														}
														if (selectedGrip < pl.VertexList.Count - 1)
														{
															mparent.getOsnapPoints(ObjTrans, mode, pickpoi, Document.World2ViewMatrix.Transform(pl.VertexList[selectedGrip + 1]), selecObject.segments[0].segmentIndex, osnapPts);
														}
													}
												}
											}
										}

										if ((mode & OsnapMode.IntersectionOSnap) == OsnapMode.IntersectionOSnap)
										{
											if (i > 0)
												continue;//only the top figure

											vdFigure parent = mparent;
											// For a polyline, the figure at the picked segment is
											// intersected instead of the whole polyline.
											vdPolyline plineOfSegment = parent as vdPolyline;
											if (plineOfSegment != null)
											{
												parent = plineOfSegment.GetFigureAtSegmentIndex(selecObject.segmentIndex);
											}
											if (parent == null)
												continue;
											//get the osnaps of the intersections with figures that stack on top of it.
											foreach (RenderSelect.RenterSelectObject selecObject2 in selectedObjects)
											{
												if (osnapPts.IsAllOsnapsFind || DrawStatus == vdRender.DrawStatus.BreakOn || ((Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false))
												{
													DrawStatus = vdRender.DrawStatus.BreakOn;
													break;
												}
												for (int iiTemp = 0; iiTemp < selecObject2.mFigStackItem.Length; iiTemp++)
												{

													if (osnapPts.IsAllOsnapsFind || DrawStatus == vdRender.DrawStatus.BreakOn || ((Environment.TickCount - ticks2) > breakOn && MessageManager.IsMessageQueEmpty(controlHandle, breakmethod) == false))
													{
														DrawStatus = vdRender.DrawStatus.BreakOn;
														break;
													}
													vdFigure cfigure = selecObject2.mFigStackItem[iiTemp].mFigure as vdFigure;
													Matrix cmatrix = selecObject2.mFigStackItem[iiTemp].mMatrix;
													vdPolyline pl = cfigure as vdPolyline;
													if (pl != null)
													{
														cfigure = pl.GetFigureAtSegmentIndex(selecObject2.segmentIndex);
														vdCurve crv = cfigure as vdCurve;

														// The same polyline under the same transform is
														// handled as a self-intersection. A segment end that
														// is not one of the polyline's open ends (or any
														// segment end, if the polyline is closed) is
														// projected to pixels and added when it falls inside
														// selectRect.
														if (ReferenceEquals(pl, mparent) && (ObjTrans.Equals(cmatrix)))
														{
															bool atCurveEnds = false;
															if (crv != null)
															{
																gPoint startpt = null;
																gPoint endpt = null;
																gPoint parentstart = pl.getStartPoint();
																gPoint parentend = pl.getEndPoint();
																// The polyline counts as closed when its start point
																// equals its end point.
																bool isclosed = parentstart.AreEqual(parentend);
																gPoint curveEntPt = crv.getStartPoint();
																gPoint curveStartPt = crv.getEndPoint();
																if (isclosed ||
																!(curveEntPt.AreEqual(parentstart) || curveEntPt.AreEqual(parentend)))
																{
																	curveEntPt = selecObject2.mFigStackItem[iiTemp].mMatrix.Transform(curveEntPt);
																	startpt = r.View2PixelMatrix.projectTransform(curveEntPt);
																}
																if (isclosed ||
																	!(curveStartPt.AreEqual(parentstart) || curveStartPt.AreEqual(parentend)))
																{
																	curveStartPt = selecObject2.mFigStackItem[iiTemp].mMatrix.Transform(curveStartPt);
																	endpt = r.View2PixelMatrix.projectTransform(curveStartPt);
																}
																if (startpt != null)
																	if (selectRect.Contains((int)startpt.x, (int)startpt.y))
																	{
																		osnapPts.AddItem(new OsnapPoint(curveEntPt, OsnapMode.IntersectionOSnap, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.World, selecObject2.mFigStackItem[iiTemp].mFigure, osnapPts.RenderingObject as IvdRenderViewProperties));
																		atCurveEnds = true;
																	}
																if (endpt != null)
																	if (selectRect.Contains((int)endpt.x, (int)endpt.y))
																	{
																		osnapPts.AddItem(new OsnapPoint(curveStartPt, OsnapMode.IntersectionOSnap, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.World, selecObject2.mFigStackItem[iiTemp].mFigure, osnapPts.RenderingObject as IvdRenderViewProperties));
																		atCurveEnds = true;
																	}

															}
															// Once a segment end has been added, the
															// self-intersection search is skipped for this stack
															// item.
															if (atCurveEnds)
																continue;

															// The remaining candidates are the polyline's
															// self-intersection points that project inside
															// selectRect.
															gPoints sefintPts = pl.SelfIntersectPoints();
															if (sefintPts == null)
																continue;
															foreach (gPoint sefPt in sefintPts)
															{
																gPoint intPt = selecObject2.mFigStackItem[iiTemp].mMatrix.Transform(sefPt); //in wcs
																gPoint pixelpt = r.View2PixelMatrix.projectTransform(intPt);
																if (pixelpt != null)
																	if (selectRect.Contains((int)pixelpt.x, (int)pixelpt.y))
																	{
																		osnapPts.AddItem(new OsnapPoint(intPt, OsnapMode.IntersectionOSnap, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.World, selecObject2.mFigStackItem[iiTemp].mFigure, osnapPts.RenderingObject as IvdRenderViewProperties));
																	}
															}
															// Skips the general intersection below, so the
															// polyline is not intersected with itself.
															continue;
														}
													}

													if (cfigure != null)
													{
														//check that the ps figure and 
														//the figure (on top of it on stack)  are not the same.
														if (!ReferenceEquals(cfigure, mparent) || !(ObjTrans.Equals(cmatrix)))
														{
															// For other objects only their top stack figure is
															// used.
															if (iiTemp > 0)
																continue;
															gPoints intPts = new gPoints();
															intPts.MethodApplyFlag = gPoints.MethodApplyFlags.OnIntersectionPointCalculate;

															if (!(parent is vdPolyhatch) && !(cfigure is vdPolyhatch))
															{
																//transform the figure at the same plane with parent
																Matrix trans = cfigure.ECSMatrix.GetInvertion() * cmatrix * ObjTrans.GetInvertion() * mparent.ECSMatrix;
																if (!trans.IsUnitMatrix())
																{
																	cfigure = (vdFigure)cfigure.Clone(null, (byte)CloneUnFlags.Clone);
																	cfigure.Transformby(trans);
																}


																bool hasInterPt = parent.IntersectWith(cfigure, VdConstInters.VdIntExtendBoth, intPts);
																if (hasInterPt)
																{
																	foreach (gPoint ipt in intPts)
																	{
																		osnapPts.AddItem(new OsnapPoint(ipt, OsnapMode.IntersectionOSnap, ObjTrans, mparent.ECSMatrix, OsnapPoint.PointCoordSystem.World, new object[] { mparent, selecObject2.mFigStackItem[iiTemp].mFigure }, osnapPts.RenderingObject as IvdRenderViewProperties));
																		// Intersection points stop being added as soon as
																		// the collection reports it is full.
																		if (osnapPts.IsAllOsnapsFind)
																			break;
																	}
																}
															}
														}
													}
												}//for each parent figure in the list on top of the renter filgure 
											}//for each selected object
										}
										// A full collection also ends the mode loop for this stack
										// item.
										if (osnapPts.IsAllOsnapsFind)
											break;
									}
								}
							}
						}
						Globals.IntersectionViewMatrix = IntMatrix;
					}
				}
				// The figure-scan result is merged with the earlier phases, so any interruption
				// leaves DrawStatus at BreakOn.
				if (DrawStatus == vdRender.DrawStatus.BreakOn || drawstatus2 == vdRender.DrawStatus.BreakOn)
					DrawStatus = vdRender.DrawStatus.BreakOn;

			

				Document.PopFreezeActions();
			}

			// An uninterrupted scan marks the result as complete. An interrupted one leaves the
			// flag as it was.
			if (!osnapPts.IsAllOsnapsFind && DrawStatus != vdRender.DrawStatus.BreakOn)
				osnapPts.IsAllOsnapsFind = true;

			// Filtering by the applied sections and 3D visibility happens before the near-depth
			// point is appended, so that point is never filtered out.
			osnapPts.FilterOutSectionClipVisible_All(AppliedSections());
			osnapPts.FilterOut3dVisible_All();
			if (nearestDepthOsnap != null)
				osnapPts.AddItem(nearestDepthOsnap);
			// The interruption is reported back to the action only if its entity draw status was
			// still Init.
			if (Action != null && Action.MouseArgs.EntityDrawStatus == MiviTro.Render.vdRender.DrawStatus.Init && !osnapPts.IsAllOsnapsFind)
				Action.MouseArgs.EntityDrawStatus = MiviTro.Render.vdRender.DrawStatus.BreakOn;

			// null is returned only when nothing was found and the scan is incomplete. An
			// uninterrupted scan that finds nothing returns an empty collection.
			if (osnapPts.Count == 0 && !osnapPts.IsAllOsnapsFind)
				return null;

			return osnapPts;
		}
		#endregion
	}
}
