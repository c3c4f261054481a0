/*
 * Paints cell parts in a classic style on a GDI device context: backgrounds, drop-down button
 * frames, labels, captions, plain and aligned text, check boxes and radio buttons. Each override
 * takes the cell bounds, a CellState flag set and colors, and replaces an empty color with a
 * system color before drawing through GdiDc or Win32. Several methods draw a frame first and then
 * shrink the rectangle with Inflate, so later fills, marks and text stay inside that frame.
 * ComputeBounds scales a rectangle for zoom through CellStyleHelper.
 */
using System;
using System.Drawing;
using Drawing = System.Drawing;

using C1.Util.Win;
using C1.C1Preview;
using static C1.C1Preview.GraphicsUtils;

internal class ClassicCellRenderer : CellRendererBase
{
    public override Rectangle ComputeBounds(Rectangle rect, double zoom)
    {
        // The third argument of 1 matches the value FlatCellRenderer names BorderWidth.
        return CellStyleHelper.AdjustRectangleTo(rect, zoom, 1);
    }

    protected override void DrawBackground(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st, Drawing.Color backColor, Drawing.Color foreColor, bool drawBorder)
    {
        // With a border, Rectangle outlines in WindowFrame and fills in one call; without it, only
        // the fill is drawn. In both branches an empty backColor becomes SystemColors.Window.
        if (drawBorder)
        {
            if (Utils.IsColorEmpty(backColor))
            {
                dc.Rectangle(rect, SystemColors.WindowFrame, SystemColors.Window);
            }
            else
            {
                dc.Rectangle(rect, SystemColors.WindowFrame, backColor);
            }
        }
        else
        {
            if (Utils.IsColorEmpty(backColor))
            {
                dc.FillRect(rect, SystemColors.Window);
            }
            else
            {
                dc.FillRect(rect, backColor);
            }
        }
    }

    protected override void DrawButtonFrame(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st)
    {

        // The flags OR the flat combo-box scroll glyph with the flags CellStyleHelper derives from
        // st, so the state in st changes how the button is drawn.
        C1.Util.Win.Win32.RECT drawRect = new C1.Util.Win.Win32.RECT(rect);
        C1.Util.Win.Win32.DrawFrameControl(dc.Dc, ref drawRect,
            3u /* DFC_SCROLL */, 0x4005u /* DFCS_FLAT | DFCS_SCROLLCOMBOBOX */ | CellStyleHelper.GetStateFlags(st));
    }

    protected override void DrawLabel(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st, Drawing.Color backColor, Drawing.Color foreColor, string text,
        Drawing.Font font, Rectangle displayRect, bool drawBorder, bool drawFocus)
    {
        // A focused label gets a WindowFrame outline and is then shrunk by one pixel on each side
        // so nothing drawn later covers the outline.
        if (drawFocus)
        {
            if (Utils.IsColorEmpty(backColor))
            {
                dc.Rectangle(rect, SystemColors.WindowFrame, SystemColors.Window);
            }
            else
            {
                dc.Rectangle(rect, SystemColors.WindowFrame, backColor);
            }

            rect.Inflate(-1, -1);
        }
        else
        {
            if (Utils.IsColorEmpty(backColor))
            {
                dc.FillRect(rect, SystemColors.Window);
            }
            else
            {
                dc.FillRect(rect, backColor);
            }
        }
        // Text is drawn only when drawBorder is set. Disabled is tested before Selected, so a
        // disabled cell gets GrayText even if it is also selected.
        if (drawBorder)
        {
            Drawing.Color newBackColor = backColor;

            if ((st & CellState.Disabled) != 0)
            {
                foreColor = SystemColors.GrayText;
            }
            else if ((st & CellState.Selected) != 0)
            {
                foreColor = SystemColors.HighlightText;
                newBackColor = SystemColors.Highlight;
            }
            else
            {
                if (Utils.IsColorEmpty(foreColor))
                {
                    foreColor = SystemColors.WindowText;
                }
            }
            if ((st & CellState.Selected) != 0)
            {
                // The highlight and focus rectangle cover displayRect, not the whole cell rect.
                dc.FillRect(displayRect, newBackColor);
                dc.DrawFocusRect(displayRect);
            }
            dc.DrawText(text, displayRect, font, foreColor, 2052);
        }
    }

    protected override void DrawCaption(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st, Drawing.Color backColor, Drawing.Color foreColor,
        string text, Drawing.Font font, Drawing.ContentAlignment textAlign)
    {
        // The rectangle shrinks in stages: by 1 after the focus frame, then by 2 inside the
        // button. For example, a focused 100x20 cell draws its button at 98x18 and its text in
        // 94x14.
        if ((st & CellState.Focus) != 0)
        {
            dc.FrameRect(rect, SystemColors.WindowFrame);
            rect.Inflate(-1, -1);
        }

        if (Utils.IsColorEmpty(backColor))
        {
            dc.Rectangle(rect, SystemColors.WindowFrame, SystemColors.ButtonFace);
        }
        else
        {
            dc.Rectangle(rect, SystemColors.WindowFrame, backColor);
        }
        rect.Inflate(-2, -2);
        if ((st & CellState.Selected) != 0)
        {
            dc.DrawFocusRect(rect);
        }
        // Moving the text one pixel right and down makes the button look pushed in.
        if ((st & CellState.Pressed) != 0)
        {
            rect.Offset(1, 1);
        }

        // DrawDisabledText takes no color. Both branches build the text flags from 16 and the
        // horizontal part of textAlign.
        if ((st & CellState.Disabled) != 0)
        {
            dc.DrawDisabledText(text, rect, font,
                16 | (int)CellStyleHelper.TranslateContentAlignmentH(textAlign));
        }
        else
        {
            if (Utils.IsColorEmpty(foreColor))
            {
                foreColor = CellStyleHelper.DefaultForeColor;
            }
            dc.DrawText(text, rect, font, foreColor,
                16 | (int)CellStyleHelper.TranslateContentAlignmentH(textAlign));
        }
    }

    protected override void DrawAlignedText(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st, Drawing.Color foreColor,
        string text, Drawing.Font font, Drawing.ContentAlignment textAlign)
    {
        // These are the same steps as DrawPlainText. An empty foreColor falls back to
        // CellStyleHelper.DefaultForeColor.
        if ((st & CellState.Disabled) != 0)
        {
            dc.DrawDisabledText(text, rect, font,
                16 | (int)CellStyleHelper.TranslateContentAlignmentH(textAlign));
        }
        else
        {
            if (Utils.IsColorEmpty(foreColor))
            {
                foreColor = CellStyleHelper.DefaultForeColor;
            }
            dc.DrawText(text, rect, font, foreColor,
                16 | (int)CellStyleHelper.TranslateContentAlignmentH(textAlign));
        }
    }

    protected override void DrawCheckBox(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st)
    {
        Drawing.Color fillColor, checkColor;

        // The frame is drawn before the shrink, so the fill below leaves a one-pixel outline.
        dc.FrameRect(rect, SystemColors.WindowFrame);
        rect.Inflate(-1, -1);
        // The colors are chosen in order: Disabled, then Checked3, then Pressed. A Checked3 box
        // gets a ButtonShadow mark on ButtonHighlight.
        if ((st & CellState.Disabled) != 0)
        {
            fillColor = SystemColors.ButtonFace;
            checkColor = SystemColors.ButtonShadow;
        }
        else if ((st & CellState.Checked3) != 0)
        {
            fillColor = SystemColors.ButtonHighlight;
            checkColor = SystemColors.ButtonShadow;
        }
        else if ((st & CellState.Pressed) != 0)
        {
            fillColor = SystemColors.ButtonFace;
            checkColor = SystemColors.WindowText;
        }
        else
        {
            fillColor = SystemColors.Window;
            checkColor = SystemColors.WindowText;
        }

        dc.FillRect(rect, fillColor);

        // Checked and Checked3 both draw a mark. Only its color, chosen above, tells them apart.
        if (((st & CellState.Checked) != 0) || ((st & CellState.Checked3) != 0))
        {
            dc.DrawCheck(rect, checkColor);
        }
    }

    protected override void DrawPlainText(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st, Drawing.Color foreColor,
        string text, Drawing.Font font, Drawing.ContentAlignment textAlign)
    {
        if ((st & CellState.Disabled) != 0)
        {
            dc.DrawDisabledText(text, rect, font,
                16 | (int)CellStyleHelper.TranslateContentAlignmentH(textAlign));
        }
        else
        {
            if (Utils.IsColorEmpty(foreColor))
            {
                foreColor = CellStyleHelper.DefaultForeColor;
            }
            dc.DrawText(text, rect, font, foreColor,
                16 | (int)CellStyleHelper.TranslateContentAlignmentH(textAlign));
        }
    }

    protected override void DrawRadioButton(IntPtr hdc, GdiDc dc,
        Rectangle rect, CellState st)
    {
        Drawing.Color fillColor;

        // The ring is drawn one pixel in, and the dot three pixels further in. For example, a
        // 13x13 cell gives an 11x11 ring and a 5x5 dot.
        rect.Inflate(-1, -1);

        if ((st & CellState.Disabled) != 0)
        {
            fillColor = SystemColors.ButtonFace;
        }
        else if ((st & CellState.Pressed) != 0)
        {
            fillColor = SystemColors.ButtonFace;
        }
        else
        {
            fillColor = SystemColors.Window;
        }

        dc.Ellipse(rect, SystemColors.WindowText, fillColor);
        rect.Inflate(-3, -3);

        if ((st & CellState.Checked) != 0)
        {
            dc.Ellipse(rect, SystemColors.WindowText, SystemColors.WindowText);
        }
    }
}
