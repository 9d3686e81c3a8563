using System;
using System.Collections.Generic;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Actions;
using MiviTro.Actions;
using MiviTro.Serialize;
using MiviTro.Render;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	///	 An infinity line is defined by a 3D point (base point) and a 3D direction vector. Although the infinity
	/// is infinite in both diections, the graphic shape is a line.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdInfinityLine))]
	[Guid("6FA5D789-AF0D-4E10-B4E4-40DCA459D04E")]
    public class vdInfinityLine : vdCurve, IvdInfinityLine {
        /// <summary>
        /// The InfinityTypes enumeration.
        /// </summary>
        [ComVisible(true)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        [System.ComponentModel.Editor(typeof(FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public enum InfinityTypes {
            ///<summary>Represents a ray</summary>
            Ray,
            ///<summary>Represents a Xline</summary>
            XLine
        }

	    /// <summary>
	    /// Together with mDirection these fields define the line. Both are created lazily by their
	    /// property getters, so read them through BasePoint and Direction rather than directly.
	    /// </summary>
	    private gPoint mBasePoint ;
	    private Vector mDirection ;

	    /// <summary>
	    ///	 Creates a new instance of the vdInfinityLine class.
	    /// </summary>
	    /// <param name="doc">Document the object will belong to.</param>
	    public vdInfinityLine(vdDocument doc):this() 
	    {
		    // The document is attached without registering the object, and document defaults are
		    // applied before any geometry is set.
		    this.SetUnRegisterDocument(doc);
		    this.setDocumentDefaults();
	    }

        /// <summary>
        /// Creates a new instance of the vdInfinityLine class.
        /// </summary>
        /// <param name="doc">Document the object will belong to.</param>
        /// <param name="infinitytype">The type of the infinity line.</param>
        /// <param name="basepoint">The basepoint of the infinity line.</param>
        /// <param name="direction">The direction of the infinity line.</param>
        public vdInfinityLine(vdDocument doc, InfinityTypes infinitytype, gPoint basepoint, Vector direction):this(doc) {
            // Each assignment goes through its property setter, so it raises the modify events and
            // adds history like any other edit.
            this.InfinityType = infinitytype;
            this.BasePoint = basepoint;
            this.Direction = direction;
        }

        InfinityTypes mInfinityType = InfinityTypes.XLine ; 

	    /// <summary>
	    ///	Create a new instance of the vdInfinityLine class.
	    /// </summary>
	    public vdInfinityLine()
	    {	
	    }

		/// <summary>
		/// Create a new instance of the vdInfinityLine class.
		/// </summary>
		/// <param name="BasePoint">The Base Point of the infinity line.</param>
		/// <param name="Direction">Vector defining the infinity line direction.</param>
		public vdInfinityLine(gPoint BasePoint, Vector Direction):this() 
		{
			// The arguments are copied, so later changes to the caller's point or vector do not
			// move this line.
			this.mBasePoint = new gPoint(BasePoint);
			this.mDirection = new Vector(Direction);
		}
		        
		/// <summary>
		///	Gets the entity coordinate system matrix, which is always the identity.
		/// </summary>
        public override Matrix ECSMatrix
        {
            // Coordinates are always world coordinates. Because of this, every ECSMatrix transform
            // in this class changes nothing.
            get { return Matrix.Identity; }
        }

        /// <summary>
        /// Gets the BoundingBox of the vdInfinityLine. If the object doesn't belongs to a document, 
        /// the boundingbox is always infinity
        /// </summary>
        public override Box BoundingBox
        {
            get
            {
                if (mBoundBox.IsEmpty)
                {
                    // The emptiness check is repeated inside the lock, so only one thread marks
                    // the box as infinite.
                    lock(this)
                    {
                        if (mBoundBox.IsEmpty)
                            mBoundBox.IsInfinity = true ;
                        return mBoundBox ;
                    }
                }
                else
                    return mBoundBox;
            }
        }

		/// <summary>
		/// Gets/Sets the BasePoint of the vdInfinityLine class.
		/// </summary>
		[System.ComponentModel.Editor(typeof(Professional.PropertyList.vdPickPointDialog), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Geometry")]
        [GlobalizedDisplayName("BasePoint")]
        [GlobalizedDescription("Get/Set the Base point of the vdInfinityLine object.")]
		[ScriptSerialize]
		public  gPoint BasePoint 
		{
			get 
			{
				if (this.mBasePoint == null)
				{
					this.mBasePoint = new gPoint();
				}
				return this.mBasePoint;
			}
			set 
			{
				// Assigning a value equal to the current point raises no events and adds no
				// history.
				if (this.BasePoint.AreEqual(value))
					return;
				
				if (!RaiseOnBeforeModify("BasePoint",value))
					return;

				AddHistory("BasePoint", value);
				// The value is copied into the existing point, so the caller's instance is never
				// stored.
				this.BasePoint.CopyFrom(value);
				RaiseOnAfterModify("BasePoint");
			}
		}

        /// <summary>
        /// Gets/Sets the type of the infinity line.
        /// </summary>
        [GlobalizedCategory("Geometry")]
        [GlobalizedDisplayName("InfinityType")]
        [GlobalizedDescription("Get/Set the type of the infinity line.")]
        [ScriptSerialize]
        public InfinityTypes InfinityType 
        {
            get { return mInfinityType ; }
            set 
            {
                if(InfinityType.Equals(value) ) 
                    return ;
                
                if (!RaiseOnBeforeModify("InfinityType",value))
                    return; 
                
                AddHistory("InfinityType", value);
                mInfinityType = value ;
                RaiseOnAfterModify("InfinityType");
            }
        }

		/// <summary>
		/// Gets/Sets the Direction of the vdInfinityLine class.
		/// </summary>
		[System.ComponentModel.Editor(typeof(Professional.PropertyList.vdPickPointDialog), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Geometry")]
        [GlobalizedDisplayName("Direction")]
        [GlobalizedDescription("Get/Set the Direction of the vdInfinityLine object.")]
		[ScriptSerialize]
        public  Vector Direction 
		{
			get 
			{
                if (this.mDirection == null)
				{
                    // An unset direction defaults to the positive X axis.
                    this.mDirection = new Vector(1, 0, 0);
				}
                return this.mDirection;
			}
			set 
			{
                // An equal value returns early, so no event or history entry is produced.
                if (this.Direction.Equals(value))
					return;
				
				if (!RaiseOnBeforeModify("Direction",value))
					return;

				AddHistory("Direction", value);
                this.Direction.CopyFrom(value);
				RaiseOnAfterModify("Direction");
			}
		}

		/// <summary>
		/// If the entity belongs to a document, invalidates it's boundingbox area.
		/// </summary>
		public override void Invalidate()
		{
			if (this.Document == null)
				return ;
			if (this.Document.ActiveActionRender == null)
				return ;
			if (!this.IsVisible())
				return ;
			// The line has no finite extent, so the whole document is invalidated instead of a
			// bounding area.
			this.Document.Invalidate(null);
		}
	    
	    /// <summary>
	    /// Tests the offset side.
	    /// </summary>
	    /// <param name="pt">The point to test.</param>
	    /// <returns>-1 if the point lies to the right of the line, 1 otherwise.</returns>
	    public override double TestOffsetSide(gPoint pt)
	    {
		    double value;
		    value = Globals.isLeft(BasePoint, BasePoint + Direction, pt);
		    // A point exactly on the line counts as the left side, so it returns 1.
		    if (value < 0.0) return -1f;
		    return 1f;
	    }
	    /// <summary>
	    ///		Creates a vdInfinityLine entity which is the offset of this vdInfinityLine entity.
	    /// </summary>
	    /// <param name="offsetDist">The offset distance</param>
	    /// <returns>A vdCurves collection containing the offset vdInfinityLine.</returns>
	    public override vdCurves getOffsetCurve(double offsetDist)
	    {
		    vdCurves cols ;
		    cols = new vdCurves();
		    vdInfinityLine tmpEnt = new vdInfinityLine() ;
		    tmpEnt.SetUnRegisterDocument(this.Document);
		    tmpEnt.MatchProperties(this, null) ;
		    tmpEnt.Direction = new Vector(this.Direction) ;
		    // The base point is moved 90 degrees counter-clockwise from the direction's 2D angle.
		    // For example, with direction (1,0,0) and offsetDist 2, base (0,0) becomes (0,2). A
		    // negative distance moves it to the other side.
		    tmpEnt.BasePoint = BasePoint.Polar(Direction.Angle2DDirection() + 0.5 * Math.PI, offsetDist);
		    cols.AddItem(tmpEnt);
		    return cols;
	    }
	    /// <summary>
	    ///		Check if the specified 3d point belongs to the curve.
	    /// </summary>
	    /// <param name="pt">A 3D point.</param>
	    /// <param name="IsInECS">Specifies if the parameter gPoint is expressed in the entity coordinate system.</param>
	    /// <returns>True if the point belongs to the curve, False otherwise.</returns>
	    public override bool PointOnCurve(gPoint pt, bool IsInECS)
	    {
		    if (!IsInECS)
		    {
			    gPoint ptOnCurve = this.BasePoint + this.Direction;
			    // The test segment uses twice the distance from the base to pt as its length. This
			    // makes it reach past the projection of pt, so the finite distance test behaves
			    // like a test against the endless line.
			    double dist = this.BasePoint.Distance3D(pt) * 2.0;
                gPoint baseLine = this.BasePoint;
                gPoint TmpPoint1;
                if (InfinityType == InfinityTypes.Ray)
                {
                    baseLine = this.BasePoint;
                    TmpPoint1 = this.BasePoint.Polar(Direction.Angle2DDirection(), dist);
                }
                else
                {
                    // For an XLine the test segment also extends backwards from the base. For a
                    // Ray it starts at the base.
                    baseLine = this.BasePoint.Polar(Direction.Angle2DDirection() + Math.PI, dist);
                    TmpPoint1 = this.BasePoint.Polar(Direction.Angle2DDirection(), dist);
                }
				double r=Globals.distPointFromLine( pt, baseLine, TmpPoint1, false);
				// This tolerance is an absolute distance, so it does not scale with drawing size.
				if(!Globals.AreEqual( r, 0, 1e-7)) 
                    return false ;
                if (InfinityType ==  InfinityTypes.Ray)
				{
					// A point on the supporting line belongs to the ray only if it lies in the
					// same direction from the base as the ray. A point behind the base fails this
					// angle test.
					double a = baseLine.GetAngle(TmpPoint1);
					double b = baseLine.GetAngle(pt);
					if(!Globals.AreEqualAngle( a, b, 1e-4))
						return false ;
				}
				return true ;
		    }
		    else{
				// ECSMatrix is the identity, so this re-call only changes the coordinate flag.
				gPoint pt2d=ECSMatrix.Transform(pt);
                return this.PointOnCurve(pt2d,false);
		    }
	    }
	    
	    /// <summary>
	    /// Determines if the curve instersect with the vdFigure argument
	    /// </summary>
	    /// <param name="pEntity">The figure to check for intersection.</param>
	    /// <param name="intersectOption">The intersection mode option.</param>
	    /// <param name="intPoints">Returns the intersection points</param>
	    /// <returns>True if are intersected, False otherwise.</returns>
	    public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
	    {
            if (pEntity == null)
                return false;
			// A finite segment from the base to base plus direction stands in for this line. It
			// must always be intersected as extended, and the results are filtered afterwards.
			gPoint TmpPoint1 = this.BasePoint + this.Direction;
			gPoint TmpPoint2 = this.BasePoint ;
		    vdCurve curve;
		    curve = pEntity as vdCurve;
		    if (curve == null)
		        return false;

		    vdLine line = new vdLine(TmpPoint2, TmpPoint1);
		    line.MatchProperties(this, null);
		    bool Result = false;
		    double angle = this.BasePoint.GetAngle(TmpPoint1);
		    gPoints intPointsTmp = new gPoints();

		    if(pEntity is vdInfinityLine){
			     Result= line.IntersectWith(pEntity,VdConstInters.VdIntExtendBoth, intPointsTmp);
		    }else 	{
					// In every mode this entity's segment is extended, because its finite length
					// means nothing. Only whether the argument curve is extended differs:
					// VdIntExtendArg and VdIntExtendBoth extend both, while VdIntExtendThis and
					// VdIntOnBothOperands extend only this one.
					VdConstInters cToCrossWith = VdConstInters.VdIntExtendBoth;
					switch (intersectOption)
					{
						case VdConstInters.VdIntExtendArg: 
							cToCrossWith = VdConstInters.VdIntExtendBoth;
							break;
						case VdConstInters.VdIntExtendBoth:
							cToCrossWith = VdConstInters.VdIntExtendBoth;
							break;
						case VdConstInters.VdIntExtendThis: 
							cToCrossWith = VdConstInters.VdIntExtendThis;
							break;
						case VdConstInters.VdIntOnBothOperands: 
							cToCrossWith = VdConstInters.VdIntExtendThis;
							break;
					}
				    Result = line.IntersectWith(pEntity, cToCrossWith ,intPointsTmp);
			    }

		if (!Result)
			return false ;
		    int countBefore = intPoints.Count;
		    // The candidate points are filtered by the requested mode. PointOnCurve applies the
		    // ray restriction for this line and the real extent of the other curve.
		    foreach (gPoint item in intPointsTmp) {
			    switch (intersectOption)
			    {
				    case VdConstInters.VdIntExtendArg:
					    if (this.PointOnCurve(item, false))
						    intPoints.Add(item);
					    break;
				    case VdConstInters.VdIntExtendBoth:
					    intPoints.Add(item);
					    break;
				    case VdConstInters.VdIntExtendThis:
					    if (curve.PointOnCurve(item, false))
						    intPoints.Add(item);
					    break;
				    case VdConstInters.VdIntOnBothOperands:
                        if (this.PointOnCurve(item, false) && curve.PointOnCurve(item, false))
						    intPoints.Add(item);
					    break;
			    }
		    }
		    return intPoints.Count > countBefore;
	    }

	    /// <summary>
	    /// Copies the properties of the specified vdInfinityLine.
	    /// </summary>
        /// <param name="_from">The vdInfinityLine to be copied.</param>
        /// <param name="thisdocument">The current document, could be null.</param>
	    public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
	    {
		    // Copying from itself would go through the setters with identical values, so it
		    // returns at once.
		    if (this == _from) return ;
		    base.MatchProperties(_from, thisdocument);
		    vdInfinityLine cLine = _from as vdInfinityLine;
		    if(cLine == null) return ;
		    this.BasePoint = cLine.BasePoint ;
		    this.Direction = cLine.Direction ;
            this.InfinityType = cLine.InfinityType;
	    }

	    /// <summary>
	    /// Aligns the vdFigure with the specified osnap mode based on the specified graphic view.
	    /// </summary>
	    /// <param name="object2viewcs">The graphic view matrix used.</param>
	    /// <param name="mode">The osnap mode used for osnap-ing.</param>
	    /// <param name="pickPoi">A 3D point to be used in matching osnap.</param>
	    /// <param name="LastPoi">The last 3D point referenced.</param>
	    /// <param name="SegCount">Number of segments defined by the user.</param>
	    /// <param name="osnaps">Returns an vdOsnapPointCollection instance, that contains the new osnaped points.</param>
	    /// <returns>True if succeeds otherwise false.</returns>
	    public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
	    {
		    if (mode == OsnapMode.NONE)
				return false;
			// The count before snapping lets the return value report whether any point was added.
			int TmpInt = osnaps.Count ;
			switch (mode){
				case OsnapMode.END:
					osnaps.AddItem(new OsnapPoint(this.BasePoint, mode,object2viewcs, this.ECSMatrix,OsnapPoint.PointCoordSystem.object3d , this,osnaps.RenderingObject as IvdRenderViewProperties));
					break;
				case OsnapMode.NEA:
				case OsnapMode.APPARENTINT:
                    // This maps object coordinates to view coordinates. Here it is effectively
                    // just object2viewcs.
                    Matrix TmpMat = new Matrix(this.ECSMatrix.GetInvertion());
                    TmpMat.Multiply(object2viewcs);
						gPoint TmpPoint2 = this.BasePoint + Direction;
                    gPoint TmpPoint4;
                    if (this.InfinityType == InfinityTypes.XLine)
                    {
                        TmpPoint4 = Globals.LineNearestTo(TmpMat.Transform(this.BasePoint), TmpMat.Transform(TmpPoint2), pickPoi, false, true, false);
                    }
                    else
                    {
					TmpPoint4 = Globals.LineNearestTo(TmpMat.Transform(this.BasePoint) , TmpMat.Transform(TmpPoint2),pickPoi,false,true, false);
                        // For a Ray, the nearest point on the supporting line is kept only if it
                        // lies in the ray's direction from the base. A pick behind the base
                        // produces no snap.
                        Vector TmpVec1 = new Vector(BasePoint, TmpMat.GetInvertion().Transform(TmpPoint4));
                        TmpVec1.Normalize();
                        Vector TmpVec2 = new Vector(Direction);
                        TmpVec2.Normalize();
                        if (!TmpVec2.AreEqual(TmpVec1, Globals.DefaultVectorEquality))
                            TmpPoint4 = null;
                    }
                    if (TmpPoint4 != null)
                    {
							// The snapped point is converted back out of view coordinates before
							// it is stored.
							TmpPoint4 = object2viewcs.GetInvertion().Transform(TmpPoint4);
							osnaps.AddItem(new OsnapPoint(TmpPoint4,mode, object2viewcs, this.ECSMatrix,OsnapPoint.PointCoordSystem.ocs2d, this, osnaps.RenderingObject as IvdRenderViewProperties));
				    }
					break;
				case OsnapMode.PER:
					if (LastPoi!=null){
						TmpMat = new Matrix(this.ECSMatrix.GetInvertion());
						TmpMat.Multiply(object2viewcs);
						TmpPoint2 = this.BasePoint + Direction;
						// The perpendicular foot is taken from the last referenced point, not from
						// the pick point.
						gPoint TmpPoint3 = Globals.LineNearestTo(TmpMat.Transform(this.BasePoint), TmpMat.Transform(TmpPoint2), LastPoi, false);
						if (TmpPoint3!=null){
							TmpPoint3 = object2viewcs.GetInvertion().Transform(TmpPoint3);
							osnaps.AddItem(new OsnapPoint(TmpPoint3, mode, object2viewcs, this.ECSMatrix,OsnapPoint.PointCoordSystem.ocs2d, this, osnaps.RenderingObject as IvdRenderViewProperties));
						}
					}
					break;
			}
            return osnaps.Count!=TmpInt ;

        }
			
	    /// <summary>
	    ///	Moves the grip points of the vdInfinityLine at the specified index
	    /// </summary>
	    /// <param name="Indexes">Zero based indexes of the grip points.</param>
	    /// <param name="dx">An offset value at the x-axis in OCS.</param>
	    /// <param name="dy">An offset value at the y-axis in OCS.</param>
	    /// <param name="dz">An offset value at the z-axis in OCS.</param>
	    public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
	    {
		    // Empty indexes or a zero offset change nothing, so no events are raised.
		    if(Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0))
			    return ;
            // A handler returning true has done the move itself.
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz))
               return;
            // The cached grips are dropped when their count no longer matches the type, for
            // example after switching between Ray and XLine.
            if (this.mGipPoints != null && this.mGipPoints.Count != this.GetValidGripPointsItems())
                this.mGipPoints = null;
		    gPoints tmppoints = this.GetGripPoints() ;
		    this.ECSMatrix.GetInvertion().Transform(tmppoints);
            // Moving every grip translates the whole line instead of editing its points one by
            // one.
            if (Indexes.Count == tmppoints.Count)
            {
                Matrix m = new Matrix();
                m.TranslateMatrix(dx, dy, dz);
                this.Transformby(m);
            }
            else
            {
                foreach (int item in Indexes)
                {
                    switch (item)
                    {
                        // Grip 0 is the base, grip 1 is base plus direction, and grip 2 is base
                        // minus direction. That is why moving grip 2 subtracts the offset from the
                        // direction.
                        case 0:
                            BasePoint += new gPoint(dx, dy, dz);
                            break;
                        case 1:
                            Direction += new Vector(dx,dy,dz) ;
                            break;
                        case 2:
                            Direction -= new Vector(dx, dy, dz);
                            break;
                    }
                }
            }
            this.Update();
            }
			
	    /// <summary>
	    /// Returns the grip points in a gPoints instance.
	    /// </summary>
	    /// <returns>An ordered array of gPoints representing grip points.</returns>
	    public override gPoints GetGripPoints()
	    {
            if (this.mGipPoints != null)
                return this.mGipPoints ;
            this.mGipPoints = new gPoints();
            if (this.RaiseOnGetGripPoints(this.mGipPoints))
                return this.mGipPoints ;
		    // The base is cloned, so editing a grip point never moves the base in place.
		    this.mGipPoints.Add((gPoint)this.BasePoint.Clone());
            this.mGipPoints.Add(new gPoint(this.BasePoint + this.Direction));
			if (InfinityType == InfinityTypes.XLine)
			{
                this.mGipPoints.Add(new gPoint(this.BasePoint - this.Direction));
			}
            ECSMatrix.Transform(mGipPoints);
            return this.mGipPoints ;
		}
	    public override int GetValidGripPointsItems()
	    {
		    // This count must match what GetGripPoints produces: 2 for a Ray, 3 for an XLine.
		    int Result = 2 ;
			if (InfinityType == InfinityTypes.XLine)
			    Result ++;
		    return Result ;
	    }
	    
	    public override gPoints GetSamplePoints(int CurveResolution,double PixelSize)
	    {
		    gPoints SamplePoias = new gPoints();
		    // The samples are the same three points as the grips, not a tessellation.
		    SamplePoias.Add((gPoint)this.BasePoint.Clone());
		    SamplePoias.Add(new gPoint(BasePoint+Direction));
			if (InfinityType == InfinityTypes.XLine)
			{
				SamplePoias.Add(new gPoint(BasePoint-Direction));
			}
		    return SamplePoias ;
	    }

		/// <summary>
		///	Initializes the properties.
		/// </summary>
		public override void InitializeProperties()
		{
			// The geometry is reset through CopyFrom, so the existing instances are kept.
			this.BasePoint.CopyFrom(new gPoint());
			this.Direction.CopyFrom( new gPoint(1,0,0));
		    this.InfinityType = InfinityTypes.XLine ;
			base.InitializeProperties() ;
		}
	    
	    public override Draw3DFlagEnum Draw3DFlag
	    {
		    // The getter always reports Draw3DIfActive, whatever value the setter passed to the
		    // base.
		    get{return Draw3DFlagEnum.Draw3DIfActive ;}
		    set{base.Draw3DFlag = value ;}
	    }
	    public override string ToString()
	    {
		    return GlobalizedDictionary.Dictionary[this.GetType().Name];
	    }

		public override void Transformby(Matrix mat)
		{
            if (mat.IsUnitMatrix())
                return;
            this.BasePoint = mat.Transform(this.BasePoint);
            // The direction is transformed as a vector, which ignores translation, and is
            // transformed on a copy before being assigned back.
            Vector dir = new Vector(this.Direction);
            mat.TransformVector(dir);
            this.Direction = dir;
            base.Transformby(mat);
		}
	    /// <summary>
	    /// Draws this vdInfinityLine entity with the specified vdRender instance.
	    /// </summary>
	    /// <param name="render">The vdRender object to be used for drawing.</param>
	    /// <returns>The status of the drawing.</returns>
	    public override vdRender.DrawStatus Draw(vdRender render )
	    {
		    // Drawing holds the same lock as the BoundingBox initialisation.
		    lock(this)
		    {
			    vdRender.DrawStatus re ;
			    re = base.Draw(render);
				if (re == vdRender.DrawStatus.Successed)
				{
					if(mInfinityType == InfinityTypes.Ray)
                        render.DrawInfinityLine(this, BasePoint, Direction, true);
					else
                        render.DrawInfinityLine(this, BasePoint, Direction, false);
				}
			    // AfterDraw runs whatever the draw status was.
			    AfterDraw(render );
				return re ;
		    }
	    }

		/// <summary>
		/// Not Supported in this version
		/// </summary>
		/// <param name="entities">A vdSelection, containing the trimm boundaries.</param>
		/// <param name="pt">A 3D point, indicates the trimming point.</param>
		/// <param name="newEntity">Returns the trimmed portion. (if any)</param>
		/// <returns>Always false</returns>
		public override bool Trim(vdSelection entities, gPoint  pt, out vdCurve newEntity)
		{
			newEntity = null ;
			return false;
		}

		/// <summary>
		/// Not Supported in this version
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="pt"></param>
		/// <param name="newEntity"></param>
		/// <param name="ExtendBoundary"></param>
		/// <returns></returns>
		public override bool Trim(vdSelection entities, gPoint  pt,out vdCurve newEntity, bool ExtendBoundary)
		{
			newEntity = null ;
			return false ;
		}

		/// <summary>
		/// Not Supported in this version
		/// </summary>
		/// <param name="entities">A vdSelection instance.</param>
		/// <param name="pt">A 3D point (gPoint).</param>
		/// <returns>Allways false</returns>
		public override bool Extend(vdSelection entities, gPoint  pt)
		{
			return false;
		}

		/// <summary>
		/// Not Supported in this version
		/// </summary>
		/// <param name="entities"></param>
		/// <param name="pt"></param>
		/// <param name="ExtendBoundary"></param>
		/// <returns></returns>
		public override bool Extend(vdSelection entities, gPoint  pt,  bool ExtendBoundary)
		{
			return false ;
		}
        /// <summary>
        /// vdObject Serialization
        /// </summary>
        /// <param name="serializer">serialize</param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The names written here must match those handled in DeSerialize.
            serializer.Serialize(this.mBasePoint, "BasePoint");
            serializer.Serialize(this.mDirection, "Direction");
            serializer.Serialize(this.mInfinityType, "InfinityType");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            // Loaded values are assigned directly, so no events or history entries are produced.
            if (fieldname == "BasePoint")
                this.mBasePoint = (gPoint)value;
            else if (fieldname == "Direction")
                this.mDirection = (Vector)value;
            else if (fieldname == "InfinityType")
                mInfinityType = (InfinityTypes)value;
            else
                return false;
            return true;
        }

        public override int GetCompareHash()
        {
            // The hash combines the type, both geometry values and the type flag, so a Ray and an
            // XLine with the same geometry hash differently.
            int hash = 17;
            hash = hash * 23 + this.GetType().GetHashCode();
            hash = hash * 23 + Globals.GetCompareHash(this.BasePoint);
            hash = hash * 23 + Globals.GetCompareHash(this.Direction);
            hash = hash * 23 + this.InfinityType.GetHashCode();
            return hash;
        }

    }

	internal class ActionInfinityLine : ActionEntity
	{
		private MiviTro.Professional.vdFigures.vdInfinityLine line;

		public ActionInfinityLine(gPoint reference, vdLayout layout, bool isRay)
			: base(reference, layout)
		{
			// The preview line is unregistered but uses the document defaults, so it draws like
			// the final entity.
			line = new vdInfinityLine();
			line.SetUnRegisterDocument(layout.Document);
			line.setDocumentDefaults();
			line.BasePoint = reference;
			if (isRay)
			{
				line.InfinityType = vdInfinityLine.InfinityTypes.Ray;
			}
			else
			{
				line.InfinityType = vdInfinityLine.InfinityTypes.XLine;
			}
		}

		public override gPoint ReferencePoint
		{
			get
			{
				return base.ReferencePoint;
			}
			set
			{
				base.ReferencePoint = value;
				// The base is updated only once the action has a layout and an entity.
				if (this.ReferencePoint != null && Entity != null && Layout != null)
				{
					// The reference point is converted from world coordinates to the document's
					// user coordinate system.
					line.BasePoint = Layout.Document.World2UserMatrix.Transform(this.ReferencePoint);
				}
			}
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
				return line;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			// The direction runs from the base to the cursor. Its length is the distance between
			// them, and it is zero when the cursor is on the base.
			line.Direction = new Vector(line.BasePoint, newPosition);
		}

		public override bool needUpdate
		{
			get
			{
				return true;
			}
		}
	}
}
