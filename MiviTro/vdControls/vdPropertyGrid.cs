using System.Windows.Forms;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;

namespace vdControls
{
	/// <summary>The property grid of the framed control.</summary>
	public class vdPropertyGrid : PropertyGrid
	{
		/// <summary>Reads the values of the selected object again.</summary>
		public void RefreshGrid()
		{
			Refresh();
		}

		/// <summary>A value set in the grid reaches what it shows: each object is updated and invalidated (as a program does after it sets a figure's properties) and its document's view is drawn again.</summary>
		protected override void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
		{
			foreach (object obj in SelectedObjects)
			{
				vdBaseObject shown = obj as vdBaseObject;
				if (shown == null || shown.Document == null) continue;
				shown.Update();
				shown.Invalidate();
				shown.Document.Invalidate();
			}
			base.OnPropertyValueChanged(e);
		}

		/// <summary>The object shown; a selection (vdSelection) shows the properties its figures share, and a change sets them all.</summary>
		public new object SelectedObject
		{
			get { return base.SelectedObject; }
			set
			{
				vdSelection selection = value as vdSelection;
				if (selection == null)
				{
					base.SelectedObject = value;
					return;
				}
				object[] figures = new object[selection.Count];
				for (int i = 0; i < figures.Length; i++) figures[i] = selection[i];
				SelectedObjects = figures;
			}
		}
	}
}
