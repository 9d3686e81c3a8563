/*
 * A static property whose StartUp always reads true; assignments are discarded.
 */
using MiviTro.Serialize;

namespace MiviTro.Actions
{
	public static class Dump
	{
		public static bool StartUp
		{
			get{return true;}
			set{}
		}
	}
}
