// Stand-in for the workbook engine's cell style (outside code): a named style with a number format,
// and the colour conversions the FONT record uses.
using System.Drawing;

/// <summary>
/// A cell style: Name is its name, Format its number format. The static members convert colours to and
/// from the file format's colour values: 0 to 63 index the default palette, other values are
/// 0x00BBGGRR.
/// </summary>
internal class CellStyle
{
    // The file format's default palette: eight fixed colours, then entries 8 to 63.
    internal static readonly int[] DefaultPalette = new int[] {
        0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
        0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
        0x800000, 0x008000, 0x000080, 0x808000, 0x800080, 0x008080, 0xC0C0C0, 0x808080,
        0x9999FF, 0x993366, 0xFFFFCC, 0xCCFFFF, 0x660066, 0xFF8080, 0x0066CC, 0xCCCCFF,
        0x000080, 0xFF00FF, 0xFFFF00, 0x00FFFF, 0x800080, 0x800000, 0x008080, 0x0000FF,
        0x00CCFF, 0xCCFFFF, 0xCCFFCC, 0xFFFF99, 0x99CCFF, 0xFF99CC, 0xCC99FF, 0xFFCC99,
        0x3366FF, 0x33CCCC, 0x99CC00, 0xFFCC00, 0xFF9900, 0xFF6600, 0x666699, 0x969696,
        0x003366, 0x339966, 0x003300, 0x333300, 0x993300, 0x993366, 0x333399, 0x333333 };

    internal CellStyle(string name)
    {
        Name = name;
        Format = string.Empty;
    }

    /// <summary>The style's name.</summary>
    internal string Name { get; set; }

    /// <summary>The number format, such as "$#,##0.00".</summary>
    internal string Format { get; set; }

    /// <summary>
    /// The style two cells share: the format is kept when both have the same one, else cleared.
    /// </summary>
    internal CellStyle GetCommonStyle(CellStyle other, bool keepName)
    {
        CellStyle common = new CellStyle(keepName ? Name : null);
        common.Format = other != null && other.Format == Format ? Format : string.Empty;
        return common;
    }

    internal static Color IntegerToColor(int value)
    {
        int rgb = value >= 0 && value < DefaultPalette.Length
            ? DefaultPalette[value]
            : ((value & 0xFF) << 16) | (value & 0xFF00) | ((value >> 16) & 0xFF);
        return Color.FromArgb(255, Color.FromArgb(rgb));
    }

    /// <summary>The colour as 0x00BBGGRR.</summary>
    internal static int ToRgb(Color color)
    {
        return (color.B << 16) | (color.G << 8) | color.R;
    }

    /// <summary>The colour as a key for caches, such as "#FF0000".</summary>
    internal static string ColorKey(Color color)
    {
        return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
    }
}
