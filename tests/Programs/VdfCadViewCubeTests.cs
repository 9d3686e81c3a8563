/*
 * Opens vdfCAD's main window, makes a new drawing and turns it to a 3D wire view. It then sets the
 * view cube's Display through the property grid's own grid item, the way the grid's drop-down sets
 * it. Without any further repaint, it checks that the top right 150-pixel square of the drawing's
 * action bitmap holds more than a thousand pixels that differ from the background. The grid is
 * walked from its root item down to ViewCube and then to Display.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using Xunit;

namespace Tests.Programs
{
    /// <summary>vdfCAD's property grid shows the drawing's view cube as soon as its Display is chosen.</summary>
    [Collection("GDI+ drawing")]
    public class VdfCadViewCubeTests
    {
        [Fact]
        public void ViewCubeDisplayChosenInThePropertyGridDrawsTheCubeAtTheTopRight()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                SimpleCadSession.Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
                Application.DoEvents();
                // The drawing control is reached through the new child form's scrollable control.
                // Its active document gives the render whose bitmap is read at the end.
                Control drawing = SimpleCadSession.Field<vdScrollableControl.vdScrollableControl>(main.ActiveMdiChild, "vdScrollableControl1").BaseControl;
                vdDocument doc = ((MiviTro.Professional.Control.vdBaseControl)drawing).ActiveDocument;
                Assert.True(SimpleCadSession.Field<MiviTro.Professional.vdCommandLine.vdCommandLine>(main, "commandLine").ExecuteCommand("view3d wire"));
                // the grid shows the drawing: its ViewCube's Display is chosen from the list, as the grid's drop-down sets it
                GridItem item = SimpleCadSession.Field<PropertyGrid>(main, "vdPropertyGrid1").SelectedGridItem;
                while (item.Parent != null) item = item.Parent;
                // Each name is looked up among the current item's children, with categories
                // flattened so that a property inside a category is found too. The item is
                // expanded so that its children exist for the next name.
                foreach (string name in new[] { "ViewCube", "Display" })
                {
                    item = item.GridItems.Cast<GridItem>().SelectMany(i => i.GridItemType == GridItemType.Category ? i.GridItems.Cast<GridItem>() : new[] { i })
                        .First(i => i.PropertyDescriptor != null && i.PropertyDescriptor.Name == name);
                    item.Expanded = true;
                }
                object[] args = { vdViewCube.ViewCubeDisplayFlags.CubeAndCompass, null };
                // SetValue is found by reflection by its (object, out string) signature and
                // returns true when the grid accepted the value. args[1] receives the out string.
                Assert.True((bool)item.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new[] { typeof(object), typeof(string).MakeByRefType() }, null).Invoke(item, args));
                // Lets the message loop run for about 100 ms, so the repaint caused by the grid
                // change can happen.
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                // no other repaint: the cube is drawn in the top right corner of the drawing
                Bitmap screen = doc.ActiveLayOut.Render.GraphicsContext.ActionBitmap;
                Size size = drawing.ClientSize;
                // The background colour is sampled at the middle of the bottom row, away from the
                // cube's corner.
                Color bk = screen.GetPixel(size.Width / 2, size.Height - 1);
                // Counts each pixel of the 150x150 square at the top right that differs from the
                // background. The selected x only serves to be counted.
                int drawn = (from x in Enumerable.Range(size.Width - 150, 150) from y in Enumerable.Range(0, 150) where screen.GetPixel(x, y) != bk select x).Count();
                Assert.True(drawn > 1000, drawn.ToString());
                VdfCadTests.Close(main);
            }
        }
    }
}
