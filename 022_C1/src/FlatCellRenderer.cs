/*
 * Paints a flat-style cell background on a GDI device context. An optional one-pixel border takes
 * its color from the cell state, and the fill is drawn inside it.
 */
using System;
using System.Drawing;
using Drawing = System.Drawing;

using C1.Util.Win;
using C1.C1Preview;
using static C1.C1Preview.GraphicsUtils;

internal class FlatCellRenderer : FlatCellRendererBase
{
    public const int BorderWidth = 1;

    public override Rectangle ComputeBounds(Rectangle rect, double zoom)
    {
        return CellStyleHelper.AdjustRectangleTo(rect, zoom, BorderWidth);
    }

    protected override void DrawFlatBackground(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st, Drawing.Color backColor, Drawing.Color foreColor, bool drawBorder)
    {
        // An empty backColor becomes SystemColors.Window before the state checks, and Disabled
        // then overrides it with ButtonFace.
        if (Utils.IsColorEmpty(backColor))
        {
            backColor = SystemColors.Window;
        }
        if (drawBorder)
        {
            Drawing.Color borderColor;
            // Disabled is tested first. Otherwise Selected comes before Hot, so a selected and hot
            // cell gets the plain ActiveCaption border.
            if ((st & CellState.Disabled) != 0)
            {
                borderColor = SystemColors.ControlLight;
                backColor = SystemColors.ButtonFace;
            }
            else
            {
                if ((st & CellState.Selected) != 0)
                {
                    borderColor = SystemColors.ActiveCaption;
                }
                else if ((st & CellState.Hot) != 0)
                {
                    borderColor = System.Windows.Forms.ControlPaint.Dark(SystemColors.ActiveCaption);
                }
                else
                {
                    borderColor = SystemColors.ControlLight;
                }
            }
            dc.DrawFrameRectangle(rect, borderColor);
            // Shrinking after the frame keeps the fill from painting over the one-pixel border.
            rect.Inflate(-1, -1);
        }
        dc.FillRect(rect, backColor);
    }
}
