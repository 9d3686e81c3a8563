using MiviTro.Generics;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>A named entity filter of frmFilterEntities: a list of type/value options.</summary>
	internal class Filter
	{
		public Filter(string name)
		{
			Name = name;
			FilterOptions = new vdArray<FilterTypeOption>();
		}

		public string Name { get; set; }
		public vdArray<FilterTypeOption> FilterOptions { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
