using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.PropertyList;
using MiviTro.Render;
using MiviTro.Serialize;


namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	/// Represent the vdHelix object.
	/// </summary>
	[Guid("EC0AD50E-6906-4313-A81C-E00EB829965C")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdHelix))]
	[ComVisible(true)]
	public class vdHelix : vdCurve, IvdHelix
	{
	    #region FIELDS 
        private gPoint mBaseCenter;
		private double mBaseRadius = 0;
		private double mTopRadius = 0;
        private double mHeight = 0;
        private double mTurnHeight = 0;
        private double mTurns = 0;
        private VdConstHelixTwist mTwist= VdConstHelixTwist.CounterClockWise;
        private VdConstHelixConstrain mConstrain = VdConstHelixConstrain.Turns;
        private double mStartAngle = 0;
        #endregion
        #region CONSTRUCTORS
        /// <summary>
        /// Constructs a new instance of the <see cref="vdHelix"/> class.
        /// </summary>
        /// <param name="doc">The vdDocument that this entity belongs.</param>
        public vdHelix(vdDocument doc) : this()
		{
			SetUnRegisterDocument(doc);
			setDocumentDefaults();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="vdHelix"/> class.
		/// </summary>
		public vdHelix()
		{

		}
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Get a Box that contains the spicific vdHelix
        /// </summary>
        public override Box BoundingBox
        {
            // Double-checked locking: the first IsEmpty test avoids taking the lock once the box
            // is built, and the second stops two threads from adding points twice.
            get
            {
                if (mBoundBox.IsEmpty)
                {
                    lock (this)
                    {
                        if (mBoundBox.IsEmpty)
                        {
                            // Samples at the default resolution, in ECS, then transforms each
                            // point to world coordinates for the box.
                            mSamplePoints = GetSamplePoints(0, 0d);
                            foreach (gPoint tmpPoint in mSamplePoints)
                            {
                                mBoundBox.AddPoint(ECSMatrix.Transform(tmpPoint));
                            }
                            // Grows the box by half the wider of pen width and linetype height, so
                            // thick or patterned strokes stay inside it.
                            mBoundBox.AddWidth(Math.Max(PenWidth, CurrentLinetypeHeight()) / 2);
                            // The sample points are dropped so the bounds pass does not leave a
                            // low-resolution list cached for drawing.
                            mSamplePoints = null;
                        }
                        return mBoundBox;
                    }
                }
                else
                    return mBoundBox;
            }
        }

        public override Matrix ECSMatrix
        {
            get
            {
                if (mEcsMatrix != null)
                    return mEcsMatrix;

                // Built lazily and cached. The extrusion orientation is applied before the
                // translation to BaseCenter, so the helix axis follows ExtrusionVector starting at
                // the base center.
                mEcsMatrix = new Matrix();
                mEcsMatrix.ApplyECS2WCS(ExtrusionVector);
                mEcsMatrix.TranslateMatrix(BaseCenter.x, BaseCenter.y, BaseCenter.z);
                return mEcsMatrix;
            }
        }

        /// <summary>
        /// Get/Set the Center of the base of the vdHelix object in World Coordinate System.
        /// </summary>
        /// <example>This example creates a vdHelix (helix) object and sets its basecenter to 1,2.
        /// <code lang="VB.NET">
        ///  Public Sub ApiExample()
        ///      Dim mdoucment As vdDocument
        ///      mdoucment = vdApp1.ActiveDocument
        ///      Dim basecenter As New gPoint(1, 2)
        ///      Dim basewidth As Double = 1.618
        ///      Dim topwidth As Double = 0.618
        ///      Dim helixheight As Double = 3
        ///     Dim turnheight As Double = 0
        /// Dim helixturns As Double
        ///      Dim twistdirection As VdConstHelixTwist
        ///      Dim helixcentode As VdConstHelixConstrain
        ///     Dim startangle As Double
        ///	Dim mVdHelix As New vdHelix
        ///      mVdHelix.BaseCenter = basecenter
        ///      mVdHelix.BaseRadius = basewidth
        ///      mVdHelix.TopRadius = topwidth
        ///      mVdHelix.Height = helixheight
        ///      mVdHelix.TurnHeight = turnheight
        ///      mVdHelix.Turns = helixturns
        ///      mVdHelix.Twist = twistdirection
        ///      mVdHelix.Constrain = helixcentode
        ///      mVdHelix.StartAngle = startangle
        ///      mdoucment.ActiveLayOut.Entities.AddItem(mVdHelix)
        ///      mdoucment.Redraw(True)
        ///  End Sub
        /// </code>
        /// <code lang="C#">
        ///   public void ApiExample(vdDocument doc)
        ///   {
        ///       vdDocument doc;
        ///       doc = vdApp1.ActiveDocument;
        ///       gPoint basecenter = new gPoint(1, 2);
        ///       double basewidth = 1.618;
        ///       double topwidth = 0.618;
        ///       double helixheight = 3;
        ///       double turnheight = 0;
        ///       double helixturns;
        ///       VdConstHelixTwist twistdirection;
        ///       VdConstHelixConstrain helixcentode;
        ///       double startangle;
        ///       vdHelix vdhelix = new vdHelix();
        ///       vdhelix.BaseCenter = basecenter;
        ///       vdhelix.BaseRadius = basewidth;
        ///       vdhelix.TopRadius = topwidth;
        ///       vdhelix.Height = helixheight;
        ///       vdhelix.TurnHeight = turnheight;
        ///       vdhelix.Turns = helixturns;
        ///       vdhelix.Twist = twistdirection;
        ///       vdhelix.Constrain = helixcentode;
        ///       vdhelix.StartAngle = startangle;
        ///       doc.ActiveLayOut.Entities.AddItem(vdhelix);
        ///       doc.Redraw();
        ///   }
        ///
        /// </code>
        /// </example>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("BaseCenter"),
         GlobalizedDescription("Get/Set the Center of the base of the vdHelix object in World Coordinate System."),
         Editor(typeof(vdPickPointDialog), typeof(UITypeEditor)),
         ScriptSerialize
        ]
        public gPoint BaseCenter
        {
            get
            {
                // Created on first read, so BaseCenter is never null even before deserialization
                // or a set.
                if (mBaseCenter == null) mBaseCenter = new gPoint();
                return mBaseCenter;
            }
            set
            {
                if (BaseCenter.AreEqual(value)) return;

                if (!RaiseOnBeforeModify("BaseCenter", value)) return;

                AddHistory("BaseCenter", value);
                // Copies the coordinates into the existing point instead of keeping the caller's
                // instance, so later edits to the argument do not move the helix.
                BaseCenter.CopyFrom(value);

                RaiseOnAfterModify("BaseCenter");

            }
        }

        /// <summary>
        /// Get/Set the Base radius of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("BaseRadius"),
         GlobalizedDescription("Get/Set the Base radius of the vdHelix object."),
         Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor)),
         ScriptSerialize,
         TypeConverter(typeof(DoubleLinearConverter))]
        public double BaseRadius
        {
            get { return mBaseRadius; }
            set
            {
                // Changes within the length tolerance are ignored, with no history entry and no
                // events.
                if (Globals.AreEqualLength(BaseRadius, value)) return;

                if (!RaiseOnBeforeModify("BaseRadius", value)) 
                    return;

                AddHistory("BaseRadius", value);
                mBaseRadius = value;

                RaiseOnAfterModify("BaseRadius");
            }
        }
        /// <summary>
        /// Get/Set the Top radius of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("TopRadius"),
         GlobalizedDescription("Get/Set the Top radius of the vdHelix object."),
         Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor)),
         ScriptSerialize,
         TypeConverter(typeof(DoubleLinearConverter))]
        public double TopRadius
        {
            get { return mTopRadius; }
            set
            {
                if (Globals.AreEqualLength(TopRadius, value)) return;

                if (!RaiseOnBeforeModify("TopRadius", value)) return;

                AddHistory("TopRadius", value);
                mTopRadius = value;

                RaiseOnAfterModify("TopRadius");
            }
        }
        /// <summary>
        /// Get/Set the Height of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("Height"),
         GlobalizedDescription("Get/Set the Height of the vdHelix object."),
         Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor)),
         ScriptSerialize,
         TypeConverter(typeof(DoubleLinearConverter))]
        public double Height
        {
            get { return mHeight; }
            set
            {
                if (Globals.AreEqualLength(Height, value)) return;

                if (!RaiseOnBeforeModify("Height", value)) return;

                AddHistory("Height", value);
                mHeight = value;

                RaiseOnAfterModify("Height");
                // Runs after the modify event, and it writes the backing fields directly, so the
                // derived value gets no history entry or modify event of its own.
                InformProperties(VdConstHelixConstrain.Height);
            }
        }
        /// <summary>
        /// Get/Set the Height for each turn of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("TurnHeight"),
         GlobalizedDescription("Get/Set the Height for each turn of the vdHelix object."),
         Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor)),
         ScriptSerialize,
         TypeConverter(typeof(DoubleLinearConverter))]
        public double TurnHeight
        {
            get { return mTurnHeight; }
            set
            {
                if (Globals.AreEqualLength(TurnHeight, value)) return;

                if (!RaiseOnBeforeModify("TurnHeight", value)) return;

                AddHistory("TurnHeight", value);
                mTurnHeight = value;

                RaiseOnAfterModify("TurnHeight");
                InformProperties(VdConstHelixConstrain.TurnHeight);
            }
        }
        /// <summary>
        /// Get/Set the Turns of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("Turns"),
         GlobalizedDescription("Get/Set the Turns of the vdHelix object."),
         Editor(typeof(getDistUITypeEditor), typeof(UITypeEditor)),
         ScriptSerialize,
         TypeConverter(typeof(DoubleLinearConverter))]
        public double Turns
        {
            get { return mTurns; }
            set
            {
                if (Globals.AreEqualLength(Turns,  value)) return;

                if (!RaiseOnBeforeModify("Turns", value)) return;

                AddHistory("Turns", value);
                mTurns = value;

                RaiseOnAfterModify("Turns");
                InformProperties(VdConstHelixConstrain.Turns);
            }
        }
        /// <summary>
        /// Get/Set the twist direction of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("Twist"),
         GlobalizedDescription("Get/Set a flag indicating if the polyline is closed or open."),
         ScriptSerialize(VdConstHelixTwist.CounterClockWise)]
        public VdConstHelixTwist Twist
        {
            get { return mTwist; }
            set
            {
                if (Twist.Equals(value)) return;

                if (!RaiseOnBeforeModify("Twist", value)) return;

                AddHistory("Twist", value);
                mTwist = value;

                RaiseOnAfterModify("Twist");
            }
        }
        /// <summary>
        /// Get/Set which of Height, TurnHeight and Turns is kept when one of the others changes.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("Constrain"),
         GlobalizedDescription("Get/Set a flag indicating if the polyline is closed or open."),
         ScriptSerialize(VdConstHelixConstrain.Turns)]
        public VdConstHelixConstrain Constrain
        {
            get { return mConstrain; }
            set
            {
                if (Constrain.Equals(value)) return;

                if (!RaiseOnBeforeModify("Constrain", value)) return;

                AddHistory("Constrain", value);
                mConstrain = value;

                RaiseOnAfterModify("Constrain");
            }
        }
        /// <summary>
        /// Get/Set the start angle of the vdHelix object.
        /// </summary>
        [GlobalizedCategory("Geometry"),
         GlobalizedDisplayName("StartAngle"),
         GlobalizedDescription("Get/Set the start angle of the vdHelix object."),
         Editor(typeof(getAngleUITypeEditor), typeof(UITypeEditor)),
         ScriptSerialize,
         TypeConverter(typeof(DoubleAngularConverter))]
        public double StartAngle
        {
            get
            {
                double value = mStartAngle;
                // Returned normalised by FixAngle, although the raw stored value may lie outside
                // that range; equality in the setter is checked against the normalised value.
                value = Globals.FixAngle(value);
                return value;
            }
            set
            {
                if (Globals.AreEqual(StartAngle, value, Globals.DefaultAngularEquality)) return;

                if (!RaiseOnBeforeModify("StartAngle", value)) return;

                AddHistory("StartAngle", value);
                mStartAngle = value;

                RaiseOnAfterModify("StartAngle");
            }
        }
      
        #endregion
        
        #region IvdBase Members

        [Browsable(false)]
        public double Thickness
		{
			// A helix has no thickness: the getter always returns 0 and assignments are discarded.
			get { return 0;}
			set {}
		}
        #endregion

        #region Private Methods

        /// <summary>
        /// Keeps Height = TurnHeight * Turns after a setter has written one of the three,
        /// recomputing a second from the other two according to Constrain. Example: Height 6 and
        /// TurnHeight 2 give Turns 3. Divisions by a zero Turns or TurnHeight are not guarded and
        /// yield infinity or NaN in the derived field.
        /// </summary>
        private void InformProperties(VdConstHelixConstrain propertychange)
        {
            switch (propertychange)
            {
                case VdConstHelixConstrain.Height:
                    switch (mConstrain)
                    {
                        case VdConstHelixConstrain.Height:
                            // Changing Height leaves Turns alone here, so TurnHeight is rederived:
                            // Height 9 with Turns 3 gives TurnHeight 3.
                            mTurnHeight = Height / Turns;
                            break;
                        case VdConstHelixConstrain.TurnHeight:
                            // The turn height is held, so the number of turns follows the new
                            // height: Height 10 with TurnHeight 2 gives 5 turns.
                            mTurns = Height / TurnHeight;
                            break;
                        case VdConstHelixConstrain.Turns:
                            mTurnHeight = Height / Turns;
                            break;
                        default:
                            break;
                    }
                    break;
                case VdConstHelixConstrain.TurnHeight:
                    switch (mConstrain)
                    {
                        case VdConstHelixConstrain.Height:
                            // With Height constrained, a new turn height changes the count of
                            // turns instead of the overall height.
                            mTurns = Height / TurnHeight;
                            break;
                        case VdConstHelixConstrain.TurnHeight:
                            mTurns = Height / TurnHeight;
                            break;
                        case VdConstHelixConstrain.Turns:
                            // Turns are held, so the overall height grows with the turn height:
                            // TurnHeight 2 with 4 turns gives Height 8.
                            mHeight = TurnHeight * Turns;
                            break;
                        default:
                            break;
                    }
                    break;
                case VdConstHelixConstrain.Turns:
                    switch (mConstrain)
                    {
                        case VdConstHelixConstrain.Height:
                            // With Height constrained, TurnHeight is recomputed from Height and
                            // the new Turns.
                            mTurnHeight = Height / Turns;
                            break;
                        case VdConstHelixConstrain.TurnHeight:
                            // TurnHeight is held, so a new turn count stretches the overall
                            // height: 5 turns of 1.5 give Height 7.5.
                            mHeight = TurnHeight * Turns;
                            break;
                        case VdConstHelixConstrain.Turns:
                            // Turns and Height are both kept, so only the spacing between turns
                            // changes: Height 6 with 4 turns gives TurnHeight 1.5.
                            mTurnHeight = Height / Turns;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Explode an entity to its children.
        /// </summary>
        /// <returns>A vdEntities collection with the generated entities.</returns>
        public override vdCollections.vdEntities Explode()
        {
            vdCollections.vdEntities ents = new vdCollections.vdEntities();
            ents.SetUnRegisterDocument(Document);

            // Undo recording is paused while the temporary polyline is built and transformed, and
            // restored after, so the explode itself leaves no undo steps.
            if (Document != null) Document.UndoHistory.PushEnable(false);

            vdPolyline tmpPoly = new vdPolyline();
            tmpPoly.MatchProperties(this, Document);
            // The polyline is made from the default-resolution samples in ECS, then moved to world
            // coordinates with this helix's ECSMatrix.
            tmpPoly.VertexList = new Vertexes(GetSamplePoints(0, 0));
            tmpPoly.Transformby(ECSMatrix);
            ents.AddItem(tmpPoly);

            if (Document != null) Document.UndoHistory.PopEnable();

            return ents;
        }

        /// <summary>
        /// Re-builds an instance of the <see cref="vdHelix"/>.
        /// should be called if the object change its properties.
        /// </summary>
		public override void Update()
		{
			base.Update();
		}
        /// <summary>
        /// Sets the properties of this entity to be the same with the given <see cref="vdPrimary"/> insance.
        /// </summary>
        /// <param name="_from">The <see cref="vdPrimary"/> source instance with the properies.</param>
        /// <param name="thisdocument">The <see cref="vdDocument"/> that this entity belongs.</param>
        /// <remarks>This method is mainly used when matching (copying) propeties from a entity.</remarks>
		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
		    if (ReferenceEquals(this, _from) )
				return;

		    base.MatchProperties(_from, thisdocument);

            var tmpHelix = _from as vdHelix;
            // Only the helix-specific geometry is copied when the source is itself a helix; other
            // sources contribute only the base properties.
            if (tmpHelix == null)
                return;

            BaseCenter = tmpHelix.BaseCenter;
		    BaseRadius = tmpHelix.BaseRadius;
		    TopRadius = tmpHelix.TopRadius;
		    // Each setter calls InformProperties, so with some Constrain values the assignments
		    // that follow can recompute values that were copied earlier. Constrain is also copied
		    // last, so the recalculations above run under this helix's current Constrain.
		    Turns = tmpHelix.Turns;
		    Height = tmpHelix.Height;
		    TurnHeight = tmpHelix.TurnHeight;
		    Twist = tmpHelix.Twist;
		    Constrain = tmpHelix.Constrain;
		    StartAngle = tmpHelix.StartAngle;

		}
        /// <summary>
        /// Re-initializes the instance properties with the default values from the current document.
        /// </summary>
        /// <remarks>Call this method to re-initializes the document / instance properties.</remarks>
        public override void InitializeProperties()
        {
            base.InitializeProperties();
            // Copies into the existing point so the BaseCenter setter's equality and modify logic
            // is bypassed.
            BaseCenter.CopyFrom(new gPoint());
            BaseRadius = 0;
            TopRadius = 0;
            // Each of these setters triggers InformProperties with both values at zero, so the
            // derived field can become NaN until it is reassigned.
            Height = 0;
            TurnHeight = 0;
            Turns = 0;
            Twist = VdConstHelixTwist.CounterClockWise;
            Constrain = VdConstHelixConstrain.Turns;
            StartAngle = 0;
        }
        /// <summary>
        /// Translates scales and rotates an entity by the given matrix.
        /// </summary>
        /// <param name="mat">A <see cref="MiviTro.Geometry.Matrix"/> used to transform the entity.</param>
        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix()) return;

            // Scales and rotation are read from the combined ECS-to-world-then-mat matrix, so they
            // are measured in the helix's own frame.
            Matrix ecs = ECSMatrix * mat;
            MatrixProperties matProperties = ecs.Properties;

            // BaseCenter is set before base.Transformby, and the ECS matrix is recomputed from it.
            BaseCenter = mat.Transform(BaseCenter);
            // Radii use the XY scale only, and height uses only the Z scale.
            BaseRadius = BaseRadius * matProperties.GetScaleXY();
            TopRadius = TopRadius * matProperties.GetScaleXY();
            StartAngle = StartAngle + matProperties.Zangle;
            Height = Height*matProperties.Scales.z; 

            base.Transformby(mat);
        }
        /// <summary>
        /// Gets all sample points from this entity considering the curve resolution and the pixel size.
        /// </summary>
        /// <param name="curveResolution">An integer for the curve resolution.</param>
        /// <param name="pixelSize">A double for the pixel size for the given view.</param>
        /// <returns></returns>
        public override gPoints GetSamplePoints(int curveResolution, double pixelSize)
        {
            gPoints points = new gPoints();
            int nSegments = 8;
            // A positive resolution with a zero pixel size is taken as a fixed segment count per
            // turn, which bypasses the pixel-based estimate.
            if (pixelSize == 0 && curveResolution > 0)
            {
                nSegments = curveResolution;
            }
            else
            {
                if (curveResolution == 0 || pixelSize == 0)
                {
                    // Fallbacks for callers without a view: 500 and 1, replaced by the document's
                    // layout settings when a document is attached.
                    curveResolution = 500;
                    pixelSize = 1;

                    if (Document != null)
                    {
                        curveResolution = Document.ActiveLayOut.CurveResolution;
                        pixelSize = Document.ActivePureDrawEntities.CurveResPixelSize;
                    }
                }
                nSegments = MiviTro.Geometry.Globals.getArcNumSegments(curveResolution, pixelSize, mBaseRadius, 2 * Math.PI);
            }
            // Segments per turn times the whole turns plus one, so a fractional last turn still
            // gets segments. Example: 16 segments with 2.5 turns give 48 segments.
            points = MiviTro.Geometry.Globals.GetHelixSamplePoints(nSegments * ((int)mTurns + 1), mBaseRadius, mTopRadius, mHeight, mTurns, mTwist==VdConstHelixTwist.ClockWise, mStartAngle);
            return points;
        }
        /// <summary>
        /// Get the total number of the valid grip points
        /// </summary>
        /// <returns></returns>
        public override int GetValidGripPointsItems()
        {
            // Grips are the base center, the start point and the end point, in that order.
            return 3;
        }
        /// <summary>
        /// Gets all the grip points that this object contains/references.
        /// </summary>
        /// <returns>A gPoints collection with the grip points.</returns>
        public override gPoints GetGripPoints()
        {
            if (mGipPoints != null) return mGipPoints;

            mGipPoints = new gPoints();

            // An event handler may fill the grips itself; the default grips are then skipped.
            if (RaiseOnGetGripPoints(mGipPoints)) return mGipPoints;
            // The origin of the ECS transformed by ECSMatrix is the base center in world
            // coordinates. The start and end points are already in world coordinates, so they are
            // added after that transform.
            mGipPoints.Add(new gPoint());
            ECSMatrix.Transform(mGipPoints);

            mGipPoints.Add(getStartPoint());
            mGipPoints.Add(getEndPoint());

            return mGipPoints;
        }

        /// <summary>
        /// Moves the grip points at the given indexes.
        /// </summary>
        /// <param name="Indexes">A integer array with the indexes tha want to be moved.</param>
        /// <param name="dx">The delta X value.</param>
        /// <param name="dy">The delta Y value.</param>
        /// <param name="dz">The delta Z value.</param>
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0))
                return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;

            // A cached grip list of the wrong size is discarded, so the indexes below map to the
            // three default grips.
            if (mGipPoints != null && mGipPoints.Count != GetValidGripPointsItems())
                mGipPoints = null;

            gPoints tmpGrips = GetGripPoints();
            Matrix mov = new Matrix();
            mov.TranslateMatrix(dx, dy, dz);
            ECSMatrix.GetInvertion().Transform(tmpGrips);

            // When every grip is selected, the whole helix is moved.
            if (Indexes.Count == tmpGrips.Count)
            {
                Transformby(mov);
            }
            else
            {
                foreach (int index in Indexes)
                {
                    switch (index)
                    {
                        case 0: //center
                            Transformby(mov);
                            break;
                        case 1: //radius
                            // The grip at index 1 is the start of the samples, but it sets
                            // TopRadius, measured in 3D from the base center lowered by Height in
                            // ECS.
                            var tmp = new gPoint(tmpGrips[index]);
                            tmp = ECSMatrix.Transform(tmp);
                            tmp += new gPoint(dx, dy, dz);
                            var ipcs = ECSMatrix.GetInvertion();
                            tmp = ipcs.Transform(tmp);
                            var center = ipcs.Transform(BaseCenter);
                            center = center + new gPoint(0, 0, -Height);
                            TopRadius = gPoint.Distance3D(tmp, center);
                            break;
                        case 2:
                            var tmp1 = new gPoint(tmpGrips[index]);
                            tmp1 = ECSMatrix.Transform(tmp1);
                            tmp1 += new gPoint(dx, dy, dz);
                            var ipcs1 = ECSMatrix.GetInvertion();
                            tmp1 = ipcs1.Transform(tmp1);
                            var center1 = ipcs1.Transform(BaseCenter);

                            // Grip 2 sets BaseRadius as the planar distance to the center and
                            // StartAngle as the angle of the moved point around it.
                            BaseRadius = gPoint.Distance2D(tmp1, center1);
                            StartAngle = Globals.FixAngle(center1.GetAngle(tmp1));


                            break;
                        default: break;
                    }
                }
            }

            Update();
        }

        /// <summary>
        /// Gets the OSNAP points for a given object2viewcs <see cref="MiviTro.Geometry.Matrix"/>, <see cref="OsnapMode"/> mode(s), <see cref="MiviTro.Geometry.gPoint"/> pick point,
        /// <see cref="MiviTro.Geometry.gPoint"/> last point and the segment count.
        /// </summary>
        /// <param name="object2viewcs">This is a <see cref="MiviTro.Geometry.Matrix"/> that transforms object coordinate system to screen coordinate system.</param>
        /// <param name="mode">This is a <see cref="OsnapMode"/> that defines the osnap mode.</param>
        /// <param name="pickPoi">This is the <see cref="MiviTro.Geometry.gPoint"/> point that picked from the mouse.</param>
        /// <param name="LastPoi">This is the <see cref="MiviTro.Geometry.gPoint"/> point that is used to define the nearest osnap point when many points are defined.</param>
        /// <param name="SegCount">An Integer count for the segment of the entity</param>
        /// <param name="osnaps">The <see cref="MiviTro.Geometry.OsnapPoints"/> collection with the OSNAPS.</param>
        /// <returns>Returns true when succesfull.</returns>
        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            var count = osnaps.Count;
            if (mode == OsnapMode.END)
            {
                // END snaps only to the first and last sample points, both given in ECS with
                // ECSMatrix.
                mSamplePoints = GetSamplePointsThis(0, 0);
                if (mSamplePoints == null)
                    return (osnaps.Count != count);
                
                osnaps.AddItem(new OsnapPoint(mSamplePoints[0], mode, object2viewcs,
                    ECSMatrix, OsnapPoint.PointCoordSystem.Wcs,
                    this, osnaps.RenderingObject as IvdRenderViewProperties));
                osnaps.AddItem(new OsnapPoint(mSamplePoints.Last(), mode, object2viewcs,
                ECSMatrix, OsnapPoint.PointCoordSystem.Wcs,
                this, osnaps.RenderingObject as IvdRenderViewProperties));
            }
            else if (mode == OsnapMode.NEA)
            {
                mSamplePoints = GetSamplePointsThis(0, 0);
                if (mSamplePoints == null)
                    return (osnaps.Count != count);

                // NEA is delegated to a temporary polyline through the samples, so nearest-point
                // results follow the polyline's sampling.
                var tmpPoly=new vdPolyline(null,new Vertexes(mSamplePoints));
                return tmpPoly.getOsnapPoints(object2viewcs, mode, pickPoi, LastPoi, SegCount, osnaps);
            }
            return (osnaps.Count != count);
        }

        /// <summary>
        /// Draws an vdHelix entity using a vdRender object.
        /// </summary>
        /// <param name="render">An <see cref="MiviTro.Render.vdRender"/> instance that is used to draw the vdHelix.</param>
        /// <returns>The render status of the drawing.</returns>
        public override vdRender.DrawStatus Draw(MiviTro.Render.vdRender render)
        {
            lock (this)
            {
                if (ListStart(render))
                    return render.StatusDraw;

                var status = base.Draw(render);
                if (status == vdRender.DrawStatus.Successed)
                {
                    mSamplePoints = GetSamplePointsThis(render.CurveResolution, render.CurveResPixelSize);
                    // A list with fewer than two points is not drawn, but AfterDraw and the list
                    // bookkeeping below still run.
                    if (mSamplePoints.Count > 1)
                    {
                        bool useMatrix = !ECSMatrix.IsUnitMatrix();
                        if (useMatrix) render.PushMatrix(ECSMatrix);
                        render.DrawPLine(this, mSamplePoints, Thickness, vdRender.PolylineFlag.Nothing);
                        if (useMatrix) render.PopMatrix();
                        status = render.StatusDraw;
                    }
                }
                AfterDraw(render);
                if (ListEnd(render))
                    status = render.StatusDraw;
                return status;
            }
        }
        /// <summary>
        /// See <see cref="vdCurve.getStartParam"/>
        /// </summary>
        /// <returns></returns>
        public override double getStartParam()
        {
            return 0.0;
        }
        /// <summary>
        /// See <see cref="vdCurve.getStartPoint"/>
        /// </summary>
        /// <returns></returns>
        public override gPoint getStartPoint()
        {
            mSamplePoints = GetSamplePointsThis(0, 0);
            if (mSamplePoints != null && mSamplePoints.Count > 0)
            {
                return ECSMatrix.Transform(mSamplePoints[0]);
            }
            return null;
        }
        /// <summary>
        /// See <see cref="vdCurve.getEndParam"/>
        /// </summary>
        /// <returns></returns>
        public override double getEndParam()
        {
            // The end parameter is the length of the sampled polyline, so parameters run as
            // distance along the curve.
            return this.Length();
        }
        /// <summary>
        /// See <see cref="vdCurve.getEndPoint"/>
        /// </summary>
        /// <returns></returns>
        public override gPoint getEndPoint()
        {
            mSamplePoints = GetSamplePointsThis(0, 0);
            if (mSamplePoints != null && mSamplePoints.Count > 0)
            {
                return ECSMatrix.Transform(mSamplePoints.Last());
            }
            return null;
        }
        /// <summary>
        /// See <see cref="vdCurve.TestOffsetSide"/>
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override double TestOffsetSide(gPoint pt)
        {
            return 0.0;
        }
        /// <summary>
        /// See <see cref="vdCurve.InternalsetDocumentDefaults"/>
        /// </summary>
        /// <returns></returns>
        internal override bool InternalsetDocumentDefaults()
        {
            return base.InternalsetDocumentDefaults();
        }
        /// <summary>
        /// See <see cref="vdCurve.Length"/>
        /// </summary>
        /// <returns></returns>
        public override double Length()
        {
            mSamplePoints = GetSamplePointsThis(0, 0);
            return mSamplePoints.Length();
        }
        /// <summary>
        /// See <see cref="vdCurve.Area"/>
        /// </summary>
        /// <returns></returns>
        public override double Area()
        {
            return 0.0;
        }
        /// <summary>
        /// See <see cref="vdCurve.getOffsetCurve"/>
        /// </summary>
        /// <param name="offsetDist"></param>
        /// <returns></returns>
        public override vdCurves getOffsetCurve(double offsetDist)
        {
            return null;
        }
        /// <summary>
        /// See <see cref="vdCurve.Break"/>
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="newEntity"></param>
        /// <returns></returns>
        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            return (false);
        }
        /// <summary>
        /// See <see cref="vdCurve.Extend(vdCollections.vdSelection, gPoint)"/>
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override bool Extend(vdSelection entities, gPoint pt)
        {
            return false;
        }
        /// <summary>
        /// See <see cref="vdCurve.Extend(vdCollections.vdSelection, gPoint, bool)"/>
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="pt"></param>
        /// <param name="ExtendBoundary"></param>
        /// <returns></returns>
        public override bool Extend(vdSelection entities, gPoint pt, bool ExtendBoundary)
        {
            return false;
        }
        /// <summary>
        /// See <see cref="vdCurve.ToMesh"/>
        /// </summary>
        /// <param name="CurveResolution"></param>
        /// <returns></returns>
        public override vdPolyface ToMesh(int CurveResolution)
        {
            return null;
        }
        /// <summary>
        /// See
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="pt"></param>
        /// <param name="newEntity"></param>
        /// <returns></returns>
        public override bool Trim(vdSelection entities, gPoint pt, out vdCurve newEntity)
        {
            newEntity = null;
            return (false);
        }
        /// <summary>
        /// See
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="pt"></param>
        /// <param name="newEntity"></param>
        /// <param name="ExtendBoundary"></param>
        /// <returns></returns>
        public override bool Trim(vdSelection entities, gPoint pt, out vdCurve newEntity, bool ExtendBoundary)
        {
            newEntity = null;
            return (false);
        }
		#region DeSerialization
		/// <summary>
		/// Notifies the <see cref="Serializer"/> to serialize this object.
		/// </summary>
		/// <param name="serializer">The <see cref="Serializer"/> that serializes this object.</param>
		public override void Serialize(MiviTro.Serialize.Serializer serializer)
		{
			base.Serialize(serializer);

            serializer.Serialize(mBaseCenter, "BaseCenter");

		    serializer.Serialize(mBaseRadius, "BaseRadius");

		    serializer.Serialize(mTopRadius, "TopRadius");

		    serializer.Serialize(mHeight, "Height");

		    serializer.Serialize(mTurnHeight, "TurnHeight");

		    serializer.Serialize(mTurns, "Turns");

		    // Twist and Constrain are written only when they differ from their defaults, and
		    // reading leaves the field defaults in place when they are absent.
		    if (mTwist != VdConstHelixTwist.CounterClockWise)
                serializer.Serialize(mTwist, "Twist");

		    if (mConstrain != VdConstHelixConstrain.Turns)
                serializer.Serialize(mConstrain, "Constrain");


            serializer.Serialize(mStartAngle, "StartAngle");

		}
		/// <summary>
		/// Notifies the DeSerializer to De-serialize this object.
		/// </summary>
		/// <param name="deserializer">The <see cref="vdDeSerializer"/> that De-serializes this object.</param>
		/// <param name="fieldname">The field name to de-serialize</param>
		/// <param name="value">The value to be de-serialized.</param>
		public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
		{
            // Base fields are tried first; false means the name is not one this class knows.
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            if (fieldname == "BaseCenter")
                mBaseCenter = (gPoint)(value);

		    else if (fieldname == "BaseRadius")
                mBaseRadius = (double)value;

		    else if (fieldname == "TopRadius")
                mTopRadius = (double)value;

		    else if (fieldname == "Height")
                mHeight = (double)value;

		    else if (fieldname == "TurnHeight")
                mTurnHeight = (double)value;

		    else if (fieldname == "Turns")
                mTurns = (double)value;

		    else if (fieldname == "Twist")
                mTwist = (VdConstHelixTwist)value;

		    else if (fieldname == "Constrain")
                mConstrain = (VdConstHelixConstrain)value;

		    else if (fieldname == "StartAngle")
                mStartAngle = (double)value;
            else
                return false;

            return true;

		}
        #endregion


        internal override bool IsCurveDepend
        {
            get { return true; }
        }


        #region Compare
        public override int GetCompareHash()
        {
            int hashCode = 17;
            // Combines type and geometry, with a tolerance-aware hash for the lengths and the
            // angle, so helices with equal geometry compare equal.
            hashCode = (hashCode * 23) + base.GetType().GetHashCode();
            hashCode = (hashCode * 23) + Globals.GetCompareHash(BaseCenter);
            hashCode = (hashCode * 23) + Globals.GetCompareHash(BaseRadius, -1);
            hashCode = (hashCode * 23) + Globals.GetCompareHash(TopRadius, -1);
            hashCode = (hashCode * 23) + Globals.GetCompareHash(Height, -1);
            hashCode = (hashCode * 23) + Globals.GetCompareHash(TurnHeight, -1);
            hashCode = (hashCode * 23) + Globals.GetCompareHash(Turns, -1);
            hashCode = (hashCode * 23) + Twist.GetHashCode();
            hashCode = (hashCode * 23) + Constrain.GetHashCode();
            hashCode = (hashCode * 23) + Globals.GetCompareHashAngle(StartAngle, -1);

            return hashCode;
        }
        #endregion
    }
}
