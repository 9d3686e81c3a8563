/*
 * Parses TrueType glyph records from a MemoryReader into Glyph objects and turns them into point
 * lists. GetSimpleGlyph decodes flags and delta-coded coordinates into one Contour per contour,
 * while ReadCompositeGlyph stores only the component references with their transforms.
 * Get_GlyphCountours resolves components through the ttf font and copies each component's contours
 * through ContourPoint's transform. GlyphToOutline turns stored contours into closed OFTPoint
 * lists. Contour and Glyphs are typed wrappers over the list class from MiviTro.Generic.
 */
using System;
using System.Collections.Generic;
using MiviTro.Generic;

namespace MiviTro.Fonts
{
    struct OFTPoint
    {
        public int x, y;
        public OFTPoint(int xpos, int ypos)
        {
            x = xpos;
            y = ypos;
        }
    }

    class CompositeSubGlyph
    {
        public int GlyphIndex;
        public ushort Flags;
        public OTFScale Scale;

        public int Arg1;
        public int Arg2;
        /// <summary>
        /// Counts as identity only when the linear part is unit and both offsets are zero, so a
        /// pure translation still goes through the transform in ContourPoint.
        /// </summary>
        public bool IsIdentityMatrix()
        {
            return ((this.Scale.xx == 1.0) && (this.Scale.yy == 1.0) && (this.Scale.xy == 0.0) && (this.Scale.yx == 0) && this.Arg1 == 0 && this.Arg2 == 0);
        }
        public CompositeSubGlyph(int glyphIndex, ushort flags, OTFScale scale)
        {
            this.GlyphIndex = glyphIndex;
            this.Flags = flags;
            this.Scale = scale;
        }

        /// <summary>
        /// Sets only index, flags and offsets; Scale is not assigned by this constructor.
        /// </summary>
        public CompositeSubGlyph(int glyphIndex, ushort flags, int arg1, int arg2)
        {
            this.GlyphIndex = glyphIndex;
            this.Flags = flags;
            Arg1 = arg1;
            Arg2 = arg2;
        }
    }

    class ContourPoint
    {
        public short x;
        public short y;
        public bool onCurve;

        public ContourPoint()
        {
            x = 0;
            y = 0;
            onCurve = false;
        }
        /// <summary>
        /// Copies a point and, unless the component transform is identity, maps it as x' = xx*x +
        /// xy*y + Arg1 and y' = yx*x + yy*y + Arg2. Example: xx = yy = 0.5, Arg1 = 100, Arg2 = 0
        /// maps (200, 40) to (200, 20). The cast to short truncates fractions toward zero.
        /// </summary>
        public ContourPoint(ContourPoint clone, CompositeSubGlyph matrix)
        {
            this.x = clone.x;
            this.y = clone.y;
            this.onCurve = clone.onCurve;

            if (matrix.IsIdentityMatrix())
                return;

            x = (short)(matrix.Scale.xx * clone.x + matrix.Scale.xy * clone.y + matrix.Arg1);
            y = (short)(matrix.Scale.yx * clone.x + matrix.Scale.yy * clone.y + matrix.Arg2);
        }
    }

    class Contour : list<ContourPoint>
    {
        public Contour()
            : base()
        {
        }

        public Contour(int capacity) : base(capacity) { }

        /// <summary>
        /// Builds a transformed copy of a component contour, with one new ContourPoint per source
        /// point; a null source yields an empty contour.
        /// </summary>
        public Contour(list<ContourPoint> clone, CompositeSubGlyph matrix)
        {
            if (clone == null) return;

            foreach (ContourPoint point in clone)
            {
                this.Add(new ContourPoint(point, matrix));
            }

        }
    }

    class Glyphs : list<Glyph>
    {
        public Glyphs() : base() { }

        public Glyphs(int capacity) : base(capacity) { }
    }


    class Glyph
    {
        public short xMin;
        public short yMin;
        public short xMax;
        public short yMax;
        public int AvanceWidth;
        public short LeftSideBearing;
        public int Index;
        /// <summary>
        /// Filled only by ReadCompositeGlyph; GetSimpleGlyph sets it to null.
        /// </summary>
        list<CompositeSubGlyph> SubGlyphsIndexes;
        /// <summary>
        /// Filled only by GetSimpleGlyph; composite glyphs keep null here and build their contours
        /// on request.
        /// </summary>
        list<Contour> GlyphCountours;
        byte[] Instructions;


        /// <summary>
        /// Starts component resolution with an empty set of glyph indices on the current path.
        /// </summary>
        public list<Contour> Get_GlyphCountours(ttf ttffont)
        {
            return Get_GlyphCountours(ttffont, new HashSet<int>());
        }

        /// <summary>
        /// Simple glyphs return their stored contours directly. For a composite, each component
        /// index is added to path before recursing and removed afterwards. A glyph that refers back
        /// to one of its ancestors is therefore skipped instead of recursing forever, while the
        /// same glyph can still appear in sibling components. The composite result is not stored
        /// and is built again on every call. It is null when there are no components and empty when
        /// no component resolves.
        /// </summary>
        private list<Contour> Get_GlyphCountours(ttf ttffont, HashSet<int> path)
        {
            if (GlyphCountours != null)
                return GlyphCountours;

            if (SubGlyphsIndexes == null || SubGlyphsIndexes.Count == 0) return null;

            list<Contour> contours = new list<Contour>();
            foreach (var item in SubGlyphsIndexes)
            {
                // Add returns false when this index is already on the current recursion path,
                // which marks a cycle.
                if (!path.Add(item.GlyphIndex))
                    continue;
                Glyph g = ttffont.GetGlyphIndex(item.GlyphIndex);
                if (g != null)
                {
                    list<Contour> subContours = g.Get_GlyphCountours(ttffont, path);
                    if (subContours != null)
                        foreach (Contour subContour in subContours)
                        {
                            // Each contour is copied through this component's scale and offset, so
                            // nested composites apply the inner transform first and the outer one
                            // on top of it.
                            contours.Add(new Contour(subContour, item));
                        }
                }
                path.Remove(item.GlyphIndex);
            }
            return contours;
        }

        public Glyph()
        {

        }

        /// <summary>
        /// Reads a simple glyph whose contour count was already read: bounding box, the end-point
        /// index of each contour, instructions, flags, then all x deltas and then all y deltas.
        /// numberOfContours must be at least one, since the last end index sets the point count.
        /// </summary>
        public static Glyph GetSimpleGlyph(MemoryReader ttfreader, short numberOfContours)
        {
            Glyph glyph = new Glyph();

            glyph.xMin = ttfreader.readShort();
            glyph.yMin = ttfreader.readShort();
            glyph.xMax = ttfreader.readShort();
            glyph.yMax = ttfreader.readShort();

            int[] countours = new int[numberOfContours];

            for (int i = 0; i < numberOfContours; ++i)
            {
                countours[i] = ttfreader.readUShort();
            }

            // End indices are zero-based and cumulative, so the last one plus one is the total
            // point count. Example: ends {3, 7} give 8 points, with points 0 to 3 in the first
            // contour and 4 to 7 in the second.
            int countourslenght = countours[numberOfContours - 1] + 1;

            int instructionLength = ttfreader.readUShort();
            glyph.Instructions = ttfreader.readBlock(instructionLength);

            System.Collections.ArrayList flags = new System.Collections.ArrayList(countourslenght);
            for (int i = 0; i < countourslenght; ++i)
            {
                byte flag = ttfreader.readByte();

                flags.Add(flag);

                // With the repeat bit, the next byte says how many more times this flag applies.
                // The inner loop adds those copies and advances i by the same amount, so i keeps
                // counting points. Example: at i = 2 a repeat count of 3 adds three copies and
                // leaves i at 5 before the outer ++i.
                if ((flag & 0x08) == 0x08) // repeat
                {
                    for (int num = i + ttfreader.readByte(); i < num; ++i)
                    {
                        flags.Add(flag);
                    }
                }
            }

            short value = 0;
            short tempval = 0;

            glyph.GlyphCountours = new list<Contour>();
            int pointIndex = 0;
            int indexP = 0;
            int indexC = 0;
            Contour C = new Contour();
            glyph.GlyphCountours.Add(C);

            // The first pass reads the x stream. Each coordinate is a delta added to the running
            // value, and points are placed into contours in order, with a new Contour opened when
            // an end index is reached.
            do
            {
                ContourPoint xpoint = new ContourPoint();

                byte flag = (byte)flags[indexP];
                xpoint.onCurve = (flag & 0x01) != 0;

                // If the short-x bit is set, one unsigned byte follows and bit 0x10 chooses its
                // sign. If it is clear and 0x10 is set, the delta is zero and nothing is read. If
                // both are clear, a signed 16-bit delta follows.
                if ((flag & 0x02) != 0)
                {
                    if ((flag & 0x10) != 0)
                    {
                        value += ttfreader.readByte();
                    }
                    else
                    {
                        value -= ttfreader.readByte();
                    }
                }
                else if ((flag & 0x10) == 0)
                {
                    value += ttfreader.readShort();
                }

                xpoint.x = value;
                C.Add(xpoint);

                if (pointIndex == countours[indexC])
                {
                    indexC++;
                    if (indexC < numberOfContours)
                    {
                        C = new Contour();
                        glyph.GlyphCountours.Add(C);
                    }
                }

                pointIndex++;
                indexP++;
            } while (pointIndex < countourslenght);

            // The y stream follows all x data, so a second pass over the same flags fills in y on
            // the points already created, walking the contours with its own end-index counter.
            indexC = 0;
            C = glyph.GlyphCountours[indexC];
            pointIndex = 0;
            int i1 = 0;

            foreach (byte flag in flags)
            {
                if ((flag & 0x04) != 0)
                {
                    if ((flag & 0x20) != 0)
                    {
                        tempval += ttfreader.readByte();
                    }
                    else
                    {
                        tempval -= ttfreader.readByte();
                    }
                }
                else if ((flag & 0x20) == 0)
                {
                    tempval += ttfreader.readShort();
                }
                // i1 is the index within the current contour; setting it to -1 on a contour change
                // makes the following ++i1 start the next contour at 0.
                C[i1].y = tempval;

                if (pointIndex == countours[indexC])
                {
                    indexC++;
                    if (indexC < numberOfContours)
                    {
                        C = glyph.GlyphCountours[indexC];
                        i1 = -1;
                    }
                }

                pointIndex++;
                ++i1;
            }

            // TrimToSize shrinks each contour's backing array to its point count.
            foreach (Contour c in glyph.GlyphCountours)
            {
                c.TrimToSize();
            }

            glyph.SubGlyphsIndexes = null;

            return glyph;
        }

        /// <summary>
        /// Reads a composite glyph: the bounding box, then component records until one lacks the
        /// more-components bit 0x0020. Each record has flags, a glyph index, two arguments and an
        /// optional transform.
        /// </summary>
        public static Glyph ReadCompositeGlyph(MemoryReader ttfreader)
        {
            Glyph glyph = new Glyph();

            glyph.xMin = ttfreader.readShort();
            glyph.yMin = ttfreader.readShort();
            glyph.xMax = ttfreader.readShort();
            glyph.yMax = ttfreader.readShort();

            glyph.SubGlyphsIndexes = new list<CompositeSubGlyph>();

            ushort flags;
            OTFScale matrix;
            do
            {
                byte b1 = ttfreader.readByte();
                byte b2 = ttfreader.readByte();
                ttfreader.Position -= 2;
                flags = ttfreader.readUShort();
                int GlyphIndex = ttfreader.readUShort();
                int Arg1, Arg2;

                // Bit 0x0001 makes the arguments 16-bit, otherwise 8-bit; bit 0x0002 makes them
                // signed values, otherwise unsigned.
                if ((flags & 0x0001) != 0)
                {
                    Arg1 = (flags & 0x0002) != 0 ? ttfreader.readShort() : ttfreader.readUShort();
                    Arg2 = (flags & 0x0002) != 0 ? ttfreader.readShort() : ttfreader.readUShort();
                }
                else
                {
                    if ((flags & 0x0002) != 0)
                    {
                        Arg1 = ttfreader.readSignedByte();
                        Arg2 = ttfreader.readSignedByte();
                    }
                    else
                    {
                        Arg1 = ttfreader.readByte();
                        Arg2 = ttfreader.readByte();
                    }
                }

                
                matrix = new OTFScale();

                // Transform entries are F2Dot14 values: one uniform scale, separate x and y
                // scales, or a full 2x2 matrix. Without any of these bits, xx and yy are set to 1.
                if ((flags & 0x0008) != 0)//WE_HAVE_A_SCALE
                {
                    matrix.xx = matrix.yy = ttfreader.readF2Dot14();
                    matrix.yx = matrix.xy = 0.0;
                }
                else if ((flags & 0x0040) != 0)//WE_HAVE_AN_X_AND_Y_SCALE
                {
                    matrix.xx = ttfreader.readF2Dot14();
                    matrix.yy = ttfreader.readF2Dot14();
                    matrix.yx = matrix.xy = 0.0;
                }
                else if ((flags & 0x0080) != 0)//WE_HAVE_A_TWO_BY_TWO
                {
                    matrix.xx = ttfreader.readF2Dot14();
                    matrix.xy = ttfreader.readF2Dot14();
                    matrix.yx = ttfreader.readF2Dot14();
                    matrix.yy = ttfreader.readF2Dot14();
                }
                else
                    matrix.xx = matrix.yy = 1.0;

                // Arguments are kept as offsets only when bit 0x0002 marks them as x and y values;
                // otherwise they are dropped and the component's Arg1 and Arg2 stay 0.
                if ((flags & 0x0002) != 0)
                {
                    glyph.SubGlyphsIndexes.Add(new CompositeSubGlyph(GlyphIndex, flags, matrix) { Arg1 = Arg1, Arg2 = Arg2 });
                }
                else
                {
                    glyph.SubGlyphsIndexes.Add(new CompositeSubGlyph(GlyphIndex, flags, matrix));
                }

            } while ((flags & 0x0020) != 0); //MORE_COMPONENTS
            if ((flags & 0x0100) != 0)//WE_HAVE_INSTRUCTIONS
            {
                int instructionLength = ttfreader.readUShort();
                byte[] Instructions = ttfreader.readBlock(instructionLength);
            }
            glyph.GlyphCountours = null;

            glyph.SubGlyphsIndexes.TrimToSize();
            return glyph;
        }

        /// <summary>
        /// Converts stored contours to OFTPoint lists and appends a copy of the first point to
        /// close each one. Example: a contour A, B, C becomes A, B, C, A. Composite glyphs return
        /// null here because they store no contours.
        /// </summary>
        public list<list<OFTPoint>> GlyphToOutline()
        {
            if (GlyphCountours == null) 
                return null;

            list<list<OFTPoint>> output = new list<list<OFTPoint>>();

            for (int i = 0; i < GlyphCountours.Count; ++i)
            {
                list<OFTPoint> countour = new list<OFTPoint>();
                for (int j = 0; j < GlyphCountours[i].Count; ++j)
                {
                    countour.Add(new OFTPoint(GlyphCountours[i][j].x, GlyphCountours[i][j].y));
                }
                countour.Add(new OFTPoint(GlyphCountours[i][0].x, GlyphCountours[i][0].y));
                countour.TrimToSize();
                output.Add(countour);
            }

            output.TrimToSize();
            return output;
        }
    }
}
