using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Geometry
{
	/// <summary>
	/// An axis aligned 3d box. A new box is empty; the first added point or box sets it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(BoxTypeConverter))]
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IBox))]
	public class Box : IBox, ICloneable, IFromString, IVDSerialise
	{
		gPoint mMin = new gPoint();
		gPoint mMax = new gPoint();
		bool mEmpty = true;

		public Box() { }

		/// <summary>
		/// The box of two corner points (in any order).
		/// </summary>
		public Box(gPoint p1, gPoint p2)
		{
			AddPoint(p1);
			AddPoint(p2);
		}

		public Box(Box box)
		{
			CopyFrom(box);
		}

		public void CopyFrom(Box box)
		{
			mMin.CopyFrom(box.mMin);
			mMax.CopyFrom(box.mMax);
			mEmpty = box.mEmpty;
		}

		public virtual object Clone() { return new Box(this); }

		public void Empty()
		{
			mEmpty = true;
			mMin.SetValue(0, 0, 0);
			mMax.SetValue(0, 0, 0);
		}

		public bool IsEmpty
		{
			get { return mEmpty; }
			set { if (value) Empty(); else mEmpty = false; }
		}

		public bool IsNaN
		{
			get
			{
				return double.IsNaN(mMin.x) || double.IsNaN(mMin.y) || double.IsNaN(mMin.z) ||
					double.IsNaN(mMax.x) || double.IsNaN(mMax.y) || double.IsNaN(mMax.z);
			}
		}

		/// <summary>
		/// True when the box is finite, not empty and min is not above max on any axis; setting true swaps the wrong sides.
		/// </summary>
		public bool IsNormal
		{
			get { return !mEmpty && !IsNaN && !IsInfinity && mMin.x <= mMax.x && mMin.y <= mMax.y && mMin.z <= mMax.z; }
			set
			{
				if (!value || mEmpty) return;
				double t;
				if (mMin.x > mMax.x) { t = mMin.x; mMin.x = mMax.x; mMax.x = t; }
				if (mMin.y > mMax.y) { t = mMin.y; mMin.y = mMax.y; mMax.y = t; }
				if (mMin.z > mMax.z) { t = mMin.z; mMin.z = mMax.z; mMax.z = t; }
			}
		}

		/// <summary>
		/// True when any side is infinite; setting true makes the box unbounded.
		/// </summary>
		public bool IsInfinity
		{
			get
			{
				return double.IsInfinity(mMin.x) || double.IsInfinity(mMin.y) || double.IsInfinity(mMin.z) ||
					double.IsInfinity(mMax.x) || double.IsInfinity(mMax.y) || double.IsInfinity(mMax.z);
			}
			set
			{
				if (!value) return;
				mEmpty = false;
				mMin.SetValue(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
				mMax.SetValue(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
			}
		}

		public void AddPoint(gPoint pt)
		{
			if (pt == null) return;
			AddPoint(pt.x, pt.y, pt.z);
		}

		public void AddPoint(double x, double y, double z)
		{
			if (mEmpty)
			{
				mMin.SetValue(x, y, z);
				mMax.SetValue(x, y, z);
				mEmpty = false;
				return;
			}
			if (x < mMin.x) mMin.x = x;
			if (y < mMin.y) mMin.y = y;
			if (z < mMin.z) mMin.z = z;
			if (x > mMax.x) mMax.x = x;
			if (y > mMax.y) mMax.y = y;
			if (z > mMax.z) mMax.z = z;
		}

		public void AddPoints(gPoints pts)
		{
			if (pts == null) return;
			foreach (gPoint p in pts) AddPoint(p);
		}

		/// <summary>
		/// Grows this box to hold box; an empty box adds nothing.
		/// </summary>
		public void AddBox(Box box)
		{
			if (box == null || box.mEmpty) return;
			AddPoint(box.mMin);
			AddPoint(box.mMax);
		}

		/// <summary>
		/// Grows the box by width on every side, in x, y and z.
		/// </summary>
		public void AddWidth(double width)
		{
			if (mEmpty) return;
			mMin.SetValue(mMin.x - width, mMin.y - width, mMin.z - width);
			mMax.SetValue(mMax.x + width, mMax.y + width, mMax.z + width);
		}

		/// <summary>
		/// Grows the box to hold its copy raised by thickness along z (the extrusion of an object
		/// with a thickness): a positive thickness raises the top, a negative one lowers the bottom.
		/// </summary>
		public void ExpandBy(double thickness)
		{
			if (mEmpty) return;
			if (thickness > 0.0) mMax.z += thickness;
			else mMin.z += thickness;
		}

		public void Offset(double x, double y, double z)
		{
			if (mEmpty) return;
			mMin.SetValue(mMin.x + x, mMin.y + y, mMin.z + z);
			mMax.SetValue(mMax.x + x, mMax.y + y, mMax.z + z);
		}

		public gPoint Min { get { return mMin; } }
		public gPoint Max { get { return mMax; } }
		public double Left { get { return mMin.x; } }
		public double Right { get { return mMax.x; } }
		public double Bottom { get { return mMin.y; } }
		public double Top { get { return mMax.y; } }
		public double ZMin { get { return mMin.z; } }
		public double ZMax { get { return mMax.z; } }
		public double Width { get { return mMax.x - mMin.x; } }
		public double Height { get { return mMax.y - mMin.y; } }
		public double Thickness { get { return mMax.z - mMin.z; } }
		public gPoint MidPoint { get { return gPoint.MidPoint(mMin, mMax); } }
		public gPoint UpperLeft { get { return new gPoint(mMin.x, mMax.y, mMin.z); } }
		public gPoint LowerRight { get { return new gPoint(mMax.x, mMin.y, mMin.z); } }

		/// <summary>
		/// The 8 corners: the 4 of the bottom (z min) counter clockwise from Min, then the 4 of the top.
		/// </summary>
		public gPoints GetPoints()
		{
			gPoints pts = new gPoints();
			pts.Add(mMin.x, mMin.y, mMin.z);
			pts.Add(mMax.x, mMin.y, mMin.z);
			pts.Add(mMax.x, mMax.y, mMin.z);
			pts.Add(mMin.x, mMax.y, mMin.z);
			pts.Add(mMin.x, mMin.y, mMax.z);
			pts.Add(mMax.x, mMin.y, mMax.z);
			pts.Add(mMax.x, mMax.y, mMax.z);
			pts.Add(mMin.x, mMax.y, mMax.z);
			return pts;
		}

		/// <summary>
		/// The 4 corners of the xy rectangle counter clockwise from Min, at z min.
		/// </summary>
		public gPoints TogPoints()
		{
			gPoints pts = new gPoints();
			pts.Add(mMin.x, mMin.y, mMin.z);
			pts.Add(mMax.x, mMin.y, mMin.z);
			pts.Add(mMax.x, mMax.y, mMin.z);
			pts.Add(mMin.x, mMax.y, mMin.z);
			return pts;
		}

		/// <summary>
		/// Makes this the box of its 8 corners transformed by xform.
		/// </summary>
		public void TransformBy(Matrix xform)
		{
			if (mEmpty || xform == null) return;
			gPoints pts = GetPoints();
			Empty();
			foreach (gPoint p in pts) AddPoint(xform.Transform(p));
		}

		/// <summary>
		/// True if pt is inside or on the xy rectangle.
		/// </summary>
		/// <summary>
		/// The rectangle (pixels) that holds the corners of the box transformed by xform.
		/// </summary>
		public System.Drawing.Rectangle GetTransformRectangle(Matrix xform)
		{
			if (IsEmpty) return System.Drawing.Rectangle.Empty;
			Box b = new Box(this);
			b.TransformBy(xform);
			return System.Drawing.Rectangle.FromLTRB((int)Math.Floor(b.Left), (int)Math.Floor(b.Bottom), (int)Math.Ceiling(b.Right), (int)Math.Ceiling(b.Top));
		}

		/// <summary>The box belongs to a figure drawn facing the viewer (it changes with the view).</summary>
		public bool AlignToView { get; set; }

		/// <summary>True once a point was added (the box is not empty).</summary>
		public bool IsCalculated
		{
			get { return !IsEmpty; }
		}

		/// <summary>
		/// True if the segment p1-p2 crosses or touches the box.
		/// </summary>
		public bool CheckLineBox(gPoint p1, gPoint p2)
		{
			if (IsEmpty) return false;
			double t0 = 0.0, t1 = 1.0;
			double[] o = { p1.x, p1.y, p1.z }, d = { p2.x - p1.x, p2.y - p1.y, p2.z - p1.z };
			double[] mn = { mMin.x, mMin.y, mMin.z }, mx = { mMax.x, mMax.y, mMax.z };
			for (int k = 0; k < 3; k++)
			{
				if (d[k] == 0.0)
				{
					if (o[k] < mn[k] || o[k] > mx[k]) return false;
					continue;
				}
				double a = (mn[k] - o[k]) / d[k], b = (mx[k] - o[k]) / d[k];
				if (a > b) { double t = a; a = b; b = t; }
				t0 = Math.Max(t0, a);
				t1 = Math.Min(t1, b);
				if (t0 > t1) return false;
			}
			return true;
		}

		public bool PointInBox(gPoint pt)
		{
			if (mEmpty) return false;
			return pt.x >= mMin.x && pt.x <= mMax.x && pt.y >= mMin.y && pt.y <= mMax.y;
		}

		public bool PointInBox3D(gPoint pt)
		{
			return PointInBox(pt) && pt.z >= mMin.z && pt.z <= mMax.z;
		}

		/// <summary>
		/// True if the xy rectangles overlap or touch.
		/// </summary>
		public bool IntersectsWith2D(Box box)
		{
			if (mEmpty || box == null || box.mEmpty) return false;
			return !(box.mMin.x > mMax.x || box.mMax.x < mMin.x || box.mMin.y > mMax.y || box.mMax.y < mMin.y);
		}

		/// <summary>
		/// "Empty", "Infinity" or the min and max coordinates.
		/// </summary>
		public override string ToString()
		{
			if (mEmpty) return "Empty";
			if (IsInfinity) return "Infinity";
			return ToString("0.000000");
		}

		public string ToString(string format)
		{
			return mMin.ToString(format) + "," + mMax.ToString(format);
		}

		public string ToString(Serializer serializer)
		{
			if (mEmpty) return "";
			return mMin.ToString(serializer) + "," + mMax.ToString(serializer);
		}

		/// <summary>
		/// Reads "minx,miny,minz,maxx,maxy,maxz"; an empty string gives an empty box.
		/// </summary>
		public void FromString(string str)
		{
			Empty();
			if (str == null || str.Trim() == "") return;
			string[] v = str.Split(',');
			if (v.Length != 6) return;
			gPoint p1 = new gPoint(), p2 = new gPoint();
			p1.FromString(v[0] + "," + v[1] + "," + v[2]);
			p2.FromString(v[3] + "," + v[4] + "," + v[5]);
			AddPoint(p1);
			AddPoint(p2);
		}

		public virtual void Serialize(Serializer serializer)
		{
			serializer.Serialize(ToString(serializer), "Bounds");
		}

		public virtual bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "Bounds")
			{
				FromString(value as string);
				return true;
			}
			return false;
		}
	}
}
