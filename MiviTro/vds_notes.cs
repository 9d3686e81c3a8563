/*
 * Keeps the notes in insertion order. Serialize writes each note as a field named "Note". On
 * reading, each "Note" value is appended back through AddItem.
 */
using System.Collections;
using System.Collections.Generic;
using MiviTro.Serialize;

namespace MiviTro
{
    /// <summary>The notes written with a drawing.</summary>
    public class vds_notes : IVDSerialise, IEnumerable
    {
        List<vds_note> mList = new List<vds_note>();

        public int Count { get { return mList.Count; } }
        public vds_note this[int index] { get { return mList[index]; } }

        public void AddItem(vds_note note)
        {
            // A null note is skipped, so the list holds no null entries.
            if (note != null) mList.Add(note);
        }

        public void RemoveAll()
        {
            mList.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        public void Serialize(Serializer serializer)
        {
            foreach (vds_note n in mList) serializer.Serialize(n, "Note");
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname != "Note") return false;
            // A value that is not a vds_note turns into null through the as cast and is dropped by
            // AddItem. True is still returned for it.
            AddItem(value as vds_note);
            return true;
        }
    }
}
