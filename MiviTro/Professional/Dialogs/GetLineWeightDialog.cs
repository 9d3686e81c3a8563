/*
 * Offers the user a list of line weights, one row for each VdConstLineWeight value, and returns
 * the one chosen. Each row is owner-drawn with a sample line at that weight and its millimetre
 * value. Show gets an instance from FenberelDialogs.getDialogRes, passes in the document, parent,
 * starting weight and the by-layer flag, builds the list and labels, then shows the dialog
 * modally. While painting, the selected row also updates the "New" label. When the form closes,
 * finalSelected is set from the selected row's enum name, or stays at the starting weight on
 * Cancel or when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Resources;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.Dialogs
{
    using System.Security.Permissions;

    [UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public class GetLineWeightDialog : Form
    {


        #region User Methods 

        private vdDocument mDocument = null;
        private System.Windows.Forms.Control mParentControl = null;
        /// <summary>
        /// Starting weight: it drives the preselected row and the "Original" label, and it is the
        /// fallback result.
        /// </summary>
        private VdConstLineWeight mSelected=VdConstLineWeight.LW_BYLAYER;
        /// <summary>
        /// Result the caller reads after Show returns; it is assigned only in the FormClosed
        /// handler.
        /// </summary>
        public VdConstLineWeight finalSelected = VdConstLineWeight.LW_BYLAYER;
        
        /// <summary>
        /// Must run before LoadDialog and before any row paints, because LVFill reads mSelected and
        /// mShowByLayer, and DrawItem dereferences mDocument.
        /// </summary>
        void InitializeExtra(vdDocument Document,System.Windows.Forms.Control parent, VdConstLineWeight Selected,bool showBylayer )
        {
            mDocument = Document;
            mParentControl = parent;
            mSelected = Selected;
            mShowByLayer = showBylayer;
        }

        #endregion

        /// <summary>
        /// When false, LVFill leaves out the LW_BYLAYER row.
        /// </summary>
        bool mShowByLayer=true;
      
        System.Drawing.Font mFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
        /// <summary>
        /// Shared text brush, reassigned on every DrawItem call to match that row's selection
        /// state.
        /// </summary>
        System.Drawing.Brush brush = System.Drawing.Brushes.Black;

        //.. Do not delete this usefull constructor
        public GetLineWeightDialog()
        {
            InitializeComponent();
            this.bCancel.Image = ResourcesEx.cancel;
            this.bOK.Image = ResourcesEx.accept;
        }


        #region Dialog Stuff

        /// <summary>
        /// Returns the dialog only after the modal call ends, so the caller can read finalSelected
        /// from it.
        /// </summary>
        public static GetLineWeightDialog Show(vdDocument Document, System.Windows.Forms.Control parent, VdConstLineWeight Selected, bool showBylayer )
        { 
            GetLineWeightDialog myDialog=FenberelDialogs.getDialogRes(typeof(GetLineWeightDialog), Document) as GetLineWeightDialog;
            myDialog.InitializeExtra(Document, parent ,Selected,showBylayer) ;
            myDialog.LoadDialog();
            FenberelDialogs.ShowDialog(myDialog, Document, parent);
            // Static, so the last closed dialog's size is shared by every instance.
            vdFormSize = new Size(myDialog.Width, myDialog.Height);
            return myDialog;
        }

        #endregion




        #region Dialog Stuff

        void LVInitialize()
        {
            // A single 300-pixel column; its header is hidden by HeaderStyle None.
            lvLineWeights.Columns.Add("LineWeight", "LineWeight", 300, HorizontalAlignment.Left, -1);
        }

        void LVFill()
        {
            // GetNames lists names in order of their underlying values, so rows appear in that
            // order.
            string[] names = System.Enum.GetNames(typeof(VdConstLineWeight));
            string selectedLw = System.Enum.GetName(typeof(VdConstLineWeight), mSelected);
            foreach (string name in names)
            {
                if (mShowByLayer==false && name.Equals("LW_BYLAYER"))
                    continue;
                
                ListViewItem myItem = lvLineWeights.Items.Add(name);
                // Tag holds the exact enum name, and both DrawItem and FormClosed parse it back,
                // so it must not be changed to display text.
                myItem.Tag = name;
                // When mSelected is LW_BYLAYER and that row is hidden, no row starts selected.
                if (name.Equals(selectedLw))
                    myItem.Selected = true;
            }
            
          
        }

        /// <summary>
        /// Loads all the data to dialog. 
        /// </summary>
        private void LoadDialog()
        {
            this.Text = GlobalizedDictionary.Dictionary[this.Text];
            bCancel.Text=GlobalizedDictionary.Dictionary[bCancel.Text];
            bOK.Text=GlobalizedDictionary.Dictionary[bOK.Text];
            string lineweight = mSelected.ToString();
            // Drops the three-character prefix, so "LW_25" becomes "25". A non-numeric remainder
            // such as "BYLAYER" makes the parse throw, and the label then shows the raw remainder.
            lineweight = lineweight.Remove(0, 3);
            double realValue = 0;

            try
            {
                realValue = double.Parse(lineweight, MiviTro.Serialize.Activator.GetNumberFormat());
            }
            catch
            {
                realValue = -1;
            }
            string realLineweight = "";
            if (realValue >= 0)
            {
                // Hundredths of a millimetre, as the list rows show them: "LW_25" reads "0.25 mm".
                realLineweight = (realValue / 100).ToString("0.00") + " mm";
            }
            else
            {
                realLineweight = lineweight;
            }

            // For example, LW_25 gives "Original: 0.25 mm", with the word taken from
            // GlobalizedDictionary.
            this.label1.Text = GlobalizedDictionary.Dictionary["Original"]+": "+realLineweight;

            // Clearing first lets LoadDialog run on a reused instance without adding columns or
            // rows twice.
            this.lvLineWeights.Columns.Clear();
            this.lvLineWeights.Items.Clear();
            lvLineWeights.Select();
            LVInitialize();
            LVFill();
            lvLineWeights.Select();
        }





        #endregion



       


        /// <summary>
        /// Close this dialog
        /// </summary>
        private void bOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }


       
        /// <summary>
        /// When form closed this function is called. This function sets the new LineWeight
        /// </summary>
        private void GetLineWeightDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
           
            // The Cancel button and the Escape key (through CancelButton) both give
            // DialogResult.Cancel, which keeps the starting weight.
            if (this.DialogResult == DialogResult.Cancel)
            {
                finalSelected=mSelected;
                return;
            }
            

            ListView.SelectedListViewItemCollection theSelected = lvLineWeights.SelectedItems;
            // A close with no row selected also keeps the starting weight.
            if ((theSelected.Count == 0))
            {
                finalSelected = mSelected;
                 return;
            }
                

            ListViewItem aMesh = theSelected[0];
            // Turns the row's Tag back into the enum value; this works only because LVFill stored
            // exact enum names.
            finalSelected=(VdConstLineWeight)Enum.Parse(typeof(VdConstLineWeight),aMesh.Tag.ToString());
        }

        /// <summary>
        /// Paints one row. It fills the background by selection state, renders a sample line
        /// through a GDI+ vdRender bound to the row's bounds, then writes the millimetre text to
        /// the right of the line.
        /// </summary>
        private void lvLineWeights_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            vdGdiPenStyle ps = new vdGdiPenStyle();
            if (e.Item.Selected)
            {
                brush = System.Drawing.Brushes.White;
                ps.color = Color.White;
                e.Graphics.FillRectangle(System.Drawing.Brushes.DarkBlue , new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                brush = System.Drawing.Brushes.Black;
                ps.color = Color.Black;
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            }

            vdRender render = new GDIPlusRender(null);
            render.graphics = e.Graphics;
            render.UpperLeft = e.Bounds.Location;
            render.Width = e.Bounds.Width;
            render.Height = e.Bounds.Height;
            // The view is centred on the row and its size equals the row height, so the render's
            // drawing area matches the row.
            render.ViewCenter = new gPoint(e.Bounds.Width / 2.0, e.Bounds.Height / 2.0);
            render.ViewSize = e.Bounds.Height;
            render.Init();
            render.StartDraw(false);
            if (render.Started)
            {

                ps.LineType = mDocument.LineTypes.Solid.GetgrLineType();
                string lineweight = e.Item.Tag.ToString();
                lineweight = lineweight.Remove(0, 3);
                double realValue = 0;
                
                try
                {
                    realValue = double.Parse(lineweight, MiviTro.Serialize.Activator.GetNumberFormat());
                }
                catch
                {
                    realValue = -1;
                }
                // Values above 100 (over 1.00 mm) are widened by 1.5 and the rest by 2, so LW_25
                // gives 50 and LW_200 gives 300. A non-numeric name arrives here as -1 and gives
                // -2.
                if (realValue > 100)
                {
                    ps.SetLwWidth(1.5 * realValue, null);
                }
                else
                {
                    ps.SetLwWidth(2.0 * realValue, null);
                }
                render.PushPenstyle(ps);
              
                // The line runs from x=5 to 120 pixels short of the right edge, one pixel below
                // the middle, which leaves room for the text placed 105 pixels from the right.
                render.DrawLine(null, new gPoint(5, (render.Height) / 2.0 + 1), new gPoint(render.Width-120, (render.Height) / 2.0 + 1));
                render.PopPenstyle();
                render.EndDraw();

                string realLineweight = "";
                // Dividing only after the pen is set keeps the pen working in hundredths. A parse
                // failure of -1 becomes -0.01, which is still negative, so the raw name is shown.
                realValue /= 100;
                if (realValue >= 0)
                {
                    // The unit suffix is looked up in GlobalizedDictionary under the key " mm".
                    realLineweight = realValue.ToString ("0.00")+GlobalizedDictionary.Dictionary[" mm"];
                }
                else
                {
                    realLineweight = lineweight;
                }


               Rectangle rectdraw = new Rectangle(e.Bounds.Width - 105, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
               e.Graphics.DrawString(realLineweight, mFont, brush, rectdraw);

                // The "New" label is updated as a side effect of painting, so it changes only when
                // the selected row is redrawn.
                if (e.Item.Selected)
                {
                    this.label2.Text = GlobalizedDictionary.Dictionary["New"]+": " + realLineweight;
                }


            }
        }

        

        /// <summary>
        /// Holds (-1, -1) until the first Show call finishes, and after that the size of the last
        /// dialog shown.
        /// </summary>
        public static Size vdFormSize
        {
            set
            {
                mvdFormSize = value;
            }
            get
            {
                return mvdFormSize;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private static Size mvdFormSize = new Size(-1, -1);

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion



        #region BUILD-IN FORM CONTROLS

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetLineWeightDialog));
            this.bCancel = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lnWght = new System.Windows.Forms.GroupBox();
            this.lvLineWeights = new MiviTro.Professional.Dialogs.vdInternalListView();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lnWght.SuspendLayout();
            this.SuspendLayout();
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.AutoSize = true;
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.bCancel.Location = new System.Drawing.Point(356, 490);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(70, 25);
            this.bCancel.TabIndex = 30;
            this.bCancel.Text = "Cancel";
            this.bCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.bCancel, "Cancel selection and exit dialog");
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.AutoSize = true;
            this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bOK.Location = new System.Drawing.Point(280, 490);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(70, 25);
            this.bOK.TabIndex = 20;
            this.bOK.Text = "OK";
            this.formToolTip.SetToolTip(this.bOK, "Select current line weight and exit dialog");
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 487);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Original:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 503);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "New:";
            // 
            // lnWght
            // 
            this.lnWght.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lnWght.Controls.Add(this.lvLineWeights);
            this.lnWght.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lnWght.Location = new System.Drawing.Point(12, 12);
            this.lnWght.Name = "lnWght";
            this.lnWght.Size = new System.Drawing.Size(420, 472);
            this.lnWght.TabIndex = 9;
            this.lnWght.TabStop = false;
            this.lnWght.Text = "Line Weights";
            // 
            // lvLineWeights
            // 
            this.lvLineWeights.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lvLineWeights.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvLineWeights.FullRowSelect = true;
            this.lvLineWeights.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvLineWeights.Location = new System.Drawing.Point(6, 19);
            this.lvLineWeights.MinimumSize = new System.Drawing.Size(200, 200);
            this.lvLineWeights.MultiSelect = false;
            this.lvLineWeights.Name = "lvLineWeights";
            this.lvLineWeights.OwnerDraw = true;
            this.lvLineWeights.Size = new System.Drawing.Size(408, 447);
            this.lvLineWeights.TabIndex = 10;
            this.lvLineWeights.UseCompatibleStateImageBehavior = false;
            this.lvLineWeights.View = System.Windows.Forms.View.Details;
            this.lvLineWeights.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lvLineWeights_DrawItem);
            // 
            // GetLineWeightDialog
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(444, 522);
            this.Controls.Add(this.lnWght);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(325, 280);
            this.Name = "GetLineWeightDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select LineWeight";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GetLineWeightDialog_FormClosed);
            this.lnWght.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #region WindowsControls


        protected System.Windows.Forms.Button bCancel;
        protected System.Windows.Forms.Button bOK;
        protected vdInternalListView lvLineWeights;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.GroupBox lnWght;
        protected System.Windows.Forms.ToolTip formToolTip;
        #endregion
    }
}
