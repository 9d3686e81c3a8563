using System;
using MiviTro.Serialize;
using System.Runtime.InteropServices;

namespace MiviTro.Render
{
	/// <summary>
	/// interface for vdRectangle
	/// </summary>
	[ComVisible(true),
 Guid("ADB22B01-AFC3-4678-9C76-42C1FD458430"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IvdRectangle
	{
		/// <summary>
		/// Gets or sets the left value.
		/// </summary>
		/// <value>The left.</value>
		int Left
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the top value.
		/// </summary>
		/// <value>The top.</value>
		int Top
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		int Height
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		int Width
		{
			get;
			set;
		}


	}


	/// <summary>
	/// simple rectangle with integer coordinates
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(FromStringTypeConverter<vdRectangle>))]
	[ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdRectangle)), Guid("ADB22B01-AFC3-4678-9C76-42C1FD458430"), ComVisible(true)]
	public class vdRectangle : BaseObject, IvdRectangle, IFromString
	{

		int mLeft;
		int mTop;
		/// <summary>
		/// Holds the width.
		/// </summary>
		int mWidht;
		int mHeight;

		/// <summary>
		/// Gets or sets the left value.
		/// </summary>
		/// <value>The left.</value>
		public int Left
		{
			get
			{
				return mLeft;
			}
			set
			{
				mLeft = value;
			}
		}

		/// <summary>
		/// Gets or sets the top value.
		/// </summary>
		/// <value>The top.</value>
		public int Top
		{
			get
			{
				return mTop;
			}
			set
			{
				mTop = value;
			}
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public int Width
		{
			get
			{
				return mWidht;
			}
			set
			{
				mWidht = value;
			}
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public int Height
		{
			get
			{
				return mHeight;
			}
			set
			{
				mHeight = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsEmpty
		{
			get
			{
                // Empty means all four values are zero, because Empty is built by the default
                // constructor.
                return Equals(vdRectangle.Empty);
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="vdRectangle"/> class.
		/// </summary>
		public vdRectangle(vdRectangle from)
		{
			this.Left = from.Left;
			this.Top = from.Top;
			this.Width = from.Width;
			this.Height = from.Height;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="vdRectangle"/> class.
		/// </summary>
		public vdRectangle()
		{
			this.Left = 0;
			this.Top = 0;
			this.Width = 0;
			this.Height = 0;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="vdRectangle"/> class.
		/// </summary>
		public vdRectangle(int left,int top,int width,int height)
		{
			this.Left = left;
			this.Top = top;
			this.Width = width;
			this.Height = height;
		}

		/// <summary>
		/// Parses "left,top,width,height", e.g. "10,20,300,200". Missing or blank parts become 0,
		/// and parts after the fourth are ignored. A null string leaves the values unchanged.
		/// </summary>
		public void FromString(string str)
		{
			if (str == null)
				return;
			string[] p = str.Split(',');
			// Resets all values first, so a short string does not keep old values in the parts it
			// leaves out.
			Left = Top = Width = Height = 0;
			// int.Parse throws on a non-numeric part; the values already read stay set and the
			// rest keep 0.
			if (p.Length > 0 && p[0].Trim().Length > 0) Left = int.Parse(p[0], System.Globalization.NumberStyles.Integer);
			if (p.Length > 1 && p[1].Trim().Length > 0) Top = int.Parse(p[1], System.Globalization.NumberStyles.Integer);
			if (p.Length > 2 && p[2].Trim().Length > 0) Width = int.Parse(p[2], System.Globalization.NumberStyles.Integer);
			if (p.Length > 3 && p[3].Trim().Length > 0) Height = int.Parse(p[3], System.Globalization.NumberStyles.Integer);
		}

		/// <summary>
		/// Returns the string representation.
		/// </summary>
		/// <returns></returns>
		public string ToString(Serializer serializer)
		{
			return ToString();
		}

		/// <summary>
		/// Returns the string representation.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Writes the same comma order that FromString reads, so the text round-trips.
			return Left.ToString() + "," + Top.ToString()
				+ "," + Width.ToString() + "," + Height.ToString();

		}

		/// <summary>
		/// Returns a Integer representing this rectangle instance.
		/// </summary>
		/// <returns>
		/// A Integer representing this rectangle instance.
		/// </returns>
		public override int GetHashCode()
		{
			// Rotates each value by a different amount before XOR, so equal values in different
			// fields do not cancel. Equal rectangles always give equal hash codes.
			return this.Left ^ (int)(this.Top << 13 | this.Top >> 19) ^ (int)(Width << 26 | Width >> 6) ^ (int)(Height << 7 | Height >> 25);
		}
		#region Equality operators

		/// <summary>
		/// Returns a Boolean indicating if the input rectangle has equal values.
		/// </summary>
		/// <param name="obj">obj.</param>
		/// <returns>
		/// Boolean indicating if the 2 rectangles are equal.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj is vdRectangle)
				return (this.Equals((vdRectangle)obj));

			return false;
		}

		/// <summary>
		/// Returns a Boolean indicating if the input rectangle has equal values.
		/// </summary>
		/// <param name="p">p.</param>
		/// <returns>
		/// Boolean indicating if the 2 rectangles are equal.
		/// </returns>
		public bool Equals(vdRectangle p)
		{
			if (p == null)
				return false;
			// Return true if the fields match:
			return (Left == p.Left) && (Top == p.Top) && (Width == p.Width) && (Height == p.Height);

		}


		/// <summary>
		/// Returns a Boolean indicating if all the values of the two rectangles are equal.
		/// </summary>
		/// <param name="a">a.</param>
		/// <param name="b">b.</param>
		/// <returns>
		/// Boolean indicating if all the values of the two rectangles are equal.
		/// </returns>
		public static bool operator ==(vdRectangle a, vdRectangle b)
		{
			// Two references to the same object, including two nulls, count as equal without
			// comparing values.
			if (object.ReferenceEquals(a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		/// <summary>
		/// Returns a Boolean indicating if the two rectangles are NOT equal.
		/// </summary>
		/// <param name="obj1">obj1.</param>
		/// <param name="obj2">obj2.</param>
		/// <returns>
		/// Boolean indicating if the two rectangles are NOT equal.
		/// </returns>
		public static bool operator !=(vdRectangle obj1, vdRectangle obj2)
		{
			return !(obj1 == obj2);
		}

		#endregion //Equality operators


		/// <summary>
		/// Empty instance
		/// </summary>
		public static readonly vdRectangle Empty = new vdRectangle();



	}
}
