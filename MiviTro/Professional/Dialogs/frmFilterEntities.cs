/*
 * Runs a modal dialog that narrows a drawing's entities by figure type, layer, linetype, pen
 * color, block, text style, dimension style or extended property, and keeps named sets of these
 * criteria in a text file. Show drives a loop in which each pass refreshes the form with
 * LoadDialog and shows it. The Pick Selection and Pick From Entity buttons close it with Ignore or
 * Retry, so Show can let the user pick in the drawing and then reopen it; the loop ends only on OK
 * or Cancel. The working criteria live in Filters at index mCurrentFilter, and each change reloads
 * the list view and reruns ApplyFilter, which fills FilteredSelSet and the count label. Filters
 * are read from the file in InitializeExtra and written back only when Apply is pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Serialize;
using MiviTro.Professional.Resources;

namespace MiviTro.Professional.Dialogs
{
    #region frmFilterEntities class
    public partial class frmFilterEntities : Form
    {
        #region Global Variables

        /// <summary>
        /// Gets or sets the folder where the filters are stored.
        /// </summary>
        /// <value>The filters folder.</value>
        public static string FiltersFolder { get; set; }
        /// <summary>
        /// Full path of the filters file, set by InitializeExtra to FiltersFolder combined with
        /// "Filters.fnl".
        /// </summary>
        private string mFiltersFilename = "";
        /// <summary>
        /// All filters known to the dialog. Once LoadFilters has added a missing unnamed filter,
        /// that filter sits at index 0, which butAdd and butRemoveFilter treat as the editable slot
        /// that cannot be deleted.
        /// </summary>
        private vdArray<Filter> Filters = new vdArray<Filter>();

        private vdDocument mDocument;
        private System.Windows.Forms.Control mParentControl;
        /// <summary>
        /// Entities the user picked to filter. Null means the whole entity list of the active
        /// layout is used, both in FixSelectionLabel and in ApplyFilter.
        /// </summary>
        private vdSelection mselset;
        /// <summary>
        /// Entity picked through the Retry path of Show. FillCombos copies the relevant property
        /// from it into the visible editor once and then sets it back to null.
        /// </summary>
        private vdFigure mSelectedEntityForProps;

        /// <summary>
        /// Index into comboFilterTypes, whose eight entries map in order to cases 0 to 7 in
        /// FillCombos, butAdd and comboFilterTypes_SelectedIndexChanged.
        /// </summary>
        private int SelectedFilterType;
        /// <summary>
        /// This field and the Selected fields below remember each editor's choice across the
        /// hide-and-reshow passes of Show, so FillCombos can restore them.
        /// </summary>
        private int SelectedEntityType;
        private int SelectedLayer;
        private vdLineType SelectedLinetype;
        /// <summary>
        /// Starts as ByLayer so the color editor has a value before the user chooses one.
        /// </summary>
        private vdObjects.vdColor SelectedColor = new vdObjects.vdColor(vdColor.ColorType.ByLayer);
        private int SelectedBlock;
        private int SelectedTextstyle;
        private int SelectedDimStyle;

        /// <summary>
        /// Name of the working filter. It is never written to the file and cannot be deleted.
        /// </summary>
        private string mDefaultFilterName = GlobalizedDictionary.Dictionary["*UnNamed"];
        /// <summary>
        /// Index of the active filter in both Filters and comboNamedFilters, which list the same
        /// filters in the same order after LoadFilters.
        /// </summary>
        private int mCurrentFilter;

        /// <summary>
        /// The default string comparison that should be used by entity filtering
        /// </summary>
        public static StringComparison FilterStringComparison = StringComparison.InvariantCultureIgnoreCase;

        /// <summary>
        /// The filtered selection set.
        /// </summary>
        public vdSelection FilteredSelSet;

        #endregion Global Variables

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="frmFilterEntities"/> class.
        /// </summary>
        public frmFilterEntities()
		{
			// The images are set after InitializeComponent because the buttons exist only once it
			// has run.
			InitializeComponent();
            this.butEntitySelect.Image = ResourcesEx.click;
            this.butAdd.Image = ResourcesEx.add;
            this.butApply.Image = ResourcesEx.accept;
            this.butCancel.Image = ResourcesEx.cancel;
            this.butClearList.Image = ResourcesEx.erase;
            this.butClearSelection.Image = ResourcesEx.erase;
            this.butSelection.Image = ResourcesEx.select1;
        }

        /// <summary>
        /// Applies entity filters and returns a filtered selection of entities 
        /// Filter types: FigureType, EntityColor, LineType, Layer
        /// </summary>
        /// <param name="Document">The document.</param>
        /// <param name="ParentControl">The parent control.</param>
        /// <returns>vdSelection.</returns>
        public static vdSelection Show(vdDocument Document, System.Windows.Forms.Control ParentControl)
        {
            // InitializeExtra must run before the first LoadDialog, because LoadDialog reads
            // mDocument and Filters.
            frmFilterEntities frm = FenberelDialogs.getDialogRes(typeof(frmFilterEntities), Document) as frmFilterEntities;
            frm.InitializeExtra(Document, ParentControl);

            DialogResult r = DialogResult.None;
            // Each pass shows the dialog once. Ignore and Retry trigger a pick in the drawing, and
            // any result other than OK or Cancel, Abort included, leads to another pass.
            do
            {
                // Refreshing on every pass makes a selection or property picked while the dialog
                // was hidden appear in the labels, the editors and the count.
                frm.LoadDialog();
                FenberelDialogs.ShowDialog(frm, Document, ParentControl);

                r = frm.DialogResult;
                switch (r)
                {
                    case DialogResult.Ignore:
                        // Ignore comes from Pick Selection. Picked entities are appended to any
                        // earlier user selection without a duplicate check, so successive picks
                        // accumulate rather than replace.
                        vdSelection selset = Document.ActionUtility.getUserSelection(null, true);
                        if (selset != null && selset.Count > 0)
                        {
                            Document.Prompt("Select Entities:");
                            if (frm.mselset == null)
                            {
                                frm.mselset = new vdSelection("unnamed");
                            }
                            frm.mselset.AddRange(selset, vdSelection.AddItemCheck.Nochecking);
                            Document.Prompt(null);
                        }
                        break;
                    // Retry comes from Pick From Entity. The picked figure is stored here and
                    // applied to the editors by FillCombos on the next LoadDialog.
                    case DialogResult.Retry:
                        Document.Prompt("Select Entity to copy property:");
                        vdFigure fig;
                        gPoint pt;
                        MiviTro.Actions.StatusCode stat = Document.ActionUtility.getUserEntity(out fig, out pt);
                        Document.Prompt(null);
                        if (stat == MiviTro.Actions.StatusCode.Success)
                        {
                            frm.mSelectedEntityForProps = fig;
                        }
                        break;
                    case DialogResult.OK:
                        break;
                    case DialogResult.Cancel:
                        break;
                    case DialogResult.Abort:
                        break;
                }
            } while (r != DialogResult.OK && r != DialogResult.Cancel);

            // Returning null on Cancel lets callers tell a cancelled dialog from an empty result.
            if (r == DialogResult.Cancel)
                return null;

            // The result is a new selection registered with the document and filled from
            // FilteredSelSet, which the last ApplyFilter left current.
            vdSelection result = new vdSelection();
            result.SetUnRegisterDocument(Document);
            result.AddRange(frm.FilteredSelSet, vdSelection.AddItemCheck.Nochecking);

            return result;
        }

        private void InitializeExtra(vdDocument Document, System.Windows.Forms.Control ParentControl)
        {
            mDocument = Document;
            mParentControl = ParentControl;

            // The linetype editor starts at this document's ByLayer linetype.
            SelectedLinetype = mDocument.LineTypes.ByLayer;

            // An unset folder defaults to the user application data path. The path is stored back
            // into the static property so SaveFiltersToFile creates and writes into the same
            // folder.
            if (FiltersFolder == null || FiltersFolder == "")
            {
                FiltersFolder = Application.UserAppDataPath;
                mFiltersFilename = System.IO.Path.Combine(Application.UserAppDataPath, "Filters.fnl");
            }
            else
            {
                mFiltersFilename = System.IO.Path.Combine(FiltersFolder, "Filters.fnl");
            }

            // Saved filters are appended to Filters first. LoadFilters then makes sure the unnamed
            // working filter is present.
            LoadFiltersFromFile();
            LoadFilters();
        }

        private void LoadFilters()
        {
            comboNamedFilters.Items.Clear();

            // Example: with no file, Filters is empty, so the unnamed filter is added and the list
            // is [unnamed]. With a file holding "Walls" and "Doors", the list is not empty, so the
            // check below inserts the unnamed filter at the front, giving [unnamed, Walls, Doors].
            Filter f = FindNameInFilters(Filters, mDefaultFilterName);
            if (f == null)
            {
                if (Filters.Count == 0)
                    Filters.AddItem(new Filter(mDefaultFilterName));
            }

            //Always insert UnNamed at the begginning of the list
            if (FindNameInFilters(Filters, mDefaultFilterName) == null)
            {
                Filters.InsertAt(0, new Filter(mDefaultFilterName));
            }

            foreach (Filter filter in Filters)
            {
                comboNamedFilters.Items.Add(filter.Name);
            }

            // Setting the index raises comboNamedFilters_SelectedIndexChanged whenever it changes,
            // which reloads the list view and reruns ApplyFilter.
            comboNamedFilters.SelectedIndex = mCurrentFilter;
        }

        private void LoadDialog()
        {
            // The label is set first and the list next. FillFilterList itself runs LoadFilterList
            // and ApplyFilter.
            FixSelectionLabel();
            FillFilterList();
            FillCombos();
            // Recomputes FilteredSelSet from the current filter and the current selection source,
            // so Show copies an up-to-date result even if no handler ran during this pass.
            ApplyFilter();
        }

        private void FixSelectionLabel()
        {
            if (mselset == null)
            {
                // Without a user selection, the label shows the active layout's name and entity
                // count, and Clear is disabled because there is nothing to clear.
                labSelection.Text = mDocument.ActiveLayOut.Name + " (" + mDocument.ActiveLayOut.Entities.Count.ToString() + " " + GlobalizedDictionary.Dictionary["Entities"] + ")";
                butClearSelection.Enabled = false;
            }
            else
            {
                labSelection.Text = GlobalizedDictionary.Dictionary["User Selection"] + " (" + mselset.Count.ToString() + " " + GlobalizedDictionary.Dictionary["Entities"] + ")";
                butClearSelection.Enabled = true;
            }
        }

        private void FillFilterList()
        {
            lstFilter.Columns.Clear();
            // Each column gets half the list width, for example 243 pixels for the 486-pixel list,
            // and an image index of -1, meaning no image.
            lstFilter.Columns.Add("Filter Type", GlobalizedDictionary.Dictionary["Filter Type"], (int)(lstFilter.Size.Width / 2.0), HorizontalAlignment.Left, -1);
            lstFilter.Columns.Add("Value", GlobalizedDictionary.Dictionary["Value"], (int)(lstFilter.Size.Width / 2.0), HorizontalAlignment.Left, -1);
            LoadFilterList();
        }

        private void FillCombos()
        {
            //fill types combo
            comboFilterTypes.Items.Clear();
            // The order of these entries defines filter types 0 to 7. Their translated text
            // becomes each option's Type, which ApplyFilter matches through IsFilterType.
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["Figure Type"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["Layer Name"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["Linetype"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["PenColor"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["Block Name"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["TextStyle"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["DimStyle"]);
            comboFilterTypes.Items.Add(GlobalizedDictionary.Dictionary["xProperty"]);
            // Setting the index raises comboFilterTypes_SelectedIndexChanged when it changes,
            // which shows the editor for that filter type.
            comboFilterTypes.SelectedIndex = SelectedFilterType;

            //fill entities combo
            if (comboEntityTypes.Items.Count < Enum.GetNames(typeof(EntityTypesEnum)).Length)
            {
                // The entity type list is rebuilt only while it holds fewer items than
                // EntityTypesEnum has names. Later passes therefore keep the same items, and
                // SelectedEntityType stays a valid index.
                comboEntityTypes.Items.Clear();
                foreach (string name in Enum.GetNames(typeof(EntityTypesEnum)))
                {
                    comboEntityTypes.Items.Add(name);
                }
            }
            comboEntityTypes.SelectedIndex = SelectedEntityType;

            //fill layers combo
            if (mDocument != null && mDocument.Layers != null && mDocument.Layers.Count > 0)
            {
                // Layers follow the same rule: the combo is rebuilt only when the document has
                // more layers than it lists, and the remembered index is then reapplied.
                if (comboLayerNames.Items.Count < mDocument.Layers.Count)
                {
                    comboLayerNames.Items.Clear();
                    foreach (vdLayer layer in mDocument.Layers)
                    {
                        comboLayerNames.Items.Add(layer.Name);
                    }
                }
                comboLayerNames.SelectedIndex = SelectedLayer;
            }

            //fill linetypes combo
            vdLinetypeCombo1.LinetypesDocument = mDocument;
            // Restores the linetype remembered in SelectedLinetype, which is the ByLayer linetype
            // on the first pass.
            if (SelectedLinetype != null)
                vdLinetypeCombo1.UserLinetype = SelectedLinetype;

            //fill colors combo
            vdColorCombo1.ColorDocument = mDocument;
            if (SelectedColor != null)
                vdColorCombo1.UserColor = SelectedColor;

            //fill blocks combo
            if (mDocument != null && mDocument.Blocks != null && mDocument.Blocks.Count > 0)
            {
                if (comboBlocks.Items.Count < mDocument.Blocks.Count)
                {
                    comboBlocks.Items.Clear();
                    foreach (vdBlock block in mDocument.Blocks)
                    {
                        comboBlocks.Items.Add(block.Name);
                    }
                }
                comboBlocks.SelectedIndex = SelectedBlock;
            }

            //fill textstyles combo
            if (mDocument != null && mDocument.TextStyles != null && mDocument.TextStyles.Count > 0)
            {
                if (comboTextStyles.Items.Count < mDocument.TextStyles.Count)
                {
                    comboTextStyles.Items.Clear();
                    foreach (vdTextstyle ts in mDocument.TextStyles)
                    {
                        comboTextStyles.Items.Add(ts.Name);
                    }
                }
                comboTextStyles.SelectedIndex = SelectedTextstyle;
            }

            //fill dimstyles combo
            if (mDocument != null && mDocument.DimStyles != null && mDocument.DimStyles.Count > 0)
            {
                if (comboDimStyles.Items.Count < mDocument.DimStyles.Count)
                {
                    comboDimStyles.Items.Clear();
                    foreach (vdDimstyle ds in mDocument.DimStyles)
                    {
                        comboDimStyles.Items.Add(ds.Name);
                    }
                }
                comboDimStyles.SelectedIndex = SelectedDimStyle;
            }

            /*SET FIELDS USING ANOTHER ENTITY(IF PROVIDED)*/
            if (mSelectedEntityForProps != null)
            {
                // Only the editor for the current filter type takes the picked entity's value. For
                // example, with type 1 and an entity on layer "WALL", comboLayerNames selects the
                // first item that begins with "WALL", ignoring case, as FindString matches.
                switch (SelectedFilterType)
                {
                    case 0:
                        int ind = comboEntityTypes.FindString(mSelectedEntityForProps._TypeName);
                        if (ind != -1)
                        {
                            comboEntityTypes.SelectedIndex = ind;
                        }
                        else
                        {
                            // A type name missing from the list falls back to the CustomType
                            // entry, and the entity's type name is placed in textCustomType.
                            ind = comboEntityTypes.FindString(EntityTypesEnum.CustomType.ToString());
                            if (ind != -1)
                            {
                                comboEntityTypes.SelectedIndex = ind;
                                textCustomType.Text = mSelectedEntityForProps._TypeName;
                            }
                        }
                        break;
                    case 1:
                        if (mSelectedEntityForProps.Layer != null)
                        {
                            int index = comboLayerNames.FindString(mSelectedEntityForProps.Layer.Name);
                            if (index != -1)
                            {
                                comboLayerNames.SelectedIndex = index;
                            }
                        }
                        break;
                    case 2:
                        vdLinetypeCombo1.UserLinetype = mSelectedEntityForProps.LineType.Clone(mDocument) as vdLineType;
                        break;
                    case 3:
                        vdColorCombo1.UserColor = mSelectedEntityForProps.PenColor.Clone() as vdColor;
                        break;
                    case 4:
                        // Block names come only from inserts. Other entity kinds leave the block
                        // editor unchanged.
                        if (mSelectedEntityForProps is vdInsert)
                        {
                            if (((vdInsert)mSelectedEntityForProps).Block != null)
                            {
                                int index = comboBlocks.FindString(((vdInsert)mSelectedEntityForProps).Block.Name);
                                if (index != -1)
                                {
                                    comboBlocks.SelectedIndex = index;
                                }
                            }
                        }
                        break;
                    case 5:
                        // Single-line and multi-line text both carry a text style. Any other
                        // entity kind leaves the selection as it is.
                        if (mSelectedEntityForProps is vdText || mSelectedEntityForProps is vdMText)
                        {
                            vdTextstyle style = null;
                            if (mSelectedEntityForProps is vdText)
                            {
                                style = ((vdText)mSelectedEntityForProps).Style;
                            }
                            if (mSelectedEntityForProps is vdMText)
                            {
                                style = ((vdMText)mSelectedEntityForProps).Style;
                            }
                            if (style != null)
                            {
                                int index = comboTextStyles.FindString(style.Name);
                                if (index != -1)
                                {
                                    comboTextStyles.SelectedIndex = index;
                                }
                            }
                        }
                        break;
                    case 6:
                        if (mSelectedEntityForProps is vdDimension)
                        {
                            vdDimstyle style = ((vdDimension)mSelectedEntityForProps).Style;
                            if (style != null)
                            {
                                int index = comboDimStyles.FindString(style.Name);
                                if (index != -1)
                                {
                                    comboDimStyles.SelectedIndex = index;
                                }
                            }
                        }
                        break;
                    // The xProperty editor is free text, so a picked entity fills nothing in it.
                    case 7:
                        break;
                }
                // Clearing the field means the picked values are applied once, and later passes
                // keep the user's own edits.
                mSelectedEntityForProps = null;
            }
        }

        private void LoadFilterList()
        {
            lstFilter.Items.Clear();
            // Rows are added in the same order as FilterOptions, so a row index equals an option
            // index, which butRemoveItem_Click relies on.
            foreach (FilterTypeOption filter in Filters[mCurrentFilter].FilterOptions)
            {
                ListViewItem item = new ListViewItem(new string[] { filter.Type, filter.Value }, -1);
                lstFilter.Items.Add(item);
            }
            // Refreshes the Remove Item state and the filtered count after any change to the list.
            CheckSelectedFilter();
            ApplyFilter();
        }

        private void butApply_Click(object sender, EventArgs e)
        {
            // Filters reach the file only here; Cancel writes nothing.
            SaveFiltersToFile();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void butClearSelection_Click(object sender, EventArgs e)
        {
            // Dropping the user selection makes ApplyFilter work on the whole active layout again.
            mselset = null;
            FixSelectionLabel();
            ApplyFilter();
        }

        private void butSelection_Click(object sender, EventArgs e)
        {
            // Ignore tells Show to prompt for a selection and then reopen the dialog.
            DialogResult = DialogResult.Ignore;
            Close();

            FixSelectionLabel();
        }

        private void butAdd_Click(object sender, EventArgs e)
        {
            FilterTypeOption item = null;

            // Each option stores the text of the filter-type combo as its Type; ApplyFilter
            // matches that text against fixed names and their dictionary translations.
            switch (SelectedFilterType)
            {
                // For example, choosing CustomType with "MyShape" typed stores "MyShape" as the
                // value. Any other choice stores the selected type name.
                case 0:
                    if (comboEntityTypes.SelectedItem.ToString().CompareTo(EntityTypesEnum.CustomType.ToString()) == 0)
                    {
                        item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), textCustomType.Text);
                    }
                    else
                    {
                        item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), comboEntityTypes.SelectedItem.ToString());
                    }
                    break;
                case 1:
                    item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), comboLayerNames.SelectedItem.ToString());
                    break;
                case 2:
                    item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), vdLinetypeCombo1.UserLinetype.Name);
                    break;
                case 3:
                    item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), vdColorCombo1.UserColor.ToString());
                    break;
                case 4:
                    item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), comboBlocks.SelectedItem.ToString());
                    break;
                case 5:
                    item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), comboTextStyles.SelectedItem.ToString());
                    break;
                case 6:
                    item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), comboDimStyles.SelectedItem.ToString());
                    break;
                case 7:
                    // An empty property name adds nothing. With name "Material" and value "Steel",
                    // the stored value is "Material = Steel", which ApplyFilter later splits at "
                    // = ".
                    if (textxPropsName.Text == "")
                    {
                        return;
                    }
                    if (textxPropValue.Text != "")
                    {
                        item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), textxPropsName.Text + " = " + textxPropValue.Text);
                    }
                    else
                    {
                        item = new FilterTypeOption(comboFilterTypes.SelectedItem.ToString(), textxPropsName.Text);
                    }
                    break;
            }
            //Can't modify the defualt filter, so copy it into unnamed and make it selected
            if (mCurrentFilter != 0)
            {
                // Example: adding while named filter 2 is current copies its options into slot 0
                // and continues there. A saved filter is therefore changed through Add only by a
                // later Save As.
                Filters[0].FilterOptions.RemoveAll();
                Filters[0].FilterOptions.AddRange(Filters[mCurrentFilter].FilterOptions);
                mCurrentFilter = 0;
            }
            if (item != null)
            {
                // An option with the same Type and Value as an existing one is not added twice.
                if (!FindOptionInFilters(item))
                    Filters[mCurrentFilter].FilterOptions.AddItem(item);
            }

            // Moves the combo to slot 0 so it matches mCurrentFilter. LoadFilterList then shows
            // and applies the options.
            comboNamedFilters.SelectedIndex = 0;
            LoadFilterList();
        }

        private void butEntitySelect_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Retry;
            Close();
        }

        private void butSaveFilter_Click(object sender, EventArgs e)
        {
            string name = textNamedFilter.Text;

            // A name is required. Nothing changes when it is missing.
            if (name == null || name == "")
            {
                MessageBox.Show(GlobalizedDictionary.Dictionary["Filter name cannot be empty."], GlobalizedDictionary.Dictionary["Error"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Filter filter = FindNameInFilters(Filters, name);

            if (filter != null)
            {
                DialogResult result = MessageBox.Show(GlobalizedDictionary.Dictionary["Name already exists , override?."], GlobalizedDictionary.Dictionary["Error"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                {
                    return;
                }
                // Saving under the current filter's own name changes nothing. Saving under another
                // existing name replaces that filter's options with the current ones and makes it
                // current through the combo handler.
                if (Filters[mCurrentFilter].Name.CompareTo(name) != 0)
                {
                    filter.FilterOptions.RemoveAll();
                    filter.FilterOptions.AddRange(Filters[mCurrentFilter].FilterOptions);
                    comboNamedFilters.SelectedItem = name;
                }
            }
            else
            {
                // A new name is appended with the current options and becomes the current filter.
                Filter newFilter = new Filter(name);
                newFilter.FilterOptions.AddRange(Filters[mCurrentFilter].FilterOptions);
                Filters.AddItem(newFilter);
                mCurrentFilter = Filters.Count - 1;
            }
            // Rebuilds the combo items and reselects mCurrentFilter.
            LoadFilters();
        }

        private void butRemoveFilter_Click(object sender, EventArgs e)
        {
            // The working filter cannot be deleted, whether it is identified by slot 0 or by its
            // name.
            if (mCurrentFilter == 0 || comboNamedFilters.SelectedItem.ToString().CompareTo(mDefaultFilterName) == 0)
            {
                return;
            }
            Filters.RemoveAt(mCurrentFilter);
            // Example: deleting index 3 of [unnamed, A, B, C] removes C and makes B, at index 2,
            // current.
            mCurrentFilter--;
            comboNamedFilters.SelectedIndex = mCurrentFilter;
            LoadFilters();
        }

        private void comboFilterTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedFilterType = comboFilterTypes.SelectedIndex;

            // Every editor is hidden first, so the switch below leaves at most one editor set
            // visible.
            comboEntityTypes.Visible = false;
            comboLayerNames.Visible = false;
            vdLinetypeCombo1.Visible = false;
            vdColorCombo1.Visible = false;
            comboBlocks.Visible = false;
            comboTextStyles.Visible = false;
            comboDimStyles.Visible = false;
            textxPropsName.Visible = false;
            labxPropValue.Visible = false;
            textxPropValue.Visible = false;


            // labType shows the dictionary entry for the combo text. Case 7 replaces it with a
            // property-name caption.
            labType.Text = GlobalizedDictionary.Dictionary[comboFilterTypes.SelectedItem.ToString()] + ":";
            switch (SelectedFilterType)
            {
                case 0:
                    comboEntityTypes.Visible = true;
                    break;
                case 1:
                    comboLayerNames.Visible = true;
                    break;
                case 2:
                    vdLinetypeCombo1.Visible = true;
                    break;
                case 3:
                    vdColorCombo1.Visible = true;
                    break;
                case 4:
                    comboBlocks.Visible = true;
                    break;
                case 5:
                    comboTextStyles.Visible = true;
                    break;
                case 6:
                    comboDimStyles.Visible = true;
                    break;
                case 7:
                    labType.Text = GlobalizedDictionary.Dictionary["xProperty's Name"] + ":";
                    textxPropsName.Visible = true;
                    labxPropValue.Visible = true;
                    textxPropValue.Visible = true;
                    break;
            }
        }

        private void CheckSelectedFilter()
        {
            // Remove Item is enabled only while a row is selected, so butRemoveItem_Click can read
            // SelectedIndices[0].
            if (lstFilter.SelectedItems.Count == 0)
            {
                butRemoveItem.Enabled = false;
            }
            else
                butRemoveItem.Enabled = true;
        }

        private void butRemoveItem_Click(object sender, EventArgs e)
        {
            // Removes the option whose index equals the selected row. The change applies to the
            // current filter in place, even a named one.
            int index = lstFilter.SelectedIndices[0];
            if (index >= 0 && index < Filters.Count + 1)
            {
                Filters[mCurrentFilter].FilterOptions.RemoveAt(index);
            }
            LoadFilterList();
        }

        private void butClearList_Click(object sender, EventArgs e)
        {
            // Unlike butAdd, this clears the current filter in place, even a named one, and the
            // change reaches the file when Apply is pressed.
            Filters[mCurrentFilter].FilterOptions.RemoveAll();
            LoadFilterList();
        }

        private void lstFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckSelectedFilter();
        }

        private void comboEntityTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is remembered so FillCombos can restore it. Choosing CustomType shows the
            // text box for a typed type name.
            SelectedEntityType = comboEntityTypes.SelectedIndex;

            if (comboEntityTypes.SelectedItem.ToString().CompareTo(EntityTypesEnum.CustomType.ToString()) == 0)
            {
                labCustomType.Visible = true;
                textCustomType.Visible = true;
            }
            else
            {
                labCustomType.Visible = false;
                textCustomType.Visible = false;
            }
        }

        private void comboLayerNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler and the block, text style and dimension style handlers below only store
            // the new index, for FillCombos to restore on the next pass.
            SelectedLayer = comboLayerNames.SelectedIndex;
        }

        private void vdLinetypeCombo1_LinetypeSelected(object sender)
        {
            // Keeps the chosen linetype in SelectedLinetype, which FillCombos writes back into the
            // editor.
            SelectedLinetype = vdLinetypeCombo1.UserLinetype;
        }

        private void vdColorCombo1_ColorSelected(object sender)
        {
            // Keeps the chosen color in SelectedColor, which FillCombos writes back into the
            // editor.
            SelectedColor = vdColorCombo1.UserColor;
        }

        private void comboBlocks_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedBlock = comboBlocks.SelectedIndex;
        }

        private void comboTextStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedTextstyle = comboTextStyles.SelectedIndex;
        }

        private void comboDimStyles_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedDimStyle = comboDimStyles.SelectedIndex;
        }

        private void comboNamedFilters_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any change of the named-filter combo, whether by the user or by code, makes that
            // filter current and reapplies it.
            mCurrentFilter = comboNamedFilters.SelectedIndex;
            LoadFilterList();
        }

        private Filter FindNameInFilters(vdArray<Filter> filters, string name)
        {
            foreach (Filter filter in filters)
            {
                // CompareTo is culture-sensitive and case-sensitive, so names that differ only in
                // case count as different. The first match is returned.
                if (filter.Name.CompareTo(name) == 0)
                {
                    return filter;
                }
            }
            return null;
        }

        private bool FindOptionInFilters(FilterTypeOption filter)
        {
            // Only the current filter is searched, and an option counts as present only when both
            // its Type and its Value match.
            foreach (FilterTypeOption option in Filters[mCurrentFilter].FilterOptions)
            {
                if (option.Type.CompareTo(filter.Type) == 0 && option.Value.CompareTo(filter.Value) == 0)
                    return true;
            }
            return false;
        }

        #endregion Constructor



        #region Apply Filter

        private void ApplyFilter()
        {
            bool XpropEqual = false;

            // Each option adds its value to the matching list of the filter object. For a "Name =
            // Value" xProperty only the name goes in, and the value test is done later in this
            // method.
            vdFilterObject filter = new vdFilterObject();
            foreach (FilterTypeOption item in Filters[mCurrentFilter].FilterOptions)
            {
                if (IsFilterType(item.Type, "Figure Type"))
                {
                    filter.Types.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "Layer Name"))
                {
                    filter.Layers.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "Linetype"))
                {
                    filter.PenStyles.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "PenColor"))
                {
                    filter.PenColors.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "Block Name"))
                {
                    filter.Blocks.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "TextStyle"))
                {
                    filter.TextStyles.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "DimStyle"))
                {
                    filter.DimStyles.AddItem(item.Value);
                }
                else if (IsFilterType(item.Type, "xProperty"))
                {
                    if (item.Value.Contains(" = "))
                    {
                        // Example: for "Material = Steel" the index is 8, so pName is "Material".
                        // Requiring an index of at least 1 rejects a value that starts with " = "
                        // and so has an empty name.
                        int index = item.Value.IndexOf(" = ", 0, item.Value.Length, FilterStringComparison);
                        if (index >= 1)
                        {
                            string pName = item.Value.Substring(0, index);
                            filter.XProperties.AddItem(pName);
                            XpropEqual = true;
                        }
                    }
                    else
                    {
                        filter.XProperties.AddItem(item.Value);
                    }
                }
            }

            // Filtering works on a new selection filled from the source, which is the user
            // selection if there is one and otherwise the active layout's entities.
            vdSelection selset = new vdSelection();
            FilteredSelSet = new vdSelection();
            if (mselset != null)
            {
                selset.AddRange(mselset, vdSelection.AddItemCheck.Nochecking);
            }
            else
            {
                selset.AddRange(mDocument.ActiveLayOut.Entities, vdSelection.AddItemCheck.Nochecking);
            }

            selset.ApplyFilter(filter);

            // When there are no name-value pairs, everything that passed the filter object is the
            // result.
            if (!XpropEqual)
            {
                FilteredSelSet.AddRange(selset, vdSelection.AddItemCheck.Nochecking);
            }
            else
            {
                // When at least one name-value pair exists, only figures that passed the filter
                // object and whose property value equals a pair's value under
                // FilterStringComparison are kept. Options without a value add nothing in this
                // branch.
                foreach (FilterTypeOption item in Filters[mCurrentFilter].FilterOptions)
                {
                    if (!IsFilterType(item.Type, "xProperty"))
                        continue;
                    if (!item.Value.Contains(" = "))
                        continue;
                    int index = item.Value.IndexOf(" = ", 0, item.Value.Length, FilterStringComparison);
                    if (index < 1)
                        continue;
                    string pName = item.Value.Substring(0, index);
                    // For "Material = Steel", the index is 8, so the value starts at 11 with
                    // length 16 - 8 - 3 = 5, giving "Steel".
                    string pValue = item.Value.Substring(index + 3, item.Value.Length - index - 3);
                    if (pValue == "")
                        continue;
                    foreach (vdFigure fig in selset)
                    {
                        vdXProperty xp = fig.XProperties.FindName(pName);
                        if (xp != null)
                        {
                            if (xp.PropValue != null)
                            {
                                if (xp.PropValue.ToString().Equals(pValue, FilterStringComparison))
                                {
                                    FilteredSelSet.AddItem(fig);
                                }
                            }
                        }
                    }
                }
            }

            // The count label is refreshed on every run.
            labFilteredEntities.Text = FilteredSelSet.Count.ToString() + " Filtered Entities";
        }

        private static bool IsFilterType(string type, string name)
        {
            // A Type matches either the English key or its dictionary translation, so options
            // stored in either form are recognised.
            return type.CompareTo(name) == 0 || type.CompareTo(GlobalizedDictionary.Dictionary[name]) == 0;
        }

        #endregion Apply Filter



        #region Load and save filters

        void LoadFiltersFromFile()
        {
            // A missing file simply means there are no saved filters.
            if (!File.Exists(mFiltersFilename))
                return;
            try
            {
                // The file is a sequence of records: an "FN" line followed by the filter name,
                // then, for each option, an "FO" line, the type line and the value line. For
                // example, FN, Walls, FO, Layer Name, WALL is one filter with one option.
                StreamReader sr = new StreamReader(File.Open(mFiltersFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                string _line, _name, _type, _value;
                Filter currFilter = null;
                while (!sr.EndOfStream)
                {
                    // Lines are trimmed, so leading and trailing spaces in names and values are
                    // lost on reload. Lines other than the FN and FO markers are skipped.
                    _line = sr.ReadLine().Trim();
                    if (_line.CompareTo("FN") == 0)
                    {
                        _name = sr.ReadLine().Trim();
                        // A filter is added only when the next FN or the end of the file is
                        // reached, so its FO records must follow its own FN.
                        if (currFilter != null)
                        {
                            Filters.AddItem(currFilter);
                        }
                        currFilter = new Filter(_name);
                    }
                    else if (_line.CompareTo("FO") == 0)
                    {
                        _type = sr.ReadLine().Trim();
                        _value = sr.ReadLine().Trim();
                        FilterTypeOption fo = new FilterTypeOption(_type, _value);
                        // An FO before any FN has no filter to attach to. The exception that
                        // raises, like one from a record cut short at the end of the file, is
                        // caught below and reported through the document, and filters completed
                        // before that point stay added.
                        currFilter.FilterOptions.AddItem(fo);
                    }
                }
                if (currFilter != null)
                {
                    Filters.AddItem(currFilter);
                }
            }
            catch (Exception e)
            {
                this.mDocument.RaiseGenericError("Filter Save", e.Message);
            }
        }

        void SaveFiltersToFile()
        {
            // The folder is created on demand. If that fails, the error is reported and nothing is
            // written.
            if (!Directory.Exists(FiltersFolder))
            {
                try
                {
                    Directory.CreateDirectory(FiltersFolder);
                }
                catch (Exception e)
                {
                    this.mDocument.RaiseGenericError("Filter Save", e.Message);
                    return;
                }
            }
            try
            {
                // FileMode.Create truncates an existing file, so the file is rewritten from
                // Filters each time.
                using (FileStream fs = new FileStream(mFiltersFilename, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        foreach (Filter filter in Filters)
                        {
                            // The working filter is skipped by name, which is why LoadFilters has
                            // to add it back after loading.
                            if (filter.Name.CompareTo(mDefaultFilterName) == 0)
                                continue;
                            sw.WriteLine("FN");
                            sw.WriteLine(filter.Name);
                            foreach (FilterTypeOption fo in filter.FilterOptions)
                            {
                                sw.WriteLine("FO");
                                sw.WriteLine(fo.Type);
                                sw.WriteLine(fo.Value);
                            }
                        }
                    }
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                this.mDocument.RaiseGenericError("Filter Save", e.Message);
            }
        }

        #endregion Load and save filters
    }
    #endregion frmFilterEntities class
}
