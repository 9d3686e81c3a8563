using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The custom (proxy) types used in a document, by their short name.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdProxyClasses))]
	[Guid("8A4D2F63-1B7E-4C9A-B5D0-3E6F8A1C2D47")]
	public class vdProxyClasses : vdBaseObject, IvdProxyClasses
	{
		List<vdProxyClass> mList = new List<vdProxyClass>();

		public vdProxyClasses()
		{
		}

		public int Count
		{
			get { return mList.Count; }
		}

		public vdProxyClass this[int index]
		{
			get { return mList[index]; }
		}

		/// <summary>The class with the given short name, or null.</summary>
		public vdProxyClass this[string item]
		{
			get { return FindName(item); }
		}

		public IEnumerator GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		public vdProxyClass FindName(string Name)
		{
			if (Name == null) return null;
			foreach (vdProxyClass item in mList)
				if (string.Equals(item.CommonName, Name, StringComparison.InvariantCultureIgnoreCase)) return item;
			return null;
		}

		public void RemoveAll()
		{
			mList.Clear();
		}

		/// <summary>Adds the record of type; false when a class of the same name is already there.</summary>
		public bool Add(Type type)
		{
			if (type == null || FindName(type.Name) != null) return false;
			string dllFile = "";
			try
			{
				dllFile = Path.GetFileName(type.Assembly.Location);
			}
			catch
			{
			}
			byte proxytype = (byte)(typeof(vdFigure).IsAssignableFrom(type) ? vdproActivator.ProxyType.Figure : vdproActivator.ProxyType.SimpleObject);
			mList.Add(new vdProxyClass(proxytype, type.Name, type.FullName, type.Assembly.GetName().Name, dllFile));
			return true;
		}

		/// <summary>Adds a record; an existing class of the same name is replaced.</summary>
		public void Add(byte proxytype, string CommonName, string FullTypeName, string DllName, string DllFileName)
		{
			vdProxyClass old = FindName(CommonName);
			if (old != null) mList.Remove(old);
			mList.Add(new vdProxyClass(proxytype, CommonName, FullTypeName, DllName, DllFileName));
		}

		/// <summary>Registers in activator the types of the classes whose assemblies are already loaded.</summary>
		internal void AddTypeToActivator(MiviTro.Serialize.Activator activator)
		{
			if (activator == null) return;
			foreach (vdProxyClass item in mList)
			{
				foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type t = asm.GetType(item.FullTypeName, false);
					if (t == null) continue;
					activator.AddType(t);
					break;
				}
			}
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mList.Count, "_Count");
			foreach (vdProxyClass item in mList)
				serializer.Serialize(item, "_Item");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value)) return true;
			switch (fieldname)
			{
				case "_Count":
					mList.Clear();
					return true;
				case "_Item":
					vdProxyClass item = value as vdProxyClass;
					if (item != null && FindName(item.CommonName) == null) mList.Add(item);
					return true;
			}
			return false;
		}
	}
}
