/*
 * Holds one named value saved with a drawing, which Serialize writes and DeSerialize reads back
 * under the field names Name and Value.
 */
namespace MiviTro.Serialize
{
	/// <summary>A named value a user saves with a drawing.</summary>
	public class UserProperty : IVDSerialise
	{
		public string Name = "";
		public object Value;

		public void Serialize(Serializer serializer)
		{
			serializer.Serialize(Name, "Name");
			serializer.Serialize(Value, "Value");
		}

		/// <summary>
		/// Returns false for any other field name and leaves the object unchanged.
		/// </summary>
		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (fieldname == "Name") Name = (string)value;
			else if (fieldname == "Value") Value = value;
			else return false;
			return true;
		}
	}
}
