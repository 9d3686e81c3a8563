/*
 * Holds the extra state of an attribute text on top of vdText: a tag name, flags for invisible
 * mode, constancy and position locking, and a box width whose positive value marks a multiline
 * value. Each property setter goes through Set with its field name. InitializeProperties,
 * MatchProperties, Serialize and DeSerialize each handle the same five fields alongside their base
 * call. Drawing does nothing when invisible mode is on.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// The value of an attribute of a vdInsert: a text that shows ValueString and is found by its TagString.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("9B2D4F61-7A3C-4E85-B1D9-6C8E2A4F7B13"), ComDefaultInterface(typeof(IvdAttrib))]
    public sealed class vdAttrib : vdText, IvdAttrib
    {
        /// <summary>
        /// The field defaults here match InitializeProperties and the values Serialize leaves out,
        /// so a field missing from a file keeps its default.
        /// </summary>
        string mTagString = "Tag";
        bool mInVisibleMode;
        bool mIsConstant;
        bool mIsLockedPosition = true;
        double mBoxWidth;

        public vdAttrib() { }
        public vdAttrib(vdDocument document)
            : base(document)
        {
        }


        /// <summary>The value of the attribute; the same string as TextString.</summary>
        public string ValueString
        {
            get { return TextString; }
            set { TextString = value; }
        }
        public string TagString
        {
            // A null tag, as DeSerialize can store from the file, is replaced by "Tag" on first
            // read, so callers never get null.
            get { if (mTagString == null) mTagString = "Tag"; return mTagString; }
            set { Set(ref mTagString, MiviTro.Professional.Serialize.vdfReader.ConvertString(value), "TagString"); }
        }
        public bool InVisibleMode
        {
            get { return mInVisibleMode; }
            set { Set(ref mInVisibleMode, value, "InVisibleMode"); }
        }
        public bool IsConstant
        {
            get { return mIsConstant; }
            set { Set(ref mIsConstant, value, "IsConstant"); }
        }
        public bool IsLockedPosition
        {
            get { return mIsLockedPosition; }
            set { Set(ref mIsLockedPosition, value, "IsLockedPosition"); }
        }
        /// <summary>The width of the box of a multiline attribute; 0 for a single line attribute.</summary>
        public double BoxWidth
        {
            get { return mBoxWidth; }
            set { Set(ref mBoxWidth, value, "BoxWidth"); }
        }
        public bool IsMText
        {
            // Zero or any negative width counts as a single line attribute; only a positive width
            // makes it multiline.
            get { return mBoxWidth > 0.0; }
        }
        public override MiviTro.Render.vdRender.DrawStatus Draw(MiviTro.Render.vdRender render)
        {
            // Reports success without drawing anything, so a hidden attribute does not show up as
            // a draw failure.
            if (mInVisibleMode) return MiviTro.Render.vdRender.DrawStatus.Successed;
            return base.Draw(render);
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying an object onto itself would be wasted work, so it returns at once.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdAttrib from = _from as vdAttrib;
            if (from == null) return;
            // The values are assigned through the property setters, so each copy goes through Set
            // with its field name.
            TagString = from.TagString;
            InVisibleMode = from.InVisibleMode;
            IsConstant = from.IsConstant;
            IsLockedPosition = from.IsLockedPosition;
            BoxWidth = from.BoxWidth;
        }
        public override void InitializeProperties()
        {
            mTagString = "Tag";
            mInVisibleMode = false;
            mIsConstant = false;
            mIsLockedPosition = true;
            mBoxWidth = 0.0;
            // Own fields are reset first, then the base resets the text part.
            base.InitializeProperties();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The tag is always written; the other four fields are written only when they differ
            // from their defaults, which keeps files short.
            serializer.Serialize(mTagString, "TagString");
            if (mInVisibleMode) serializer.Serialize(mInVisibleMode, "InVisibleMode");
            if (mIsConstant) serializer.Serialize(mIsConstant, "IsConstant");
            if (!mIsLockedPosition) serializer.Serialize(mIsLockedPosition, "IsLockedPosition");
            if (mBoxWidth != 0.0) serializer.Serialize(mBoxWidth, "BoxWidth");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base gets the first chance at each field; only names it does not claim are
            // matched here, and unknown names return false.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "TagString": mTagString = (string)value; break;
                case "InVisibleMode": mInVisibleMode = (bool)value; break;
                case "IsConstant": mIsConstant = (bool)value; break;
                case "IsLockedPosition": mIsLockedPosition = (bool)value; break;
                case "BoxWidth": mBoxWidth = (double)value; break;
                default: return false;
            }
            return true;
        }
        public override int GetCompareHash()
        {
            int hash = base.GetCompareHash();
            // Mixing in the tag makes two attributes that differ only by tag hash differently,
            // e.g. tags "A" and "B" on equal text.
            hash = hash * 23 + TagString.GetHashCode();
            return hash;
        }
    }
}
