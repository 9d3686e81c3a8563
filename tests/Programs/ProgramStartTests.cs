/*
 * Starts SimpleCAD and vdfCAD and checks that each comes up with a document and can run a command
 * or open a new drawing.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests.Programs
{
    [Collection("GDI+ drawing")]
    public class ProgramStartTests
    {
        /// <summary>
        /// Reads an instance field, public or not, by name. A missing name makes GetField return
        /// null, so GetValue throws a NullReferenceException. A wrong T throws
        /// InvalidCastException.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        [Fact]
        public void SimpleCADLoadsItsDocumentAndRunsItsOwnCommand()
        {
            using (SimpleCAD.Form1 form = new SimpleCAD.Form1())
            {
                form.Show();
                Application.DoEvents();
                vdControls.vdFramedControl framed = Field<vdControls.vdFramedControl>(form, "vdFramedControl");
                MiviTro.Professional.vdObjects.vdDocument doc = framed.BaseControl.ActiveDocument;
                Assert.NotNull(doc);
                // The layout count is taken before the command, so the check depends only on what
                // the command adds.
                int layouts = doc.LayOuts.Count;
                // "mv" is handled by Form1's CommandExecute: it adds twelve split layouts.
                Assert.True(framed.CommandLine.ExecuteCommand("mv"));
                Assert.Equal(layouts + 12, doc.LayOuts.Count);
                form.Close();
            }
        }

        [Fact]
        public void VdfCADOpensANewDrawingInAChildForm()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
                Application.DoEvents();
                // Single fails unless exactly one child form of that type exists after one click
                // on New.
                vdfCAD.Childform child = main.MdiChildren.OfType<vdfCAD.Childform>().Single();
                Assert.NotNull(Field<vdScrollableControl.vdScrollableControl>(child, "vdScrollableControl1").BaseControl.ActiveDocument.Model);
                main.Close();
            }
        }
    }
}
