/*
 * Tests the insert-block dialog by typing its command in a SimpleCAD session while a callback
 * fills the dialog in. AddDoor puts a block Door, holding a line and an attribute definition, into
 * the document. Choose builds the Action passed to Type: it finds the open dialog, sets the block
 * name and the insertion point (5, 5), applies the test's own choice, then clicks OK. One test
 * turns on the Explode check and expects only the moved line; the other picks the second
 * attributes mode and answers its prompt with "42".
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>The insert block dialog's Explode check and its Ask values mode, through SimpleCAD's command line.</summary>
    [Collection("GDI+ drawing")]
    public class InsertBlockDialogTests
    {
        /// <summary>A block "Door" of a line from the origin to (1, 0) and an attribute NUMBER, default "1", asked as "Door number".</summary>
        static void AddDoor(SimpleCadSession s)
        {
            vdBlock block = s.Doc.Blocks.Add("Door");
            block.Entities.AddItem(new vdLine(s.Doc, new gPoint(0, 0), new gPoint(1, 0)));
            // The tag identifies the value on inserts, the prompt is the question asked, and "1"
            // is the default value.
            vdAttribDef def = new vdAttribDef(s.Doc);
            def.TagString = "NUMBER";
            def.PromptString = "Door number";
            def.ValueString = "1";
            block.Entities.AddItem(def);
        }

        /// <summary>Works the open insert dialog: the block Door at (5, 5), then the given choices, then OK.</summary>
        static Action Choose(Action<InsertBlockDialog> choices)
        {
            return delegate
            {
                // Single fails the test if no insert dialog, or more than one, is open, instead of
                // driving the wrong form.
                InsertBlockDialog dlg = Application.OpenForms.OfType<InsertBlockDialog>().Single();
                SimpleCadSession.Field<ComboBox>(dlg, "comboBox1").Text = "Door";
                SimpleCadSession.Field<TextBox>(dlg, "txtInsX").Text = "5";
                SimpleCadSession.Field<TextBox>(dlg, "txtInsY").Text = "5";
                // The test's choices run after the shared fields, so they can override them, and
                // before OK, so they take effect.
                choices(dlg);
                SimpleCadSession.Field<Button>(dlg, "bOK").PerformClick();
            };
        }

        [Fact]
        public void ExplodeLeavesTheBlockFiguresInTheDrawing()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                AddDoor(s);
                // chkSelect is the check box this test turns on for exploding.
                Assert.True(s.Type("insertblockdialog", Choose(dlg => SimpleCadSession.Field<CheckBox>(dlg, "chkSelect").Checked = true)));
                Assert.Equal(0, s.Unanswered);
                // Filtering on Deleted ignores an insert that stays in the list but is marked
                // deleted.
                Assert.Empty(s.Doc.ActiveLayOut.Entities.OfType<vdInsert>().Where(i => !i.Deleted));
                vdLine line = s.Doc.ActiveLayOut.Entities.OfType<vdLine>().Single(l => !l.Deleted);
                // The block line (0,0)-(1,0) moved to the insertion point (5, 5) becomes
                // (5,5)-(6,5).
                Assert.True(line.StartPoint.AreEqual(new gPoint(5, 5), 1e-9));
                Assert.True(line.EndPoint.AreEqual(new gPoint(6, 5), 1e-9));
            }
        }

        [Fact]
        public void AskValuesSetsTheTypedAttributeValue()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                AddDoor(s);
                // Index 1 is the mode that asks for values; "42" answers the "Door number" prompt.
                Assert.True(s.Type("insertblockdialog", Choose(dlg => SimpleCadSession.Field<ComboBox>(dlg, "comboAttributesMode").SelectedIndex = 1), "42"));
                Assert.Equal(0, s.Unanswered);
                vdInsert ins = s.Doc.ActiveLayOut.Entities.OfType<vdInsert>().Single(i => !i.Deleted);
                // Looks the attribute up by its tag NUMBER, not by its prompt.
                Assert.Equal("42", ins.Attributes.FindTagName("NUMBER").ValueString);
            }
        }
    }
}
