using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;

namespace MiviTro.Serialize
{
	/// <summary>
	/// Writes objects as the XML of a .vdml file (zipped for a .vdcl file).
	/// Every value is an element named by its field, with the name of its type in the "type" attribute:
	/// a value type holds its text, an IVDSerialise object holds the elements of the fields it writes.
	/// An object written a second time is written as ref="n", n counting the objects in the order they were written.
	/// A null value is written with null="true".
	/// </summary>
	public class Serializer : IDisposable
	{
		internal const string RootElement = "vdml";
		internal const string FileVersion = "1.0";
		internal const string TypeAttribute = "type";
		internal const string RefAttribute = "ref";
		internal const string NullAttribute = "null";

		private TextWriter mTextWriter;
		private XmlWriter mWriter;
		private Stream mStream;
		private bool mBegun;
		/// <summary>
		/// The .vdcl text is one byte a character (zipUtil), so the characters above 255 are written as character references.
		/// </summary>
		private bool mLatin1;
		private Dictionary<object, int> mWritten = new Dictionary<object, int>(ReferenceComparer.Instance);

		private vdGuidTable mHandleTableGuid;
		private vdExportFlagsEnum mExportFlags = vdExportFlagsEnum.Default;
		private string mDoublePrecisionFormat = "R";

		/// <summary>
		/// Writes to the stream; the stream stays open after Dispose.
		/// </summary>
		public Serializer(Stream stream)
		{
			mStream = stream;
			mTextWriter = new StreamWriter(stream, new UTF8Encoding(false));
		}

		/// <summary>
		/// Writes to the stream a .vdcl, a zip holding the one entry vdmlEntryName (as the file constructor writes it); the stream stays open after Dispose.
		/// </summary>
		public Serializer(Stream stream, string vdmlEntryName)
		{
			mTextWriter = zipUtil.getZipFileWriter(vdmlEntryName, stream, false);
			mLatin1 = true;
		}

		/// <summary>
		/// Writes the file fileName: a zip holding one .vdml entry when its extension is .vdcl, else plain XML.
		/// </summary>
		public Serializer(string fileName)
		{
			if (Activator.IsExtensionOf(fileName, ".vdcl"))
			{
				mTextWriter = zipUtil.getZipFileWriter(Path.GetFileNameWithoutExtension(fileName) + ".vdml", fileName);
				mLatin1 = true;
			}
			else
				mTextWriter = new StreamWriter(File.Create(fileName), new UTF8Encoding(false));
		}

		/// <summary>
		/// The Guid table of the document whose objects are written, or null when the document does not keep Guids.
		/// </summary>
		public vdGuidTable HandleTableGuid
		{
			get { return mHandleTableGuid; }
			set { mHandleTableGuid = value; }
		}

		/// <summary>
		/// Options the objects read while they write themselves.
		/// </summary>
		public vdExportFlagsEnum vdExportFlags
		{
			get { return mExportFlags; }
			set { mExportFlags = value; }
		}

		/// <summary>
		/// The format of the doubles written ("R": all the digits that read back the same double).
		/// </summary>
		public string DoublePrecisionFormat
		{
			get { return mDoublePrecisionFormat; }
			set { mDoublePrecisionFormat = value; }
		}

		/// <summary>
		/// A double as text in the number format of the files.
		/// </summary>
		public static string DoubleToString(double value, string format)
		{
			return value.ToString(format, Activator.GetNumberFormat());
		}

		/// <summary>
		/// Starts the file.
		/// </summary>
		public void WriteBegin()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.CloseOutput = false;
			// a \r of a string is written as a character reference, so that the string reads back with its own line ends
			settings.NewLineHandling = NewLineHandling.Entitize;
			mWriter = XmlWriter.Create(mTextWriter, settings);
			mWriter.WriteStartDocument();
			mWriter.WriteStartElement(RootElement);
			mWriter.WriteAttributeString("version", FileVersion);
			mBegun = true;
		}

		/// <summary>
		/// Ends the file.
		/// </summary>
		public void WriteEnd()
		{
			mWriter.WriteEndElement();
			mWriter.WriteEndDocument();
			mWriter.Flush();
			mBegun = false;
		}

		public void Flush()
		{
			if (mWriter != null)
				mWriter.Flush();
			mTextWriter.Flush();
		}

		/// <summary>
		/// Writes value under the field name. With a null name (an object at the top of the file) the element is named by the type.
		/// </summary>
		public void Serialize(object value, string name)
		{
			if (!mBegun)
				throw new InvalidOperationException("WriteBegin must be called before Serialize.");
			if (value == null)
			{
				mWriter.WriteStartElement(XmlConvert.EncodeLocalName(name == null ? "null" : name));
				mWriter.WriteAttributeString(NullAttribute, "true");
				mWriter.WriteEndElement();
				return;
			}
			Type type = value.GetType();
			mWriter.WriteStartElement(XmlConvert.EncodeLocalName(name == null ? type.Name : name));
			if (value is IVDSerialise)
			{
				int index;
				if (!type.IsValueType && mWritten.TryGetValue(value, out index))
				{
					mWriter.WriteAttributeString(RefAttribute, XmlConvert.ToString(index));
					mWriter.WriteEndElement();
					return;
				}
				mWriter.WriteAttributeString(TypeAttribute, TypeName(type));
				if (!type.IsValueType)
					mWritten.Add(value, mWritten.Count);
				((IVDSerialise)value).Serialize(this);
			}
			else if (value is IFromString)
			{
				// an object that reads itself from text (FromString) writes its ToString(Serializer)
				mWriter.WriteAttributeString(TypeAttribute, TypeName(type));
				System.Reflection.MethodInfo toString = type.GetMethod("ToString", new Type[] { typeof(Serializer) });
				WriteText(toString != null ? (string)toString.Invoke(value, new object[] { this }) : value.ToString());
			}
			else
			{
				mWriter.WriteAttributeString(TypeAttribute, TypeName(type));
				WriteText(ValueToString(value));
			}
			mWriter.WriteEndElement();
		}

		/// <summary>
		/// The name a file gives the type: the short name for the system value types and the objects (also those read from text), the full name for the rest.
		/// </summary>
		internal static string TypeName(Type type)
		{
			if (type.IsPrimitive || type == typeof(string) || type == typeof(byte[]) || type == typeof(decimal) || type == typeof(DateTime))
				return type.Name;
			if ((typeof(IVDSerialise).IsAssignableFrom(type) || typeof(IFromString).IsAssignableFrom(type)) && !type.IsGenericType && !type.IsNested)
				return type.Name;
			return type.FullName;
		}

		private string ValueToString(object value)
		{
			if (value is string) return (string)value;
			if (value is double) return DoubleText((double)value);
			if (value is float) return ((float)value).ToString("R", Activator.GetNumberFormat());
			if (value is bool) return XmlConvert.ToString((bool)value);
			if (value is byte[]) return Convert.ToBase64String((byte[])value);
			if (value is DateTime) return XmlConvert.ToString(((DateTime)value).ToBinary());
			if (value is Enum) return Convert.ToInt64(value).ToString(Activator.GetNumberFormat());
			if (value is IConvertible) return ((IConvertible)value).ToString(Activator.GetNumberFormat());
			return System.ComponentModel.TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
		}

		private void WriteText(string text)
		{
			if (!mLatin1)
			{
				mWriter.WriteString(text);
				return;
			}
			int start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] <= 255)
					continue;
				mWriter.WriteString(text.Substring(start, i - start));
				if (char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
				{
					mWriter.WriteSurrogateCharEntity(text[i + 1], text[i]);
					i++;
				}
				else
					mWriter.WriteCharEntity(text[i]);
				start = i + 1;
			}
			mWriter.WriteString(text.Substring(start));
		}

		private string DoubleText(double value)
		{
			string text = DoubleToString(value, mDoublePrecisionFormat);
			// "R" of the .NET Framework misses the last digit of a few doubles.
			if (mDoublePrecisionFormat == "R" && double.Parse(text, Activator.GetNumberFormat()) != value)
				text = DoubleToString(value, "G17");
			return text;
		}

		public virtual void Dispose()
		{
			if (mWriter != null)
				mWriter.Close();
			mWriter = null;
			if (mStream != null)
				mTextWriter.Flush();
			else
				mTextWriter.Close();
		}

		/// <summary>
		/// Compares the keys by reference, so objects equal by value stay apart.
		/// </summary>
		internal sealed class ReferenceComparer : IEqualityComparer<object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
		}
	}

	/// <summary>
	/// A Serializer that writes to memory (copy and paste, clones).
	/// </summary>
	public class MemorySerializer : Serializer
	{
		private MemoryStream mMemory;

		public MemorySerializer(int capacity)
			: this(new MemoryStream(capacity))
		{
		}

		private MemorySerializer(MemoryStream memory)
			: base(memory)
		{
			mMemory = memory;
		}

		/// <summary>
		/// A copy of what was written, positioned at its start.
		/// </summary>
		public MemoryStream ToMemoryStream()
		{
			Flush();
			return new MemoryStream(mMemory.ToArray());
		}
	}
}
