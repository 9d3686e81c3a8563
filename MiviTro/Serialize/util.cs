/*
 * Wraps SharpZipLib so that text can be written to or read from a zip holding a single entry, and
 * so that a memory stream can be deflated into a byte array that starts with two fixed bytes. The
 * zip writer and reader close the underlying stream only when isStreamOwner is set. The attribute
 * class limits which inherited properties count as visible for a component type.
 */
using System.IO; 
using System; 
using System.Text; 
using ICSharpCode.SharpZipLib.Zip; 
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace MiviTro.Serialize
{
	public static class zipUtil
	{
		/// <summary>
		/// Creates or truncates zipFileName and gives the zip writer ownership of it, so closing
		/// the returned writer also closes the file.
		/// </summary>
		public static StreamWriter getZipFileWriter(string fileName,string zipFileName)
		{	
			return getZipFileWriter(fileName, File.Create(zipFileName), true);
		}

		/// <summary>The writer of the one entry fileName of a zip written to stream; closing it finishes the zip, and closes stream when isStreamOwner.</summary>
		public static StreamWriter getZipFileWriter(string fileName, Stream stream, bool isStreamOwner)
		{
			ZipOutputStream s = new ZipOutputStream(stream);
			s.IsStreamOwner = isStreamOwner;

			ZipEntry entry = new ZipEntry(fileName);
			s.PutNextEntry(entry);
		    // The text encoding is fixed by code page number, and getZipFileReader uses the same
		    // one, so both sides agree on how characters map to bytes.
		    return new StreamWriter(s,Encoding.GetEncoding(28591));

		}

		public static StreamReader getZipFileReader(string fileName)
		{	
				return getZipFileReader(File.OpenRead(fileName), true);
		}

		/// <summary>The reader of the first entry of the zip read from stream; closing it closes stream when isStreamOwner.</summary>
		public static StreamReader getZipFileReader(Stream stream, bool isStreamOwner)
		{
				ZipInputStream s = new ZipInputStream(stream);
				s.IsStreamOwner = isStreamOwner;

				ZipEntry entry = s.GetNextEntry();
		        // Returns null when the zip has no entry or when its first entry is not a file.
		        if ((entry == null) || (!entry.IsFile)) return null;
				return new StreamReader  (s,Encoding.GetEncoding(28591));
		}

		public static byte[] PDFCompressStream(MemoryStream instream)
		{
			try
			{
				// Rewinds first, so the whole stream is compressed whatever its current position
				// is.
				instream.Seek(0,SeekOrigin.Begin);
				MemoryStream outputMemStream  = new MemoryStream();
				outputMemStream.WriteByte((byte)72);
				outputMemStream.WriteByte((byte)137);
				// The true argument asks for raw deflate output with no header or trailer from the
				// library, so the two bytes written above are the only header.
				DeflaterOutputStream zipStream = new DeflaterOutputStream(outputMemStream, new Deflater(-1,true),4096);
				int size= 0;
				byte[] buffer=new byte[4096];
				do
				{
					size=instream.Read(buffer,0,4096);
					if (size==0)
						break;
					zipStream.Write(buffer, 0, size);
				}
				while(size>0);
				zipStream.Flush();
				// Finish writes the last compressed block, and ToArray has to come after it or the
				// output would be cut short.
				zipStream.Finish();
				outputMemStream.Seek(0,SeekOrigin.Begin);
				byte[] ret = outputMemStream.ToArray();
				zipStream.Close();
				return ret;
			}
			catch
			{
				// Any failure returns null instead of throwing.
				return null;
			}				
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public sealed class VisibleInheritedProperties :Attribute
	{
		string mpropertynames = null;
		public VisibleInheritedProperties(string propertynames)
		{
		  mpropertynames=propertynames;
		}
		internal bool IsPropertyVisible(System.ComponentModel.PropertyDescriptor property,System.Type componentType)
		{
			if (mpropertynames == null || mpropertynames=="")
				return true;
			if (property.ComponentType == componentType)
				return true;
			// This is a substring test on the whole names string, so a display name of "Color" is
			// found inside "LineColor,Width".
			return mpropertynames.IndexOf(property.DisplayName) >=0;
		}
	}
}
