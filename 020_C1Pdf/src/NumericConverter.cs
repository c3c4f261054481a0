using System;
using System.Globalization;

/// <summary>
/// Conversions of the values a PDF or CMap tokenizer yields: byte strings to codes and text,
/// numbers and strings from operand objects.
/// @cond hidden
/// </summary>
internal static class NumericConverter
{
    /// <summary>
    /// The big-endian value of all bytes, e.g. &lt;01 02&gt; gives 258.
    /// </summary>
    public static uint ToUInt32(byte[] bytes)
    {
        return ToUInt32(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// The big-endian value of <paramref name="count"/> bytes from <paramref name="offset"/>.
    /// </summary>
    public static uint ToUInt32(byte[] bytes, int offset, int count)
    {
        uint value = 0;
        for (int i = 0; i < count; i++)
        {
            value = (value << 8) | bytes[offset + i];
        }
        return value;
    }

    /// <summary>
    /// UTF-16BE text from a byte string; a lone byte is one character.
    /// </summary>
    public static char[] ToChars(byte[] bytes)
    {
        if (bytes.Length == 1)
        {
            return new char[] { (char)bytes[0] };
        }
        char[] chars = new char[bytes.Length / 2];
        for (int i = 0; i < chars.Length; i++)
        {
            chars[i] = (char)((bytes[2 * i] << 8) | bytes[2 * i + 1]);
        }
        return chars;
    }

    /// <summary>
    /// An integer operand: a number, or text holding one.
    /// </summary>
    public static int ToInt32(object value)
    {
        if (value is string text)
        {
            return ParseInt(text);
        }
        return Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A string operand: a byte string read as Latin-1 text, or a name without its slash.
    /// </summary>
    public static string ToText(object value)
    {
        if (value is byte[] bytes)
        {
            char[] chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                chars[i] = (char)bytes[i];
            }
            return new string(chars);
        }
        string text = value as string;
        return text != null && text.StartsWith("/") ? text.Substring(1) : text;
    }

    /// <summary>
    /// Reads an integer from a number or from text; false for anything else.
    /// </summary>
    public static bool ParseInt(object value, out int result)
    {
        if (value is int || value is long || value is short || value is byte)
        {
            result = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            return true;
        }
        if (value is string text)
        {
            return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }
        result = 0;
        return false;
    }

    /// <summary>
    /// Reads an integer from text.
    /// </summary>
    public static int ParseInt(string text)
    {
        return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
    }
}
/// @endcond
