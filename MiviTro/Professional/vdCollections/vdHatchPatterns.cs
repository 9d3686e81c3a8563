/*
 * Holds a document's hatch patterns: ten built-in patterns that are made by name when first
 * needed, plus patterns read from .pat text. The built-in patterns come from a file, a stream, or
 * the StandardPatterns text. Each built-in is cached in a field through EnsureDefault.
 * EnsureDefault reuses a pattern of that name already in the table, or else builds one and has
 * InitDefault fill its lines. Load parses header and family lines into new patterns, then merges
 * them in one undo group. New names are added, and existing patterns are redefined only on request
 * and never when they are built-ins. When a pattern is added under a name the document's own table
 * holds, the existing pattern takes the new one's lines instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.DrawElements;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Represents the collection of the hatch patterns of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7A2D9C14-5B3E-4F81-A6C0-1E8B4D2F9A35"), ComDefaultInterface(typeof(IvdHatchPatterns))]
    public sealed class vdHatchPatterns : vdPrimaryTable<vdHatchPattern>, IvdHatchPatterns, IvdCollectionMove
    {
        /// <summary>
        /// Cached built-ins, null until their property or EnsureDefaults runs; IsDefault compares
        /// against these references only.
        /// </summary>
        vdHatchPattern mSolid = null;
        vdHatchPattern mInvisible = null;
        vdHatchPattern mHorizontal = null;
        vdHatchPattern mVertical = null;
        vdHatchPattern mFDiagonal = null;
        vdHatchPattern mBDiagonal = null;
        vdHatchPattern mCross = null;
        vdHatchPattern mDiagCross = null;
        vdHatchPattern mSingle = null;
        vdHatchPattern mDouble = null;

        public vdHatchPatterns()
        {
        }

        protected override string NameOf(vdHatchPattern item) { return item.Name; }
        protected override void SetName(vdHatchPattern item, string name) { item.Name = name; }
        /// <summary>
        /// The built-ins are hidden from forms because InitDefault clears VisibleOnForms.
        /// </summary>
        protected override bool IsVisibleOnForms(vdHatchPattern item) { return item.VisibleOnForms; }

        public vdHatchPattern Solid
        {
            get
            {
                // Each read re-checks the cache: an erased SOLID is undeleted, and a SOLID already
                // in the table, such as one loaded from a file, is adopted without InitDefault.
                EnsureDefault(ref mSolid, "SOLID");
                return mSolid;
            }
        }
        public vdHatchPattern Invisible
        {
            get
            {
                EnsureDefault(ref mInvisible, "INVISIBLE");
                return mInvisible;
            }
        }
        public vdHatchPattern Horizontal
        {
            get
            {
                EnsureDefault(ref mHorizontal, "HORIZONTAL");
                return mHorizontal;
            }
        }
        public vdHatchPattern Vertical
        {
            get
            {
                EnsureDefault(ref mVertical, "VERTICAL");
                return mVertical;
            }
        }
        public vdHatchPattern FDiagonal
        {
            get
            {
                EnsureDefault(ref mFDiagonal, "FDIAGONAL");
                return mFDiagonal;
            }
        }
        public vdHatchPattern BDiagonal
        {
            get
            {
                EnsureDefault(ref mBDiagonal, "BDIAGONAL");
                return mBDiagonal;
            }
        }
        public vdHatchPattern Cross
        {
            get
            {
                EnsureDefault(ref mCross, "CROSS");
                return mCross;
            }
        }
        public vdHatchPattern DiagCross
        {
            get
            {
                EnsureDefault(ref mDiagCross, "DIAGCROSS");
                return mDiagCross;
            }
        }
        public vdHatchPattern Single
        {
            get
            {
                EnsureDefault(ref mSingle, "SINGLE");
                return mSingle;
            }
        }
        public vdHatchPattern Double
        {
            get
            {
                EnsureDefault(ref mDouble, "DOUBLE");
                return mDouble;
            }
        }
        public bool IsDefault(vdPrimary obj)
        {
            // The null check stops a null argument from matching a built-in whose field is still
            // null. A same-named pattern not yet adopted by its property is not a default here.
            return obj != null && (obj == mSolid || obj == mInvisible || obj == mHorizontal || obj == mVertical || obj == mFDiagonal ||
                obj == mBDiagonal || obj == mCross || obj == mDiagCross || obj == mSingle || obj == mDouble);
        }
        /// <summary>
        /// The built-in patterns. The hatch styles of the fill modes are given in pixels (8 apart) and are scaled to the view when drawn;
        /// SINGLE and DOUBLE are one unit apart and follow the hatch scale.
        /// </summary>
        protected override void InitDefault(vdHatchPattern found, string name)
        {
            // Built-ins are hidden from forms lists, so they are left out of ToString counts and
            // GetNotDeletedItemsAndVisibleOnForms.
            found.VisibleOnForms = false;
            // Spacing of the pixel-based styles; SINGLE and DOUBLE use 1.0 instead.
            double d = 8.0;
            // SOLID matches no case and gets no pattern lines; any other name not listed gets none
            // either.
            switch (name)
            {
                case "INVISIBLE":
                    // A single dash entry of -d: one gap as long as the spacing and no drawn
                    // segment.
                    found.PatternLines.AddItem(new grPatternLine(0.0, 0.0, 0.0, 0.0, d, new double[] { -d }));
                    break;
                case "HORIZONTAL":
                    found.PatternLines.AddItem(new grPatternLine(0.0, 0.0, 0.0, 0.0, d, new double[0]));
                    break;
                case "VERTICAL":
                    found.PatternLines.AddItem(new grPatternLine(Math.PI / 2.0, 0.0, 0.0, 0.0, d, new double[0]));
                    break;
                case "FDIAGONAL":
                    found.PatternLines.AddItem(new grPatternLine(Math.PI / 4.0, 0.0, 0.0, 0.0, d, new double[0]));
                    break;
                case "BDIAGONAL":
                    found.PatternLines.AddItem(new grPatternLine(3.0 * Math.PI / 4.0, 0.0, 0.0, 0.0, d, new double[0]));
                    break;
                case "CROSS":
                    found.PatternLines.AddItem(new grPatternLine(0.0, 0.0, 0.0, 0.0, d, new double[0]));
                    // CROSS is HORIZONTAL plus VERTICAL: two families at 0 and 90 degrees, both
                    // spaced d.
                    found.PatternLines.AddItem(new grPatternLine(Math.PI / 2.0, 0.0, 0.0, 0.0, d, new double[0]));
                    break;
                case "DIAGCROSS":
                    found.PatternLines.AddItem(new grPatternLine(Math.PI / 4.0, 0.0, 0.0, 0.0, d, new double[0]));
                    found.PatternLines.AddItem(new grPatternLine(3.0 * Math.PI / 4.0, 0.0, 0.0, 0.0, d, new double[0]));
                    break;
                case "SINGLE":
                    found.PatternLines.AddItem(new grPatternLine(0.0, 0.0, 0.0, 0.0, 1.0, new double[0]));
                    break;
                case "DOUBLE":
                    found.PatternLines.AddItem(new grPatternLine(0.0, 0.0, 0.0, 0.0, 1.0, new double[0]));
                    found.PatternLines.AddItem(new grPatternLine(Math.PI / 2.0, 0.0, 0.0, 0.0, 1.0, new double[0]));
                    break;
            }
            // Each line was given an offset of (0, spacing) as if unrotated; this turns it by the
            // line's angle, as Load does with a delta-x of zero. VERTICAL at 90 degrees with
            // spacing 8 gets (-8, 0); FDIAGONAL gets about (-5.66, 5.66).
            foreach (grPatternLine l in found.PatternLines) l.Offset = new gPoint(-l.Offset.y * Math.Sin(l.Angle), l.Offset.y * Math.Cos(l.Angle), 0.0);
            // Only the pixel-spaced styles are flagged; SOLID, SINGLE and DOUBLE are not.
            found.SetByDpi(name != "SOLID" && name != "SINGLE" && name != "DOUBLE");
        }
        public override void EnsureDefaults()
        {
            // Each call adopts an existing item of that name or builds a new one, so running this
            // twice adds nothing.
            EnsureDefault(ref mSolid, "SOLID");
            EnsureDefault(ref mInvisible, "INVISIBLE");
            EnsureDefault(ref mHorizontal, "HORIZONTAL");
            EnsureDefault(ref mVertical, "VERTICAL");
            EnsureDefault(ref mFDiagonal, "FDIAGONAL");
            EnsureDefault(ref mBDiagonal, "BDIAGONAL");
            EnsureDefault(ref mCross, "CROSS");
            EnsureDefault(ref mDiagCross, "DIAGCROSS");
            EnsureDefault(ref mSingle, "SINGLE");
            EnsureDefault(ref mDouble, "DOUBLE");
        }
        /// <summary>Adds the built-in patterns.</summary>
        public void AddDefaults()
        {
            // Does exactly what EnsureDefaults does.
            EnsureDefaults();
        }
        /// <summary>Adds the standard named patterns (ANSI31..ANSI37, BRICK, NET, DOTS, GRASS) that are missing.</summary>
        public void AddStandards()
        {
            // The built-in fields are filled first, so any standard pattern whose name a built-in
            // holds is kept as it is.
            EnsureDefaults();
            // redefineIfExist is false, so standard patterns already in the table keep their lines
            // and only missing names are added.
            Load(new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(StandardPatterns)), false);
        }
        /// <summary>
        /// One header line per pattern, then one family line per line set in the field order Load
        /// expects; the text is plain ASCII.
        /// </summary>
        const string StandardPatterns =
            "*ANSI31, ANSI Iron, Brick, Stone masonry\n45, 0,0, 0,.125\n" +
            "*ANSI32, ANSI Steel\n45, 0,0, 0,.375\n45, .176776695,0, 0,.375\n" +
            "*ANSI33, ANSI Bronze, Brass, Copper\n45, 0,0, 0,.25\n45, .176776695,0, 0,.25, .125,-.0625\n" +
            "*ANSI34, ANSI Plastic, Rubber\n45, 0,0, 0,.75\n45, .176776695,0, 0,.75\n45, .353553391,0, 0,.75\n45, .530330086,0, 0,.75\n" +
            "*ANSI35, ANSI Fire brick, Refractory material\n45, 0,0, 0,.25\n45, .176776695,0, 0,.25, .3125,-.0625,0,-.0625\n" +
            "*ANSI36, ANSI Marble, Slate, Glass\n45, 0,0, .21875,.125, .3125,-.0625,0,-.0625\n" +
            "*ANSI37, ANSI Lead, Zinc, Magnesium, Sound/Heat/Elec Insulation\n45, 0,0, 0,.125\n135, 0,0, 0,.125\n" +
            "*BRICK, Brick or masonry-type surface\n0, 0,0, 0,.25\n90, 0,0, 0,.5, .25,-.25\n90, .25,0, 0,.5, -.25,.25\n" +
            "*NET, Horizontal / vertical grid\n0, 0,0, 0,.125\n90, 0,0, 0,.125\n" +
            "*DOTS, A series of dots\n0, 0,0, .03125,.0625, 0,-.0625\n" +
            "*GRASS, Grass area\n90, 0,0, .707106781,.707106781, .1875,-1.226713563\n45, 0,0, 0,1, .1875,-.8125\n135, 0,0, 0,1, .1875,-.8125\n";

        public bool Load(string Filename, bool redefineIfExist)
        {
            // A document is needed for FindFile and error reporting; without one the call fails
            // without raising an error.
            if (Document == null)
                return false;
            // The extension is checked on the name as given, before any search for the file.
            if (!MiviTro.Serialize.Activator.IsExtensionOf(Filename, ".pat"))
            {
                Document.RaiseGenericError("vdHatchPatterns.Load", "Unsupported File Format");
                return false;
            }
            string file = Filename;
            // FindFile may resolve the name to another path, which file then holds.
            if (!Document.FindFile(Filename, out file))
            {
                Document.RaiseGenericError("vdHatchPatterns.Load", "File not found");
                return false;
            }
            System.IO.FileStream stream = null;
            try
            {
                // ReadWrite sharing lets the file open while another process has it open for
                // writing; any open failure leaves stream null.
                stream = System.IO.File.Open(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            }
            catch { }
            if (stream == null)
                return false;
            bool ret = Load(stream, redefineIfExist);
            stream.Close();
            return ret;
        }
        /// <summary>
        /// Reads patterns of the .pat format: "*NAME, description" and then one line per family:
        /// angle (degrees), x-origin, y-origin, delta-x, delta-y [, dash lengths].
        /// </summary>
        public bool Load(System.IO.Stream stream, bool redefineIfExist)
        {
            if (stream == null)
                return false;
            // Lines are decoded with the system default encoding, not a fixed one.
            System.IO.StreamReader sr = new System.IO.StreamReader(stream, System.Text.Encoding.Default);
            vdHatchPattern current = null;
            System.Collections.Generic.List<vdHatchPattern> read = new System.Collections.Generic.List<vdHatchPattern>();
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                // Everything after a ';' is ignored, so a line holding only a comment becomes
                // empty and is skipped.
                int comment = line.IndexOf(';');
                if (comment >= 0) line = line.Substring(0, comment);
                line = line.Trim();
                if (line.Length == 0) continue;
                if (line[0] == '*')
                {
                    // The split keeps at most two parts, so commas in the description survive:
                    // "*NET, Horizontal / vertical grid" gives name NET and that description.
                    string[] head = line.Substring(1).Split(new char[] { ',' }, 2);
                    current = new vdHatchPattern();
                    // Each pattern gets document defaults but is not registered with the document
                    // until it is added to the table.
                    current.SetUnRegisterDocument(Document);
                    current.setDocumentDefaults();
                    // Names are upper-cased before lookup, so "*net" and "*NET" both read as NET.
                    current.Name = head[0].Trim().ToUpperInvariant();
                    if (head.Length > 1) current.Description = head[1].Trim();
                    // A header is collected even when no family lines follow; such a pattern has
                    // no lines.
                    read.Add(current);
                    continue;
                }
                // Family lines before the first header have no pattern to go to and are dropped.
                if (current == null) continue;
                string[] parts = line.Split(',');
                // A family needs angle, two origin values and two delta values; shorter lines are
                // skipped.
                if (parts.Length < 5) continue;
                double[] v = new double[parts.Length];
                bool ok = true;
                // Parsing uses the invariant culture, so '.' is always the decimal point; one bad
                // field drops the whole line.
                for (int i = 0; i < parts.Length && ok; i++)
                    ok = double.TryParse(parts[i].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v[i]);
                if (!ok) continue;
                // Fields after the fifth are dash lengths: a line of 7 fields gives 2 dashes, and
                // a line of 5 gives a solid line.
                double[] dashes = new double[parts.Length - 5];
                Array.Copy(v, 5, dashes, 0, dashes.Length);
                // The angle is read in degrees; with 90 degrees and delta (0, 0.5) the offset
                // below works out to about (-0.5, 0).
                double a = Globals.DegreesToRadians(v[0]);
                // delta-x runs along the line and delta-y across it; the pattern keeps the offset as a vector of its plane
                current.PatternLines.AddItem(new grPatternLine(a, v[1], v[2], v[3] * Math.Cos(a) - v[4] * Math.Sin(a), v[3] * Math.Sin(a) + v[4] * Math.Cos(a), dashes));
            }
            // All additions and redefinitions below are stored as one undo group, closed by the
            // call after the loop.
            if (Document != null) Document.UndoHistory.StoreUndoGroup(true);
            foreach (vdHatchPattern pat in read)
            {
                // When a name appears twice in one source, the first is added and the second finds
                // it; with redefineIfExist the second then redefines it.
                vdHatchPattern old = FindName(pat.Name);
                if (old == null)
                    AddItem(pat);
                else if (redefineIfExist && !IsDefault(old))
                    old.MatchProperties(pat, Document);
            }
            if (Document != null) Document.UndoHistory.StoreUndoGroup(false);
            // True when any header was read, even if every name already existed and nothing
            // changed.
            return read.Count > 0;
        }
        public int Purge()
        {
            // Returns how many unused patterns were deleted; the built-ins are not spared here.
            return PurgeUnused(vdTableDependeciesArgs.TableTypes.HatchPatterns, a => a.HatchPatterns);
        }

        /// <summary>
        /// Only the document's own HatchPatterns table copies a same-named pattern into the
        /// existing one.
        /// </summary>
        private bool IsDocumentDefaultTable { get { return Document != null && this == Document.HatchPatterns; } }
        /// <summary>A pattern of a name the document's table holds gives that pattern its lines, and an erased one comes back.</summary>
        protected override void AddItemOfExistingName(vdHatchPattern existing, vdHatchPattern value)
        {
            // The guard skips copying when the same instance is added twice; value is never added
            // itself.
            if (IsDocumentDefaultTable && existing != value)
                existing.MatchProperties(value, Document);
            if (existing.Deleted)
                existing.Deleted = false;
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            return MoveItem(from, to);
        }
        public override void ChangeOrder(vdHatchPattern Object, bool ToBack)
        {
            // The target index is recorded before the base table moves the item: 0 for back and
            // Count - 1 for front.
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);
            base.ChangeOrder(Object, ToBack);
        }
    }
}
