using System;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// A filter of figures. An empty list lets every value pass; a figure matches when it passes every
	/// non-empty list. Names are compared without case and "*" matches any value.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdFilterObject))]
	[Guid("E2B7C4A1-9D3F-4B6E-8C15-0A7F2D9E6B38")]
	public class vdFilterObject : IvdFilterObject
	{
		StringArray mTypes = new StringArray();
		StringArray mLayers = new StringArray();
		StringArray mPenStyles = new StringArray();
		StringArray mPenColors = new StringArray();
		StringArray mBlocks = new StringArray();
		StringArray mTextStyles = new StringArray();
		StringArray mDimStyles = new StringArray();
		StringArray mLabels = new StringArray();
		StringArray mLayOuts = new StringArray();
		StringArray mXProperties = new StringArray();
		bool mNestedObjects = false;
		short mVisible = -1;
		short mDeleted = 0;

		public vdFilterObject()
		{
		}

		/// <summary>Type names of the figures, such as "vdLine".</summary>
		public StringArray Types { get { return mTypes; } }
		public StringArray Layers { get { return mLayers; } }
		/// <summary>Names of the line types.</summary>
		public StringArray PenStyles { get { return mPenStyles; } }
		/// <summary>Colors as vdColor.ToString writes them ("ByLayer", "1", "255,0,0").</summary>
		public StringArray PenColors { get { return mPenColors; } }
		/// <summary>Block names of inserts.</summary>
		public StringArray Blocks { get { return mBlocks; } }
		public StringArray TextStyles { get { return mTextStyles; } }
		public StringArray DimStyles { get { return mDimStyles; } }
		public StringArray Labels { get { return mLabels; } }
		/// <summary>Names of the layouts that hold the figures.</summary>
		public StringArray LayOuts { get { return mLayOuts; } }
		/// <summary>Names of XProperties the figure must have.</summary>
		public StringArray XProperties { get { return mXProperties; } }
		/// <summary>Whether the figures inside blocks of inserts are searched too.</summary>
		public bool NestedObjects { get { return mNestedObjects; } set { mNestedObjects = value; } }
		/// <summary>-1 any, 0 invisible only, 1 visible only.</summary>
		public short Visible { get { return mVisible; } set { mVisible = value; } }
		/// <summary>-1 any, 0 not deleted only, 1 deleted only.</summary>
		public short Deleted { get { return mDeleted; } set { mDeleted = value; } }

		public bool Matches(vdFigure obj)
		{
			if (obj == null) return false;
			if (mDeleted >= 0 && obj.Deleted != (mDeleted == 1)) return false;
			if (mVisible >= 0)
			{
				object vis = GetPropertyValue(obj, "visibility");
				if (vis != null && (vis.ToString() == "Visible") != (mVisible == 1)) return false;
			}
			if (!InList(mTypes, obj.GetType().Name)) return false;
			if (!InList(mLabels, obj.Label)) return false;
			if (!InList(mLayers, NameOf(GetPropertyValue(obj, "Layer")))) return false;
			if (!InList(mPenStyles, NameOf(GetPropertyValue(obj, "LineType")))) return false;
			if (mPenColors.Count > 0 && !ColorInList(GetPropertyValue(obj, "PenColor") as vdColor)) return false;
			if (!InList(mBlocks, NameOf(GetPropertyValue(obj, "Block")))) return false;
			if (mTextStyles.Count > 0 && !(GetPropertyValue(obj, "Style") is vdTextstyle && InList(mTextStyles, NameOf(GetPropertyValue(obj, "Style"))))) return false;
			if (mDimStyles.Count > 0 && !(GetPropertyValue(obj, "Style") is vdDimstyle && InList(mDimStyles, NameOf(GetPropertyValue(obj, "Style"))))) return false;
			if (mLayOuts.Count > 0 && !InList(mLayOuts, LayoutName(obj))) return false;
			foreach (string name in mXProperties)
			{
				if (obj.XPropertiesRef == null || obj.XPropertiesRef.FindName(name) == null) return false;
			}
			return true;
		}

		static bool InList(StringArray list, string value)
		{
			if (list.Count == 0) return true;
			if (value == null) return false;
			foreach (string item in list)
			{
				if (item == "*" || string.Equals(item, value, StringComparison.InvariantCultureIgnoreCase)) return true;
			}
			return false;
		}

		bool ColorInList(vdColor color)
		{
			if (color == null) return false;
			foreach (string item in mPenColors)
			{
				if (item == "*" || string.Equals(item, color.ToString(), StringComparison.InvariantCultureIgnoreCase)) return true;
				vdColor c = new vdColor();
				try
				{
					c.FromString(item);
				}
				catch (FormatException)
				{
					continue;
				}
				if (c.ColorFlag == color.ColorFlag && c.ToString() == color.ToString()) return true;
			}
			return false;
		}

		/// <summary>The name of the layout whose entities hold obj, or null.</summary>
		static string LayoutName(vdBaseObject obj)
		{
			for (vdBaseObject owner = obj.Owner; owner != null; owner = owner.Owner)
			{
				if (owner is vdLayout) return ((vdLayout)owner).Name;
			}
			return null;
		}

		/// <summary>The value of the public property name of obj, or null when it has none.</summary>
		static object GetPropertyValue(object obj, string name)
		{
			System.Reflection.PropertyInfo pi = obj.GetType().GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
			if (pi == null || pi.GetIndexParameters().Length > 0) return null;
			return pi.GetValue(obj, null);
		}

		/// <summary>The Name of a table object, or null.</summary>
		static string NameOf(object tableobject)
		{
			if (tableobject == null) return null;
			object name = GetPropertyValue(tableobject, "Name");
			return name == null ? tableobject.ToString() : name.ToString();
		}
	}
}
