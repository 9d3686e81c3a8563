/*
 * Reads a text stream as two-line records, a numeric group code followed by its value, and scans
 * them for section markers. FindNextSection reuses one Record and consumes records until it finds
 * a code-0 SECTION or EOF pair. It leaves the reader just after the section name, so the caller
 * can read that section's contents next.
 */
using MiviTro.Geometry;
using MiviTro.Generics;
using System.IO;
namespace vdDXF
{
    public class Record
    {
        public short CodeStr;
        public string ValueStr;

        public static string ReadLine(StreamReader file)
        {
            string str = file.ReadLine();
            return str;
        }
        public static void ReadRecord(StreamReader file, Record rec)
        {
            string str = ReadLine(file);
            // short.Parse throws if the code line is not an integer in short range, so code and
            // value lines must stay paired.
            rec.CodeStr = short.Parse(str);
            rec.ValueStr = ReadLine(file);
        }
        public static Section FindNextSection(StreamReader file)
        {
            Record rec = new Record();
            while (!file.EndOfStream)
            {
                Record.ReadRecord(file, rec);
                if (rec.CodeStr==0)
                {
                    if (rec.ValueStr=="SECTION")
                    {
                        // The record after SECTION carries the section name; only its value is
                        // compared, not its code.
                        Record.ReadRecord(file, rec);
                        switch (rec.ValueStr)
                        {
                            case "HEADER":
                                return Section.Header ;
                            case "TABLES":
                                return Section.Tables;
                            case "BLOCKS":
                                return Section.Blocks;
                            case "ENTITIES":
                                return Section.Entities;
                            case "OBJECTS":
                                return Section.Objects;
                            default:
                                // Any other name yields Unknown, with its name record already
                                // consumed.
                                return Section.Unknown;
                        }
                    }
                    else if (rec.ValueStr=="EOF")
                    {
                        return Section.EndOfFile;
                    }
                }
            }
            // Reached when the stream ends without an EOF marker, which is treated the same as
            // one.
            return Section.EndOfFile;
        }
    }
}
