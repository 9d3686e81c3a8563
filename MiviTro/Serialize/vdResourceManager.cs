/*
 * Loads embedded resources as streams, text, bytes, bitmaps, cursors or icons. It looks first in
 * an optional external resource assembly, then falls back to this assembly or to the assembly of a
 * given type. Setting ResourceAssemblyName loads that assembly through Activator.LoadAssembly, and
 * when the assembly changes it rebuilds the global GlobalizedDictionary from a text file in the
 * resources directory. Every typed getter goes through the type-based GetResourceStream and
 * returns null, instead of throwing, when the resource is missing or cannot be read.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MiviTro.Serialize
{
	public static class vdResourceManager
	{
		/// <summary>
		/// Stays null until a loadable assembly is set; GetResourceStream returns null for a null
		/// assembly, so lookups then go straight to the fallbacks.
		/// </summary>
		static Assembly mResourceAsm;
		public static Assembly ResourceAssembly
		{
			get { return mResourceAsm; }
		}
		public static string ResourceAssemblyName
		{
			get
			{
				if (mResourceAsm == null)
					return "";
				else
					return mResourceAsm.Location;
			}
			set
			{
				Assembly asm = Activator.LoadAssembly(value);
				if (asm != null)
				{
					System.Type type = null;
					try
					{
						// The type lookup is only a probe. If GetType throws, the assembly is
						// dropped, but a type that is simply not found leaves it loaded because
						// throwOnError is false.
						type = asm.GetType ("vdFormsRes.ResourcesEx",false,true);
					}
					catch 
					{
						asm = null;
					}
				}
				// The dictionary is rebuilt only when the assembly actually changes, and that
				// includes a change to or from null.
				if (asm != mResourceAsm)
				{
					mResourceAsm = asm;
					GlobalizedDictionary.Dictionary = new GlobalizedDictionary(Activator.GetResourcesDirectory() +	"vdres.txt");
				}
			}
		}

		
		private const string defaultprefix="MiviTro.Serialize.Resources.";
		// the flow is:
		// 1. first request the external resource assembly (if a ResourceAssemblyName set)
		// a. if fail and no type is passed, request this assembly! not the current execution!
		// b. if fail and a type is passed, request the assembly of that type (usualy member assemblies!).
		public static Stream GetResourceStream(Assembly assembly,string resourceName,string path,bool ignorecase=false)
		{
			if (assembly==null)
				return null;
			try
			{
				path = path.Trim();
				// The trimmed path is prepended exactly as given, so it must already end in a dot:
				// for example, "vdFormsRes.Resources.icons." plus "open.ico" gives
				// "vdFormsRes.Resources.icons.open.ico".
				resourceName = path + resourceName;

				if (ignorecase)
				{
					// Scans the manifest names for a case-insensitive match and swaps in the
					// stored spelling; if nothing matches, the name is tried as given.
					string[] allnames = assembly.GetManifestResourceNames();

					foreach (string str in allnames)
					{
						if (string.Compare(str,resourceName,System.StringComparison.InvariantCultureIgnoreCase)==0)
						{
							resourceName = str;
							break;
						}
					}
				}
				return assembly.GetManifestResourceStream(resourceName);
			}
			catch
			{
				// Any exception, including one from a null path, returns null.
				return null;
			}
		}
		public static Stream GetResourceStream(System.Type type , string resourceName,string path,string prefix,bool ignorecase=false)
		{
			Stream res=null;
			if (path==null)
				path="";
			// A non-empty path gets a trailing dot, so "Cursors" becomes "Cursors.".
			path += path!="" ? "." : "";
			if (prefix ==null)
				prefix="";

			// Names ending in .ico, .png, .bmp or .jpg are looked up in the external assembly's
			// icons folder and path is ignored there; other names use path.
			bool isIcon = resourceName.EndsWith(".ico", System.StringComparison.InvariantCultureIgnoreCase) ||
				resourceName.EndsWith(".png", System.StringComparison.InvariantCultureIgnoreCase)||
				resourceName.EndsWith(".bmp", System.StringComparison.InvariantCultureIgnoreCase)||
				resourceName.EndsWith(".jpg", System.StringComparison.InvariantCultureIgnoreCase);
			res = GetResourceStream(mResourceAsm,resourceName,"vdFormsRes.Resources." + (isIcon ? "icons.": path),ignorecase);
			// Only one fallback runs: with no type, this assembly under defaultprefix plus path;
			// with a type, that type's assembly under prefix plus path.
			if (res == null&& type==null)
				res = GetResourceStream(typeof(vdResourceManager).Assembly,resourceName,defaultprefix + path,ignorecase);
			if (res==null && type!=null)
				res = GetResourceStream(type.Assembly,resourceName,prefix+path,ignorecase);
			return res;
		}
     
		public static string	GetResourceText(System.Type type , string resourceName,string path,string prefix,bool ignorecase=false)
		{
			Stream res = GetResourceStream(type, resourceName, path, prefix, ignorecase);
			if (res==null)
				return null;
			try
			{
				TextReader tr = new StreamReader(res);
				return tr.ReadToEnd();
			}
			catch
			{
				return null;
			}
		}

		public static byte[]	GetResourceBytes(System.Type type , string resourceName,string path,string prefix,bool ignorecase=false)
		{
			Stream res = GetResourceStream(type, resourceName, path, prefix, ignorecase);
			if (res==null)
				return null;
			try
			{
				BinaryReader br = new BinaryReader(res);
				// Length is cast to int so the whole resource can be read in a single call.
				return br.ReadBytes((int)res.Length);
			}
			catch
			{
				return null;
			}
		}

		public static System.Drawing.Bitmap	GetResourceBitmap(System.Type type , string resourceName,string path,string prefix,bool ignorecase=false)
		{
			Stream res = GetResourceStream(type, resourceName, path, prefix, ignorecase);
			if (res==null)
				return null;
			try
			{
				// Names ending in .ico are decoded as an Icon and then converted; other names go
				// through Image.FromStream, and the as cast gives null for an image that is not a
				// Bitmap.
				if (resourceName.EndsWith(".ico",System.StringComparison.InvariantCultureIgnoreCase))
				{
					System.Drawing.Icon icon = new System.Drawing.Icon(res);
					if (icon!= null)
						return icon.ToBitmap();
					else
						return null;
				}
				else
					return System.Drawing.Image.FromStream(res) as System.Drawing.Bitmap;
			}
			catch
			{
				return null;
			}
		}

		public static Cursor	GetResourceCursor(System.Type type , string resourceName,string path,string prefix,bool ignorecase=false)
		{
			Stream res = GetResourceStream(type, resourceName, path, prefix, ignorecase);
			if (res==null)
				return null;
			try
			{
				return new Cursor(res);
			}
			catch
			{
				return null;
			}
		}

		public static System.Drawing.Icon	GetResourceIcon(System.Type type , string resourceName,string path,string prefix,bool ignorecase=false)
		{
			Stream res = GetResourceStream(type, resourceName, path, prefix, ignorecase);
			if (res==null)
				return null;
			try
			{
				return new System.Drawing.Icon(res);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>The named object (icon, image...) of a form's designer resources, or null when they are not in the assembly.</summary>
		public static object GetObjectOrNull(System.Resources.ResourceManager resources, string name)
		{
			try
			{
				// Only a missing resource becomes null; any other exception still propagates.
				return resources.GetObject(name);
			}
			catch (System.Resources.MissingManifestResourceException)
			{
				return null;
			}
		}

		/// <summary>
		/// Names an image of an image list. When the list's designer images are not in the assembly, a placeholder
		/// (the first letters of the name on a color of its own) is added for the index first.
		/// </summary>
		public static void SetImageKey(System.Windows.Forms.ImageList list, int index, string key)
		{
			// Placeholders are appended until index exists, so any gap before index is filled too,
			// each placeholder using the same key's initials and color.
			while (list.Images.Count <= index)
			{
				string name = System.IO.Path.GetFileNameWithoutExtension(key);
				System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(list.ImageSize.Width, list.ImageSize.Height);
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
				using (System.Drawing.Font font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, System.Math.Max(1, bmp.Height / 3), System.Drawing.GraphicsUnit.Pixel))
				{
					// The color comes from the name's hash. Each of its low three bytes is masked
					// to 0..127 and raised by 128, so every channel falls in 128..255 and the
					// black letters stay readable. For example, a hash of 0x00010203 gives 131,
					// 130, 129.
					int h = name.GetHashCode();
					g.Clear(System.Drawing.Color.FromArgb(255, 128 + (h & 0x7f), 128 + ((h >> 8) & 0x7f), 128 + ((h >> 16) & 0x7f)));
					g.DrawString(name.Length > 2 ? name.Substring(0, 2) : name, font, System.Drawing.Brushes.Black, 0, 0);
				}
				list.Images.Add(bmp);
			}
			// The key is set whether or not a real image was already at index.
			list.Images.SetKeyName(index, key);
		}
	}
}
