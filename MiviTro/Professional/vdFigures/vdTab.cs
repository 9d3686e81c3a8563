using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
	/// <summary>A saved object that the file format names vdTab; it holds no data here.</summary>
	public class vdTab : IVDSerialise
	{
		public void Serialize(Serializer serializer)
		{
		}

		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			return false;
		}
	}
}
