/*
 * Wraps Microsoft.VisualBasic string functions for the script engine. The format, search and
 * replace wrappers run the runtime call inside InCulture, so culture-dependent output follows the
 * given culture; the character and substring wrappers call straight through under the thread's own
 * culture. The nested enums carry the runtime's numeric values so the wrappers can cast them
 * directly to the runtime's enum types.
 */
using System;
using System.Globalization;
using System.Threading;
using Microsoft.VisualBasic;

/// <summary>
/// The string and number functions of the script language, handed on to the Visual Basic runtime and run under
/// the report's culture.
/// </summary>
internal static class VisualBasicFormat
{
    /// <summary>A three-state option of the number formats (the values of vbTrue, vbFalse, vbUseDefault).</summary>
    internal enum TriState
    {
        /// <summary>
        /// The format wrappers cast these to Microsoft.VisualBasic.TriState, so the numbers must
        /// match it; True is -1, not 1.
        /// </summary>
        False = 0,
        True = -1,
        UseDefault = -2,
    }

    /// <summary>The named date formats (the values of vbGeneralDate ... vbShortTime).</summary>
    internal enum NamedDateFormat
    {
        /// <summary>
        /// Cast directly to DateFormat in _FormatDateTime, so these numbers must match that enum.
        /// </summary>
        GeneralDate = 0,
        LongDate = 1,
        ShortDate = 2,
        LongTime = 3,
        ShortTime = 4,
    }

    /// <summary>How strings are compared (the values of vbBinaryCompare and vbTextCompare).</summary>
    internal enum CompareMethod
    {
        /// <summary>
        /// TextCompare ignores case according to the current culture, which is why the search and
        /// replace wrappers switch culture first.
        /// </summary>
        BinaryCompare = 0,
        TextCompare = 1,
    }

    /// <summary>
    /// Runs a function with <paramref name="culture"/> as the thread's culture.
    /// </summary>
    internal static T InCulture<T>(CultureInfo culture, Func<T> function)
    {
        // The culture is saved before the change so the finally block restores it even when the
        // function throws.
        Thread thread = Thread.CurrentThread;
        CultureInfo saved = thread.CurrentCulture;
        try
        {
            // With a null culture the function runs under whatever culture the thread already has.
            if (culture != null)
            {
                thread.CurrentCulture = culture;
            }
            return function();
        }
        finally
        {
            thread.CurrentCulture = saved;
        }
    }

    public static int _Asc(char c) { return Strings.Asc(c); }
    public static char _Chr(int code) { return Strings.Chr(code); }
    public static string _Left(string s, int length) { return Strings.Left(s, length); }
    public static string _Right(string s, int length) { return Strings.Right(s, length); }
    /// <summary>
    /// Positions are one-based, as in Visual Basic: Mid("report", 2, 3) gives "epo".
    /// </summary>
    public static string _Mid(string s, int start) { return Strings.Mid(s, start); }
    public static string _Mid(string s, int start, int length) { return Strings.Mid(s, start, length); }

    public static string _FormatCurrency(object value, CultureInfo culture, int digits, TriState leadingDigit, TriState parens, TriState groupDigits)
    {
        return InCulture(culture, () => Strings.FormatCurrency(value, digits, (Microsoft.VisualBasic.TriState)leadingDigit, (Microsoft.VisualBasic.TriState)parens, (Microsoft.VisualBasic.TriState)groupDigits));
    }

    public static string _FormatNumber(object value, CultureInfo culture, int digits, TriState leadingDigit, TriState parens, TriState groupDigits)
    {
        return InCulture(culture, () => Strings.FormatNumber(value, digits, (Microsoft.VisualBasic.TriState)leadingDigit, (Microsoft.VisualBasic.TriState)parens, (Microsoft.VisualBasic.TriState)groupDigits));
    }

    public static string _FormatPercent(object value, CultureInfo culture, int digits, TriState leadingDigit, TriState parens, TriState groupDigits)
    {
        return InCulture(culture, () => Strings.FormatPercent(value, digits, (Microsoft.VisualBasic.TriState)leadingDigit, (Microsoft.VisualBasic.TriState)parens, (Microsoft.VisualBasic.TriState)groupDigits));
    }

    public static string _FormatDateTime(DateTime value, CultureInfo culture, NamedDateFormat format)
    {
        return InCulture(culture, () => Strings.FormatDateTime(value, (DateFormat)format));
    }

    /// <summary>
    /// Returns a one-based position, or 0 when not found: InStr("abc", "c") gives 3.
    /// </summary>
    public static int _InStr(string s, string find, CultureInfo culture, CompareMethod compare)
    {
        return InCulture(culture, () => Strings.InStr(s, find, (Microsoft.VisualBasic.CompareMethod)compare));
    }

    public static int _InStr(int start, string s, string find, CultureInfo culture, CompareMethod compare)
    {
        return InCulture(culture, () => Strings.InStr(start, s, find, (Microsoft.VisualBasic.CompareMethod)compare));
    }

    /// <summary>
    /// A start of -1 searches from the end of the string.
    /// </summary>
    public static int _InStrRev(string s, string find, CultureInfo culture, int start, CompareMethod compare)
    {
        return InCulture(culture, () => Strings.InStrRev(s, find, start, (Microsoft.VisualBasic.CompareMethod)compare));
    }

    /// <summary>
    /// A count of -1 replaces every match, and the result begins at start, so any text before it is
    /// dropped.
    /// </summary>
    public static string _Replace(string s, string find, string replacement, CultureInfo culture, int start, int count, CompareMethod compare)
    {
        return InCulture(culture, () => Strings.Replace(s, find, replacement, start, count, (Microsoft.VisualBasic.CompareMethod)compare));
    }
}
