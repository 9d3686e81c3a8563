using System;
using System.ComponentModel;

namespace MiviTro.Generics
{
	/// <summary>Shows a collection in a property grid as its text only; its items are edited through the unsorted collection dialog.</summary>
	public class vdCollectionConverterDialogNOSorted : TypeConverter
	{
	}
}
