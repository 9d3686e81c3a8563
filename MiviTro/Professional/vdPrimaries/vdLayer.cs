/*
 * Holds a layer's name, default pen properties and state flags, and enforces document rules on
 * them: the default and the active layer cannot be deleted, the active layer cannot be frozen, and
 * names must pass InvalidTableNameException.IsTableNameValid. Most setters return on an unchanged
 * value (PenColor does not check), ask RaiseOnBeforeModify, call AddHistory, store, then call
 * RaiseOnAfterModify. PenColor and LineType fill in defaults when first read, while Serialize and
 * GetTableDependecies look at the stored line type field. GetReferenceObjects scans the document's
 * primaries for figures whose Layer is this object.
 */
namespace MiviTro.Professional.vdPrimaries
{
	using System;
	using System.ComponentModel;
	using MiviTro.Professional.vdObjects;
	using MiviTro.Professional.vdFigures;
	using MiviTro.Serialize;
	using MiviTro.Professional.Exceptions;
	using MiviTro.Professional.Constants;

	/// <summary>
	/// A layer of the drawing: a named group of figures that share on/off, freeze, lock, plot and default pen properties.
	/// </summary>
	[TypeConverter(typeof(LayerTypeConverter))]
	[System.Runtime.InteropServices.ComVisible(true),
	System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
	System.Runtime.InteropServices.Guid("5B3F0E2A-6A8C-4C29-9E4D-3C7A1F2B8D61")]
	public sealed class vdLayer : vdPrimary
	{
		/// <summary>
		/// Default name "0"; the Name getter also falls back to it when the field is null.
		/// </summary>
		private string m_Name = "0";
		private vdColor mPenColor = null;
		private vdLineType mLineType = null;
		private VdConstLineWeight mLineWeight = VdConstLineWeight.LW_DOCUMENTDEFAULT;
		private bool mFrozen = false;
		private bool mLock = false;
		private bool mOn = true;
		private bool mPlot = true;
		private bool mVisibleOnForms = true;

		public vdLayer()
		{
		}
		public vdLayer(vdDocument doc) : this()
		{
			SetUnRegisterDocument(doc);
		}
		/// <summary>
		/// Name is set through the property after the document is set, so a name that fails
		/// IsTableNameValid throws from this constructor.
		/// </summary>
		public vdLayer(vdDocument doc, string name) : this(doc)
		{
			Name = name;
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Name"), GlobalizedDescription("Get/Set the name of the layer.")]
		public string Name
		{
			get
			{
				if (m_Name == null)
					m_Name = "0";
				return m_Name;
			}
			set
			{
				// Only an exact, case-sensitive match skips the rest of the setter.
				if (string.Compare(value, m_Name, StringComparison.InvariantCulture) == 0)
					return;
				if (!RaiseOnBeforeModify("Name", value)) return;
				// Validation comes after the before-modify event, so listeners see an invalid name
				// before the exception is thrown.
				if (!InvalidTableNameException.IsTableNameValid(value))
					throw new InvalidTableNameException();
				vdCollections.vdLayers col = Owner as vdCollections.vdLayers;
				if (col == null && Document != null && Document.Layers.FindItem(this)) col = Document.Layers;
				// The collection renames with the old Name before m_Name changes, passing whether
				// this is the default layer.
				if (col != null) col.Rename(this, Name, value, col.IsDefault(this));
				AddHistory("Name", value);
				m_Name = value == null ? null : String.Copy(value);
				RaiseOnAfterModify("Name");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("PenColor"), GlobalizedDescription("Get/Set the color of the figures drawn ByLayer.")]
		public vdColor PenColor
		{
			get
			{
				// Created on first read, so this getter never returns null.
				if (mPenColor == null)
					mPenColor = new vdColor(vdColor.ColorType.Foreground);
				return mPenColor;
			}
			set
			{
				if (!RaiseOnBeforeModify("PenColor", value)) return;
				AddHistory("PenColor", value);
				mPenColor = value;
				RaiseOnAfterModify("PenColor");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("LineType"), GlobalizedDescription("Get/Set the linetype of the figures drawn ByLayer.")]
		[TypeConverter(typeof(LineTypeConverter))]
		public vdLineType LineType
		{
			get
			{
				// With no stored line type, the document's Solid line type is used and kept in the
				// field; without a document the getter returns null.
				if (mLineType == null && Document != null)
					mLineType = Document.LineTypes.Solid;
				return mLineType;
			}
			set
			{
				if (object.ReferenceEquals(mLineType, value)) return;
				if (!RaiseOnBeforeModify("LineType", value)) return;
				AddHistory("LineType", value);
				mLineType = value;
				RaiseOnAfterModify("LineType");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("LineWeight"), GlobalizedDescription("Get/Set the line weight of the figures drawn ByLayer.")]
		public VdConstLineWeight LineWeight
		{
			get { return mLineWeight; }
			set
			{
				if (mLineWeight == value) return;
				if (!RaiseOnBeforeModify("LineWeight", value)) return;
				AddHistory("LineWeight", value);
				mLineWeight = value;
				RaiseOnAfterModify("LineWeight");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Frozen"), GlobalizedDescription("Get/Set whether the figures of the layer are left out of drawing and selection.")]
		public bool Frozen
		{
			get { return mFrozen; }
			set
			{
				if (mFrozen == value) return;
				// Freezing the active layer throws InvalidPropertyValueException before any event
				// runs; setting false is never blocked here.
				if (value && Document != null && object.ReferenceEquals(Document.ActiveLayer, this)) throw new InvalidPropertyValueException("Frozen");
				if (!RaiseOnBeforeModify("Frozen", value)) return;
				AddHistory("Frozen", value);
				mFrozen = value;
				RaiseOnAfterModify("Frozen");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Lock"), GlobalizedDescription("Get/Set whether the figures of the layer can not be modified.")]
		public bool Lock
		{
			get { return mLock; }
			set
			{
				if (mLock == value) return;
				if (!RaiseOnBeforeModify("Lock", value)) return;
				AddHistory("Lock", value);
				mLock = value;
				RaiseOnAfterModify("Lock");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("On"), GlobalizedDescription("Get/Set whether the figures of the layer are drawn.")]
		public bool On
		{
			get { return mOn; }
			set
			{
				if (mOn == value) return;
				if (!RaiseOnBeforeModify("On", value)) return;
				AddHistory("On", value);
				mOn = value;
				RaiseOnAfterModify("On");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Plot"), GlobalizedDescription("Get/Set whether the figures of the layer are printed.")]
		public bool Plot
		{
			get { return mPlot; }
			set
			{
				if (mPlot == value) return;
				if (!RaiseOnBeforeModify("Plot", value)) return;
				AddHistory("Plot", value);
				mPlot = value;
				RaiseOnAfterModify("Plot");
			}
		}

		[Browsable(false)]
		public bool VisibleOnForms
		{
			get { return mVisibleOnForms; }
			set { mVisibleOnForms = value; }
		}

		public override bool Deleted
		{
			get { return base.Deleted; }
			set
			{
				if (this.Deleted == value) return;
				if (value && Document != null)
				{
					// Deleting is refused for the default layer, the active layer and any layer
					// that InternalIsTableObjectDependOn reports as in use; setting false skips
					// these checks.
					if (Document.Layers.IsDefault(this) || object.ReferenceEquals(Document.ActiveLayer, this) || Document.InternalIsTableObjectDependOn(this, true))
						throw new CannotDeleteException(this);
				}
				base.Deleted = value;
			}
		}

		/// <summary>Redraws the view, where the figures of the layer are (an undone freeze shows them again).</summary>
		public override void Invalidate()
		{
			if (Document != null) Document.Invalidate();
		}

		public override void GetTableDependecies(vdTableDependeciesArgs args)
		{
			// A false return from AddSearchObject ends the walk for this layer before anything is
			// added.
			if (!args.AddSearchObject(this)) return;
			base.GetTableDependecies(args);
			if (args.IsObjectFound || Deleted) return;
			// Only the stored field is followed, so a Solid fallback the LineType getter has not
			// yet kept is not reported.
			if (mLineType != null)
			{
				args.AddItem(mLineType);
				mLineType.GetTableDependecies(args);
			}
		}

		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			if (object.ReferenceEquals(this, _from)) return;
			base.MatchProperties(_from, thisdocument);
			vdLayer lay = _from as vdLayer;
			if (lay == null) return;
			Name = lay.Name;
			// PenColor receives the source's vdColor object itself, not a new one.
			PenColor = lay.PenColor;
			if (lay.mLineType != null)
				LineType = thisdocument != null ? thisdocument.LineTypes.InsertCopyOf(lay.mLineType) : lay.mLineType;
			LineWeight = lay.LineWeight;
			// If this layer is the document's active layer, copying a true Frozen throws.
			Frozen = lay.Frozen;
			Lock = lay.Lock;
			On = lay.On;
			Plot = lay.Plot;
			VisibleOnForms = lay.VisibleOnForms;
		}

		/// <summary>The figures of the document (model, layouts and blocks) that are on this layer.</summary>
		public vdCollections.vdEntities GetReferenceObjects()
		{
			vdCollections.vdEntities ret = new vdCollections.vdEntities();
			if (Document == null) return ret;
			foreach (vdPrimary p in Document.GetPrimaries(true))
			{
				vdFigure fig = p as vdFigure;
				// Membership is by reference to this layer object, not by name.
				if (fig != null && object.ReferenceEquals(fig.Layer, this)) ret.AddItem(fig);
			}
			return ret;
		}

		public override string ToString()
		{
			return Name;
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(m_Name, "Name");
			// Read through the getter, so a default color is created and written when none was
			// set.
			serializer.Serialize(PenColor, "PenColor");
			if (mLineType != null)
				serializer.Serialize(mLineType, "LineType");
			// LineWeight is always written, even at LW_DOCUMENTDEFAULT; the flags below only when
			// they differ from the field defaults.
			serializer.Serialize(mLineWeight, "LineWeight");
			if (mFrozen) serializer.Serialize(mFrozen, "Frozen");
			if (mLock) serializer.Serialize(mLock, "Lock");
			if (!mOn) serializer.Serialize(mOn, "On");
			if (!mPlot) serializer.Serialize(mPlot, "Plot");
			if (!mVisibleOnForms) serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value)) return true;
			// For LineType the as cast leaves the field null when the value is not a vdLineType,
			// and the getter then falls back to Solid.
			if (fieldname == "Name") m_Name = (string)value;
			else if (fieldname == "PenColor") mPenColor = (vdColor)value;
			else if (fieldname == "LineType") mLineType = value as vdLineType;
			else if (fieldname == "LineWeight") mLineWeight = (VdConstLineWeight)value;
			else if (fieldname == "Frozen") mFrozen = (bool)value;
			else if (fieldname == "Lock") mLock = (bool)value;
			else if (fieldname == "On") mOn = (bool)value;
			else if (fieldname == "Plot") mPlot = (bool)value;
			else if (fieldname == "VisibleOnForms") mVisibleOnForms = (bool)value;
			else return false;
			return true;
		}
	}
}
