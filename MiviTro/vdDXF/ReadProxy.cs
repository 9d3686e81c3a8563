/*
 * Converts a binary proxy graphics stream into drawing entities for a vdDocument. explodeProxies
 * reads an 8-byte header that gives the stream size, then keeps handing the reader to
 * proxyreadObject, which consumes one size-prefixed block per call. Geometry blocks build figures.
 * Attribute blocks (color, layer, line type, fill, line weight, line type scale, thickness and
 * model transforms) only update running state that the caller owns and passes back in on every
 * call. Each figure built is passed through fillFigureProperties, which applies the current
 * transform and attributes before the figure is added to the result. A hex-string overload and a
 * COM-visible instance method both lead into the byte-array version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using System.Xml.Serialization;
using MiviTro.Generics;
using MiviTro.Serialize;
using System.IO;
using System.Runtime.InteropServices;
using GpcWrapper = MiviTro.Geometry.GpcWrapper;

namespace vdDXF
{
    /// <summary>
    /// COM-exposed entry point with a fixed class Guid. COM clients reach it through IReadProxy,
    /// and all parsing is done by the static members below.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IReadProxy))]
    [Guid("D6658A84-3270-4CD1-A20F-395AA8EC8094")]
    public class ReadProxy : IReadProxy
    {
        #region IReadProxy Members
        /// <summary>
        /// Instance wrapper for COM callers. It forwards unchanged to the static byte-array parser,
        /// so a null array gives null here as well.
        /// </summary>
        public MiviTro.Professional.vdCollections.vdEntities ExplodeProxies(byte[] bytes, vdDocument document, vdFigure matchPropertiesFig)
        {
            return ReadProxy.explodeProxies(bytes, document, matchPropertiesFig);
        }

        #endregion
        /// <summary>
        /// Type codes read from the second Int32 of each block header. Codes with no case in
        /// proxyreadObject, including EXTENTS, the clip pair, PLSTNAME and any undeclared number,
        /// go to the default branch, which skips their payload. ToString on an undeclared value
        /// gives the number itself, and that number is what appears in the error messages.
        /// </summary>
        private enum proxyType
        {
            POXY_EXTENTS = 1,
            POXY_CIRCLE = 2,
            POXY_CIRCLE3PT = 3,
            POXY_CIRCARC = 4,
            POXY_CIRCARC3PT = 5,
            POXY_POLYLINE = 6,
            POXY_POLYLGON = 7,
            POXY_MESH = 8,
            POXY_SHELL = 9,
            POXY_TEXT = 10,
            POXY_TEXT2 = 11,
            POXY_XLINE = 12,
            POXY_RAY = 13,
            POXY_COLOR = 14,
            POXY_LAYER = 16,
            POXY_LINETYPE = 18,
            POXY_MARKER = 19,
            POXY_FILLON = 20,
            POXY_TRUECOLOR = 22,
            POXY_LNWEIGHT = 23,
            POXY_LTSCALE = 24,
            POXY_THICKNESS = 25,
            POXY_PLSTNAME = 26,
            POXY_PUSH_CLIP = 27,
            POXY_POP_CLIP = 28,
            POXY_PUSH_MODELXFORM = 29,
            POXY_PUSH_MODELXFORM2 = 30,
            POXY_POP_MODELXFORM = 31,
            POXY_LAYER_NAME = 128,
            POXY_LINETYPE_NAME = 129,
            POXY_PFACE = 1024
        };

        /// <summary>
        /// Applies the running attribute state to a freshly built figure. The transform comes
        /// first, so the geometry is moved into the current model space before the properties are
        /// set. A null figure is ignored.
        /// </summary>
        private static void fillFigureProperties(vdFigure retfig, vdDocument document, Stack<Matrix> matstack, vdColor currentColor, string currentlayerName, string currentLineTypeName, int currentlayer, int currentLineType, int cuurentFillOn, int currentLineWeight, double currentLtScale, double currentThickness)
        {
            if (retfig != null)
            {
                // Only the top of the stack is used; it already holds the product of every pushed
                // transform, because each push multiplies the new matrix by the previous top.
                retfig.Transformby(matstack.Peek());
                retfig.PenColor = currentColor;
                // The line type codes match what the POXY_LINETYPE case stores: -1 gives ByLayer,
                // -2 gives ByBlock, 0 gives Solid, and any other value is looked up by the last
                // name read from a POXY_LINETYPE_NAME block.
                if (currentLineType == -1)
                    retfig.LineType = document.LineTypes.ByLayer;
                else if (currentLineType == -2)
                    retfig.LineType = document.LineTypes.ByBlock;
                else if (currentLineType == 0)
                    retfig.LineType = document.LineTypes.Solid;
                else
                    retfig.LineType = document.LineTypes.FindName(currentLineTypeName);
                // A layer code of 0 selects the document's Standard layer. Any other code looks up
                // the layer by the last name read from a POXY_LAYER_NAME block.
                if (currentlayer == 0)
                    retfig.Layer = document.Layers.Standard;
                else
                    retfig.Layer = document.Layers.FindName(currentlayerName);
                // The raw Int32 from a POXY_LNWEIGHT block is cast straight to the enum, with no
                // range check.
                retfig.LineWeight = (VdConstLineWeight)currentLineWeight;
                retfig.LineTypeScale = currentLtScale;
                // Only polylines can be filled. A fill flag of exactly 1 attaches new solid hatch
                // properties; any other value leaves the hatch as it came from defaults and the
                // matched figure.
                if (retfig is vdPolyline)
                    if (cuurentFillOn == 1)
                    {
                        (retfig as vdPolyline).HatchProperties = new vdHatchProperties();
                        (retfig as vdPolyline).HatchProperties.FillMode = VdConstFill.VdFillModeSolid;
                    }
                // Thickness is set only when it is nonzero, so a figure keeps whatever thickness
                // MatchProperties gave it until a POXY_THICKNESS block sets a nonzero value.
                if (retfig is vdCurve)
                    if (currentThickness != 0)
                        (retfig as vdCurve).Thickness = currentThickness;
            }
        }

        /// <summary>
        /// Reads a zero-terminated ASCII string and adds its full length, terminator included, to
        /// the caller's byte tally. For example, the bytes A, B, 0 return "AB" and add 3. If the
        /// stream ends before a zero byte, ReadByte throws EndOfStreamException.
        /// </summary>
        static private string ReadString(BinaryReader reader, ref int readbytes)
        {
            byte b = 0;
            ByteArray byteArray = new ByteArray();
            while ((b = reader.ReadByte()) != 0)
            {
                readbytes++;
                byteArray.AddItem(b);
            }
            // This counts the terminator byte, which the loop consumed but did not count.
            readbytes++;
            return Encoding.ASCII.GetString(byteArray.ToByteArray());
        }

        /// <summary>
        /// Reads a block's remaining payload after checking that the count is not negative and is
        /// no larger than what is left in the stream. A bad count raises the same proxy error as a
        /// size mismatch, instead of a short read.
        /// </summary>
        private static byte[] ReadBlockBytes(BinaryReader reader, int count, int type)
        {
            if (count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position)
                throw new Exception("Proxy bytes Error :" + ((proxyType)type).ToString());
            return reader.ReadBytes(count);
        }
        /// <summary>
        /// Parses one block: an Int32 size that includes the 8 header bytes, an Int32 type code,
        /// then the payload. Each case adds the bytes it reads to readbytes, and the final check
        /// requires that sum to equal blockSz - 8. Attribute values are ref parameters, and
        /// currentColor and matstack are objects changed in place, so changes here carry into later
        /// blocks.
        /// </summary>
        private static void proxyreadObject(vdEntities ents, BinaryReader reader, vdDocument document, vdFigure matchPropertiesFig, Stack<Matrix> matstack, vdColor currentColor, ref string currentlayerName, ref string currentLineTypeName, ref int currentlayer, ref int currentLineType, ref int cuurentFillOn, ref int currentLineWeight, ref double currentLtScale, ref double currentThickness)
        {
            int blockSz = reader.ReadInt32();
            int type = reader.ReadInt32();
            // Payload length without the header. For example, a circle payload is 24 + 8 + 24 = 56
            // bytes, so its block must declare a size of 64.
            int endofProxy = blockSz - 8;
            int readbytes = 0;
            switch ((proxyType)(type))
            {
                // Circle: center, radius and extrusion vector. MatchProperties copies the template
                // figure's properties before the geometry and current attributes are set, so the
                // proxy state wins over the template.
                case proxyType.POXY_CIRCLE:
                    vdCircle vdcircle = new vdCircle();
                    vdcircle.SetUnRegisterDocument(document);
                    vdcircle.setDocumentDefaults();
                    vdcircle.MatchProperties(matchPropertiesFig, null);
                    vdcircle.Center = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdcircle.Radius = (reader.ReadDouble());
                    readbytes += 8;
                    vdcircle.ExtrusionVector = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    fillFigureProperties(vdcircle, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdcircle);
                    break;
                // Circle through three points: 72 bytes and no extrusion vector. The center is
                // computed from the points, and the radius is the distance from the first point to
                // that center.
                case proxyType.POXY_CIRCLE3PT:
                    gPoint start = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    gPoint end = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    gPoint other = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdCircle vdcircle1 = new vdCircle();
                    vdcircle1.SetUnRegisterDocument(document);
                    vdcircle1.setDocumentDefaults();
                    vdcircle1.MatchProperties(matchPropertiesFig, null);
                    vdcircle1.Center = Globals.getCircleCenFrom3Pts(start, end, other);
                    vdcircle1.Radius = start.Distance3D(vdcircle1.Center);
                    fillFigureProperties(vdcircle1, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdcircle1);
                    break;
                // Arc: center, radius, extrusion, a start direction vector, a sweep angle and an
                // Int32, for a 92-byte payload (block size 100).
                case proxyType.POXY_CIRCARC:
                    vdArc vdarc = new vdArc();
                    vdarc.SetUnRegisterDocument(document);
                    vdarc.setDocumentDefaults();
                    vdarc.MatchProperties(matchPropertiesFig, null);
                    vdarc.Center = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdarc.Radius = (reader.ReadDouble());
                    readbytes += 8;
                    vdarc.ExtrusionVector = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    Vector stAngle = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    // The start angle comes from the 2D direction of the vector, and the end angle
                    // is the start plus the sweep read next.
                    vdarc.StartAngle = stAngle.Angle2DDirection();
                    vdarc.EndAngle = vdarc.StartAngle + reader.ReadDouble();
                    readbytes += 8;
                    Int32 isccw = reader.ReadInt32();
                    readbytes += 4;
                    fillFigureProperties(vdarc, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdarc);
                    break;
                // Arc through three points: the first and third are the ends and the second lies
                // on the arc, followed by an Int32, for 76 payload bytes.
                case proxyType.POXY_CIRCARC3PT:
                    gPoint start1 = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    gPoint end1 = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    gPoint other1 = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdArc vdarc1 = new vdArc();
                    vdarc1.SetUnRegisterDocument(document);
                    vdarc1.setDocumentDefaults();
                    vdarc1.MatchProperties(matchPropertiesFig, null);
                    vdarc1.Center = Globals.getCircleCenFrom3Pts(start1, end1, other1);
                    vdarc1.Radius = start1.Distance3D(vdarc1.Center);
                    double st = Globals.GetAngle(vdarc1.Center, start1);
                    double endAngle = Globals.GetAngle(vdarc1.Center, other1);
                    // The arc runs from StartAngle to EndAngle. If the middle point is not on the
                    // arc swept from the first point's angle to the third point's angle, the two
                    // angles are swapped so the arc passes through the middle point.
                    if (Globals.PointOnArc(vdarc1.Center, vdarc1.Radius, st, endAngle, end1))
                    {
                        vdarc1.StartAngle = st;
                        vdarc1.EndAngle = endAngle;
                    }
                    else
                    {
                        vdarc1.StartAngle = endAngle;
                        vdarc1.EndAngle = st;
                    }
                    Int32 isccw1 = reader.ReadInt32();
                    readbytes += 4;
                    fillFigureProperties(vdarc1, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdarc1);
                    break;
                // Open polyline: an Int32 count, then 24 bytes per point. For example, 3 points
                // give 4 + 72 = 76 payload bytes, so the block size is 84.
                case proxyType.POXY_POLYLINE:
                    vdPolyline polyline = new vdPolyline();
                    polyline.SetUnRegisterDocument(document);
                    polyline.setDocumentDefaults();
                    polyline.MatchProperties(matchPropertiesFig, null);
                    int pointsno = reader.ReadInt32();
                    readbytes += 4;
                    for (int i = 0; i < pointsno; i++)
                    {
                        polyline.VertexList.Add(new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                        readbytes += 24;
                    }
                    fillFigureProperties(polyline, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(polyline);
                    break;
                // Same layout as the polyline, but the result is flagged closed.
                case proxyType.POXY_POLYLGON:
                    vdPolyline polygon = new vdPolyline();
                    polygon.SetUnRegisterDocument(document);
                    polygon.setDocumentDefaults();
                    polygon.MatchProperties(matchPropertiesFig, null);
                    int pointsno1 = reader.ReadInt32();
                    readbytes += 4;
                    for (int i = 0; i < pointsno1; i++)
                    {
                        polygon.VertexList.Add(new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                        readbytes += 24;
                    }
                    polygon.Flag = VdConstPlineFlag.VdFlagClosed;
                    fillFigureProperties(polygon, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(polygon);
                    break;
                // Mesh: Int32 rows and columns, then rows * cols points in row order. A polyface
                // is built with one quad for each cell of the grid.
                case proxyType.POXY_MESH:
                    vdPolyface mesh = new vdPolyface();
                    mesh.SetUnRegisterDocument(document);
                    mesh.setDocumentDefaults();
                    mesh.MatchProperties(matchPropertiesFig, null);

                    int rows = reader.ReadInt32();
                    readbytes += 4;
                    int cols = reader.ReadInt32();
                    readbytes += 4;
                    int totalPoints = 0;
                    int faceIndex = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                        {
                            mesh.VertexList.Add(new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                            readbytes += 24;
                            totalPoints++;
                            //create faces
                            if (j <= cols - 2 && i <= rows - 2)
                            {
                                faceIndex = i * cols + j + 1;
                                mesh.FaceList.AddItem(faceIndex);

                                faceIndex = (i + 1) * cols + j + 1;
                                mesh.FaceList.AddItem(faceIndex);

                                faceIndex = (i + 1) * cols + j + 1 + 1;
                                mesh.FaceList.AddItem(faceIndex);

                                faceIndex = i * cols + j + 1 + 1;
                                mesh.FaceList.AddItem(faceIndex);

                                faceIndex = -1;
                                mesh.FaceList.AddItem(faceIndex);
                            }
                        }
                    }
                    fillFigureProperties(mesh, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(mesh);
                    break;
                // Polyface: an Int32 vertex count and the points, then an Int32 count and that
                // many raw Int32 face-list entries. These are stored as they are, with no check
                // against the vertex count.
                case proxyType.POXY_PFACE:
                    gPoints vertexList = new gPoints();
                    int no1 = reader.ReadInt32();
                    readbytes += 4;
                    for (int i = 0; i < no1; i++)
                    {
                        vertexList.Add(new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                        readbytes += 24;
                    }
                    int no2 = reader.ReadInt32();
                    readbytes += 4;
                    Int32Array faceList = new Int32Array();
                    for (int i = 0; i < no2; i++)
                    {
                        faceList.AddItem(reader.ReadInt32());
                        readbytes += 4;
                    }
                    vdPolyface pface = new vdPolyface();
                    pface.SetUnRegisterDocument(document);
                    pface.setDocumentDefaults();
                    pface.MatchProperties(matchPropertiesFig, null);
                    pface.VertexList = vertexList;
                    pface.FaceList = faceList;
                    fillFigureProperties(pface, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(pface);
                    break;
                // Shell: an Int32 vertex count and the points, then an Int32 entry count and a
                // face list. Each face is an Int32 size followed by that many vertex indices.
                case proxyType.POXY_SHELL:
                    gPoints vp = new gPoints();
                    int no = reader.ReadInt32();
                    readbytes += 4;
                    for (int i = 0; i < no; i++)
                    {
                        vp.Add(new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
                        readbytes += 24;
                    }
                    int no2s = reader.ReadInt32();
                    readbytes += 4;
                    int fp = 0;
                    int ind = 1;
                    vdArray<gPoints> VertexList = new vdArray<gPoints>();
                    vdArray<GpcWrapper.ClippingOperation> operations = new vdArray<GpcWrapper.ClippingOperation>();
                    // ind starts at 1 and grows by one for the size entry and by the size for the
                    // indices. For a count of 8 and the entries 3,0,1,2,-3,4,5,6, the first face
                    // uses vp[0..2] with Union and ind goes 1 to 5; the second uses vp[4..6] with
                    // Difference and ind goes to 9, which ends the loop.
                    while (ind < no2s)
                    {
                        Int32 si = reader.ReadInt32();
                        readbytes += 4;
                        ind++;
                        // A negative face size records Difference and a positive one records
                        // Union. The absolute value is then used as the number of indices to read.
                        if (si < 0)
                            operations.AddItem(GpcWrapper.ClippingOperation.Difference);
                        else
                            operations.AddItem(GpcWrapper.ClippingOperation.Union);
                        si = Math.Abs(si);
                        gPoints fl = new gPoints();
                        VertexList.AddItem(fl);
                        for (int i = 0; i < si; i++)
                        {
                            Int32 index = reader.ReadInt32();
                            readbytes += 4;
                            // Each index must fall inside the vertex list just read, or the block
                            // is rejected with the proxy error. Vertices are cloned so that faces
                            // sharing an index do not share a gPoint.
                            if (index < 0 || index >= vp.Count)
                                throw new Exception("Proxy bytes Error :" + ((proxyType)type).ToString());
                            fl.Add((gPoint)vp[index].Clone());
                        }
                        fp++;
                        ind = ind + si;
                    }
                    // Any bytes left in the block after the face list are consumed here, so the
                    // size check at the end passes however many entries the loop stopped short of.
                    byte[] extraByte = ReadBlockBytes(reader, endofProxy - readbytes, type);
                    readbytes += extraByte.Length;
                    {
                        // Each face outline is triangulated into separate 3D faces. The normal's Z
                        // sign is negative when the signed area is positive and positive
                        // otherwise, so the outline's winding decides the triangulation direction.
                        foreach (gPoints vertexes in VertexList)
                        {
                            double arX = vertexes.Area();
                            gTriangles tris = vertexes.Triangulate(new Vector(0, 0, arX > 0 ? -11 : 1));
                            foreach (gTriangle m in tris)
                            {
                                // Each triangle is stored as four vertices with the first
                                // repeated, because a vd3DFace here is given a four-point list.
                                gPoints vertexList1 = new gPoints();
                                vertexList1.Add(m.mp1);
                                vertexList1.Add(m.mp2);
                                vertexList1.Add(m.mp3);
                                vertexList1.Add(m.mp1);
                                vd3DFace face3d = new vd3DFace();
                                face3d.SetUnRegisterDocument(document);
                                face3d.setDocumentDefaults();
                                face3d.MatchProperties(matchPropertiesFig, null);
                                face3d.VertexList = vertexList1;
                                fillFigureProperties(face3d, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                                ents.AddItem(face3d);
                            }
                        }
                    }
                    break;
                // Single-line text: insertion point, extrusion, a direction vector that becomes
                // the rotation, height, width factor and one more double, then a zero-terminated
                // string and 3 flag bytes.
                case proxyType.POXY_TEXT:
                    vdText vdtext = new vdText();
                    vdtext.SetUnRegisterDocument(document);
                    vdtext.setDocumentDefaults();
                    vdtext.MatchProperties(matchPropertiesFig, null);
                    vdtext.InsertionPoint = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdtext.ExtrusionVector = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    Vector rotation = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdtext.Rotation = rotation.Angle2DDirection();
                    vdtext.Height = (reader.ReadDouble());
                    readbytes += 8;
                    vdtext.WidthFactor = (reader.ReadDouble());
                    readbytes += 8;
                    Double dip = reader.ReadDouble();
                    readbytes += 8;
                    vdtext.TextString = ReadString(reader, ref readbytes);
                    byte[] flags = reader.ReadBytes(3);
                    readbytes += 3;
                    fillFigureProperties(vdtext, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdtext);
                    break;
                // Multiline text: the fixed fields are read in order, then two zero-terminated
                // strings (font descriptor and big font file name).
                case proxyType.POXY_TEXT2:
                    vdMText vdmtext = new vdMText();
                    vdmtext.SetUnRegisterDocument(document);
                    vdmtext.setDocumentDefaults();
                    vdmtext.MatchProperties(matchPropertiesFig, null);

                    vdmtext.VerJustify = (VdConstVerJust)8;
                    vdmtext.HorJustify = VdConstHorJust.VdTextHorLeft;
                    vdmtext.InsertionPoint = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdmtext.ExtrusionVector = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    Vector rotation2 = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdmtext.Rotation = rotation2.Angle2DDirection();
                    vdmtext.TextString = ReadString(reader, ref readbytes);
                    byte[] flags2 = reader.ReadBytes(3);
                    readbytes += 3;
                    int dataflags = reader.ReadInt32();
                    readbytes += 4;
                    Int32 z1 = reader.ReadInt32();
                    readbytes += 4;
                    vdmtext.Height = reader.ReadDouble();
                    readbytes += 8;
                    double widthScale = reader.ReadDouble();
                    readbytes += 8;
                    Double extents = reader.ReadDouble();
                    readbytes += 8;
                    Double columnWidth = reader.ReadDouble();
                    readbytes += 8;
                    Int32 nrColumnType = reader.ReadInt32();
                    readbytes += 4;
                    Int32 columnGutter = reader.ReadInt32();
                    readbytes += 4;
                    Int32 columnAutoHeight = reader.ReadInt32();
                    readbytes += 4;
                    Int32 columnHeightCount = reader.ReadInt32();
                    readbytes += 4;
                    Int32 bgfillflag = reader.ReadInt32();
                    readbytes += 4;

                    string fontDescriptor = ReadString(reader, ref readbytes);
                    string bigFontFileName = ReadString(reader, ref readbytes);
                    // Skips any bytes left up to the declared payload end, one at a time, so the
                    // fixed check after the switch passes.
                    while (readbytes != endofProxy)
                    {
                        readbytes++;
                        reader.ReadByte();
                    }

                    // The font and width factor are written into the text as inline MText codes.
                    // For example, font "Arial", width 0.8 and text "Hi" give \FArial;\W0.8000;Hi.
                    // The number format comes from the serializer so the decimal separator does
                    // not follow the current culture.
                    vdmtext.TextString = @"\F" + fontDescriptor + @";\W" + widthScale.ToString("0.0000", MiviTro.Serialize.Activator.GetNumberFormat()) + @";"+vdmtext.TextString; 
                    fillFigureProperties(vdmtext, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdmtext);
                    break;
                // XLINE and RAY blocks both carry two points (48 bytes) and both become a plain
                // two-point vdLine.
                case proxyType.POXY_XLINE:
                    vdLine vdxline = new vdLine();
                    vdxline.SetUnRegisterDocument(document);
                    vdxline.setDocumentDefaults();
                    vdxline.MatchProperties(matchPropertiesFig, null);
                    vdxline.StartPoint = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    vdxline.EndPoint = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    fillFigureProperties(vdxline, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(vdxline);
                    break;
                case proxyType.POXY_RAY:
                    vdLine ray = new vdLine();
                    ray.SetUnRegisterDocument(document);
                    ray.setDocumentDefaults();
                    ray.MatchProperties(matchPropertiesFig, null);
                    ray.StartPoint = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    ray.EndPoint = new gPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    readbytes += 24;
                    fillFigureProperties(ray, document, matstack, currentColor, currentlayerName, currentLineTypeName, currentlayer, currentLineType, cuurentFillOn, currentLineWeight, currentLtScale, currentThickness);
                    ents.AddItem(ray);
                    break;
                // Sets the indexed color for the figures that follow. Index values 0 and 256 swap
                // with each other, other values pass through, and all are cast to short.
                case proxyType.POXY_COLOR:
                    Int32 colorIndex = reader.ReadInt32();
                    readbytes += 4;
                    if (colorIndex == 0)
                        colorIndex = 256;
                    else if (colorIndex == 256)
                        colorIndex = 0;
                    currentColor.OldColorIndex = (short)colorIndex;
                    break;
                // Reads three bytes in red, green, blue order, so a true color block has a 3-byte
                // payload (block size 11).
                case proxyType.POXY_TRUECOLOR:
                    currentColor.FromRGB(reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
                    readbytes += 3;
                    break;
                // The layer value is read to keep the count right, but only the layer code is
                // reset to 0, which makes later figures use the Standard layer.
                case proxyType.POXY_LAYER:
                    reader.ReadInt32();
                    readbytes += 4;
                    currentlayer = 0;
                    break;
                // Stores the name used by fillFigureProperties whenever the layer code is nonzero.
                case proxyType.POXY_LAYER_NAME:
                    currentlayerName = ReadString(reader, ref readbytes);
                    break;
                // Stores the name used by fillFigureProperties whenever the line type code is not
                // -1, -2 or 0.
                case proxyType.POXY_LINETYPE_NAME:
                    currentLineTypeName = ReadString(reader, ref readbytes);
                    break;
                case proxyType.POXY_LINETYPE:
                    // UInt32.MaxValue (the bit pattern of -1) becomes -1 and the next value down
                    // becomes -2; all other values, including 0, give 0, which means Solid.
                    UInt32 iLinetype = reader.ReadUInt32();
                    readbytes += 4;
                    if (iLinetype == 4294967295)
                        currentLineType = -1;
                    else if (iLinetype == 4294967294)
                        currentLineType = -2;
                    else if (iLinetype == 0)
                        currentLineType = 0;
                    else
                        currentLineType = 0;
                    break;
                // A value of exactly 1 later turns on solid fill for polylines, and any other
                // value leaves them unfilled.
                case proxyType.POXY_FILLON:
                    cuurentFillOn = reader.ReadInt32();
                    readbytes += 4;
                    break;
                case proxyType.POXY_LNWEIGHT:
                    currentLineWeight = reader.ReadInt32();
                    readbytes += 4;
                    break;
                case proxyType.POXY_LTSCALE:
                    currentLtScale = reader.ReadDouble();
                    readbytes += 8;
                    break;
                case proxyType.POXY_THICKNESS:
                    currentThickness = reader.ReadDouble();
                    readbytes += 8;
                    break;
                // Reads 16 doubles in row order into A00 through A33. The new matrix is multiplied
                // by the current top before it is pushed, so nested transforms compose and each
                // POP_MODELXFORM restores the previous combined matrix.
                case proxyType.POXY_PUSH_MODELXFORM:
                    Matrix mat = new Matrix();
                    mat.A00 = reader.ReadDouble();
                    mat.A01 = reader.ReadDouble();
                    mat.A02 = reader.ReadDouble();
                    mat.A03 = reader.ReadDouble();
                    mat.A10 = reader.ReadDouble();
                    mat.A11 = reader.ReadDouble();
                    mat.A12 = reader.ReadDouble();
                    mat.A13 = reader.ReadDouble();
                    mat.A20 = reader.ReadDouble();
                    mat.A21 = reader.ReadDouble();
                    mat.A22 = reader.ReadDouble();
                    mat.A23 = reader.ReadDouble();
                    mat.A30 = reader.ReadDouble();
                    mat.A31 = reader.ReadDouble();
                    mat.A32 = reader.ReadDouble();
                    mat.A33 = reader.ReadDouble();
                    matstack.Push(mat * matstack.Peek());
                    readbytes += 8 * 16;
                    break;
                // Only the leading normal vector is used to build the matrix through ApplyECS2WCS.
                // The 13 doubles after it are read so that the payload still totals 16 doubles
                // (128 bytes).
                case proxyType.POXY_PUSH_MODELXFORM2:
                    Vector normal = new Vector(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                    Matrix mat2 = new Matrix();
                    mat2.ApplyECS2WCS(normal);

                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    reader.ReadDouble();
                    matstack.Push(mat2 * matstack.Peek());
                    readbytes += 8 * 16;
                    break;
                // Takes no payload, so the block must declare a size of exactly 8. Popping the
                // base matrix would leave the stack empty, and the next Peek would throw
                // InvalidOperationException.
                case proxyType.POXY_POP_MODELXFORM:
                    matstack.Pop();
                    break;
                // Reads the 4-byte marker value so that the byte count matches.
                case proxyType.POXY_MARKER:
                    reader.ReadInt32();
                    readbytes += 4;
                    break;
                // Unhandled or unknown types skip their whole payload. ReadBlockBytes first checks
                // it against the stream length, and then readbytes equals endofProxy by
                // construction.
                default:
                    ReadBlockBytes(reader, blockSz - 8, type);
                    readbytes += (blockSz - 8);
                    break;
            }
            // Rejects any block whose declared size does not match what its case consumed. This
            // stops a misread from shifting every following block.
            if (readbytes != endofProxy)
            {
                throw new Exception("Proxy bytes Error :" + ((proxyType)type).ToString());
            }
        }

        /// <summary>
        /// Decodes a hex string into raw bytes with ByteArray.AddHexString, then parses them with
        /// the byte-array overload.
        /// </summary>
        public static vdEntities explodeProxies(string hexbytes, vdDocument document, vdFigure matchPropertiesFig)
        {
            ByteArray hexBytes = new ByteArray();
            hexBytes.AddHexString(hexbytes);
            byte[] bytes = hexBytes.ToByteArray();
            return ReadProxy.explodeProxies(bytes, document, matchPropertiesFig);
        }

        /// <summary>
        /// Parses a whole proxy graphics buffer into new, unregistered entities. It returns null
        /// for a null buffer and propagates the proxy error on the first malformed block.
        /// </summary>
        public static vdEntities explodeProxies(byte[] bytes, vdDocument document, vdFigure matchPropertiesFig)
        {
            vdEntities vds = new vdEntities();
            if (bytes == null)
                return null;
            MemoryStream ms = new MemoryStream(bytes);
            BinaryReader reader = new BinaryReader(ms);
            //first 8 bytes are header: 4 bytes blocksize, 4 bytes type
            Int32 size = reader.ReadInt32();
            Int32 type = reader.ReadInt32();
            // The stack starts with one base matrix that every pushed transform multiplies into,
            // and fillFigureProperties always reads its top.
            Stack<Matrix> matstack = new Stack<Matrix>();
            matstack.Push(new Matrix());
            // Starting state: default color, empty names, layer and line type code 0 (Standard
            // layer and Solid line type), no fill, line weight 0, line type scale 1 and no
            // thickness.
            vdColor currentColor = new vdColor();
            string currentlayerName = "";
            string currentLineTypeName = "";
            int currentlayer = 0;
            int currentLineType = 0;
            int cuurentFillOn = 0;
            int currentLineWeight = 0;
            double currentLtScale = 1;
            double currentThickness = 0;
            // Each call consumes exactly one block or throws, so the position always moves forward
            // and the loop ends once the declared size is reached.
            while (reader.BaseStream.Position < size)
            {
                ReadProxy.proxyreadObject(vds, reader, document, matchPropertiesFig, matstack, currentColor, ref currentlayerName, ref currentLineTypeName, ref currentlayer, ref currentLineType, ref cuurentFillOn, ref currentLineWeight, ref currentLtScale, ref currentThickness);
            }
            // Closing the reader also closes the MemoryStream it wraps. The entity collection is
            // not tied to the stream and stays valid.
            reader.Close();
            return vds;
        }
    }
}
