/*
 * Reads one text line per call, classifies it as end of file, empty, comment, name/info, data or
 * unknown, and leaves the parsed fields in ValueStr and the kind in Status.
 */
using System;
using System.IO;

namespace MiviTro.Professional.vdCollections
{
	class RecordLin : Record
	{ 
	public override StatusRead  ReadRecord( StreamReader   file)
	{
		ValueStr = null;
		if (file.EndOfStream) 
		{
			//eof reached
			mStatus = StatusRead.EOF;
			return mStatus;
		}
		string line = file.ReadLine().Trim();
		if (line == "")
		{
			//empty line
			mStatus = StatusRead.Empty;
		}
		else if (line.StartsWith(";"))
		{
			// comment
			line = line.Substring(1).Trim();
			if (line != "") ValueStr = new string [] {line};
			mStatus = StatusRead.Comment;
		}
		else if (line.StartsWith("*"))
		{
			//name and description
			line = line.Substring(1);
			ValueStr = line.Split(',');
			mStatus = StatusRead.NameInfo;
		}
		else if (line.StartsWith("A"))
		{
			mStatus = StatusRead.Data;
			// Data lines keep only the text after the first comma; with no comma the status is
			// Data and ValueStr stays null.
			int lineSep = line.IndexOf(",");
			if (lineSep == -1) 
			{
				//no data to load
				return mStatus;
			}
			line = line.Substring(lineSep + 1);
			// replace all the "," with the # inside the [...
			int tStart = 0;
			// Commas inside [...] become '#' so the later Split keeps each bracket group as one
			// field, e.g. x,[1,2],y gives x, [1#2], y.
			int tpos = line.IndexOf("[", tStart);
			while (tpos != -1) 
			{
				// Find the ending ].
				int tEnd = line.IndexOf("]", tpos + 1);
				if (tEnd == -1) break;
				string subStr = line.Substring(tpos + 1, tEnd - tpos );
				// Change the ',' with '#'
				string Result = subStr.Replace(',', '#');
				// Replace acts on every occurrence of the bracket text in the line, not only the
				// one found at tpos.
				line = line.Replace(subStr, Result);
				tStart = tEnd + 1;
				tpos = line.IndexOf("[", tStart);
			}
			ValueStr = line.Split(',');
		}
		else
		{
			//unknown
			mStatus = StatusRead.Unknown;
		}
		if (ValueStr!=null)
		if (ValueStr.Length == 0) ValueStr = null;
		return mStatus;
	}
	}
}
