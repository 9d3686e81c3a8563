/*
 * Represents a planar hatched figure whose boundary is made of groups of curves, with an optional
 * fill, an extrusion direction and a thickness. The curves are stored in the figure's own
 * coordinate system, and ECSMatrix maps them to world space when the bounding box, grips, exploded
 * entities and drawing are produced. Transformby keeps the curves in that local system by
 * combining the old ECS, the applied matrix and the inverse of the new ECS. Property setters run
 * the before-modify check, record history and then raise the after-modify event. BkMask holds mask
 * offset, fill colour and border settings, creating its colours only when first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Render;
using System.ComponentModel;
using MiviTro.Professional.PropertyList;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	/// Each vdCurves in PolyCurves is one boundary group; HatchProperties describes the fill, and
	/// Thickness adds a second fill and extruded boundaries offset along the local z axis when
	/// drawn.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None), System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdPolyhatch)), System.Runtime.InteropServices.Guid("CED53D3C-EDA2-4D16-A163-33CDAB9C2497")]public class vdPolyhatch : vdFigure, IvdHatchFigure, IvdPolyhatch
	{
		/// <summary>
		/// A null value means no fill: Explode then emits the boundary, and Draw treats the
		/// boundary as visible.
		/// </summary>
		[IgnoreFromObjectWalker]
		 private MiviTro.Professional.vdObjects.vdHatchProperties mHatchProperties;
		[IgnoreFromObjectWalker]
		 private vdPolyCurves mPolyCurves = new vdPolyCurves();
		 /// <summary>
		 /// Created lazily by the ExtrusionVector getter, which is why code reads the property
		 /// rather than this field.
		 /// </summary>
		 private MiviTro.Geometry.Vector mExtrusionVector;
		 private double mThickness = 0.0;
		/// <summary>
		/// Chains to the parameterless constructor first, so owners are set before the document's
		/// active hatch and thickness are applied.
		/// </summary>
		public vdPolyhatch(vdDocument doc): this()
		{
			SetUnRegisterDocument(doc);
			setDocumentDefaults();
		}
		/// <summary>
		/// Only the curve collection can be given its owner here, because no hatch properties exist
		/// yet.
		/// </summary>
		public vdPolyhatch()
		{
			if (mHatchProperties != null)
				mHatchProperties.InternalSetOwner(this);
			mPolyCurves.InternalSetOwner(this);
		}
		/// <summary>
		/// The curve objects are added to new groups as they are, not cloned; the solid fill set
		/// below replaces any active hatch taken from the document defaults.
		/// </summary>
		public vdPolyhatch(vdDocument doc, MiviTro.Professional.vdCollections.vdPolyCurves polycurves, vdColor SolidFillColor, bool DrawBoundary):this(doc)
		{
			if (polycurves != null)
			{
				foreach (vdCurves curves in polycurves)
				{
					vdCurves newcurves = new vdCurves();
					foreach (vdCurve curve in curves)
						newcurves.AddItem(curve);
					mPolyCurves.AddItem(newcurves);
				}
			}
			// The setter copies this temporary object into the figure's own instance, and the
			// colour and boundary flag are then set on that instance.
			HatchProperties = new vdHatchProperties(VdConstFill.VdFillModeSolid);
			HatchProperties.FillColor = SolidFillColor;
			HatchProperties.DrawBoundary = DrawBoundary;
		}
		/// <summary>
		/// Gets the bounding box for the object.
		/// </summary>
		public override Box BoundingBox
		{
			get
			{
				// Fast path without locking; the lock below makes sure only one thread builds the
				// cached box.
				if (!mBoundBox.IsEmpty)
					return mBoundBox;
				lock (this) {
					if (mBoundBox.IsEmpty) {
						foreach (vdCurves curves in PolyCurves) {
							if (!curves.Deleted) {
								// Deleted groups add nothing to the box, matching what Draw and
								// the grip methods show.
								foreach (vdCurve curve in curves)
									mBoundBox.AddBox(curve.BoundingBox);
							}
						}
						// The margin is added in local coordinates so the copy offset by Thickness
						// still fits, and only then is the box moved to world space.
						mBoundBox.ExpandBy(Thickness);
						mBoundBox.TransformBy(ECSMatrix);
					}
					return mBoundBox;
				}
			}
		}
		[TypeConverter(typeof(DoubleLinearConverter)), ScriptSerialize(0.0), GlobalizedCategory("Geometry"), GlobalizedDescription("Get/Set the object's thickness in Drawing Units."), GlobalizedDisplayName("Thickness")]
		[Editor(typeof(getDistUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public double Thickness
		{
			set
			{
				 // Changes within the length tolerance are ignored, and a listener can cancel the
				 // change through RaiseOnBeforeModify.
				 if (Globals.AreEqualLength(this.Thickness, value))
					return;
				 if(!RaiseOnBeforeModify("Thickness", value))
					return;
				 AddHistory("Thickness", value);
				mThickness = value;
				RaiseOnAfterModify("Thickness");
			}
			get
			{
				return mThickness;
			}
		}
		[ScriptSerialize, GlobalizedCategory("Geometry"), GlobalizedDescription("Get/Set the 3D vector extrusion direction for the object."), GlobalizedDisplayName("ExtrusionVector")]
		public MiviTro.Geometry.Vector ExtrusionVector
		{
			set
			{
				// The value is copied into the existing vector, so the caller's instance is not
				// kept.
				if (ExtrusionVector.Equals(value))
					return;
				 if (!RaiseOnBeforeModify("ExtrusionVector", value))
					return;
				 AddHistory("ExtrusionVector", value);
				ExtrusionVector.CopyFrom(value);
				RaiseOnAfterModify("ExtrusionVector");
			}
			get
			{
				if (mExtrusionVector == null)
					mExtrusionVector = new MiviTro.Geometry.Vector();
				return mExtrusionVector;
			}
		}
		[ScriptSerialize, GlobalizedCategory("Geometry"), GlobalizedDescription("Get/Set the hatch properties of the vdPolyhatch object."), GlobalizedDisplayName("HatchProperties")]
		public vdHatchProperties HatchProperties
		{
			set
			{
				 if (!RaiseOnBeforeModify("HatchProperties", value))
					return;
				 AddHistory("HatchProperties", value);

				// A non-null value is copied into the figure's own instance, which is attached to
				// this figure and its document; null removes the fill.
				if (value != null) {
					if (mHatchProperties == null)
						mHatchProperties = new vdHatchProperties();
					mHatchProperties.SetDocument(this.Document, !IsDocumentRegister);
					// Clearing the owner first and then setting it again re-attaches an instance
					// that may already belong to this figure.
					mHatchProperties.InternalSetOwner(null);
					mHatchProperties.InternalSetOwner(this);
					mHatchProperties.CopyFrom(value);
				}
				else {
					mHatchProperties = null;
				}
				RaiseOnAfterModify("HatchProperties");
			}
			get
			{
				return mHatchProperties;
			}
		}
		[GlobalizedCategory("Geometry"), GlobalizedDescription("Get the collection of vdCurves consisting the vdPolyface object."), GlobalizedDisplayName("PolyCurves")]
		public vdPolyCurves PolyCurves
		{
			get
			{
				return mPolyCurves;
			}
		}
		/// <summary>
		/// The non-short-circuit | makes every curve add its points to intPoints even after an
		/// earlier hit.
		/// </summary>
		public override bool IntersectWith(MiviTro.Professional.vdPrimaries.vdFigure pEntity, MiviTro.Professional.Constants.VdConstInters intersectOption, MiviTro.Geometry.gPoints intPoints)
		{
			if (pEntity == null)
				return false;
			bool ret = false;
			foreach (vdCurves curves in PolyCurves)
			{
				foreach(vdCurve curve in curves)
					ret = curve.IntersectWith(pEntity, intersectOption, intPoints) | ret;
			}
			return ret;
		}
		/// <summary>
		/// Undo recording and matching of extra properties are turned off while copies are built,
		/// and both are restored in the same order at the end.
		/// </summary>
		public override vdEntities Explode()
		{
			vdEntities ents = new vdEntities();
			ents.SetUnRegisterDocument(this.Document);
			if (Document != null) {
				Document.PushMatchXproperties(MiviTro.Professional.vdObjects.vdDocument.MatchXpropertiesFlag.None);
				Document.UndoHistory.PushEnable(false);
			}
			
			// Boundary curves are emitted when there is no hatch or when the hatch asks for its
			// boundary to be drawn.
			if (HatchProperties == null || (HatchProperties != null && HatchProperties.DrawBoundary)) {
				foreach (vdCurves curves in PolyCurves) {
					if (!curves.Deleted)
					{
						foreach (vdCurve curve in curves)
						{
							// Each clone is moved to world space and given this figure's layer,
							// pen and line settings, so the pieces look like the original.
							vdCurve newCurve = curve.Clone(this.Document) as vdCurve;
							if (newCurve != null) {
								newCurve.Transformby(ECSMatrix);
								newCurve.Thickness = Thickness;
								newCurve.LineType = LineType;
								newCurve.LineTypeScale = LineTypeScale;
								newCurve.Layer = Layer;
								newCurve.LineWeight = LineWeight;
								newCurve.PenColor = PenColor;
								newCurve.PenWidth = PenWidth;
								newCurve.TransparencyMethod = this.TransparencyMethod;
								IvdHatchFigure curvefig = newCurve as IvdHatchFigure;
								if (curvefig != null) {
									// A cloned curve that can carry its own hatch has it cleared,
									// so only its outline is emitted.
									curvefig.HatchProperties = null;
								}
								ents.AddItem(newCurve);
							}
						}
					}
				}
			}
			// Fill pieces are appended after the boundary curves and use the same ECS transform.
			if (HatchProperties != null && HatchProperties.FillMode != VdConstFill.VdFillModeNone) {
				this.HatchProperties.Explode(this.ECSMatrix, ents);
			}
			if (Document != null) {
				Document.PopMatchXproperties();
				Document.UndoHistory.PopEnable();
			}
			return ents;
		}
		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			// Children are only moved to the new document when the base call accepts it.
			if (!base.SetDocument(document, isDocumentUnregister))
				return false;
			mPolyCurves.SetDocument(document, isDocumentUnregister);
			if (mHatchProperties != null)
				mHatchProperties.SetDocument(document, isDocumentUnregister);
			return true;
		}
		/// <summary>
		/// Resets vdPolyhatch's properties.
		/// </summary>
		public override void InitializeProperties()
		{
			// Curves are emptied, the extrusion reset to the default vector and the hatch removed
			// before the base resets the shared properties.
			mPolyCurves.RemoveAll();
			this.ExtrusionVector.CopyFrom(new MiviTro.Geometry.Vector());
			mThickness = 0.0;
			mPolyCurves.InternalSetOwner(this);
			mHatchProperties = null;
			base.InitializeProperties();
		}
		internal override bool InternalsetDocumentDefaults()
		{
			if (!base.InternalsetDocumentDefaults())
				return false;
			// An active hatch whose mode is none is not copied, so the figure keeps whatever hatch
			// it already had.
			if (Document.ActiveHatchProperties.FillMode != VdConstFill.VdFillModeNone)
				this.HatchProperties = Document.ActiveHatchProperties;
			Thickness = Document.ActiveThickness;
			foreach (vdCurves curves in PolyCurves) {
				foreach (vdCurve curve in curves)
					curve.InternalsetDocumentDefaults();
			}
			return true;
		}
		/// <summary>
		/// Maps an index into the flat grip list to a curve and a grip index within it. Example:
		/// curves with 4 and 3 grips and index 5 give count 4 (5 is not less) and then count 7, so
		/// the second curve and grip 5 - 4 = 1 are returned; indexes past the total return null and
		/// -1.
		/// </summary>
		private vdCurve GetSubCurveFromGrip(int index, out int subgripindex) {
			int count = 0;
			foreach (vdCurves curves in PolyCurves)
			{
				if (!curves.Deleted)
				{
					foreach (vdCurve curve in curves)
					{
						var gp = curve.GetGripPoints();
						count += gp.Count;
						if (index < count)
						{
							int prevcount = count - gp.Count;
							subgripindex = index - prevcount;
							return curve;
						}
					}
				}
			}
			subgripindex = -1;
			return null;
		}
		public override void MoveGripPointsAt(MiviTro.Geometry.Int32Array Indexes, double dx, double dy, double dz)
		{
			// Nothing happens for an empty selection or a zero move, and a handler returning true
			// from RaiseOnMoveGripPointsAt takes over the move.
			if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0))
				return;
			if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz))
				return;
			// A cached grip list whose size no longer matches the curves is dropped so
			// GetGripPoints rebuilds it.
			if (mGipPoints != null && mGipPoints.Count != GetValidGripPointsItems())
				mGipPoints = null;
			var gpts = GetGripPoints();
			// When every grip is selected, the whole figure is translated, which also updates
			// extrusion and hatch.
			if (Indexes.Count == gpts.Count)
			{
				Matrix m = new MiviTro.Geometry.Matrix();
				m.TranslateMatrix(dx, dy, dz);
				 Transformby(m);
			}
			else
			{
				foreach (int index in Indexes)
				{
					int gripindex;
					vdCurve curve = GetSubCurveFromGrip(index, out gripindex);
					// An index that maps to no curve stops the loop, and Update is then not
					// called.
					if (curve == null)
						return;
					Int32Array array = new Int32Array();
					array.AddItem(gripindex);
					// The world delta is turned into a local one by transforming both the origin
					// and the delta with the inverse ECS and subtracting, which removes the
					// translation part. Example: if the inverse only shifts by t, then p2 = (d +
					// t) - t = d.
					Matrix pm = ECSMatrix.GetInvertion();
					gPoint translation = pm.Transform(new gPoint());
					gPoint p2 = pm.Transform(new gPoint(dx, dy, dz));
					p2.x -= translation.x;
					p2.y -= translation.y;
					p2.z -= translation.z;
					curve.MoveGripPointsAt(array, p2.x, p2.y, p2.z);
				}
			}
			Update();
		}

		/// <summary>
		/// The list is cached until reset; a handler can fill it, otherwise grips of non-deleted
		/// groups are collected in local space and moved to world space in one call, in the order
		/// GetSubCurveFromGrip counts them.
		/// </summary>
		public override gPoints GetGripPoints()
		{
			if (mGipPoints != null)
				return mGipPoints;
			mGipPoints = new gPoints();
			if (RaiseOnGetGripPoints(mGipPoints))
				return mGipPoints;
			foreach (vdCurves curves in PolyCurves)
			{
				if (!curves.Deleted)
				{
					foreach (vdCurve curve in curves)
					{
						var gpts = curve.GetGripPoints();
						mGipPoints.AddRange(gpts);
					}
				}
			}
			ECSMatrix.Transform(mGipPoints);
			return mGipPoints;
		}
		/// <summary>
		/// Counts grips the same way GetGripPoints collects them, so MoveGripPointsAt can detect a
		/// stale cache.
		/// </summary>
		public override int GetValidGripPointsItems()
		{
			int count = 0;
			foreach (vdCurves curves in PolyCurves)
			{
				if (!curves.Deleted)
				{
					foreach (vdCurve curve in curves)
					{
						count += curve.GetValidGripPointsItems();
					}
				}
			}
			return count;
		}
		public override string ToString()
		{
			// The display name is looked up in the localized dictionary by the type's name.
			return GlobalizedDictionary.Dictionary[this.GetType().Name];
		}
		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			// Hatch settings are taken from any hatch figure, but thickness, extrusion and curves
			// only from another vdPolyhatch; curves are cloned into thisdocument and each group's
			// Operation is kept.
			if (this == _from)
				return;
			base.MatchProperties(_from, thisdocument);
			IvdHatchFigure fhatch = _from as IvdHatchFigure;
			if (fhatch != null)
				HatchProperties = fhatch.HatchProperties;
			vdPolyhatch f = _from as vdPolyhatch;
			if (f == null)
				return;
			this.Thickness = f.Thickness;
			this.ExtrusionVector = f.ExtrusionVector;
			this.PolyCurves.RemoveAll();
			foreach (vdCurves curves in f.PolyCurves) {
				vdCurves toCurves = new vdCurves();
				toCurves.Operation = curves.Operation;
				PolyCurves.AddItem(toCurves);
				foreach (vdCurve geo in curves) {
					toCurves.AddItem(geo.Clone(thisdocument) as vdCurve);
				}
			}
		}
		public override void InternalSetOwner(vdBaseObject owner)
		{
			base.InternalSetOwner(owner);
			// Children are owned by this figure only while it has an owner itself, so detaching
			// the figure also detaches them.
			var ownerreal = (owner == null) ? null : this;
			if (mHatchProperties != null)
				mHatchProperties.InternalSetOwner(ownerreal);
			this.PolyCurves.InternalSetOwner(ownerreal);
		}
		public override MiviTro.Geometry.Matrix ECSMatrix
		{
			get
			{
				 
				// The default (0,0,1) extrusion needs no transform; for any other direction the
				// matrix is built once and cached in mEcsMatrix.
				if (ExtrusionVector.Is001())
					return Matrix.Identity;
				else
				{
					if (mEcsMatrix != null)
						return mEcsMatrix;
					else
					{
						mEcsMatrix = new MiviTro.Geometry.Matrix();
						mEcsMatrix.ApplyECS2WCS(ExtrusionVector);
						return mEcsMatrix;
					}
				}
			}
		}
		public override void Transformby(MiviTro.Geometry.Matrix mat)
		{
			// The z scale of the combined ECS and transform matrix scales Thickness, and the
			// transformed extrusion becomes the new ECS.
			if (mat.IsUnitMatrix())
				return;
			MiviTro.Geometry.Matrix ecs = ECSMatrix * mat;
			var obj = ecs.Properties;
			this.Thickness *= obj.Scales.z;
			var extrVec = ExtrusionVector.Clone() as Vector;
			mat.TransformVector(extrVec);
			ExtrusionVector = extrVec;
			base.Transformby(mat);
			// ECSMatrix is read after the extrusion change, so m1 carries curves from the old
			// local system through mat into the new one, keeping them planar in z.
			MiviTro.Geometry.Matrix m1 = ecs * ECSMatrix.GetInvertion();
			foreach (vdCurves curves in this.PolyCurves)
			{
				foreach (vdCurve curve in curves)
					curve.Transformby(m1);
			}
			if (HatchProperties != null) {
				HatchProperties.Transformby(m1);
				// The hatch origin is transformed by mat itself, not by m1.
				HatchProperties.HatchOrigin = mat.Transform(HatchProperties.HatchOrigin);
			}
		}
		/// <summary>
		/// Creates a new vdPolyhatch from the supplied vertex list.
		/// </summary>
		/// <param name="vertexList"></param>
		/// <returns>a new instance of the vdPolyhatch object.</returns>
		public static vdPolyhatch CreateHatchedPolyline(MiviTro.Geometry.Vertexes vertexList)
		{
			MiviTro.Geometry.Vertexes verlist = new Vertexes(vertexList);
			verlist.RemoveEqualPoints();
			MiviTro.Geometry.Vector extr = new Vector();
			if (verlist.Count > 2)
				extr.CalculateExtrution(verlist[0], verlist[1], verlist[2]);
			MiviTro.Geometry.Matrix ecs = new Matrix();
			ecs.ApplyWCS2ECS(extr);
			vdPolyhatch vdHatch = new vdPolyhatch();
			vdPolyline vdPline = new vdPolyline();
			vdPline.Flag = VdConstPlineFlag.PlFlagCLOSE;
			vdPline.VertexList = vertexList;
			vdCurves vdCurves = new vdCurves();
			vdHatch.PolyCurves.AddItem(vdCurves);
			vdCurves.Operation = MiviTro.Geometry.GpcWrapper.ClippingOperation.UNION;
			vdPline.Transformby(ecs);
			vdCurves.AddItem(vdPline);
			vdHatch.ExtrusionVector = extr;
			return vdHatch;
		}
		public override void Update()
		{
			// Each curve is refreshed through InternalUpdate, which runs the base update and the
			// hatch update for that curve.
			InternalUpdate();
			foreach (vdCurves curves in this.PolyCurves)
			{
				foreach (vdCurve curve in curves)
					curve.InternalUpdate();
			}
		}
		internal void InternalUpdate()
		{
			base.Update();
			if (HatchProperties != null)
				HatchProperties.InternalUpdate();
		}
		public override MiviTro.Render.vdRender.DrawStatus Draw(vdRender render)
		{
			// Drawing is locked so the cached box, grips and ECS matrix are not changed during a
			// draw, and a true ListStart returns the render's status at once.
			lock (this) {
				if (ListStart(render))
					return render.StatusDraw;
				vdRender.DrawStatus status = base.Draw(render);
				if (status == vdRender.DrawStatus.OK)
				{
					bool func = !ECSMatrix.IsUnitMatrix();
					if (func)
						render.PushMatrix(ECSMatrix);
					
					bool DrawBoundary = true;
					if (HatchProperties != null)
						DrawBoundary = HatchProperties.DrawBoundary;
					// Hidden-line display always shows the boundary and skips the fill.
					if (render.Display == vdRender.DisplayMode.HiddenLineRemoved)
						DrawBoundary = true;
					if (render.Display != vdRender.DisplayMode.HiddenLineRemoved && HatchProperties != null)
					{
						status = HatchProperties.FillRegion(render);
						// A non-zero thickness draws the fill a second time, shifted by Thickness
						// along local z, unless the first fill was cancelled.
						if (status != vdRender.DrawStatus.Cancel && Thickness != 0)
						{
							Matrix m = new Matrix();
							m.TranslateMatrix(0, 0, Thickness);
							render.PushMatrix(m);
							status = HatchProperties.FillRegion(render);
							render.PopMatrix();
						}
					}
					// Curves are also sent to selection renders, so a figure without a visible
					// boundary can still be picked.
					if (Thickness != 0.0 || DrawBoundary || render is MiviTro.Render.RenderSelect) {
						foreach (vdCurves curves in PolyCurves) {
							if (!curves.Deleted) {
								foreach (vdCurve curve in curves) {
									var pts = curve.GetSamplePointsThis(render.CurveResolution, render.CurveResPixelSize);
									render.PushDrawFigureList(curve);
									render.PushMatrix(curve.ECSMatrix);
									// The line-type flag is passed only when the boundary is drawn
									// around a real fill; each curve draws in its own ECS inside
									// this figure's.
									render.DrawPLine(curve, pts, Thickness, 

										(DrawBoundary && HatchProperties != null && HatchProperties.FillMode != VdConstFill.VdFillModeNone) ? vdRender.PolylineFlag.LineTypeGen : 0
										);
									render.PopDrawFigureList();
									render.PopMatrix();
									status = render.StatusDraw;
								}
							}
						}
					}
					if (func)
						render.PopMatrix();
				}
				AfterDraw(render);
				if (ListEnd(render))
					status = render.StatusDraw;
				return status;
			}
		}
		/// <summary>
		/// Converts the MiviTro.Professional.vdFigures.vdPolyhatch object to a vdPolyFace 
		/// returning a 3D represenation of the object.
		/// </summary>
		/// <param name="CurveResolution">The curve resolution used to convert curved geometry to linear segments.</param>
		/// <returns>A new instance of the vdPolyface object containing the mesh information of the object.</returns>
		public vdPolyface ToMesh(int CurveResolution)
		{
			MiviTro.Generics.vdArray<MiviTro.Geometry.gPoints> arrays = new MiviTro.Generics.vdArray<MiviTro.Geometry.gPoints>();
			foreach (vdCurves curves in this.mPolyCurves)
			{
				MiviTro.Geometry.gPoints pts = new MiviTro.Geometry.gPoints();
				foreach (vdCurve curve in curves) {
					MiviTro.Geometry.gPoints ptcurve = curve.GetSamplePoints(CurveResolution, 0.0).Clone() as MiviTro.Geometry.gPoints;
					curve.ECSMatrix.Transform(ptcurve);
					pts.AddRange(ptcurve);
				}
				arrays.AddItem(pts);
			}
			bool closed;
			if (HatchProperties != null && HatchProperties.FillMode != VdConstFill.VdFillModeNone) {
				closed = true;
			}
			else {
				closed = false;
			}
			return ToMesh(this, arrays, Thickness, closed, false);
        }

		/// <summary>
		/// The hatch is written only for a real fill, thickness only when non-zero and extrusion
		/// only when not the default, so reading skips those fields and keeps the defaults.
		/// </summary>
		public override void Serialize(MiviTro.Serialize.Serializer serializer)
		{
			base.Serialize(serializer);
			if (mHatchProperties != null) {
				if (mHatchProperties.FillMode != VdConstFill.VdFillModeNone) {
					serializer.Serialize(mHatchProperties, "HatchProperties");
				}
			}
			serializer.Serialize(mPolyCurves, "PolyCurves");
			if (Thickness != 0.0)
				serializer.Serialize(mThickness, "Thickness");
			if (ExtrusionVector.Is001() == false)
				serializer.Serialize(mExtrusionVector, "ExtrusionVector");
		}
		/// <summary>
		/// Fields are assigned directly, without modify events or history.
		/// </summary>
		public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			if (fieldname == "HatchProperties")
				this.mHatchProperties = (vdHatchProperties)value;
			else if (fieldname == "Thickness")
				mThickness = (double)value;
			else if (fieldname == "ExtrusionVector")
				mExtrusionVector = (MiviTro.Geometry.Vector)value;
			else if (fieldname == "PolyCurves")
				mPolyCurves = (vdPolyCurves)value;
			else
				return false;
			return true;
		}

		internal override bool IsCurveDepend
		{
			get {
				return PolyCurves.IsCurveDepend;
			}
		}
		/// <summary>
		/// Takes the plane from the first curve whose sample points give a normal, or else from all
		/// points of the first group that gives one; a normal of (0,0,-1) is treated as (0,0,1).
		/// </summary>
		public bool ApplyAutoNormal() {
			MiviTro.Geometry.Vector normal = null;
			foreach (vdCurves curves in PolyCurves) {
				gPoints pts = new gPoints();
				foreach (vdCurve geo in curves) {
					var pts1 = geo.GetSamplePoints(0,0.0);
					normal = pts1.GetNormal();
					if (normal != null)
						break;
					else {//adds pts
						foreach (var item in pts1) {
							pts.Add(item);
						}
					}
				}
				if (normal != null)
					break;
				normal = pts.GetNormal();
				if (normal != null)
					break;
			}
			if (normal == null)
				return false;
			if (normal.Equals(new Vector(0, 0, -1)))
				normal = new Vector(0, 0, 1);
			// Nothing changes when no normal is found or it already matches the extrusion.
			if (ExtrusionVector.Equals(normal))
				return false;
			//transform to this plane
			Matrix ecs1 = new Matrix();
			ecs1.ApplyWCS2ECS(normal);
			double zvalue = 0;int count = 0;
			foreach (vdCurves curves in PolyCurves)
			{
				foreach (vdCurve geo in curves)
				{
					var pts = geo.GetSamplePoints(0, 0.0);
					foreach (var item in pts) {
						gPoint itemnew = item ;
						itemnew =	ecs1.Transform(item);
						if (count == 0)
							zvalue = itemnew.z;
						else if (!Globals.AreEqual(itemnew.z, zvalue, Globals.DefaultCompareZEquality)) {
							return false;
						}
						count++;
					}
				}
			}
			// Curves are moved into the new plane before the extrusion is set, so ECSMatrix then
			// maps them back to their world position.
			foreach (vdCurves curves in PolyCurves) {
				foreach (vdCurve geo in curves) {
					geo.Transformby(ecs1);
				}
			}
			ExtrusionVector = normal;
			return true;
		}

		/// <summary>
		/// Combines the type, the hatch and the curves; a zero curve hash makes the whole hash 0.
		/// </summary>
		public override int GetCompareHash()
		{
			int hash = 17;
			hash = hash * 23 + this.GetType().GetHashCode();
			if (this.HatchProperties != null)
				hash = hash * 23 + HatchProperties.GetCompareHashCode();
			int hash2 = PolyCurves.GetCompareHashCode();
			if (hash2 == 0)
				return 0;
			hash = hash * 23 + hash2;
			return hash;
		}
	}
	/// <summary>
	/// Holds a mask offset, fill and border colours and their valid flags.
	/// </summary>
	internal class BkMask
	{
		/// <summary>
		/// Kept as float, so values set through Offset lose double precision.
		/// </summary>
		private float mOffset = 0;
		private MiviTro.Professional.vdObjects.vdColor mcolor = null;
		private bool mIsValid = false;
		public bool IsValid
		{
			get { return mIsValid; }
			set { mIsValid = value; }
		}
		public double Offset
		{
			get { return mOffset; }
			set { mOffset = (float)value; }
		}
		/// <summary>
		/// Created on first use and bound to the owner's document on each call, so owner must not
		/// be null.
		/// </summary>
		public MiviTro.Professional.vdObjects.vdColor GetColor(vdBaseObject owner)
		{
			if (mcolor == null)
				mcolor = new MiviTro.Professional.vdObjects.vdColor();
			mcolor.SetDocument(owner.Document, true);
			return mcolor;
		}
		/// <summary>
		/// The colour is copied into this object's own instance, so the caller's object is not
		/// kept.
		/// </summary>
		public void SetColor(MiviTro.Professional.vdObjects.vdColor color)
		{
			if (color == null || mcolor == null)
				mcolor = new MiviTro.Professional.vdObjects.vdColor(); ;
			mcolor.CopyFrom(color);
		}

		private bool mIsBorderValid;
		public bool IsBorderValid
		{
			get { return mIsBorderValid; }
			set { mIsBorderValid = value; }
		}
		private VdConstLineWeight mBorderPenWidth;
		public VdConstLineWeight BorderPenWidth
		{
			get { return mBorderPenWidth; }
			set { mBorderPenWidth = value; }
		}
		MiviTro.Professional.vdObjects.vdColor mBordercolor = null;
		/// <summary>
		/// Like GetColor, the border colour is created on first use and bound to the owner's
		/// document.
		/// </summary>
		public MiviTro.Professional.vdObjects.vdColor GetBorderColor(vdBaseObject owner)
		{
			if (mBordercolor == null)
				mBordercolor = new MiviTro.Professional.vdObjects.vdColor();
			mBordercolor.SetDocument(owner.Document, true);
			return mBordercolor;
		}
		/// <summary>
		/// As in SetColor, the value is copied into this object's own instance.
		/// </summary>
		public void SetBorderColor(MiviTro.Professional.vdObjects.vdColor color)
		{
			if (color == null || mBordercolor == null)
				mBordercolor = new MiviTro.Professional.vdObjects.vdColor(); ;
			mBordercolor.CopyFrom(color);
		}
	}
}
