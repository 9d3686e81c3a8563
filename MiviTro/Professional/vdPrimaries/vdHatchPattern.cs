/*
 * Holds a hatch pattern as a list of line families and keeps it in step with its owning pattern
 * collection, the object's modify events and the serializer. The guarded setters ask
 * RaiseOnBeforeModify, which can stop the change, then call AddHistory with the new value, store
 * it and call RaiseOnAfterModify. CopyFrom and DeSerialize write the fields directly and skip all
 * of that. The Transform overloads and ModifyByDpi rewrite the lines in place, so each call builds
 * on the result of the previous one. Pattern lines are saved one text field per line and read back
 * in the same order.
 */
namespace MiviTro.Professional.vdPrimaries
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Text;
	using MiviTro.Professional.vdObjects;
	using MiviTro.Serialize;
	using MiviTro.Geometry;
	using MiviTro.DrawElements;
	using MiviTro.Professional.Exceptions;

	/// <summary>
	/// A named hatch pattern: families of parallel dashed lines that fill a closed area.
	/// </summary>
	[TypeConverter(typeof(HatchPatternTypeConverter))]
	[System.Runtime.InteropServices.ComVisible(true),
	System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
	System.Runtime.InteropServices.Guid("4C7D1E93-8B2A-4E6F-A05D-6F3B2C9E1A74"),
	System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdHatchPattern))]
	public sealed class vdHatchPattern : vdPrimary, IvdHatchPattern
	{
		private string mName = "";
		private string mDescription = "";
		private bool mVisibleOnForms = true;
		private bool mIsByDpi = false;
		/// <summary>
		/// Only the _patterns collection of this object is read or replaced here, and PatternLines
		/// hands it out directly.
		/// </summary>
		[IgnoreFromObjectWalker]
		internal grPattern mgrPattern = new grPattern();

		public vdHatchPattern()
		{
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Name"), GlobalizedDescription("Get/Set the name of the hatch pattern.")]
		public string Name
		{
			get { return mName == null ? "" : mName; }
			set
			{
				// An equal name ends the setter before any event or rename; the comparison is
				// culture-invariant and case-sensitive.
				if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
				if (!RaiseOnBeforeModify("Name", value)) return;
				// The collection is the owner, or else the document's collection when it holds
				// this pattern; a pattern in neither only changes its own field.
				vdCollections.vdHatchPatterns col = Owner as vdCollections.vdHatchPatterns;
				if (col == null && Document != null && Document.HatchPatterns.FindItem(this)) col = Document.HatchPatterns;
				// Rename gets the old Name before mName changes, with a flag for whether this is
				// the collection's default pattern.
				if (col != null) col.Rename(this, Name, value, col.IsDefault(this));
				AddHistory("Name", value);
				mName = value;
				RaiseOnAfterModify("Name");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Description"), GlobalizedDescription("Get/Set the description of the hatch pattern.")]
		public string Description
		{
			get { return mDescription == null ? "" : mDescription; }
			set
			{
				if (!RaiseOnBeforeModify("Description", value)) return;
				AddHistory("Description", value);
				mDescription = value;
				RaiseOnAfterModify("Description");
			}
		}

		/// <summary>The line families of the pattern.</summary>
		[Browsable(false)]
		public grPatternLines PatternLines
		{
			get { return mgrPattern._patterns; }
			set
			{
				if (!RaiseOnBeforeModify("PatternLines", value)) return;
				AddHistory("PatternLines", value);
				// Null is replaced with an empty collection, so this setter never leaves
				// PatternLines null.
				mgrPattern._patterns = value == null ? new grPatternLines() : value;
				RaiseOnAfterModify("PatternLines");
			}
		}

		[Browsable(false)]
		public bool VisibleOnForms
		{
			get { return mVisibleOnForms; }
			set { mVisibleOnForms = value; }
		}

		/// <summary>True for a pattern with no lines: it fills solid.</summary>
		public bool IsSolid()
		{
			return PatternLines.Count == 0;
		}

		/// <summary>True when the pattern is given in screen pixels (see ModifyByDpi).</summary>
		public bool IsByDpiy()
		{
			return mIsByDpi;
		}
		internal void SetByDpi(bool value)
		{
			mIsByDpi = value;
		}

		/// <summary>Scales a pattern given in pixels of a 96 dpi screen to drawing units of the given pixel size.</summary>
		public void ModifyByDpi(double dpi, double pixelsize)
		{
			// Patterns without the pixel flag are left as they are. Example: dpi 192 and pixelsize
			// 0.5 give 0.5 * 192 / 96 = 1.0; a dpi of zero or less uses factor 1, so the scale is
			// pixelsize alone.
			if (!mIsByDpi) return;
			double scale = pixelsize * (dpi > 0 ? dpi / 96.0 : 1.0);
			Transform(0.0, scale);
		}

		/// <summary>Rotates (radians) and scales the pattern lines.</summary>
		public void Transform(double rotation, double scale)
		{
			Matrix mat = new Matrix();
			// The scale is equal on x and y, so it commutes with the rotation about Z and the
			// order of these two calls does not change the result.
			mat.ScaleMatrix(scale, scale, 1.0);
			mat.RotateZMatrix(rotation);
			Transform(mat);
		}

		/// <summary>Transforms the origins, offsets, angles and dash lengths of the pattern lines.</summary>
		public void Transform(Matrix mat)
		{
			if (mat == null) return;
			// The image of the origin is subtracted from transformed directions and offsets, so a
			// translation in the matrix moves only Origin.
			gPoint zero = mat.Transform(new gPoint());
			foreach (grPatternLine line in PatternLines)
			{
				// The unit direction of the line is transformed to get both the new angle and the
				// length factor for its dashes. Example: scale 2 with a quarter turn maps angle 0
				// to (0,2), so the angle becomes pi/2 and a dash of 0.5 becomes 1.0.
				gPoint dir = new gPoint(Math.Cos(line.Angle), Math.Sin(line.Angle), 0.0);
				gPoint tdir = mat.Transform(dir);
				double scale = Math.Sqrt((tdir.x - zero.x) * (tdir.x - zero.x) + (tdir.y - zero.y) * (tdir.y - zero.y));
				double angle = Math.Atan2(tdir.y - zero.y, tdir.x - zero.x);
				// the offset is a vector in the plane of the pattern, so it turns and scales without the move
				line.Origin = mat.Transform(line.Origin);
				gPoint off = mat.Transform(line.Offset);
				line.Offset = new gPoint(off.x - zero.x, off.y - zero.y, 0.0);
				line.Angle = angle;
				// Each line's dashes use the factor found for that line's own direction, so a
				// matrix that scales x and y differently scales lines of different angles by
				// different amounts.
				for (int i = 0; i < line.Dashes.Count; i++)
					line.Dashes[i] = line.Dashes[i] * scale;
			}
		}

		/// <summary>Copies the name, lines and flags of another pattern.</summary>
		public void CopyFrom(vdHatchPattern from)
		{
			// Fields are written directly, with no events, no history and no collection rename,
			// unlike MatchProperties.
			if (from == null || object.ReferenceEquals(from, this)) return;
			mName = from.mName;
			mDescription = from.mDescription;
			mVisibleOnForms = from.mVisibleOnForms;
			mIsByDpi = from.mIsByDpi;
			// The line list is the result of Clone on the source collection rather than the source
			// collection object itself.
			mgrPattern._patterns = (grPatternLines)from.PatternLines.Clone();
		}

		public override bool Deleted
		{
			get { return base.Deleted; }
			set
			{
				if (this.Deleted == value) return;
				// Only deleting is checked: the document's default pattern, or one that
				// InternalIsTableObjectDependOn reports as in use, throws CannotDeleteException;
				// setting false passes.
				if (value && Document != null)
				{
					if (Document.HatchPatterns.IsDefault(this) || Document.InternalIsTableObjectDependOn(this, true))
						throw new CannotDeleteException(this);
				}
				base.Deleted = value;
			}
		}

		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			if (object.ReferenceEquals(this, _from)) return;
			base.MatchProperties(_from, thisdocument);
			vdHatchPattern pat = _from as vdHatchPattern;
			if (pat == null) return;
			// These go through the setters, so a vetoed change leaves that property as it was;
			// mIsByDpi has no setter and is assigned directly.
			Name = pat.Name;
			Description = pat.Description;
			PatternLines = (grPatternLines)pat.PatternLines.Clone();
			VisibleOnForms = pat.VisibleOnForms;
			mIsByDpi = pat.mIsByDpi;
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>One pattern line as text: angle (radians), origin x y, offset x y and the dashes, comma separated.</summary>
		static string LineToString(grPatternLine l)
		{
			// The invariant format keeps '.' as the decimal point, so it cannot clash with the
			// comma separators, and "R" writes values that parse back to the same double. Example:
			// angle 0, origin (0,0), offset (0,1), dashes 0.5 and -0.25 give
			// "0,0,0,0,1,0.5,-0.25".
			NumberFormatInfo nf = NumberFormatInfo.InvariantInfo;
			StringBuilder sb = new StringBuilder();
			sb.Append(l.Angle.ToString("R", nf)).Append(',').Append(l.Origin.x.ToString("R", nf)).Append(',').Append(l.Origin.y.ToString("R", nf));
			sb.Append(',').Append(l.Offset.x.ToString("R", nf)).Append(',').Append(l.Offset.y.ToString("R", nf));
			foreach (double d in l.Dashes)
				sb.Append(',').Append(d.ToString("R", nf));
			return sb.ToString();
		}
		static grPatternLine LineFromString(string s)
		{
			// The first five numbers are angle, origin x, origin y, offset x and offset y; every
			// number after them is a dash.
			string[] parts = s.Split(',');
			double[] v = new double[parts.Length];
			for (int i = 0; i < parts.Length; i++)
				v[i] = double.Parse(parts[i], NumberFormatInfo.InvariantInfo);
			double[] dashes = new double[Math.Max(0, v.Length - 5)];
			Array.Copy(v, 5, dashes, 0, dashes.Length);
			return new grPatternLine(v[0], v[1], v[2], v[3], v[4], dashes);
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mName, "Name");
			// Fields at their default values are not written, and DeSerialize then leaves the
			// field defaults in place.
			if (!string.IsNullOrEmpty(mDescription))
				serializer.Serialize(mDescription, "Description");
			if (!mVisibleOnForms)
				serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
			if (mIsByDpi)
				serializer.Serialize(mIsByDpi, "IsByDpi");
			// Each PatternLine field is appended with AddItem when read, so lines come back in the
			// saved order after any already in the list.
			foreach (grPatternLine l in PatternLines)
				serializer.Serialize(LineToString(l), "PatternLine");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			// The base class gets the first chance at each field; false is returned for names
			// neither side handles.
			if (base.DeSerialize(deserializer, fieldname, value)) return true;
			if (fieldname == "Name") mName = (string)value;
			else if (fieldname == "Description") mDescription = (string)value;
			else if (fieldname == "VisibleOnForms") mVisibleOnForms = (bool)value;
			else if (fieldname == "IsByDpi") mIsByDpi = (bool)value;
			else if (fieldname == "PatternLine") mgrPattern._patterns.AddItem(LineFromString((string)value));
			else return false;
			return true;
		}
	}
}
