/*
 * A WinForms control for choosing a vdColor from one of two tabs. The first tab offers indexed
 * colors from three palette strips plus By Layer, By Block and Foreground buttons. The second tab
 * offers a true color through an HSL picker, numeric up-downs and an R,G,B text box. SelectColor
 * loads a color into mcolor and snapshots it in prevColor, and every handler then writes straight
 * into mcolor. OK, Cancel and double-click close the editor service's drop-down when one is given,
 * then raise ColorSelected with mcolor's index; Cancel first restores mcolor from prevColor. The
 * flag field mutes the value-changed handlers while the code itself fills in controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using MiviTro.Serialize;
using MiviTro.Professional.Dialogs;
using MiviTro.Render;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// for internal use only
    /// </summary>
    internal class vdColorSelectionControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// May be null, as with the parameterless constructor, so each close path checks it before
        /// calling CloseDropDown.
        /// </summary>
        IWindowsFormsEditorService editorService;
        /// <summary>
        /// The vdColor being edited. SelectColor assigns the caller's instance here, so each
        /// selection handler changes that same object.
        /// </summary>
        vdColor mcolor;
        /// <summary>
        /// Raised with mcolor.ColorIndex by the OK and Cancel buttons of both tabs and by
        /// double-clicking any palette strip.
        /// </summary>
        public event ColorSelectedHandler ColorSelected;

        /// <summary>
        /// Snapshot taken by SelectColor when changePrevColor is true; both Cancel buttons copy it
        /// back into mcolor.
        /// </summary>
        vdColor prevColor = new vdColor();
        /// <summary>
        /// Alpha loaded from mcolor.AlphaBlending in SelectColor; the true color handlers write it
        /// back to mcolor after each FromSystemColor call.
        /// </summary>
        byte Alpha = 255;

        //event for select color
        private void onSelectColor(int colorIndex)
        {
            // With no subscribers nothing is raised.
            if (ColorSelected != null)
                ColorSelected(colorIndex);
        }

        /// <summary>
        /// Null color and editor service with no buttons disabled; the main constructor replaces
        /// the null color with a new vdColor.
        /// </summary>
        public vdColorSelectionControl()
            : this(null, null, false, false)
        {
        }
        
        /// <summary>
        /// layerBlock becomes HideByLayerByBlock, while the Foreground button stays enabled.
        /// </summary>
        public vdColorSelectionControl(vdColor color, IWindowsFormsEditorService editorService, bool layerBlock)
            : this (color, editorService, layerBlock, false)
        {
            
        }                                

        /// <summary>
        /// Starts as OK and is reset to OK by every SelectColor call; only the two Cancel buttons
        /// set it to Cancel.
        /// </summary>
        public DialogResult UserResult = DialogResult.OK;
        //user constructor
        public vdColorSelectionControl(vdColor color, IWindowsFormsEditorService editorService, bool HideByLayerByBlock, bool HideForeGround )
        {
            // A null color is replaced so ConstructorsMainMethod and SelectColor never dereference
            // null.
            if (color == null)
                color = new vdColor();

            // Colors without a palette get the static gPalette, which is shared by every instance
            // that falls back to it.
            if (color.Palette == null)
                color.Palette = gPalette;

            ConstructorsMainMethod(color, editorService, HideByLayerByBlock, HideForeGround);
        }

        public vdColorSelectionControl(vdColor color, IWindowsFormsEditorService editorService)
            : this(color, editorService, false, false)
        {
        }

        //constructor's main method
        private void ConstructorsMainMethod( vdColor color, IWindowsFormsEditorService editorService, bool HideByLayerByBlock, bool HideForeGround)
        {
            // Paired with ResumeLayout(false) at the end so the build and the initial selection
            // cause no intermediate layouts.
            this.SuspendLayout();

            // The font is only shrunk when ScreenScale is 1, making the effective scale ScreenDPI
            // / 96.
            if (vdRenderGlobalProperties.ScreenScale == 1)
            {
                // For example, DPI 240 gives 2.5 and a 5 pt font, DPI 192 gives exactly 2 and a 7
                // pt font, and DPI 144 gives exactly 1.5 and keeps the default.
                var screenScale = vdRenderGlobalProperties.ScreenScale * vdRenderGlobalProperties.ScreenDPI / 96;
                if (screenScale > 2)
                {
                    // Set before InitializeComponent, whose children set no Font of their own and
                    // so inherit this one.
                    this.Font = new Font(this.Font.FontFamily, 5);
                }
                else if (screenScale > 1.5)
                {
                    this.Font = new Font(this.Font.FontFamily, 7);
                }
            }

            
            // Creates every child control; all lines below that touch controls depend on it.
            InitializeComponent();

            // Localized texts replace the designer's texts.
            tabIndexColor.Text = GlobalizedDictionary.Dictionary["Index Color"];
            buttonForGround.Text = GlobalizedDictionary.Dictionary["Foreground"];
            buttonCancelPalette.Text = GlobalizedDictionary.Dictionary["Cancel"];
            buttonOKPalette.Text = GlobalizedDictionary.Dictionary["OK"];
            label2.Text = GlobalizedDictionary.Dictionary["Index Color"];
            label1.Text = GlobalizedDictionary.Dictionary["Selected Color"];
            buttonBB.Text = GlobalizedDictionary.Dictionary["By Block"];
            buttonBL.Text = GlobalizedDictionary.Dictionary["By Layer"];
            labelPalete.Text = GlobalizedDictionary.Dictionary["Palette"];
            tabTrueColor.Text = GlobalizedDictionary.Dictionary["True Color"];
            buttonCancelHSL.Text = GlobalizedDictionary.Dictionary["Cancel"];
            buttonOKHSL.Text = GlobalizedDictionary.Dictionary["OK"];
            label5.Text = GlobalizedDictionary.Dictionary["Saturation"];
            label4.Text = GlobalizedDictionary.Dictionary["Luminance"];
            label3.Text = GlobalizedDictionary.Dictionary["Hue"];
            label7.Text = GlobalizedDictionary.Dictionary["Transparency"];
            label8.Text = GlobalizedDictionary.Dictionary["R,G,B:"];
            
            // All three strips share the incoming color's palette, so their indices address the
            // same entries as mcolor.ColorIndex.
            Pallete.Palette = color.Palette;
            SPallete.Palette = color.Palette;
            GPallete.Palette = color.Palette;

            // Starts the HSL picker at the incoming color before SelectColor decides which tab to
            // show.
            HSLpalette.CurentColor = color.SystemColor;

            this.editorService = editorService;
            // Each strip has its own select handler, which clears the other two strips. Mouse-over
            // and double-click use one shared handler for all three.
            Pallete.OnColorSelect += new ColorSelectedHandler(Pallete_OnColorSelect);
            Pallete.OnMouseOverColor += new ColorSelectedHandler(Pallete_OnMouseOverColor);
            Pallete.DoubleClick += new EventHandler(Pallete_DoubleClick);
            
            SPallete.OnColorSelect += new ColorSelectedHandler(SPallete_OnColorSelect);
            SPallete.OnMouseOverColor += new ColorSelectedHandler(Pallete_OnMouseOverColor);
            SPallete.DoubleClick += new EventHandler(Pallete_DoubleClick);

            GPallete.OnColorSelect += new ColorSelectedHandler(GPallete_OnColorSelect);
            GPallete.OnMouseOverColor += new ColorSelectedHandler(Pallete_OnMouseOverColor);
            GPallete.DoubleClick += new EventHandler(Pallete_DoubleClick);

            // Keeps the up-downs, RGB text and mcolor in step when the picker itself changes
            // color.
            HSLpalette.OnColorChange += new ColorChangedHandler(HSLpalette_OnColorChange);
            
            // Hooks LostFocus on every descendant that exists at this point; Dispose removes the
            // same hooks.
            GiveLostFocus(this);
                       
            // Clears the designer placeholder texts such as "index" and "rgb".
            labelColor.Text = "";
            labelMouseIndex.Text = "";
            labelRGB.Text = "";
            labelIndex1.Text = "";

            // Passes true so prevColor holds the starting color for Cancel.
            SelectColor(color, true);

            // Runs after InitializeComponent because it only sets Enabled on existing buttons.
            this.ApplyHideButtons(HideByLayerByBlock, HideForeGround);

            this.ResumeLayout(false);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Realigns the buttons after each size change, because the Center mode is computed
            // from the current Width.
            AlignOkCancel();
        }
        private void AlignOkCancel()
        {
            // The pixel gap kept between OK and Cancel.
            int distButtons = 8;
            // All four buttons take the wider width of the palette tab's pair; with the designer
            // widths of 70 and 89, all four become 89.
            int buttonWidth2 = Math.Max(buttonOKPalette.Width, buttonCancelPalette.Width);
            buttonOKPalette.Width = buttonWidth2;
            buttonCancelPalette.Width = buttonWidth2;
            buttonOKHSL.Width = buttonWidth2;
            buttonCancelHSL.Width = buttonWidth2;
            // Only the X position changes and Y is kept; a flag value outside the three cases
            // leaves the buttons where they are.
            switch (FenberelDialogs.mColorDialogOKCancelAlign)
            {
                case FenberelDialogs.ColorDialogOKCancelAlignFlag.Left:
                    {
                        // Left puts OK at the left edge of the owning tab's picker and Cancel 8 px
                        // to its right.
                        buttonOKPalette.Location = new Point(Pallete.Left, buttonOKPalette.Location.Y);

                        buttonCancelPalette.Location = new Point(buttonOKPalette.Right + distButtons, buttonCancelPalette.Location.Y);

                        buttonOKHSL.Location = new Point(HSLpalette.Left, buttonOKHSL.Location.Y);

                        buttonCancelHSL.Location = new Point(buttonOKHSL.Right + distButtons, buttonCancelHSL.Location.Y);
                    }break;
                case FenberelDialogs.ColorDialogOKCancelAlignFlag.Center:
                    {
                        // With Width 395 the center is 197 and the half gap is 4, so with 89-wide
                        // buttons OK goes to 197-4-89 = 104 and Cancel to 201.
                        int center = (int)(this.Width * 0.5);
                        int distButtons2 = (int)(distButtons * 0.5);
                        buttonOKPalette.Location = new Point(center - (distButtons2) - buttonOKPalette.Width, buttonOKPalette.Location.Y);
                        buttonCancelPalette.Location = new Point(center + distButtons2, buttonCancelPalette.Location.Y);

                        buttonOKHSL.Location = new Point(center - (distButtons2)-buttonOKHSL.Width, buttonOKHSL.Location.Y);

                        buttonCancelHSL.Location = new Point(center + distButtons2, buttonCancelHSL.Location.Y);
                    }break;
                case FenberelDialogs.ColorDialogOKCancelAlignFlag.Right:
                    {
                        // Right puts Cancel's right edge on the picker's right edge and OK 8 px to
                        // its left.
                        buttonCancelPalette.Location = new Point(Pallete.Right - buttonCancelPalette.Width, buttonCancelPalette.Location.Y);

                        buttonOKPalette.Location = new Point(buttonCancelPalette.Left - distButtons - buttonOKPalette.Width, buttonOKPalette.Location.Y);

                        buttonCancelHSL.Location = new Point(HSLpalette.Right - buttonCancelHSL.Width, buttonCancelHSL.Location.Y);

                        buttonOKHSL.Location = new Point(buttonCancelHSL.Left - distButtons - buttonOKHSL.Width, buttonOKHSL.Location.Y);
                    }break;
            }
        }

        /// <summary>
        /// Only forwards to the base; HandleLostFocus calls it when focus has left the whole
        /// control.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Recurses through the whole child tree so that focus leaving any inner control is
        /// noticed.
        /// </summary>
        private void GiveLostFocus(System.Windows.Forms.Control container)
        {
            foreach (System.Windows.Forms.Control c in container.Controls)
            {                
                c.LostFocus += new EventHandler(HandleLostFocus);

                if (c.Controls != null)
                    GiveLostFocus(c);
            }
        }

        /// <summary>
        /// Removing a newly created delegate for the same method and target unhooks the one added
        /// by GiveLostFocus.
        /// </summary>
        private void RemoveLostFocus(System.Windows.Forms.Control container)
        {
            foreach (System.Windows.Forms.Control c in container.Controls)
            {
                c.LostFocus -= new EventHandler(HandleLostFocus);

                if (c.Controls != null)
                    RemoveLostFocus(c);
            }
        }

        /// <summary>
        /// Checks all direct children before descending into any of them, and returns null when no
        /// descendant has focus; the container itself is not checked.
        /// </summary>
        private static System.Windows.Forms.Control FindFocusedControl(System.Windows.Forms.Control container)
        {
            foreach (System.Windows.Forms.Control childControl in container.Controls)
            {
                if (childControl.Focused)
                    return childControl;
            }

            foreach (System.Windows.Forms.Control childControl in container.Controls)
            {
                System.Windows.Forms.Control maybeFocused = FindFocusedControl(childControl);
                if (maybeFocused != null)
                    return maybeFocused;
            }

            return null;
        }

        /// <summary>
        /// Focus moving between inner controls finds a focused descendant and is ignored; only when
        /// none is focused does the control report its own loss of focus.
        /// </summary>
        private void HandleLostFocus(object sender, EventArgs e)
        {
            System.Windows.Forms.Control focusedControl = FindFocusedControl(this);
            if (focusedControl == null)
                OnLostFocus(e);
        }

        /// <summary>
        /// Acts like OK but leaves UserResult as it is.
        /// </summary>
        void Pallete_DoubleClick(object sender, EventArgs e)
        {
            if (editorService != null)
                editorService.CloseDropDown();

            onSelectColor(mcolor.ColorIndex);
        }

        /// <summary>
        /// flag stays true while the up-downs are filled so their ValueChanged handlers do not push
        /// the same values back into the picker.
        /// </summary>
        void HSLpalette_OnColorChange(Color col)
        {
            flag = true;
            nHue.Value = HSLpalette.Hue;
            nSat.Value = HSLpalette.Saturation;
            nLum.Value = HSLpalette.Luminance;
            // Round-trips Alpha through nAlpha so mcolor gets the same alpha the box shows.
            nAlpha.Value = Alpha;
            labelColor.BackColor = HSLpalette.CurentColor;
            textRGB.Text = string.Format("{0},{1},{2}", HSLpalette.CurentColor.R, HSLpalette.CurentColor.G, HSLpalette.CurentColor.B);
            mcolor.FromSystemColor(HSLpalette.CurentColor);
            Alpha = (byte)nAlpha.Value;
            mcolor.AlphaBlending = Alpha;
            flag = false;
        }
        /// <summary>
        /// The text is either the index number or, with asrgb, the palette entry's text. The
        /// background is that entry's color and the text color is chosen for contrast. colorindex
        /// must be a valid index into mcolor.Palette.
        /// </summary>
        void SetLabelColorIndex(System.Windows.Forms.Control label, int colorindex, bool asrgb=false)
        {
            if (asrgb)
            {
                label.Text = mcolor.Palette[colorindex].ToString();
            }
            else
            {
                label.Text = colorindex.ToString();
            }
            label.BackColor = mcolor.Palette[colorindex].SystemColor;
            label.ForeColor = GetTextColor(label.BackColor);
        }
        void SetLabelColor(System.Windows.Forms.Control label, Color color)
        {
            label.BackColor = color;
            label.ForeColor = GetTextColor(label.BackColor);
        }
        /// <summary>
        /// Returns white text when vdRender.ColorDistance from black is below 280, and black
        /// otherwise.
        /// </summary>
        Color GetTextColor(Color incolor)
        {
            double d=vdRender.ColorDistance(incolor, Color.Black);
            if (d < 280)
                return Color.White;
            return Color.Black;
        }
        /// <summary>
        /// Mouse-over only updates the two preview labels and never touches mcolor.
        /// </summary>
        void Pallete_OnMouseOverColor(int colorindex)
        {
            SetLabelColorIndex(labelMouseIndex, colorindex);
            SetLabelColorIndex(labelRGB,colorindex,true);
        }

        /// <summary>
        /// Clearing the other two strips keeps at most one strip showing a selection, matching the
        /// single index stored in mcolor.
        /// </summary>
        void GPallete_OnColorSelect(int colorindex)
        {

            SPallete.ClearSelection();
            Pallete.ClearSelection();
            SetLabelColorIndex(labelIndex1, colorindex);
            mcolor.ColorIndex = (short)(colorindex);
        }
        void SPallete_OnColorSelect(int colorindex)
        {
            GPallete.ClearSelection();
            Pallete.ClearSelection();
            SetLabelColorIndex(labelIndex1, colorindex);
            mcolor.ColorIndex = (short)(colorindex);
        }
        void Pallete_OnColorSelect(int colorindex)
        {
            SPallete.ClearSelection();
            GPallete.ClearSelection();
            SetLabelColorIndex(labelIndex1, colorindex);
            mcolor.ColorIndex = (short)(colorindex);
        }
        /// <summary>
        /// Unhooks the handlers and LostFocus hooks added in the constructor before the components
        /// are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Pallete.OnColorSelect -= new ColorSelectedHandler(Pallete_OnColorSelect);
                SPallete.OnColorSelect -= new ColorSelectedHandler(SPallete_OnColorSelect);
                GPallete.OnColorSelect -= new ColorSelectedHandler(GPallete_OnColorSelect);
                HSLpalette.OnColorChange -= new ColorChangedHandler(HSLpalette_OnColorChange);
                Pallete.DoubleClick -= new EventHandler(Pallete_DoubleClick);
                SPallete.DoubleClick -= new EventHandler(Pallete_DoubleClick);
                GPallete.DoubleClick -= new EventHandler(Pallete_DoubleClick);
                Pallete.OnMouseOverColor -= new ColorSelectedHandler(Pallete_OnMouseOverColor);
                SPallete.OnMouseOverColor -= new ColorSelectedHandler(Pallete_OnMouseOverColor);
                GPallete.OnMouseOverColor -= new ColorSelectedHandler(Pallete_OnMouseOverColor);
                RemoveLostFocus(this);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Hide some buttons (for internal use only)
        /// </summary>
        public void ApplyHideButtons(bool HideByLayerByBlock = false, bool HideForeGround=false)
        {
            // Everything is enabled first, so a later call with false arguments enables buttons
            // that an earlier call disabled.
            this.buttonBL.Enabled = true;
            this.buttonBB.Enabled = true;
            this.buttonForGround.Enabled = true;

            if (HideByLayerByBlock)
            {
                this.buttonBL.Enabled = false;
                this.buttonBB.Enabled = false;
            }
            if (HideForeGround)
            {
                this.buttonForGround.Enabled = false;
            }
        }
        /// <summary>
        /// update results from vdColor (used from vdPropertyGrid edit)
        /// </summary>
        public void SelectColor(vdColor color, bool changePrevColor = true)
        {
            UserResult = DialogResult.OK;
            
            // The tab switch passes false, so prevColor keeps the color from the first load and
            // Cancel still restores it.
            if (changePrevColor)
                prevColor.CopyFrom(color);

            mcolor = color;
            Alpha = mcolor.AlphaBlending;

            // The special modes are tested in the order By Layer, By Block, Background,
            // Foreground, and the first true one decides the label. These Text assignments run
            // with flag false, so labelIndex1_TextChanged also runs FixMcolor on the localized
            // name.
            if (mcolor.ByLayer)
            {
                labelIndex1.Text = GlobalizedDictionary.Dictionary["By Layer"];
                SetLabelColor(labelIndex1, SystemColors.Window);
            }
            else if (mcolor.ByBlock)
            {
                labelIndex1.Text = GlobalizedDictionary.Dictionary["By Block"];
                SetLabelColor(labelIndex1, SystemColors.Window);
            }
            else if (mcolor.IsBackGround)
            {
                labelIndex1.Text = GlobalizedDictionary.Dictionary["BackGround"];
                SetLabelColor(labelIndex1, SystemColors.Window);
            }
            else if (mcolor.IsForGround)
            {
                labelIndex1.Text = GlobalizedDictionary.Dictionary["Foreground"];
                SetLabelColor(labelIndex1, SystemColors.Window);
            }
            else 
            {
                short cint = mcolor.ColorIndex;
                // Index 0 to 8 selects in the standard strip, 249 to 254 in the gray strip, and
                // anything else, such as 9 to 248 or 255, in the main palette; for example 5 goes
                // to SPallete and 250 to GPallete.
                if (cint > -1 && cint < 9)
                {
                    SPallete.mSelIndex = cint;
                }
                else if (cint > 248 && cint < 255)
                {
                    GPallete.mSelIndex = cint;
                }
                else
                {
                    Pallete.mSelIndex = cint;
                }
                // Keeps labelIndex1_TextChanged from re-parsing the number just written into the
                // label.
                flag = true;
                SetLabelColorIndex(labelIndex1, mcolor.ColorIndex, false);
                flag = false;
            }

            // Setting SelectedIndex raises SelectedIndexChanged only when the index actually
            // changes, so the handler is also called directly to be sure the true color tab is
            // filled.
            if (mcolor.ColorFlag == vdColor.ColorType.ByColor)
            {
                tabColor.SelectedIndex = 1;
                labelColor.BackColor = mcolor.SystemColor;
                tabColor_SelectedIndexChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// (for internal use only)
        /// </summary>
        public vdColor MyColor
        {
            set
            {
                // Replaces mcolor without refreshing any control or prevColor, unlike SelectColor.
                mcolor = value;
            }
            get
            {
                return mcolor;
            }
        }

        /// <summary>
        /// Shared default palette assigned by the main constructor to colors that have none.
        /// </summary>
        public static vdPalette gPalette = new vdPalette();
        private TabControl tabColor;
        private TabPage tabIndexColor;
        private TabPage tabTrueColor;
        private Label labelPalete;
        private Button buttonBL;
        private Button buttonBB;
        private Label label1;
        private vdPaletteControl Pallete;
        private vdPaletteControl SPallete;
        private vdPaletteControl GPallete;
        private Label labelMouseIndex;
        private Label labelRGB;
        private Label label2;
        private HSLColor HSLpalette;
        private Label label4;
        private Label label3;
        private Label label5;
        private NumericUpDown nLum;
        private NumericUpDown nSat;
        private NumericUpDown nHue;
        private Label labelColor;
        private Button buttonCancelPalette;
        private Button buttonOKPalette;
        private Button buttonCancelHSL;
        private Button buttonOKHSL;
        private Button buttonForGround;
        private TextBox labelIndex1;
        private NumericUpDown nAlpha;
        private Label label7;
        private Label label8;
        private TextBox textRGB;

        private System.ComponentModel.Container components;
        /// <summary>
        /// True while the code itself sets control values; the ValueChanged and TextChanged
        /// handlers return at once while it is set.
        /// </summary>
        private bool flag;
        
        /// <summary>
        /// Designer layout with tab 0 for index colors and tab 1 for true color. The texts set here
        /// are overwritten by the localized ones, and AutoScaleMode None leaves the pixel sizes
        /// unscaled.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabColor = new System.Windows.Forms.TabControl();
            this.tabIndexColor = new System.Windows.Forms.TabPage();
            this.labelIndex1 = new System.Windows.Forms.TextBox();
            this.buttonForGround = new System.Windows.Forms.Button();
            this.buttonCancelPalette = new System.Windows.Forms.Button();
            this.buttonOKPalette = new System.Windows.Forms.Button();
            this.labelRGB = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelMouseIndex = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBB = new System.Windows.Forms.Button();
            this.buttonBL = new System.Windows.Forms.Button();
            this.labelPalete = new System.Windows.Forms.Label();
            this.tabTrueColor = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.nAlpha = new System.Windows.Forms.NumericUpDown();
            this.label8 = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.textRGB = new System.Windows.Forms.TextBox();
            this.buttonCancelHSL = new System.Windows.Forms.Button();
            this.buttonOKHSL = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.nLum = new System.Windows.Forms.NumericUpDown();
            this.nSat = new System.Windows.Forms.NumericUpDown();
            this.nHue = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SPallete = new MiviTro.Professional.vdObjects.vdPaletteControl();
            this.Pallete = new MiviTro.Professional.vdObjects.vdPaletteControl();
            this.GPallete = new MiviTro.Professional.vdObjects.vdPaletteControl();
            this.HSLpalette = new MiviTro.Professional.vdObjects.HSLColor();
            this.tabColor.SuspendLayout();
            this.tabIndexColor.SuspendLayout();
            this.tabTrueColor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nAlpha)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nLum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nSat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nHue)).BeginInit();
            this.SuspendLayout();
            // 
            // tabColor
            // 
            this.tabColor.Controls.Add(this.tabIndexColor);
            this.tabColor.Controls.Add(this.tabTrueColor);
            this.tabColor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabColor.Location = new System.Drawing.Point(0, 0);
            this.tabColor.Name = "tabColor";
            this.tabColor.SelectedIndex = 0;
            this.tabColor.Size = new System.Drawing.Size(395, 426);
            this.tabColor.TabIndex = 0;
            this.tabColor.SelectedIndexChanged += new System.EventHandler(this.tabColor_SelectedIndexChanged);
            // 
            // tabIndexColor
            // 
            this.tabIndexColor.BackColor = System.Drawing.Color.Transparent;
            this.tabIndexColor.Controls.Add(this.SPallete);
            this.tabIndexColor.Controls.Add(this.Pallete);
            this.tabIndexColor.Controls.Add(this.GPallete);
            this.tabIndexColor.Controls.Add(this.labelIndex1);
            this.tabIndexColor.Controls.Add(this.buttonForGround);
            this.tabIndexColor.Controls.Add(this.buttonCancelPalette);
            this.tabIndexColor.Controls.Add(this.buttonOKPalette);
            this.tabIndexColor.Controls.Add(this.labelRGB);
            this.tabIndexColor.Controls.Add(this.label2);
            this.tabIndexColor.Controls.Add(this.labelMouseIndex);
            this.tabIndexColor.Controls.Add(this.label1);
            this.tabIndexColor.Controls.Add(this.buttonBB);
            this.tabIndexColor.Controls.Add(this.buttonBL);
            this.tabIndexColor.Controls.Add(this.labelPalete);
            this.tabIndexColor.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tabIndexColor.Location = new System.Drawing.Point(4, 29);
            this.tabIndexColor.Name = "tabIndexColor";
            this.tabIndexColor.Padding = new System.Windows.Forms.Padding(3);
            this.tabIndexColor.Size = new System.Drawing.Size(387, 393);
            this.tabIndexColor.TabIndex = 0;
            // 
            // labelIndex1
            // 
            this.labelIndex1.Location = new System.Drawing.Point(149, 295);
            this.labelIndex1.Name = "labelIndex1";
            this.labelIndex1.Size = new System.Drawing.Size(222, 26);
            this.labelIndex1.TabIndex = 0;
            this.labelIndex1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.labelIndex1.TextChanged += new System.EventHandler(this.labelIndex1_TextChanged);
            this.labelIndex1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.labelIndex1_KeyUp);
            // 
            // buttonForGround
            // 
            this.buttonForGround.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonForGround.AutoSize = true;
            this.buttonForGround.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonForGround.Location = new System.Drawing.Point(250, 205);
            this.buttonForGround.Name = "buttonForGround";
            this.buttonForGround.Size = new System.Drawing.Size(121, 35);
            this.buttonForGround.TabIndex = 1;
            this.buttonForGround.Text = "Forground";
            this.buttonForGround.Click += new System.EventHandler(this.buttonForGround_Click);
            // 
            // buttonCancelPalette
            // 
            this.buttonCancelPalette.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancelPalette.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonCancelPalette.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.buttonCancelPalette.Location = new System.Drawing.Point(282, 346);
            this.buttonCancelPalette.Name = "buttonCancelPalette";
            this.buttonCancelPalette.Size = new System.Drawing.Size(89, 35);
            this.buttonCancelPalette.TabIndex = 5;
            this.buttonCancelPalette.Text = "Cancel";
            this.buttonCancelPalette.Click += new System.EventHandler(this.buttonCancelPalette_Click);
            // 
            // buttonOKPalette
            // 
            this.buttonOKPalette.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOKPalette.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonOKPalette.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.buttonOKPalette.Location = new System.Drawing.Point(206, 346);
            this.buttonOKPalette.Name = "buttonOKPalette";
            this.buttonOKPalette.Size = new System.Drawing.Size(70, 35);
            this.buttonOKPalette.TabIndex = 4;
            this.buttonOKPalette.Text = "Ok";
            this.buttonOKPalette.Click += new System.EventHandler(this.buttonOKPalette_Click);
            // 
            // labelRGB
            // 
            this.labelRGB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelRGB.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelRGB.Location = new System.Drawing.Point(188, 171);
            this.labelRGB.Name = "labelRGB";
            this.labelRGB.Size = new System.Drawing.Size(183, 27);
            this.labelRGB.TabIndex = 14;
            this.labelRGB.Text = "rgb";
            this.labelRGB.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label2.Location = new System.Drawing.Point(6, 171);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(89, 20);
            this.label2.TabIndex = 13;
            this.label2.Text = "Index Color";
            // 
            // labelMouseIndex
            // 
            this.labelMouseIndex.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelMouseIndex.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelMouseIndex.Location = new System.Drawing.Point(126, 171);
            this.labelMouseIndex.Name = "labelMouseIndex";
            this.labelMouseIndex.Size = new System.Drawing.Size(34, 27);
            this.labelMouseIndex.TabIndex = 12;
            this.labelMouseIndex.Text = "index";
            this.labelMouseIndex.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label1.Location = new System.Drawing.Point(11, 295);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 20);
            this.label1.TabIndex = 10;
            this.label1.Text = "Selected Color";
            // 
            // buttonBB
            // 
            this.buttonBB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBB.AutoSize = true;
            this.buttonBB.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonBB.Location = new System.Drawing.Point(250, 248);
            this.buttonBB.Name = "buttonBB";
            this.buttonBB.Size = new System.Drawing.Size(121, 35);
            this.buttonBB.TabIndex = 3;
            this.buttonBB.Text = "By Block";
            this.buttonBB.Click += new System.EventHandler(this.buttonBB_Click);
            // 
            // buttonBL
            // 
            this.buttonBL.AutoSize = true;
            this.buttonBL.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonBL.Location = new System.Drawing.Point(149, 248);
            this.buttonBL.Name = "buttonBL";
            this.buttonBL.Size = new System.Drawing.Size(80, 35);
            this.buttonBL.TabIndex = 2;
            this.buttonBL.Text = "By Layer";
            this.buttonBL.Click += new System.EventHandler(this.buttonBL_Click);
            // 
            // labelPalete
            // 
            this.labelPalete.AutoSize = true;
            this.labelPalete.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelPalete.Location = new System.Drawing.Point(3, 3);
            this.labelPalete.Name = "labelPalete";
            this.labelPalete.Size = new System.Drawing.Size(59, 20);
            this.labelPalete.TabIndex = 0;
            this.labelPalete.Text = "Palette";
            // 
            // tabTrueColor
            // 
            this.tabTrueColor.Controls.Add(this.label7);
            this.tabTrueColor.Controls.Add(this.nAlpha);
            this.tabTrueColor.Controls.Add(this.label8);
            this.tabTrueColor.Controls.Add(this.labelColor);
            this.tabTrueColor.Controls.Add(this.textRGB);
            this.tabTrueColor.Controls.Add(this.buttonCancelHSL);
            this.tabTrueColor.Controls.Add(this.buttonOKHSL);
            this.tabTrueColor.Controls.Add(this.label5);
            this.tabTrueColor.Controls.Add(this.nLum);
            this.tabTrueColor.Controls.Add(this.nSat);
            this.tabTrueColor.Controls.Add(this.nHue);
            this.tabTrueColor.Controls.Add(this.label4);
            this.tabTrueColor.Controls.Add(this.label3);
            this.tabTrueColor.Controls.Add(this.HSLpalette);
            this.tabTrueColor.Location = new System.Drawing.Point(4, 29);
            this.tabTrueColor.Name = "tabTrueColor";
            this.tabTrueColor.Padding = new System.Windows.Forms.Padding(3);
            this.tabTrueColor.Size = new System.Drawing.Size(387, 393);
            this.tabTrueColor.TabIndex = 1;
            this.tabTrueColor.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.label7.AutoEllipsis = true;
            this.label7.AutoSize = true;
            this.label7.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label7.Location = new System.Drawing.Point(155, 247);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(95, 20);
            this.label7.TabIndex = 19;
            this.label7.Text = "Transparent";
            // 
            // nAlpha
            // 
            this.nAlpha.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.nAlpha.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nAlpha.Location = new System.Drawing.Point(286, 241);
            this.nAlpha.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.nAlpha.Name = "nAlpha";
            this.nAlpha.Size = new System.Drawing.Size(85, 26);
            this.nAlpha.TabIndex = 4;
            this.nAlpha.ValueChanged += new System.EventHandler(this.nAlpha_ValueChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label8.Location = new System.Drawing.Point(9, 296);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(57, 20);
            this.label8.TabIndex = 20;
            this.label8.Text = "R,G,B:";
            // 
            // labelColor
            // 
            this.labelColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelColor.ForeColor = System.Drawing.SystemColors.WindowText;
            this.labelColor.Location = new System.Drawing.Point(282, 286);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(89, 30);
            this.labelColor.TabIndex = 7;
            this.labelColor.Text = "labelColor";
            // 
            // textRGB
            // 
            this.textRGB.Location = new System.Drawing.Point(107, 290);
            this.textRGB.Name = "textRGB";
            this.textRGB.Size = new System.Drawing.Size(143, 26);
            this.textRGB.TabIndex = 0;
            this.textRGB.TextChanged += new System.EventHandler(this.textRGB_TextChanged);
            // 
            // buttonCancelHSL
            // 
            this.buttonCancelHSL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancelHSL.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonCancelHSL.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.buttonCancelHSL.Location = new System.Drawing.Point(282, 346);
            this.buttonCancelHSL.Name = "buttonCancelHSL";
            this.buttonCancelHSL.Size = new System.Drawing.Size(89, 35);
            this.buttonCancelHSL.TabIndex = 6;
            this.buttonCancelHSL.Text = "Cancel";
            this.buttonCancelHSL.Click += new System.EventHandler(this.buttonCancelHSL_Click);
            // 
            // buttonOKHSL
            // 
            this.buttonOKHSL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOKHSL.ForeColor = System.Drawing.SystemColors.WindowText;
            this.buttonOKHSL.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.buttonOKHSL.Location = new System.Drawing.Point(206, 346);
            this.buttonOKHSL.Name = "buttonOKHSL";
            this.buttonOKHSL.Size = new System.Drawing.Size(70, 35);
            this.buttonOKHSL.TabIndex = 5;
            this.buttonOKHSL.Text = "Ok";
            this.buttonOKHSL.Click += new System.EventHandler(this.buttonOKHSL_Click);
            // 
            // label5
            // 
            this.label5.AutoEllipsis = true;
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label5.Location = new System.Drawing.Point(144, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(20, 20);
            this.label5.TabIndex = 6;
            this.label5.Text = "S";
            // 
            // nLum
            // 
            this.nLum.Location = new System.Drawing.Point(289, 27);
            this.nLum.Name = "nLum";
            this.nLum.Size = new System.Drawing.Size(81, 26);
            this.nLum.TabIndex = 3;
            this.nLum.ValueChanged += new System.EventHandler(this.nLum_ValueChanged);
            // 
            // nSat
            // 
            this.nSat.Location = new System.Drawing.Point(149, 28);
            this.nSat.Name = "nSat";
            this.nSat.Size = new System.Drawing.Size(81, 26);
            this.nSat.TabIndex = 2;
            this.nSat.ValueChanged += new System.EventHandler(this.nSat_ValueChanged);
            // 
            // nHue
            // 
            this.nHue.Location = new System.Drawing.Point(9, 28);
            this.nHue.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nHue.Name = "nHue";
            this.nHue.Size = new System.Drawing.Size(81, 26);
            this.nHue.TabIndex = 1;
            this.nHue.ValueChanged += new System.EventHandler(this.nHue_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoEllipsis = true;
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label4.Location = new System.Drawing.Point(280, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(18, 20);
            this.label4.TabIndex = 2;
            this.label4.Text = "L";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.WindowText;
            this.label3.Location = new System.Drawing.Point(12, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(21, 20);
            this.label3.TabIndex = 1;
            this.label3.Text = "H";
            // 
            // SPallete
            // 
            this.SPallete.Cursor = System.Windows.Forms.Cursors.Cross;
            this.SPallete.Location = new System.Drawing.Point(6, 212);
            this.SPallete.Name = "SPallete";
            this.SPallete.Palette = null;
            this.SPallete.Size = new System.Drawing.Size(209, 28);
            this.SPallete.Style = MiviTro.Professional.vdObjects.PaleteStyle.Standard;
            this.SPallete.TabIndex = 19;
            this.SPallete.TabStop = false;
            // 
            // Pallete
            // 
            this.Pallete.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Pallete.Cursor = System.Windows.Forms.Cursors.Cross;
            this.Pallete.Location = new System.Drawing.Point(6, 26);
            this.Pallete.Name = "Pallete";
            this.Pallete.Palette = null;
            this.Pallete.Size = new System.Drawing.Size(365, 132);
            this.Pallete.Style = MiviTro.Professional.vdObjects.PaleteStyle.AllColors;
            this.Pallete.TabIndex = 8;
            this.Pallete.TabStop = false;
            // 
            // GPallete
            // 
            this.GPallete.Cursor = System.Windows.Forms.Cursors.Cross;
            this.GPallete.Location = new System.Drawing.Point(6, 255);
            this.GPallete.Name = "GPallete";
            this.GPallete.Palette = null;
            this.GPallete.Size = new System.Drawing.Size(132, 28);
            this.GPallete.Style = MiviTro.Professional.vdObjects.PaleteStyle.GrayShades;
            this.GPallete.TabIndex = 20;
            this.GPallete.TabStop = false;
            // 
            // HSLpalette
            // 
            this.HSLpalette.CurentColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.HSLpalette.Hue = int.MinValue;
            this.HSLpalette.Location = new System.Drawing.Point(-19, 65);
            this.HSLpalette.Luminance = 200;
            this.HSLpalette.Name = "HSLpalette";
            this.HSLpalette.Saturation = -2147483600;
            this.HSLpalette.Size = new System.Drawing.Size(390, 161);
            this.HSLpalette.TabIndex = 0;
            this.HSLpalette.TabStop = false;
            // 
            // vdColorSelectionControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tabColor);
            this.Name = "vdColorSelectionControl";
            this.Size = new System.Drawing.Size(395, 426);
            this.tabColor.ResumeLayout(false);
            this.tabIndexColor.ResumeLayout(false);
            this.tabIndexColor.PerformLayout();
            this.tabTrueColor.ResumeLayout(false);
            this.tabTrueColor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nAlpha)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nLum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nSat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nHue)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Clears all strips because By Layer has no palette index. The label assignment runs
        /// FixMcolor through TextChanged, and ByLayer is then set directly as well.
        /// </summary>
        private void buttonBL_Click(object sender, EventArgs e)
        {
            SPallete.ClearSelection();
            GPallete.ClearSelection();
            Pallete.ClearSelection();

            labelIndex1.Text = GlobalizedDictionary.Dictionary["By Layer"];
            SetLabelColor(labelIndex1, SystemColors.Window);

            mcolor.ByLayer = true;
        }

        private void buttonBB_Click(object sender, EventArgs e)
        {
            SPallete.ClearSelection();
            GPallete.ClearSelection();
            Pallete.ClearSelection();
            
            labelIndex1.Text = GlobalizedDictionary.Dictionary["By Block"];
            SetLabelColor(labelIndex1, SystemColors.Window);

            mcolor.ByBlock = true;
        }

        /// <summary>
        /// Same sequence as By Layer, but it sets IsForGround.
        /// </summary>
        private void buttonForGround_Click(object sender, EventArgs e)
        {
            SPallete.ClearSelection();
            GPallete.ClearSelection();
            Pallete.ClearSelection();

            labelIndex1.Text = GlobalizedDictionary.Dictionary["Foreground"];
            SetLabelColor(labelIndex1, SystemColors.Window);

            mcolor.IsForGround = true;
        }

        private void tabColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (tabColor.SelectedIndex)
            {
                    
                case 0:
                    {
                        // Returning to the index tab snaps mcolor to its nearest palette index, so
                        // a true color chosen on tab 1 becomes the closest indexed color.
                        Pallete.ClearSelection();
                        SPallete.ClearSelection();
                        GPallete.ClearSelection();
                        mcolor.ColorIndex = mcolor.GetNearestPaletteIndex();
                        SelectColor(mcolor,false);
                    }break;
                case 1:
                    // Fills the picker, up-downs, swatch and RGB text from mcolor under flag so
                    // none of their handlers write back into mcolor.
                    flag = true;
                    HSLpalette.SelectFromColor(mcolor.SystemColor);
                    nHue.Value = HSLpalette.Hue;
                    nSat.Value = HSLpalette.Saturation;
                    nLum.Value = HSLpalette.Luminance;
                    nAlpha.Value = Alpha;
                    labelColor.BackColor = HSLpalette.CurentColor;
                    textRGB.Text = string.Format("{0},{1},{2}", HSLpalette.CurentColor.R, HSLpalette.CurentColor.G, HSLpalette.CurentColor.B);
                    flag = false;
                    break;
            }
        }

        /// <summary>
        /// Skipped under flag. Otherwise the picker takes the new hue and computes CurentColor,
        /// which goes to the swatch and mcolor, and then the saved Alpha is reapplied. The
        /// saturation and luminance handlers below follow the same steps.
        /// </summary>
        private void nHue_ValueChanged(object sender, EventArgs e)
        {
            if (flag)
                return;
            HSLpalette.Hue = (int)nHue.Value;
            labelColor.BackColor = HSLpalette.CurentColor;
            mcolor.FromSystemColor(HSLpalette.CurentColor);           
            mcolor.AlphaBlending = Alpha;
        }

        private void nSat_ValueChanged(object sender, EventArgs e)
        {
            if (flag)
                return;
            HSLpalette.Saturation = (int)nSat.Value;
            labelColor.BackColor = HSLpalette.CurentColor;
            mcolor.FromSystemColor(HSLpalette.CurentColor);
            mcolor.AlphaBlending = Alpha;
        }

        private void nLum_ValueChanged(object sender, EventArgs e)
        {
            if (flag)
                return;
            HSLpalette.Luminance = (int)nLum.Value;
            labelColor.BackColor = HSLpalette.CurentColor;
            mcolor.FromSystemColor(HSLpalette.CurentColor);            
            mcolor.AlphaBlending = Alpha;
        }

        /// <summary>
        /// Raises with the current index even when mcolor is in a By Layer, By Block or Foreground
        /// mode.
        /// </summary>
        private void buttonOKPalette_Click(object sender, EventArgs e)
        {
            if (editorService != null)
                    editorService.CloseDropDown();
            UserResult = DialogResult.OK;
            onSelectColor(mcolor.ColorIndex);
            
        }

        private void buttonCancelPalette_Click(object sender, EventArgs e)
        {
            Pallete.ClearSelection();
            SPallete.ClearSelection();
            GPallete.ClearSelection();
            // Restores mcolor before the event is raised, so subscribers see the original index
            // together with Cancel.
            mcolor.CopyFrom(prevColor);
            if (editorService != null)
                    editorService.CloseDropDown();
            UserResult = DialogResult.Cancel;
            onSelectColor(mcolor.ColorIndex);
        }

        private void buttonOKHSL_Click(object sender, EventArgs e)
        {
            if (editorService != null)
                    editorService.CloseDropDown();
            UserResult = DialogResult.OK;
            // Applies the RGB text before raising the event. If parsing fails, mcolor keeps the
            // values set by the HSL edits.
            ParseRGBColor();
            onSelectColor(mcolor.ColorIndex);
        }

        private void buttonCancelHSL_Click(object sender, EventArgs e)
        {
            // Unlike the palette Cancel, this leaves the strip selections as they are.
            mcolor.CopyFrom(prevColor);
            if (editorService != null)
                    editorService.CloseDropDown();
            UserResult = DialogResult.Cancel;
            onSelectColor(mcolor.ColorIndex);
        }

        /// <summary>
        /// Enter re-runs FixMcolor on the current text, which TextChanged already applies on each
        /// edit unless flag is set.
        /// </summary>
        private void labelIndex1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                FixMcolor();
            }
        }
        /// <summary>
        /// Localized mode names are matched first, ignoring case; any other text is read as an
        /// index.
        /// </summary>
        private void FixMcolor()
        {
            var text = labelIndex1.Text;
            if (labelIndex1.Text.ToLower() == GlobalizedDictionary.Dictionary["By Layer"].ToLower())
            {
                mcolor.ByLayer = true;
                return;
            }
            else if (labelIndex1.Text.ToLower() == GlobalizedDictionary.Dictionary["By Block"].ToLower())
            {
                mcolor.ByBlock = true;
                return;
            }
            else if (labelIndex1.Text.ToLower() == GlobalizedDictionary.Dictionary["BackGround"].ToLower())
            {
                mcolor.IsBackGround = true;
                return;
            }
            else if (labelIndex1.Text.ToLower() == GlobalizedDictionary.Dictionary["ForeGround"].ToLower())
            {
                mcolor.IsForGround = true;
                return;
            }

            try
            {
                // Only 0 to 255 is stored. "300" parses but is ignored, while "70000" or "abc"
                // throws and is swallowed, leaving mcolor unchanged.
                short colorIndex = Int16.Parse(text);
                if (colorIndex > -1 && colorIndex < 256)
                {
                    mcolor.ColorIndex = (short)colorIndex;
                }
            }
            catch
            {
            }
        }

        private void labelIndex1_TextChanged(object sender, EventArgs e)
        {
            if (flag)
                return;
            FixMcolor();
        }

        /// <summary>
        /// Rebuilds mcolor from the picker's color, then stores the new alpha both in Alpha, for
        /// later HSL edits, and in mcolor.
        /// </summary>
        private void nAlpha_ValueChanged(object sender, EventArgs e)
        {
            if (flag)
                return;
            mcolor.FromSystemColor(HSLpalette.CurentColor);
            Alpha = (byte)nAlpha.Value;
            mcolor.AlphaBlending = (byte)nAlpha.Value;
        }
        /// <summary>
        /// Needs exactly three comma-separated integers from 0 to 255; Int32.Parse accepts
        /// surrounding spaces. For example "10, 20, 30" succeeds, while "10,20" and "256,0,0"
        /// return false without changing anything.
        /// </summary>
        private bool ParseRGBColor()
        {
            var text = textRGB.Text.Split(new char[] { ',' });
            if (text.Length != 3)
                return false;
            int r = 0, g = 0, b = 0;
            try
            {
                r = Int32.Parse(text[0]);
                g = Int32.Parse(text[1]);
                b = Int32.Parse(text[2]);
            }
            catch
            {
                return false;
            }
            if (r < 0 || r > 255 || g < 0 || g > 255 || b < 0 || b > 255)
                return false;
            var color = Color.FromArgb(r, g, b);
            HSLpalette.SelectFromColor(color);
            labelColor.BackColor = HSLpalette.CurentColor;
            // flag is not set here, so these assignments can fire the up-down handlers, which
            // write the picker's color into mcolor.
            nHue.Value = HSLpalette.Hue;
            nLum.Value = HSLpalette.Luminance;
            nSat.Value = HSLpalette.Saturation;
            // FromRGB runs last so that mcolor is finally set from the typed components.
            mcolor.FromRGB((byte)r, (byte)g, (byte)b);
            return true;
        }

        private void textRGB_TextChanged(object sender, EventArgs e)
        {
            if (flag)
                return;
            // Parses on every keystroke, so incomplete text such as "12,3" is rejected without
            // changing anything.
            ParseRGBColor();
        }
        protected override void OnParentChanged(EventArgs e)
        {
            // Runs only when ApplyParentColors has the ColorSelection bit and a parent is
            // attached. Parent colors go to this control's children, to the direct children of
            // both tabs (the palette strips included) and to the tabs, but not to deeper
            // descendants.
            var applyColors = (FenberelDialogs.ApplyParentColors & FenberelDialogs.ApplyParentColorsEnum.ColorSelection) == FenberelDialogs.ApplyParentColorsEnum.ColorSelection;
            if (this.Parent != null && applyColors)
            {
                foreach(System.Windows.Forms.Control control in this.Controls)
                {
                    control.BackColor = this.Parent.BackColor;
                    control.ForeColor = this.Parent.ForeColor;
                }
                foreach (System.Windows.Forms.Control control in this.tabIndexColor.Controls)
                {
                    control.BackColor = this.Parent.BackColor;
                    control.ForeColor = this.Parent.ForeColor;
                }
                foreach (System.Windows.Forms.Control control in this.tabTrueColor.Controls)
                {
                    control.BackColor = this.Parent.BackColor;
                    control.ForeColor = this.Parent.ForeColor;
                }
                this.tabTrueColor.BackColor = this.Parent.BackColor;
                this.tabIndexColor.BackColor = this.Parent.BackColor;
                this.tabIndexColor.ForeColor = this.Parent.ForeColor;
                this.tabTrueColor.ForeColor = this.Parent.ForeColor;
                this.tabColor.BackColor = this.Parent.BackColor;
                this.tabColor.ForeColor = this.Parent.ForeColor;
            }
            base.OnParentChanged(e);
        }
    }

}
