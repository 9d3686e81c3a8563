using MiviTro.Generics;

namespace MiviTro.Serialize
{
	/// <summary>A list of UserProperty.</summary>
	public class UserProperties : vdArray<UserProperty>, IVDSerialise
	{
	}
}
