using System;
using System.IO;

namespace MiviTro.Serialize
{
	/// <summary>
	/// Implemented by every class that saves itself. The Serializer calls Serialize to let the object
	/// write its fields; the DeSerializer calls DeSerialize once for every field it reads back, with the
	/// value already read, and the object returns false for a field it does not know.
	/// </summary>
	public interface IVDSerialise
	{
		void Serialize(Serializer serializer);
		bool DeSerialize(DeSerializer deserializer, string fieldname, object value);
	}

	/// <summary>
	/// The members common to the objects of the object model.
	/// </summary>
	public interface IBaseObject : IVDSerialise
	{
		int Id { get; }
	}

	/// <summary>
	/// Base of the objects of the object model. Every instance gets its own Id, unique in the process.
	/// </summary>
	public class BaseObject : IDisposable
	{
		static int mLastId = 0;
		private readonly int mId = System.Threading.Interlocked.Increment(ref mLastId);

		/// <summary>
		/// A number unique to this instance, used to key the object in dictionaries.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int Id
		{
			get { return mId; }
		}

		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// Objects that set their value from a string (the inverse of ToString).
	/// </summary>
	public interface IFromString
	{
		void FromString(string value);
	}

	/// <summary>
	/// Objects that can be marked deleted without being removed from their collection.
	/// </summary>
	public interface IvdDeleted
	{
		bool Deleted { get; }
	}

	/// <summary>
	/// Keyboard modifier keys.
	/// </summary>
	[Flags]
	public enum ModifierKeys
	{
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
	}
}
