/*
 * Shows a modal dialog that edits a document's text styles in place, with a preview and an
 * optional property grid. Show builds the form, InitializeExtra stores the document, and
 * LoadDialog fills the lists and opens an undo group. That order is required, because LoadDialog
 * reads mDocument. After that, UpdateStyle copies the controls into the selected style and
 * LoadStyle copies the style back into the controls. The holdEvents flag keeps these two
 * directions from triggering each other. New, Rename and Delete change the style collection and
 * then rebuild the list through fillItems. On close, the undo group is ended and, on Cancel,
 * undone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Resources;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.Dialogs
{
	[UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
	[PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
	public class frmTextStyle : Form
	{
		/// <summary>
		/// Set once by InitializeExtra. UpdateStyle and DrawPreview return early while it is null,
		/// but most other methods use it without a check.
		/// </summary>
		private vdDocument mDocument;
		/// <summary>
		/// True while the property-grid panel is shown and the form is widened to make room for it.
		/// </summary>
		private bool more = false;
		/// <summary>
		/// Set while code itself assigns control values. Every change handler returns at once while
		/// it is true, so those assignments are not written back into the style.
		/// </summary>
		private bool holdEvents = false;
		protected ToolTip formToolTip;
		IContainer components;
		protected GroupBox groupBox1;
		protected Button buttonDelete;
		protected Button buttonRename;
		protected Button buttonNew;
		protected ComboBox comboStyles;
		protected ImageList imageList1;
		protected GroupBox groupBox2;
		protected CheckBox checkSHX;
		protected ComboBox comboTTF;
		protected Label label1;
		protected TextBox textHeight;
		protected Label label2;
		protected ComboBox comboBF;
		protected GroupBox groupBox3;
		protected CheckBox checkOverLine;
		protected CheckBox checkStrikeOut;
		protected CheckBox checkUnderline;
		protected CheckBox checkItalic;
		protected CheckBox checkBold;
		protected GroupBox groupBox4;
		protected Button buttonPreview;
		protected TextBox textPreview;
		protected PictureBox picturePreview;
		protected Button buttonOK;
		protected Button buttonCancel;
		protected Button buttonMore;
		protected PropertyGrid propertyStyle;
		
		/// <summary>
		/// The button images are assigned after InitializeComponent, because the buttons exist only
		/// once it has run.
		/// </summary>
		public frmTextStyle()
		{
			InitializeComponent();
			this.buttonDelete.Image = ResourcesEx.erase;
			this.buttonRename.Image = ResourcesEx.edit;
			this.buttonNew.Image = ResourcesEx.add;
			this.buttonPreview.Image = ResourcesEx.zoom_layer;
			this.buttonOK.Image = ResourcesEx.accept;
			this.buttonCancel.Image = ResourcesEx.cancel;
		}
		
		/// <summary>
		/// Must run before LoadDialog. A null document throws here, before any control is touched.
		/// </summary>
		private void InitializeExtra(vdDocument doc)
		{
			if (doc == null)
				throw new NullReferenceException();
			this.mDocument = doc;
		}
		
		private void LoadDialog()
		{
			// Undo recording is off while the combos are filled and the first style is loaded, so
			// that loading does not itself create undo steps.
			this.mDocument.UndoHistory.PushEnable(false);
			StringArray names = new StringArray();
			StringArray shxFonts = new StringArray();
			StringArray ttfFonts =  this.mDocument.GetTTFFonts();
			shxFonts = this.mDocument.GetSHXFonts();
			names = this.mDocument.GetBigSHXFonts();
			// BeginUpdate and EndUpdate suspend repainting while items are added. TrueType and SHX
			// names share one sorted list, so they appear interleaved by name.
			this.comboTTF.BeginUpdate();
			foreach (string item in ttfFonts)
				this.comboTTF.Items.Add(item);
			foreach (string item in shxFonts)
				this.comboTTF.Items.Add(item);
			this.comboTTF.EndUpdate();
			this.comboBF.BeginUpdate();
			foreach (string item in names)
				this.comboBF.Items.Add(item);
			this.comboBF.EndUpdate();
			// The combo holds vdTextstyle objects and shows each one's Name property.
			this.comboStyles.DisplayMember = "Name";
			fillItems();
			// LoadStyle is called directly so the controls are filled even if the selection
			// assignment in fillItems raised no change event. UpdateStyle then writes those values
			// back and draws the first preview, while recording is still off.
			LoadStyle();
			this.UpdateStyle();
			this.mDocument.UndoHistory.PopEnable();
			// PopEnable restored the earlier recording state. Recording is now forced on for
			// opening the dialog's undo group.
			this.mDocument.UndoHistory.PushEnable(true);
			// This opens the undo group that frmTextStyle_FormClosed closes. Every style change
			// made while the dialog is open falls inside it, so one Undo reverts them all.
			this.mDocument.UndoHistory.StoreUndoGroup(true);
			// Storing the form's own Text gives the group a first entry even when the user changes
			// nothing. Cancel then undoes this group and not an earlier step of the drawing.
			this.mDocument.UndoHistory.Store(this, "Text", this.Text);
			this.mDocument.UndoHistory.PopEnable();
		}
		
		/// <summary>
		/// Returns the dialog's result. On OK, the document is updated and redrawn so that entities
		/// show the edited styles.
		/// </summary>
		public static DialogResult Show(vdDocument doc)
		{
			frmTextStyle tmpGroupsDlg;
			tmpGroupsDlg = (FenberelDialogs.getDialogRes(typeof(frmTextStyle), doc)) as frmTextStyle;
			tmpGroupsDlg.InitializeExtra(doc);
			tmpGroupsDlg.LoadDialog();
			// Blocks until the form closes. By then, frmTextStyle_FormClosed has already ended the
			// undo group and, on Cancel, undone it.
			DialogResult retRes =  FenberelDialogs.ShowDialog(tmpGroupsDlg, doc, doc.ActiveActionControl);
			if (retRes == DialogResult.OK)
			{
				doc.Update();
				doc.Redraw(false);
			}
			return retRes;
		}
		
		/// <summary>
		/// Rebuilds the style list and selects the document's active style. For example, with
		/// Standard visible, A deleted and B marked not VisibleOnForms, only Standard is listed.
		/// </summary>
		private void fillItems()
		{
			// While holdEvents is true, the handlers ignore SelectedValueChanged from Items.Clear.
			// It is released just before the final SelectedItem assignment, so that assignment
			// runs comboStyles_SelectedValueChanged. That handler loads the selected style into
			// the controls and the grid.
			this.holdEvents = true;
			this.comboStyles.Items.Clear();
			string tmpName = this.mDocument.ActiveTextStyle.Name;
			foreach (vdTextstyle item in this.mDocument.TextStyles)
			{
				if (item.VisibleOnForms && !item.Deleted)
					this.comboStyles.Items.Add(item);
			}
			// When every style is hidden or deleted, the list is never left empty. Standard is
			// shown and selected, because later code casts SelectedItem to vdTextstyle without a
			// null check.
			if (this.comboStyles.Items.Count < 1)
			{
				vdTextstyle tmpTxsty = this.mDocument.TextStyles.Standard;
				this.comboStyles.Items.Add(tmpTxsty);
				this.holdEvents = false;
				this.comboStyles.SelectedItem = this.mDocument.TextStyles.Standard;
			}
			else
			{
				this.holdEvents = false;
				this.comboStyles.SelectedItem = this.mDocument.ActiveTextStyle;
			}
			this.comboStyles.Update();
			this.comboStyles.Refresh();
		}
		
		/// <summary>
		/// Runs on every keystroke in the height box, so UpdateStyle parses each partial text in
		/// turn.
		/// </summary>
		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		/// <summary>
		/// The grid sits at x = 441, just past the 437-pixel client width, so it stays out of view
		/// until the form is widened.
		/// </summary>
		private void buttonMore_Click(object sender, EventArgs e)
		{
			if (more)
			{
				// The form grows or shrinks by the grid width plus a 20-pixel gap. For the
				// 230-wide grid, that is 250 pixels each way.
				this.Width -= this.propertyStyle.Width +20;
			}
			else
			{
				this.Width += this.propertyStyle.Width +20;
				// The grid is bound to the selected style only when the panel opens. Later
				// selections rebind it in comboStyles_SelectedValueChanged.
				this.propertyStyle.SelectedObject = this.comboStyles.SelectedItem;
			}
			more = !more;
		}

		/// <summary>
		/// Writes every control into the selected style, refreshes the grid, then redraws the
		/// preview.
		/// </summary>
		private void UpdateStyle()
		{
			if (this.mDocument == null)
				return;
			// This assumes a style is selected, which fillItems guarantees.
			vdTextstyle style = (vdTextstyle)this.comboStyles.SelectedItem;
			// holdEvents stays set while the style is written, because the catch below resets
			// textHeight.Text. Without it that reset would fire textBox1_TextChanged and run this
			// method again.
			this.holdEvents = true;
			// The combo's Text is used, not its selected item, so a font name typed into the box
			// is stored as well.
			style.FontFile = this.comboTTF.Text;
			// The big-font checkbox is usable only for an SHX main font.
			this.checkSHX.Enabled = MiviTro.Serialize.Activator.IsExtensionOf(style.FontFile, ".shx");
			// The big font is written only while "Use Big Font" is checked. Otherwise the style
			// keeps its current BigFontFile.
			if (this.checkSHX.Checked)
				style.BigFontFile = this.comboBF.Text;
			style.Bold = this.checkBold.Checked;
			style.IsItalic = this.checkItalic.Checked;
			style.IsUnderLine = this.checkUnderline.Checked;
			style.IsStrikeOut = this.checkStrikeOut.Checked;
			style.IsOverLine = this.checkOverLine.Checked;
			// Unparsable height text, such as a half-typed value, shows the parser's message. The
			// box is then restored to the style's current height, which is left unchanged.
			try
			{
				style.Height = this.mDocument.lunits.LengthFromString(this.textHeight.Text);
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
				this.textHeight.Text = this.mDocument.lunits.FormatLength(style.Height);
			}
			this.propertyStyle.Refresh();
			this.holdEvents = false;
			DrawPreview();
		}

		/// <summary>
		/// The reverse of UpdateStyle: copies the selected style into the controls and redraws the
		/// preview. No style property is written here.
		/// </summary>
		private void LoadStyle()
		{
			vdTextstyle style = (vdTextstyle)this.comboStyles.SelectedItem;
			this.holdEvents = true;
			// The box is checked only when the font is SHX and a big font is set.
			this.checkSHX.Checked = MiviTro.Serialize.Activator.IsExtensionOf(style.FontFile, ".shx") && (style.BigFontFile != "");
			if (this.checkSHX.Checked)
			{
				this.comboBF.Enabled = true;
				this.comboBF.Text = style.BigFontFile;
                this.comboBF.Enabled = true;
			}
			else { this.comboBF.Text = ""; this.comboBF.Enabled = false; }

			this.comboTTF.Text = style.FontFile;
			this.checkBold.Checked = style.Bold;
			this.checkItalic.Checked = style.IsItalic;
			this.checkUnderline.Checked = style.IsUnderLine;
			this.checkStrikeOut.Checked = style.IsStrikeOut;
			this.checkOverLine.Checked = style.IsOverLine;
			// With a document, the height is formatted in its length units, the same ones
			// UpdateStyle parses. Without one, the raw number is shown.
			if (this.mDocument != null)
			{
				this.textHeight.Text = this.mDocument.lunits.FormatLength(style.Height);
			}
			else
				this.textHeight.Text = style.Height.ToString();
			this.holdEvents = false;
			DrawPreview();
		}

		/// <summary>
		/// Unlike UpdateStyle, unchecking here clears the style's BigFontFile, and checking stores
		/// the big font currently in the combo.
		/// </summary>
		private void checkSHX_CheckedChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			vdTextstyle style = (vdTextstyle)this.comboStyles.SelectedItem;
			this.holdEvents = true;
			style.FontFile = this.comboTTF.Text;
			if (this.checkSHX.Checked)
			{
				style.BigFontFile = this.comboBF.Text;
                this.comboBF.Enabled = true;
			}
			else
			{
				style.BigFontFile = "";
				this.comboBF.Enabled = false;
			}
			this.propertyStyle.Refresh();
			this.holdEvents = false;
			DrawPreview();
		}

		private void buttonNew_Click(object sender, EventArgs e)
		{
			string styleName = frmInputText.Show("New Text Style", "Name", "", this);
			// An empty name, which is also what a cancelled input gives, leaves the styles
			// unchanged.
			if (styleName == "")
				return;
			
			// A name that matches a deleted style revives that style instead of adding a
			// duplicate. A name matching a live style is rejected.
			vdTextstyle tmpStyle = this.mDocument.TextStyles.FindName(styleName);
			if ((tmpStyle != null) && !tmpStyle.Deleted)
			{
				MessageBox.Show(GlobalizedDictionary.Dictionary["Text Style Name Must Be Unique"]);
				return;
			}
			if ((tmpStyle != null) && tmpStyle.Deleted)
			{
				tmpStyle.Deleted = false;
			}
			else
				tmpStyle = this.mDocument.TextStyles.Add(styleName);
			this.mDocument.ActiveTextStyle = tmpStyle;
			// The new style becomes active, and fillItems selects it. UpdateStyle then applies the
			// current control values to it, so a new style starts as a copy of the settings on
			// screen.
			this.fillItems();
			this.UpdateStyle();
		}

		/// <summary>
		/// Picking a style in the list also makes it the document's active style. The grid is
		/// rebound and the controls are loaded, with no value written to the style.
		/// </summary>
		private void comboStyles_SelectedValueChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.propertyStyle.SelectedObject = comboStyles.SelectedItem;
            this.mDocument.ActiveTextStyle = comboStyles.SelectedItem as vdTextstyle;
			this.LoadStyle();
		}

		private void comboStyles_SelectedIndexChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Draws the preview text in the selected style into a new bitmap the size of the picture
		/// box, using a temporary preview render.
		/// </summary>
		private void DrawPreview()
		{
			if (this.mDocument == null)
				return;
			Bitmap bmp = new Bitmap(picturePreview.Width, picturePreview.Height);
			vdRender tmpRender = vdRenderGlobalProperties.CreateFormsPreviewRender();
			tmpRender.MemoryBitmap = bmp;
			tmpRender.graphics = Graphics.FromImage((Image)bmp);
			tmpRender.UpperLeft = new Point(0, 0);
			tmpRender.Width = bmp.Width;
			tmpRender.Height = bmp.Height;

			// The style object itself is used, so the preview reflects every change UpdateStyle
			// has just written.
			vdTextstyle tmpStyle = (vdTextstyle)this.comboStyles.SelectedItem;
			// The preview text is tied to the document without being registered in it, so drawing
			// the preview does not add an entity to the drawing.
			vdText tmpText = new vdText();
			tmpText.SetUnRegisterDocument(this.mDocument);
			tmpText.setDocumentDefaults();
			tmpText.Style = tmpStyle;
			tmpText.TextString = this.textPreview.Text.Trim();
			// The insertion point does not decide where the text appears, because the view is
			// later centred on the text's bounding box.
			tmpText.InsertionPoint = new gPoint(1, 5);
			tmpText.Update();

			//Calculate the font size in order the text to fit in the preview bitmap
			tmpText.Height = 10;
			tmpText.PenColor = new vdColor(vdColor.ColorType.Foreground);
            tmpText.Update();
			// The 1.05 factor leaves about a 5% margin around the text.
			tmpRender.ViewSize = tmpRender.GetFittingViewSize(tmpText.BoundingBox) * 1.05;
			tmpRender.ViewCenter = tmpText.BoundingBox.MidPoint;
			tmpRender.Init();

			tmpRender.Palette = this.mDocument.Palette.AsSystemPalette();
			tmpRender.StartDraw(false);
			// If drawing cannot start, nothing is drawn and the picture box still receives the
			// new, blank bitmap.
			if (tmpRender.Started)
			{
				tmpRender.Clear(this.mDocument.Palette.Background);

				vdGdiPenStyle tmpPen = new vdGdiPenStyle(this.mDocument.Palette.Forground, 255);
				tmpPen.LineType = this.mDocument.LineTypes.Solid.GetgrLineType();
				tmpRender.PushPenstyle(tmpPen);
				// Modify events are frozen while the layer is forced visible and then restored.
				// Showing text on an off or frozen layer thus does not count as a change to the
				// drawing.
				this.mDocument.FreezeModifyEvents.Push(true);
				bool isOn = tmpText.Layer.On;
				bool isFrozen = tmpText.Layer.Frozen;
				tmpText.Layer.On = true;
				tmpText.Layer.Frozen = false;
				tmpText.Draw(tmpRender);
				tmpText.Layer.On = isOn;
				tmpText.Layer.Frozen = isFrozen;
				this.mDocument.FreezeModifyEvents.Pop();
				tmpRender.PopPenstyle();
				tmpRender.EndDraw();
			}
			// The render only borrowed the bitmap. Its Graphics is released here, and the bitmap
			// is handed to the picture box.
			tmpRender.graphics.Dispose();
			tmpRender.graphics = null;
			tmpRender.MemoryBitmap = null;

			this.picturePreview.Image = (Image)bmp;
		}

		/// <summary>
		/// This handler and the checkbox handlers below share one pattern: ignore changes made by
		/// code, otherwise write all controls into the style.
		/// </summary>
		private void comboTTF_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void comboBF_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void checkBold_CheckedChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void checkItalic_CheckedChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void checkUnderline_CheckedChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void checkStrikeOut_CheckedChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void checkOverLine_CheckedChanged(object sender, EventArgs e)
		{
			if (this.holdEvents)
				return;
			this.UpdateStyle();
		}

		private void propertyStyle_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			if (this.holdEvents)
				return;
			// An edit made in the grid is copied back into the dialog controls, keeping both views
			// in step.
			this.LoadStyle();
			this.propertyStyle.Refresh();
		}

		/// <summary>
		/// The preview text box has no change handler, so a changed sample text is shown only
		/// through this button or a later style change.
		/// </summary>
		private void buttonPreview_Click(object sender, EventArgs e)
		{
			DrawPreview();
		}

		private void buttonRename_Click(object sender, EventArgs e)
		{
			vdTextstyle tmpStyle = (vdTextstyle)this.comboStyles.SelectedItem;
			// The current name is offered as the default input.
			string tmpName = frmInputText.Show("New Text Style", "Name", tmpStyle.Name, this);
			// An empty name leaves the style unchanged.
			if (tmpName == "")
				return;
			try
			{
				tmpStyle.Name = tmpName;
			}
			catch (MiviTro.Professional.Exceptions.CannotRenameException ex)
			{
				MessageBox.Show(ex.Message);
			}
			// The list is refilled even after a failed rename, so the sorted combo shows the name
			// the style really holds.
			this.fillItems();
			this.UpdateStyle();
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			// The active style is switched to Standard before the delete is tried, so the document
			// is never left with a deleted style active. If the delete is refused, the earlier
			// active style is put back.
			vdTextstyle tmpACTIVE = this.mDocument.ActiveTextStyle;
			this.mDocument.ActiveTextStyle = this.mDocument.TextStyles.Standard;
			vdTextstyle tmpStyle = (vdTextstyle)this.comboStyles.SelectedItem;
			try
			{
				tmpStyle.Deleted = true;
			}
			catch (MiviTro.Professional.Exceptions.CannotDeleteException ex)
			{
                this.mDocument.ActiveTextStyle = tmpACTIVE;
				MessageBox.Show(ex.Message);
			}
			// The refill drops a style that is now deleted and selects the active style, which is
			// Standard after a successful delete.
			this.fillItems();
			this.UpdateStyle();
		}

		private void frmTextStyle_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Closing the group needs recording switched on, just as opening it did. The group
			// must be closed before Undo so that Undo reverts exactly the dialog's changes.
			this.mDocument.UndoHistory.PushEnable(true);
			this.mDocument.UndoHistory.StoreUndoGroup(false);
			this.mDocument.UndoHistory.PopEnable();
			// Only Cancel reverts. OK keeps the changes, and Show then updates and redraws the
			// document.
			if (DialogResult == DialogResult.Cancel)
				this.mDocument.UndoHistory.Undo();

		}

		#region forms components
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds and lays out the controls and connects their handlers. OK and Cancel carry a
		/// DialogResult, so clicking either closes the form with that result, which
		/// frmTextStyle_FormClosed reads. Cancel is also the form's CancelButton, so Esc reverts as
		/// well.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTextStyle));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonRename = new System.Windows.Forms.Button();
			this.buttonNew = new System.Windows.Forms.Button();
			this.comboStyles = new System.Windows.Forms.ComboBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textHeight = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBF = new System.Windows.Forms.ComboBox();
			this.checkSHX = new System.Windows.Forms.CheckBox();
			this.comboTTF = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.checkOverLine = new System.Windows.Forms.CheckBox();
			this.checkStrikeOut = new System.Windows.Forms.CheckBox();
			this.checkUnderline = new System.Windows.Forms.CheckBox();
			this.checkItalic = new System.Windows.Forms.CheckBox();
			this.checkBold = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.buttonPreview = new System.Windows.Forms.Button();
			this.textPreview = new System.Windows.Forms.TextBox();
			this.picturePreview = new System.Windows.Forms.PictureBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonMore = new System.Windows.Forms.Button();
			this.propertyStyle = new System.Windows.Forms.PropertyGrid();
			this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picturePreview)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonDelete);
			this.groupBox1.Controls.Add(this.buttonRename);
			this.groupBox1.Controls.Add(this.buttonNew);
			this.groupBox1.Controls.Add(this.comboStyles);
			this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(413, 47);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Style Name";
			// 
			// buttonDelete
			// 
			this.buttonDelete.AutoSize = true;
			this.buttonDelete.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonDelete.Location = new System.Drawing.Point(337, 15);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(70, 23);
			this.buttonDelete.TabIndex = 40;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.formToolTip.SetToolTip(this.buttonDelete, "Delete selected text style");
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonRename
			// 
			this.buttonRename.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonRename.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.buttonRename.Location = new System.Drawing.Point(256, 15);
			this.buttonRename.Name = "buttonRename";
			this.buttonRename.Size = new System.Drawing.Size(72, 23);
			this.buttonRename.TabIndex = 30;
			this.buttonRename.Text = "Rename";
			this.buttonRename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.buttonRename.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.formToolTip.SetToolTip(this.buttonRename, "Rename selected text style");
			this.buttonRename.UseVisualStyleBackColor = true;
			this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
			// 
			// buttonNew
			// 
			this.buttonNew.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonNew.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.buttonNew.Location = new System.Drawing.Point(177, 15);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(70, 23);
			this.buttonNew.TabIndex = 20;
			this.buttonNew.Text = "New";
			this.buttonNew.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.formToolTip.SetToolTip(this.buttonNew, "Create new text style");
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// comboStyles
			// 
			this.comboStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStyles.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboStyles.FormattingEnabled = true;
			this.comboStyles.Location = new System.Drawing.Point(6, 17);
			this.comboStyles.Name = "comboStyles";
			this.comboStyles.Size = new System.Drawing.Size(165, 21);
			this.comboStyles.Sorted = true;
			this.comboStyles.TabIndex = 10;
			this.formToolTip.SetToolTip(this.comboStyles, "Text styles of the Document");
			this.comboStyles.SelectedIndexChanged += new System.EventHandler(this.comboStyles_SelectedIndexChanged);
			this.comboStyles.SelectedValueChanged += new System.EventHandler(this.comboStyles_SelectedValueChanged);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 0, "");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 1, "");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 2, "");
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.textHeight);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.comboBF);
			this.groupBox2.Controls.Add(this.checkSHX);
			this.groupBox2.Controls.Add(this.comboTTF);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.groupBox2.Location = new System.Drawing.Point(12, 65);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(413, 110);
			this.groupBox2.TabIndex = 49;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Font";
			// 
			// textHeight
			// 
			this.textHeight.ForeColor = System.Drawing.SystemColors.ControlText;
			this.textHeight.Location = new System.Drawing.Point(6, 72);
			this.textHeight.Name = "textHeight";
			this.textHeight.Size = new System.Drawing.Size(115, 20);
			this.textHeight.TabIndex = 60;
			this.formToolTip.SetToolTip(this.textHeight, "Text height in drawing units");
			this.textHeight.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label2.Location = new System.Drawing.Point(6, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Height";
			this.formToolTip.SetToolTip(this.label2, "Text height in drawing units");
			// 
			// comboBF
			// 
			this.comboBF.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboBF.FormattingEnabled = true;
			this.comboBF.Location = new System.Drawing.Point(242, 32);
			this.comboBF.Name = "comboBF";
			this.comboBF.Size = new System.Drawing.Size(165, 21);
			this.comboBF.Sorted = true;
			this.comboBF.TabIndex = 80;
			this.formToolTip.SetToolTip(this.comboBF, "Active big font file");
			this.comboBF.SelectedIndexChanged += new System.EventHandler(this.comboBF_SelectedIndexChanged);
			// 
			// checkSHX
			// 
			this.checkSHX.AutoSize = true;
			this.checkSHX.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkSHX.Location = new System.Drawing.Point(244, 14);
			this.checkSHX.Name = "checkSHX";
			this.checkSHX.Size = new System.Drawing.Size(87, 17);
			this.checkSHX.TabIndex = 70;
			this.checkSHX.Text = "Use Big Font";
			this.formToolTip.SetToolTip(this.checkSHX, "Use big font files mainly for asian languages");
			this.checkSHX.UseVisualStyleBackColor = true;
			this.checkSHX.CheckedChanged += new System.EventHandler(this.checkSHX_CheckedChanged);
			// 
			// comboTTF
			// 
			this.comboTTF.ForeColor = System.Drawing.SystemColors.ControlText;
			this.comboTTF.FormattingEnabled = true;
			this.comboTTF.Location = new System.Drawing.Point(6, 32);
			this.comboTTF.Name = "comboTTF";
			this.comboTTF.Size = new System.Drawing.Size(165, 21);
			this.comboTTF.Sorted = true;
			this.comboTTF.TabIndex = 50;
			this.formToolTip.SetToolTip(this.comboTTF, "Active font of textstyle");
			this.comboTTF.SelectedIndexChanged += new System.EventHandler(this.comboTTF_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(6, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(51, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "TTF Font";
			this.formToolTip.SetToolTip(this.label1, "Active font of textstyle");
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.checkOverLine);
			this.groupBox3.Controls.Add(this.checkStrikeOut);
			this.groupBox3.Controls.Add(this.checkUnderline);
			this.groupBox3.Controls.Add(this.checkItalic);
			this.groupBox3.Controls.Add(this.checkBold);
			this.groupBox3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.groupBox3.Location = new System.Drawing.Point(12, 181);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(413, 46);
			this.groupBox3.TabIndex = 89;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Font Style";
			// 
			// checkOverLine
			// 
			this.checkOverLine.AutoSize = true;
			this.checkOverLine.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkOverLine.Location = new System.Drawing.Point(338, 19);
			this.checkOverLine.Name = "checkOverLine";
			this.checkOverLine.Size = new System.Drawing.Size(69, 17);
			this.checkOverLine.TabIndex = 130;
			this.checkOverLine.Text = "OverLine";
			this.formToolTip.SetToolTip(this.checkOverLine, "Text has a line over it");
			this.checkOverLine.UseVisualStyleBackColor = true;
			this.checkOverLine.CheckedChanged += new System.EventHandler(this.checkOverLine_CheckedChanged);
			// 
			// checkStrikeOut
			// 
			this.checkStrikeOut.AutoSize = true;
			this.checkStrikeOut.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkStrikeOut.Location = new System.Drawing.Point(244, 19);
			this.checkStrikeOut.Name = "checkStrikeOut";
			this.checkStrikeOut.Size = new System.Drawing.Size(70, 17);
			this.checkStrikeOut.TabIndex = 120;
			this.checkStrikeOut.Text = "StrikeOut";
			this.formToolTip.SetToolTip(this.checkStrikeOut, "Text is striked out");
			this.checkStrikeOut.UseVisualStyleBackColor = true;
			this.checkStrikeOut.CheckedChanged += new System.EventHandler(this.checkStrikeOut_CheckedChanged);
			// 
			// checkUnderline
			// 
			this.checkUnderline.AutoSize = true;
			this.checkUnderline.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkUnderline.Location = new System.Drawing.Point(149, 19);
			this.checkUnderline.Name = "checkUnderline";
			this.checkUnderline.Size = new System.Drawing.Size(71, 17);
			this.checkUnderline.TabIndex = 110;
			this.checkUnderline.Text = "Underline";
			this.formToolTip.SetToolTip(this.checkUnderline, "Text is underlined");
			this.checkUnderline.UseVisualStyleBackColor = true;
			this.checkUnderline.CheckedChanged += new System.EventHandler(this.checkUnderline_CheckedChanged);
			// 
			// checkItalic
			// 
			this.checkItalic.AutoSize = true;
			this.checkItalic.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkItalic.Location = new System.Drawing.Point(77, 19);
			this.checkItalic.Name = "checkItalic";
			this.checkItalic.Size = new System.Drawing.Size(48, 17);
			this.checkItalic.TabIndex = 100;
			this.checkItalic.Text = "Italic";
			this.formToolTip.SetToolTip(this.checkItalic, "Text is inclined");
			this.checkItalic.UseVisualStyleBackColor = true;
			this.checkItalic.CheckedChanged += new System.EventHandler(this.checkItalic_CheckedChanged);
			// 
			// checkBold
			// 
			this.checkBold.AutoSize = true;
			this.checkBold.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBold.Location = new System.Drawing.Point(6, 19);
			this.checkBold.Name = "checkBold";
			this.checkBold.Size = new System.Drawing.Size(47, 17);
			this.checkBold.TabIndex = 90;
			this.checkBold.Text = "Bold";
			this.formToolTip.SetToolTip(this.checkBold, "Text is bold");
			this.checkBold.UseVisualStyleBackColor = true;
			this.checkBold.CheckedChanged += new System.EventHandler(this.checkBold_CheckedChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.buttonPreview);
			this.groupBox4.Controls.Add(this.textPreview);
			this.groupBox4.Controls.Add(this.picturePreview);
			this.groupBox4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.groupBox4.Location = new System.Drawing.Point(12, 233);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(413, 171);
			this.groupBox4.TabIndex = 139;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Preview";
			// 
			// buttonPreview
			// 
			this.buttonPreview.AutoSize = true;
			this.buttonPreview.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonPreview.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonPreview.Location = new System.Drawing.Point(337, 142);
			this.buttonPreview.Name = "buttonPreview";
			this.buttonPreview.Size = new System.Drawing.Size(70, 23);
			this.buttonPreview.TabIndex = 150;
			this.buttonPreview.Text = "Preview";
			this.buttonPreview.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.formToolTip.SetToolTip(this.buttonPreview, "Update text preview");
			this.buttonPreview.UseVisualStyleBackColor = true;
			this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
			// 
			// textPreview
			// 
			this.textPreview.ForeColor = System.Drawing.SystemColors.ControlText;
			this.textPreview.Location = new System.Drawing.Point(6, 144);
			this.textPreview.Name = "textPreview";
			this.textPreview.Size = new System.Drawing.Size(325, 20);
			this.textPreview.TabIndex = 140;
			this.textPreview.Text = "AaBbCcD";
			this.formToolTip.SetToolTip(this.textPreview, "Text for preview");
			// 
			// picturePreview
			// 
			this.picturePreview.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.picturePreview.Location = new System.Drawing.Point(6, 19);
			this.picturePreview.Name = "picturePreview";
			this.picturePreview.Size = new System.Drawing.Size(401, 117);
			this.picturePreview.TabIndex = 0;
			this.picturePreview.TabStop = false;
			// 
			// buttonOK
			// 
			this.buttonOK.AutoSize = true;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonOK.Location = new System.Drawing.Point(273, 410);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(70, 25);
			this.buttonOK.TabIndex = 170;
			this.buttonOK.Text = "OK";
			this.formToolTip.SetToolTip(this.buttonOK, "Keep changes and exit dialog");
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.AutoSize = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.buttonCancel.Location = new System.Drawing.Point(349, 410);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(70, 25);
			this.buttonCancel.TabIndex = 180;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.formToolTip.SetToolTip(this.buttonCancel, "Cancel changes and exit dialog");
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonMore
			// 
			this.buttonMore.AutoSize = true;
			this.buttonMore.Location = new System.Drawing.Point(185, 410);
			this.buttonMore.Name = "buttonMore";
			this.buttonMore.Size = new System.Drawing.Size(70, 25);
			this.buttonMore.TabIndex = 160;
			this.buttonMore.Text = "More...";
			this.formToolTip.SetToolTip(this.buttonMore, "Show more properties of text style");
			this.buttonMore.UseVisualStyleBackColor = true;
			this.buttonMore.Click += new System.EventHandler(this.buttonMore_Click);
			// 
			// propertyStyle
			// 
			this.propertyStyle.Location = new System.Drawing.Point(441, 9);
			this.propertyStyle.Name = "propertyStyle";
			this.propertyStyle.Size = new System.Drawing.Size(230, 426);
			this.propertyStyle.TabIndex = 9;
			this.propertyStyle.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyStyle_PropertyValueChanged);
			// 
			// frmTextStyle
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(437, 447);
			this.Controls.Add(this.propertyStyle);
			this.Controls.Add(this.buttonMore);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmTextStyle";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text Styles";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmTextStyle_FormClosed);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picturePreview)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
