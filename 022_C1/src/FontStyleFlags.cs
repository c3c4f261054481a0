using System;

/// <summary>
/// The style bits of a workbook font (FontSpec); the values are the FONT record's option bits.
/// </summary>
[Flags]
internal enum FontStyleFlags
{
    None = 0,
    Bold = 1,
    Italic = 2,
    Strikeout = 8
}
