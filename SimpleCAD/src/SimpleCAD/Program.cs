using System;
using System.Windows.Forms;

namespace SimpleCAD
{
    /// <summary>
    /// Entry point class; the STAThread attribute below gives Windows Forms the single-threaded
    /// apartment it requires.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
