/*
 * Reads and writes STL triangle meshes for a vdDocument. OpenFromStream tells ASCII from binary by
 * whether the second text line starts with "facet", and collects the triangles into a gTriangles
 * list while driving the document's progress meter. It then merges them into one vdPolyface
 * labelled with the solid name and adds it to the active layout. SaveToStream exports the
 * document's primitives, gathers their triangles and writes them in the binary layout through
 * SaveTriangles.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Generics;
using System.IO;
using System.Globalization;
using System.Text;
using MiviTro.Professional;
using MiviTro.Actions;
using MiviTro.Professional.Constants;
using static RenderFormats.PrimitiveRender3d;
using Activator = MiviTro.Serialize.Activator;

namespace MiviTro.Professional.Serialize
{
	public class vdSTL_Format
	{


		#region Open Stereo lithography file

		public bool Open(string cFilename, vdDocument doc)
		{
			FileStream stream = File.OpenRead(cFilename);
			bool value = OpenFromStream(stream, doc);
			stream.Close();
			return value;
		}

		public bool OpenFromStream(Stream stream, vdDocument doc)
		{
			bool bAscii = false;

			StreamReader sr = new StreamReader(stream);
			string swname = sr.ReadLine();

			string nameofobj = swname;
			string line2 = sr.ReadLine();
			// Only a second line that begins with "facet", after leading whitespace and in any
			// case, selects the ASCII parser. Anything else, including a missing second line,
			// selects the binary one.
			if (line2 != null && line2.TrimStart().StartsWith("facet", StringComparison.OrdinalIgnoreCase))
				bAscii = true;
			else
				bAscii = false;

			gTriangles tris = new gTriangles();

			double normalx = 0;
			double normaly = 0;
			double normalz = 0;
			double vert1x = 0;
			double vert1y = 0;
			double vert1z = 0;
			double vert2x = 0;
			double vert2y = 0;
			double vert2z = 0;
			double vert3x = 0;
			double vert3y = 0;
			double vert3z = 0;
			
			if (bAscii == false)
			{
				// The StreamReader has already consumed bytes, so the stream is rewound and reread
				// from byte 0 with a BinaryReader.
				stream.Position = 0;
				BinaryReader br = new BinaryReader(stream);
				byte bc;
				ByteArray ba = new ByteArray();
				int icount = 0;
				// Reads exactly 80 header bytes, which become the label after trailing NUL and
				// space characters are trimmed.
				do
				{
					bc = br.ReadByte();
					ba.Add(bc);
					icount++;
				}
				while (icount < 80);
				nameofobj = ba.ToEncodedString(Encoding.UTF8);
				nameofobj = nameofobj.TrimEnd('\0');
				nameofobj = nameofobj.TrimEnd(' ');

				uint unumtri = br.ReadUInt32();

				doc.MeterProgress.start("STL Open", (long)unumtri);
				for (int i = 0; i < unumtri; i++)
				{

					// Each record is 50 bytes: a normal and three vertices as twelve 4-byte floats
					// widened to double, then two attribute bytes that are read and discarded. The
					// normal is read but not stored; only the vertices build the triangle.
					normalx = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					normaly = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					normalz = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);

					vert1x = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					vert1y = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					vert1z = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);

					vert2x = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					vert2y = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					vert2z = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);

					vert3x = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					vert3y = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);
					vert3z = (double)BitConverter.ToSingle(br.ReadBytes(4), 0);

					byte b0 = br.ReadByte();
					byte b1 = (byte)br.ReadByte();
					gPoint v1 = new gPoint(vert1x, vert1y, vert1z);
					gPoint v2 = new gPoint(vert2x, vert2y, vert2z);
					gPoint v3 = new gPoint(vert3x, vert3y, vert3z);
					tris.AddItem(new gTriangle(v1, v2, v3));
					doc.MeterProgress.Progress();
				}
				doc.MeterProgress.stop();
				br.Close();
			}
			else
			{

				// A first pass counts the lines to size the progress meter. The stream is then
				// rewound, and the header and second line are read again.
				int lineCount = 1;
				int numLines = 0;
				while (!sr.EndOfStream)
				{
					sr.ReadLine();
					numLines++;
				}
				doc.MeterProgress.start("STL Open", (long)numLines);

				sr.BaseStream.Position = 0;


				swname = sr.ReadLine();
				nameofobj = swname;
				line2 = sr.ReadLine();

				gPoint p1 = new gPoint();
				gPoint p2 = new gPoint();
				gPoint p3 = new gPoint();


				while (!sr.EndOfStream)
				{
					line2 = line2.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
					// Only vertex lines are used. lineCount cycles through 1, 2 and 3, and the
					// third vertex adds a triangle, so facet, normal and loop lines are skipped.
					// For "vertex 1.5 2 -3", the last three tokens give x=1.5, y=2 and z=-3,
					// parsed with Activator's number format.
					if (!line2.StartsWith("facet") && line2.StartsWith("vertex"))
					{

						string[] words = line2.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

						if (lineCount == 1)
						{
							p1.x = double.Parse(words[words.Length - 3], Activator.GetNumberFormat());
							p1.y = double.Parse(words[words.Length - 2], Activator.GetNumberFormat());
							p1.z = double.Parse(words[words.Length - 1], Activator.GetNumberFormat());
							lineCount++;
						}
						else if (lineCount == 2)
						{
							p2.x = double.Parse(words[words.Length - 3], Activator.GetNumberFormat());
							p2.y = double.Parse(words[words.Length - 2], Activator.GetNumberFormat());
							p2.z = double.Parse(words[words.Length - 1], Activator.GetNumberFormat());
							lineCount++;
						}
						else if (lineCount == 3)
						{
							p3.x = double.Parse(words[words.Length - 3], Activator.GetNumberFormat());
							p3.y = double.Parse(words[words.Length - 2], Activator.GetNumberFormat());
							p3.z = double.Parse(words[words.Length - 1], Activator.GetNumberFormat());
							tris.AddItem(new gTriangle(p1, p2, p3));

							lineCount = 1;
						}
					}
					line2 = sr.ReadLine();
					doc.MeterProgress.Progress();
				}
			}
			sr.Close();
			doc.MeterProgress.stop();

			// Triangles from either path go into one polyface. nameofobj is the trimmed header for
			// binary files and the whole first line for ASCII ones.
			vdPolyface objectFinal = new vdPolyface(doc);
			objectFinal.MergeTriangles(tris);
			objectFinal.Label = nameofobj;

			doc.ActiveLayOut.Entities.AddItem(objectFinal as vdFigure);
			return true;

		}

		#endregion

		#region Save Stereo lithography file

		/// <summary>
		/// Writes the layout the binary reader expects: an 80-byte space-padded ASCII header, a
		/// uint triangle count, then for each triangle the normal and three points as floats and a
		/// zero Int16, 50 bytes each. Closing the BinaryWriter also closes the caller's stream.
		/// </summary>
		internal bool SaveTriangles(Stream s, vdArray<PrimitivesExport.TRIANGLE_EX> triangles, vdDocument doc)
		{
			BinaryWriter binWriter = new BinaryWriter(s);

			string strName = "File exported by MiviTro".PadRight(80, ' ');
			binWriter.Write(Encoding.ASCII.GetBytes(strName));

			uint unumtri = (uint)triangles.Count;
			binWriter.Write(unumtri);
			doc.MeterProgress.start("STL Save", (long)unumtri);

			Int16 i16zero = 0;

			foreach (PrimitivesExport.TRIANGLE_EX tri in triangles)
			{

				binWriter.Write((float)tri.normal.x);
				binWriter.Write((float)tri.normal.y);
				binWriter.Write((float)tri.normal.z);

				binWriter.Write((float)tri.p1.x);
				binWriter.Write((float)tri.p1.y);
				binWriter.Write((float)tri.p1.z);

				binWriter.Write((float)tri.p2.x);
				binWriter.Write((float)tri.p2.y);
				binWriter.Write((float)tri.p2.z);

				binWriter.Write((float)tri.p3.x);
				binWriter.Write((float)tri.p3.y);
				binWriter.Write((float)tri.p3.z);

				binWriter.Write(i16zero);
				doc.MeterProgress.Progress();
			}
			binWriter.Close();
			doc.MeterProgress.stop();

			return true;
		}

		public bool Save(string filename, vdDocument doc)
		{
			FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.Write);
			bool value = SaveToStream(stream, doc);
			stream.Close();
			return value;
		}


		public bool SaveToStream(Stream stream, vdDocument doc)
		{
			PrimitivesRender r3d = PrimitivesExport.Export(doc, DrawFlags.NONE);
			// The triangles are collected through a new vdView on doc.Model named "test", together
			// with the exported primitives.
			PrimitivesExport.RenderProperties rederProperties = new PrimitivesExport.RenderProperties(new vdView(doc.Model, "test"), r3d);
			vdArray<PrimitivesExport.TRIANGLE_EX> triangles = rederProperties.GetAllTriangles(doc.MeterProgress);

			return SaveTriangles(stream, triangles, doc);
		}
		#endregion
	}


}
