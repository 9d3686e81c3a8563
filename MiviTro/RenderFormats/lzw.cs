/*
 * LZW compression over strings, with a starting dictionary that maps codes 0–255 to single
 * characters, plus ASCII Base64 helpers. Compress turns text into a list of integer codes, and the
 * list-based Decompress rebuilds the text from such a list. The in-place Decompress looks for the
 * text after "document._d(", reads comma-separated integers with readnext, and decodes them by the
 * same rule while reporting progress. In all three routines each new dictionary entry takes the
 * current count as its code, so the encoder and both decoders number their entries alike.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;


namespace RenderFormats
{
    class lzw
    {
        #region alternative
        /// <summary>
        /// Decodes from64.
        /// </summary>
        /// <param name="encodedData">The encoded data.</param>
        /// <returns></returns>
        public static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData); string returnValue = System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
            return returnValue;
        }
        /// <summary>
        /// Encodes to64.
        /// </summary>
        /// <param name="toEncode">To encode.</param>
        /// <returns></returns>
        public static string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode); string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }
        /// <summary>
        /// Compresses the specified _uncompressed.
        /// </summary>
        /// <param name="_uncompressed">The _uncompressed.</param>
        /// <returns></returns>
        public static List<int> Compress(string _uncompressed, MiviTro.Professional.Utilities.ProgressMeter progressmeter)
        {
            // Build the dictionary.
            var uncompressed = _uncompressed;
            var _dictionary = new Dictionary<string, int>();
            // Seeds codes 0–255 with one-character strings, so the first learned sequence gets
            // code 256.
            for (int i = 0; i < 256; i++)
                _dictionary.Add(((char)i).ToString(), i);
            string w = string.Empty;
            List<int> result = new List<int>();
            foreach (char c in uncompressed)
            {
                // No null check is made here, so a progress meter must be passed.
                progressmeter.Progress();
                // Example "ABAB": "AB" is missing, so 65 is emitted and AB=256 is added; then 66
                // is emitted and BA=257 is added; "AB" is then found, and 256 is emitted at the
                // end, giving [65,66,256].
                var wc = w + c;
                if (_dictionary.ContainsKey(wc))
                    w = wc;
                else
                {
                    // Write w to output.
                    result.Add(_dictionary[w]);
                    // wc is a new sequence; add it to the dictionary.
                    _dictionary.Add(wc, _dictionary.Count);
                    w = c.ToString();
                }
            }
            // Write remaining output if necessary.
            if (!string.IsNullOrEmpty(w))
                result.Add(_dictionary[w]);
            return result;
        }
        /// <summary>
        /// Decompresses the specified compressed.
        /// </summary>
        /// <param name="compressed">The compressed.</param>
        /// <returns></returns>
        public static string Decompress(List<int> compressed)
        {
            // Build the dictionary.
            var _dictionary = new Dictionary<int, string>();
            for (int i = 0; i < 256; i++)
                _dictionary.Add(i, ((char)i).ToString());

            // At least one code is required, and the first code is removed from the caller's own
            // list.
            string w = _dictionary[compressed[0]];
            compressed.RemoveAt(0);
            StringBuilder result = new StringBuilder(w);
            foreach (int k in compressed)
            {
                string entry = null;
                if (_dictionary.ContainsKey(k))
                    entry = _dictionary[k];
                else if (k == _dictionary.Count)
                    entry = w + w[0];

                result.Append(entry);

                // Add w+entry[0] to the dictionary.
                _dictionary.Add(_dictionary.Count, w + entry[0]);

                w = entry;
            }
            return result.ToString();
        }
        #endregion
        #region lzw param
        static int readnext(string content, ref int pos)
        {
            // Reads up to the next comma, or else up to ']'. It returns -1 when neither is found,
            // which ends the decode loop.
            int nxt = content.IndexOf(',', pos); if (nxt<0) { nxt=content.IndexOf(']',pos); if (nxt<0) return -1; }
            string st = content.Substring(pos, nxt - pos); pos = nxt + 1;
            st = st.Trim(new char[]{',', '[', ']', '\r', '\n', ' '});
            // A token that fails to parse leaves res as 0, so it decodes as code 0 rather than
            // stopping the loop.
            int res = -1; int.TryParse(st,out res);
            return res;
        }

        public static void Decompress(ref string content, MiviTro.Professional.Utilities.ProgressMeter progress)
        {
            int pos=0;
            pos = content.IndexOf("document._d(", 0, StringComparison.Ordinal);
            // If the marker is missing, content is left unchanged.
            if (pos == -1) return;
            pos += "document._d(".Length;
            if (progress != null) progress.start("Decompressing", content.Length);
            // Build the dictionary.
            var dictionary = new Dictionary<int, string>();
            for (int i = 0; i < 256; i++)
                dictionary.Add(i, ((char)i).ToString());

            int k = readnext(content, ref pos);
            string entry = dictionary[k];
            StringBuilder result = new StringBuilder(entry);
            k = readnext(content, ref pos);
            while (k >= 0)
            {
                string chk = null;
                if (dictionary.ContainsKey(k))
                    chk = dictionary[k];
                else if (k == dictionary.Count)
                    chk = entry + entry[0];

                result.Append(chk);

                // Add entry+chk[0] to the dictionary.
                dictionary.Add(dictionary.Count, entry + chk[0]);

                entry = chk;
                k = readnext(content, ref pos);
                // Reports the share of content characters consumed so far.
                if (progress != null) progress.SetProgressBarPercent((double)pos / (double)content.Length);
            }
            if (progress != null) progress.stop();
            // The whole string, including the marker and any text around the codes, is replaced by
            // the decoded text.
            content = result.ToString();
        }

        #endregion
    }
}
