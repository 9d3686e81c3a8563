/*
 * Opens a named text file, reads its first line through a stream reader, closes the reader and
 * reports success.
 */
using MiviTro.Professional.vdCollections;
using MiviTro.Serialize;
using System.IO;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Serialize
{
    public class vdOBJ_Format
    {
        public bool Open(string cFilename, vdDocument doc)
        {

            FileStream fp = File.OpenRead(cFilename);
            StreamReader sr = new StreamReader(fp);
            string s;
            s = sr.ReadLine();
            // Closing the StreamReader also closes the FileStream underneath it.
            sr.Close();
            return true;
        }


    }
}
