// Stand-in for the preview engine's form field cell renderers (outside code): the renderer base the
// classic, flat and themed renderers derive from, the factory that picks one for a forms style, and
// the cell state flags. Drawing goes through GdiDc (Windows only).
using System;
using System.Drawing;
using C1.Util.Win;
using GdiDc = C1.C1Preview.GraphicsUtils.GdiDc;

namespace C1.C1Preview
{
    /// <summary>The look of the form field controls a document shows.</summary>
    public enum FormsStyleEnum
    {
        Acrobat,
        Classic,
        System
    }

    /// <summary>The state a cell is drawn in; the flags combine.</summary>
    [Flags]
    internal enum CellState
    {
        Normal = 0,
        Default = Normal,
        Focused = 0x1,
        Focus = Focused,
        Disabled = 0x2,
        Pressed = 0x4,
        Hot = 0x8,
        Selected = 0x10,
        Checked = 0x20,
        Checked3 = 0x40,
        Indeterminate = Checked3,
        ReadOnly = 0x80
    }

    /// <summary>
    /// Draws the cells of form field controls. Create picks the renderer of a forms style; the static
    /// members convert states and alignments to their GDI flags.
    /// </summary>
    internal abstract class CellStyleHelper
    {
        internal static readonly object s_lock = new object();

        internal static Color DefaultForeColor
        {
            get { return SystemColors.WindowText; }
        }

        /// <summary>The renderer for the style: classic 3D, flat (Acrobat) or the system theme.</summary>
        internal static CellStyleHelper Create(FormsStyleEnum style)
        {
            switch (style)
            {
                case FormsStyleEnum.Classic:
                    return new ClassicCellRenderer();
                case FormsStyleEnum.System:
                    return new FlatCellRendererBase();
                default:
                    return new FlatCellRenderer();
            }
        }

        /// <summary>The rectangle inside a border of borderWidth pixels at the zoom.</summary>
        internal static Rectangle AdjustRectangleTo(Rectangle rect, double zoom, int borderWidth)
        {
            int border = (int)Math.Ceiling(borderWidth * zoom);
            rect.Inflate(-border, -border);
            return rect;
        }

        /// <summary>The DrawFrameControl state flags: pushed (0x200) and inactive (0x100).</summary>
        internal static uint GetStateFlags(CellState state)
        {
            uint flags = 0;
            if ((state & CellState.Pressed) != 0)
                flags |= 0x200;
            if ((state & CellState.Disabled) != 0)
                flags |= 0x100;
            return flags;
        }

        /// <summary>The DrawText horizontal alignment: DT_LEFT 0, DT_CENTER 1, DT_RIGHT 2.</summary>
        internal static uint TranslateContentAlignmentH(ContentAlignment align)
        {
            switch (align)
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    return 1;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    return 2;
                default:
                    return 0;
            }
        }

        /// <summary>The DrawText flags of the alignment, vertical (DT_VCENTER 4, DT_BOTTOM 8) included.</summary>
        internal static uint HAlign2DStyle(ContentAlignment align)
        {
            uint flags = TranslateContentAlignmentH(align);
            switch (align)
            {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    return flags | 4;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    return flags | 8;
                default:
                    return flags;
            }
        }

        /// <summary>Paints a text field cell: background, fill and border, at the device context of g.</summary>
        internal abstract void PaintBackground(IntPtr hwnd, Graphics g, Rectangle rect, CellState state, Color backColor, Color foreColor, double scale, bool useInset);

        /// <summary>The part of rect inside the cell's border at the scale.</summary>
        internal abstract Rectangle GetInsideRectangle(Rectangle rect, double scale);
    }

    /// <summary>
    /// The drawing steps of a cell. The control steps (text box, combo box, button, check box, radio
    /// button) fall back on the plain steps (background, frame, label, caption, text), which draw
    /// with GDI; renderers override either level.
    /// </summary>
    internal class CellRendererBase : CellStyleHelper
    {
        internal override void PaintBackground(IntPtr hwnd, Graphics g, Rectangle rect, CellState state, Color backColor, Color foreColor, double scale, bool useInset)
        {
            IntPtr hdc = g.GetHdc();
            try
            {
                using (GdiDc dc = new GdiDc(hdc))
                {
                    DrawTextBoxBackground(hdc, dc, rect, state);
                    DrawTextBoxFill(hdc, dc, rect, state, backColor, foreColor, useInset);
                    DrawTextBoxBorder(hdc, dc, rect, state);
                }
            }
            finally
            {
                g.ReleaseHdc(hdc);
            }
        }

        internal override Rectangle GetInsideRectangle(Rectangle rect, double scale)
        {
            return GetEditContentRect(rect, scale);
        }

        public virtual Rectangle ComputeBounds(Rectangle rect, double zoom)
        {
            return rect;
        }

        public virtual Rectangle GetEditContentRect(Rectangle rect, double zoomFactor)
        {
            return ComputeBounds(rect, zoomFactor);
        }

        #region control steps
        /// <summary>Draws what lies under the field; the plain renderers have nothing there.</summary>
        protected virtual void DrawTextBoxBackground(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
        }

        protected virtual void DrawTextBoxFill(IntPtr g, GdiDc dc, Rectangle rect, CellState state, Color backColor, Color textColor, bool drawLastText)
        {
            DrawBackground(g, dc, rect, state, backColor, textColor, drawLastText);
        }

        /// <summary>Draws the field's border; the plain renderers draw it with the background.</summary>
        protected virtual void DrawTextBoxBorder(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
        }

        protected virtual void DrawTextBoxContent(IntPtr g, GdiDc dc, Rectangle rect, CellState state, Color backColor, Color textColor,
            string text, Font font, Rectangle textRect, bool needColor, bool needBack)
        {
            DrawLabel(g, dc, rect, state, backColor, textColor, text, font, textRect, needBack, (state & CellState.Focused) != 0);
        }

        protected virtual void DrawComboBoxBackground(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawBackground(g, dc, rect, state, Color.Empty, Color.Empty, true);
        }

        protected virtual void DrawComboBoxBorder(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawButtonFrame(g, dc, rect, state);
        }

        protected virtual void DrawButtonBackground(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawBackground(g, dc, rect, state, SystemColors.ButtonFace, Color.Empty, true);
        }

        protected virtual void DrawButtonContent(IntPtr g, GdiDc dc, Rectangle rect, CellState state,
            Color backColor, Color textColor, string text, Font font, ContentAlignment align)
        {
            DrawCaption(g, dc, rect, state, backColor, textColor, text, font, align);
        }

        protected virtual void DrawCheckBoxBackground(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawBackground(g, dc, rect, state, Color.Empty, Color.Empty, false);
        }

        protected virtual void DrawCheckBoxContent(IntPtr g, GdiDc dc, Rectangle rect, CellState state,
            Color textColor, string text, Font font, ContentAlignment align)
        {
            DrawAlignedText(g, dc, rect, state, textColor, text, font, align);
        }

        protected virtual void DrawCheckBoxBorder(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawCheckBox(g, dc, rect, state);
        }

        protected virtual void DrawRadioButtonBackground(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawBackground(g, dc, rect, state, Color.Empty, Color.Empty, false);
        }

        protected virtual void DrawRadioButtonContent(IntPtr g, GdiDc dc, Rectangle rect, CellState state,
            Color textColor, string text, Font font, ContentAlignment align)
        {
            DrawPlainText(g, dc, rect, state, textColor, text, font, align);
        }

        protected virtual void DrawRadioButtonBorder(IntPtr g, GdiDc dc, Rectangle rect, CellState state)
        {
            DrawRadioButton(g, dc, rect, state);
        }
        #endregion

        #region plain steps
        protected virtual void DrawBackground(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st, Color backColor, Color foreColor, bool drawBorder)
        {
            DrawFlatBackground(hdc, dc, rect, st, backColor, foreColor, drawBorder);
        }

        protected virtual void DrawFlatBackground(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st, Color backColor, Color foreColor, bool drawBorder)
        {
            if (drawBorder)
            {
                dc.FrameRect(rect, SystemColors.WindowFrame);
                rect.Inflate(-1, -1);
            }
            dc.FillRect(rect, backColor.IsEmpty ? SystemColors.Window : backColor);
        }

        protected virtual void DrawButtonFrame(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st)
        {
            dc.FrameRect(rect, SystemColors.WindowFrame);
        }

        protected virtual void DrawLabel(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st, Color backColor, Color foreColor, string text,
            Font font, Rectangle displayRect, bool drawBorder, bool drawFocus)
        {
            dc.DrawText(text, displayRect, font, foreColor.IsEmpty ? DefaultForeColor : foreColor, 0);
            if (drawFocus)
                dc.DrawFocusRect(displayRect);
        }

        protected virtual void DrawCaption(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st, Color backColor, Color foreColor,
            string text, Font font, ContentAlignment textAlign)
        {
            dc.DrawText(text, rect, font, foreColor.IsEmpty ? DefaultForeColor : foreColor, 0x20 | (int)HAlign2DStyle(textAlign));
        }

        protected virtual void DrawAlignedText(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st, Color foreColor,
            string text, Font font, ContentAlignment textAlign)
        {
            dc.DrawText(text, rect, font, foreColor.IsEmpty ? DefaultForeColor : foreColor, 0x10 | (int)TranslateContentAlignmentH(textAlign));
        }

        protected virtual void DrawCheckBox(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st)
        {
            dc.Rectangle(rect, SystemColors.WindowFrame, SystemColors.Window);
            if ((st & (CellState.Checked | CellState.Checked3)) != 0)
                dc.DrawCheck(rect, SystemColors.WindowText);
        }

        protected virtual void DrawPlainText(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st, Color foreColor,
            string text, Font font, ContentAlignment textAlign)
        {
            dc.DrawText(text, rect, font, foreColor.IsEmpty ? DefaultForeColor : foreColor, 0x10 | (int)TranslateContentAlignmentH(textAlign));
        }

        protected virtual void DrawRadioButton(IntPtr hdc, GdiDc dc, Rectangle rect, CellState st)
        {
            dc.Ellipse(rect, SystemColors.WindowText, (st & CellState.Checked) != 0 ? SystemColors.WindowText : SystemColors.Window);
        }
        #endregion
    }

    /// <summary>A control that holds a value.</summary>
    internal interface IValueProvider
    {
        object Value { get; set; }

        event EventHandler ValueChanged;
    }

    /// <summary>A control placed at a zoom factor.</summary>
    internal interface IScalableControl
    {
        double Scale { get; }

        void SetBounds(int x, int y, int width, int height, double zoomFactor);
    }
}
