/*
 * Runs a modal dialog for creating or editing a layer properties filter: the upper owner-drawn
 * list shows one row per condition of the filter plus a trailing blank row, and the lower list
 * previews the layers the filter currently matches. A click on a cell in the upper list opens an
 * in-place editor for that column, either a text box, one of four true/false combos, or the color,
 * line type and line weight dialogs. Each accepted edit writes a string into the row's condition,
 * or into a new condition when the blank row was used, and then rebuilds the preview. The handlers
 * share the document, the filter under edit, the image list and the clicked row and cell, set by
 * LoadDialog and the MouseUp handler, so LoadDialog must run before the form is shown. OK writes
 * the name and adds a newly created filter to the document's filter collection.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Drawing;
using global::System.Text;
using global::System.Windows.Forms;
using global::MiviTro.Professional;
using global::MiviTro.Professional.vdObjects;
using global::MiviTro.Professional.vdCollections;
using global::MiviTro.Professional.vdFigures;
using global::MiviTro.Professional.vdPrimaries;
using global::MiviTro.Professional.Dialogs;
using global::MiviTro.Geometry;
using global::MiviTro.Professional.Constants;
using global::MiviTro.Render;
using global::MiviTro.Serialize;

namespace MiviTro.Professional.Dialogs
{
	public  partial class frmCreateLayersFilter : System.Windows.Forms.Form
	{
		/// <summary>
		/// Only builds the controls and sets the button images; the document, filter and image list
		/// stay unset until LoadDialog runs, which Show does before displaying the form.
		/// </summary>
		public frmCreateLayersFilter()
		{
			InitializeComponent();
			Ok.Image = Resources.ResourcesEx.accept;
			Cancel.Image = Resources.ResourcesEx.cancel;
		}
		/// <summary>
		/// Shared by every instance; used for the column headers and most cell text in both lists,
		/// while mFontName is kept for the Name column and its editor.
		/// </summary>
		static Font mFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular);
		/// <summary>
		/// Replaced in FillCombos by a 10-point font of the name editor's family, so the Name
		/// column and the text box that edits it use the same size.
		/// </summary>
		Font mFontName = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular);
		/// <summary>
		/// Rebuilds both lists' columns. The order here is the column index that the draw and click
		/// handlers switch on: in the filter list 0 is Name through 7 LineWeight, and the preview
		/// list has an extra Status column at 0, shifting the rest by one. Header captions are
		/// looked up in GlobalizedDictionary.
		/// </summary>
		private void LoadFiltersListViewHeaders()
		{
			listFilters.Columns.Clear();
			// Width given to the in-place name editor: two pixels less than the 230-pixel Name
			// column added below, so the text box fits inside the cell border.
			mNameWidth = 230 - 2;

			listFilters.Columns.Add("Name", GlobalizedDictionary.Dictionary["Name"], 230, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("On", GlobalizedDictionary.Dictionary["On"], 50, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("Freeze", GlobalizedDictionary.Dictionary["Freeze"], 50, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("Lock", GlobalizedDictionary.Dictionary["Lock"], 50, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("Plot", GlobalizedDictionary.Dictionary["Plot"], 50, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("Color", GlobalizedDictionary.Dictionary["Color"], 100, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("Linetype", GlobalizedDictionary.Dictionary["Linetype"], 120, HorizontalAlignment.Left, -1);
			listFilters.Columns.Add("LineWeight", GlobalizedDictionary.Dictionary["LineWeight"], 125, HorizontalAlignment.Left, -1);

			lstFilterPreview.Columns.Clear();
			lstFilterPreview.Columns.Add("Status", GlobalizedDictionary.Dictionary["Status"], 40, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("Name", GlobalizedDictionary.Dictionary["Name"], 190, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("On", GlobalizedDictionary.Dictionary["On"], 50, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("Freeze", GlobalizedDictionary.Dictionary["Freeze"], 50, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("Lock", GlobalizedDictionary.Dictionary["Lock"], 50, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("Plot", GlobalizedDictionary.Dictionary["Plot"], 50, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("Color", GlobalizedDictionary.Dictionary["Color"], 100, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("Linetype", GlobalizedDictionary.Dictionary["Linetype"], 120, HorizontalAlignment.Left, -1);
			lstFilterPreview.Columns.Add("LineWeight", GlobalizedDictionary.Dictionary["LineWeight"], 125, HorizontalAlignment.Left, -1);
		}
		/// <summary>
		/// Refills the preview list from the layers the current filter returns, skipping layers not
		/// flagged VisibleOnForms and deleted ones. Each row carries its vdLayer in Tag; the
		/// drawing handler reads every column from that layer, so the subitem strings are only
		/// placeholders and only the row Name, the layer name, is drawn directly.
		/// </summary>
		private void FillFilterResult()
		{
			vdLayers filt = mNewFilter.GetFilteredLayers();
			lstFilterPreview.Items.Clear();
			foreach (vdLayer lay in filt)
			{
				if (lay.VisibleOnForms)
				{
					if (lay.Deleted)
						continue;
					bool isCurrent = mDocument.ActiveLayer.Name == lay.Name;
					ListViewItem prvItem = new ListViewItem(new string[]{"current",lay.Name,"on",
											"frozen","lock","plot","color","linetype","lineweight"}, -1);
					prvItem.Name = lay.Name;
					prvItem.Tag = lay;
					lstFilterPreview.Items.Add(prvItem);
				}
			}
		}
		/// <summary>
		/// Lists one row per condition in mNewFilter, holding the condition's raw strings and the
		/// condition object in Tag, then appends a row whose Tag is null. That trailing row is
		/// where a condition is added: every editor checks for a null Tag and creates a new
		/// vdLayersFilterClass instead of updating one.
		/// </summary>
		private void FillFilterList()
		{
			listFilters.Items.Clear();

			foreach (vdLayersFilterClass f in mNewFilter)
			{
				ListViewItem lvItem = new ListViewItem(new string[]{
										f.Name,
										f.On,
										f.Frozen,
										f.Lock,
										f.Plot,
										f.PenColor,
										f.LineType,
										f.LineWeight	}, -1);
				lvItem.Tag = f;
				listFilters.Items.Add(lvItem);
			}
			ListViewItem blankItem = new ListViewItem(new string[]{
										"",
										"",
										"",
										"",
										"",
										"",
										"",
										""	}, -1);
			blankItem.Tag = null;
			listFilters.Items.Add(blankItem);
		}

		/// <summary>
		/// Loads the four true/false editors with the same three choices: an empty entry, then
		/// "true" and "false", which are stored as strings in the condition and compared ignoring
		/// case when drawn. ItemHeight 20 takes effect because the combos are owner-drawn with
		/// variable height.
		/// </summary>
		private void FillCombos()
		{
			comboOn.ItemHeight = 20;
			comboOn.Items.Clear();
			comboOn.Items.Add("");
			comboOn.Items.Add("true");
			comboOn.Items.Add("false");
			comboFrozen.ItemHeight = 20;
			comboFrozen.Items.Clear();
			comboFrozen.Items.Add("");
			comboFrozen.Items.Add("true");
			comboFrozen.Items.Add("false");
			comboLock.ItemHeight = 20;
			comboLock.Items.Clear();
			comboLock.Items.Add("");
			comboLock.Items.Add("true");
			comboLock.Items.Add("false");
			comboPlot.ItemHeight = 20;
			comboPlot.Items.Clear();
			comboPlot.Items.Add("");
			comboPlot.Items.Add("true");
			comboPlot.Items.Add("false");

			// Also prepares the name editor; its LostFocus handler saves the typed name when the
			// box is left other than by Return.
			mFontName = new Font(txtName.Font.FontFamily, 10f);
			txtName.Font = mFontName;
			txtName.LostFocus += new EventHandler(txtName_LostFocus);
		}
		/// <summary>
		/// Binds the dialog to a document and filter. Order matters: the fields and mNewFilter are
		/// set first, FillCombos prepares the editors, the column setup sets mNameWidth, and only
		/// then are the rows and the preview built from mNewFilter.
		/// </summary>
		private void LoadDialog(vdDocument mDoc, ImageList images,
								vdObjects.vdPrimary group,
								vdLayersFilter filter)
		{
			mDocument = mDoc;
			imageList1 = images;

			// A 1 by 24 pixel image list is attached only to raise the filter list's row height to
			// 24 pixels, giving room for the icons and for the editors laid over a cell.
			ImageList bk = new ImageList();
			bk.ImageSize = new Size(1, 24);
			bk.TransparentColor = Color.Transparent;
			listFilters.SmallImageList = bk;
			// A null filter means create: a new filter with one empty condition, owned by group,
			// and a unique proposed name in the name box. Otherwise the given filter itself is
			// edited, so changes to its conditions apply to it as they are made.
			if (filter == null)
			{
				// The filter is built with the name box's current text; the final name is read
				// from the box again in Ok_Click.
				mNewFilter = new vdLayersFilter(textName.Text, mDocument);
				mNewFilter.AddItem(new vdLayersFilterClass());
				mNewFilter.GroupOwner = group;
				textName.Text = mDocument.Layers.LayersFilters.getUniqueTableName("Properties Filter");
				IsEditing = false;
			}
			else
			{
				IsEditing = true;
				mNewFilter = filter;
				textName.Text = filter.FilterName;
			}
			FillCombos();
			LoadFiltersListViewHeaders();
			FillFilterList();
			FillFilterResult();
		}
		/// <summary>
		/// Gets the form instance from FenberelDialogs for this document, loads it with the data,
		/// then shows it modally relative to parent and returns the result set by the buttons.
		/// </summary>
		public static DialogResult Show(vdDocument Document, IWin32Window parent, ImageList images,
										vdObjects.vdPrimary group, vdLayersFilter filter)
		{
			var foo = FenberelDialogs.getDialogRes(typeof(MiviTro.Professional.Dialogs.frmCreateLayersFilter), Document) as MiviTro.Professional.Dialogs.frmCreateLayersFilter;
			foo.LoadDialog(Document, images, group, filter);
			foo.StartPosition = FormStartPosition.CenterParent;
			DialogResult res = FenberelDialogs.ShowDialog(foo, Document, parent);
			return res;
		}
		/// <summary>
		/// Copies the edited name into the filter; only a newly created filter is added to the
		/// document's filter collection, and an edited one is not added again.
		/// </summary>
		private void Ok_Click(object sender, EventArgs e)
		{

			string name = textName.Text;
			mNewFilter.FilterName = name;
			if (!IsEditing)
			{
				mDocument.Layers.LayersFilters.AddItem(mNewFilter);
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Column resizing is blocked by keeping the old width and cancelling, so the fixed widths
		/// that mNameWidth and the 15-pixel clear-button test rely on stay valid.
		/// </summary>
		private void listFilters_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
		{
			e.NewWidth = listFilters.Columns[e.ColumnIndex].Width;
			e.Cancel = true;
		}

		/// <summary>
		/// Headers are drawn by hand with the shared font at the header's top-left corner.
		/// </summary>
		private void listFilters_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawBackground();
			e.Graphics.DrawString(e.Header.Text, mFont, Brushes.Black, e.Bounds.Left, e.Bounds.Top);
		}

		private void lstFilterPreview_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawBackground();
			e.Graphics.DrawString(e.Header.Text, mFont, Brushes.Black, e.Bounds.Left, e.Bounds.Top);
		}

		/// <summary>
		/// Paints one preview cell from the vdLayer in the row's Tag: the cell is cleared to white,
		/// then the column index chooses what is drawn. Columns 2 to 5 use the same image index
		/// pairs as the filter list and the combos, so a property looks alike in all three places.
		/// </summary>
		private void lstFilterPreview_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			vdLayer lay = e.Item.Tag as vdLayer;
			Rectangle rec = new Rectangle(e.Bounds.Left + 1, e.Bounds.Top,
											e.Bounds.Width, e.Bounds.Height);
			Brush textBrush = Brushes.Black;
			Pen pen = new Pen(Brushes.Black);
			Color cl = Color.Black;
			e.Graphics.FillRectangle(Brushes.White, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y,
				e.Bounds.Width, e.Bounds.Height));
			switch (e.ColumnIndex)
			{
				// Status icon: the active layer is matched by name first, then deleted layers,
				// otherwise the remaining image.
				case 0:
					if (lay.Name == mDocument.ActiveLayer.Name)
						e.Graphics.DrawImage(imageList1.Images[9], new System.Drawing.Point(e.Bounds.Width / 2 - 8, e.Bounds.Top));
					else if (lay.Deleted)
						e.Graphics.DrawImage(imageList1.Images[8], new System.Drawing.Point(e.Bounds.Width / 2 - 8, e.Bounds.Top));
					else
						e.Graphics.DrawImage(imageList1.Images[7], new System.Drawing.Point(e.Bounds.Width / 2 - 8, e.Bounds.Top));
					break;
				case 1:
					e.Graphics.DrawString(e.Item.Name, mFont, textBrush, rec, StringFormat.GenericTypographic);
					break;
				case 2:
					if (lay.On)
						e.Graphics.DrawImage(imageList1.Images[13], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					else
						e.Graphics.DrawImage(imageList1.Images[14], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					break;
				case 3:
					if (lay.Frozen)
						e.Graphics.DrawImage(imageList1.Images[12], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					else
						e.Graphics.DrawImage(imageList1.Images[17], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					break;
				case 4:
					if (lay.Lock)
						e.Graphics.DrawImage(imageList1.Images[15], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					else
						e.Graphics.DrawImage(imageList1.Images[16], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					break;
				case 5:
					if (lay.Plot)
						e.Graphics.DrawImage(imageList1.Images[22], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					else
						e.Graphics.DrawImage(imageList1.Images[23], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width / 2 - 7, e.Bounds.Top));
					break;
				case 6:
					// Color column: a 10 by 10 swatch filled with the layer's pen color and
					// outlined in black, then the localized color name starting 13 pixels in, just
					// past the swatch.
					Brush brush = new System.Drawing.SolidBrush(lay.PenColor.AsSystemColor());
					string txtColor = GlobalizedDictionary.Dictionary[lay.PenColor.ToString()];
					Rectangle smallRect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 10, 10);
					e.Graphics.FillRectangle(brush, smallRect);
					e.Graphics.DrawRectangle(pen, smallRect);
					smallRect = new Rectangle(e.Bounds.Left + 13, e.Bounds.Top, e.Bounds.Width - 14, e.Bounds.Height);
					e.Graphics.DrawString(txtColor, mFont, textBrush, smallRect, StringFormat.GenericTypographic);
					break;
				case 7:
					e.Graphics.DrawString(lay.LineType.Name, mFont, textBrush, rec, StringFormat.GenericTypographic);
					break;
				// Line weight column: a GDI+ render is mapped onto the cell, with UpperLeft at the
				// cell corner and the view centered on half its width and height, so a sample line
				// drawn in cell coordinates lands in the left half while the weight text goes in
				// the right half.
				case 8:
					vdRender render = new GDIPlusRender(null);
					render.graphics = e.Graphics;
					render.UpperLeft = e.Bounds.Location;
					render.Width = e.Bounds.Width;
					render.Height = e.Bounds.Height;
					render.ViewCenter = new gPoint(e.Bounds.Width / 2d, e.Bounds.Height / 2d);
					render.ViewSize = e.Bounds.Height;
					render.Init();
					render.StartDraw(false);
					if (render.Started)
					{
						vdGdiPenStyle pat = new vdGdiPenStyle();
						pat.LineType = mDocument.LineTypes.Solid.GetgrLineType();
						pat.color = cl;
						// The enum value is used as the weight number. Values above 100 are
						// widened by 1.5 and the rest by 2: a value of 50 gives a pen width of
						// 100, a value of 200 gives 300.
						double lw = (int)lay.LineWeight;
						if (lw > 100)
						{
							pat.SetLwWidth(1.5 * lw, null);
						}
						else
						{
							pat.SetLwWidth(2 * lw, null);
						}
						render.PushPenstyle(pat);
						// Cells 5 pixels wide or less get neither the sample line nor the text.
						if (render.Width > 5)
						{
							render.DrawLine(null, new gPoint(5, (render.Height / 2d) + 1),
										new gPoint((render.Width / 2) - 5, (render.Height / 2d) + 1));
						}
						render.PopPenstyle();
						render.EndDraw();
						// The number is shown in millimetres with two decimals after dividing by
						// 100, so 25 becomes "0.25 mm". Negative values get a label only for the
						// document-default and by-block constants; any other negative value leaves
						// the text empty.
						lw = lw / 100;
						string txt = "";
						if (lw >= 0)
							txt = lw.ToString("0.00") + " mm";
						else
						{
							if (lay.LineWeight == VdConstLineWeight.LW_DOCUMENTDEFAULT)
							{
								txt = "Default";
							}
							if (lay.LineWeight == VdConstLineWeight.LW_BYBLOCK)
							{
								txt = "By Block";
							}
						}

						// For a 125-pixel column the text area starts 62 pixels in, where the
						// sample line, ending 5 pixels before the middle, has stopped.
						Rectangle lwRect = new
							Rectangle(e.Bounds.Left + e.Bounds.Width / 2, e.Bounds.Top, e.Bounds.Width / 2, e.Bounds.Height);
						if (render.Width > 5)
						{
							e.Graphics.DrawString(txt, mFont, textBrush, lwRect, StringFormat.GenericTypographic);
						}
					}
					break;
			}

		}
		/// <summary>
		/// Paints one filter-condition cell from the vdLayersFilterClass in Tag. Every cell is
		/// cleared to white first; the trailing blank row has no condition, so it stays blank,
		/// while condition rows get a black box around each cell before the column content.
		/// </summary>
		private void listFilters_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			vdLayersFilterClass lay = e.Item.Tag as vdLayersFilterClass;
			Rectangle rec = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top +3,
											e.Bounds.Width-2, e.Bounds.Height-3);
			Brush textBrush = Brushes.Black;
			Pen pen = new Pen(Brushes.Black);
			Color cl = Color.Black;
			
			e.Graphics.FillRectangle(Brushes.White, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, 
				e.Bounds.Width, e.Bounds.Height));

			if (lay == null) return;

			e.Graphics.DrawRectangle(pen, new Rectangle(e.Bounds.Left + 1, e.Bounds.Top,
				e.Bounds.Width - 2, e.Bounds.Height - 2));

			switch (e.ColumnIndex)
			{
				case 0:
					e.Graphics.DrawString(lay.Name, mFontName, textBrush, rec, StringFormat.GenericTypographic);
					break;
				// Columns 1 to 4 show an icon only for "true" or "false", ignoring case; an empty
				// string or any other text leaves the cell empty inside its box.
				case 1:
					if (string.Compare(lay.On, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[13], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					else if (string.Compare(lay.On, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[14], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					break;
				case 2:
					if (string.Compare(lay.Frozen, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[12], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					else if (string.Compare(lay.Frozen, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[17], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					break;
				case 3:
					if (string.Compare(lay.Lock, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[15], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					else if (string.Compare(lay.Lock, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[16], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					break;
				case 4:
					if (string.Compare(lay.Plot, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[22], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					else if (string.Compare(lay.Plot, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
						e.Graphics.DrawImage(imageList1.Images[23], new System.Drawing.Point(e.Bounds.Left+3, e.Bounds.Top+3));
					break;
				// The stored color string is parsed into a vdColor tied to the document but not
				// registered with it; if parsing throws, nothing is drawn. Otherwise the swatch
				// and name are drawn as in the preview list, plus the image at the right edge that
				// marks the clear button tested in listFilters_MouseUp.
				case 5:
					{
						vdColor cInt = new vdColor();
						cInt.SetUnRegisterDocument(mDocument);
						try
						{
							cInt.FromString(lay.PenColor);
						}
						catch
						{
							cInt = null;
						}
						if (cInt != null)
						{
							Brush brush = new System.Drawing.SolidBrush(cInt.AsSystemColor());
							string txtColor = GlobalizedDictionary.Dictionary[cInt.ToString()];
							Rectangle smallRect = new Rectangle(e.Bounds.Left + 3, e.Bounds.Top + 3, 10, 10);
							e.Graphics.FillRectangle(brush, smallRect);
							e.Graphics.DrawRectangle(pen, smallRect);
							smallRect = new Rectangle(e.Bounds.Left + 14, e.Bounds.Top, e.Bounds.Width - 14, e.Bounds.Height);
							e.Graphics.DrawString(txtColor, mFont, textBrush, smallRect, StringFormat.GenericTypographic);

							e.Graphics.DrawImage(imageList1.Images[18], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width - 15, e.Bounds.Top + 5));
						}
					}
					break;
				// The line type name is plain text; the clear button image is drawn only when a
				// name is set.
				case 6:
					e.Graphics.DrawString(lay.LineType, mFont, textBrush, rec, StringFormat.GenericTypographic);
					if (lay.LineType != "")
						e.Graphics.DrawImage(imageList1.Images[18], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width - 15, e.Bounds.Top + 5));
					break;
				// An empty weight draws nothing. Otherwise the stored enum name is parsed back, a
				// string that is not a valid name falls back to LW_BYLAYER, and drawing then
				// follows the preview list's line weight cell, with the text 5 pixels lower and a
				// clear button at the right.
				case 7:
					if (lay.LineWeight != "")
					{
						vdRender render = new GDIPlusRender(null);
						render.graphics = e.Graphics;
						render.UpperLeft = e.Bounds.Location;
						render.Width = e.Bounds.Width;
						render.Height = e.Bounds.Height;
						render.ViewCenter = new gPoint(e.Bounds.Width / 2d, e.Bounds.Height / 2d);
						render.ViewSize = e.Bounds.Height;
						render.Init();
						render.StartDraw(false);
						if (render.Started)
						{
							vdGdiPenStyle pat = new vdGdiPenStyle();
							pat.LineType = mDocument.LineTypes.Solid.GetgrLineType();
							pat.color = cl;
							VdConstLineWeight vdLw = VdConstLineWeight.LW_BYLAYER;
							try
							{
								vdLw = (VdConstLineWeight)Enum.Parse(typeof(VdConstLineWeight), lay.LineWeight);
							}
							catch
							{
								vdLw = VdConstLineWeight.LW_BYLAYER;
							}
							double lw = (int)vdLw;
							if (lw > 100)
							{
								pat.SetLwWidth(1.5 * lw, null);
							}
							else
							{
								pat.SetLwWidth(2 * lw, null);
							}
							render.PushPenstyle(pat);
							if (render.Width > 5)
							{
								render.DrawLine(null, new gPoint(5, (render.Height / 2d) + 1),
											new gPoint((render.Width / 2) - 5, (render.Height / 2d) + 1));
							}
							render.PopPenstyle();
							render.EndDraw();
							lw = lw / 100;
							string txt = "";
							if (lw >= 0)
								txt = lw.ToString("0.00") + " mm";
							else
							{
								if (vdLw == VdConstLineWeight.LW_DOCUMENTDEFAULT)
								{
									txt = "Default";
								}
								if (vdLw == VdConstLineWeight.LW_BYBLOCK)
								{
									txt = "By Block";
								}
							}

							Rectangle smallRect = new
								Rectangle(e.Bounds.Left + e.Bounds.Width / 2, e.Bounds.Top + 5, e.Bounds.Width / 2, e.Bounds.Height-5);
							if (render.Width > 5)
							{
								e.Graphics.DrawString(txt, mFont, textBrush, smallRect, StringFormat.GenericTypographic);
							}
							e.Graphics.DrawImage(imageList1.Images[18], new System.Drawing.Point(e.Bounds.Left + e.Bounds.Width - 15, e.Bounds.Top + 5));
						}
					}
					break;
			}
		}

		/// <summary>
		/// Draws only an icon per entry; the empty first entry shows nothing, and a negative index,
		/// when no item is being drawn, returns at once.
		/// </summary>
		private void comboOn_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
				return;
			string txt = comboOn.Items[e.Index] as string;
			if (string.Compare(txt, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[13], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
			else if (string.Compare(txt, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[14], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
		}

		/// <summary>
		/// Applies the chosen On value to the clicked row. The flag test skips the event raised
		/// while listFilters_MouseUp presets the combo's text. On the blank row a new condition
		/// with only On set is added and the list rebuilt, which adds a fresh blank row; on a
		/// condition row the subitem and condition are updated and only that row redrawn. The
		/// preview is refreshed either way.
		/// </summary>
		private void comboOn_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mRaiseSelectedEvent)
				return;
			comboOn.DroppedDown = false;
			comboOn.Visible = false;
			if (lvItem != null && subitem != null)
			{
				vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
				if (lay == null)
				{
					vdLayersFilterClass foo = new vdLayersFilterClass();
					foo.On = comboOn.Text;
					mNewFilter.AddItem(foo);
					FillFilterList();
				}
				else
				{
					subitem.Text = comboOn.Text;
					lay.On = comboOn.Text;
					listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
				}
				FillFilterResult();
			}
		}

		/// <summary>
		/// Hides the editor whenever its list closes, also when no new value was picked.
		/// </summary>
		private void comboOn_DropDownClosed(object sender, EventArgs e)
		{
			comboOn.DroppedDown = false;
			comboOn.Visible = false;
		}

		/// <summary>
		/// Same as comboOn_DrawItem, with the image pair used for the Frozen columns.
		/// </summary>
		private void comboFrozen_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
				return;
			string txt = comboFrozen.Items[e.Index] as string;
			if (string.Compare(txt, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[12], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
			else if (string.Compare(txt, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[17], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
		}

		/// <summary>
		/// Same steps as comboOn_SelectedIndexChanged, writing the Frozen field of the clicked or
		/// new condition.
		/// </summary>
		private void comboFrozen_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mRaiseSelectedEvent)
				return;
			comboFrozen.DroppedDown = false;
			comboFrozen.Visible = false;
			if (lvItem != null && subitem != null)
			{
				vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
				if (lay == null)
				{
					vdLayersFilterClass foo = new vdLayersFilterClass();
					foo.Frozen = comboFrozen.Text;
					mNewFilter.AddItem(foo);
					FillFilterList();
				}
				else
				{
					subitem.Text = comboFrozen.Text;
					lay.Frozen = comboFrozen.Text;
					listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
				}
				FillFilterResult();
			}
		}

		/// <summary>
		/// Hides the Frozen editor when its list closes, as for comboOn.
		/// </summary>
		private void comboFrozen_DropDownClosed(object sender, EventArgs e)
		{
			comboFrozen.DroppedDown = false;
			comboFrozen.Visible = false;
		}

		/// <summary>
		/// Same as comboOn_DrawItem, with the image pair used for the Lock columns.
		/// </summary>
		private void comboLock_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
				return;
			string txt = comboLock.Items[e.Index] as string;
			if (string.Compare(txt, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[15], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
			else if (string.Compare(txt, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[16], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
		}

		/// <summary>
		/// Same steps as comboOn_SelectedIndexChanged, writing the Lock field of the clicked or new
		/// condition.
		/// </summary>
		private void comboLock_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mRaiseSelectedEvent)
				return;
			comboLock.DroppedDown = false;
			comboLock.Visible = false;
			if (lvItem != null && subitem != null)
			{
				vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
				if (lay == null)
				{
					vdLayersFilterClass foo = new vdLayersFilterClass();
					foo.Lock = comboLock.Text;
					mNewFilter.AddItem(foo);
					FillFilterList();
				}
				else
				{
					subitem.Text = comboLock.Text;
					lay.Lock = comboLock.Text;
					listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
				}
				FillFilterResult();
			}
		}

		/// <summary>
		/// Hides the Lock editor when its list closes, as for comboOn.
		/// </summary>
		private void comboLock_DropDownClosed(object sender, EventArgs e)
		{
			comboLock.DroppedDown = false;
			comboLock.Visible = false;
		}

		/// <summary>
		/// Same steps as comboOn_SelectedIndexChanged, writing the Plot field of the clicked or new
		/// condition.
		/// </summary>
		private void comboPlot_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mRaiseSelectedEvent)
				return;
			comboPlot.DroppedDown = false;
			comboPlot.Visible = false;
			if (lvItem != null && subitem != null)
			{
				vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
				if (lay == null)
				{
					vdLayersFilterClass foo = new vdLayersFilterClass();
					foo.Plot = comboPlot.Text;
					mNewFilter.AddItem(foo);
					FillFilterList();
				}
				else
				{
					subitem.Text = comboPlot.Text;
					lay.Plot = comboPlot.Text;
					listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
				}
				FillFilterResult();
			}
		}

		/// <summary>
		/// Same as comboOn_DrawItem, with the image pair used for the Plot columns.
		/// </summary>
		private void comboPlot_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
				return;
			string txt = comboPlot.Items[e.Index] as string;
			if (string.Compare(txt, "true", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[22], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
			else if (string.Compare(txt, "false", StringComparison.InvariantCultureIgnoreCase) == 0)
				e.Graphics.DrawImage(imageList1.Images[23], new System.Drawing.Point(e.Bounds.Left, e.Bounds.Top));
		}

		/// <summary>
		/// Hides the Plot editor when its list closes, as for comboOn.
		/// </summary>
		private void comboPlot_DropDownClosed(object sender, EventArgs e)
		{
			comboPlot.DroppedDown = false;
			comboPlot.Visible = false;
		}

		/// <summary>
		/// Escape only hides the editor. Return applies the name the same way the combo handlers
		/// apply their values, to the clicked row or, from the blank row, to a new condition.
		/// </summary>
		private void txtName_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				txtName.Visible = false;
			else if (e.KeyCode == Keys.Return)
			{
				// Return saves here and then hides the editor with the LostFocus save held off,
				// so the save runs only once.
				if (lvItem != null && subitem != null)
				{
					vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
					if (lay == null)
					{
						vdLayersFilterClass foo = new vdLayersFilterClass();
						foo.Name = txtName.Text;
						mNewFilter.AddItem(foo);
						FillFilterList();
					}
					else
					{
						subitem.Text = txtName.Text;
						lay.Name = txtName.Text;
						listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
					}
					FillFilterResult();
				}
				mRaiseSelectedEvent = false;
				txtName.Visible = false;
				mRaiseSelectedEvent = true;
			}
		}

		/// <summary>
		/// Same saving steps as the Return branch of txtName_KeyDown, for when the editor loses
		/// focus another way; returns early while mRaiseSelectedEvent is cleared.
		/// </summary>
		private void txtName_LostFocus(object sender, EventArgs e)
		{
			if (!mRaiseSelectedEvent)
				return;
			txtName.Visible = false;
			if (lvItem != null && subitem != null)
			{
				vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
				if (lay == null)
				{
					vdLayersFilterClass foo = new vdLayersFilterClass();
					foo.Name = txtName.Text;
					mNewFilter.AddItem(foo);
					FillFilterList();
				}
				else
				{
					subitem.Text = txtName.Text;
					lay.Name = txtName.Text;
					listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
				}
				FillFilterResult();
			}
		}
		/// <summary>
		/// Set by LoadDialog; read by the draw handlers, the editors and the color and line type
		/// lookups.
		/// </summary>
		vdDocument mDocument;
		/// <summary>
		/// The filter being built or edited; every condition edit and every preview rebuild goes
		/// through it.
		/// </summary>
		vdLayersFilter mNewFilter;
		/// <summary>
		/// Images indexed by the draw code; supplied by the caller of Show.
		/// </summary>
		ImageList imageList1;
		/// <summary>
		/// The cell found by the last mouse-up in the filter list; the editors write their value
		/// back to it. Null when the click hit no cell.
		/// </summary>
		ListViewItem.ListViewSubItem subitem;
		/// <summary>
		/// The row found by the last mouse-up; its Tag decides whether an edit updates a condition
		/// or creates one.
		/// </summary>
		ListViewItem lvItem;
		/// <summary>
		/// Cleared while code presets an editor's text or hides it, so the change and focus
		/// handlers do not treat that as a user edit.
		/// </summary>
		bool mRaiseSelectedEvent = true;
		int mNameWidth;
		/// <summary>
		/// False for a new filter, which Ok_Click adds to the document; true when an existing
		/// filter was passed in.
		/// </summary>
		bool IsEditing;
		/// <summary>
		/// Opens the editor matching the clicked column of the filter list. The cell's bounds are
		/// converted from list coordinates to form coordinates through screen coordinates, because
		/// the editors are children of the form, not of the list, and are laid over the cell.
		/// </summary>
		private void listFilters_MouseUp(object sender, MouseEventArgs e)
		{
			subitem = null;
			lvItem = null;
			lvItem = listFilters.GetItemAt(e.X, e.Y);
			if (lvItem != null)
			{
				subitem = lvItem.GetSubItemAt(e.X, e.Y);
				if (subitem != null)
				{
					Rectangle rec = subitem.Bounds;
					rec.Location = this.PointToClient(listFilters.PointToScreen(new Point(subitem.Bounds.Left, subitem.Bounds.Top)));
					ListViewHitTestInfo info = listFilters.HitTest(e.Location);
					// Column index from a hit test; a click that hits no subitem returns before
					// any editor opens.
					int subindex = info.Item.SubItems.IndexOf(info.SubItem);
					if (info.SubItem == null)
						return;
					// Name column: the blank row starts with "*" as the new condition's name, and
					// the caret is placed after the text.
					if (subindex == 0)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						mRaiseSelectedEvent = false;
						if (lay != null)
						{
							txtName.Text = lay.Name;
						}
						else
						{
							txtName.Text = "*";
						}
						mRaiseSelectedEvent = true;
						txtName.Bounds = rec;
						// Width comes from mNameWidth rather than the cell, and the box is shifted
						// one pixel right, to sit inside the cell border.
						txtName.Width = mNameWidth;
						txtName.Location = new Point(rec.Location.X+1, rec.Location.Y);
						txtName.Visible = true;
						txtName.BringToFront();
						txtName.Focus();
						txtName.Select(txtName.Text.Length, 0);
					}
					else if (subindex == 1)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						// Text is preset with the flag cleared, so matching an item is not taken
						// as a user choice; the list is then opened at once so one click starts
						// the selection.
						mRaiseSelectedEvent = false;
						if (lay != null)
						{
							comboOn.Text = lay.On;
						}
						else
						{
							comboOn.Text = "";
						}
						mRaiseSelectedEvent = true;
						comboOn.Bounds = rec;
						comboOn.Visible = true;
						comboOn.BringToFront();
						comboOn.Focus();
						comboOn.DroppedDown = true;
					}
					else if (subindex == 2)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						mRaiseSelectedEvent = false;
						if (lay != null)
						{
							comboFrozen.Text = lay.Frozen;
						}
						else
						{
							comboFrozen.Text = "";
						}
						mRaiseSelectedEvent = true;
						comboFrozen.Bounds = rec;
						comboFrozen.Visible = true;
						comboFrozen.BringToFront();
						comboFrozen.Focus();
						comboFrozen.DroppedDown = true;
					}
					else if (subindex == 3)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						mRaiseSelectedEvent = false;
						if (lay != null)
						{
							comboLock.Text = lay.Lock;
						}
						else
						{
							comboLock.Text = "";
						}
						mRaiseSelectedEvent = true;
						comboLock.Bounds = rec;
						comboLock.Visible = true;
						comboLock.BringToFront();
						comboLock.Focus();
						comboLock.DroppedDown = true;
					}
					else if (subindex == 4)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						mRaiseSelectedEvent = false;
						if (lay != null)
						{
							comboPlot.Text = lay.Plot;
						}
						else
						{
							comboPlot.Text = "";
						}
						mRaiseSelectedEvent = true;
						comboPlot.Bounds = rec;
						comboPlot.Visible = true;
						comboPlot.BringToFront();
						comboPlot.Focus();
						comboPlot.DroppedDown = true;
					}
					else if (subindex == 5)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						//button
						bool buttonClicked = ((info.SubItem.Bounds.X + info.SubItem.Bounds.Width) - e.X < 15);
						if (buttonClicked && lay != null)
						{
							lay.PenColor = "";
							listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
							FillFilterResult();
							return;
						}

						// Starts the picker from the stored color; if the string fails to parse, a
						// fresh vdColor tied to the document is used instead.
						vdColor color = new vdColor();
						color.SetUnRegisterDocument(mDocument);
						try
						{
							color.FromString(lay.PenColor);
						}
						catch
						{
							color = new vdColor();
							color.SetUnRegisterDocument(mDocument);
						}

						// The picker receives the color object, and after OK the code reads that
						// same object back as a string, into the row's condition or into a new
						// condition from the blank row.
						frmColor dlg = new frmColor(color);
						DialogResult res = FenberelDialogs.ShowDialog(dlg, mDocument, this);
						if (res == DialogResult.OK)
						{
							if (lay == null)
							{
								vdLayersFilterClass foo = new vdLayersFilterClass();
								foo.PenColor = color.ToString();
								mNewFilter.AddItem(foo);
								FillFilterList();
								FillFilterResult();
							}
							else
							{
								lay.PenColor = color.ToString();
								listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
								FillFilterResult();
							}
						}
					}
					else if (subindex == 6)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						//button
						bool buttonClicked = ((info.SubItem.Bounds.X + info.SubItem.Bounds.Width) - e.X < 15);
						if (buttonClicked && lay != null)
						{
							lay.LineType = "";
							listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
							FillFilterResult();
							return;
						}
						// The line type dialog starts from the row's current name, or empty for
						// the blank row; the chosen name is looked up in the document's line types
						// and that line type's Name is stored.
						string initType = "";
						if (lay != null)
						{
							initType = lay.LineType;
						}
						GetLineTypeDialog dlg = GetLineTypeDialog.Show(mDocument, this, initType, false);
						if (dlg.DialogResult == DialogResult.OK)
						{
							vdLineType  tt = mDocument.LineTypes.FindName(dlg.finalSelected);
							if (lay == null)
							{
								vdLayersFilterClass foo = new vdLayersFilterClass();
								foo.LineType = tt.Name;
								mNewFilter.AddItem(foo);
								FillFilterList();
								FillFilterResult();
							}
							else
							{
								lay.LineType = tt.Name;
								listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
								FillFilterResult();
							}
						}
					}
					else if (subindex == 7)
					{
						vdLayersFilterClass lay = lvItem.Tag as vdLayersFilterClass;
						//button
						bool buttonClicked = ((info.SubItem.Bounds.X + info.SubItem.Bounds.Width) - e.X < 15);
						if (buttonClicked && lay != null)
						{
							lay.LineWeight = "";
							listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
							FillFilterResult();
							return;
						}
						// Starts the weight dialog from the stored enum name, falling back to
						// LW_BYLAYER when the row is blank or the name does not parse; the chosen
						// value is stored as its enum name, which listFilters_DrawSubItem parses
						// back to draw it.
						VdConstLineWeight lw = VdConstLineWeight.LW_BYLAYER;
						if (lay != null)
						{
							try
							{
								lw = (VdConstLineWeight)Enum.Parse(typeof(VdConstLineWeight), lay.LineWeight);
							}
							catch
							{
								lw = VdConstLineWeight.LW_BYLAYER;
							}
						}
						GetLineWeightDialog dlg = GetLineWeightDialog.Show(mDocument, this, lw, false);
						VdConstLineWeight tt = dlg.finalSelected;
						if (dlg.DialogResult == DialogResult.OK)
						{
							if (lay == null)
							{
								vdLayersFilterClass foo = new vdLayersFilterClass();
								foo.LineWeight = tt.ToString();
								mNewFilter.AddItem(foo);
								FillFilterList();
								FillFilterResult();
							}
							else
							{
								lay.LineWeight = tt.ToString();
								listFilters.RedrawItems(lvItem.Index, lvItem.Index, false);
								FillFilterResult();
							}
						}
					}
				}
			}
		}
	}
}
