//   AutoCAD DXF File open support: the reading of an ASCII DXF file

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace vdDXF
{
    /// <summary>
    /// Reads an ASCII DXF file into a document: the code page of the header, the LAYER, LTYPE and STYLE
    /// tables, the blocks, and the LINE, CIRCLE, ARC, LWPOLYLINE, POLYLINE, ELLIPSE, POINT, TEXT, MTEXT,
    /// INSERT (with its ATTRIBs) and 3DFACE figures. Other sections and tables are skipped; other figures go to
    /// the document's LoadUnknownObjects, which may convert them.
    /// </summary>
    public partial class vdDXFopen
    {
        readonly vdDocument doc;
        StreamReader file;
        // The code 0 record that ended the group read last: the type of the next group.
        Record next = new Record();

        static readonly VdConstHorJust[] HorJust = { VdConstHorJust.VdTextHorLeft, VdConstHorJust.VdTextHorCenter, VdConstHorJust.VdTextHorRight, VdConstHorJust.VdTextHorAligned, VdConstHorJust.VdTextHorCenter, VdConstHorJust.VdTextHorFit };
        static readonly VdConstVerJust[] VerJust = { VdConstVerJust.VdTextVerBaseLine, VdConstVerJust.VdTextVerBottom, VdConstVerJust.VdTextVerCen, VdConstVerJust.VdTextVerTop };
        // the rows (top, middle, bottom) and columns (left, center, right) of the attachment point of an MTEXT
        static readonly VdConstVerJust[] MTextVer = { VdConstVerJust.VdTextVerTop, VdConstVerJust.VdTextVerCen, VdConstVerJust.VdTextVerBottom };
        static readonly VdConstHorJust[] MTextHor = { VdConstHorJust.VdTextHorLeft, VdConstHorJust.VdTextHorCenter, VdConstHorJust.VdTextHorRight };

        public vdDXFopen(vdDocument document)
        {
            doc = document;
        }

        /// <summary>Reads the DXF of the stream into the document.</summary>
        public void Read(Stream stream)
        {
            // Latin-1 keeps each byte as one character, so ConvertString can decode the text again
            // in the code page of the drawing.
            Initialencoder = Encoding.GetEncoding(28591);
            file = new StreamReader(stream, Initialencoder);
            Section section;
            while ((section = Record.FindNextSection(file)) != Section.EndOfFile)
            {
                if (section == Section.Header)
                    ReadHeader();
                else if (section == Section.Tables || section == Section.Blocks || section == Section.Entities)
                {
                    ReadGroup();
                    ReadGroups(section == Section.Entities ? doc.Model.Entities : null);
                }
            }
        }

        void ReadHeader()
        {
            Record rec = new Record();
            string name = "";
            for (Record.ReadRecord(file, rec); rec.CodeStr != 0; Record.ReadRecord(file, rec))
            {
                if (rec.CodeStr == 9)
                    name = rec.ValueStr.Trim();
                // From version 2007 (AC1021) on the text is UTF-8, before it is in the code page
                // that $DWGCODEPAGE names.
                else if (name == "$ACADVER" && string.CompareOrdinal(rec.ValueStr.Trim(), "AC1021") >= 0)
                    encoder = Encoding.UTF8;
                else if (name == "$DWGCODEPAGE" && encoder == null)
                    encoder = CodePage(rec.ValueStr.Trim());
            }
        }

        /// <summary>The encoding of a code page name such as ANSI_1253 or DOS437; null when unknown.</summary>
        static Encoding CodePage(string name)
        {
            int start = name.Length;
            while (start > 0 && char.IsDigit(name[start - 1]))
                start--;
            int page;
            if (!int.TryParse(name.Substring(start), out page))
                return null;
            try
            {
                return Encoding.GetEncoding(page);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the records up to the next code 0 record, which becomes next; values other than
        /// text (codes 1 and 3) lose their padding.
        /// </summary>
        List<Record> ReadGroup()
        {
            List<Record> group = new List<Record>();
            Record rec = new Record();
            for (Record.ReadRecord(file, rec); rec.CodeStr != 0; Record.ReadRecord(file, rec))
            {
                if (rec.CodeStr != 1 && rec.CodeStr != 3)
                    rec.ValueStr = rec.ValueStr.Trim();
                group.Add(rec);
                rec = new Record();
            }
            rec.ValueStr = rec.ValueStr.Trim();
            next = rec;
            return group;
        }

        /// <summary>
        /// Reads the groups up to ENDSEC: table entries, blocks and figures. The figures go to the
        /// block they stand in, else to entities.
        /// </summary>
        void ReadGroups(vdEntities entities)
        {
            while (next.ValueStr != "ENDSEC")
            {
                string type = next.ValueStr;
                List<Record> group = ReadGroup();
                switch (type)
                {
                    case "LAYER": ReadLayer(group); break;
                    case "LTYPE": ReadLineType(group); break;
                    case "STYLE": ReadTextStyle(group); break;
                    case "BLOCK": entities = ReadBlock(group); break;
                    case "ENDBLK": entities = null; break;
                    default:
                        vdFigure fig = entities == null ? null : ReadFigure(type, group);
                        // the figures of paper space (67 = 1) are left out
                        if (fig != null && entities != null && Int(group, 67, 0) == 0)
                            entities.AddItem(fig);
                        break;
                }
            }
        }

        void ReadLayer(List<Record> group)
        {
            vdLayer layer = doc.Layers.Add(Str(group, 2, "0"));
            // a negative color turns the layer off
            int color = Int(group, 62, 7);
            layer.PenColor = Color(Math.Abs(color));
            layer.On = color >= 0;
            int flags = Int(group, 70, 0);
            layer.Frozen = (flags & 1) != 0;
            layer.Lock = (flags & 4) != 0;
            layer.LineType = ConvertLineType(Str(group, 6, "CONTINUOUS"), doc.LineTypes);
        }

        void ReadLineType(List<Record> group)
        {
            vdLineType lineType = ConvertLineType(Str(group, 2, ""), doc.LineTypes);
            lineType.Comment = Str(group, 3, "");
            // the dashes (49): a length above zero is drawn, below zero is a gap, zero is a dot
            foreach (Record rec in group)
            {
                if (rec.CodeStr == 49)
                    lineType.Segments.AddItem(new MiviTro.Render.LineTypeSegment(Number(rec)));
            }
        }

        void ReadTextStyle(List<Record> group)
        {
            // an entry with flag 1 loads a shape file, not a text style
            if ((Int(group, 70, 0) & 1) != 0)
                return;
            vdTextstyle style = doc.TextStyles.Add(Str(group, 2, "Standard"));
            string font = Str(group, 3, "");
            if (font != "")
                style.FontFile = font;
            style.Height = Num(group, 40, 0.0);
            style.WidthFactor = Num(group, 41, 1.0);
            style.ObliqueAngle = Num(group, 50, 0.0);
        }

        /// <summary>The figures of the block; null for the blocks of model and paper space, whose figures the ENTITIES section holds.</summary>
        vdEntities ReadBlock(List<Record> group)
        {
            string name = Str(group, 2, "");
            if (name.StartsWith("*") && name.IndexOf("_Space", StringComparison.OrdinalIgnoreCase) > 0)
                return null;
            vdBlock block = doc.Blocks.Add(name);
            block.Origin = Pt(group, 10);
            return block.Entities;
        }

        vdFigure ReadFigure(string type, List<Record> group)
        {
            vdFigure fig;
            switch (type)
            {
                case "LINE": fig = new vdLine(doc, Pt(group, 10), Pt(group, 11)); break;
                case "CIRCLE": fig = new vdCircle(doc, Pt(group, 10), Num(group, 40, 0.0)); break;
                case "ARC": fig = new vdArc(doc, Pt(group, 10), Num(group, 40, 0.0), Globals.DegreesToRadians(Num(group, 50, 0.0)), Globals.DegreesToRadians(Num(group, 51, 0.0))); break;
                case "LWPOLYLINE": fig = ReadPolyline(group, LwPolylineVertexes(group)); break;
                case "POLYLINE": fig = ReadPolyline(group, VertexSequence()); break;
                case "ELLIPSE": fig = ReadEllipse(group); break;
                case "POINT": fig = new vdPoint(doc, Pt(group, 10)); break;
                case "TEXT": fig = ReadText(new vdText(doc), group, 73); break;
                case "MTEXT": fig = ReadMText(group); break;
                case "INSERT": fig = ReadInsert(group); break;
                case "3DFACE": fig = new vd3DFace(doc, Pt(group, 10), Pt(group, 11), Pt(group, 12), Pt(group, 13), Int(group, 70, 0)); break;
                default:
                    // a figure the reader does not know goes with its records to the document's LoadUnknownObjects, which may convert it
                    LoadUnknownObjectsEventArgs args = new LoadUnknownObjectsEventArgs(new DxfRecords(type, group));
                    doc.RaiseLoadUnknownObjects(args);
                    return args.ConvertedObject as vdFigure;
            }
            if (fig != null)
                SetCommon(fig, group);
            return fig;
        }

        /// <summary>The records of a group, its code 0 record (the type) first, as a LoadUnknownObjects handler reads them.</summary>
        sealed class DxfRecords : IDxfRecords
        {
            readonly List<Record> mRecords;
            internal DxfRecords(string type, List<Record> group) { mRecords = new List<Record>(group); mRecords.Insert(0, new Record { CodeStr = 0, ValueStr = type }); }
            public int Count { get { return mRecords.Count; } }
            public IDxfRecord this[int index] { get { return new DxfRecord(mRecords[index]); } }
        }

        sealed class DxfRecord : IDxfRecord
        {
            readonly Record mRecord;
            internal DxfRecord(Record record) { mRecord = record; }
            public short CodeStr { get { return mRecord.CodeStr; } }
            public string ValueStr { get { return mRecord.ValueStr; } }
        }

        /// <summary>The layer (8), line type (6) and color (62) of a figure.</summary>
        void SetCommon(vdFigure fig, List<Record> group)
        {
            fig.Layer = doc.Layers.Add(Str(group, 8, "0"));
            fig.LineType = ConvertLineType(Str(group, 6, "BYLAYER"), doc.LineTypes);
            fig.PenColor = Color(Int(group, 62, 256));
        }

        vdColor Color(int dxfColor)
        {
            vdColor color = new vdColor();
            color.OldColorIndex = fixcolor((short)dxfColor);
            return color;
        }

        /// <summary>The vertexes of an LWPOLYLINE: each 10 starts one, 20 and 42 give its y and bulge; 38 is the elevation.</summary>
        static Vertexes LwPolylineVertexes(List<Record> group)
        {
            Vertexes vertexes = new Vertexes();
            double z = Num(group, 38, 0.0);
            foreach (Record rec in group)
            {
                if (rec.CodeStr == 10)
                    vertexes.Add(new Vertex(Number(rec), 0.0, z));
                else if (rec.CodeStr == 20 && vertexes.Count > 0)
                    vertexes[vertexes.Count - 1].y = Number(rec);
                else if (rec.CodeStr == 42 && vertexes.Count > 0)
                    vertexes[vertexes.Count - 1].Bulge = Number(rec);
            }
            return vertexes;
        }

        /// <summary>The VERTEX groups that follow a POLYLINE, up to its SEQEND.</summary>
        Vertexes VertexSequence()
        {
            Vertexes vertexes = new Vertexes();
            while (next.ValueStr == "VERTEX")
            {
                List<Record> vertex = ReadGroup();
                vertexes.Add(new Vertex(Pt(vertex, 10), Num(vertex, 42, 0.0)));
            }
            if (next.ValueStr == "SEQEND")
                ReadGroup();
            return vertexes;
        }

        /// <summary>A polyline of the vertexes, closed by flag 1; null for the meshes and polyface meshes (flags 16 and 64) of a POLYLINE.</summary>
        vdFigure ReadPolyline(List<Record> group, Vertexes vertexes)
        {
            int flags = Int(group, 70, 0);
            if ((flags & (16 | 64)) != 0)
                return null;
            vdPolyline polyline = new vdPolyline(doc, vertexes);
            if ((flags & 1) != 0)
                polyline.Flag = VdConstPlineFlag.PlFlagCLOSE;
            return polyline;
        }

        /// <summary>An ELLIPSE: center (10), end of the major axis from the center (11), ratio of the axes (40), start and end parameters (41, 42).</summary>
        vdFigure ReadEllipse(List<Record> group)
        {
            gPoint axis = Pt(group, 11);
            double major = Math.Sqrt(axis.x * axis.x + axis.y * axis.y);
            vdEllipse ellipse = new vdEllipse(doc);
            ellipse.Center = Pt(group, 10);
            ellipse.MajorAngle = Math.Atan2(axis.y, axis.x);
            ellipse.MajorLength = major;
            ellipse.MinorLength = major * Num(group, 40, 1.0);
            ellipse.StartAngle = Num(group, 41, 0.0);
            ellipse.EndAngle = Num(group, 42, Globals.TwoPI);
            return ellipse;
        }

        /// <summary>A TEXT or an ATTRIB, whose vertical justification has the code verCode (73 or 74).</summary>
        vdText ReadText(vdText text, List<Record> group, int verCode)
        {
            int hor = Int(group, 72, 0), ver = Int(group, verCode, 0);
            text.TextString = Str(group, 1, "");
            text.Height = Num(group, 40, 1.0);
            text.Rotation = Globals.DegreesToRadians(Num(group, 50, 0.0));
            text.WidthFactor = Num(group, 41, 1.0);
            text.ObliqueAngle = Num(group, 51, 0.0);
            text.Style = TextStyle(group);
            text.HorJustify = hor >= 0 && hor < HorJust.Length ? HorJust[hor] : VdConstHorJust.VdTextHorLeft;
            // "middle" (4) centers the text both ways
            text.VerJustify = hor == 4 ? VdConstVerJust.VdTextVerCen : ver >= 0 && ver < VerJust.Length ? VerJust[ver] : VdConstVerJust.VdTextVerBaseLine;
            // Left on the base line sits at the first point, aligned and fit run from the first
            // point to the second, the others sit at the second point.
            bool second = (hor != 0 || ver != 0) && hor != 3 && hor != 5;
            text.InsertionPoint = Pt(group, second ? 11 : 10);
            text.AlignmentPoint = Pt(group, 11);
            return text;
        }

        /// <summary>An MTEXT: the text is the 3 pieces then the 1; 71 is the attachment point, 11 the direction or 50 the rotation in radians.</summary>
        vdFigure ReadMText(List<Record> group)
        {
            vdMText mtext = new vdMText(doc);
            StringBuilder text = new StringBuilder();
            foreach (Record rec in group)
            {
                if (rec.CodeStr == 3)
                    text.Append(rec.ValueStr);
            }
            Record last = Find(group, 1);
            mtext.TextString = ConvertString(text.ToString() + (last == null ? "" : last.ValueStr));
            mtext.InsertionPoint = Pt(group, 10);
            mtext.Height = Num(group, 40, 1.0);
            mtext.BoxWidth = Num(group, 41, 0.0);
            mtext.Rotation = Find(group, 11) != null ? Math.Atan2(Num(group, 21, 0.0), Num(group, 11, 1.0)) : Num(group, 50, 0.0);
            int attach = Int(group, 71, 1) - 1;
            if (attach >= 0 && attach < 9)
            {
                mtext.VerJustify = MTextVer[attach / 3];
                mtext.HorJustify = MTextHor[attach % 3];
            }
            mtext.Style = TextStyle(group);
            return mtext;
        }

        /// <summary>An INSERT and the ATTRIB groups that follow it up to their SEQEND.</summary>
        vdFigure ReadInsert(List<Record> group)
        {
            vdInsert insert = new vdInsert(doc);
            // a block is made by its name when the insert comes before the block
            insert.Block = doc.Blocks.Add(Str(group, 2, ""));
            insert.InsertionPoint = Pt(group, 10);
            insert.Xscale = Num(group, 41, 1.0);
            insert.Yscale = Num(group, 42, 1.0);
            insert.Zscale = Num(group, 43, 1.0);
            insert.Rotation = Globals.DegreesToRadians(Num(group, 50, 0.0));
            while (next.ValueStr == "ATTRIB")
            {
                List<Record> attribGroup = ReadGroup();
                vdAttrib attrib = (vdAttrib)ReadText(new vdAttrib(doc), attribGroup, 74);
                attrib.TagString = Str(attribGroup, 2, "");
                int flags = Int(attribGroup, 70, 0);
                attrib.InVisibleMode = (flags & 1) != 0;
                attrib.IsConstant = (flags & 2) != 0;
                SetCommon(attrib, attribGroup);
                insert.Attributes.AddItem(attrib);
            }
            if (next.ValueStr == "SEQEND")
                ReadGroup();
            return insert;
        }

        vdTextstyle TextStyle(List<Record> group)
        {
            return doc.TextStyles.FindName(Str(group, 7, "Standard")) ?? doc.TextStyles.Standard;
        }

        static Record Find(List<Record> group, int code)
        {
            foreach (Record rec in group)
            {
                if (rec.CodeStr == code)
                    return rec;
            }
            return null;
        }

        string Str(List<Record> group, int code, string def)
        {
            Record rec = Find(group, code);
            return rec == null ? def : ConvertString(rec.ValueStr);
        }

        static double Number(Record rec)
        {
            return double.Parse(rec.ValueStr, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        static double Num(List<Record> group, int code, double def)
        {
            Record rec = Find(group, code);
            return rec == null ? def : Number(rec);
        }

        static int Int(List<Record> group, int code, int def)
        {
            return (int)Num(group, code, def);
        }

        static gPoint Pt(List<Record> group, int code)
        {
            return new gPoint(Num(group, code, 0.0), Num(group, code + 10, 0.0), Num(group, code + 20, 0.0));
        }
    }
}
