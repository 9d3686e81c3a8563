using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The indexed colors of a document, in the AutoCAD order (entry 0 is AutoCAD color 1), with
	/// the background and foreground colors of the drawing area.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdPalette))]
	[Guid("3F8E5D2A-6B7C-4E1F-A2D3-9C8B7A6F5E41")]
	public class vdPalette : vdBaseObject, IvdPalette
	{
		vdArray<vdColor> mList = new vdArray<vdColor>();
		Color mBackground = Color.Black;
		Color mForground = Color.White;

		public vdPalette()
		{
			SetDefault();
		}

		public int Count
		{
			get { return mList.Count; }
		}

		public vdColor this[int index]
		{
			get { return mList[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		/// <summary>The color of the drawing area.</summary>
		public Color Background
		{
			get { return mBackground; }
			set { mBackground = value; }
		}

		/// <summary>The color drawn for Foreground, ByLayer/ByBlock without owner and for entries equal to the background.</summary>
		public Color Forground
		{
			get { return mForground; }
			set { mForground = value; }
		}

		public void AddItem(vdColor item)
		{
			if (item == null) return;
			item.Palette = this;
			mList.AddItem(item);
		}

		public void AddSystemColorItem(Color value)
		{
			vdColor c = new vdColor(value);
			AddItem(c);
		}

		public void RemoveAll()
		{
			mList.RemoveAll();
		}

		/// <summary>Sets the background and makes the foreground black or white to stay readable on it.</summary>
		public void SetBkColorFixForground(Color incolor)
		{
			mBackground = incolor;
			mForground = (incolor.GetBrightness() > 0.5f) ? Color.Black : Color.White;
		}

		/// <summary>Sets the foreground and makes the background white or black to keep it readable.</summary>
		public void SetForgroundFixBkColor(Color incolor)
		{
			mForground = incolor;
			mBackground = (incolor.GetBrightness() > 0.5f) ? Color.Black : Color.White;
		}

		/// <summary>Fills the 255 AutoCAD colors 1 to 255 and a black background.</summary>
		public void SetDefault()
		{
			mList.RemoveAll();
			int[] fixedcolors = { 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
			foreach (int rgb in fixedcolors)
				AddSystemColorItem(Color.FromArgb(255, Color.FromArgb(rgb)));
			int[] values = { 255, 165, 127, 76, 38 };
			for (int aci = 10; aci < 250; aci++)
			{
				double hue = ((aci - 10) / 10) * 15.0;
				int level = ((aci - 10) % 10) / 2;
				bool pastel = (aci % 2) == 1;
				double r, g, b;
				HueToRGB(hue, out r, out g, out b);
				double v = values[level];
				if (pastel)
				{
					r = (1.0 + r) / 2.0; g = (1.0 + g) / 2.0; b = (1.0 + b) / 2.0;
				}
				AddSystemColorItem(Color.FromArgb((int)(r * v), (int)(g * v), (int)(b * v)));
			}
			int[] grays = { 51, 91, 132, 173, 214, 255 };
			foreach (int gr in grays)
				AddSystemColorItem(Color.FromArgb(gr, gr, gr));
			mBackground = Color.Black;
			mForground = Color.White;
		}

		/// <summary>Full saturation and value RGB (0..1) of a hue in degrees.</summary>
		static void HueToRGB(double hue, out double r, out double g, out double b)
		{
			double h = hue / 60.0;
			int i = (int)Math.Floor(h) % 6;
			double f = h - Math.Floor(h);
			switch (i)
			{
				case 0: r = 1; g = f; b = 0; break;
				case 1: r = 1 - f; g = 1; b = 0; break;
				case 2: r = 0; g = 1; b = f; break;
				case 3: r = 0; g = 1 - f; b = 1; break;
				case 4: r = f; g = 0; b = 1; break;
				default: r = 1; g = 0; b = 1 - f; break;
			}
		}

		/// <summary>The index of the entry closest to color.</summary>
		public int GetNearestIndex(Color color)
		{
			int ret = -1;
			double best = double.MaxValue;
			for (int i = 0; i < mList.Count; i++)
			{
				Color c = mList[i].SystemColor;
				double d = (c.R - color.R) * (c.R - color.R) + (c.G - color.G) * (c.G - color.G) + (c.B - color.B) * (c.B - color.B);
				if (d < best) { best = d; ret = i; }
			}
			return ret;
		}

		/// <summary>The palette as the pen styles used by a vdRender.</summary>
		public SystemPalette AsSystemPalette()
		{
			SystemPalette ret = new SystemPalette();
			foreach (vdColor c in mList)
				ret.AddItem(new vdGdiPenStyle(c.SystemColor));
			ret.Background = mBackground;
			ret.Forground = mForground;
			return ret;
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mBackground.ToArgb(), "Background");
			serializer.Serialize(mForground.ToArgb(), "Forground");
			serializer.Serialize(mList.Count, "_Count");
			foreach (vdColor c in mList)
				serializer.Serialize(c, "_Item");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			switch (fieldname)
			{
				case "Background": mBackground = Color.FromArgb((int)value); return true;
				case "Forground": mForground = Color.FromArgb((int)value); return true;
				case "_Count": mList.RemoveAll(); return true;
				case "_Item": AddItem(value as vdColor); return true;
			}
			return false;
		}
	}
}
