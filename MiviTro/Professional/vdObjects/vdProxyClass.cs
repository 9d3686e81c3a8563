using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The record of a custom (proxy) type used in a document: its names and the dll that holds it,
	/// so that the document can create objects of it again when it is loaded.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdProxyClass))]
	[Guid("5C2B9E71-3A4D-4F8B-8E2C-7D1A6B3F9C05")]
	public class vdProxyClass : IvdProxyClass, IVDSerialise
	{
		string mCommonName = "";
		string mFullTypeName = "";
		string mDllName = "";
		string mDllFileName = "";
		byte mProxyType = 0;

		public vdProxyClass()
		{
		}

		public vdProxyClass(byte proxytype, string commonName, string fullTypeName, string dllName, string dllFileName)
		{
			mProxyType = proxytype;
			mCommonName = commonName;
			mFullTypeName = fullTypeName;
			mDllName = dllName;
			mDllFileName = dllFileName;
		}

		/// <summary>The short name of the type, as the files name it.</summary>
		public string CommonName { get { return mCommonName; } set { mCommonName = value; } }
		public string FullTypeName { get { return mFullTypeName; } set { mFullTypeName = value; } }
		public string DllName { get { return mDllName; } set { mDllName = value; } }
		/// <summary>The file name of the dll, searched with the document's FindFile.</summary>
		public string DllFileName { get { return mDllFileName; } set { mDllFileName = value; } }
		/// <summary>1 for a figure, 2 for another object (see vdproActivator.ProxyType).</summary>
		public byte ProxyType { get { return mProxyType; } set { mProxyType = value; } }

		public object Clone()
		{
			return new vdProxyClass(mProxyType, mCommonName, mFullTypeName, mDllName, mDllFileName);
		}

		public override string ToString()
		{
			return mCommonName;
		}

		public void Serialize(Serializer serializer)
		{
			serializer.Serialize(mCommonName, "CommonName");
			serializer.Serialize(mFullTypeName, "FullTypeName");
			serializer.Serialize(mDllName, "DllName");
			serializer.Serialize(mDllFileName, "DllFileName");
			serializer.Serialize(mProxyType, "ProxyType");
		}

		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			switch (fieldname)
			{
				case "CommonName": mCommonName = (string)value; break;
				case "FullTypeName": mFullTypeName = (string)value; break;
				case "DllName": mDllName = (string)value; break;
				case "DllFileName": mDllFileName = (string)value; break;
				case "ProxyType": mProxyType = Convert.ToByte(value); break;
				default: return false;
			}
			return true;
		}
	}
}
