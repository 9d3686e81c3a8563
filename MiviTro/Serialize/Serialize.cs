/*
 * Attribute and type-converter classes that property grids and reflection-based code read to
 * label, convert and handle object properties. The three globalized attributes use their
 * constructor string as a key into the shared GlobalizedDictionary, so the text shown comes from
 * that dictionary rather than from the attribute. The converters control how values appear as and
 * are parsed from strings: one builds a T from text through IFromString, one shows a DateTime in
 * local time, and one expands sub-properties only when the value's type matches the grid's
 * instance type. The remaining attributes are flags or settings for other code to read, and
 * AddUpdateMethod can also invoke the method it names on an object by reflection.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Globalization;
namespace MiviTro.Serialize
{
    /// <summary>
    /// classes used as dictionries for localizations
    /// required by the Grids.
    /// </summary>
    public class GlobalizedCategory : System.ComponentModel.CategoryAttribute
    {
        //the constructor. value is a resource string
        public GlobalizedCategory(string name)
            : base(name)
        {
        }
        /// <summary>
        /// CategoryAttribute calls this with the name given to the constructor, and that name is
        /// the dictionary key, so every category name must be present in GlobalizedDictionary.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            //get the localized string from the dictionary
            return GlobalizedDictionary.Dictionary[value];
        }
    }
    public class GlobalizedDescription : System.ComponentModel.DescriptionAttribute
    {
        public GlobalizedDescription(string name)
            : base(name)
        {

        }
        public override string Description
        {
            get
            {
                // base.Description is the string passed to the constructor, and it is used as the
                // key; the lookup runs on every read, and nothing is cached.
                return GlobalizedDictionary.Dictionary[base.Description];
            }
        }
    }
    public class GlobalizedDisplayName : System.ComponentModel.DisplayNameAttribute
    {
        public GlobalizedDisplayName(string name)
            : base(name)
        {

        }
        public override string DisplayName
        {
            get
            {
                // Same scheme as GlobalizedDescription: the constructor string is the key, and it
                // is looked up on each read of DisplayName.
                return GlobalizedDictionary.Dictionary[base.DisplayName];
            }
        }
    }
    [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
    public class vdPrimaryTableObjectConverter : vdBaseObjectExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Sub-properties are returned only when the value being expanded has the same runtime
            // type as the object selected in the grid. A null context, instance or value, or a
            // differing type, yields null instead of a collection, so that value shows no
            // children.
            if (context != null && context.Instance != null && value != null && value.GetType() == context.Instance.GetType())
                return base.GetProperties(context, value, attributes);
            return null;
        }
    }
    public class FromStringTypeConverter<T> : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Conversion is offered only when a descriptor context is supplied, as a grid
            // supplies; a call with a null context reports false.
            if (context == null)
                return false;
            if (destinationType == typeof(string))
                return true;

            return false;
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Both culture and destinationType are ignored; the text is whatever the value's
            // ToString returns.
            return value.ToString();
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // As with CanConvertTo, a null context refuses the conversion; only string sources are
            // accepted.
            if (context == null)
                return false;
            if (sourceType == typeof(string))
                return true;

            return false;
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // T needs a public parameterless constructor, and the new instance must implement
            // IFromString, because the result is cast to that interface before being filled from
            // the text; value must be a string.
            ConstructorInfo constructorInfo = typeof(T).GetConstructor(System.Type.EmptyTypes);
            object o = constructorInfo.Invoke(null);
            ((IFromString)o).FromString((string)value);
            return o;
        }
    }


    /// <summary>
    /// A UITypeEditor with the only role to throw an exeption
    /// id property is readonly and an editor try to change it.
    /// </summary>
    public class CustomizeUITypeEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// This is not an override of EditValue; callers must invoke it themselves. It throws only
        /// when the context's descriptor is a CustomizePropertyDescriptor with IsGridReadOnly true;
        /// a null context, a null descriptor or any other descriptor type returns silently.
        /// </summary>
        public void ThrowEditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            if (context == null || context.PropertyDescriptor == null)
                return;
            if (!(context.PropertyDescriptor is CustomizePropertyDescriptor))
                return;
            CustomizePropertyDescriptor customize = context.PropertyDescriptor as CustomizePropertyDescriptor;
            if (customize.IsGridReadOnly)
                throw (new Exception("Property Is ReadOnly"));
        }
    }

    /// <summary>
    /// Converts a DateTime from UTC to LocalTime
    /// </summary>
    public class UtcToLocalDateTimeTypeConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
        {
            if (context == null) return false;
            if (destinationType == typeof(string)) return true;
            // Destinations other than string fall back to the base TypeConverter rules.
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            DateTime dt;
            if (value is DateTime)
            {
                try
                {
                    dt = (DateTime)value;
                    // ToLocalTime treats a DateTime of Kind Utc or Unspecified as UTC and leaves a
                    // Local value unchanged; for example, 12:00 UTC on a machine at UTC+2 becomes
                    // 14:00. The string then uses the current culture, not the culture argument.
                    dt = dt.ToLocalTime();
                    return dt.ToString();
                }
                catch
                {
                    throw new ArgumentException("Can not convert '" + (string)value + "' to type gPoint");
                }
            }
            // Values that are not DateTime go to the base converter unchanged.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    /// <summary>
    /// This attribute should be used to all the properties that have to be refreshed
    /// when this property changes
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NeedRefreshAttribute : System.Attribute
    {
        public NeedRefreshAttribute()
        {
        }
    }
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ScriptSerializeAttribute : System.Attribute
    {
        /// <summary>
        /// SortId defaults to 0 and DefaultValue to null unless a constructor or setter assigns
        /// them; CharacterAnalyzer starts false and CanUseHandleRef starts true.
        /// </summary>
        private int mSortId;
        private object mDefaultvalue;
        private Boolean mCharacterAnalyzer = false;
        private Boolean mCanUseHandleRef = true;

        public ScriptSerializeAttribute()
        {
        }
        /// <summary>
        /// The default value is stored exactly as given; the parameterless constructor leaves it
        /// null.
        /// </summary>
        public ScriptSerializeAttribute(object defaultvalue)
            : this()
        {
            mDefaultvalue = defaultvalue;
        }
        public object DefaultValue
        {
            get { return mDefaultvalue; }
            set { mDefaultvalue = value; }
        }
        public bool CanUseHandleRef
        {
            get { return mCanUseHandleRef; }
            set { mCanUseHandleRef = value; }
        }
        public int SortId
        {
            get { return mSortId; }
            set { mSortId = value; }
        }
        public bool CharacterAnalyzer
        {
            get { return mCharacterAnalyzer; }
            set { mCharacterAnalyzer = value; }
        }
    }

    //======================  M E T H O D   C L O N E  =========================
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CloneOnUserAction : System.Attribute
    {
        /// <summary>
        /// Starts as true, so applying the attribute without an argument means true.
        /// </summary>
        private bool mDefaultvalue = true;
        public CloneOnUserAction()
        {
        }
        public CloneOnUserAction(bool Defaultvalue)
            : this()
        {
            mDefaultvalue = Defaultvalue;
        }
        public bool DefaultValue
        {
            get { return mDefaultvalue; }
            set { mDefaultvalue = value; }
        }
    }

    /// <summary>
    /// Attribute with the method name to be Called after setting a serialized property value.
    /// This method must be public instance and must not have parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddUpdateMethod : System.Attribute
    {
        string methodname = "";
        public AddUpdateMethod()
        {

        }
        public AddUpdateMethod(string methodName)
            : this()
        {
            methodname = methodName;
        }
        public string MethodName
        {
            get { return methodname; }
            set { methodname = value; }
        }
        /// <summary>
        /// The attribute is read from the object's runtime type, and a base class's attribute also
        /// counts. A missing attribute, an empty name, no matching public instance method, or a
        /// method that takes parameters all return without doing anything. If the name is
        /// overloaded, GetMethod throws AmbiguousMatchException.
        /// </summary>
        public static void CallMethod(object obj)
        {
            if (obj == null)
                return;
            AddUpdateMethod redrawMethod = System.Attribute.GetCustomAttribute(obj.GetType(), typeof(AddUpdateMethod)) as AddUpdateMethod;
            if (redrawMethod == null || String.IsNullOrEmpty(redrawMethod.MethodName))
                return;
            System.Reflection.MethodInfo met = obj.GetType().GetMethod(redrawMethod.MethodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (met != null && met.GetParameters().Length == 0)
            {
                // The invoked method's return value is discarded.
                met.Invoke(obj, new object[] { });
            }
        }
    }
    /// <summary>
    /// This attribute should be used to all the properties that have to be refreshed
    /// when this property changes
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NeedRegenAttribute : System.Attribute
    {
        /// <summary>
        /// It carries no data, so code that looks for it acts on its presence alone; the same holds
        /// for NeedRefresh and NeedRedraw.
        /// </summary>
        public NeedRegenAttribute()
        {
        }
    }
    /// <summary>
    /// This attribute should be used to all the properties that have to be refreshed
    /// when this property changes
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NeedRedrawAttribute : System.Attribute
    {
        public NeedRedrawAttribute()
        {
        }
    }

    /// <summary>
    /// This attribute marks a field that needs to be ignored from object walker. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IgnoreFromObjectWalkerAttribute : System.Attribute
    {
        /// <summary>
        /// It can only be applied to fields, unlike the property-level marker attributes above, and
        /// it likewise carries no data.
        /// </summary>
        public IgnoreFromObjectWalkerAttribute()
        {
        }
    }
}
