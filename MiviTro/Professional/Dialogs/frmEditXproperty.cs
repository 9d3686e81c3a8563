/*
 * Edits one extended property in a modal dialog. Show gets a form from the dialog helpers and
 * hands it the property. InitializeExtra stores a clone in mXprop. On Load, FillTypeCombo fills
 * the type list and the input boxes from that clone. Changing the type enables either the single
 * value box or the X/Y/Z boxes. OK parses the enabled boxes back into mXprop; Cancel writes
 * nothing. The form's two shared pieces of state are mXprop and the fixed item order of comboBox1,
 * which the fill, toggle and parse steps all index the same way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Resources;
using MiviTro.Serialize;
using System.Security.Permissions;

namespace MiviTro.Professional.Dialogs
{ 
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    [UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    public partial class frmEditXproperty : System.Windows.Forms.Form
    {
        /// <summary>
        /// Working copy that callers read after the dialog closes. It is null from construction
        /// until InitializeExtra gets a property or the Load handler creates a new one, and it
        /// becomes null again after a failed parse.
        /// </summary>
        public vdXProperty mXprop;

        /// <summary>
        /// Button images are set after InitializeComponent because the designer layout creates the
        /// buttons. mXprop starts null, so a form shown without InitializeExtra edits a brand new
        /// property.
        /// </summary>
        public frmEditXproperty()
        {
           InitializeComponent();
           butCancel.Image = ResourcesEx.cancel;
           butOk.Image = ResourcesEx.accept;
           this.mXprop = null;
        }

        /// <summary>
        /// A null argument returns at once and leaves any mXprop already held on the form as it
        /// was.
        /// </summary>
        public void InitializeExtra(vdXProperty xprop)
        {
            // A null property makes FillTypeCombo create a fresh vdXProperty for a new entry.
            if (xprop == null) return;

            // The dialog edits a clone, so a cancel or a parse failure leaves the caller's
            // property untouched. Callers read the result from mXprop.
            this.mXprop = xprop.Clone() as vdXProperty;

        }

        /// <summary>
        /// The fields are filled on Load rather than in the constructor, so the property given to
        /// InitializeExtra after construction is the one shown.
        /// </summary>
        private void frmEditXproperty_Load(object sender, EventArgs e)
        {            
            this.FillTypeCombo();
        }

        /// <summary>
        /// The form comes from getDialogRes rather than being newly constructed. InitializeExtra
        /// runs before ShowDialog so that the Load handler sees mXprop. Callers should check
        /// DialogResult and mXprop on the returned form.
        /// </summary>
        public static frmEditXproperty Show(vdXProperty xprop, vdDocument document)
        {
            frmEditXproperty optDiag = FenberelDialogs.getDialogRes(typeof(frmEditXproperty), document) as frmEditXproperty;
            optDiag.InitializeExtra(xprop);
            FenberelDialogs.ShowDialog(optDiag, document, document != null ? document.ActiveActionControl : null);
            // The form is returned after ShowDialog has ended, so mXprop already holds its final
            // value or null.
            return optDiag;            
        }

        /// <summary>
        /// Item order must match the ids used in this method, in comboBox1_SelectedIndexChanged and
        /// in butOk_Click. Inserting or reordering entries breaks all three mappings.
        /// </summary>
        private void FillTypeCombo()
        {
            // Eleven entries, indices 0 to 10. The trailing numbers are the ids the switch
            // statements below use.
            this.comboBox1.Items.Add("String"); //0
            this.comboBox1.Items.Add("Handle"); //1
            this.comboBox1.Items.Add("Point");  //2
            this.comboBox1.Items.Add("World Pos"); //3
            this.comboBox1.Items.Add("World Disp"); //4
            this.comboBox1.Items.Add("World Dir");  //5
            this.comboBox1.Items.Add("Real");   //6
            this.comboBox1.Items.Add("Dist");   //7
            this.comboBox1.Items.Add("Scale");  //8
            this.comboBox1.Items.Add("Int");    //9
            this.comboBox1.Items.Add("Long");   //10
           
            // The id stays 0 (String) for any kind whose case does not set it, such as binary
            // data.
            int id= 0;
            if (mXprop != null)
            {
                // Lengths use the document's units when the property has a document, and the
                // default converter otherwise.
                MiviTro.Geometry.LUnits format = MiviTro.Geometry.LUnits.DefaultTypeConverter;
                if (mXprop.Document != null)format = mXprop.Document.lunits;
                // The kind comes from frmShowXProperties.getXpropType. Each case below then casts
                // PropValue to the CLR type that kind holds.
                VdConstXPropType xPropType = frmShowXProperties.getXpropType(mXprop);
                switch (xPropType)
                {
                    case VdConstXPropType.XD_STRING:
                         // The "as" cast gives null for a non-string value, and the text box then
                         // shows an empty string.
                         this.textstrValue.Text = this.mXprop.PropValue as string;
                         id = 0;
                         break;
                    case VdConstXPropType.XD_OBJHANDLE:
                         vdHandle h1 = this.mXprop.PropValue as vdHandle;
                         // butOk_Click rebuilds the handle from this text with the vdHandle string
                         // constructor.
                         this.textstrValue.Text = h1.ToStringValue();
                         id = 1;
                         break;
                    // The four point kinds fill the boxes the same way. They differ only in the
                    // index they select, and so in the TransformID that butOk_Click later sets.
                    case VdConstXPropType.XD_POINT:
                        gPoint pt1 = this.mXprop.PropValue as gPoint;
                        this.textX.Text = format.FormatLength( pt1.x);
                        this.textY.Text = format.FormatLength( pt1.y);
                        this.textZ.Text = format.FormatLength( pt1.z);
                        id = 2;
                        break;
                    case VdConstXPropType.XD_WORLDPOS:
                        gPoint pt2 = this.mXprop.PropValue as gPoint;
                        this.textX.Text = format.FormatLength(pt2.x);
                        this.textY.Text = format.FormatLength(pt2.y);
                        this.textZ.Text = format.FormatLength(pt2.z);
                        id = 3;
                        break;
                    case VdConstXPropType.XD_WORLDDISP:
                        gPoint pt3 = this.mXprop.PropValue as gPoint;
                        this.textX.Text = format.FormatLength(pt3.x);
                        this.textY.Text = format.FormatLength(pt3.y);
                        this.textZ.Text = format.FormatLength(pt3.z);
                         id = 4;
                         break;
                    case VdConstXPropType.XD_WORLDDIR:
                         gPoint pt4 = this.mXprop.PropValue as gPoint;
                         this.textX.Text = format.FormatLength(pt4.x);
                         this.textY.Text = format.FormatLength(pt4.y);
                         this.textZ.Text = format.FormatLength(pt4.z);
                        id = 5;
                        break;
                    case VdConstXPropType.XD_REAL:
                         // Real and Scale values are formatted with the default converter, not the
                         // document units. butOk_Click parses them the same way, so the text
                         // round-trips.
                         if (this.mXprop.PropValue is double)
                             textstrValue.Text = LUnits.DefaultTypeConverter.FormatLength((double)this.mXprop.PropValue);
                         else if (this.mXprop.PropValue is decimal)
                             textstrValue.Text = decimal.Parse(this.mXprop.PropValue.ToString()).ToString();
                         else if (this.mXprop.PropValue is float)
                             textstrValue.Text = LUnits.DefaultTypeConverter.FormatLength ( (float) this.mXprop.PropValue);
                         else
                             textstrValue.Text = LUnits.DefaultTypeConverter.FormatLength((double)this.mXprop.PropValue); 
                         id = 6;
                         break;
                    case VdConstXPropType.XD_DIST:
                        this.textstrValue.Text = format.FormatLength(Convert.ToDouble(this.mXprop.PropValue));
                        id =7;
                        break;
                    case VdConstXPropType.XD_SCALE:
                        textstrValue.Text = LUnits.DefaultTypeConverter.FormatLength(Convert.ToDouble(this.mXprop.PropValue));
                        id = 8;
                        break;
                    // Bool and char values also fall under Int. For example, true shows as "True"
                    // and a short holding 42 shows as "42", which butOk_Click reads back with
                    // short.Parse.
                    case VdConstXPropType.XD_INT:
                        // The existing CLR type is remembered through PropValue. butOk_Click
                        // parses back into that same type, so a byte property stays a byte.
                        if (this.mXprop.PropValue is byte)
                           textstrValue.Text = byte.Parse(this.mXprop.PropValue.ToString()).ToString();
                        else if (this.mXprop.PropValue is sbyte)
                            textstrValue.Text = sbyte.Parse(this.mXprop.PropValue.ToString()).ToString();
                        else if (this.mXprop.PropValue is char)
                            textstrValue.Text = char.Parse(this.mXprop.PropValue.ToString()).ToString();
                        else if (this.mXprop.PropValue is int)
                            textstrValue.Text = int.Parse(this.mXprop.PropValue.ToString()).ToString();
                        else if (this.mXprop.PropValue is short)
                             textstrValue.Text = short.Parse(this.mXprop.PropValue.ToString()).ToString();
                         else if (this.mXprop.PropValue is ushort)
                             textstrValue.Text = ushort.Parse(this.mXprop.PropValue.ToString()).ToString();
                         else if (this.mXprop.PropValue is uint)
                             textstrValue.Text = uint.Parse(this.mXprop.PropValue.ToString()).ToString();
                        else if (this.mXprop.PropValue is bool)
                            textstrValue.Text = bool.Parse(this.mXprop.PropValue.ToString()).ToString();
                        else
                            textstrValue.Text = ((int)this.mXprop.PropValue).ToString();
                         id = 9;
                         break;
                    case VdConstXPropType.XD_LONG:
                        // ulong is kept apart so values above long.MaxValue, such as
                        // 18446744073709551615, display and parse without overflow.
                        if (this.mXprop.PropValue is long)
                            textstrValue.Text = ((long)this.mXprop.PropValue).ToString();
                        else if (this.mXprop.PropValue is ulong)
                            textstrValue.Text = ((ulong)this.mXprop.PropValue).ToString();
                        else
                            textstrValue.Text = ((long)this.mXprop.PropValue).ToString();
                         id = 10;
                         break;
                    // Binary data has no editor here. The fields keep their defaults and the type
                    // shows as String.
                    case VdConstXPropType.XD_BINDATA:
                         break;
                    default:
                        // Unknown kinds show the text "Empty" under the String type, so pressing
                        // OK saves them as that string.
                        this.textstrValue.Text = "Empty";
                        id = 0;
                        break;
                }
                // The name is copied for every kind, including binary data.
                this.textName.Text = this.mXprop.Name;
                // Setting SelectedIndex raises SelectedIndexChanged. That enables either the
                // single value box or the X/Y/Z boxes.
                this.comboBox1.SelectedIndex = id;
            }
            else 
            {
                // "Empty" is only a placeholder name. butOk_Click rejects only an empty text box,
                // so it accepts this name if the user leaves it.
                this.textName.Text = "Empty";
                // Selecting index 0 raises SelectedIndexChanged, which enables the single value
                // box for the String type.
                this.comboBox1.SelectedIndex = id;
                // A new property starts as String with the name "Empty". butOk_Click then fills
                // this instance.
                this.mXprop = new vdXProperty();
            }
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            // Nothing has been written to mXprop at this point, because all writes happen in
            // butOk_Click.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Runs on every index change, including the change FillTypeCombo makes by code. It only
        /// toggles Enabled and never clears text.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Indices 2 to 5 are the point types and use the X/Y/Z boxes. Every other index uses
            // the single text box.
            bool Keyboord = true;
            // SelectedIndex is -1 when nothing is selected. No case matches -1, so the default of
            // true stays and the single box is enabled.
            int id = this.comboBox1.SelectedIndex;
               
                switch (id)
                {
                    case 0: Keyboord = true;   break;
                    case 1: Keyboord = true; break;
                    case 2: Keyboord = false; break;
                    case 3: Keyboord = false; break;
                    case 4: Keyboord = false;  break;
                    case 5: Keyboord = false;  break;
                    case 6: Keyboord = true; break;
                    case 7: Keyboord = true; break;
                    case 8: Keyboord = true; break;
                    case 9: Keyboord = true; break;
                    case 10: Keyboord = true; break;
                };

            if (Keyboord)
            {
                // Disabled boxes keep their old text. butOk_Click reads only the boxes that belong
                // to the chosen index, so stale point values are ignored.
                this.labX.Enabled = this.labY.Enabled = this.labZ.Enabled = false;
                this.textX.Enabled = textY.Enabled = textZ.Enabled = false;
                textstrValue.Enabled = true;
            }
            else
            {
                this.labX.Enabled = this.labY.Enabled = this.labZ.Enabled = true;
                this.textX.Enabled = textY.Enabled = textZ.Enabled  = true;
                textstrValue.Enabled = false;
            }
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // An empty name is rejected and the dialog stays open. Whitespace-only names still
            // pass.
            if (this.textName.Text == "")
            {
                MessageBox.Show(MiviTro.Serialize.GlobalizedDictionary.Dictionary["Please Choose a name for the Xproperty"]);
                return;
            }
            // The name is written before any parsing. If parsing fails, the whole mXprop is
            // dropped in the catch anyway.
            this.mXprop.Name = this.textName.Text;
            try
            {
                MiviTro.Geometry.LUnits format = MiviTro.Geometry.LUnits.DefaultTypeConverter;
                // This is the same converter choice FillTypeCombo makes, so lengths shown in
                // document units parse back in those units.
                if (this.mXprop.Document != null) format = this.mXprop.Document.lunits;

                // Each case parses the visible fields for the chosen index. Point types also set
                // TransformID so the value follows drawing transformations. For example, World Pos
                // becomes WorldSpacePosition.
                int i = this.comboBox1.SelectedIndex;
                switch (i)
                {
                    // The text is stored exactly as typed, and an empty string is allowed.
                    case 0: this.mXprop.PropValue = this.textstrValue.Text;
                        break;
                    case 1: string strhandle = textstrValue.Text;
                        // Any exception thrown while building the handle from the text goes to the
                        // catch below.
                        vdHandle h2 = new vdHandle(strhandle);
                        this.mXprop.PropValue = h2;
                        break;
                    case 2: gPoint pt1 = new gPoint();
                        // LengthFromString reads the text in the chosen unit format, matching how
                        // FormatLength wrote it during the fill.
                        pt1.x = format.LengthFromString(this.textX.Text);
                        pt1.y = format.LengthFromString(this.textY.Text);
                        pt1.z = format.LengthFromString(this.textZ.Text);
                        this.mXprop.PropValue = pt1;
                        break;
                    case 3: gPoint pt2 = new gPoint();
                        pt2.x = format.LengthFromString(this.textX.Text);
                        pt2.y = format.LengthFromString(this.textY.Text);
                        pt2.z = format.LengthFromString(this.textZ.Text);
                        this.mXprop.PropValue = pt2;
                        this.mXprop.TransformID = vdXProperty.TransformationType.WorldSpacePosition;
                        break;
                    case 4: gPoint pt3 = new gPoint();
                        pt3.x = format.LengthFromString(this.textX.Text);
                        pt3.y = format.LengthFromString(this.textY.Text);
                        pt3.z =format.LengthFromString(this.textZ.Text);
                        this.mXprop.PropValue = pt3;
                        this.mXprop.TransformID = vdXProperty.TransformationType.WorldSpaceDisplacement;
                        break;
                    case 5: gPoint pt4 = new gPoint();
                        pt4.x = format.LengthFromString(this.textX.Text);
                        pt4.y = format.LengthFromString(this.textY.Text);
                        pt4.z = format.LengthFromString(this.textZ.Text);
                        this.mXprop.PropValue = pt4;
                        this.mXprop.TransformID = vdXProperty.TransformationType.WorldDirection;
                        break;
                    case 6: 
                        // These type tests look at the value held before editing. A new property
                        // holds no value yet, so it falls to the else branch and becomes a double.
                        if (this.mXprop.PropValue is double)
                            this.mXprop.PropValue = LUnits.DefaultTypeConverter.LengthFromString(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is decimal)
                            this.mXprop.PropValue = decimal.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is float)
                            this.mXprop.PropValue = float.Parse(this.textstrValue.Text);
                        else
                            this.mXprop.PropValue = LUnits.DefaultTypeConverter.LengthFromString(this.textstrValue.Text);
                        break;
                    case 7:
                        // Distance uses the document units. Marking it WorldSpaceDist lets the
                        // value scale with drawing transformations, as the point kinds do.
                        this.mXprop.PropValue = format.LengthFromString(this.textstrValue.Text);
                        this.mXprop.TransformID = vdXProperty.TransformationType.WorldSpaceDist;
                        break;
                    case 8: 
                        // Scale is parsed with the default converter, not the document units,
                        // which matches how it was formatted in FillTypeCombo.
                        this.mXprop.PropValue = MiviTro.Geometry.LUnits.DefaultTypeConverter.LengthFromString(this.textstrValue.Text);
                        this.mXprop.TransformID = vdXProperty.TransformationType.WorldSpaceScale;
                        break;
                    // For a bool property, bool.Parse accepts "True" or "False" in any letter
                    // case, and any other text goes to the catch.
                    case 9:
                        // An out-of-range entry throws here and is caught below; for example,
                        // "300" for a byte property overflows.
                        if (this.mXprop.PropValue is byte)
                            this.mXprop.PropValue = byte.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is sbyte)
                            this.mXprop.PropValue = sbyte.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is char)
                            this.mXprop.PropValue = char.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is int)
                            this.mXprop.PropValue = int.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is short)
                            this.mXprop.PropValue = short.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is ushort)
                            this.mXprop.PropValue = ushort.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is uint)
                            this.mXprop.PropValue = uint.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is bool)
                            this.mXprop.PropValue = bool.Parse(this.textstrValue.Text);
                        else
                            this.mXprop.PropValue = int.Parse(this.textstrValue.Text);
                        break;
                    case 10: 
                        // The type test again uses the value held before editing, so a new
                        // property becomes a long.
                        if (this.mXprop.PropValue is long)
                            this.mXprop.PropValue = long.Parse(this.textstrValue.Text);
                        else if (this.mXprop.PropValue is ulong)
                            this.mXprop.PropValue = ulong.Parse(this.textstrValue.Text);
                        else
                            this.mXprop.PropValue = long.Parse(this.textstrValue.Text);
                        break;
                }
            }
            catch
            {
                // The bare catch takes any exception from the parsers or constructors above, such
                // as a format or overflow error, and shows a single message.
                System.Windows.Forms.MessageBox.Show(MiviTro.Serialize.GlobalizedDictionary.Dictionary["An Error Occured while parsing XProperty Value"]);
                // After a parse failure mXprop is null while the dialog still closes with OK.
                // Callers must check mXprop before using it.
                this.mXprop = null;
            }
            // OK is set on success and after a failure alike, so the result alone does not show
            // that parsing worked.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
