/*
 * Round-trips objects through the vdml XML writer and reader. RoundTrip writes the objects in
 * order into memory and reads them back with a MemoryDeSerializer, whose Activator maps the type
 * names in the XML to types. Node writes its fields by name in Serialize and takes them back one
 * at a time in DeSerialize. The tests cover exact numbers, streamed arrays, shared references, raw
 * text, bad input, the .vdml and zipped .vdcl files, and the zip helpers.
 */
using System;
using System.IO;
using MiviTro.Geometry;
using MiviTro.Serialize;
using Xunit;
using Activator = MiviTro.Serialize.Activator;

namespace Tests.Serialize
{
    public class SerializerTests
    {
        /// <summary>
        /// An object that saves itself the way the figures and tables do.
        /// </summary>
        public class Node : IVDSerialise
        {
            /// <summary>
            /// The defaults differ from every value a test writes, so a field the reader never set
            /// still shows "default" or -1, as the Width check in the hand-written XML test
            /// expects.
            /// </summary>
            public string Name = "default";
            public double Width = -1;
            public gPoint Position;
            public Node Child;
            public Node Shared;

            public void Serialize(Serializer serializer)
            {
                serializer.Serialize(Name, "Name");
                serializer.Serialize(Width, "Width");
                serializer.Serialize(Position, "Position");
                serializer.Serialize(Child, "Child");
                serializer.Serialize(Shared, "Shared");
            }

            /// <summary>
            /// Called per field read; it returns false for any name not listed, such as Color in
            /// the hand-written XML, and leaves the node unchanged.
            /// </summary>
            public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
            {
                switch (fieldname)
                {
                    case "Name": Name = (string)value; return true;
                    case "Width": Width = (double)value; return true;
                    case "Position": Position = (gPoint)value; return true;
                    case "Child": Child = (Node)value; return true;
                    case "Shared": Shared = (Node)value; return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Writes in the order WriteBegin, each object, WriteEnd, Flush, then takes the bytes with
        /// ToMemoryStream; the reader returns the top-level objects in the order written. A null
        /// activator is passed when only library types are written.
        /// </summary>
        static object[] RoundTrip(Activator activator, vdExportFlagsEnum flags, params object[] objects)
        {
            MemorySerializer writer = new MemorySerializer(0);
            writer.vdExportFlags = flags;
            writer.WriteBegin();
            foreach (object obj in objects)
                writer.Serialize(obj, null);
            writer.WriteEnd();
            writer.Flush();
            MemoryStream ms = writer.ToMemoryStream();
            writer.Dispose();
            return new MemoryDeSerializer(ms, activator).Read();
        }

        /// <summary>
        /// Reads XML given as a string, for input the writer would not produce.
        /// </summary>
        static object[] ReadXml(string xml, Activator activator)
        {
            return new MemoryDeSerializer(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)), activator).Read();
        }

        static Activator NodeActivator()
        {
            Activator activator = new Activator();
            // Registers the types of the geometry assembly with the "MiviTro" argument, then Node,
            // so type="Node" and the library types both resolve.
            activator.AddAssemplyTypes(typeof(gPoint).Assembly, "MiviTro");
            activator.AddType(typeof(Node));
            return activator;
        }

        [Fact]
        public void PointMatrixAndInt32ArrayReadBackEqual()
        {
            gPoint point = new gPoint(1.5, -2.25, 0.1);
            Matrix matrix = new Matrix();
            matrix.RotateZMatrix(0.3);
            matrix.TranslateMatrix(1.0 / 3.0, 2, -7.125);
            // int.MaxValue checks that the largest value survives unchanged.
            Int32Array array = new Int32Array(new int[] { 5, -7, int.MaxValue });

            object[] read = RoundTrip(null, vdExportFlagsEnum.Default, point, matrix, array);

            Assert.Equal(3, read.Length);
            Assert.Equal(point, read[0]);
            // A tolerance of 0.0 asks for bit-exact values, so the 0.3 rotation and the 1/3
            // translation must be written with all their digits.
            Assert.True(matrix.IsEqualMatrix((Matrix)read[1], 0.0));
            Int32Array readArray = (Int32Array)read[2];
            Assert.Equal(3, readArray.Count);
            Assert.Equal(new int[] { 5, -7, int.MaxValue }, new int[] { readArray[0], readArray[1], readArray[2] });
        }

        [Fact]
        public void StreamedArraysReadBackEqual()
        {
            Int32Array array = new Int32Array(new int[] { 1, 2, 3, -4 });
            // The same kind of array, written with the UseStreamedArrays flag instead of Default.
            Int32Array read = (Int32Array)RoundTrip(null, vdExportFlagsEnum.UseStreamedArrays, array)[0];
            Assert.Equal(4, read.Count);
            Assert.Equal(-4, read[3]);
        }

        [Fact]
        public void NestedAndSharedObjectsComeBackAsTheyWere()
        {
            Node shared = new Node { Name = "shared" };
            Node root = new Node { Name = "root", Width = 0.1, Position = new gPoint(1, 2, 3), Shared = shared,
                Child = new Node { Name = "child", Shared = shared } };

            // shared goes in first on its own and appears twice more inside root; the asserts
            // below expect one object for all three places.
            object[] read = RoundTrip(NodeActivator(), vdExportFlagsEnum.Default, shared, root);

            Node rshared = (Node)read[0], rroot = (Node)read[1];
            Assert.Equal("root", rroot.Name);
            Assert.Equal(0.1, rroot.Width);
            Assert.Equal(new gPoint(1, 2, 3), rroot.Position);
            Assert.Equal("child", rroot.Child.Name);
            // The child's Position was never set and is still null after reading.
            Assert.Null(rroot.Child.Position);
            // one object written twice is one object read back
            Assert.Same(rshared, rroot.Shared);
            Assert.Same(rshared, rroot.Child.Shared);
        }

        [Fact]
        public void BlankAndMultiLineTextAndTextObjectsReadBackAsWritten()
        {
            // strings are kept as they are, also blank ones and line ends;
            // an object that saves itself as text (IFromString) reads back with all its digits
            gTriangles triangles = new gTriangles();
            // 1/3, 0.1 and 1e-9 have no short exact decimal form, so any rounding in the text
            // would fail the equality asserts.
            triangles.Add(new gTriangle(new gPoint(1.0 / 3.0, 2, 0), new gPoint(0.1, 0.7, 1e-9), new gPoint(-5, 4.25, 3)));
            // A single space and the three line ends CRLF, CR and LF are what a trimming or
            // line-normalising reader would change.
            Node blank = new Node { Name = " " }, lines = new Node { Name = "a\r\nb\rc\n" };

            object[] read = RoundTrip(NodeActivator(), vdExportFlagsEnum.Default, blank, lines, triangles);

            Assert.Equal(" ", ((Node)read[0]).Name);
            Assert.Equal("a\r\nb\rc\n", ((Node)read[1]).Name);
            gTriangle triangle = ((gTriangles)read[2])[0];
            Assert.Equal(new gPoint(1.0 / 3.0, 2, 0), triangle.P1);
            Assert.Equal(new gPoint(0.1, 0.7, 1e-9), triangle.P2);
            Assert.Equal(new gPoint(-5, 4.25, 3), triangle.P3);
        }

        [Fact]
        public void MissingUnknownAndUnreadableFields()
        {
            // Width is missing, Color is taken by no object, Other is of a type nobody knows:
            // the object keeps its own Width, the rest is left and the references after it stay right.
            string xml = "<?xml version=\"1.0\"?><vdml version=\"1.0\">"
                + "<Node type=\"Node\"><Name type=\"String\">a</Name><Color type=\"Int32\">7</Color>"
                + "<Other type=\"NoSuchType\"><Child type=\"Node\"/></Other>"
                + "<Child type=\"Node\"><Name type=\"String\">b</Name></Child>"
                + "<Shared ref=\"3\"/></Node></vdml>";
            Node node = (Node)ReadXml(xml, NodeActivator())[0];
            Assert.Equal("a", node.Name);
            Assert.Equal(-1, node.Width);
            Assert.Equal("b", node.Child.Name);
            Assert.Same(node.Child, node.Shared);

            // A root element other than vdml is rejected.
            Assert.Throws<InvalidDataException>(() => ReadXml("<drawing/>", NodeActivator()));
            // A ref to an object number that was never read is rejected too.
            Assert.Throws<InvalidDataException>(() => ReadXml("<vdml><Node type=\"Node\"><Child ref=\"5\"/></Node></vdml>", NodeActivator()));
        }

        [Fact]
        public void FilesKeepTheirTextInVdmlAndVdcl()
        {
            // A fresh folder per run keeps the files apart; the finally removes it with everything
            // in it.
            string folder = Path.Combine(Path.GetTempPath(), "ser_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                foreach (string ext in new string[] { ".vdml", ".vdcl" })
                {
                    string fileName = Path.Combine(folder, "drawing" + ext);
                    // The Serializer gets only the file name, and the same code writes both
                    // extensions; the check after the loop shows the .vdcl comes out zipped.
                    using (Serializer writer = new Serializer(fileName))
                    {
                        writer.WriteBegin();
                        // Greek letters, ü, and the XML-special < and & test both the text
                        // encoding and the escaping.
                        writer.Serialize(new Node { Name = "Επίπεδο <1> & ü" }, null);
                        writer.WriteEnd();
                    }
                    using (DeSerializer reader = new DeSerializer(fileName, NodeActivator()))
                        Assert.Equal("Επίπεδο <1> & ü", ((Node)reader.Read()[0]).Name);
                }
                // the .vdcl is a zip holding the XML
                using (StreamReader zipped = zipUtil.getZipFileReader(Path.Combine(folder, "drawing.vdcl")))
                    Assert.Contains("<vdml", zipped.ReadToEnd());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ZipUtilRestoresWhatItCompressed()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ser_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string zipFile = Path.Combine(folder, "a.zip");
                // Line ends, a trailing space and characters above ASCII must all come back
                // exactly.
                string text = "line 1\r\nline 2 \u00e9\u00ff";
                using (StreamWriter writer = zipUtil.getZipFileWriter("a.txt", zipFile))
                    writer.Write(text);
                using (StreamReader reader = zipUtil.getZipFileReader(zipFile))
                    Assert.Equal(text, reader.ReadToEnd());
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            byte[] data = new byte[10000];
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i % 251 / 3);
            byte[] packed = zipUtil.PDFCompressStream(new MemoryStream(data));
            Assert.True(packed.Length < data.Length);
            // The first two bytes are checked against fixed header values.
            Assert.Equal(new byte[] { 72, 137 }, new byte[] { packed[0], packed[1] });
            // after the two header bytes the data is raw deflate
            MemoryStream restored = new MemoryStream();
            // Inflater(true) reads deflate data without a header, which is why the stream starts
            // after the first two bytes.
            using (var inflater = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(
                new MemoryStream(packed, 2, packed.Length - 2), new ICSharpCode.SharpZipLib.Zip.Compression.Inflater(true)))
                inflater.CopyTo(restored);
            Assert.Equal(data, restored.ToArray());
        }
    }
}
