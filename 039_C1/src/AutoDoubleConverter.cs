/*
 * Converts doubles for property editing so that NaN stands for an automatic value, shown as the
 * text "(Auto)". When reading, null, "(Auto)", empty strings and unparsable strings all become
 * NaN, and any other input goes to DoubleConverter. When writing to a string, NaN turns back into
 * "(Auto)", and NaN is the single standard value offered.
 */
using System;
using System.ComponentModel;
using System.Globalization;

internal class AutoDoubleConverter : DoubleConverter
{
    private const string _AUTO = "(Auto)";

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value == null)
        {
            return double.NaN;
        }

        if (value is string)
        {
            var s = value as string;
            if (s == _AUTO)
            {
                return double.NaN;
            }

            // Errors from the base parse are caught and give NaN, so bad text resets the value to
            // automatic instead of throwing.
            try
            {
                return string.IsNullOrEmpty(s) ? double.NaN : base.ConvertFrom(context, culture, value);
            }
            catch
            {
                return double.NaN;
            }
        }

        return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        if (value is double && destinationType == typeof(string) && double.IsNaN((double)value))
        {
            return _AUTO;
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        return new StandardValuesCollection(new[] { double.NaN });
    }
}
