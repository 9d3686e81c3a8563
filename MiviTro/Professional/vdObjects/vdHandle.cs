using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The unique id of a vdObject inside its vdDocument, written as a hexadecimal string.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdHandle))]
	[TypeConverter(typeof(FromStringTypeConverter<vdHandle>))]
	public sealed class vdHandle : IvdHandle, IFromString, IComparable
	{
		ulong mValue;
		bool mIsResoved;

		public vdHandle()
		{
		}
		public vdHandle(ulong value)
		{
			mValue = value;
		}
		public vdHandle(string str)
		{
			FromString(str);
		}

		/// <summary>The value of the handle; zero means no handle was given.</summary>
		public ulong Value
		{
			get { return mValue; }
		}

		/// <summary>True once the document has entered this handle in its handle table.</summary>
		[Browsable(false)]
		public bool IsResoved
		{
			get { return mIsResoved; }
			internal set { mIsResoved = value; }
		}

		public void InternalSetValue(ulong value)
		{
			mValue = value;
		}

		/// <summary>Reads a hexadecimal value; an empty or invalid string gives zero.</summary>
		public void FromString(string str)
		{
			ulong v = 0;
			if (str != null)
			{
				str = str.Trim();
				if (str.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) str = str.Substring(2);
				ulong.TryParse(str, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v);
			}
			mValue = v;
		}

		public void SetValueFromString(string str)
		{
			FromString(str);
		}

		public string ToStringValue()
		{
			return mValue.ToString("X", CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			return ToStringValue();
		}

		public bool Equals(vdHandle p)
		{
			if ((object)p == null) return false;
			return mValue == p.mValue;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as vdHandle);
		}

		public override int GetHashCode()
		{
			return mValue.GetHashCode();
		}

		public int CompareTo(object obj)
		{
			vdHandle h = obj as vdHandle;
			if (h == null) return 1;
			return mValue.CompareTo(h.mValue);
		}
	}
}
