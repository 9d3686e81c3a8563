namespace MiviTro.Professional.Dialogs
{
	/// <summary>One option of a Filter: the filter type (e.g. "Layer Name") and the value to match.</summary>
	internal class FilterTypeOption
	{
		public FilterTypeOption(string type, string value)
		{
			Type = type;
			Value = value;
		}

		public string Type { get; private set; }
		public string Value { get; private set; }
	}
}
