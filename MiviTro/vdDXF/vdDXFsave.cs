//   AutoCAD DXF File save support: the writing of an ASCII DXF file

using System;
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
    /// Writes the document as an ASCII DXF file of the figures the reader reads: the LTYPE, LAYER and
    /// STYLE tables, the blocks, and the model's lines, circles, arcs, polylines (as POLYLINE), ellipses,
    /// points, texts, mtexts, inserts with their attributes and 3D faces. Other figures are left out.
    /// Text is ASCII, other characters as \U+XXXX codes.
    /// </summary>
    public partial class vdDXFopen
    {
        /// <summary>
        /// Shared by every Code call and set by Write before anything is written, so the helpers
        /// below work only inside a Write call.
        /// </summary>
        TextWriter writer;

        /// <summary>
        /// Writes HEADER, TABLES, BLOCKS and ENTITIES in that order and ends with EOF; the writer
        /// is flushed but left open for the caller to close.
        /// </summary>
        public void Write(TextWriter output)
        {
            writer = output;
            Begin("SECTION", "HEADER");
            // The header holds only the version and code page variables, each a 9 group naming the
            // variable followed by its value.
            Code(9, "$ACADVER");
            Code(1, "AC1009");
            Code(9, "$DWGCODEPAGE");
            Code(3, "ANSI_1252");
            Code(0, "ENDSEC");
            Begin("SECTION", "TABLES");
            Begin("TABLE", "LTYPE");
            foreach (vdLineType lineType in doc.LineTypes)
            {
                if (lineType.Deleted || lineType.IsByLayer() || lineType.IsByBlock())
                    continue;
                Begin("LTYPE", LineTypeName(lineType));
                Code(70, 0);
                Code(3, Escape(lineType.Comment));
                // 72 with 65, the character code of 'A', is the alignment flag; 73 gives how many
                // 49 dash groups follow.
                Code(72, 65);
                Code(73, lineType.Segments.Count);
                // The pattern length sums absolute dash lengths, so gaps (negative) count too:
                // dashes 0.5 and -0.25 give 40 = 0.75.
                double length = 0.0;
                foreach (MiviTro.Render.LineTypeSegment segment in lineType.Segments)
                    length += Math.Abs(segment.DashLen);
                Code(40, length);
                foreach (MiviTro.Render.LineTypeSegment segment in lineType.Segments)
                    Code(49, segment.DashLen);
            }
            Code(0, "ENDTAB");
            Begin("TABLE", "LAYER");
            foreach (vdLayer layer in doc.Layers)
            {
                if (layer.Deleted)
                    continue;
                Begin("LAYER", Escape(layer.Name));
                // Flag bit 1 is frozen and bit 4 locked, so a frozen, locked layer gets 5.
                Code(70, (layer.Frozen ? 1 : 0) | (layer.Lock ? 4 : 0));
                int color = fixcolor(layer.PenColor.OldColorIndex);
                // 0 and 256 are the by-block and by-layer indexes, which a layer's own color
                // cannot take, so 7 is used instead.
                if (color == 0 || color == 256)
                    color = 7;
                // A negative color marks the layer as off, e.g. color 3 on a hidden layer is
                // written as -3.
                Code(62, layer.On ? color : -color);
                // A layer without a line type is written with the solid one, which LineTypeName
                // calls CONTINUOUS.
                Code(6, LineTypeName(layer.LineType ?? doc.LineTypes.Solid));
            }
            Code(0, "ENDTAB");
            Begin("TABLE", "STYLE");
            foreach (vdTextstyle style in doc.TextStyles)
            {
                if (style.Deleted)
                    continue;
                Begin("STYLE", Escape(style.Name));
                Code(70, 0);
                Code(40, style.Height);
                Code(41, style.WidthFactor);
                Code(50, style.ObliqueAngle);
                Code(3, Escape(style.FontFile));
            }
            Code(0, "ENDTAB");
            Code(0, "ENDSEC");
            Begin("SECTION", "BLOCKS");
            foreach (vdBlock block in doc.Blocks)
            {
                if (block.Deleted)
                    continue;
                Begin("BLOCK", Escape(block.Name));
                // Block headers and ENDBLK go on layer 0; the origin becomes the base point
                // 10/20/30, and the figures follow through the same WriteFigures used for the
                // model.
                Code(8, "0");
                Code(70, 0);
                Point(10, block.Origin);
                WriteFigures(block.Entities);
                Code(0, "ENDBLK");
                Code(8, "0");
            }
            Code(0, "ENDSEC");
            Begin("SECTION", "ENTITIES");
            // Only the model's figures go here; a block's figures are written once in BLOCKS and
            // placed by INSERT.
            WriteFigures(doc.Model.Entities);
            Code(0, "ENDSEC");
            Code(0, "EOF");
            writer.Flush();
        }

        /// <summary>
        /// Deleted figures are skipped; the rest go to WriteFigure, which writes nothing for a type
        /// it does not test for.
        /// </summary>
        void WriteFigures(vdEntities entities)
        {
            foreach (vdFigure fig in entities)
            {
                if (!fig.Deleted)
                    WriteFigure(fig);
            }
        }

        void WriteFigure(vdFigure fig)
        {
            // The type tests run in order: attributes and attribute definitions return before the
            // vdText test (WriteText takes a vdAttrib as a vdText), so they are written only with
            // their insert.
            if (fig is vdLine)
            {
                Begin("LINE", fig);
                Point(10, ((vdLine)fig).StartPoint);
                Point(11, ((vdLine)fig).EndPoint);
            }
            else if (fig is vdCircle)
            {
                Begin("CIRCLE", fig);
                Point(10, ((vdCircle)fig).Center);
                Code(40, ((vdCircle)fig).Radius);
            }
            else if (fig is vdArc)
            {
                vdArc arc = (vdArc)fig;
                Begin("ARC", fig);
                Point(10, arc.Center);
                Code(40, arc.Radius);
                // Arc angles are held in radians and written in degrees: a start of π/2 becomes
                // 90.
                Code(50, Globals.RadiansToDegrees(arc.StartAngle));
                Code(51, Globals.RadiansToDegrees(arc.EndAngle));
            }
            else if (fig is vdPolyline)
                WritePolyline((vdPolyline)fig);
            else if (fig is vdEllipse)
            {
                vdEllipse ellipse = (vdEllipse)fig;
                Begin("ELLIPSE", fig);
                Point(10, ellipse.Center);
                // 11 is the major axis end relative to the center: length 2 at angle π/2 gives
                // about (0, 2, 0).
                Point(11, new gPoint(ellipse.MajorLength * Math.Cos(ellipse.MajorAngle), ellipse.MajorLength * Math.Sin(ellipse.MajorAngle), 0.0));
                // The ratio minor/major; a zero major length writes 1 instead of dividing by zero.
                Code(40, ellipse.MajorLength == 0.0 ? 1.0 : ellipse.MinorLength / ellipse.MajorLength);
                Code(41, ellipse.StartAngle);
                // a full ellipse (equal angles) runs the whole turn
                double sweep = Globals.FixAngle(ellipse.EndAngle - ellipse.StartAngle);
                // Start and end stay in radians; equal angles such as 0.5 and 0.5 give 41 = 0.5
                // and 42 = 0.5 + 2π.
                Code(42, ellipse.StartAngle + (sweep <= Globals.DefaultAngularEquality ? Globals.TwoPI : sweep));
            }
            else if (fig is vdPoint)
            {
                Begin("POINT", fig);
                Point(10, ((vdPoint)fig).InsertionPoint);
            }
            else if (fig is vdAttrib || fig is vdAttribDef)
                return;
            else if (fig is vdText)
                WriteText("TEXT", (vdText)fig, 73);
            else if (fig is vdMText)
                WriteMText((vdMText)fig);
            else if (fig is vdInsert)
                WriteInsert((vdInsert)fig);
            else if (fig is vd3DFace)
            {
                // A face always gets four corners, 10 to 13; with fewer vertexes the last is
                // repeated, so three give corners 0, 1, 2, 2, and none writes nothing.
                gPoints corners = ((vd3DFace)fig).VertexList;
                if (corners.Count == 0)
                    return;
                Begin("3DFACE", fig);
                for (int i = 0; i < 4; i++)
                    Point(10 + i, corners[Math.Min(i, corners.Count - 1)]);
                Code(70, ((vd3DFace)fig).EdgeVisibility);
            }
        }

        /// <summary>A POLYLINE with its VERTEX groups and SEQEND; flag 8 (3D) when the vertexes are not at one elevation.</summary>
        void WritePolyline(vdPolyline polyline)
        {
            Vertexes vertexes = polyline.VertexList;
            bool flat = true;
            // An empty list stays flat, since the loop never runs and vertexes[0] is never read.
            foreach (Vertex vertex in vertexes)
                flat &= vertex.z == vertexes[0].z;
            Begin("POLYLINE", polyline);
            // 66 = 1 tells the reader that VERTEX groups and a SEQEND follow.
            Code(66, 1);
            // Only the z of this point counts: the common elevation of a flat polyline, else 0.
            Point(10, new gPoint(0.0, 0.0, flat && vertexes.Count > 0 ? vertexes[0].z : 0.0));
            // Bit 1 is closed and bit 8 is 3D, so a closed 3D polyline gets 9.
            Code(70, ((polyline.Flag & VdConstPlineFlag.PlFlagCLOSE) != 0 ? 1 : 0) | (flat ? 0 : 8));
            foreach (Vertex vertex in vertexes)
            {
                // Each VERTEX, and the SEQEND, carries the polyline's own layer, line type and
                // color through Begin.
                Begin("VERTEX", polyline);
                Point(10, vertex);
                Code(42, vertex.Bulge);
                // 32 marks a vertex of a 3D polyline.
                Code(70, flat ? 0 : 32);
            }
            Begin("SEQEND", polyline);
        }

        /// <summary>A TEXT or an ATTRIB, whose vertical justification has the code verCode (73 or 74).</summary>
        void WriteText(string type, vdText text, int verCode)
        {
            // Justifications are written as their index in HorJust and VerJust; a value missing
            // from the array (index -1) becomes 0.
            int hor = Math.Max(0, Array.IndexOf(HorJust, text.HorJustify));
            int ver = Math.Max(0, Array.IndexOf(VerJust, text.VerJustify));
            Begin(type, text);
            Point(10, text.InsertionPoint);
            Code(40, text.Height);
            Code(1, Escape(text.TextString));
            Code(50, Globals.RadiansToDegrees(text.Rotation));
            Code(41, text.WidthFactor);
            Code(51, text.ObliqueAngle);
            Code(7, Escape(text.Style == null ? "Standard" : text.Style.Name));
            Code(72, hor);
            // the other justifications than left on the base line sit at (or run to) the second point
            if (hor != 0 || ver != 0)
                Point(11, hor == 3 || hor == 5 ? text.AlignmentPoint : text.InsertionPoint);
            // The vertical code comes after the second point; TEXT passes 73 and ATTRIB 74.
            Code(verCode, ver);
        }

        void WriteMText(vdMText mtext)
        {
            Begin("MTEXT", mtext);
            Point(10, mtext.InsertionPoint);
            Code(40, mtext.Height);
            Code(41, mtext.BoxWidth);
            // Attachment point 1 to 9, row by row: vertical index 1 and horizontal index 2 give
            // 1*3+2+1 = 6.
            Code(71, Math.Max(0, Array.IndexOf(MTextVer, mtext.VerJustify)) * 3 + Math.Max(0, Array.IndexOf(MTextHor, mtext.HorJustify)) + 1);
            Code(50, mtext.Rotation);
            Code(7, Escape(mtext.Style == null ? "Standard" : mtext.Style.Name));
            // the text goes in pieces of 250 characters: all but the last as 3
            string text = Escape(mtext.TextString);
            // Pieces are cut after escaping: 600 characters give two 3 groups of 250 and a 1 group
            // of 100, while exactly 250 give a single 1 group.
            for (; text.Length > 250; text = text.Substring(250))
                Code(3, text.Substring(0, 250));
            Code(1, text);
        }

        void WriteInsert(vdInsert insert)
        {
            // An insert without a block is left out entirely, attributes included.
            if (insert.Block == null)
                return;
            Begin("INSERT", insert);
            Code(2, Escape(insert.Block.Name));
            Point(10, insert.InsertionPoint);
            Code(41, insert.Xscale);
            Code(42, insert.Yscale);
            Code(43, insert.Zscale);
            Code(50, Globals.RadiansToDegrees(insert.Rotation));
            // Without attributes neither the 66 flag nor a SEQEND is written.
            if (insert.Attributes.Count == 0)
                return;
            Code(66, 1);
            foreach (vdAttrib attrib in insert.Attributes)
            {
                if (attrib.Deleted)
                    continue;
                WriteText("ATTRIB", attrib, 74);
                Code(2, Escape(attrib.TagString));
                // Tag 2 and these flags follow WriteText's groups; bit 1 is invisible and bit 2
                // constant.
                Code(70, (attrib.InVisibleMode ? 1 : 0) | (attrib.IsConstant ? 2 : 0));
            }
            // SEQEND closes the attribute list and takes the insert's layer and color.
            Begin("SEQEND", insert);
        }

        /// <summary>The type record of a figure and its layer (8), line type (6) and color (62).</summary>
        void Begin(string type, vdFigure fig)
        {
            Code(0, type);
            Code(8, Escape(fig.Layer == null ? "0" : fig.Layer.Name));
            // No 6 group is written when the line type is unset or by layer, so the figure takes
            // its layer's.
            if (fig.LineType != null && !fig.LineType.IsByLayer())
                Code(6, LineTypeName(fig.LineType));
            // The color is always written, as fixcolor returns it for the pen's index.
            Code(62, fixcolor(fig.PenColor.OldColorIndex));
        }

        /// <summary>The type record of a group and its name (2).</summary>
        void Begin(string type, string name)
        {
            Code(0, type);
            Code(2, name);
        }

        string LineTypeName(vdLineType lineType)
        {
            // Comparing by reference with the document's solid line type names it CONTINUOUS both
            // in the table and in every reference, so the two match.
            return lineType == doc.LineTypes.Solid ? "CONTINUOUS" : Escape(lineType.Name);
        }

        void Code(int code, string value)
        {
            // Each group is two lines, the code and then the value; the invariant culture keeps
            // local digits and separators out.
            writer.WriteLine(code.ToString(CultureInfo.InvariantCulture));
            writer.WriteLine(value);
        }

        void Code(int code, double value)
        {
            // "R" round-trips the double, so 0.1 is written as 0.1 and reads back as the same
            // value; the invariant culture gives a '.' decimal point.
            Code(code, value.ToString("R", CultureInfo.InvariantCulture));
        }

        void Point(int code, gPoint point)
        {
            // The y and z codes are the x code plus 10 and 20: code 10 writes 10, 20, 30 and code
            // 11 writes 11, 21, 31.
            Code(code, point.x);
            Code(code + 10, point.y);
            Code(code + 20, point.z);
        }

        /// <summary>The text as ASCII: other characters as \U+XXXX, line breaks as ^M^J.</summary>
        static string Escape(string text)
        {
            StringBuilder sb = new StringBuilder();
            // Null becomes empty, and each CRLF is joined into one '\n' first, so a break gives
            // one ^M^J, not two; a lone '\r' is kept.
            foreach (char c in (text ?? "").Replace("\r\n", "\n"))
            {
                // Characters above 127 go out per UTF-16 code unit as four hex digits, e.g. 'é'
                // (233) as \U+00E9.
                if (c == '\n')
                    sb.Append("^M^J");
                else if (c > 127)
                    sb.AppendFormat(CultureInfo.InvariantCulture, "\\U+{0:X4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
