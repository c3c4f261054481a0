// Stand-in for the workbook engine's book (outside code): its sheets, sheet limits, address style
// and colour palette, the members this part's workbook records and cell ranges call.
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.C1Excel;

/// <summary>
/// The workbook: Sheets holds its sheets, MaxRows and MaxCols the row and column limits,
/// ReferenceStyle the address style CellRange parses and writes; GetColorIndex maps a colour to the
/// palette index the FONT record stores.
/// </summary>
internal class ColorPalette
{
    internal ColorPalette()
    {
        Sheets = new RowCollection(this);
        Blips = new List<Image>();
        MaxRows = 65536;
        MaxCols = 256;
        ReferenceStyle = ReferenceStyles.A1;
    }

    /// <summary>The pictures the shapes of the book show; shapes store a one-based position in it.</summary>
    internal List<Image> Blips { get; private set; }

    /// <summary>The worksheets.</summary>
    internal RowCollection Sheets { get; private set; }

    /// <summary>Number of rows a sheet can hold.</summary>
    internal int MaxRows { get; set; }

    /// <summary>Number of columns a sheet can hold.</summary>
    internal int MaxCols { get; set; }

    /// <summary>The style cell addresses are written in.</summary>
    internal ReferenceStyles ReferenceStyle { get; set; }

    /// <summary>Raised while a range writes cells, so cell formatting does not loop back.</summary>
    internal bool WritingCells { get; set; }

    /// <summary>
    /// Index of the colour in the default palette (8 to 63): the exact entry, else the nearest one.
    /// </summary>
    internal short GetColorIndex(Color color)
    {
        int best = 8;
        int bestDistance = int.MaxValue;
        for (int i = 8; i < CellStyle.DefaultPalette.Length; i++)
        {
            int rgb = CellStyle.DefaultPalette[i];
            int dr = ((rgb >> 16) & 0xFF) - color.R;
            int dg = ((rgb >> 8) & 0xFF) - color.G;
            int db = (rgb & 0xFF) - color.B;
            int distance = dr * dr + dg * dg + db * db;
            if (distance < bestDistance)
            {
                best = i;
                bestDistance = distance;
            }
        }
        return (short)best;
    }

    /// <summary>The screen resolution, in dots per inch.</summary>
    internal static PointF GetDpi()
    {
        using (Bitmap bmp = new Bitmap(1, 1))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            return new PointF(g.DpiX, g.DpiY);
        }
    }
}
