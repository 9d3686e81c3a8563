/*
 * Reads a drawing's program settings from a key=value text file into a DocumentProperties object.
 * Initialize must run first to store the temporary folder and the grid. LoadProps then builds
 * fresh settings, fills them from the file and, when debugging, shows the document in the grid.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Tools.PropertyGrid;

namespace MiviTro.Villa
{
    /// <summary>
    /// Loads the program settings of a drawing (DocumentProperties) from "vdfCAD.properties" in the temporary
    /// folder, lines such as "Side=Left" and "MaxSelectedObjectDisplay=50".
    /// </summary>
    public class PropertiesForm
    {
        public DocumentProperties mDocumentProperties = new DocumentProperties();
        private string mTemporaryPath = "";
        private Panel mPanel;
        private vdPropertyGrid mGrid;

        public void Initialize(vdDocument document, string temporaryPath, Panel panel, vdPropertyGrid grid)
        {
            mTemporaryPath = temporaryPath;
            mPanel = panel;
            mGrid = grid;
        }

        /// <summary>Reads fileName (null: the temporary folder's file); debugOn shows the document in the grid.</summary>
        public void LoadProps(string fileName, vdDocument document, bool debugOn)
        {
            // Starts from defaults on each call, so a key missing from the file keeps its default,
            // not the value from the previous load.
            mDocumentProperties = new DocumentProperties();
            // The path is joined by plain concatenation, so temporaryPath needs a trailing
            // separator: "C:\Temp\" gives "C:\Temp\vdfCAD.properties".
            if (fileName == null) fileName = mTemporaryPath + "vdfCAD.properties";
            if (File.Exists(fileName))
            {
                foreach (string line in File.ReadAllLines(fileName))
                {
                    string[] pair = line.Split('=');
                    // Skips lines with no '=' or with more than one, since "a=b=c" splits into
                    // three parts.
                    if (pair.Length != 2) continue;
                    string value = pair[1].Trim();
                    switch (pair[0].Trim())
                    {
                        case "Side":
                            // Matching ignores case, so "left" works. An unknown name here, or a
                            // non-number for the next key, throws.
                            mDocumentProperties.mSide = (DockStyle)Enum.Parse(typeof(DockStyle), value, true);
                            break;
                        case "MaxSelectedObjectDisplay":
                            mDocumentProperties.MaxSelectedObjectDisplay = int.Parse(value);
                            break;
                    }
                }
            }
            if (debugOn && mGrid != null) mGrid.SelectedObject = document;
        }
    }
}
