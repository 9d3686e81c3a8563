using System;
using System.IO;
using System.Text;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Serialize
{
    #region vdfWriter
    /// <summary>
    /// A class that inherits most of the functionality of System.IO.BinaryWriter Class.
    /// </summary>
    public sealed class vdfWriter : BinaryWriter
    {
        private vdDocument mDocument;
        #region Properties 
        public vdDocument Document { get { return mDocument; } set { mDocument = value; } }
        #endregion

        
        /// <summary>
        /// Despite its name, this field holds the drawing's code-page encoding once SetEncoding has
        /// run. All string writers use it.
        /// </summary>
        private Encoding ecoASCII = new ASCIIEncoding();
        private Encoding ecoUNICODE = new UnicodeEncoding();
        /// <summary>
        /// A Boolean value that indicates whether or not should explode the DimensionGroup objects.
        /// </summary>
        public bool ExplodeDimensions;    
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="output"></param>
        public vdfWriter(Stream output)
            : base(output)
        {

        }

        public void SetEncoding(short DrawingCodepage)
        {
            try
            {
                // If the code page cannot be resolved, the catch keeps the previous encoding.
                ecoASCII = Encoding.GetEncoding(MiviTro.Render.grTextStyle.asWinCodePage(DrawingCodepage));
            }
            catch
            {
            }            
        }

        public void WriteZeroBytes(int nbytes)
        {
            for (int j = 0; j < nbytes; j++)
                Write((byte)0);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of Int32Array type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(Int32Array obj)
        {
            Write(obj.Count);
            foreach (int d in obj) Write(d);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of ByteArray type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(ByteArray obj)
        {
            Write(obj.Count);
            foreach (byte d in obj) Write(d);
        }

        /// <summary>
        /// Overloaded method. Helps with writing data of DoubleArray type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(DoubleArray obj)
        {            
            Write(obj.Count);
            foreach (double d in obj) Write(d);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of vdPoints type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(gPoints obj)
        {
            Write(obj.Count);
            foreach (gPoint p in obj) Write(p);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of gPoint type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(gPoint obj)
        {
            Write(obj.x);
            Write(obj.y);
            Write(obj.z);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of Vector type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(Vector obj)
        {
            Write(obj.x);
            Write(obj.y);
            Write(obj.z);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of vdVertex type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(Vertex obj)
        {
            Write(obj.x);
            Write(obj.y);
            Write(obj.z);
            Write(obj.Bulge);
        }
        /// <summary>
        /// Overloaded method. Helps with writing data of vdVertexes type.
        /// </summary>
        /// <param name="obj"></param>
        public void Write(Vertexes obj)
        {
            // The vertex count is written as a 16-bit value, so counts above Int16.MaxValue do not
            // survive the write.
            Write((Int16)obj.Count);
            foreach (Vertex tmp in obj) Write(tmp);
        }
        #region "String Functions"
        /// <summary>
        /// Converts the characters held by the specified vdWideString to ASCII byte type characters.
        /// </summary>
        /// <returns></returns>
        public ByteArray StringToANSIByteArray(string str)
        {
            return new ByteArray(str, ecoASCII);
        }
        #endregion
        /// <summary>
        /// Overloaded method. Helps with writing random count of bytes of DoubleArray type.
        /// If the count is greater than the internal property Count of the array, it fills the left bytes with zeros.
        /// </summary>
        /// <param name="obj."></param>
        /// <param name="count"></param>
        public void Write(DoubleArray obj, int count)
        {
            int i = 0;
            for (; (i < count) && (i < obj.Count); i++) Write((Double)obj[i]);
            for (; i < count; i++) Write((Double)0.0);
        }
        /// <summary>
        /// Overloaded method. Helps writing random count of bytes of ByteArray type.
        /// If the count of bytes is greater than the internal property Count of the array, it fills the left bytes with zeros.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="count"></param>
        public void Write(ByteArray obj, int count)
        {
            int i = 0;
            for (; (i < count) && (i < obj.Count); i++) Write(obj[i]);
            for (; i < count; i++) Write((Byte)0);
        }
        /// <summary>
        /// Converts the characters held by the specified vdWideString to ANSI byte type characters and writes the bytes.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="numBytes"></param>
        public void WriteAnsiString(string str, int numBytes)
        {            
            ByteArray ar = StringToANSIByteArray(str);
            while (ar.Count > numBytes) ar.RemoveLast();
            while (ar.Count < numBytes) ar.AddItem(0);
            foreach (byte item in ar)
                this.Write(item);
        }
        /// <summary>
        /// Converts the characters of the specified string to bytes using the drawing encoding and writes their length followed by the bytes.
        /// </summary>
        public void WriteUNICODEString(string obj)
        {
            byte[] ar = ecoASCII.GetBytes(obj);
            int _Len = ar.Length;
            // The value 255 is never written as a plain length because 0xFF marks the longer
            // forms.
            if (_Len < 255) this.Write((Byte)_Len);
            else if (_Len < 0xFFFF - 1) //0xFF then short
            {
                this.Write((Byte)0xFF);
                this.Write((UInt16)_Len);
            }
            else
            {
                this.Write((Byte)0xFF);
                this.Write((UInt16)0xFFFF);
                this.Write((UInt32)_Len);
            }
            // Writes only the raw bytes, because the length was already written above.
            this.Write(ar);
        }
    }
    #endregion    
}
