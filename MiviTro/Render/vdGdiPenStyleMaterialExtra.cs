using MiviTro.Serialize;

namespace MiviTro.Render
{
	/// <summary>The saved extra material data of a pen, as the file format names it; it holds none here.</summary>
	public class vdGdiPenStyleMaterialExtra : IVDSerialise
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
