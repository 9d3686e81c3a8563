using System;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Professional.PropertyList;
using System.ComponentModel;
using System.Drawing.Design;
using MiviTro.Serialize;
using vdPolyline = MiviTro.Professional.vdFigures.vdPolyline;
using vdPoint = MiviTro.Professional.vdFigures.vdPoint;

namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	/// <para>	
	/// vdRect class represents a Rectangle of the MiviTro SDK object model. 
	/// The vdRect is an orthogonal Rectangle which can be rotated around the Z-axis of the object's space.
	/// vdRect does not support HatchProperties or transparency(Vertexes) separately for the drawing.
	/// vdRect supports grip edit and all the other standard editing commands.
	/// Use the StartUp helper class to create new instances of this class.
	/// </para>
	/// To add a vdRect to the drawing:
	/// [C#]
	/// <code>
	/// vdDocument myDocument;
	/// //We recommend you to use the StartUp class to create 
	/// //new instances of SDK objects.
	/// vdRect newObject = myDocument.StartUp.CreateObject(typeof(vdRect)) as vdRect;
	/// //Set the properties
	/// newObject.InsertionPoint=new gPoint();
	/// newObject.Width = 1;
	/// newObject.Height = 1;
	/// newObject.Rotation = 0;
	/// myDocument.ActiveLayOut.Entities.AddItem(newObject);
	/// </code>
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdRect))]
	[Guid("B061E902-6FDD-4245-BF27-70FBF51AB984")]
	public class vdRect : vdCurve, IvdHatchFigure, IvdRect, IvdAsPolyline
	{
		public vdRect(vdDocument doc)
			: this()
		{
			SetUnRegisterDocument(doc);
			setDocumentDefaults();
		}

		public vdRect(vdDocument doc, gPoint insertionpoint, double width, double height, double rotation)
			: this(doc)
		{
			this.InsertionPoint = insertionpoint;
			this.Rotation = rotation;
			Width = width;
			Height = height;
		}

		[IgnoreFromObjectWalker]
		private vdHatchProperties mHatchProperties;
		protected double mWidth = 1;
		protected double mHeight = 1;
		private gPoint mInsertionPoint;
		private double mRotation;

		public vdRect()
		{
			if (mHatchProperties != null) mHatchProperties.InternalSetOwner(this);
		}

		public override Box BoundingBox
		{
			get
			{
				if (mBoundBox.IsEmpty)
				{
					// The box is checked again under the lock so that two threads do not add
					// points to it at the same time.
					lock (this) //lock for thread syncronization.. for complete bounding initialization...
					{
						if (mBoundBox.IsEmpty)
						{
							mBoundBox.AddPoint(new gPoint());
							mBoundBox.AddPoint(new gPoint(Width, Height, 0));
							// The box is widened by half the pen width or the linetype height,
							// whichever is greater, so thick lines stay inside it.
							mBoundBox.AddWidth(Math.Max(PenWidth, CurrentLinetypeHeight()) / 2);
							mBoundBox.ExpandBy(Thickness);
							mBoundBox.TransformBy(ECSMatrix);
						}
						return mBoundBox;
					}
				}
				else return mBoundBox;
			}
		}

		/// <summary>
		/// ---------------
		/// Type -> gPoint
		/// ---------------
		/// Get/Set the lower left point of the rectangle in World Coordinate System(WCS).
		/// </summary>
		[Editor(typeof(vdPickPointDialog), typeof(UITypeEditor))]
		[GlobalizedDisplayName("InsertionPoint")]
		[GlobalizedCategory("Geometry")]
		[GlobalizedDescription("Get/Set the lower left point of the rectangle in World Coordinate System(WCS).")]
		[ScriptSerialize]
		public gPoint InsertionPoint
		{
			get
			{
				if (mInsertionPoint == null) mInsertionPoint = new gPoint();
				return mInsertionPoint;
			}
			set
			{
				// The value is copied into the existing point, so the caller's instance is never
				// kept and later changes to it do not move the rect.
				if (InsertionPoint.AreEqual(value))
					return;
				if (!RaiseOnBeforeModify("InsertionPoint", value)) return;
				AddHistory("InsertionPoint", value);
				InsertionPoint.CopyFrom(value);
				RaiseOnAfterModify("InsertionPoint");
			}
		}

		/// <summary>
		/// ---------------
		/// Type -> double
		/// ---------------
		/// Get/Set the width of the rectangle in drawing units.
		/// </summary>
		[Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(DoubleLinearConverter))]
		[GlobalizedDisplayName("Width")]
		[GlobalizedCategory("Geometry")]
		[GlobalizedDescription("Get/Set the width of the rectangle in drawing units.")]
		[ScriptSerialize]
		public virtual double Width
		{
			get { return mWidth; }
			set
			{
				if (Globals.AreEqualLength(Width, value)) return;
				if (!RaiseOnBeforeModify("Width", value)) return;
				AddHistory("Width", value);
				mWidth = value;
				RaiseOnAfterModify("Width");
			}
		}

		/// <summary>
		/// ---------------
		/// Type -> double
		/// ---------------
		/// Get/Set the height of the rectangle in drawing units.
		/// </summary>
		[Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(DoubleLinearConverter))]
		[GlobalizedDisplayName("Height")]
		[GlobalizedCategory("Geometry")]
		[GlobalizedDescription("Get/Set the height of the rectangle in drawing units.")]
		[ScriptSerialize]
		public virtual double Height
		{
			get { return mHeight; }
			set
			{
				if (Globals.AreEqualLength(Height, value)) return;
				if (!RaiseOnBeforeModify("Height", value)) return;
				AddHistory("Height", value);
				mHeight = value;
				RaiseOnAfterModify("Height");
			}
		}

		/// <summary>
		/// ---------------
		/// Type -> double
		/// ---------------
		/// Get/Set the vertical rotation angle in radians of the rectangle.
		/// </summary>
		[Editor(typeof(getAngleUITypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(DoubleAngularConverter))]
		[GlobalizedDisplayName("Rotation")]
		[GlobalizedCategory("Geometry")]
		[GlobalizedDescription("Get/Set the vertical rotation angle in radians of the rectangle.")]
		[ScriptSerialize]
		public double Rotation
		{
			get { return mRotation; }
			set
			{
				if (Globals.AreEqualAngle(Rotation, value)) return;
				if (!RaiseOnBeforeModify("Rotation", value)) return;
				AddHistory("Rotation", value);
				mRotation = value;
				RaiseOnAfterModify("Rotation");
			}
		}

		/// <summary>
		/// ---------------
		/// Type -> vdHatchProperties
		/// ---------------
		/// Gets/Sets the vdRect HatchProperties. 
		/// </summary>
		[GlobalizedDisplayName("HatchProperties")]
		[GlobalizedDescription("Get/Set the hatch properties of the vdRect object.")]
		[ScriptSerialize]
		public virtual vdHatchProperties HatchProperties
		{
			get { return mHatchProperties; }
			set
			{
				if (!RaiseOnBeforeModify("HatchProperties", value)) return;
				AddHistory("HatchProperties", value);
				if (value != null)
				{
					// The given hatch is copied into a hatch this rect owns, which is re-parented
					// to this rect and bound to its document.
					if (mHatchProperties == null) mHatchProperties = new vdHatchProperties();
					mHatchProperties.SetDocument(Document, !IsDocumentRegister);
					mHatchProperties.InternalSetOwner(null);
					mHatchProperties.InternalSetOwner(this);
					mHatchProperties.CopyFrom(value);
				}
				else
				{
					mHatchProperties = null;
				}
				RaiseOnAfterModify("HatchProperties");
			}
		}

		/// <summary>
		/// Splits vdCurve object into two segments by the input point.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="newEntities"></param>
		/// <returns></returns>
		public override bool Split(gPoint point, vdSelection newEntities)
		{
			// Start and end are the same corner (the local origin), so splitting there would not
			// divide the closed outline and is refused.
			if (Globals.AreEqualPoint(getStartPoint(), point)) return false;
			if (Globals.AreEqualPoint(getEndPoint(), point)) return false;
			if (!PointOnCurve(point, false)) return false;

			return AsPolyline().Split(point, newEntities);
		}

		/// <summary>
		/// Creates new objects from the break interval
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="newEntity"></param>
		/// <returns></returns>
		public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
		{
			newEntity=null;
			gPoint pdo1 = getClosestPointTo(p1);
			gPoint pdo2 = getClosestPointTo(p2);
			if (pdo1 == null || pdo2 == null)
				return false;

			vdEntities entities = Owner as vdEntities;

			// The polyline is built before this rect is marked deleted, so it copies the current
			// geometry and hatch.
			vdPolyline pl = AsPolyline();
			// The deletion, the insertion of the polyline and the break itself form one undo
			// group, so a single undo restores the rectangle.
			if (Document != null)
				Document.UndoHistory.StoreUndoGroup(true);

			// The rectangle is replaced by its closed polyline in the owner's list, and the break
			// is performed on that polyline.
			Deleted = true;
			if (entities != null)
				entities.AddItem(pl);

			bool ret = pl.Break(p1, p2, out newEntity);
			// When the break leaves one piece only, that piece is the polyline itself, so the
			// caller still gets a non-null entity on success.
			if (ret && newEntity == null) 
			newEntity = pl;

			if (Document != null) 
			Document.UndoHistory.StoreUndoGroup(false);

			return ret;
		}


		/// <summary>
		/// Calculates if the input point is right or left of this curve.
		/// Should be in WCS. 
		/// </summary>
		/// <param name="pt">The input point</param>
		/// <returns>If the point is inside the rectangle it returns -1, else 1.</returns>
		public override double TestOffsetSide(gPoint pt)
		{
			// The outline is sampled in local space, so the test point is brought into the same
			// space before the inside test.
			gPoints pts = GetSamplePointsThis(0, 0);
			gPoint ptin = ECSMatrix.GetInvertion().Transform(pt);
			if (pts.IsPointInside(ptin))
				return -1;

			return 1;
		}


		public override vdCurves getOffsetCurve(double offsetDist)
		{
			vdCurves rtnVal = new vdCurves();

			if (offsetDist < 0)
			{
				// An inward offset of at least half the width or height would make a side zero or
				// negative, so no curve is returned; for example, a 4 by 2 rect with offset -2
				// gives an empty result.
				if (2 * Math.Abs(offsetDist) >= Math.Abs(Height) || 2 * Math.Abs(offsetDist) >= Math.Abs(Width))
					return rtnVal;
			}

			vdRect projectedRect = new vdRect();
			projectedRect.SetUnRegisterDocument(Document);
			projectedRect.MatchProperties(this, null);
			// The copy is brought back to the rect's own space, where it can be grown or shrunk
			// symmetrically along x and y.
			projectedRect.Transformby(ECSMatrix.GetInvertion());
			Box bb = new Box();
			bb.AddPoint(new gPoint());
			bb.AddPoint(new gPoint(this.Width, this.Height));
			projectedRect.InsertionPoint = bb.Min;
			projectedRect.Width = bb.Width;
			projectedRect.Height = bb.Height;
			projectedRect.Rotation = 0.0;

			// Moving the corner by -d and adding 2d to each side keeps the center fixed; for
			// example, a 4 by 2 rect with d = 0.5 becomes 5 by 3 with its corner at (-0.5, -0.5).
			projectedRect.InsertionPoint.x += -1 * offsetDist;
			projectedRect.InsertionPoint.y += -1 * offsetDist;
			projectedRect.Height += 2 * offsetDist;
			projectedRect.Width += 2 * offsetDist;
			// The offset copy is then placed back in world space with this rect's ECS.
			projectedRect.Transformby(ECSMatrix);

			rtnVal.AddItem(projectedRect);

			return rtnVal;
		}

		/// <summary>
		/// Returns the surface area of the rectangle.
		/// </summary>
		/// <returns></returns>
		public override double Area()
		{
			return Math.Abs(Width * Height);
		}
		/// <summary>
		/// Calculates the length of the rectangle
		/// </summary>
		/// <returns>
		/// The length of this curve will be returned as double.
		/// </returns>
		public override double Length()
		{
			// Absolute values keep the perimeter positive when grip edits have left a negative
			// width or height; for example, width -3 and height 2 give 10.
			return Math.Abs(2 * Width) + Math.Abs(2 * Height);
		}
		public override double getFirstOffsetParam()
		{
			return 0;
		}
		/// <summary>
		/// Gets the start paramater of the rect in World Coordinate System(WCS).
		/// </summary>
		/// <returns>The start paramater of the curve will be returned as double.</returns>
		public override double getStartParam()
		{
			return 0;
		}
		/// <summary>
		/// Gets the end paramater of the rect in World Coordinate System(WCS).
		/// </summary>
		/// <returns>
		/// the end paramater of the rect will be returned as double.
		/// </returns>
		public override double getEndParam()
		{
			// Parameter equals distance along the outline, so the end parameter is the perimeter,
			// and getDistAtParam and getParamAtDist return their input unchanged.
			return Length();
		}
		/// <summary>
		/// Gets the start point of the rect in World Coordinate System(WCS).
		/// </summary>
		/// <returns>
		/// The start point of the rect will be returned as gPoint.
		/// </returns>
		public override gPoint getStartPoint()
		{
			// The start and end are both the insertion corner, because the outline is closed.
			gPoint p = new gPoint();
			return ECSMatrix.Transform(p);
		}
		/// <summary>
		/// gets the end point of the rect in World Coordinate System(WCS).
		/// </summary>
		/// <returns>
		/// the end point of the rect will be returned as gPoint.
		/// </returns>
		public override gPoint getEndPoint()
		{
			gPoint p = new gPoint();
			return ECSMatrix.Transform(p);
		}

		public override double getDistAtParam(double param)
		{
			return param;
		}
		public override double getParamAtDist(double dist)
		{
			return dist;
		}
		public override double getDistAtPoint(gPoint pt)
		{
			return getParamAtPoint(pt);
		}
		public override gPoint getPointAtDist(double dist)
		{
			return getPointAtParam(dist);
		}
		/// <summary>
		/// Gets the point on the rectangle which corresponds to parameter value
		/// that is passed as a parameter.
		/// </summary>
		/// <param name="param">Parameter which refers to the point on the curve.</param>
		/// <returns>
		/// This method returns the gPoint that corresponds to the parameter that is passed as a parameter.
		/// </returns>
		public override gPoint getPointAtParam(double param)
		{
			if (!IsParamValid(param))
				throw new vdGeneralException("Wrong input param.");

			// The start and end parameters are matched first, so both map to the corner exactly
			// and not to a sampled value.
			if (Globals.AreEqual(param, getStartParam(), Globals.DefaultPointEquality))
				return getStartPoint();

			if (Globals.AreEqual(param, getEndParam(), Globals.DefaultPointEquality))
				return getEndPoint();

			gPoints pnts = GetSamplePointsThis(128, 0);
			// Distance is measured along the local outline, which runs from the corner in the
			// order set by GetSamplePoints, and the result is then moved to world space.
			gPoint resPnt = pnts.getPointAtDist2d(param);
			return ECSMatrix.Transform(resPnt);
		}

		/// <summary>
		/// Returns the normalized paramater for the input point located on the curve.
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public override double getParamAtPoint(gPoint pt)
		{
			// The point is taken into local space here, and PointOnCurve is then called with true,
			// which means ECS.
			gPoint ptin = ECSMatrix.GetInvertion().Transform(pt);
			if (!PointOnCurve(ptin,true))
				throw new vdGeneralException("Wrong input param.");

			gPoints pnts = GetSamplePointsThis(128, 0);
			double dist= pnts.getDistAtPoint2d(ptin);
			if (!IsParamValid(dist))
				throw new vdGeneralException("Wrong input param.");
			return dist;
		}

		/// <summary>
		/// Checks whether the point lies on the curve.
		/// <para>	
		/// The flag says if the pt passed is in ECS or not.
		/// </para>
		/// </summary>
		/// <param name="pt">
		/// The point to check.
		/// </param>
		/// <param name="IsInECS"> True if the point is defined in  curve extrusion space(ECS),otherwise false.</param>
		/// <returns>True if the point lies on the curve, otherwise false.</returns>
		public override bool PointOnCurve(gPoint pt, bool IsInECS)
		{
			if (IsInECS)
			{
				gPoints pnts = GetSamplePointsThis(128, 0);
				return pnts.PointOnThis2d(pt);
			}
			gPoint ptLocal = ECSMatrix.GetInvertion().Transform(pt);
			return PointOnCurve(ptLocal, true);
		}
		/// <summary>
		/// Matches the properties of the rectangle.
		/// </summary>
		/// <param name="_from">Input object to match the properties.</param>
		/// <param name="thisdocument"> Original document of the object</param>
		/// 
		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			if (this == _from) return;
			base.MatchProperties(_from, thisdocument);
			IvdHatchFigure hfrom = _from as IvdHatchFigure;
			if (hfrom != null)
				HatchProperties = hfrom.HatchProperties;

			vdRect _fromFig = _from as vdRect;
			if (_fromFig == null) return;

			InsertionPoint = _fromFig.InsertionPoint;
			Width = _fromFig.Width;
			Height = _fromFig.Height;
			Rotation = _fromFig.Rotation;
		}

		/// <summary>
		/// Moves the grip point by the passed offset amounts.
		/// </summary>
		/// <param name="Indexes">Indexes of the grip points to be moved,indexes are zero based.</param>
		/// <param name="dx">Total X axis distance to move the grip points.</param>
		/// <param name="dy">Total Y axis distance to move the grip points.</param>
		/// <param name="dz">Total Z axis distance to move the grip points.</param>
		public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
		{
			if (Indexes == null || Indexes.Count == 0) return;
			if (dx == 0 && dy == 0 && dz == 0) return;

			if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;

			if (mGipPoints != null)
			{
				// A grip cache built under another extra-grips setting has a different count, so
				// it is dropped and rebuilt.
				if (mGipPoints.Count != GetValidGripPointsItems())
					mGipPoints = null;
			}

			gPoints GrPs = GetGripPoints();
			Matrix mm = new Matrix();
			mm.TranslateMatrix(dx, dy, dz);
			// The grips are converted to local coordinates so each case below can compare them
			// with the corner along the rect's own axes.
			ECSMatrix.GetInvertion().Transform(GrPs);
			bool IsExtra = Document != null && (Document.ExtraGrips & vdDocument.ExtraGripsEnum.ExtraRectGrips) == vdDocument.ExtraGripsEnum.ExtraRectGrips;
			// Dragging every grip at once is a plain move of the whole rectangle.
			if (Indexes.Count == GrPs.Count)
			{
				Transformby(mm);
			}
			else
			{
				foreach (int Index in Indexes)
				{
					// Indexes past the current grip count stop the loop, as with extra grips
					// turned off, where only 0 and 1 exist.
					if (Index >= GrPs.Count) break;
					gPoint p = new gPoint(GrPs[Index]);

					p = ECSMatrix.Transform(p);
					// The delta is a world offset, so it is added in world space, and the result
					// is then converted back to local space.
					p = p + new gPoint(dx, dy, dz);

					Matrix inv = ECSMatrix.GetInvertion();
					p = inv.Transform(p);
					gPoint insertionPnt = inv.Transform(InsertionPoint);
					switch (Index)
					{
						// Without extra grips, grip 0 moves the whole rect; with them, it drags
						// the lower-left corner and the opposite corner stays fixed.
						case 0:
							if (!IsExtra)
							{
								Transformby(mm);
							}
							else
							{
								Width= Width + (insertionPnt.x - p.x);
								Height = Height + (insertionPnt.y - p.y);
								InsertionPoint = ECSMatrix.Transform(p);
							}
							break;
						// Grip 1 is the opposite corner; width or height can turn negative when it
						// is dragged past the insertion corner.
						case 1:
							Width = p.x - insertionPnt.x;
							Height = p.y - insertionPnt.y;
							break;
						case 2:
							Transformby(mm);
							break;
						// Grip 3 lies along the bottom edge, and dragging it adds the angle from
						// the corner to the new point to the rotation.
						case 3:
							Rotation += Globals.GetAngle(insertionPnt,p);
							break;
						// Cases 4 to 9 are the edge-midpoint and corner grips, in the order they
						// are added in GetGripPoints; an edge grip on the left or bottom also
						// moves the insertion corner so the opposite side stays in place.
						case 4:
							Height = Height + (insertionPnt.y - p.y);
							InsertionPoint = ECSMatrix.Transform(new gPoint(insertionPnt.x, p.y, insertionPnt.z));
							break;
						case 5:
							Width = p.x - insertionPnt.x;
							Height = Height + (insertionPnt.y - p.y);
							InsertionPoint = ECSMatrix.Transform(new gPoint(insertionPnt.x, p.y, insertionPnt.z));
							break;
						case 6:
							Width = Width + (insertionPnt.x - p.x);
							InsertionPoint = ECSMatrix.Transform(new gPoint(p.x, insertionPnt.y, insertionPnt.z));
							break;
						case 7:
							Width = (p.x - insertionPnt.x);
							break;
						case 8:
							Height = p.y - insertionPnt.y;
							Width = Width + (insertionPnt.x - p.x);
							InsertionPoint = ECSMatrix.Transform(new gPoint(p.x, insertionPnt.y, insertionPnt.z));
							break;
						case 9:
							Height = p.y - insertionPnt.y;
							break;
					}
				}
			}
			Update();
		}

		/// <summary>
		/// Draw each current grip point graphically and regarding the index on the attached sideGrips list
		/// </summary>
		/// <param name="index"> The zero based index of the current grip point</param>
		/// <param name="GripBox"> The grip rectangle surrounds the grip position</param>
		/// <param name="render"></param>
		protected override void DrawGrip(int index, Box GripBox, vdRender render)
		{
			bool IsExtra = Document != null && (Document.ExtraGrips & vdDocument.ExtraGripsEnum.ExtraRectGrips) == vdDocument.ExtraGripsEnum.ExtraRectGrips;
			// The move grip (index 2, or index 0 when there are no extra grips) is drawn as a
			// filled box, and the rotation grip uses the document's rotation colour.
			if (index == 2 || (index == 0 && !IsExtra))
			{
				System.Drawing.Point compare = render.View2PixelMatrix.Transform2GDIPoint(GripBox.MidPoint);
				if (!render.Contains(compare))
					return;
				render.PushToViewMatrix();
				render.DrawSolidBoundBox(this, GripBox);
				render.PopMatrix();
			}
			else if (index == 3)
			{
				if (Document == null)
					return;
				System.Drawing.Point compare = render.View2PixelMatrix.Transform2GDIPoint(GripBox.MidPoint);
				if (!render.Contains(compare))
					return;
				render.PushToViewMatrix();
				render.PushPenstyle(Document.GlobalRenderProperties.GripRotationColor, true);
				render.DrawSolidBoundBox(this, GripBox);
				render.PopPenstyle();
				render.PopMatrix();
			}
			else
				base.DrawGrip(index, GripBox, render);
		}

		/// <summary>
		/// Gets All grip points of the rectangle. 
		/// </summary>
		/// <returns>gPoints is returned</returns>
		/// if the collection is not null it returns the collection of grip points,else returns the points according to the parameters of the vdRect Instance
		public override gPoints GetGripPoints()
		{
			if (mGipPoints != null) return mGipPoints;

			mGipPoints = new gPoints();
			if (RaiseOnGetGripPoints(mGipPoints))
				return mGipPoints;

			gPoint p = new gPoint();
			mGipPoints.Add(p);
			// Indexes 0 and 1 are always the two corners. The extra grips follow in a fixed order
			// that MoveGripPointsAt relies on: center, rotation handle at 4/5 of the bottom edge,
			// bottom middle, bottom right, left middle, right middle, top left, top middle.
			mGipPoints.Add(new gPoint(p.x + Width, p.y + Height, p.z));
			if (Document != null && (Document.ExtraGrips & vdDocument.ExtraGripsEnum.ExtraRectGrips) == vdDocument.ExtraGripsEnum.ExtraRectGrips)
			{
				mGipPoints.Add(new gPoint(p.x + Width / 2, p.y + Height / 2, p.z));
				mGipPoints.Add(new gPoint(p.x + Width * 4.0 / 5.0, p.y, p.z));
				mGipPoints.Add(new gPoint(p.x + Width / 2, p.y, p.z));
				mGipPoints.Add(new gPoint(p.x + Width, p.y, p.z));
				mGipPoints.Add(new gPoint(p.x, p.y + Height / 2, p.z));
				mGipPoints.Add(new gPoint(p.x + Width, p.y + Height / 2, p.z));
				mGipPoints.Add(new gPoint(p.x, p.y + Height, p.z));
				mGipPoints.Add(new gPoint(p.x + Width / 2, p.y + Height, p.z));
			}

			//Transform the coordinates according to te rect's coordinate system
			ECSMatrix.Transform(mGipPoints);
			return mGipPoints;
		}

		public override int GetValidGripPointsItems()
		{
			// This must match the number of points added in GetGripPoints: 2 corners, plus 8 with
			// extra grips.
			int rtnVal = 2;
			if (Document != null && (Document.ExtraGrips & vdDocument.ExtraGripsEnum.ExtraRectGrips) == vdDocument.ExtraGripsEnum.ExtraRectGrips)
				rtnVal += 8;
			return rtnVal;
		}

		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			if (!base.SetDocument(document, isDocumentUnregister)) return false;

			if (mHatchProperties != null)
				mHatchProperties.SetDocument(document, isDocumentUnregister);
			return true;
		}

		/// <summary>
		/// Initialize all the properties of the objects, in the time of it's creation. No registration
		/// </summary>
		public override void InitializeProperties()
		{
			InsertionPoint.CopyFrom(new gPoint());
			mWidth = 1;
			mHeight = 1;
			mRotation = 0;
			mHatchProperties = null;
			base.InitializeProperties();
		}

		internal override bool InternalsetDocumentDefaults()
		{
			if (!base.InternalsetDocumentDefaults()) return false;

			// A new rect picks up the document's active hatch only when that hatch has a fill.
			if (Document.ActiveHatchProperties.FillMode != VdConstFill.VdFillModeNone)
				HatchProperties = Document.ActiveHatchProperties;

			return true;
		}

		public override void InternalSetOwner(vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			// The hatch is owned by this rect, not by the rect's owner; passing null detaches it
			// along with the rect.
			vdBaseObject _owner = owner == null ? null : this;
			if (mHatchProperties != null) mHatchProperties.InternalSetOwner(_owner);
		}
		/// <summary>
		/// Overriden method for vdRect. it gets the object type instead of the whole object description.
		/// </summary>
		/// <returns>
		/// This method returns the object type as string.
		/// 
		/// </returns>
		public override string ToString()
		{
			return GlobalizedDictionary.Dictionary[this.GetType().Name];
		}
		/// <summary>
		/// Gets the lines after getting an entity representation of the input curve with customize input parmeters 
		///    Needs Document != null.
		/// </summary>
		/// <param name="curveResolution">The curve resolution</param>
		/// <param name="pixelSize">Size of the pixel.</param>
		/// <returns>
		/// This method returns the gPoints. If the input parameter is wrong or a problem occures then the gPoints will be empty.
		/// </returns>
		public override gPoints GetSamplePoints(int curveResolution, double pixelSize)
		{
			gPoints rtnval = new gPoints();
			rtnval.Add(new gPoint());
			rtnval.Add(new gPoint(this.Width, 0));
			rtnval.Add(new gPoint(Width, Height));
			rtnval.Add(new gPoint(0, Height));
			rtnval.Add(new gPoint());
			// Reversing turns the outline into origin, (0,H), (W,H), (W,0), origin, so parameters
			// and snap segments run in this order.
			rtnval.Reverse();
			rtnval.SegmentPoints = new Int32Array(new int[] { 0, 1, 2, 3, 0 });
			return rtnval;
		}
		public override void Update()
		{
			base.Update();
			if (HatchProperties != null)
				HatchProperties.InternalUpdate();
		}
		/// <summary>
		/// Gets the world tranformation matrix for the curve.
		/// </summary>
		/// <returns>
		/// This matrix is returned.
		/// </returns>
		public override Matrix ECSMatrix
		{
			get
			{
				if (mEcsMatrix != null)
					return mEcsMatrix;
				
				mEcsMatrix = new Matrix();
				// The order is rotate about local Z, then apply the extrusion, then move to the
				// insertion point; the cache is reused until something clears mEcsMatrix.
				mEcsMatrix.RotateZMatrix(Rotation);
				mEcsMatrix.ApplyECS2WCS(ExtrusionVector);
				mEcsMatrix.TranslateMatrix(InsertionPoint.x, InsertionPoint.y, InsertionPoint.z);
				return mEcsMatrix;
			}
		}
		/// <summary>
		/// Transforms this object from world coordinate system to current transformation matrix space.
		/// </summary>
		/// <param name="mat">Transformation Matrix</param>
		public override void Transformby(Matrix mat)
		{
			if (mat.IsUnitMatrix()) return;

			// Scale and angle are read from the combined matrix, so width, height and rotation
			// absorb the transform, and mirror scales can make sizes negative.
			Matrix ecsmat = ECSMatrix * mat;
			MatrixProperties ecsProperties= ecsmat.Properties;
			InsertionPoint = mat.Transform(this.InsertionPoint);
			Width = Width * ecsProperties.Scales.x;
			Height = Height * ecsProperties.Scales.y;
			Rotation = ecsProperties.Zangle;

			base.Transformby(mat); 

			if (HatchProperties != null)
			{
				// The hatch gets only the change between the old and new ECS, and its origin is
				// moved separately by the world matrix.
				Matrix newhatchmatrix = ecsmat * this.ECSMatrix.GetInvertion();
				HatchProperties.Transformby(newhatchmatrix);
				HatchProperties.HatchOrigin = mat.Transform(HatchProperties.HatchOrigin);
			}
		}
		/// <summary>
		/// Draws the object with type vdRect and writes to memoryMap of the render in the case that MemoryMap exist.
		/// </summary>
		/// <param name="render"></param>
		/// <returns></returns>
		public override vdRender.DrawStatus Draw(vdRender render)
		{
			lock (this) //lock object because of patterns use
			{
				if (ListStart(render))
					return render.StatusDraw;

				vdRender.DrawStatus rtnVal = base.Draw(render);
				if (rtnVal == vdRender.DrawStatus.Successed)
				{
					mSamplePoints = GetSamplePointsThis(render.CurveResolution, render.CurveResPixelSize);
					render.PushMatrix(ECSMatrix);
					bool boundary = true;
					if (HatchProperties != null)
						boundary = HatchProperties.DrawBoundary;

					// Outline display always draws the border even when the hatch hides it,
					// because no fill is drawn in that mode.
					if (render.Display == vdRender.DisplayMode.Outline) 
						boundary = true;//To Draw Correct

					if (render.Display != MiviTro.Render.vdRender.DisplayMode.Outline)
					{
						if (HatchProperties != null)
						{
							rtnVal = HatchProperties.FillRegion(render);
							// With a thickness, the fill is drawn a second time at the top face.
							if (rtnVal != vdRender.DrawStatus.Skip
								&& Thickness != 0)
							{
								Matrix m = new Matrix();
								m.TranslateMatrix(0, 0, Thickness);
								render.PushMatrix(m);
								rtnVal = HatchProperties.FillRegion(render);
								render.PopMatrix();
							}
						}
					}
					if (Thickness != 0 || boundary)
					{
						render.DrawPLine(this, mSamplePoints,Thickness, boundary && HatchProperties!=null && HatchProperties.FillMode != VdConstFill.VdFillModeNone ? vdRender.PolylineFlag.NoMoveOrError : vdRender.PolylineFlag.None);
						rtnVal = render.StatusDraw;
					}
					render.PopMatrix();
				}
				AfterDraw(render);
				if (ListEnd(render))
					return render.StatusDraw;
				return rtnVal;
			}
		}

		public vdPolyline AsPolyline()
		{
			vdPolyline newpline = new vdPolyline();
			newpline.MatchProperties(this, null);
			newpline.ExtrusionVector = new Vector();
			newpline.VertexList = new Vertexes();
			gPoints sp = GetSamplePointsThis(0, 0);
			foreach (gPoint p in sp)
				newpline.VertexList.Add(new Vertex(p));
			// The closing duplicate of the first point is dropped because the closed flag already
			// joins the last vertex to the first.
			newpline.VertexList.RemoveAt(newpline.VertexList.Count - 1);
			newpline.Flag = VdConstPlineFlag.PlFlagCLOSE;
			// The vertices are local, and the extrusion was reset, so this transform alone places
			// the polyline in world space.
			newpline.Transformby(ECSMatrix);

			if (newpline.HatchProperties != null)
				newpline.HatchProperties.HatchOrigin = ECSMatrix.GetInvertion().Transform(newpline.HatchProperties.HatchOrigin);

			return newpline;
		}


		public override vdEntities Explode()
		{
			vdEntities rtnVal = new vdEntities();
			rtnVal.SetUnRegisterDocument(Document);

			if (Document != null)
				Document.UndoHistory.PushEnable(false);

			vdPolyline ppl = AsPolyline();
			rtnVal.AddItem(ppl);

			if (Document != null)
				Document.UndoHistory.PopEnable();
			return rtnVal;
		}

		public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption,
		 gPoints intPoints)
		{
			if (pEntity == null) return false;
			vdPolyline ppl = AsPolyline();
			bool bInt = ppl.IntersectWith(pEntity, intersectOption, intPoints);
			ppl = null;

			return bInt;
		}

		/// <summary>
		/// Get Osnap points for rectangle.
		/// </summary>
		/// <param name="object2viewcs"></param>
		/// <param name="mode"></param>
		/// <param name="pickPoi">PickPoint from which to calculate Near</param>
		/// <param name="LastPoi">LastPoint from which to calculate Perpendicular</param>
		/// <param name="SegCount">If you want to return osnapPoints in a specific side of the polyline for example</param>
		/// <param name="osnaps">The point collection to be filled</param>
		/// <returns></returns>
		public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi,  int SegCount, OsnapPoints osnaps)
		{
			if (mode == OsnapMode.None)
				return false;

			if (mode == OsnapMode.NearestOnPath)
			{
				vdPolyline tmp = AsPolyline();
				return tmp.getOsnapPoints(tmp.ECSMatrix, mode, pickPoi, LastPoi, SegCount, osnaps);
			}

			int obSnapCount = osnaps.Count;
			// Segments 0 to 3 are the four sides, in sample order, and -1 means all four sides.
			if (SegCount > 3) return false;
			linesegments segs = new linesegments();
			gPoint p1 = null;
			gPoint p2 = null;
			mSamplePoints = GetSamplePointsThis(0, 0);
			switch (SegCount)
			{
				case 0:
					p1 = new gPoint(mSamplePoints[0]);
					p2 = new gPoint(mSamplePoints[1]);
					segs.AddItem(new linesegment(p1, p2));
					break;
				case 1:
					p1 = new gPoint(mSamplePoints[1]);
					p2 = new gPoint(mSamplePoints[2]);
					segs.AddItem(new linesegment(p1, p2));
					break;
				case 2:
					p1 = new gPoint(mSamplePoints[2]);
					p2 = new gPoint(mSamplePoints[3]);
					segs.AddItem(new linesegment(p1, p2));
					break;
				case 3:
					p1 = new gPoint(mSamplePoints[3]);
					p2 = new gPoint(mSamplePoints[4]);
					segs.AddItem(new linesegment(p1, p2));
					break;
				case -1:
					segs.AddItem(new linesegment(mSamplePoints[0], mSamplePoints[1]));
					segs.AddItem(new linesegment(mSamplePoints[1], mSamplePoints[2]));
					segs.AddItem(new linesegment(mSamplePoints[2], mSamplePoints[3]));
					segs.AddItem(new linesegment(mSamplePoints[3], mSamplePoints[4]));
					break;
				default:
					return false;
			}
			foreach (linesegment seg in segs)
			{
				vdLine l = new vdLine(seg.mp1, seg.mp2);
				l.getOsnapPoints(object2viewcs, mode, pickPoi, LastPoi, -1, osnaps);
				// With a thickness, the top edge and both vertical edges of each side are also
				// offered as snap candidates.
				if (!Globals.AreEqualLength(Thickness, 0))
				{
					l = new vdLine(new gPoint(seg.mp1, Thickness), new gPoint(seg.mp2, Thickness));
					l.getOsnapPoints(object2viewcs, mode, pickPoi, LastPoi, -1, osnaps);

					l = new vdLine(seg.mp1, new gPoint(seg.mp1, Thickness));
					l.getOsnapPoints(object2viewcs, mode, pickPoi, LastPoi, -1, osnaps);

					l = new vdLine(seg.mp2, new gPoint(seg.mp2, Thickness));
					l.getOsnapPoints(object2viewcs, mode, pickPoi, LastPoi, -1, osnaps);
				}
			}
			return (osnaps.Count != obSnapCount);
		}
		/// <summary>
		/// Convert object to polyline mesh.
		/// </summary>
		/// <param name="CurveResolution"></param>
		/// <returns></returns>
		public override vdPolyface ToMesh(int CurveResolution)
		{
			gPoints sampPoints = GetSamplePoints(CurveResolution, 0); ;
			bool closedsampolint;
			if (HatchProperties != null && HatchProperties.FillMode != VdConstFill.VdFillModeNone)
			{
				closedsampolint = true;
			}
			else
				closedsampolint = false;

			vdArray<gPoints> pnts = new vdArray<gPoints>();
			pnts.AddItem(sampPoints);
			return vdFigure.ToMesh(this, pnts, Thickness, closedsampolint, false);
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);

			// A hatch with no fill is not saved, so on load it comes back as null.
			if (mHatchProperties != null && mHatchProperties.FillMode != VdConstFill.VdFillModeNone)
				serializer.Serialize(mHatchProperties, "HatchProperties");
			serializer.Serialize(mInsertionPoint, "InsertionPoint");
			serializer.Serialize(mWidth, "Width");
			serializer.Serialize(mHeight, "Height");
			// Rotation is omitted when zero, and DeSerialize then leaves the default of 0.
			if (mRotation != 0)
				serializer.Serialize(mRotation, "Rotation");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "HatchProperties")
				this.mHatchProperties = (vdHatchProperties)value;
			else if (fieldname == "InsertionPoint")
				this.mInsertionPoint = (gPoint)value;
			else if (fieldname == "Width")
				this.mWidth = (double)value;
			else if (fieldname == "Height")
				this.mHeight = (double)value;
			else if (fieldname == "Rotation")
				this.mRotation = (double)value;
			else
				return false;
			return true;
		}
		public override int GetCompareHash()
		{
			int hash = 17;
			hash = hash * 23 + this.GetType().GetHashCode();
			hash = hash * 23 + Globals.GetCompareHash(InsertionPoint);
			// Sizes and angle are hashed with tolerance, so rects that are equal within tolerance
			// compare as duplicates.
			hash = hash * 23 + Globals.GetCompareHash(Width,-1);
			hash = hash * 23 + Globals.GetCompareHash(Height,-1);
			hash = hash * 23 + Globals.GetCompareHashAngle(Rotation,-1);
			if (HatchProperties != null)
			{
				hash = hash * 23 + HatchProperties.GetCompareHashCode();
			}
			return hash;
		}
	}
}
