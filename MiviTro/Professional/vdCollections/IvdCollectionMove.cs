/*
 * Internal contract to move a collection item from one index to another and report success.
 */
using System.Linq;

namespace MiviTro.Professional.vdCollections
{
	interface IvdCollectionMove
	{
		bool Move(int from, int to);
	}
}
