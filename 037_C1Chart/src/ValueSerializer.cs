/*
 * Converts ShapeStyle values to and from strings for XAML and property grids. A ValueSerializer
 * and a TypeConverter both parse with ShapeStyle.FromString and write with ToStyleString. Each
 * only reports that it can write a string when CanBeConvertedToString allows it.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Markup;
using C1.WPF.C1Chart;

internal class ShapeStyleValueSerializer : ValueSerializer
{
    /// <summary>
    /// Reports every string as convertible; parsing itself is left to FromString.
    /// </summary>
    public override bool CanConvertFromString(string value, IValueSerializerContext context)
    {
        return true;
    }

    /// <summary>
    /// Throws ArgumentException for anything other than a ShapeStyle, including null.
    /// </summary>
    public override bool CanConvertToString(object value, IValueSerializerContext context)
    {
        if (value is ShapeStyle)
        {
            ShapeStyle style = (ShapeStyle)value;
            return style.CanBeConvertedToString();
        }
        throw new ArgumentException();
    }

    public override object ConvertFromString(string value, IValueSerializerContext context)
    {
        // A null string is passed to the base serializer instead of being parsed.
        if (value != null)
        {
            return ShapeStyle.FromString(value);
        }
        return base.ConvertFromString(value, context);
    }

    public override string ConvertToString(object value, IValueSerializerContext context)
    {
        if (value is ShapeStyle)
        {
            ShapeStyle style = (ShapeStyle)value;
            return style.ToStyleString();
        }
        return base.ConvertToString(value, context);
    }
}

internal class ShapeStyleTypeConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        // Requires a context whose Instance is a ShapeStyle that can be written; otherwise the
        // base converter decides.
        if (destinationType == typeof(string) && context != null)
        {
            ShapeStyle shapestyle = context.Instance as ShapeStyle;
            if (shapestyle != null && shapestyle.CanBeConvertedToString())
            {
                return true;
            }
        }
        return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (value is string)
        {
            return ShapeStyle.FromString((string)value);
        }
        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        // A style that cannot be written falls through to the base converter.
        if (destinationType == typeof(string) && value is ShapeStyle)
        {
            ShapeStyle style = value as ShapeStyle;
            if (style.CanBeConvertedToString())
            {
                return style.ToStyleString();
            }
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
