/*
 * StartUp always reads true; assigning to it has no effect.
 */
namespace vdScrollableControl
{
	public static class Dump
	{
		public static bool StartUp
		{
			get
			{
				return true;
			}

			set
			{
			}
		}
	}
}
