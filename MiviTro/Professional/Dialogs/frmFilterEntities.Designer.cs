using MiviTro.Generics;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using System.Windows.Forms;
using MiviTro.Serialize;
using MiviTro.Professional.Resources;

namespace MiviTro.Professional.Dialogs
{
    #region frmFilterEntities Class

    partial class frmFilterEntities
    {
        #region Components Variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected Label label1;
        protected Label labSelection;
        protected ListView lstFilter;
        protected GroupBox groupFilter;
        protected ComboBox comboFilterTypes;
        protected Label label2;
        protected Button butAdd;
        protected Label labType;
        protected ComboBox comboEntityTypes;
        protected Button butClearList;
        protected Button butRemoveItem;
        protected ComboBox comboLayerNames;
        protected Button butApply;
        protected Button butCancel;
        protected Label labFilteredEntities;
        protected Button butClearSelection;
        protected Button butSelection;
        protected Button butEntitySelect;
        protected vdColorComboBox.vdColorCombo vdColorCombo1;
        protected vdLinetypeComboBox.vdLinetypeCombo vdLinetypeCombo1;
        protected ComboBox comboBlocks;
        protected ComboBox comboTextStyles;
        protected ComboBox comboDimStyles;
        protected TextBox textCustomType;
        protected Label labCustomType;
        protected GroupBox groupNamedFilters;
        protected Label labCurrent;
        protected ComboBox comboNamedFilters;
        protected TextBox textNamedFilter;
        protected Button butSaveFilter;
        protected Button butRemoveFilter;
        protected TextBox textxPropsName;
        protected Label labxPropValue;
        protected TextBox textxPropValue;
        #endregion

        #region Dispose Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFilterEntities));
            this.label1 = new System.Windows.Forms.Label();
            this.labSelection = new System.Windows.Forms.Label();
            this.lstFilter = new System.Windows.Forms.ListView();
            this.groupFilter = new System.Windows.Forms.GroupBox();
            this.labxPropValue = new System.Windows.Forms.Label();
            this.textxPropsName = new System.Windows.Forms.TextBox();
            this.textCustomType = new System.Windows.Forms.TextBox();
            this.labCustomType = new System.Windows.Forms.Label();
            this.comboDimStyles = new System.Windows.Forms.ComboBox();
            this.comboTextStyles = new System.Windows.Forms.ComboBox();
            this.comboBlocks = new System.Windows.Forms.ComboBox();
            this.vdColorCombo1 = new vdColorComboBox.vdColorCombo();
            this.vdLinetypeCombo1 = new vdLinetypeComboBox.vdLinetypeCombo();
            this.butEntitySelect = new System.Windows.Forms.Button();
            this.comboLayerNames = new System.Windows.Forms.ComboBox();
            this.comboEntityTypes = new System.Windows.Forms.ComboBox();
            this.labType = new System.Windows.Forms.Label();
            this.comboFilterTypes = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.butAdd = new System.Windows.Forms.Button();
            this.labFilteredEntities = new System.Windows.Forms.Label();
            this.butApply = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.butRemoveItem = new System.Windows.Forms.Button();
            this.butClearList = new System.Windows.Forms.Button();
            this.butClearSelection = new System.Windows.Forms.Button();
            this.butSelection = new System.Windows.Forms.Button();
            this.groupNamedFilters = new System.Windows.Forms.GroupBox();
            this.butRemoveFilter = new System.Windows.Forms.Button();
            this.textNamedFilter = new System.Windows.Forms.TextBox();
            this.butSaveFilter = new System.Windows.Forms.Button();
            this.comboNamedFilters = new System.Windows.Forms.ComboBox();
            this.labCurrent = new System.Windows.Forms.Label();
            this.textxPropValue = new System.Windows.Forms.TextBox();
            this.groupFilter.SuspendLayout();
            this.groupNamedFilters.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Filter In : ";
            // 
            // labSelection
            // 
            this.labSelection.AutoSize = true;
            this.labSelection.Location = new System.Drawing.Point(68, 9);
            this.labSelection.Name = "labSelection";
            this.labSelection.Size = new System.Drawing.Size(35, 13);
            this.labSelection.TabIndex = 1;
            this.labSelection.Text = "label2";
            // 
            // lstFilter
            // 
            this.lstFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFilter.FullRowSelect = true;
            this.lstFilter.GridLines = true;
            this.lstFilter.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstFilter.HideSelection = false;
            this.lstFilter.Location = new System.Drawing.Point(12, 38);
            this.lstFilter.MultiSelect = false;
            this.lstFilter.Name = "lstFilter";
            this.lstFilter.Size = new System.Drawing.Size(486, 171);
            this.lstFilter.TabIndex = 4;
            this.lstFilter.UseCompatibleStateImageBehavior = false;
            this.lstFilter.View = System.Windows.Forms.View.Details;
            this.lstFilter.SelectedIndexChanged += new System.EventHandler(this.lstFilter_SelectedIndexChanged);
            // 
            // groupFilter
            // 
            this.groupFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupFilter.Controls.Add(this.textxPropValue);
            this.groupFilter.Controls.Add(this.labxPropValue);
            this.groupFilter.Controls.Add(this.textxPropsName);
            this.groupFilter.Controls.Add(this.textCustomType);
            this.groupFilter.Controls.Add(this.labCustomType);
            this.groupFilter.Controls.Add(this.comboDimStyles);
            this.groupFilter.Controls.Add(this.comboTextStyles);
            this.groupFilter.Controls.Add(this.comboBlocks);
            this.groupFilter.Controls.Add(this.vdColorCombo1);
            this.groupFilter.Controls.Add(this.vdLinetypeCombo1);
            this.groupFilter.Controls.Add(this.butEntitySelect);
            this.groupFilter.Controls.Add(this.comboLayerNames);
            this.groupFilter.Controls.Add(this.comboEntityTypes);
            this.groupFilter.Controls.Add(this.labType);
            this.groupFilter.Controls.Add(this.comboFilterTypes);
            this.groupFilter.Controls.Add(this.label2);
            this.groupFilter.Controls.Add(this.butAdd);
            this.groupFilter.Location = new System.Drawing.Point(12, 215);
            this.groupFilter.Name = "groupFilter";
            this.groupFilter.Size = new System.Drawing.Size(276, 157);
            this.groupFilter.TabIndex = 5;
            this.groupFilter.TabStop = false;
            this.groupFilter.Text = "Filter";
            // 
            // labxPropValue
            // 
            this.labxPropValue.AutoSize = true;
            this.labxPropValue.Location = new System.Drawing.Point(6, 90);
            this.labxPropValue.Name = "labxPropValue";
            this.labxPropValue.Size = new System.Drawing.Size(43, 13);
            this.labxPropValue.TabIndex = 15;
            this.labxPropValue.Text = "Value : ";
            // 
            // textxPropsName
            // 
            this.textxPropsName.Location = new System.Drawing.Point(99, 52);
            this.textxPropsName.Name = "textxPropsName";
            this.textxPropsName.Size = new System.Drawing.Size(171, 20);
            this.textxPropsName.TabIndex = 14;
            // 
            // textCustomType
            // 
            this.textCustomType.Location = new System.Drawing.Point(90, 86);
            this.textCustomType.Name = "textCustomType";
            this.textCustomType.Size = new System.Drawing.Size(180, 20);
            this.textCustomType.TabIndex = 13;
            // 
            // labCustomType
            // 
            this.labCustomType.AutoSize = true;
            this.labCustomType.Location = new System.Drawing.Point(6, 89);
            this.labCustomType.Name = "labCustomType";
            this.labCustomType.Size = new System.Drawing.Size(78, 13);
            this.labCustomType.TabIndex = 12;
            this.labCustomType.Text = "Custom Type : ";
            // 
            // comboDimStyles
            // 
            this.comboDimStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDimStyles.FormattingEnabled = true;
            this.comboDimStyles.Location = new System.Drawing.Point(71, 51);
            this.comboDimStyles.Name = "comboDimStyles";
            this.comboDimStyles.Size = new System.Drawing.Size(199, 21);
            this.comboDimStyles.TabIndex = 11;
            this.comboDimStyles.SelectedIndexChanged += new System.EventHandler(this.comboDimStyles_SelectedIndexChanged);
            // 
            // comboTextStyles
            // 
            this.comboTextStyles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboTextStyles.FormattingEnabled = true;
            this.comboTextStyles.Location = new System.Drawing.Point(71, 51);
            this.comboTextStyles.Name = "comboTextStyles";
            this.comboTextStyles.Size = new System.Drawing.Size(199, 21);
            this.comboTextStyles.TabIndex = 10;
            this.comboTextStyles.SelectedIndexChanged += new System.EventHandler(this.comboTextStyles_SelectedIndexChanged);
            // 
            // comboBlocks
            // 
            this.comboBlocks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBlocks.FormattingEnabled = true;
            this.comboBlocks.Location = new System.Drawing.Point(71, 51);
            this.comboBlocks.Name = "comboBlocks";
            this.comboBlocks.Size = new System.Drawing.Size(199, 21);
            this.comboBlocks.TabIndex = 9;
            this.comboBlocks.SelectedIndexChanged += new System.EventHandler(this.comboBlocks_SelectedIndexChanged);
            // 
            // vdColorCombo1
            // 
            this.vdColorCombo1.ApplicationsMainForm = null;
            this.vdColorCombo1.BackColor = System.Drawing.Color.Transparent;
            this.vdColorCombo1.BackgroundColor = System.Drawing.Color.White;
            this.vdColorCombo1.ColorDocument = null;
            this.vdColorCombo1.ColorFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.vdColorCombo1.Location = new System.Drawing.Point(71, 51);
            this.vdColorCombo1.MaximumSize = new System.Drawing.Size(300, 21);
            this.vdColorCombo1.MinimumSize = new System.Drawing.Size(160, 21);
            this.vdColorCombo1.Name = "vdColorCombo1";
            this.vdColorCombo1.ShowIconImage = true;
            this.vdColorCombo1.Size = new System.Drawing.Size(199, 21);
            this.vdColorCombo1.TabIndex = 8;
            this.vdColorCombo1.TextColor = System.Drawing.Color.Black;
            this.vdColorCombo1.UserColor = null;
            // 
            // vdLinetypeCombo1
            // 
            this.vdLinetypeCombo1.ApplicationsMainForm = null;
            this.vdLinetypeCombo1.BackColor = System.Drawing.Color.Transparent;
            this.vdLinetypeCombo1.BackgroundColor = System.Drawing.Color.White;
            this.vdLinetypeCombo1.LinetypeFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.vdLinetypeCombo1.LinetypesDocument = null;
            this.vdLinetypeCombo1.Location = new System.Drawing.Point(71, 51);
            this.vdLinetypeCombo1.MaximumSize = new System.Drawing.Size(400, 21);
            this.vdLinetypeCombo1.MaxNumberOfLinetypesShown = 8;
            this.vdLinetypeCombo1.MinimumSize = new System.Drawing.Size(180, 21);
            this.vdLinetypeCombo1.Name = "vdLinetypeCombo1";
            this.vdLinetypeCombo1.SelectedLinetypeColor = System.Drawing.Color.LightBlue;
            this.vdLinetypeCombo1.ShowIconImage = true;
            this.vdLinetypeCombo1.Size = new System.Drawing.Size(199, 21);
            this.vdLinetypeCombo1.TabIndex = 7;
            this.vdLinetypeCombo1.TextColor = System.Drawing.Color.Black;
            this.vdLinetypeCombo1.UserLinetype = null;
            // 
            // butEntitySelect
            // 
            this.butEntitySelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butEntitySelect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butEntitySelect.Location = new System.Drawing.Point(3, 128);
            this.butEntitySelect.Name = "butEntitySelect";
            this.butEntitySelect.Size = new System.Drawing.Size(118, 23);
            this.butEntitySelect.TabIndex = 6;
            this.butEntitySelect.Text = "Pick From Entity";
            this.butEntitySelect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butEntitySelect.UseVisualStyleBackColor = true;
            this.butEntitySelect.Click += new System.EventHandler(this.butEntitySelect_Click);
            // 
            // comboLayerNames
            // 
            this.comboLayerNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboLayerNames.FormattingEnabled = true;
            this.comboLayerNames.Location = new System.Drawing.Point(71, 51);
            this.comboLayerNames.Name = "comboLayerNames";
            this.comboLayerNames.Size = new System.Drawing.Size(199, 21);
            this.comboLayerNames.TabIndex = 5;
            this.comboLayerNames.SelectedIndexChanged += new System.EventHandler(this.comboLayerNames_SelectedIndexChanged);
            // 
            // comboEntityTypes
            // 
            this.comboEntityTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboEntityTypes.FormattingEnabled = true;
            this.comboEntityTypes.Location = new System.Drawing.Point(71, 51);
            this.comboEntityTypes.Name = "comboEntityTypes";
            this.comboEntityTypes.Size = new System.Drawing.Size(199, 21);
            this.comboEntityTypes.TabIndex = 4;
            this.comboEntityTypes.SelectedIndexChanged += new System.EventHandler(this.comboEntityTypes_SelectedIndexChanged);
            // 
            // labType
            // 
            this.labType.AutoSize = true;
            this.labType.Location = new System.Drawing.Point(6, 54);
            this.labType.Name = "labType";
            this.labType.Size = new System.Drawing.Size(69, 13);
            this.labType.TabIndex = 3;
            this.labType.Text = "Entity Type : ";
            // 
            // comboFilterTypes
            // 
            this.comboFilterTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFilterTypes.FormattingEnabled = true;
            this.comboFilterTypes.Location = new System.Drawing.Point(71, 13);
            this.comboFilterTypes.Name = "comboFilterTypes";
            this.comboFilterTypes.Size = new System.Drawing.Size(199, 21);
            this.comboFilterTypes.TabIndex = 2;
            this.comboFilterTypes.SelectedIndexChanged += new System.EventHandler(this.comboFilterTypes_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Filter Type:";
            // 
            // butAdd
            // 
            this.butAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butAdd.Location = new System.Drawing.Point(186, 128);
            this.butAdd.Name = "butAdd";
            this.butAdd.Size = new System.Drawing.Size(84, 23);
            this.butAdd.TabIndex = 0;
            this.butAdd.Text = "Add";
            this.butAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butAdd.UseVisualStyleBackColor = true;
            this.butAdd.Click += new System.EventHandler(this.butAdd_Click);
            // 
            // labFilteredEntities
            // 
            this.labFilteredEntities.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labFilteredEntities.AutoSize = true;
            this.labFilteredEntities.Location = new System.Drawing.Point(401, 331);
            this.labFilteredEntities.Name = "labFilteredEntities";
            this.labFilteredEntities.Size = new System.Drawing.Size(35, 13);
            this.labFilteredEntities.TabIndex = 10;
            this.labFilteredEntities.Text = "label3";
            // 
            // butApply
            // 
            this.butApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butApply.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butApply.Location = new System.Drawing.Point(337, 349);
            this.butApply.Name = "butApply";
            this.butApply.Size = new System.Drawing.Size(72, 23);
            this.butApply.TabIndex = 9;
            this.butApply.Text = "Apply";
            this.butApply.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butApply.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butApply.UseVisualStyleBackColor = true;
            this.butApply.Click += new System.EventHandler(this.butApply_Click);
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancel.Location = new System.Drawing.Point(422, 349);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(76, 23);
            this.butCancel.TabIndex = 8;
            this.butCancel.Text = "Cancel";
            this.butCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // butRemoveItem
            // 
            this.butRemoveItem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butRemoveItem.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butRemoveItem.Image")));
            this.butRemoveItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butRemoveItem.Location = new System.Drawing.Point(292, 215);
            this.butRemoveItem.Name = "butRemoveItem";
            this.butRemoveItem.Size = new System.Drawing.Size(107, 23);
            this.butRemoveItem.TabIndex = 7;
            this.butRemoveItem.Text = "Remove Item";
            this.butRemoveItem.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butRemoveItem.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butRemoveItem.UseVisualStyleBackColor = true;
            this.butRemoveItem.Click += new System.EventHandler(this.butRemoveItem_Click);
            // 
            // butClearList
            // 
            this.butClearList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butClearList.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butClearList.Location = new System.Drawing.Point(410, 215);
            this.butClearList.Name = "butClearList";
            this.butClearList.Size = new System.Drawing.Size(88, 23);
            this.butClearList.TabIndex = 6;
            this.butClearList.Text = "Clear List";
            this.butClearList.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butClearList.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butClearList.UseVisualStyleBackColor = true;
            this.butClearList.Click += new System.EventHandler(this.butClearList_Click);
            // 
            // butClearSelection
            // 
            this.butClearSelection.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butClearSelection.Location = new System.Drawing.Point(432, 4);
            this.butClearSelection.Name = "butClearSelection";
            this.butClearSelection.Size = new System.Drawing.Size(68, 23);
            this.butClearSelection.TabIndex = 3;
            this.butClearSelection.Text = "Clear";
            this.butClearSelection.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butClearSelection.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butClearSelection.UseVisualStyleBackColor = true;
            this.butClearSelection.Click += new System.EventHandler(this.butClearSelection_Click);
            // 
            // butSelection
            // 
            this.butSelection.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butSelection.Location = new System.Drawing.Point(319, 4);
            this.butSelection.Name = "butSelection";
            this.butSelection.Size = new System.Drawing.Size(107, 23);
            this.butSelection.TabIndex = 2;
            this.butSelection.Text = "Pick Selection";
            this.butSelection.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butSelection.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.butSelection.UseVisualStyleBackColor = true;
            this.butSelection.Click += new System.EventHandler(this.butSelection_Click);
            // 
            // groupNamedFilters
            // 
            this.groupNamedFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupNamedFilters.Controls.Add(this.butRemoveFilter);
            this.groupNamedFilters.Controls.Add(this.textNamedFilter);
            this.groupNamedFilters.Controls.Add(this.butSaveFilter);
            this.groupNamedFilters.Controls.Add(this.comboNamedFilters);
            this.groupNamedFilters.Controls.Add(this.labCurrent);
            this.groupNamedFilters.Location = new System.Drawing.Point(294, 241);
            this.groupNamedFilters.Name = "groupNamedFilters";
            this.groupNamedFilters.Size = new System.Drawing.Size(200, 87);
            this.groupNamedFilters.TabIndex = 11;
            this.groupNamedFilters.TabStop = false;
            this.groupNamedFilters.Text = "Named Filters";
            // 
            // butRemoveFilter
            // 
            this.butRemoveFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butRemoveFilter.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butRemoveFilter.Image")));
            this.butRemoveFilter.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butRemoveFilter.Location = new System.Drawing.Point(9, 64);
            this.butRemoveFilter.Name = "butRemoveFilter";
            this.butRemoveFilter.Size = new System.Drawing.Size(185, 23);
            this.butRemoveFilter.TabIndex = 8;
            this.butRemoveFilter.Text = "Delete Filter";
            this.butRemoveFilter.UseVisualStyleBackColor = true;
            this.butRemoveFilter.Click += new System.EventHandler(this.butRemoveFilter_Click);
            // 
            // textNamedFilter
            // 
            this.textNamedFilter.Location = new System.Drawing.Point(79, 41);
            this.textNamedFilter.Name = "textNamedFilter";
            this.textNamedFilter.Size = new System.Drawing.Size(115, 20);
            this.textNamedFilter.TabIndex = 3;
            // 
            // butSaveFilter
            // 
            this.butSaveFilter.Location = new System.Drawing.Point(9, 41);
            this.butSaveFilter.Name = "butSaveFilter";
            this.butSaveFilter.Size = new System.Drawing.Size(64, 19);
            this.butSaveFilter.TabIndex = 2;
            this.butSaveFilter.Text = "Save As :";
            this.butSaveFilter.UseVisualStyleBackColor = true;
            this.butSaveFilter.Click += new System.EventHandler(this.butSaveFilter_Click);
            // 
            // comboNamedFilters
            // 
            this.comboNamedFilters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboNamedFilters.FormattingEnabled = true;
            this.comboNamedFilters.Location = new System.Drawing.Point(56, 14);
            this.comboNamedFilters.Name = "comboNamedFilters";
            this.comboNamedFilters.Size = new System.Drawing.Size(138, 21);
            this.comboNamedFilters.TabIndex = 1;
            this.comboNamedFilters.SelectedIndexChanged += new System.EventHandler(this.comboNamedFilters_SelectedIndexChanged);
            // 
            // labCurrent
            // 
            this.labCurrent.AutoSize = true;
            this.labCurrent.Location = new System.Drawing.Point(6, 17);
            this.labCurrent.Name = "labCurrent";
            this.labCurrent.Size = new System.Drawing.Size(44, 13);
            this.labCurrent.TabIndex = 0;
            this.labCurrent.Text = "Current:";
            // 
            // textxPropValue
            // 
            this.textxPropValue.Location = new System.Drawing.Point(59, 87);
            this.textxPropValue.Name = "textxPropValue";
            this.textxPropValue.Size = new System.Drawing.Size(211, 20);
            this.textxPropValue.TabIndex = 16;
            // 
            // frmFilterEntities
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 380);
            this.Controls.Add(this.groupNamedFilters);
            this.Controls.Add(this.labFilteredEntities);
            this.Controls.Add(this.butApply);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butRemoveItem);
            this.Controls.Add(this.butClearList);
            this.Controls.Add(this.groupFilter);
            this.Controls.Add(this.lstFilter);
            this.Controls.Add(this.butClearSelection);
            this.Controls.Add(this.butSelection);
            this.Controls.Add(this.labSelection);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(521, 419);
            this.Name = "frmFilterEntities";
            this.Text = "Filter Entities";
            this.groupFilter.ResumeLayout(false);
            this.groupFilter.PerformLayout();
            this.groupNamedFilters.ResumeLayout(false);
            this.groupNamedFilters.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

    #endregion
}
