// Stand-in for the preview engine's GDI helpers (outside code): a device context wrapper that draws
// with gdi32/user32 (Windows only), a GDI+ clip scope, and the font conversion for GDI.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using C1.Util.Win;

namespace C1.C1Preview
{
    internal static class GraphicsUtils
    {
        /// <summary>Fills lf with the font's face, height (negative: character height, in pixels at 96 dpi) and style.</summary>
        internal static void FontToLogFont(Font font, Win32.LOGFONT lf)
        {
            lf.lfHeight = -(int)Math.Round(font.SizeInPoints * 96f / 72f);
            lf.lfWeight = font.Bold ? 700 : 400;
            lf.lfItalic = (byte)(font.Italic ? 1 : 0);
            lf.lfUnderline = (byte)(font.Underline ? 1 : 0);
            lf.lfStrikeOut = (byte)(font.Strikeout ? 1 : 0);
            lf.lfCharSet = font.GdiCharSet;
            lf.lfFaceName = font.Name;
        }

        /// <summary>The image saved in the format into a new stream (at its start); null when it cannot be saved.</summary>
        internal static System.IO.MemoryStream SaveImageToStream(Image image, System.Drawing.Imaging.ImageFormat format, bool fallbackToPng)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            try
            {
                image.Save(ms, format);
            }
            catch (Exception)
            {
                if (!fallbackToPng)
                    return null;
                ms.SetLength(0);
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            }
            ms.Position = 0;
            return ms;
        }

        internal static Image LoadImageFromMemory(byte[] bytes)
        {
            return Image.FromStream(new System.IO.MemoryStream(bytes));
        }

        /// <summary>
        /// A clip scope on a Graphics: while active, drawing is clipped to the rectangle; Dispose
        /// restores the previous clip.
        /// </summary>
        public sealed class ClipScope : IDisposable
        {
            private readonly Graphics _g;
            private readonly Region _saved;

            public ClipScope(Graphics g, Rectangle clip, bool active)
            {
                if (!active)
                    return;
                _g = g;
                _saved = g.Clip;
                g.SetClip(clip, System.Drawing.Drawing2D.CombineMode.Intersect);
            }

            public void Dispose()
            {
                if (_g == null)
                    return;
                _g.Clip = _saved;
                _saved.Dispose();
            }
        }

        /// <summary>
        /// A GDI device context: the drawing calls of the cell renderers and text layouts. Dispose
        /// deletes the GDI objects it made and releases the DC when it owns it.
        /// </summary>
        public sealed class GdiDc : IDisposable
        {
            private const int TRANSPARENT = 1;
            private const int LOGPIXELSX = 88;
            private const int LOGPIXELSY = 90;
            private const int DT_CALCRECT = 0x400;
            private const int DT_SINGLELINE = 0x20;
            private const int DT_VCENTER = 0x4;
            private const int DT_BOTTOM = 0x8;
            private const uint DFC_BUTTON = 4;
            private const uint DFCS_BUTTONCHECK = 0;
            private const uint DFCS_CHECKED = 0x400;
            private const uint DFCS_FLAT = 0x4000;

            private readonly bool _owns;

            [DllImport("gdi32.dll")]
            private static extern IntPtr CreateSolidBrush(int color);

            [DllImport("gdi32.dll")]
            private static extern IntPtr CreatePen(int style, int width, int color);

            [DllImport("gdi32.dll")]
            private static extern IntPtr GetStockObject(int obj);

            [DllImport("gdi32.dll")]
            private static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);

            [DllImport("gdi32.dll")]
            private static extern bool Ellipse(IntPtr hdc, int left, int top, int right, int bottom);

            [DllImport("gdi32.dll")]
            private static extern int GetDeviceCaps(IntPtr hdc, int index);

            [DllImport("gdi32.dll")]
            private static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);

            [DllImport("gdi32.dll")]
            private static extern int ExtSelectClipRgn(IntPtr hdc, IntPtr rgn, int mode);

            [DllImport("user32.dll")]
            private static extern int FillRect(IntPtr hdc, ref Win32.RECT rect, IntPtr brush);

            [DllImport("user32.dll")]
            private static extern int FrameRect(IntPtr hdc, ref Win32.RECT rect, IntPtr brush);

            [DllImport("user32.dll")]
            private static extern bool DrawFocusRect(IntPtr hdc, ref Win32.RECT rect);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern bool DrawState(IntPtr hdc, IntPtr brush, IntPtr callback, string text, IntPtr wParam, int x, int y, int cx, int cy, uint flags);

            public GdiDc(IntPtr hdc)
                : this(hdc, false)
            {
            }

            /// <summary>Wraps hdc; when owns is true Dispose deletes it.</summary>
            public GdiDc(IntPtr hdc, bool owns)
            {
                Dc = hdc;
                _owns = owns;
            }

            public IntPtr Dc { get; private set; }

            public float DpiX
            {
                get { return GetDeviceCaps(Dc, LOGPIXELSX); }
            }

            public float DpiY
            {
                get { return GetDeviceCaps(Dc, LOGPIXELSY); }
            }

            public void FillRect(Rectangle rect, Color color)
            {
                Win32.RECT r = new Win32.RECT(rect);
                IntPtr brush = CreateSolidBrush(ColorTranslator.ToWin32(color));
                FillRect(Dc, ref r, brush);
                Win32.DeleteObject(brush);
            }

            public void FrameRect(Rectangle rect, Color color)
            {
                Win32.RECT r = new Win32.RECT(rect);
                IntPtr brush = CreateSolidBrush(ColorTranslator.ToWin32(color));
                FrameRect(Dc, ref r, brush);
                Win32.DeleteObject(brush);
            }

            /// <summary>A one-pixel frame just inside the rectangle.</summary>
            public void DrawFrameRectangle(Rectangle rect, Color color)
            {
                FrameRect(rect, color);
            }

            private void WithPenAndBrush(Color pen, Color brush, Action draw)
            {
                IntPtr hpen = CreatePen(0, 1, ColorTranslator.ToWin32(pen));
                IntPtr hbrush = CreateSolidBrush(ColorTranslator.ToWin32(brush));
                IntPtr oldPen = Win32.SelectObject(Dc, hpen);
                IntPtr oldBrush = Win32.SelectObject(Dc, hbrush);
                draw();
                Win32.SelectObject(Dc, oldPen);
                Win32.SelectObject(Dc, oldBrush);
                Win32.DeleteObject(hpen);
                Win32.DeleteObject(hbrush);
            }

            public void Rectangle(Rectangle rect, Color pen, Color brush)
            {
                WithPenAndBrush(pen, brush, () => Rectangle(Dc, rect.Left, rect.Top, rect.Right, rect.Bottom));
            }

            public void Ellipse(Rectangle rect, Color pen, Color brush)
            {
                WithPenAndBrush(pen, brush, () => Ellipse(Dc, rect.Left, rect.Top, rect.Right, rect.Bottom));
            }

            public void DrawFocusRect(Rectangle rect)
            {
                Win32.RECT r = new Win32.RECT(rect);
                DrawFocusRect(Dc, ref r);
            }

            /// <summary>A check mark in the rectangle, in the given colour's frame control style.</summary>
            public void DrawCheck(Rectangle rect, Color color)
            {
                Win32.RECT r = new Win32.RECT(rect);
                int oldColor = Win32.SetTextColor(Dc, ColorTranslator.ToWin32(color));
                Win32.DrawFrameControl(Dc, ref r, DFC_BUTTON, DFCS_BUTTONCHECK | DFCS_CHECKED | DFCS_FLAT);
                Win32.SetTextColor(Dc, oldColor);
            }

            public void DrawText(string text, Rectangle rect, Font font, Color color, int format)
            {
                Win32.LOGFONT lf = new Win32.LOGFONT();
                FontToLogFont(font, lf);
                IntPtr hfont = Win32.CreateFontIndirect(lf);
                IntPtr oldFont = Win32.SelectObject(Dc, hfont);
                int oldMode = Win32.SetBkMode(Dc, TRANSPARENT);
                int oldColor = Win32.SetTextColor(Dc, ColorTranslator.ToWin32(color));
                Win32.RECT r = new Win32.RECT(rect);
                Win32.DrawText(Dc, text, text.Length, ref r, (uint)format);
                Win32.SetTextColor(Dc, oldColor);
                Win32.SetBkMode(Dc, oldMode);
                Win32.SelectObject(Dc, oldFont);
                Win32.DeleteObject(hfont);
            }

            /// <summary>Text drawn embossed, the way disabled controls show it.</summary>
            public void DrawDisabledText(string text, Rectangle rect, Font font, int format)
            {
                Rectangle shadow = rect;
                shadow.Offset(1, 1);
                DrawText(text, shadow, font, SystemColors.ControlLightLight, format);
                DrawText(text, rect, font, SystemColors.GrayText, format);
            }

            /// <summary>Limits drawing to the rectangle (RGN_AND, 1).</summary>
            public void SetClipRegion(Rectangle rect)
            {
                SetClipRegion(rect, 1);
            }

            /// <summary>Combines the clip with the rectangle (mode as ExtSelectClipRgn, 4 = RGN_DIFF).</summary>
            public void SetClipRegion(Rectangle rect, int mode)
            {
                IntPtr rgn = CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom);
                ExtSelectClipRgn(Dc, rgn, mode);
                Win32.DeleteObject(rgn);
            }

            /// <summary>
            /// For single-line text centred or bottom-aligned vertically, moves the rectangle so
            /// DrawText (which only aligns single lines) places it as asked.
            /// </summary>
            public static void AdjustDrawTextRectSingleLine(IntPtr dc, string text, ref Win32.RECT rect, uint format)
            {
                if ((format & DT_SINGLELINE) != 0 || (format & (DT_VCENTER | DT_BOTTOM)) == 0)
                    return;
                Win32.RECT calc = rect;
                Win32.DrawText(dc, text, text.Length, ref calc, format | DT_CALCRECT);
                int height = calc.bottom - calc.top;
                int free = (rect.bottom - rect.top) - height;
                if (free <= 0)
                    return;
                rect.top += (format & DT_BOTTOM) != 0 ? free : free / 2;
            }

            public void Dispose()
            {
                if (_owns && Dc != IntPtr.Zero)
                    Win32.DeleteObject(Dc);
                Dc = IntPtr.Zero;
            }
        }
    }
}
