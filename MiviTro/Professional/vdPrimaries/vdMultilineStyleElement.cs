/*
 * Holds one element's offset, color, linetype and lineweight, and every property setter runs the
 * same sequence: RaiseOnBeforeModify can veto the change, then AddHistory, the assignment and
 * RaiseOnAfterModify. The color and linetype start null and are filled with ByLayer values when
 * first read. The linetype needs a Document, so it can stay null until SetDocument attaches one,
 * and SetDocument also swaps in a local copy of a linetype owned by another document. Clone,
 * Serialize and DeSerialize read and write the fields directly, without the modify events; a null
 * color or linetype is left out of the written data.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// One line of a vdMultilineStyle: its offset from the centre line, color, linetype and lineweight.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("C4E8A2D6-1F3B-4C75-9E2A-8B6D4F1A3C57"), ComDefaultInterface(typeof(IvdMultilineStyleElement))]
    public class vdMultilineStyleElement : vdBaseObject, IvdMultilineStyleElement, ICloneable
    {
        double mOffset;
        vdColor mElementColor;
        vdLineType mElementLineType;
        /// <summary>
        /// Only the lineweight has a field default; the color and linetype getters resolve their
        /// null fields on demand.
        /// </summary>
        VdConstLineWeight mElementLineWeight = VdConstLineWeight.LW_BYLAYER;

        public vdMultilineStyleElement() { }
        public vdMultilineStyleElement(double offset)
        {
            mOffset = offset;
        }

        public double Offset
        {
            get { return mOffset; }
            // When RaiseOnBeforeModify returns false the offset stays as it was and no history
            // entry is added.
            set { if (!RaiseOnBeforeModify("Offset", value)) return; AddHistory("Offset", value); mOffset = value; RaiseOnAfterModify("Offset"); }
        }
        public vdColor ElementColor
        {
            get { if (mElementColor == null) mElementColor = new vdColor(vdColor.ColorType.ByLayer); return mElementColor; }
            set { if (!RaiseOnBeforeModify("ElementColor", value)) return; AddHistory("ElementColor", value); mElementColor = value; RaiseOnAfterModify("ElementColor"); }
        }
        public vdLineType ElementLineType
        {
            // With no Document attached this getter returns null, so callers can get a null
            // linetype from a detached element.
            get { if (mElementLineType == null && Document != null) mElementLineType = Document.LineTypes.ByLayer; return mElementLineType; }
            set { if (!RaiseOnBeforeModify("ElementLineType", value)) return; AddHistory("ElementLineType", value); mElementLineType = value; RaiseOnAfterModify("ElementLineType"); }
        }
        public VdConstLineWeight ElementLineWeight
        {
            get { return mElementLineWeight; }
            set { if (!RaiseOnBeforeModify("ElementLineWeight", value)) return; AddHistory("ElementLineWeight", value); mElementLineWeight = value; RaiseOnAfterModify("ElementLineWeight"); }
        }
        public object Clone()
        {
            vdMultilineStyleElement copy = new vdMultilineStyleElement(mOffset);
            copy.SetUnRegisterDocument(Document);
            if (mElementColor != null) copy.mElementColor = (vdColor)mElementColor.Clone();
            // The linetype is assigned by reference while the color is cloned, so the copy and the
            // source point at the same linetype object.
            copy.mElementLineType = mElementLineType;
            copy.mElementLineWeight = mElementLineWeight;
            return copy;
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // The ByLayer default must be filled before the next line checks which document the
            // linetype belongs to.
            if (mElementLineType == null && Document != null) mElementLineType = Document.LineTypes.ByLayer;
            // A linetype owned by another document is replaced by the copy InsertCopyOf returns in
            // this document's table.
            if (mElementLineType != null && Document != null && mElementLineType.Document != Document) mElementLineType = Document.LineTypes.InsertCopyOf(mElementLineType);
            return true;
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // If the base call already found the object being searched for, the linetype is not
            // added.
            if (args.IsObjectFound) return;
            args.AddItem(mElementLineType);
        }
        public override string ToString()
        {
            return mOffset.ToString();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mOffset, "Offset");
            // A color that was never read or set is still null and is not written.
            if (mElementColor != null) serializer.Serialize(mElementColor, "ElementColor");
            if (mElementLineType != null) serializer.Serialize(mElementLineType, "ElementLineType");
            serializer.Serialize(mElementLineWeight, "ElementLineWeight");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Offset": mOffset = (double)value; break;
                case "ElementColor": mElementColor = (vdColor)value; break;
                case "ElementLineType": mElementLineType = (vdLineType)value; break;
                case "ElementLineWeight": mElementLineWeight = (VdConstLineWeight)value; break;
                // Returning false tells the caller this field name was not handled here.
                default: return false;
            }
            return true;
        }
    }
}
