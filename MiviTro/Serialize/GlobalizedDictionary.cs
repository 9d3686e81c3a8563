using System;
using System.IO;
using System.Collections.Generic;

namespace MiviTro.Serialize
{
	/// <summary>
	/// The localized texts of the property grids and dialogs, read from a text file of KEY=text lines.
	/// A key not in the file shows as itself.
	/// </summary>
	public class GlobalizedDictionary
	{
		static GlobalizedDictionary mDictionary = new GlobalizedDictionary();
		static bool mFreezeGridEvents = false;
		private Dictionary<string, string> mTexts = new Dictionary<string, string>();

		/// <summary>
		/// The dictionary in use.
		/// </summary>
		public static GlobalizedDictionary Dictionary
		{
			get { return mDictionary; }
			set { mDictionary = value == null ? new GlobalizedDictionary() : value; }
		}

		/// <summary>
		/// While true the property grids do not react to changes.
		/// </summary>
		public static bool FreezeGridEvents
		{
			get { return mFreezeGridEvents; }
			set { mFreezeGridEvents = value; }
		}

		public GlobalizedDictionary()
		{
		}

		/// <summary>
		/// Reads the KEY=text lines of the file; a missing file gives an empty dictionary.
		/// </summary>
		public GlobalizedDictionary(string fileName)
		{
			if (!File.Exists(fileName))
				return;
			foreach (string line in File.ReadAllLines(fileName))
			{
				int pos = line.IndexOf('=');
				if (pos <= 0)
					continue;
				mTexts[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
			}
		}

		/// <summary>
		/// The text of the key, or the key itself when it has none.
		/// </summary>
		public string this[string key]
		{
			get { return TryGetValue(key, key); }
		}

		/// <summary>
		/// The text of the key, or defaultValue when it has none.
		/// </summary>
		public string TryGetValue(string key, string defaultValue)
		{
			string text;
			if (key != null && mTexts.TryGetValue(key, out text))
				return text;
			return defaultValue;
		}

		/// <summary>
		/// The text of a value of the enum: the key EnumName.ValueName, else ValueName.
		/// </summary>
		public string GetEnumValueName(Type enumType, string valueName)
		{
			return TryGetValue(enumType.Name + "." + valueName, this[valueName]);
		}
	}
}
