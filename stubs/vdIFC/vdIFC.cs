// A stand-in for the vdIFC component (reading and writing building-model exchange files, IFC),
// which is outside code that cannot be had. It keeps a project of sites holding products, writes
// them as a plain ISO-10303-21 (STEP) file with the schema of the chosen version, and reads back
// the sites and products of such a file by name. Geometry is not exchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.vdIFC
{
    public enum IFCVersionEnum
    {
        IFC2x3 = 0,
        IFC4 = 1,
    }

    public enum LengthUnits
    {
        Meters = 0,
        Millimeters = 1,
    }

    public class vdIFCImportProperties
    {
    }

    public class vdIFCExportProperties
    {
        public IFCVersionEnum IFCVersion { get; set; }
    }

    public class vdIFCProduct
    {
        public enum IfcElementTypeName
        {
            Beam = 0,
            Column = 1,
            Wall = 2,
            Slab = 3,
        }

        public vdIFCProduct(vdDocument document, string name, string description, IfcElementTypeName elementType, vdEntities entities)
        {
            Name = name;
            Description = description;
            ElementType = elementType;
            Entities = entities;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public IfcElementTypeName ElementType { get; set; }
        public vdEntities Entities { get; private set; }
    }

    public class vdIFCSite
    {
        public string Name { get; set; }
        public bool Deleted { get; set; }
        public List<vdIFCProduct> Products { get; } = new List<vdIFCProduct>();

        public object Clone()
        {
            vdIFCSite site = new vdIFCSite() { Name = Name, Deleted = Deleted };
            site.Products.AddRange(Products);
            return site;
        }
    }

    public class vdIFCProject
    {
        public List<vdIFCSite> Sites { get; } = new List<vdIFCSite>();

        /// <summary>
        /// The first site, made when the project has none.
        /// </summary>
        public vdIFCSite Site
        {
            get
            {
                if (Sites.Count == 0) Sites.Add(new vdIFCSite() { Name = "Default Site" });
                return Sites[0];
            }
        }
    }

    /// <summary>
    /// An exchange file's project as a figure of a drawing.
    /// </summary>
    public class vdIFCDocument : vdFigure
    {
        public vdIFCProject Project { get; } = new vdIFCProject();
        public LengthUnits Units { get; set; }
        public string SchemaName { get; set; }
    }

    public class vdIFCComponent
    {
        public MiviTro.Professional.Utilities.ProgressMeter MeterProgress { get; set; }

        public static bool IsIFCExtension(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && string.Equals(Path.GetExtension(fileName), ".ifc", StringComparison.OrdinalIgnoreCase);
        }

        public static string DefaultOpenDialogFilter
        {
            get { return "IFC files (*.ifc)|*.ifc|"; }
        }

        /// <summary>
        /// The save filter, one entry per version; filterVersion names the versions in the same
        /// order.
        /// </summary>
        public static string DefaultSaveDialogFilter(out string filterVersion)
        {
            filterVersion = "IFC2x3|IFC4";
            return "IFC2x3 (*.ifc)|*.ifc|IFC4 (*.ifc)|*.ifc";
        }

        public vdIFCDocument New(LengthUnits units)
        {
            // a new project holds one default site
            vdIFCDocument doc = new vdIFCDocument() { Units = units };
            doc.Project.Sites.Add(new vdIFCSite() { Name = "Default Site" });
            return doc;
        }

        static string Quote(string s)
        {
            return "'" + (s ?? "").Replace("'", "''") + "'";
        }

        public bool Save(vdIFCDocument document, string fileName, vdIFCExportProperties exportProperties)
        {
            if (document == null || !IsIFCExtension(fileName)) return false;
            string schema = (exportProperties != null && exportProperties.IFCVersion == IFCVersionEnum.IFC4) ? "IFC4" : "IFC2X3";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ISO-10303-21;");
            sb.AppendLine("HEADER;");
            sb.AppendLine("FILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');");
            sb.AppendLine("FILE_NAME(" + Quote(Path.GetFileName(fileName)) + ",'',(''),(''),'','','');");
            sb.AppendLine("FILE_SCHEMA((" + Quote(schema) + "));");
            sb.AppendLine("ENDSEC;");
            sb.AppendLine("DATA;");
            int id = 1;
            sb.AppendLine("#" + (id++) + "=IFCPROJECT(" + Quote(Guid.NewGuid().ToString("N")) + ",$,'Project',$,$,$,$,$,$);");
            foreach (vdIFCSite site in document.Project.Sites)
            {
                if (site.Deleted) continue;
                sb.AppendLine("#" + (id++) + "=IFCSITE(" + Quote(Guid.NewGuid().ToString("N")) + ",$," + Quote(site.Name) + ",$,$,$,$,$,.ELEMENT.,$,$,$,$,$);");
                foreach (vdIFCProduct product in site.Products)
                    sb.AppendLine("#" + (id++) + "=IFC" + product.ElementType.ToString().ToUpperInvariant() + "(" + Quote(Guid.NewGuid().ToString("N")) + ",$," + Quote(product.Name) + "," + Quote(product.Description) + ",$,$,$,$);");
            }
            sb.AppendLine("ENDSEC;");
            sb.AppendLine("END-ISO-10303-21;");
            File.WriteAllText(fileName, sb.ToString());
            return true;
        }

        static readonly Regex Entity = new Regex(@"^#\d+\s*=\s*IFC([A-Z0-9]+)\s*\(\s*'[^']*'\s*,\s*[^,]*,\s*'((?:[^']|'')*)'(?:\s*,\s*'((?:[^']|'')*)')?", RegexOptions.Compiled);

        /// <summary>
        /// Reads the sites and their products; null when the file is missing or is no exchange
        /// file.
        /// </summary>
        public vdIFCDocument Open(string fileName, vdIFCImportProperties importProperties)
        {
            if (!IsIFCExtension(fileName) || !File.Exists(fileName)) return null;
            string[] lines = File.ReadAllLines(fileName);
            if (lines.Length == 0 || lines[0].Trim() != "ISO-10303-21;") return null;
            vdIFCDocument doc = new vdIFCDocument() { Units = LengthUnits.Meters };
            vdIFCSite site = null;
            foreach (string line in lines)
            {
                string l = line.Trim();
                if (l.StartsWith("FILE_SCHEMA", StringComparison.Ordinal))
                {
                    Match s = Regex.Match(l, @"'([^']*)'");
                    if (s.Success) doc.SchemaName = s.Groups[1].Value;
                    continue;
                }
                Match m = Entity.Match(l);
                if (!m.Success) continue;
                string type = m.Groups[1].Value;
                string name = m.Groups[2].Value.Replace("''", "'");
                if (type == "SITE")
                {
                    site = new vdIFCSite() { Name = name };
                    doc.Project.Sites.Add(site);
                }
                else if (site != null)
                {
                    foreach (vdIFCProduct.IfcElementTypeName t in Enum.GetValues(typeof(vdIFCProduct.IfcElementTypeName)))
                    {
                        if (t.ToString().ToUpperInvariant() != type) continue;
                        site.Products.Add(new vdIFCProduct(null, name, m.Groups[3].Value.Replace("''", "'"), t, null));
                    }
                }
            }
            return doc;
        }
    }
}
