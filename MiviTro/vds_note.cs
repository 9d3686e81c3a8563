/*
 * Holds one note's title and text, and writes and reads them through the serializer as two named
 * fields.
 */
using System;
using MiviTro.Serialize;

namespace MiviTro
{
    /// <summary>A note written with a drawing: a title and its text.</summary>
    public class vds_note : IVDSerialise
    {
        public string Title { get; set; } = "";
        public string Text { get; set; } = "";

        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(Title, "Title");
            serializer.Serialize(Text, "Text");
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // A null value read back becomes an empty string. Any other field name returns false.
            if (fieldname == "Title") Title = (string)value ?? "";
            else if (fieldname == "Text") Text = (string)value ?? "";
            else return false;
            return true;
        }
    }
}
