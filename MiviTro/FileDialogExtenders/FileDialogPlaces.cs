using System;
using System.Windows.Forms;

namespace FileDialogExtenders
{
	/// <summary>Sets the places listed at the left of a file dialog.</summary>
	public static class FileDialogPlaces
	{
		/// <summary>Each place is a folder path or a special folder number (CSIDL, as Environment.SpecialFolder).</summary>
		public static void SetPlaces(FileDialog dialog, params object[] places)
		{
			if (dialog == null || places == null) return;
			foreach (object place in places)
			{
				string path = place as string;
				if (place is int) path = Environment.GetFolderPath((Environment.SpecialFolder)(int)place);
				if (!string.IsNullOrEmpty(path)) dialog.CustomPlaces.Add(path);
			}
		}
	}
}
