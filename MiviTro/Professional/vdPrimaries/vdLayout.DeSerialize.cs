/*
 * Restores a layout's view, rendering, grid, snap, ortho, polar-tracking, printer, perspective,
 * section and entity settings from deserialized field name and value pairs, and adds some
 * read-only layout queries and small helper types. DeSerialize first offers each field to the base
 * class, then walks a chain of name comparisons, casting the boxed value to that field's type.
 * Some branches assign through property setters and others write backing fields directly. The
 * ActionProperties property keeps its value on the Render object and wraps each change in a
 * before-modify check, a history entry and an after-modify event. Select3dStack orders selection
 * records by depth, and the remaining members report extents, viewport presence and print scale.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Actions;
using MiviTro.Render;

using MiviTro.Professional.Constants;
using MiviTro.Professional.UndoRedo;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// This is a layout object for vdDocument.
	/// </summary>
	public partial class vdLayout : vdPrimary, IvdLayout, IvdRenderingView
	{
		//*****Data Management
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// A true result from the base class means the field is already consumed, so no name
			// below is tested. Each cast unboxes to an exact type, so a value boxed as another
			// type throws InvalidCastException. Colors arrive as ARGB integers and are rebuilt
			// with Color.FromArgb. Names starting with m, plus Name, Limits, GridStyle, Sections,
			// DisableShowPrinterPaper and Entities, write fields directly rather than going
			// through a property. GridMeasure copies into the existing mGridMeasured instead of
			// replacing it. An unmatched name returns false so the caller knows the field was not
			// handled.
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			else
				if (fieldname == "IsBlackAndWhite")
					this.Render.IsBlackAndWhite = (bool)value;
				else
					if (fieldname == "ColorPalette")
						this.Render.ColorPalette = (vdRender.ColorDisplay)value;
					else
						if (fieldname == "RenderingFilter")
							this.RenderingFilter = (vdRender.RenderingFilterFlag)value;
						else
							if (fieldname == "ViewSize")
								this.ViewSize = (double)value;
							else
								if (fieldname == "ViewCenter")
									this.ViewCenter = (gPoint)value;
								else
									if (fieldname == "RenderMode")
										this.RenderMode = (vdRender.Mode)value;
									else
										if (fieldname == "ActionProperties")
											this.ActionProperties = (vdRenderGlobalProperties.ActionFlags)(value);

									else
										if (fieldname == "World2ViewMatrix")
											this.World2ViewMatrix = (Matrix)value;
										else
											if (fieldname == "World2UserMatrix")
												this.World2UserMatrix = (Matrix)value;
											else
												if (fieldname == "BkColorEx")
													BkColorEx = Color.FromArgb((int)value);
												else
													if (fieldname == "EdgeColor")
														EdgeColor = Color.FromArgb((int)value);
													else
														if (fieldname == "BkGradientColor")
															BkGradientColor = Color.FromArgb((int)value);
														else
															if (fieldname == "BkGradientAngle")
																BkGradientAngle = (double)value;
															else
																if (fieldname == "CurveResolution")
																	CurveResolution = (int)value;
																else
																	if (fieldname == "Name")
																		mName = (string)value;
																	else
																		if (fieldname == "Limits")
																			mLimits = (Box)value;
																		else
																			if (fieldname == "mGridSpaceX")
																				mGridSpaceX = (double)value;
																			else
																				if (fieldname == "mGridSpaceY")
																					mGridSpaceY = (double)value;
																				else
																					if (fieldname == "mGridMode")
																						mGridMode = (bool)value;
																					else
																						if (fieldname == "GridStyle")
																							mGridDrawingStyle = (vdRender.GridDrawingStyle)value;
																						else
																							if (fieldname == "GridMeasure")
																								mGridMeasured.CopyFrom((GridMeasured)value);
																							else
																								if (fieldname == "SnapStyle")
																									SnapStyle = (vdRender.VdConstSnapStyle)value;
																								else
																									if (fieldname == "SnapIso")
																										SnapIso = (vdRender.VdConstSnapIso)value;
																									else
																										if (fieldname == "mSnapMode")
																											mSnapMode = (bool)value;
																										else
																											if (fieldname == "mSnapModeAffect")
																												mSnapModeAffect = (vdRender.SnapModeFlags)value;
																											else
																												if (fieldname == "mSnapSpaceX")
																													mSnapSpaceX = (double)value;
																												else
																													if (fieldname == "mSnapSpaceY")
																														mSnapSpaceY = (double)value;
																													else
																														if (fieldname == "SnapAngle")
																															SnapAngle = (double)value;
																														else
																															if (fieldname == "mSnapBase")
																																mSnapBase = (gPoint)value;
																															else
																																if (fieldname == "mOrthoMode")
																																	mOrthoMode = (bool)value;
																																else
																																	if (fieldname == "mOrthoModeAxis")
																																		mOrthoModeAxis = (vdRender.OrthoModeAxisEnum)value;
																	else
																		if (fieldname == "mPolarTrack")
																			mPolarTrack = (bool)value;
																		else
																			if (fieldname == "mPolarTrackAngle")
																				mPolarTrackAngle = (double)value;
																			else
																				if (fieldname == "mPolarTrackLock")
																					mPolarTrackLock = (bool)value;
																				else
																					if (fieldname == "mPolarTrackActionFlag")
																						mPolarTrackActionFlag = (PolarTrackActionFlags)value;
																					else
																						if (fieldname == "Printer")
																						{
																							// A null Printer value is ignored, which leaves the
																							// current mPrinter in place; the branch still counts
																							// as handled.
																							if (value != null)
																							{
																								mPrinter = (vdPrint)value;
																								// The restored printer is pointed back at this
																								// layout so the two objects refer to each other.
																								mPrinter.SetLayout(this);
																							}
																						}
																						else if (fieldname == "ShowHidenEdges")
																							ShowHidenEdges = (bool)value;
																						else if (fieldname == "ViewportLTScale")
																							ViewportLTScale = (vdRender.ViewportLTScaleFlag)value;
																						else if (fieldname == "Sections")
																							mSections = (MiviTro.Professional.vdCollections.vdSectionClips)value;
																						else if (fieldname == "LensAngle")
																							LensAngle = (double)value;
																						else if (fieldname == "FocalLength")
																							FocalLength = (double)value;
																						else if (fieldname == "PerspectiveMod")
																							PerspectiveMod = (vdRender.VdConstPerspectiveMod)value;
																						else if (fieldname == "ShowUCSAxis")
																							ShowUCSAxis = (bool)value;
																						else if (fieldname == "DisableShowPrinterPaper")
																							mDisableShowPrinterPaper = (bool)value;
																						else if (fieldname == "Entities")
																							mEntities = (vdCollections.vdEntities)value;
																						else
																							return false;
			// Every matched name reaches this line, including a Printer entry whose value was
			// null.
			return true;
		}

		/// <summary>
		/// Controls some of BaseAction operations.
		/// </summary>
		[GlobalizedCategory("View")]
		[GlobalizedDisplayName("ActionProperties")]
		[GlobalizedDescription("Controls some of BaseAction operations.")]
		public vdRenderGlobalProperties.ActionFlags ActionProperties
		{
			// The layout has no field of its own for this value; it reads and writes it through
			// Render.
			get { return this.Render.ActionProperties; }
			set
			{
				// An unchanged value returns early, so no events fire and no history entry is
				// added.
				if (ActionProperties.Equals(value))
					return;
				// If the before-modify call returns false, the change is cancelled and Render
				// keeps its old value.
				if (!RaiseOnBeforeModify("ActionProperties", value))
					return;
				// The history entry is added before Render is updated, and the after-modify event
				// is raised only after the new value is stored.
				AddHistory("ActionProperties", value);
				this.Render.ActionProperties = value;
				RaiseOnAfterModify("ActionProperties");
			}
		}

		/// <summary>
		/// internal class using for 3d selection.
		/// </summary>
		internal class Select3dStack : IComparable<Select3dStack>
		{
			/// <summary>
			/// Handle of the selected item whose depth is recorded alongside it.
			/// </summary>
			internal uint handle;
			/// <summary>
			/// The only value used for ordering and display.
			/// </summary>
			internal uint depth;
			internal Select3dStack()
			{
				handle = 0;
				depth = 0;
			}
			internal Select3dStack(uint _handle, uint _depth)
			{
				handle = _handle;
				depth = _depth;
			}
			/// <summary>
			/// Shows only the depth, with no handle, which keeps sorted lists easy to read.
			/// </summary>
			public override string ToString()
			{
				return depth.ToString();
			}
			public int CompareTo(Select3dStack other)
			{
				// Ordering ignores the handle: two records with the same depth compare as 0, and
				// sorting puts the smallest depth first. A null other throws because its depth is
				// read.
				return this.depth.CompareTo(other.depth);
			}
		};

		#region PrintScaleValue
		/// <summary>
		/// Gets the numerator/denominator of current print scale. If printer scale is 1:2, the value is 2.
		/// </summary>
		[Browsable(false)]
		public double PrintScaleValue
		{
			// Both parts of the scale are read from Printer on every call; nothing is cached.
			get { return Printer.PrintScale.Numerator / Printer.PrintScale.Denumerator; }
		}
		#endregion

		/// <summary>
		/// Gets if this layout is a model layout.
		/// </summary>
		[Browsable(false)]
		public bool IsModelLayout
		{
			// Gives the inherited IsModel flag under the name the interface expects.
			get { return IsModel; }
		}

		/// <summary>
		/// Gets if this layout has viewports.
		/// </summary>
		[Browsable(false)]
		public bool IsViewPort
		{
			// This layout type always answers false whatever its entities hold; ContainsViewPorts
			// is the member that actually looks for viewports.
			get { return false; }
		}
		/// <summary>
		/// Gets wether this Layout is containing any viewports.
		/// </summary>
		[Browsable(false)]
		public bool ContainsViewPorts
		{
			get
			{
				// A model layout answers false without scanning its entities.
				if (IsModel)
					return false;
				foreach (vdFigure fig in Entities)
				{
					// Deleted figures are skipped, and the first live vdViewport ends the scan
					// with true. An empty collection, or one holding only deleted or non-viewport
					// figures, gives false.
					if (!fig.Deleted)
						if (fig is vdViewport)
							return true;
				}
				return false;
			}
		}
		/// <summary>
		/// Gets the bounding box of entities.
		/// </summary>
		/// <returns> Returns entities bounding box</returns>
		public Box GetExtents()
		{
			// The collection's bounding box is wrapped in a new Box before it is returned.
			Box b = new Box(Entities.GetBoundingBox(true, false));
			return b;
		}


		internal void Disconect()
		{
			// The owner is cleared before Dispose, so the layout is detached from its owner before
			// its resources are released.
			this.InternalSetOwner(null);
			this.Dispose();
		}


		/// <summary>
		/// Each value is numbered explicitly, so reordering members does not change any stored or
		/// compared number.
		/// </summary>
		internal enum MessageType
		{
			/// <summary>
			/// The idle notification has value 0 and sits apart from the window-message group.
			/// </summary>
			OnIdle = 0,

			#region Windows Message like
			/// <summary>
			/// Values 1 through 18 mirror the standard control input, focus and drag events.
			/// </summary>
			MouseHover = 1,
			DragDrop = 2,
			DragEnter = 3,
			DragLeave = 4,
			DragOver = 5,
			GotFocus = 6,
			LostFocus = 7,
			KeyDown = 8,
			KeyUp = 9,
			KeyPress = 10,
			MouseDown = 11,
			MouseUp = 12,
			MouseMove = 13,
			MouseClick = 14,
			MouseDoubleClick = 15,
			MouseEnter = 16,
			MouseLeave = 17,
			MouseWheel = 18,
			/// <summary>
			/// The raw window procedure message has the highest value, 19.
			/// </summary>
			WndProc = 19,
			#endregion
		};
		/// <summary>
		/// Controls horizontal and vertical scroll bar.
		/// </summary>
		public struct ScrollPropereties
		{
			/// <summary>
			/// The minimum scroll bar value.
			/// </summary>
			public int Minimum;
			/// <summary>
			/// The maximun scroll bar value.
			/// </summary>
			public int Maximum;
			/// <summary>
			/// The amount by which a scroll bar's position will change when the user clicks the scrollbar's pageup or pagedown or pan.
			/// </summary>
			public int LargeChange;
			/// <summary>
			/// The amount by which a scroll bar's position will change when the user clicks the scrollbar's arrows(forward, backward) or zoom.
			/// </summary>
			public int SmallChange;
			/// <summary>
			/// The current position.
			/// </summary>
			public int Value;
		}


	};
};
