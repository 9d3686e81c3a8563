/*
 * Keeps a table of print styles for a vdPrint, with the dialog and property-grid editor that
 * change it, and the converters and printer cache used by printer properties. vdPrintStyleTable
 * fills itself with 255 vdPrintStyle entries in SetOwner when empty. It pushes them into a
 * vdGdiPenStyles palette for rendering, serializes its name and styles, and imports or exports ctb
 * files through Reflections. vdCollectionEditorPrintStyles is the dialog opened by
 * ShowDialogEditor and by vdPrintStyleTableEditor, and its Reset, Import, Export and Close buttons
 * act on that same table. GlobalPrinters caches per-printer margins, resolutions and papers in
 * PrinterPropertiesRange objects.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Professional.Utilities;
using System.Drawing.Printing;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdObjects
{
    [Guid("4D755637-4C2D-4d4b-AA5B-6D165F126B12")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdPrintStyleTable))]
    [ComVisible(true)]
    [Editor(typeof(vdPrintStyleTableEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class vdPrintStyleTable : IVDSerialise, IvdPrintStyleTable, IEnumerable
    {
        /// <summary>
        /// Owning printer, null until SetOwner runs; Name and Import fall back to mName alone while
        /// it is null.
        /// </summary>
        vdPrint mprinter;
        /// <summary>
        /// Holds the file name of the ctb file which was exported or imported. 
        /// </summary>
        internal string mName = "";
        /// <summary>
        /// Styles addressed by index; SetOwner and setIndex keep entry i tied to index i.
        /// </summary>
        vdArray<vdPrintStyle> mstyles = new vdArray<vdPrintStyle>();

        /// <summary>
        /// Constructor of the class. 
        /// </summary>
        public vdPrintStyleTable()
        {

        }

        /// <summary>
        /// Shows the editor dialog of this table. 
        /// </summary>
        public DialogResult ShowDialogEditor(object owner)
        { 
            // The dialog edits this table in place, so any Reset or Import done in it changes this
            // object directly.
            vdCollectionEditorPrintStyles editor = new vdCollectionEditorPrintStyles(this);
            return editor.ShowDialog(owner as IWin32Window);
        }

        /// <summary>
        /// Sets the printer that owns this table and creates its styles. 
        /// </summary>
        internal void SetOwner(vdPrint printer)
        {
            mprinter = printer;
            // New styles are created only on an empty table, so a table already filled by
            // DeSerialize or an earlier call keeps its entries. The loop below then expects at
            // least 255 entries to be present.
            if (mstyles.Count == 0)
            {
                for (int i = 0; i < 255; i++)
                    mstyles.AddItem(new vdPrintStyle());
            }
            // Every entry is re-indexed on each call, including deserialized ones, so each style
            // knows its position and its owning table.
            for (int i = 0; i < 255; i++)
                mstyles[i].setIndex(i, this);

        }
        internal void CopyFrom(vdPrintStyleTable from)
        {
            if (from == null)
                return;
            mName = from.mName;

            // Copies by from's count into existing entries, so this table must already hold at
            // least that many styles, as after SetOwner. No entries are added here.
            for (int i = 0; i < from.mstyles.Count; i++ )
                mstyles[i].CopyFrom(from.mstyles[i]);
            
        }
        /// <summary>
        /// Gets the printer that owns this table. 
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public vdPrint Printer
        {
            get { return mprinter; }
        }
        /// <summary>
        /// Updates the structure that holds all the rendering properties.
        /// </summary>
        public void UpdateRenderPalette(vdGdiPenStyles palette)
        {
        
            if (palette == null)
                return;
            // Only the shorter of the two lists is walked. For example, a 256-entry palette and
            // 255 styles set PrintingExtra on entries 0 to 254 and leave entry 255 unchanged.
            int count = (palette.Count < mstyles.Count) ? (palette.Count) : (mstyles.Count);
            for (int i = 0; i < count; i++)
            {
                // The palette entry keeps a reference to the style itself, so later edits to the
                // style show up in rendering without another call.
                palette[i].PrintingExtra = this.mstyles[i] as IvdPrintStyleValues;
            }
        }
        /// <summary>
        /// Set default values for every value.
        /// </summary>
        public void Initialize()
        {
            // Clearing mName makes Name fall back to its derived document-and-layout name.
            mName = "";
            for (int i = 0; i < mstyles.Count; i++)
                mstyles[i].Initialize();
        }
        [System.ComponentModel.Browsable(false)]
        public int Count
        {
            get { return mstyles.Count; }
        }
        [System.ComponentModel.Browsable(false)]
        public vdPrintStyle this[int index]
        {
            get
            {
                return mstyles[index];
            }
        }

        /// <summary>
        /// Gets true if this table has not any property changed from default values.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // A table with no styles counts as empty; one non-empty style is enough to return
                // false.
                for (int i = 0; i < mstyles.Count; i++)
                    if (!mstyles[i].IsEmpty)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Import an ctb file to this PrintStyle Table
        /// </summary>
        public int Import(string name)
        {
            // A result of zero or less counts as success; any positive result leaves mName
            // untouched and is handed back to the caller.
            int err = Reflections.ImportPrintStyle(this, name);
            if (err <= 0)
            {
                if (mprinter != null && mprinter.Document != null)
                {
                    string name1 = Path.GetFileName(name);
                    string full;
                    // The bare file name is kept when the document can locate it by that name. For
                    // example, C:\styles\mono.ctb becomes mono.ctb if FindFile finds mono.ctb, and
                    // the full path is kept otherwise.
                    bool ok = mprinter.Document.FindFile(name1, out full);
                    if (ok)
                        mName = name1;
                    else
                        mName = name;
                }
                else
                    mName = name;

            }
            return err;
            
        }
        /// <summary>
        /// Export this PrintStyle Table to another ctb file.
        /// </summary>
        public int Export(string DirectoryName)
        {
            // The target file name is not passed here; the dialog supplies it by setting mName
            // before this call.
            return Reflections.ExportPrintStyle(this,DirectoryName);
        }
        /// <summary>
        /// Overrides the string property. 
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Holds the file name of the ctb file which was exported or imported. 
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            get
            {
                // With no stored name, a name is derived from the document and the layout. A
                // document plan.vdml on layout Model gives plan_Model.ctb.
                if (mName == "" && mprinter != null && mprinter.Document != null)
                    return Path.GetFileNameWithoutExtension(mprinter.Document.FileName) + '_' + mprinter.Layout.Name + ".ctb";
                return mName;
            }
        }

        #region IVDSerialization Members

        public void Serialize(Serializer serializer)
        {
            // The name is written before the styles; DeSerialize accepts the Name field and passes
            // every other field to the style array.
            serializer.Serialize(mName, "Name");
            mstyles.Serialize(serializer );
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "Name")
                mName = (string)value;
            else
                return mstyles.DeSerialize(deserializer, fieldname, value);
            return true;
        }
        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mstyles.GetEnumerator();
        }

        #endregion

        
    }
    internal class vdPrintStyleTableEditor : vdCollectionDialogEditorNOSorted
    {
        /// <summary>
        /// Property-grid entry point; it opens the same dialog as ShowDialogEditor through the
        /// grid's editor service.
        /// </summary>
        public override void ShowDialog(System.Windows.Forms.Design.IWindowsFormsEditorService editorService, object value)
        {
            vdCollectionEditorPrintStyles editor = new vdCollectionEditorPrintStyles(value as vdPrintStyleTable);
            editorService.ShowDialog(editor);
        }
    }
    internal class vdCollectionEditorPrintStyles : MiviTro.Generics.vdCollectionEditor
    {
        Button resetbtn;
        Button importbtn;
        Button exportbtn;
        Button closebtn;
        /// <summary>
        /// Base layout unit in pixels. Buttons are 2 units high, and gaps and the bottom strip are
        /// 3 units, so 24 and 36 pixels.
        /// </summary>
        int btnsize = 12;
        vdPrintStyleTable mPSTable;
        public vdCollectionEditorPrintStyles(vdPrintStyleTable pstable)
            : base(pstable,false)
        {
            mPSTable = (pstable as vdPrintStyleTable);
        }


        private void resetbtn_Click(object sender, EventArgs e)
        {
            // Every style and the name go back to defaults, and ReFill then reloads the list so
            // the dialog shows the reset values.
            mPSTable.Initialize();
            base.ReFill();
            this.Text = GlobalizedDictionary.Dictionary["Printer Styles Table"];
            // The title shows the table name unless the name is empty or "none" in any letter
            // case; the same rule is used after Import and on load.
            if (mPSTable != null && mPSTable.mName != "" && (!mPSTable.mName.Equals("none", StringComparison.InvariantCultureIgnoreCase)))
                this.Text += " :" + mPSTable.mName;
        }
        private void closebtn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        private void importbtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "CTB Files(*.ctb)|*.ctb||";
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The list is refilled only after a file was chosen; the title below is rebuilt
                // either way, so it picks up any new mName.
                mPSTable.Import(dlg.FileName);
                base.ReFill();
            }
            this.Text = GlobalizedDictionary.Dictionary["Printer Styles Table"];
            if (mPSTable != null && mPSTable.mName != "" && (!mPSTable.mName.Equals("none", StringComparison.InvariantCultureIgnoreCase)))
                this.Text += " :" + mPSTable.mName;

        }
        private void exportbtn_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "CTB Files(*.ctb)|*.ctb||";
            dlg.FileName = mPSTable.Name;
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                string name = System.IO.Path.GetDirectoryName(dlg.FileName);
                string fle = System.IO.Path.GetFileName(dlg.FileName);
                // Export takes only the directory, so the chosen file name reaches it through
                // mName. The old value is restored afterwards so exporting does not rename the
                // table.
                string tempName=mPSTable.mName ;
                mPSTable.mName = fle;
                mPSTable.Export(name);
                mPSTable.mName = tempName;
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first, and the title is set after it.
            base.OnLoad(e);
            this.Text = GlobalizedDictionary.Dictionary["Printer Styles Table"];
            if (mPSTable != null && mPSTable.mName != "" && (!mPSTable.mName.Equals("none", StringComparison.InvariantCultureIgnoreCase)))
                this.Text += " :" + mPSTable.mName;
        }
        public override void OnInitialize()
        {
            base.OnInitialize();
            this.SuspendLayout();
            // Every non-button control is shortened by 36 pixels to free a strip at the bottom for
            // the new buttons.
            foreach (System.Windows.Forms.Control ctrl in this.Controls)
                if (!(ctrl is Button))
                    ctrl.Height -= (3 * btnsize);
            resetbtn = new Button();
            resetbtn.Height = btnsize * 2;
            resetbtn.Text = GlobalizedDictionary.Dictionary["Reset"];
            // The control count before adding is used as the tab index, so the buttons follow
            // existing controls in the order they are added.
            resetbtn.TabIndex = this.Controls.Count;
            resetbtn.AutoSize = true;
            // Reset sits at the bottom left, 12 pixels in and 36 pixels above the bottom, anchored
            // so it stays there when the dialog is resized.
            resetbtn.Location = new System.Drawing.Point(this.btnsize, this.ClientSize.Height - (3 * this.btnsize));
            resetbtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            resetbtn.Click += new EventHandler(this.resetbtn_Click);
            this.Controls.Add(resetbtn);
            closebtn = new Button();
            closebtn.Height = btnsize * 2;
            closebtn.Text = GlobalizedDictionary.Dictionary["Close"];
            // Close is widened to at least its measured text width first, because Import and
            // Export are placed relative to its left edge.
            using (System.Drawing.Graphics graph = this.CreateGraphics())
            {
                System.Drawing.SizeF szf = graph.MeasureString(closebtn.Text, closebtn.Font);
                if (closebtn.Width < (int)szf.Width)
                    closebtn.Width = (int)szf.Width;
            }
            closebtn.TabIndex = this.Controls.Count;
            closebtn.AutoSize = true;
            // Close is aligned to the right edge with a 12 pixel gap. Import goes 36 pixels left
            // of Close, and Export 36 pixels left of Import.
            closebtn.Location = new System.Drawing.Point(this.ClientSize.Width - this.btnsize - closebtn.Width, this.ClientSize.Height - (3 * this.btnsize));
            closebtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closebtn.Click += new EventHandler(closebtn_Click);
            this.Controls.Add(closebtn);
            importbtn = new Button();
            importbtn.Height = btnsize * 2;
            importbtn.Text = GlobalizedDictionary.Dictionary["Import"];
            importbtn.TabIndex = this.Controls.Count;
            importbtn.AutoSize = true;
            importbtn.Location = new System.Drawing.Point(closebtn.Left - 3 * this.btnsize - importbtn.Width, this.ClientSize.Height - (3 * this.btnsize));
            importbtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            importbtn.Click += new EventHandler(importbtn_Click);
            this.Controls.Add(importbtn);
            exportbtn = new Button();
            exportbtn.Height = btnsize *2;
            exportbtn.Text = GlobalizedDictionary.Dictionary["Export"];
            exportbtn.TabIndex = this.Controls.Count;
            exportbtn.AutoSize = true;
            exportbtn.Location = new System.Drawing.Point(importbtn.Left - 3 * this.btnsize -exportbtn.Width, this.ClientSize.Height - (3 * this.btnsize));
            exportbtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            exportbtn.Click += new EventHandler(exportbtn_Click);
            this.Controls.Add(exportbtn);
            this.ResumeLayout(false);
        }


    }
    internal class PrinterNameTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            // Without a context no string conversion is offered.
            if (context == null)
                return false;
            if (sourceType == typeof(string))
                return true;
            return false;
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Any value is taken as its string form, so a name that is not in the list is still
            // accepted.
            return value.ToString();
        }
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            StringArray strlst = new StringArray();
            // An empty collection is the fallback, so if reading the installed printers throws,
            // only the fixed output names below are offered.
            System.Drawing.Printing.PrinterSettings.StringCollection tmp=new System.Drawing.Printing.PrinterSettings.StringCollection(new string[]{});
            try
            {
                tmp = PrinterSettings.InstalledPrinters;
            }
            catch
            {
            }
            foreach (string nm in tmp)
                strlst.Add(nm);
            // These fixed names follow the installed printers, so both kinds appear in one list.
            strlst.Add("MiviTro.PDF");
            strlst.Add("MiviTro.SVG");
            strlst.Add("MiviTro.EMF");
            strlst.Add("MiviTro.VDCL");
            strlst.Add("MiviTro.BMP");
            strlst.Add("MiviTro.PNG");
            strlst.Add("MiviTro.JPG");
            strlst.Add("MiviTro.GIF");
            strlst.Add("MiviTro.TIF");
            strlst.Add("MiviTro.HPG");
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(strlst.ToStringArray());
        }
    }
    //Only for things on Resolution value
    internal class ResolutionTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            if (context == null)
                return false;
            if (sourceType == typeof(string))
                return true;
            return false;
        }
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // A string is mapped the other way, to the numeric value of the named kind, and any
            // other text is returned as it is.
            if (value.GetType() == typeof(string))
            {
                string tmp = value.ToString();
                if (string.Compare(tmp, "High", true) == 0)
                    return ((int)PrinterResolutionKind.High).ToString();
                if (string.Compare(tmp, "Medium", true) == 0)
                    return ((int)PrinterResolutionKind.Medium).ToString();
                if (string.Compare(tmp, "Low", true) == 0)
                    return ((int)PrinterResolutionKind.Low).ToString();
                if (string.Compare(tmp, "Draft", true) == 0)
                    return ((int)PrinterResolutionKind.Draft).ToString();
                return tmp;
            }
            int resol = (int)value ;
            // PrinterResolutionKind values are High -4, Medium -3, Low -2, Draft -1, so anything
            // at or below -4 shows as High. For example, -3 gives Medium, 0 gives 96 and 300 gives
            // 300.
            if (resol <= (int)PrinterResolutionKind.High)
                return "High";
            if (resol == (int)PrinterResolutionKind.Medium)
                return "Medium";
            if (resol == (int)PrinterResolutionKind.Low)
                return "Low";
            if (resol == (int)PrinterResolutionKind.Draft)
                return "Draft";
            if (resol == 0)
                return (96).ToString();
            return resol.ToString();
        }
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (context == null)
                return false;
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string tmp = value.ToString();
            if (string.Compare(tmp, "High", true) == 0)
                return ((int)PrinterResolutionKind.High);
            if (string.Compare(tmp, "Medium", true) == 0)
                return ((int)PrinterResolutionKind.Medium);
            if (string.Compare(tmp, "Low", true) == 0)
                return ((int)PrinterResolutionKind.Low);
            if (string.Compare(tmp, "Draft", true) == 0)
                return ((int)PrinterResolutionKind.Draft);
            // A number must parse as an unsigned integer. Text such as abc, or a negative number,
            // makes the conversion throw and gives 96.
            try
            {
                return (int)(Convert.ToUInt32(tmp));
            }
            catch
            {
                return (int)(96);
            }
        }
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // When a vdPrint is being edited, its own ResolutionsInt is offered; otherwise the
            // four named kinds and a fixed DPI list are offered.
            if (context != null && context.Instance != null && context.Instance is vdPrint)
                return new System.ComponentModel.TypeConverter.StandardValuesCollection((context.Instance as vdPrint).ResolutionsInt);
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(new int[] {
                           (int)PrinterResolutionKind.High ,
                           (int)PrinterResolutionKind.Medium ,
                           (int)PrinterResolutionKind.Low ,
                           (int)PrinterResolutionKind.Draft ,
                           72,
                           96,
                           144 ,
                           300 ,
                           600 ,
                           1200, 
                           2400
                       });
        }
    }
    internal class GlobalPrinters
    {
        /// <summary>
        /// Cache keyed by printer name; an entry is built once per name and reused after that.
        /// </summary>
        Dictionary<string, PrinterPropertiesRange> printers = new Dictionary<string, PrinterPropertiesRange>();
        public GlobalPrinters()
        {
        }
        public PrinterPropertiesRange AddPrinter(PrinterSettings ps)
        {
            // A cached printer is returned without its settings being read again.
            if (printers.ContainsKey(ps.PrinterName))
                return printers[ps.PrinterName];
            PrinterPropertiesRange pr = new PrinterPropertiesRange();
            bool valid = false;
            try
            {
                valid = ps.IsValid;
            }
            catch
            {
            }
            // Invalid printers, and those whose IsValid check throws, give null and are not
            // cached, so a later call will try them again.
            if (!valid)
                return null;
            pr.printername = ps.PrinterName;
            try
            {
                PageSettings pg = ps.DefaultPageSettings;
                System.Drawing.RectangleF rec = pg.PrintableArea;
                pr.hardmargins.Left = (int)pg.HardMarginX;
                pr.hardmargins.Top = (int)pg.HardMarginY;
                // The right and bottom margins are paper size minus printable size minus the left
                // or top margin. For example, width 850, printable 800 and left 25 give a right
                // margin of 25.
                if (rec.Width != 0 && rec.Height != 0)
                {
                    
                    PaperSize szl = pg.PaperSize;
                    // In landscape the paper height is paired with the printable height for the
                    // right margin, and the paper width with the printable width for the bottom
                    // margin.
                    if (!pg.Landscape)
                    {
                        pr.hardmargins.Right = (int)(szl.Width - rec.Width - pr.hardmargins.Left);
                        pr.hardmargins.Bottom = (int)(szl.Height - rec.Height - pr.hardmargins.Top);
                    }
                    else
                    {
                        pr.hardmargins.Right = (int)(szl.Height - rec.Height - pr.hardmargins.Left);
                        pr.hardmargins.Bottom = (int)(szl.Width - rec.Width - pr.hardmargins.Top);
                    }
                }
                else
                {
                    pr.hardmargins.Right = 0;
                    pr.hardmargins.Bottom = 0;
                }
                // A negative result is clamped to zero, so margins are never negative.
                if (pr.hardmargins.Right < 0)
                    pr.hardmargins.Right = 0;
                if (pr.hardmargins.Bottom < 0)
                    pr.hardmargins.Bottom = 0;
                pr.resolutions = ps.PrinterResolutions;
                pr.papers = ps.PaperSizes;
            }
            catch
            {
            }
            // The entry is cached even if reading the page settings threw part way; fields not yet
            // set keep their class defaults.
            printers.Add(pr.printername, pr);
            return pr;
        }
        public PrinterPropertiesRange GetPrinterPropertiesRange(string printername)
        {
            if (printers.ContainsKey(printername))
                return printers[printername];
            // Unknown names get one shared default entry instead of null, so callers always
            // receive a range.
            return PrinterPropertiesRange.defaultPrinterRange ;
        }
    }
    internal class PrinterPropertiesRange
    {
        public string printername = "stddefault";
        /// <summary>
        /// The named kinds have no real DPI, so X and Y are -1; the custom entries carry explicit
        /// square DPI values.
        /// </summary>
        static PrinterSettings.PrinterResolutionCollection stdresolutions = new PrinterSettings.PrinterResolutionCollection(new PrinterResolution[]{
                       new PrinterResolution(){ Kind = PrinterResolutionKind.High, X = -1, Y = -1},
                       new PrinterResolution(){ Kind = PrinterResolutionKind.Medium, X = -1, Y = -1},
                       new PrinterResolution(){ Kind = PrinterResolutionKind.Low, X = -1, Y = -1},
                       new PrinterResolution(){ Kind = PrinterResolutionKind.Draft, X = -1, Y = -1},
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 72, Y= 72 },
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 96, Y= 96 },
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 144, Y= 144 },
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 300, Y= 300 },
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 600, Y= 600 },
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 1200, Y= 1200 },
                       new PrinterResolution(){Kind = PrinterResolutionKind.Custom, X = 2400, Y= 2400 }
                       }
            );
        static PrinterSettings.PaperSizeCollection stdpapers = vdPrint.GetStandardPaperSizes();
        public MARGINS hardmargins = new MARGINS(0,0,0,0);
        /// <summary>
        /// New instances share these static collections by default; AddPrinter replaces them with
        /// the printer's own collections.
        /// </summary>
        public PrinterSettings.PrinterResolutionCollection resolutions = stdresolutions;
        public PrinterSettings.PaperSizeCollection papers = stdpapers;
        /// <summary>
        /// Shared fallback returned by GetPrinterPropertiesRange for printers that are not in the
        /// cache.
        /// </summary>
        public static PrinterPropertiesRange defaultPrinterRange = new PrinterPropertiesRange();
    }
}
