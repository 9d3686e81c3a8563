/*
 * Edits a list of points, or vertexes with their bulges, in a four-column grid (X, Y, Z, Bulge).
 * Both public Show overloads go through Edit, which fills the grid, shows it modally, and reads
 * every row except the new-row placeholder back as four doubles. The overload then builds a new
 * gPoints or Vertexes from those rows and leaves the list passed in untouched. On Cancel that same
 * list is returned.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Edits the points (or vertexes with their bulges) of a figure in a table; returns the new list on OK, the old one on Cancel.</summary>
	public class frmEditPointsDialog : Form
	{
		protected DataGridView gridPoints;
		protected Button buttonOK;
		protected Button buttonCancel;

		public frmEditPointsDialog()
		{
			gridPoints = new DataGridView();
			buttonOK = new Button();
			buttonCancel = new Button();
			gridPoints.Location = new Point(12, 12);
			gridPoints.Size = new Size(440, 280);
			gridPoints.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			// The column order is fixed: Edit and the Show overloads read index 0..3 as X, Y, Z
			// and Bulge.
			foreach (string name in new string[] { "X", "Y", "Z", "Bulge" }) gridPoints.Columns.Add(name, name);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(296, 302);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(377, 302);
			Controls.AddRange(new System.Windows.Forms.Control[] { gridPoints, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Points";
			ClientSize = new Size(464, 337);
		}

		/// <summary>
		/// Reads a cell as a double using the current culture; an empty cell or text such as
		/// "1.2.3" reads as 0.
		/// </summary>
		static double Cell(DataGridViewRow row, int col)
		{
			double v;
			object o = row.Cells[col].Value;
			return o != null && double.TryParse(o.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out v) ? v : 0.0;
		}

		/// <summary>Fills the table, shows it, and gives the rows back (x, y, z, bulge), or null on Cancel.</summary>
		static double[][] Edit(vdDocument doc, System.Collections.Generic.IEnumerable<gPoint> points, bool bulges, IWin32Window parent, vdFigure figure)
		{
			using (frmEditPointsDialog dlg = FenberelDialogs.getDialogRes(typeof(frmEditPointsDialog), doc) as frmEditPointsDialog)
			{
				// When hidden, the Bulge column still holds values and they are read back, but the
				// gPoints overload ignores them.
				dlg.gridPoints.Columns[3].Visible = bulges;
				if (figure != null) dlg.Text = figure.ToString();
				foreach (gPoint p in points)
				{
					// Points that are not Vertex objects get a bulge of 0.
					Vertex v = p as Vertex;
					dlg.gridPoints.Rows.Add(p.x, p.y, p.z, v != null ? v.Bulge : 0.0);
				}
				// Returning null inside the using block still disposes the dialog.
				if (FenberelDialogs.ShowDialog(dlg, doc, parent) != DialogResult.OK) return null;
				System.Collections.Generic.List<double[]> rows = new System.Collections.Generic.List<double[]>();
				// Rows the user adds or deletes change the count of points returned. The IsNewRow
				// placeholder at the bottom is skipped so it does not become an extra point at
				// 0,0,0.
				foreach (DataGridViewRow row in dlg.gridPoints.Rows)
					if (!row.IsNewRow) rows.Add(new double[] { Cell(row, 0), Cell(row, 1), Cell(row, 2), Cell(row, 3) });
				return rows.ToArray();
			}
		}

		public static gPoints Show(vdDocument doc, gPoints points, IWin32Window parent, vdFigure figure)
		{
			double[][] rows = Edit(doc, points, false, parent, figure);
			// Cancel returns the very list that was passed in, not a copy.
			if (rows == null) return points;
			gPoints res = new gPoints();
			foreach (double[] r in rows) res.AddItem(new gPoint(r[0], r[1], r[2]));
			return res;
		}

		public static Vertexes Show(vdDocument doc, Vertexes vertexes, IWin32Window parent, vdFigure figure)
		{
			double[][] rows = Edit(doc, vertexes, true, parent, figure);
			if (rows == null) return vertexes;
			Vertexes res = new Vertexes();
			// The fourth value of each row becomes the vertex bulge.
			foreach (double[] r in rows) res.AddItem(new Vertex(r[0], r[1], r[2], r[3]));
			return res;
		}
	}
}
