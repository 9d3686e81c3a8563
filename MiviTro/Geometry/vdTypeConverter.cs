/*
 * Type converters that let a property editor show and parse double values as angles or lengths.
 * Units come from the edited object's IUnits aunits or lunits, read from context.Instance or its
 * first element when it is an array, with the library defaults as fallback. Each base class passes
 * the chosen units through a virtual getAunits or getLunits hook, and the subclasses override only
 * that hook to force the defaults or drop the angle base and direction. Formatting failures yield
 * "0", and parsing failures throw NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Runtime.Serialization.Formatters;
using MiviTro.Serialize;
using MiviTro.Geometry;


namespace MiviTro.Geometry
{
    /// <summary>
    /// Type coverter for valid double angular conversioind and formatting.
    /// </summary>
    public class DoubleAngularConverter : TypeConverter
    {
        /// <summary>
        /// Hook for subclasses: receives the owner's angle units, or null when the owner has none,
        /// and returns the units to format and parse with.
        /// </summary>
        protected virtual AUnits getAunits(AUnits inputUnits)
        {
            return inputUnits;
        }
        public override System.Boolean CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            // Offered only when a descriptor context exists, because the units are read from
            // context.Instance.
            if (context == null) return false;
            else if (destinationType == typeof(System.String)) return true;
            else return base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Ignores destinationType and always yields a string; non-double values and any exception,
        /// including one from a missing context, give "0".
        /// </summary>
        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, System.Type destinationType)
        {
            if (value is System.Double)
            {
                try
                {
                    String ss;
                    Double x = (System.Double)value;
                    IUnits owner;
                    // When Instance is an array, only its first element supplies the units.
                    if (context.Instance is System.Array) owner = ((Array)context.Instance).GetValue(0) as IUnits;
                    else owner = context.Instance as IUnits;

                    AUnits au = getAunits(owner != null && owner.aunits != null ? owner.aunits : null);

                    // A null result from the hook falls back to the default angle converter.
                    if (au == null)
                        ss = AUnits.DefaultTypeConverter.FormatAngle(x);
                    else
                        ss = au.FormatAngle(x);
                    return ss;
                }
                catch { }
            }
            return "0";
        }

        public override System.Boolean CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            if (context == null) return false;
            else if (sourceType == typeof(System.String)) return true;
            else return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// Parses with units chosen as in ConvertTo; any parse error is rethrown as
        /// NotSupportedException quoting the input, and a non-string value yields 0.
        /// </summary>
        public override System.Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, System.Object value)
        {
            if (value is System.String)
            {
                try
                {
                    Double result = 0;
                    IUnits owner;
                    if (context.Instance is System.Array) owner = ((Array)context.Instance).GetValue(0) as IUnits;
                    else owner = context.Instance as IUnits;
                    if (owner != null && owner.aunits != null)
                    {
                        AUnits au = getAunits(owner.aunits) as AUnits;
                        result = au.AngleFromString((System.String)value);
                    }
                    else
                    {
                        // The hook gets null here, so the base class and
                        // DoubleAngularConverterNoDirection fall back to the default converter.
                        AUnits au = getAunits(null);
                        if (au == null)
                            result = AUnits.DefaultTypeConverter.AngleFromString((System.String)value);
                        else
                            result = au.AngleFromString((System.String)value);
                    }
                    return result;
                }
                catch
                {
                    throw (new System.NotSupportedException("Can not convert '" + (string)value + "' to type double"));
                }
            }
            else return 0;
        }
    }

    /// <summary>
    /// Type coverter for valid double anglular conversioind and formatting.
    /// </summary>
    public class DoubleAngularConverterDecDegreesDefault : DoubleAngularConverter
    {
        /// <summary>
        /// Ignores the owner's units and always formats and parses with the default angle
        /// converter.
        /// </summary>
        protected override AUnits getAunits(AUnits inputUnits)
        {
            return MiviTro.Geometry.AUnits.DefaultTypeConverter;
        }
    }

    /// <summary>
    /// Type coverter for valid double anglular conversioind and formatting without direction.
    /// </summary>
    public class DoubleAngularConverterNoDirection : DoubleAngularConverter
    {
        protected override AUnits getAunits(AUnits inputUnits)
        {
            if (inputUnits == null) return null;
            // Works on a clone, so the owner's own units are untouched; base 0 and
            // counter-clockwise mean angles are shown and read without the owner's base or
            // direction.
            AUnits res = inputUnits.Clone() as AUnits;
            res.AngleBase = 0;
            res.Direction = MiviTro.Geometry.AUnits.AngleDirection.COUNTER_CLOCKWISE;
            return res;
        }
    }  

    /// <summary>
    /// Always uses the default length units, whatever units the edited object has.
    /// </summary>
    public class DoubleLinearConverterDecimalDefault : DoubleLinearConverter
    {
        /// <summary>
        /// Gets the distance units.
        /// </summary>
        protected override LUnits getLunits(LUnits inputUnits)
        {
            return LUnits.DefaultTypeConverter;
        }
    }

    /// <summary>
    /// Type coverter for valid distanse double conversion and formatting.
    /// </summary>
    public class DoubleLinearConverter : TypeConverter
    {
        /// <summary>
        /// Hook for subclasses: receives the owner's length units, or LUnits.DefaultTypeConverter
        /// when the owner has none, rather than null.
        /// </summary>
        protected virtual LUnits getLunits(LUnits inputUnits)
        {
            return inputUnits;
        }
        public override System.Boolean CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            if (context == null) return false;
            else if (destinationType == typeof(System.String)) return true;
            else return base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// Non-double values and any exception during formatting, including one from a missing
        /// context, give "0".
        /// </summary>
        public override Object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value, System.Type destinationType)
        {
            if (value is System.Double)
            {
                try
                {
                    String ss;
                    Double x = (System.Double)value;
                    IUnits owner;
                    if (context.Instance is System.Array) owner = ((Array)context.Instance).GetValue(0) as IUnits;
                    else owner = context.Instance as IUnits;
                    if (owner != null && owner.lunits != null)
                    {
                        LUnits lu = getLunits(owner.lunits);
                        ss = lu.FormatLength(x);
                    }
                    else
                    {
                        // Without owner units the default is passed through the hook instead of
                        // null, so an override still gets a units object.
                        LUnits lu = getLunits(LUnits.DefaultTypeConverter);
                        ss = lu.FormatLength(x);
                    }
                    return ss;
                }
                catch { }
            }
            return "0";
        }
        public override System.Boolean CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            if (context == null) return false;
            else if (sourceType == typeof(System.String)) return true;
            else return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// Chooses units the same way as ConvertTo; parse errors become NotSupportedException
        /// naming the input, and non-string values yield 0.
        /// </summary>
        public override Object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, Object value)
        {
            if (value is System.String)
            {
                try
                {
                    Double result = 0;
                    IUnits owner;
                    if (context.Instance is System.Array) owner = ((Array)context.Instance).GetValue(0) as IUnits;
                    else owner = context.Instance as IUnits;
                    if (owner != null && owner.lunits != null)
                    {
                        string s = (System.String)value;
                        LUnits lu = getLunits(owner.lunits);
                        result = lu.LengthFromString(s);
                    }
                    else
                    {
                        string s = (System.String)value;
                        LUnits lu = getLunits(LUnits.DefaultTypeConverter);
                        result = lu.LengthFromString(s);
                    }
                    return result;
                }
                catch
                {
                    throw (new System.NotSupportedException("Can not convert '" + (string)value + "' to distance"));
                }
            }
            else return 0;
        }
    }
}
