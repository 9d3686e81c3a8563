using System;
using EntitySpaces.Core;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Common base of the generated collections.
	/// </summary>
	[Serializable]
	abstract public class CollectionBase<T> : esEntityCollection<T>
		where T : EntityBase, new()
	{
	}
}
