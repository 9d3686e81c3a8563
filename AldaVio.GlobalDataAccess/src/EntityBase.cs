using System;
using EntitySpaces.Core;

namespace AldaVio.GlobalDataAccess
{
	/// <summary>
	/// Common base of the generated entities.
	/// </summary>
	[Serializable]
	abstract public class EntityBase : esEntity
	{
	}
}
