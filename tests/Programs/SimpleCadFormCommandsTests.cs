using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render.OpenGL;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD Form1's own commands typed in its command line, checked by the drawing, file or screen they leave.</summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadFormCommandsTests
    {
        /// <summary>Writes text in the open input text dialog and presses OK, or Cancel.</summary>
        static Func<bool> InputText(string text, bool ok)
        {
            return delegate
            {
                frmInputText dlg = Application.OpenForms.OfType<frmInputText>().FirstOrDefault(f => f.Visible);
                if (dlg == null) return false;
                dlg.InputText = text;
                dlg.DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
                return true;
            };
        }

        [Fact]
        public void FontsWritesEachTrueTypeFamilyOnceInItsOwnStyle()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("fonts");
                vdText[] texts = s.Doc.Model.Entities.OfType<vdText>().ToArray();
                Assert.Contains(texts, t => t.Style.Name == "DejaVu Sans");
                Assert.Equal(texts.Length, texts.Select(t => t.Style.Name).Distinct().Count());
                Assert.All(texts, t => Assert.Same(t.Style, s.Doc.TextStyles.FindName(t.Style.Name)));
            }
        }
    }
}
