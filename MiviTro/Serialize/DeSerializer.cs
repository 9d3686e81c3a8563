using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

namespace MiviTro.Serialize
{
	/// <summary>
	/// Reads back what a Serializer wrote (.vdml, or .vdcl zipped). Every object is created by the
	/// Activator from the name of its type, then gets each of its fields through IVDSerialise.DeSerialize
	/// with the value already read. A field the object does not take is left;
	/// a field missing from the file leaves the object's own value.
	/// </summary>
	public class DeSerializer : IDisposable
	{
		private TextReader mTextReader;
		private Activator mActivator;
		private vdGuidTable mHandleTableGuid;
		private List<object> mRead = new List<object>();

		/// <summary>
		/// Reads the stream; the stream stays open after Dispose. A null activator knows the types of this library.
		/// </summary>
		public DeSerializer(Stream stream, Activator activator)
			: this(stream, activator, false)
		{
		}

		/// <summary>
		/// Reads the stream, a zip as a .vdcl file when zipped; the stream stays open after Dispose.
		/// </summary>
		public DeSerializer(Stream stream, Activator activator, bool zipped)
		{
			if (zipped)
				mTextReader = zipUtil.getZipFileReader(stream, false);
			else
				mTextReader = new StreamReader(stream, System.Text.Encoding.UTF8, true, 4096, true);
			if (mTextReader == null)
				throw new InvalidDataException("The stream holds no drawing.");
			SetActivator(activator);
		}

		/// <summary>
		/// Reads the file fileName, a zip when its extension is .vdcl.
		/// </summary>
		public DeSerializer(string fileName, Activator activator)
		{
			if (Activator.IsExtensionOf(fileName, ".vdcl"))
				mTextReader = zipUtil.getZipFileReader(fileName);
			else
				mTextReader = new StreamReader(File.OpenRead(fileName), System.Text.Encoding.UTF8, true);
			if (mTextReader == null)
				throw new InvalidDataException(fileName + " holds no drawing.");
			SetActivator(activator);
		}

		private void SetActivator(Activator activator)
		{
			mActivator = activator;
			if (mActivator == null)
			{
				mActivator = new Activator();
				mActivator.AddAssemplyTypes(typeof(Activator).Assembly, "MiviTro");
				mActivator.AddCommonTypes();
			}
		}

		/// <summary>
		/// The Guid table of the document that receives the objects, or null when the document does not keep Guids.
		/// </summary>
		public vdGuidTable HandleTableGuid
		{
			get { return mHandleTableGuid; }
			set { mHandleTableGuid = value; }
		}

		/// <summary>
		/// Reads the objects at the top of the file.
		/// </summary>
		public object[] Read()
		{
			XmlDocument doc = new XmlDocument();
			// a blank string keeps its blanks
			doc.PreserveWhitespace = true;
			doc.Load(mTextReader);
			XmlElement root = doc.DocumentElement;
			if (root == null || root.Name != Serializer.RootElement)
				throw new InvalidDataException("The data is not a " + Serializer.RootElement + " document.");
			List<object> objects = new List<object>();
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node is XmlElement)
					objects.Add(ReadValue((XmlElement)node));
			}
			return objects.ToArray();
		}

		private object ReadValue(XmlElement element)
		{
			if (element.GetAttribute(Serializer.NullAttribute) == "true")
				return null;
			string reference = element.GetAttribute(Serializer.RefAttribute);
			if (reference != "")
			{
				int index = XmlConvert.ToInt32(reference);
				if (index < 0 || index >= mRead.Count)
					throw new InvalidDataException("Reference " + reference + " to an object not read.");
				return mRead[index];
			}
			string typeName = element.GetAttribute(Serializer.TypeAttribute);
			Type type = FindType(typeName);
			if (type != null && !typeof(IVDSerialise).IsAssignableFrom(type))
			{
				if (!typeof(IFromString).IsAssignableFrom(type))
					return ValueFromString(type, element.InnerText);
				// an object written as the text of its ToString(Serializer) reads it back with FromString
				IFromString fromString = (mActivator.CreateInstance(typeName) ?? mActivator.CreateInstanceFromType(type)) as IFromString;
				if (fromString != null)
					fromString.FromString(element.InnerText);
				return fromString;
			}
			// an object: the activator creates it, also when it stands in for an unknown type
			object obj = mActivator.CreateInstance(typeName);
			if (obj == null && type != null)
				obj = mActivator.CreateInstanceFromType(type);
			IVDSerialise serialise = obj as IVDSerialise;
			// an object that cannot be made is dropped, but keeps its place in the references,
			// and its fields are still read so that the references after it keep theirs.
			if (serialise == null || !obj.GetType().IsValueType)
				mRead.Add(serialise);
			foreach (XmlNode node in element.ChildNodes)
			{
				XmlElement field = node as XmlElement;
				if (field == null)
					continue;
				object value = ReadValue(field);
				if (serialise != null)
					serialise.DeSerialize(this, XmlConvert.DecodeName(field.LocalName), value);
			}
			return serialise;
		}

		private static readonly Dictionary<string, Type> mValueTypes = new Dictionary<string, Type>();
		static DeSerializer()
		{
			foreach (Type type in new Type[]{typeof(bool),typeof(byte),typeof(sbyte),typeof(char),typeof(short),typeof(ushort),typeof(int),typeof(uint),
				typeof(long),typeof(ulong),typeof(float),typeof(double),typeof(decimal),typeof(string),typeof(DateTime),typeof(byte[])})
				mValueTypes.Add(Serializer.TypeName(type), type);
		}

		private Type FindType(string typeName)
		{
			if (typeName == "")
				throw new InvalidDataException("A value without type.");
			Type type;
			if (mValueTypes.TryGetValue(typeName, out type))
				return type;
			type = mActivator.GeTypeFromString(typeName);
			if (type != null)
				return type;
			if (typeName.IndexOf('.') < 0)
				return null;
			type = Type.GetType(typeName, false);
			if (type != null)
				return type;
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = asm.GetType(typeName, false);
				if (type != null)
					return type;
			}
			return null;
		}

		private static object ValueFromString(Type type, string text)
		{
			System.Globalization.NumberFormatInfo nf = Activator.GetNumberFormat();
			if (type == typeof(string)) return text;
			if (type == typeof(double)) return double.Parse(text, System.Globalization.NumberStyles.Float, nf);
			if (type == typeof(float)) return float.Parse(text, System.Globalization.NumberStyles.Float, nf);
			if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
			if (type == typeof(byte[])) return Convert.FromBase64String(text);
			if (type == typeof(DateTime)) return DateTime.FromBinary(XmlConvert.ToInt64(text));
			if (type.IsEnum) return Enum.ToObject(type, long.Parse(text, nf));
			if (typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(text, type, nf);
			return System.ComponentModel.TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}

		public virtual void Dispose()
		{
			if (mTextReader != null)
				mTextReader.Dispose();
			mTextReader = null;
		}
	}

	/// <summary>
	/// A DeSerializer that reads what a MemorySerializer wrote.
	/// </summary>
	public class MemoryDeSerializer : DeSerializer
	{
		public MemoryDeSerializer(MemoryStream stream, Activator activator)
			: base(stream, activator)
		{
		}
	}
}
