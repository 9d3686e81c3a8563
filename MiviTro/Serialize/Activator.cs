using System;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;

namespace MiviTro.Serialize
{
	/// <summary>
	/// Finds the types of the saved objects by their names and creates them, and holds the file and
	/// number helpers shared by the readers and writers.
	/// </summary>
	public class Activator
	{
		#region types
		/// <summary>
		/// Types known by their short name (Type.Name), as the files name them.
		/// </summary>
		private Dictionary<string, Type> mTypes = new Dictionary<string, Type>();
		/// <summary>
		/// Assemblies already asked for a full type name (null when loading failed).
		/// </summary>
		private Dictionary<string, Assembly> mAssemblies = new Dictionary<string, Assembly>();
		/// <summary>
		/// Types of other dlls, loaded when a file first names them: short name to full name and dll.
		/// </summary>
		private static Dictionary<string, KeyValuePair<string, string>> mCustomTypes = new Dictionary<string, KeyValuePair<string, string>>();

		public Activator()
		{
		}

		/// <summary>
		/// Registers a type under its short name. A type that saves itself takes the name over one that does not.
		/// </summary>
		public void AddType(Type type)
		{
			if (type == null)
				return;
			Type old;
			if (mTypes.TryGetValue(type.Name, out old) && (old == type || typeof(IVDSerialise).IsAssignableFrom(old) || !typeof(IVDSerialise).IsAssignableFrom(type)))
				return;
			mTypes[type.Name] = type;
		}

		/// <summary>
		/// Registers the public types of the assembly whose namespace starts with namespacePrefix.
		/// </summary>
		public void AddAssemplyTypes(Assembly assembly, string namespacePrefix)
		{
			if (assembly == null)
				return;
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				types = ex.Types;
			}
			foreach (Type type in types)
			{
				if (type == null || !type.IsPublic || type.IsGenericTypeDefinition)
					continue;
				if (namespacePrefix != null && (type.Namespace == null || !type.Namespace.StartsWith(namespacePrefix, StringComparison.Ordinal)))
					continue;
				AddType(type);
			}
		}

		/// <summary>
		/// Registers the system value types that the files hold.
		/// </summary>
		public void AddCommonTypes()
		{
			Type[] common = new Type[]{typeof(bool),typeof(byte),typeof(sbyte),typeof(char),typeof(short),typeof(ushort),typeof(int),typeof(uint),
				typeof(long),typeof(ulong),typeof(float),typeof(double),typeof(decimal),typeof(string),typeof(DateTime),typeof(Guid),typeof(TimeSpan),
				typeof(byte[]),typeof(System.Drawing.Color)};
			foreach (Type type in common)
				AddType(type);
		}

		/// <summary>
		/// True when a type is registered under the name typeName (the short name the files use).
		/// </summary>
		public bool ContainsType(string typeName)
		{
			return typeName != null && mTypes.ContainsKey(typeName);
		}

		/// <summary>
		/// Lists the registered types: the name a file uses, the full class name and the description.
		/// </summary>
		public int getTypes(out string[] namespaces, out string[] classNames, out string[] description)
		{
			namespaces = new string[mTypes.Count];
			classNames = new string[mTypes.Count];
			description = new string[mTypes.Count];
			int i = 0;
			foreach (KeyValuePair<string, Type> item in mTypes)
			{
				namespaces[i] = item.Key;
				classNames[i] = item.Value.FullName;
				System.ComponentModel.DescriptionAttribute desc = Attribute.GetCustomAttribute(item.Value, typeof(System.ComponentModel.DescriptionAttribute)) as System.ComponentModel.DescriptionAttribute;
				description[i] = desc != null ? desc.Description : "";
				i++;
			}
			return mTypes.Count;
		}

		/// <summary>
		/// Tells that the type typeFullName lives in dllName; the dll is loaded when a file names the type.
		/// </summary>
		public static void LoadCustomAssemblyTypes(string typeFullName, string dllName)
		{
			if (string.IsNullOrEmpty(typeFullName))
				return;
			int dot = typeFullName.LastIndexOf('.');
			mCustomTypes[typeFullName.Substring(dot + 1)] = new KeyValuePair<string, string>(typeFullName, dllName);
		}

		/// <summary>
		/// The full name of a type given to LoadCustomAssemblyTypes, by its short name; null if none.
		/// </summary>
		protected string GetTypeFullname(string typeName)
		{
			KeyValuePair<string, string> custom;
			if (typeName != null && mCustomTypes.TryGetValue(typeName, out custom))
				return custom.Key;
			return null;
		}

		/// <summary>
		/// True when the assembly of the full type name was already asked for; asm is null if it failed to load.
		/// </summary>
		protected bool GetAssemply(string typeFullName, out Assembly asm)
		{
			asm = null;
			if (typeFullName == null)
				return false;
			return mAssemblies.TryGetValue(typeFullName, out asm);
		}

		protected void AddAssemplyInternal(string typeFullName, Assembly asm, string dllName, string dllPathName)
		{
			bool cancelAdd = false;
			OnAddAssemplyForType(typeFullName, asm, dllName, dllPathName, ref cancelAdd);
			if (cancelAdd)
				return;
			mAssemblies[typeFullName] = asm;
			if (asm != null)
				AddType(asm.GetType(typeFullName, false));
		}

		/// <summary>
		/// Called before the assembly of a type is registered (asm is null when it could not be loaded).
		/// </summary>
		protected virtual void OnAddAssemplyForType(string TypeFullName, Assembly asm, String dllName, String dllPathName, ref bool cancelAdd)
		{
		}

		/// <summary>
		/// Returns the type that a file names typeName, or null.
		/// </summary>
		public virtual Type GeTypeFromString(string typeName)
		{
			if (typeName == null)
				return null;
			Type type;
			if (mTypes.TryGetValue(typeName, out type))
				return type;
			KeyValuePair<string, string> custom;
			if (!mCustomTypes.TryGetValue(typeName, out custom))
				return null;
			Assembly asm;
			if (GetAssemply(custom.Key, out asm))
				return asm == null ? null : asm.GetType(custom.Key, false);
			string dllPathName = FindDllFileName(custom.Value);
			asm = LoadAssembly(dllPathName);
			AddAssemplyInternal(custom.Key, asm, custom.Value, dllPathName);
			return asm == null ? null : asm.GetType(custom.Key, false);
		}

		/// <summary>
		/// Creates an object of the type that a file names typeName; null if the type is unknown.
		/// </summary>
		public virtual object CreateInstance(string typeName)
		{
			Type type = GeTypeFromString(typeName);
			if (type == null)
				return null;
			return CreateInstanceFromType(type);
		}

		public object CreateInstanceFromType(Type type)
		{
			try
			{
				return System.Activator.CreateInstance(type, true);
			}
			catch (Exception ex)
			{
				OnThrowException(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
			}
			return null;
		}

		/// <summary>
		/// Called when an object cannot be created.
		/// </summary>
		public virtual void OnThrowException(Exception ex)
		{
		}

		/// <summary>
		/// The full path of a dll the activator loads.
		/// </summary>
		public virtual String FindDllFileName(string dllfilename)
		{
			return FindFile(dllfilename);
		}
		#endregion

		#region static helpers
		/// <summary>
		/// The number format of the files: a dot for decimals, whatever the culture of the machine.
		/// </summary>
		public static NumberFormatInfo GetNumberFormat()
		{
			return NumberFormatInfo.InvariantInfo;
		}

		static string mSupportPath = "";
		/// <summary>
		/// Folders, separated by ';', where FindFile looks for files.
		/// </summary>
		public static string SupportPath
		{
			get { return mSupportPath; }
			set { mSupportPath = value == null ? "" : value; }
		}

		/// <summary>
		/// The folder of this library, without a trailing separator.
		/// </summary>
		public static string GetAssemplyPath()
		{
			return Path.GetDirectoryName(typeof(Activator).Assembly.Location);
		}

		/// <summary>
		/// The folder of this library, with a trailing separator.
		/// </summary>
		public static string GetInstallationPath()
		{
			return GetAssemplyPath() + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// The folder of the resource files (the folder of the resource assembly if one is set), with a trailing separator.
		/// </summary>
		public static string GetResourcesDirectory()
		{
			Assembly asm = vdResourceManager.ResourceAssembly;
			if (asm != null)
				return Path.GetDirectoryName(asm.Location) + Path.DirectorySeparatorChar;
			return GetInstallationPath();
		}

		/// <summary>
		/// Looks for fileName as given, then by its name in the SupportPath folders and the installation
		/// folder. Returns the full path found, or fileName when it is nowhere.
		/// </summary>
		public static string FindFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return fileName;
			if (File.Exists(fileName))
				return Path.GetFullPath(fileName);
			string name = fileName.TrimStart('\\', '/');
			List<string> folders = new List<string>(SupportPath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
			folders.Add(GetAssemplyPath());
			foreach (string folder in folders)
			{
				string path = Path.Combine(folder.Trim(), name);
				if (File.Exists(path))
					return path;
			}
			return fileName;
		}

		/// <summary>
		/// Loads the assembly of a file; null if it cannot be loaded.
		/// </summary>
		public static Assembly LoadAssembly(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return null;
			try
			{
				return Assembly.LoadFrom(FindFile(fileName));
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Loads a native module found by FindFile (also in the VDF_x86/VDF_x64 folder); IntPtr.Zero if it cannot be loaded.
		/// </summary>
		public static IntPtr DynamicLoadModule(string moduleName, string searchpath)
		{
			string fullfilename = FindFile(moduleName);
			if (!File.Exists(fullfilename))
				fullfilename = FindFile((IntPtr.Size == 4 ? "\\VDF_x86\\" : "\\VDF_x64\\") + moduleName);
			return MiviTro.WinMessages.Kernel32.LoadLibrary(fullfilename, searchpath);
		}

		/// <summary>
		/// The public static method StaticMethodName of the class MethodClassObjectType in the dll; null if not found.
		/// Where the dll is not there, the class is looked for in this library, which holds the parts built with it.
		/// </summary>
		public static MethodInfo getDynamicStaticMethod(string assemblyDllName, string MethodClassObjectType, string StaticMethodName)
		{
			Assembly asm = File.Exists(FindFile(assemblyDllName)) ? LoadAssembly(assemblyDllName) : typeof(Activator).Assembly;
			if (asm == null)
				return null;
			Type type = asm.GetType(MethodClassObjectType, false);
			if (type == null)
				return null;
			return type.GetMethod(StaticMethodName, BindingFlags.Public | BindingFlags.Static);
		}

		/// <summary>
		/// True when the file name ends with the extension ext (with its dot), in any case.
		/// </summary>
		public static bool IsExtensionOf(string fileName, string ext)
		{
			if (fileName == null || ext == null)
				return false;
			return string.Compare(Path.GetExtension(fileName.Trim()), ext, StringComparison.OrdinalIgnoreCase) == 0;
		}

		/// <summary>
		/// The extension of a file name without its dot.
		/// </summary>
		public static string GetExtension(string fileName)
		{
			return Path.GetExtension(fileName).TrimStart('.');
		}

		/// <summary>
		/// A file name without surrounding blanks and quotes; "" for null.
		/// </summary>
		public static string ValidateFilenamePath(string fileName)
		{
			if (fileName == null)
				return "";
			return fileName.Trim().Trim('"').Trim();
		}

		/// <summary>
		/// The code pages of the \M+nXXXX codes, by n.
		/// </summary>
		static readonly int[] mMultiByteCodePages = new int[] { 932, 950, 949, 1361, 936 };

		/// <summary>
		/// Turns the \U+XXXX codes of drawing strings into their characters, and the \M+nXXXX codes
		/// (the two bytes XXXX of the double-byte code page n) too.
		/// </summary>
		public static string ConvertString(string str)
		{
			if (str == null || (str.IndexOf("\\U+", StringComparison.OrdinalIgnoreCase) < 0 && str.IndexOf("\\M+", StringComparison.OrdinalIgnoreCase) < 0))
				return str;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(str.Length);
			int i = 0;
			while (i < str.Length)
			{
				int code;
				string multiByte;
				if (i + 7 <= str.Length && str[i] == '\\' && (str[i + 1] == 'U' || str[i + 1] == 'u') && str[i + 2] == '+'
					&& int.TryParse(str.Substring(i + 3, 4), NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out code))
				{
					sb.Append((char)code);
					i += 7;
				}
				else if (i + 8 <= str.Length && str[i] == '\\' && (str[i + 1] == 'M' || str[i + 1] == 'm') && str[i + 2] == '+'
					&& str[i + 3] >= '1' && str[i + 3] <= '5'
					&& int.TryParse(str.Substring(i + 4, 4), NumberStyles.AllowHexSpecifier, NumberFormatInfo.InvariantInfo, out code)
					&& (multiByte = MultiByteToString(mMultiByteCodePages[str[i + 3] - '1'], code)) != null)
				{
					sb.Append(multiByte);
					i += 8;
				}
				else
				{
					sb.Append(str[i]);
					i++;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The character of the two bytes code in the code page; null when the code page is not installed.
		/// </summary>
		static string MultiByteToString(int codePage, int code)
		{
			try
			{
				return System.Text.Encoding.GetEncoding(codePage).GetString(new byte[] { (byte)(code >> 8), (byte)code });
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Reads the string value valueName of the registry key baseRegistryPath\SectionName; defaultValue if there is none.
		/// </summary>
		public static string getuservalue(Microsoft.Win32.RegistryKey baseRegistryPath, string SectionName, string defaultValue, string valueName)
		{
			try
			{
				using (Microsoft.Win32.RegistryKey key = baseRegistryPath.OpenSubKey(SectionName))
				{
					if (key == null)
						return defaultValue;
					object value = key.GetValue(valueName, defaultValue);
					return value == null ? defaultValue : value.ToString();
				}
			}
			catch
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Writes the string value valueName of the registry key baseRegistryPath\SectionName.
		/// </summary>
		public static void writeuservalue(Microsoft.Win32.RegistryKey baseRegistryPath, string SectionName, string Value, string valueName)
		{
			try
			{
				using (Microsoft.Win32.RegistryKey key = baseRegistryPath.CreateSubKey(SectionName))
				{
					key.SetValue(valueName, Value == null ? "" : Value);
				}
			}
			catch
			{
			}
		}
		#endregion
	}
}
