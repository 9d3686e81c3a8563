/*
 * Holds one named value of an object's extra data, together with flags for form visibility,
 * deletion and how the value transforms. Changes through Name, PropValue and Deleted raise the
 * before/after modify events and record history. A rename also tells the owning vdXProperties to
 * move its name entry. Transformby reshapes a point or number value according to TransformID.
 * MatchProperties, Clone and CopyFrom copy one property into another through the same setters, and
 * Serialize writes the optional flags only when they differ from their defaults.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// A named value of extra data attached to an object (its XProperties). The TransformID tells
	/// how a point or length value follows the transformations of the owning object.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdXProperty))]
	[Guid("7B0B3C6D-5C1E-4C52-9A0B-74D2A4E0E8A1")]
	public class vdXProperty : vdBaseObject, IvdXProperty, IvdDeleted, ICloneable
	{
		/// <summary>How the value follows a transformation of the owner.</summary>
		public enum TransformationType
		{
			None = 0,
			WorldSpacePosition = 1,
			WorldSpaceDisplacement = 2,
			WorldDirection = 3,
			WorldSpaceDist = 4,
			WorldSpaceScale = 5,
		}

		string mName = "";
		object mPropValue = null;
		bool mDeleted = false;
		bool mVisibleOnForms = true;
		TransformationType mTransformID = TransformationType.None;

		public vdXProperty()
		{
		}

		public vdXProperty(string name, object value)
		{
			// A null name is stored as an empty string, as the Name setter does.
			mName = name == null ? "" : name;
			mPropValue = value;
		}

		public string Name
		{
			get { return mName; }
			set
			{
				if (value == null) value = "";
				if (mName == value) return;
				if (!RaiseOnBeforeModify("Name", value)) return;
				AddHistory("Name", mName);
				string old = mName;
				mName = value;
				vdCollections.vdXProperties owner = Owner as vdCollections.vdXProperties;
				// The owner's name lookup is given both the old and the new name, so the property
				// can still be found after the rename.
				if (owner != null) owner.DictRename(this, old, value);
				RaiseOnAfterModify("Name");
			}
		}

		public object PropValue
		{
			get { return mPropValue; }
			set
			{
				if (!RaiseOnBeforeModify("PropValue", value)) return;
				AddHistory("PropValue", mPropValue);
				mPropValue = value;
				RaiseOnAfterModify("PropValue");
			}
		}

		[Browsable(false)]
		public bool Deleted
		{
			get { return mDeleted; }
			set
			{
				if (mDeleted == value) return;
				if (!RaiseOnBeforeModify("Deleted", value)) return;
				AddHistory("Deleted", mDeleted);
				mDeleted = value;
				RaiseOnAfterModify("Deleted");
			}
		}

		public TransformationType TransformID
		{
			get { return mTransformID; }
			set
			{
				if (mTransformID == value) return;
				AddHistory("TransformID", mTransformID);
				mTransformID = value;
			}
		}

		[Browsable(false)]
		public bool VisibleOnForms
		{
			get { return mVisibleOnForms; }
			set { mVisibleOnForms = value; }
		}

		/// <summary>A new property with the name, value and flags of this one.</summary>
		public object Clone()
		{
			vdXProperty ret = new vdXProperty();
			ret.MatchProperties(this);
			return ret;
		}

		public void CopyFrom(vdXProperty from)
		{
			MatchProperties(from);
		}

		/// <summary>Copies name, value and flags of from; a point value is copied, not shared.</summary>
		public void MatchProperties(vdXProperty from)
		{
			if (from == null || object.ReferenceEquals(from, this)) return;
			Name = from.Name;
			object v = from.PropValue;
			// Cloneable values are copied so the two properties don't share one mutable object;
			// strings are immutable and are kept as they are.
			if (v is ICloneable && !(v is string)) v = ((ICloneable)v).Clone();
			PropValue = v;
			TransformID = from.TransformID;
			VisibleOnForms = from.VisibleOnForms;
		}

		/// <summary>Applies mat to a point, vector or length value as TransformID asks.</summary>
		public void Transformby(Matrix mat)
		{
			// Only gPoint values follow position, displacement and direction, and only double
			// values follow distance and scale; any other value is left alone. The new value goes
			// through PropValue, so it raises events and records history.
			if (mat == null || mTransformID == TransformationType.None) return;
			gPoint pt = mPropValue as gPoint;
			switch (mTransformID)
			{
				case TransformationType.WorldSpacePosition:
					if (pt != null) PropValue = mat.Transform(pt);
					break;
				case TransformationType.WorldSpaceDisplacement:
				case TransformationType.WorldDirection:
					if (pt != null)
					{
						Vector v = new Vector(pt);
						mat.TransformVector(v);
						// For WorldDirection the vector is scaled back to unit length after the
						// transform; a displacement keeps the length the matrix gives it.
						if (mTransformID == TransformationType.WorldDirection) v.Normalize();
						PropValue = new gPoint(v);
					}
					break;
				case TransformationType.WorldSpaceDist:
				case TransformationType.WorldSpaceScale:
					if (mPropValue is double)
					{
						// The scale is read from how the matrix stretches a unit x vector.
						// Example: a value of 2.0 and a matrix that scales by 3 in every axis give
						// a vector of length 3, so the new value is 6.0.
						Vector v = new Vector(1.0, 0.0, 0.0);
						mat.TransformVector(v);
						PropValue = (double)mPropValue * v.Length;
					}
					break;
			}
		}

		public override string ToString()
		{
			return mName;
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mName, "Name");
			serializer.Serialize(mPropValue, "PropValue");
			// Only non-default flags are written; a missing field leaves None and true on load.
			if (mTransformID != TransformationType.None)
				serializer.Serialize(mTransformID, "TransformID");
			if (!mVisibleOnForms)
				serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			switch (fieldname)
			{
				case "Name":
					// A null name loads as an empty string, and any other value loads as its
					// ToString.
					mName = value == null ? "" : value.ToString();
					return true;
				case "PropValue":
					mPropValue = value;
					return true;
				case "TransformID":
					mTransformID = (TransformationType)value;
					return true;
				case "VisibleOnForms":
					mVisibleOnForms = (bool)value;
					return true;
				case "Deleted":
					mDeleted = (bool)value;
					return true;
			}
			return false;
		}
	}
}
