using System;
using System.ComponentModel;
using MiviTro.Serialize;

namespace MiviTro.Professional
{
    /// <summary>The scale a layout is printed with: Numerator paper units show Denumerator drawing units.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class PrinterScale : MiviTro.Professional.vdObjects.IPrinterScale, IVDSerialise
    {
        public PrinterScale() : this(1.0, 1.0) { }

        public PrinterScale(double numerator, double denumerator)
        {
            Numerator = numerator;
            Denumerator = denumerator;
        }

        public double Numerator { get; set; }
        public double Denumerator { get; set; }

        /// <summary>Drawing units a paper unit shows.</summary>
        [Browsable(false)]
        public double Value { get { return Numerator == 0.0 ? 1.0 : Denumerator / Numerator; } }

        public void CopyFrom(PrinterScale from)
        {
            if (from == null) return;
            Numerator = from.Numerator;
            Denumerator = from.Denumerator;
        }

        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(Numerator, "Numerator");
            serializer.Serialize(Denumerator, "Denumerator");
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "Numerator") Numerator = Convert.ToDouble(value);
            else if (fieldname == "Denumerator") Denumerator = Convert.ToDouble(value);
            else return false;
            return true;
        }

        public override string ToString()
        {
            return Numerator.ToString() + ":" + Denumerator.ToString();
        }
    }
}
