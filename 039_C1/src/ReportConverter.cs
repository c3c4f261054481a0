/*
 * Converts report settings given as twips, combined alignment enums, scale modes and color strings
 * into the units and types of the document layer. Twip values (1440 per inch) are scaled to device
 * units or derived from an image's pixel size and resolution. Nine-position picture and field
 * alignments are split into separate horizontal and vertical values for images, text and barcodes,
 * and a scale mode plus an alignment is combined into one ImageAlign. TryParseColor accepts named
 * colors, separated decimal lists and hexadecimal forms. The methods share no state, and the
 * alignment splitters throw InvalidOperationException for values they do not map.
 */
using C1.WPF;
using C1.WPF.Document;
using C1.WPF.FlexReport;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

internal static class ReportConverter
{
    /// <summary>
    /// The resource is looked up in the assembly that defines C1FlexReport, so path is the name
    /// relative to the C1.WPF.FlexReport.Resources prefix.
    /// </summary>
    public static C1ImageHelper LoadEmbeddedImage(string path)
    {
        return C1.WPF.Document.Utils.GetImageEmbeddedResource(typeof(C1FlexReport).Assembly, "C1.WPF.FlexReport.Resources." + path);
    }

    /// <summary>
    /// Twips to device units at dpi dots per inch: 720 twips at 96 dpi gives 720 / 1440 * 96 = 48.
    /// </summary>
    public static double ScaleTwips(double v, double dpi)
    {
        return v / 1440.0 * dpi;
    }

    /// <summary>
    /// Pixels divided by resolution give inches, and inches times 1440 give twips: 300 pixels at 96
    /// per inch is 3.125 inches, or 4500 twips.
    /// </summary>
    public static Size GetImageSizeTwips(C1ImageHelper h)
    {
        return new Size(h.Width / h.HorizontalResolution * 1440, h.Height / h.VerticalResolution * 1440);
    }

    /// <summary>
    /// Splits a nine-position picture alignment into its two axes; the middle row maps to
    /// ImageAlignVertEnum.Center.
    /// </summary>
    public static void SplitPictureAlign(PictureAlignEnum source,
        out ImageAlignHorzEnum horz, out ImageAlignVertEnum vert)
    {
        switch (source)
        {
            case PictureAlignEnum.LeftTop:
                horz = ImageAlignHorzEnum.Left;
                vert = ImageAlignVertEnum.Top;
                break;
            case PictureAlignEnum.CenterTop:
                horz = ImageAlignHorzEnum.Center;
                vert = ImageAlignVertEnum.Top;
                break;
            case PictureAlignEnum.RightTop:
                horz = ImageAlignHorzEnum.Right;
                vert = ImageAlignVertEnum.Top;
                break;
            case PictureAlignEnum.LeftMiddle:
                horz = ImageAlignHorzEnum.Left;
                vert = ImageAlignVertEnum.Center;
                break;
            case PictureAlignEnum.CenterMiddle:
                horz = ImageAlignHorzEnum.Center;
                vert = ImageAlignVertEnum.Center;
                break;
            case PictureAlignEnum.RightMiddle:
                horz = ImageAlignHorzEnum.Right;
                vert = ImageAlignVertEnum.Center;
                break;
            case PictureAlignEnum.LeftBottom:
                horz = ImageAlignHorzEnum.Left;
                vert = ImageAlignVertEnum.Bottom;
                break;
            case PictureAlignEnum.CenterBottom:
                horz = ImageAlignHorzEnum.Center;
                vert = ImageAlignVertEnum.Bottom;
                break;
            case PictureAlignEnum.RightBottom:
                horz = ImageAlignHorzEnum.Right;
                vert = ImageAlignVertEnum.Bottom;
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Splits a field alignment into text alignment; the Just positions map to Justify on the
    /// horizontal axis.
    /// </summary>
    public static void SplitFieldAlign(FieldAlignEnum source, object value,
        out AlignHorzEnum horz, out AlignVertEnum vert)
    {
        switch (source)
        {
            // General has no fixed side: values that C1.WPF.Document.Utils.IsNumber accepts go
            // right and all others go left, both at the top.
            case FieldAlignEnum.General:
                horz = C1.WPF.Document.Utils.IsNumber(value) ? AlignHorzEnum.Right : AlignHorzEnum.Left;
                vert = AlignVertEnum.Top;
                break;
            case FieldAlignEnum.CenterBottom:
                horz = AlignHorzEnum.Center;
                vert = AlignVertEnum.Bottom;
                break;
            case FieldAlignEnum.CenterMiddle:
                horz = AlignHorzEnum.Center;
                vert = AlignVertEnum.Middle;
                break;
            case FieldAlignEnum.CenterTop:
                horz = AlignHorzEnum.Center;
                vert = AlignVertEnum.Top;
                break;
            case FieldAlignEnum.JustBottom:
                horz = AlignHorzEnum.Justify;
                vert = AlignVertEnum.Bottom;
                break;
            case FieldAlignEnum.JustMiddle:
                horz = AlignHorzEnum.Justify;
                vert = AlignVertEnum.Middle;
                break;
            case FieldAlignEnum.JustTop:
                horz = AlignHorzEnum.Justify;
                vert = AlignVertEnum.Top;
                break;
            case FieldAlignEnum.LeftBottom:
                horz = AlignHorzEnum.Left;
                vert = AlignVertEnum.Bottom;
                break;
            case FieldAlignEnum.LeftMiddle:
                horz = AlignHorzEnum.Left;
                vert = AlignVertEnum.Middle;
                break;
            case FieldAlignEnum.LeftTop:
                horz = AlignHorzEnum.Left;
                vert = AlignVertEnum.Top;
                break;
            case FieldAlignEnum.RightBottom:
                horz = AlignHorzEnum.Right;
                vert = AlignVertEnum.Bottom;
                break;
            case FieldAlignEnum.RightMiddle:
                horz = AlignHorzEnum.Right;
                vert = AlignVertEnum.Middle;
                break;
            case FieldAlignEnum.RightTop:
                horz = AlignHorzEnum.Right;
                vert = AlignVertEnum.Top;
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Barcode alignment uses Near for left or top, Far for right or bottom and Center for the
    /// middle, so RightTop gives horz Far and vert Near.
    /// </summary>
    public static void SplitBarcodeAlign(PictureAlignEnum source,
out BarcodeAlign horz, out BarcodeAlign vert)
    {
        switch (source)
        {
            case PictureAlignEnum.CenterBottom:
                horz = BarcodeAlign.Center;
                vert = BarcodeAlign.Far;
                break;
            case PictureAlignEnum.CenterMiddle:
                horz = BarcodeAlign.Center;
                vert = BarcodeAlign.Center;
                break;
            case PictureAlignEnum.CenterTop:
                horz = BarcodeAlign.Center;
                vert = BarcodeAlign.Near;
                break;
            case PictureAlignEnum.LeftBottom:
                horz = BarcodeAlign.Near;
                vert = BarcodeAlign.Far;
                break;
            case PictureAlignEnum.LeftMiddle:
                horz = BarcodeAlign.Near;
                vert = BarcodeAlign.Center;
                break;
            case PictureAlignEnum.LeftTop:
                horz = BarcodeAlign.Near;
                vert = BarcodeAlign.Near;
                break;
            case PictureAlignEnum.RightBottom:
                horz = BarcodeAlign.Far;
                vert = BarcodeAlign.Far;
                break;
            case PictureAlignEnum.RightMiddle:
                horz = BarcodeAlign.Far;
                vert = BarcodeAlign.Center;
                break;
            case PictureAlignEnum.RightTop:
                horz = BarcodeAlign.Far;
                vert = BarcodeAlign.Near;
                break;
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Clip draws at natural size, Stretch fills both directions ignoring the aspect ratio, Scale
    /// fills while keeping it, and Tile repeats the image both ways; any other scale value leaves
    /// the flags as a new ImageAlign has them.
    /// </summary>
    public static ImageAlign CreateImageAlign(PictureScaleEnum scaleType, PictureAlignEnum align)
    {
        ImageAlign ia = new ImageAlign();
        switch (scaleType)
        {
            case PictureScaleEnum.Clip:
                ia.StretchHorz = false;
                ia.StretchVert = false;
                ia.KeepAspectRatio = true;
                ia.TileHorz = false;
                ia.TileVert = false;
                break;
            case PictureScaleEnum.Stretch:
            case PictureScaleEnum.Scale:
                ia.StretchHorz = true;
                ia.StretchVert = true;
                ia.KeepAspectRatio = scaleType == PictureScaleEnum.Scale;
                ia.TileHorz = false;
                ia.TileVert = false;
                break;
            case PictureScaleEnum.Tile:
                ia.StretchHorz = false;
                ia.StretchVert = false;
                ia.KeepAspectRatio = true;
                ia.TileHorz = true;
                ia.TileVert = true;
                break;
        }
        ImageAlignHorzEnum imgAlignH;
        ImageAlignVertEnum imgAlignV;
        // Alignment is applied after the scale flags; an unmapped align makes SplitPictureAlign
        // throw, so no ImageAlign is returned for it.
        SplitPictureAlign(align, out imgAlignH, out imgAlignV);
        ia.AlignHorz = imgAlignH;
        ia.AlignVert = imgAlignV;
        return ia;
    }

    /// <summary>
    /// Returns false when no form fits. A null or empty string yields Transparent and true, and
    /// known color names are tried before any numeric form.
    /// </summary>
    public static bool TryParseColor(string str, CultureInfo culture, out Color c)
    {
        if (string.IsNullOrEmpty(str))
        {
            c = C1Colors.Transparent;
            return true;
        }

        if (C1Colors.TryGetColorByName(str, out c))
            return true;

        // Decimal lists use the culture's list separator, such as ',' for en-US; the separator
        // must appear after the first character.
        string sep = culture.TextInfo.ListSeparator;
        if (str.IndexOf(sep) > 0) //comma separated values
        {
            string[] vsp = str.Split(new string[] { sep }, Int32.MaxValue, StringSplitOptions.None);
            // Two to four numbers are accepted: three give RGB, four give ARGB with alpha first,
            // and two reach the default branch, which uses only the first number.
            if (vsp.Length < 2 || vsp.Length > 4)
                return false;

            int[] vi = new int[vsp.Length];
            for (int i = 0; i < vi.Length; i++)
                if (!Int32.TryParse(vsp[i], out vi[i]))
                    return false;

            switch (vi.Length)
            {
                case 3:
                    c = C1Colors.FromRgb((byte)vi[0], (byte)vi[1], (byte)vi[2]);
                    return true;
                case 4:
                    c = C1Colors.FromArgb((byte)vi[0], (byte)vi[1], (byte)vi[2], (byte)vi[3]);
                    return true;
                default:
                    c = C1Colors.FromRgb(vi[0]);
                    return true;
            }
        }
        else if (str.Length > 2) //'color-name' or "color-name"
        {
            // A string of three or more characters that starts with a quote has its first and last
            // characters stripped and is looked up as a name, and that result is final.
            if ((str[0] == '\'' || str[0] == '"'))
            {
                return C1Colors.TryGetColorByName(str.Substring(1, str.Length - 2), out c);
            }
        }

        // Hex forms are "#", "0x" or "&h" (prefix in any case) followed by 6 or 8 digits; startIdx
        // is the index of the first digit.
        int startIdx;
        if (((str.Length == 7 || str.Length == 9) && str[0] == '#'))
            startIdx = 1;
        else if (((str.Length == 8 || str.Length == 10) && str.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) ||
            ((str.Length == 8 || str.Length == 10) && str.StartsWith("&h", StringComparison.OrdinalIgnoreCase)))
            startIdx = 2;
        else
        {
            return false; //invalid color
        }

        byte a, r, g, b;
        // Six digits carry no alpha, so the color is opaque; eight digits put alpha first, as
        // "#80FF0000" gives a 0x80, r 0xFF, g 0 and b 0.
        if (str.Length - startIdx == 6)
            a = 0xFF;
        else
        {
            if (!byte.TryParse(str.Substring(startIdx, 2), NumberStyles.HexNumber, culture, out a))
                return false;
            startIdx += 2;
        }

        // Each two-digit pair is parsed in turn, advancing startIdx by 2, and any non-hex pair
        // fails the whole parse.
        if (!byte.TryParse(str.Substring(startIdx, 2), NumberStyles.HexNumber, culture, out r))
            return false;
        startIdx += 2;

        if (!byte.TryParse(str.Substring(startIdx, 2), NumberStyles.HexNumber, culture, out g))
            return false;
        startIdx += 2;

        if (!byte.TryParse(str.Substring(startIdx, 2), NumberStyles.HexNumber, culture, out b))
            return false;

        c = C1Colors.FromArgb(a, r, g, b);
        return true;
    }
}
