namespace MiviTro.Professional.vdFigures
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using MiviTro.Geometry;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Serialize;
    #endregion

    /// <summary>
    /// implements a vdAttribute Definition entity. 
    /// </summary>
    [Guid("A63317FB-FE0A-4412-9141-5D0C07054621")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IvdAttribDef))]
    public sealed class vdAttribDef : vdText, IvdAttribDef
    {
        #region Private Data
        private bool mInVisibleMode;
        private string mValueString;
        private string mPromptString;
        private string mTagString;
        private bool mIsLockedPosition = true;
        private bool mIsConstant;
        private string mDrawString;
        #endregion

        #region Constructors
        /// <summary>
        /// initialize a vdAttribDef object.
        /// </summary>
        public vdAttribDef() { }
        /// <summary>
        /// initialize a vdAttribDef object.
        /// </summary>
        /// <param name="doc">a vdDocument were the new object will be set as owner .</param>
        public vdAttribDef(vdDocument doc)
            : this()
        {
            // The document is set before the defaults are applied, so the defaults are taken from
            // this document.
            SetUnRegisterDocument(doc);
            this.setDocumentDefaults();
        }
        #endregion

        #region IvdAttribDef Members

        #region Public Properties
        /// <summary>
        /// Gets the Value string of the vdAttribDef object.
        /// </summary>
        [GlobalizedCategory("Text"), GlobalizedDisplayName("TextString")
        , GlobalizedDescription("Gets the Value string of the vdAttribDef object.")
        , ScriptSerialize("", CharacterAnalyzer=true)]
        public override string TextString
        {
            get
            {
                // The getter may assign the field. Reading the text can therefore change the
                // stored tag from null to "Tag".
                if (mTagString == null) mTagString = "Tag";
                // A draw string set through SetDrawString takes precedence over the tag for
                // display. With none set, the tag is shown, and a null tag is replaced by "Tag"
                // first.
                if (mDrawString != null) return mDrawString;
                return mTagString;
            }
        }
        internal override string DisplayString
        {
            get { return TagString; }
            set
            {
                TagString = value;
            }
        }
        /// <summary>
        /// Get/Set a value indicating if the Attribute Definition is constant.
        /// </summary>
        /// <value>
        /// True for constant.
        /// False for not constant.
        /// </value>
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("IsConstant")
        , GlobalizedDescription("Get/Set a value indicating if the Attribute Definition is constant."), ScriptSerialize(false)]
        public bool IsConstant
        {
            get
            {
                return mIsConstant;
            }
            set
            {
                // Equal values return before any event fires or any history entry is added, so
                // repeated assignments are free.
                if (IsConstant.Equals(value)) return;
                // A before-modify handler may veto the change. In that case the field, history and
                // after-modify event are all left untouched.
                if (!this.RaiseOnBeforeModify("IsConstant", value)) return;
                // History is recorded while the old value is still in the field. The field is
                // assigned only afterwards, followed by the after-modify event.
                this.AddHistory("IsConstant", value);
                mIsConstant = value;
                this.RaiseOnAfterModify("IsConstant");
            }
        }
        /// <summary>
        /// Get/Set a value indicating if the Attribute Definition of the object has Locked Position.
        /// </summary>
        /// <value>
        /// True for Locked position.
        /// False for non Locked Position.
        /// </value>
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("IsLockedPosition")
        , GlobalizedDescription("Get/Set a value indicating if the Attribute Definition of the object has Locked Position."), ScriptSerialize(true)]
        public bool IsLockedPosition
        {
            get
            {
                return mIsLockedPosition;
            }
            set
            {
                if (IsLockedPosition.Equals(value)) return;
                if (!this.RaiseOnBeforeModify("IsLockedPosition", value)) return;
                this.AddHistory("IsLockedPosition", value);
                mIsLockedPosition = value;
                this.RaiseOnAfterModify("IsLockedPosition");
            }
        }
        /// <summary>
        /// Get/Set if the attributes will be visible or not.
        /// </summary>
        /// <value>
        /// True for visible attributes.
        /// False for invisible attributes.
        /// </value>
        [GlobalizedCategory("Misc"), GlobalizedDisplayName("InVisibleMode")
        , GlobalizedDescription("Get/Set if the attributes will be visible or not."), ScriptSerialize(false)]
        public bool InVisibleMode
        {
            get
            {
                return mInVisibleMode;
            }
            set
            {
                if (InVisibleMode.Equals(value)) return;
                if (!this.RaiseOnBeforeModify("InVisibleMode", value)) return;
                this.AddHistory("InVisibleMode", value);
                mInVisibleMode = value;
                this.RaiseOnAfterModify("InVisibleMode");
            }
        }
        /// <summary>
        /// Get/Set the default value string of the vdAttribDef object.
        /// This value will get by default vdAttrib objects when inserted.
        /// </summary>
        [GlobalizedCategory("Text"), GlobalizedDisplayName("ValueString")
        , GlobalizedDescription("Get/Set the default value string of the vdAttribDef object.This value will get by default vdAttrib objects when inserted.")
        , ScriptSerialize("", CharacterAnalyzer=true)]
        public string ValueString
        {
            get
            {
                // The getter never returns null. A null field is replaced by "Value" on first
                // read, and that also applies after the setter stores null.
                if (mValueString == null) mValueString = "Value";
                return mValueString;
            }
            set
            {
                if (ValueString.Equals(value)) return;
                if (!this.RaiseOnBeforeModify("ValueString", value)) return;
                this.AddHistory("ValueString", value);
                // A null value is stored as null, so the next read returns the default again.
                // Other values are stored as a new string built from the characters.
                if (value == null) mValueString = null;
                else
                {
                    mValueString = new string(value.ToCharArray());
                }
                this.RaiseOnAfterModify("ValueString");
            }
        }
        /// <summary>
        /// Get/Set the prompt string.
        /// </summary>
        [GlobalizedCategory("Text"), GlobalizedDisplayName("PromptString")
        , GlobalizedDescription("Get/Set the prompt string."), ScriptSerialize("")]
        public string PromptString
        {
            get
            {
                // As with ValueString, a null field reads back as "Prompt".
                if (mPromptString == null) mPromptString = "Prompt";
                return mPromptString;
            }
            set
            {
                if (PromptString.Equals(value)) return;
                if (!this.RaiseOnBeforeModify("PromptString", value)) return;
                this.AddHistory("PromptString", value);
                if (value == null) mPromptString = null;
                else
                {
                    mPromptString = new string(value.ToCharArray());
                }
                this.RaiseOnAfterModify("PromptString");
            }
        }
        /// <summary>
        /// Get/Set the string which identifies each occurrence of the attribute.
        /// </summary>
        [GlobalizedCategory("Text"), GlobalizedDisplayName("TagString")
        , GlobalizedDescription("Get/Set the string which identifies each occurrence of the attribute."), ScriptSerialize("")]
        public string TagString
        {
            get
            {
                if (mTagString == null) mTagString = "Tag";
                return mTagString;
            }
            set
            {
                if (TagString.Equals(value)) return;
                if (!this.RaiseOnBeforeModify("TagString", value)) return;
                this.AddHistory("TagString", value);
                // The tag goes through the reader's string conversion before being stored, so the
                // stored tag may differ from the assigned text.
                mTagString = MiviTro.Professional.Serialize.vdfReader.ConvertString(value);
                this.RaiseOnAfterModify("TagString");
            }
        }
        #endregion

        #endregion

        #region Methods
        internal void SetDrawString(string str)
        {
            this.mDrawString = str;
        }
        /// <summary>
        /// Builds an attribute instance from this definition. Shared properties come from
        /// MatchProperties, and the named fields are then copied one by one. The prompt is not
        /// copied.
        /// </summary>
        internal vdAttrib CreateDefaultAttrib()
        {
            vdAttrib att = new vdAttrib();
            // The document argument is null, so only properties that need no document mapping are
            // expected to carry over.
            att.MatchProperties(this, null);
            att.TagString = TagString;
            att.InVisibleMode = InVisibleMode;
            att.ValueString = ValueString;
            att.IsConstant = IsConstant;
            att.IsLockedPosition = IsLockedPosition;
            return att;
        }
        /// <summary>
        /// Copy Properties from an other objects if it has the same type.
        /// </summary>
        /// <param name="_from">The object to get properties from.</param>
        /// <param name="thisdocument">The owner document for this object.</param>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying from itself would only raise events and history for unchanged values, so the
            // method returns at once.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdAttribDef target = _from as vdAttribDef;
            // A source of another type contributes only the base-class properties.
            if (target == null) return;
            // Each assignment goes through the public setter, so every actual change raises events
            // and adds history.
            this.InVisibleMode = target.InVisibleMode;
            this.ValueString = target.ValueString;
            this.TagString = target.TagString;
            this.PromptString = target.PromptString;
            this.IsConstant = target.IsConstant;
            this.IsLockedPosition = target.IsLockedPosition;
        }
        /// <summary>
        /// Initialize empty properties of the object to document defaults.
        /// </summary>
        public override void InitializeProperties()
        {
            // Fields are set directly, bypassing events and history, before the base class
            // initialises its own part.
            this.mInVisibleMode = false;
            this.mIsConstant = false;
            this.mIsLockedPosition = true;
            this.mValueString = "Value";
            this.mPromptString = "Prompt";
            this.mTagString = "Tag";
            base.InitializeProperties();
        }
        /// <summary>
        /// For Localization purposes.
        /// </summary>
        /// <returns>
        /// Returns Class name
        /// </returns>
        public override string ToString()
        {
            // The display name is looked up by class name in the localisation dictionary.
            return MiviTro.Serialize.GlobalizedDictionary.Dictionary[this.GetType().Name];
        }
        #endregion

        #region ISerializeEvents Members

        /// <summary>
        /// This method is used to serialize the object. (IvdBaseObject member).
        /// </summary>
        public override void Serialize(Serializer serializer)
        {
            // Text fields are always written, even when null. The three flags are written only
            // when they differ from their defaults: false, false and true. On load, a missing flag
            // keeps its field value, which matches those defaults.
            base.Serialize(serializer);
            serializer.Serialize(mTagString, "TagString");
            serializer.Serialize(mValueString, "ValueString");
            serializer.Serialize(mPromptString, "PromptString");
            if (mInVisibleMode) serializer.Serialize(mInVisibleMode, "InVisibleMode");
            if (mIsConstant) serializer.Serialize(mIsConstant, "IsConstant");
            // Inverted test, because the default for a locked position is true, so only false
            // needs storing.
            if (!mIsLockedPosition) serializer.Serialize(mIsLockedPosition, "IsLockedPosition");
        }
        /// <summary>
        /// This method is used to De-Serialize the object. (IvdBaseObject member)
        /// </summary>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class handles shared fields first. Only names it rejects are matched here.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            if (fieldname == "TagString")
            {
                // The direct casts throw if the stored value has another type. Assigning the
                // fields skips change events and history during loading.
                mTagString = (string)value;
            }
            else if (fieldname == "ValueString")
            {
                mValueString = (string)value;
            }
            else if (fieldname == "PromptString")
            {
                mPromptString = (string)value;
            }
            else if (fieldname == "InVisibleMode")
            {
                mInVisibleMode = (bool)value;
            }
            else if (fieldname == "IsConstant")
            {
                mIsConstant = (bool)value;
            }
            else if (fieldname == "IsLockedPosition")
            {
                mIsLockedPosition = (bool)value;
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Gets a hash value used for object comparison.
        /// </summary>
        public override int GetCompareHash()
        {
            int hash = base.GetCompareHash();
            // Combines base, tag and value with multiplier 23. For example, base 1, tag hash 2 and
            // value hash 3 give (1*23+2)*23+3 = 578. Prompt and flags do not affect the result.
            hash = hash * 23 + TagString.GetHashCode();
            hash = hash * 23 + ValueString.GetHashCode();
            return hash;
        }
        #endregion
    }
}
