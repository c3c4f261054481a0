// Stand-in for the DirectX wrapper library's Direct2D and DirectWrite layers (C1.Util.DX.Direct2D,
// C1.Util.DX.DirectWrite), called by the bitmap part (041) and the viewer thumbnails (014). Direct2D is a Windows
// renderer that is not rebuilt here: device bitmaps are plain managed pixel buffers that can be mapped and copied,
// a device context clears, fills rectangles and copies bitmaps into its target bitmap, and text drawing is left to the
// real renderer. Only the called members are held.
using System;
using System.Runtime.InteropServices;

namespace C1.Util.DX.Direct2D
{
    public enum AlphaMode { Unknown = 0, Premultiplied = 1, Straight = 2, Ignore = 3 }

    [Flags]
    public enum BitmapOptions { None = 0, Target = 1, CannotDraw = 2, CpuRead = 4, GdiCompatible = 8 }

    [Flags]
    public enum MapOptions { None = 0, Read = 1, Write = 2, Discard = 4 }

    public enum AntialiasMode { PerPrimitive = 0, Aliased = 1 }

    [Flags]
    public enum DrawTextOptions { None = 0, NoSnap = 1, Clip = 2 }

    public enum BitmapInterpolationMode { NearestNeighbor = 0, Linear = 1 }

    [StructLayout(LayoutKind.Sequential)]
    public struct PixelFormat
    {
        public DXGI.Format Format;
        public AlphaMode AlphaMode;

        public PixelFormat(DXGI.Format format, AlphaMode alphaMode)
        {
            Format = format;
            AlphaMode = alphaMode;
        }
    }

    public struct BitmapProperties1
    {
        public PixelFormat PixelFormat;
        public float DpiX;
        public float DpiY;
        public BitmapOptions BitmapOptions;

        public BitmapProperties1(PixelFormat pixelFormat, float dpiX, float dpiY, BitmapOptions options)
        {
            PixelFormat = pixelFormat;
            DpiX = dpiX;
            DpiY = dpiY;
            BitmapOptions = options;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MappedRectangle
    {
        public int Pitch;
        public IntPtr Bits;
    }

    /// <summary>A brush of one colour.</summary>
    public class SolidColorBrush : ComObject
    {
        public ColorF Color { get; private set; }

        public SolidColorBrush(ColorF color)
        {
            Color = color;
        }

        public void SetColor(ColorF color)
        {
            Color = color;
        }
    }

    /// <summary>A device bitmap, here a managed buffer of 8 or 32 bits per pixel.</summary>
    public class Bitmap1 : ComObject
    {
        readonly int _width, _height, _pitch;
        readonly BitmapProperties1 _properties;
        internal readonly byte[] Pixels;
        GCHandle _mapped;

        Bitmap1(Size2L size, BitmapProperties1 properties)
        {
            _width = size.Width;
            _height = size.Height;
            _properties = properties;
            int bytes = properties.PixelFormat.Format == DXGI.Format.A8_UNorm ? 1 : 4;
            _pitch = (_width * bytes + 3) & ~3;
            Pixels = new byte[_pitch * _height];
        }

        public static Bitmap1 Create(DeviceContext context, Size2L size, BitmapProperties1 properties)
        {
            return new Bitmap1(size, properties);
        }

        /// <summary>A bitmap filled from pitch-spaced rows at data, or left clear for a null pointer.</summary>
        public static Bitmap1 Create(DeviceContext context, Size2L size, IntPtr? data, int pitch, BitmapProperties1 properties)
        {
            Bitmap1 b = new Bitmap1(size, properties);
            if (data.HasValue && data.Value != IntPtr.Zero)
            {
                for (int row = 0; row < b._height; row++)
                    Marshal.Copy(data.Value + row * pitch, b.Pixels, row * b._pitch, Math.Min(pitch, b._pitch));
            }
            return b;
        }

        internal int Pitch { get { return _pitch; } }

        internal int BytesPerPixel { get { return _properties.PixelFormat.Format == DXGI.Format.A8_UNorm ? 1 : 4; } }

        public BitmapOptions GetOptions() { return _properties.BitmapOptions; }

        public PixelFormat GetPixelFormat() { return _properties.PixelFormat; }

        public Size2L GetPixelSize() { return new Size2L(_width, _height); }

        public void GetDpi(ref float dpiX, ref float dpiY)
        {
            dpiX = _properties.DpiX;
            dpiY = _properties.DpiY;
        }

        /// <summary>Only bitmaps made with CpuRead can be mapped, as in Direct2D.</summary>
        public void Map(MapOptions options, ref MappedRectangle data)
        {
            if ((_properties.BitmapOptions & BitmapOptions.CpuRead) == 0)
                throw new InvalidOperationException("The bitmap was not created with CpuRead.");
            _mapped = GCHandle.Alloc(Pixels, GCHandleType.Pinned);
            data.Bits = _mapped.AddrOfPinnedObject();
            data.Pitch = _pitch;
        }

        public void Unmap()
        {
            if (_mapped.IsAllocated)
                _mapped.Free();
        }

        /// <summary>Copies srcRect of the source to the top-left corner of this bitmap.</summary>
        public void CopyFromBitmap(Bitmap1 source, RectL srcRect)
        {
            int bpp = BytesPerPixel;
            int line = Math.Min(srcRect.Width, _width) * bpp;
            for (int row = 0; row < Math.Min(srcRect.Height, _height); row++)
                Buffer.BlockCopy(source.Pixels, (srcRect.Top + row) * source._pitch + srcRect.Left * bpp, Pixels, row * _pitch, line);
        }

        public override void Dispose()
        {
            Unmap();
            base.Dispose();
        }
    }

    /// <summary>
    /// A drawing context. Clear, FillRectangle and DrawBitmap write the target bitmap's pixels: shapes are placed by
    /// the transform's scale and offset (a rotation turns only their bounding box) and cut by the pushed clips. Text
    /// belongs to the real renderer and leaves the target as it is.
    /// </summary>
    public class DeviceContext : ComObject
    {
        Bitmap1 _target;
        readonly System.Collections.Generic.Stack<RectF> _clips = new System.Collections.Generic.Stack<RectF>();
        bool _drawing;

        public Matrix3x2 Transform { get; set; } = Matrix3x2.Identity;

        public void SetTarget(Bitmap1 target)
        {
            _target = target;
        }

        public void BeginDraw()
        {
            _drawing = true;
        }

        /// <summary>False when drawing was not begun or a clip was left pushed.</summary>
        public bool EndDraw(bool noThrow)
        {
            bool ok = _drawing && _clips.Count == 0;
            _drawing = false;
            _clips.Clear();
            return ok;
        }

        public void Clear(ColorF color)
        {
            if (_target == null)
                return;
            Size2L size = _target.GetPixelSize();
            Fill(0, 0, size.Width, size.Height, color);
        }

        public void FillRectangle(RectF rect, SolidColorBrush brush)
        {
            int left, top, right, bottom;
            if (Place(rect, out left, out top, out right, out bottom))
                Fill(left, top, right, bottom, brush.Color);
        }

        /// <summary>Copies the bitmap, scaled to the destination by nearest pixels.</summary>
        public void DrawBitmap(Bitmap1 bitmap, RectF destination, float opacity, BitmapInterpolationMode mode)
        {
            int left, top, right, bottom;
            if (!Place(destination, out left, out top, out right, out bottom) || bitmap.BytesPerPixel != _target.BytesPerPixel)
                return;
            RectF full = Bounds(destination);
            Size2L size = bitmap.GetPixelSize();
            int bpp = _target.BytesPerPixel;
            for (int y = top; y < bottom; y++)
            {
                int sy = Math.Min(size.Height - 1, (int)((y - full.Y) * size.Height / full.Height));
                for (int x = left; x < right; x++)
                {
                    int sx = Math.Min(size.Width - 1, (int)((x - full.X) * size.Width / full.Width));
                    Buffer.BlockCopy(bitmap.Pixels, sy * bitmap.Pitch + sx * bpp, _target.Pixels, y * _target.Pitch + x * bpp, bpp);
                }
            }
        }

        /// <summary>The bounding box of the rectangle under the transform.</summary>
        RectF Bounds(RectF r)
        {
            Matrix3x2 m = Transform;
            float x1 = r.Left * m.M11 + r.Top * m.M21 + m.M31, y1 = r.Left * m.M12 + r.Top * m.M22 + m.M32;
            float x2 = r.Right * m.M11 + r.Bottom * m.M21 + m.M31, y2 = r.Right * m.M12 + r.Bottom * m.M22 + m.M32;
            return new RectF(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1));
        }

        /// <summary>The target pixels the rectangle covers, within the target and the clips.</summary>
        bool Place(RectF rect, out int left, out int top, out int right, out int bottom)
        {
            left = top = right = bottom = 0;
            if (_target == null)
                return false;
            RectF r = Bounds(rect);
            foreach (RectF clip in _clips)
            {
                RectF c = clip;
                r.IntersectFast(ref c);
            }
            Size2L size = _target.GetPixelSize();
            left = Math.Max(0, (int)r.Left);
            top = Math.Max(0, (int)r.Top);
            right = Math.Min(size.Width, (int)Math.Ceiling(r.Right));
            bottom = Math.Min(size.Height, (int)Math.Ceiling(r.Bottom));
            return right > left && bottom > top;
        }

        /// <summary>
        /// Writes a colour over the target pixels from (left, top) to (right, bottom), as premultiplied BGRA, or as
        /// alpha alone for 8-bit targets. The colour's bytes are worked out once for all the pixels.
        /// </summary>
        void Fill(int left, int top, int right, int bottom, ColorF c)
        {
            int bpp = _target.BytesPerPixel;
            byte a = (byte)(c.A * 255);
            byte[] pixel = bpp == 1 ? new[] { a }
                : new[] { (byte)(c.B * c.A * 255), (byte)(c.G * c.A * 255), (byte)(c.R * c.A * 255), a };
            byte[] pixels = _target.Pixels;
            for (int y = top; y < bottom; y++)
            {
                int i = y * _target.Pitch + left * bpp;
                for (int x = left; x < right; x++)
                    for (int k = 0; k < bpp; k++)
                        pixels[i++] = pixel[k];
            }
        }

        /// <summary>Cuts later drawing to the clip, placed by the current transform.</summary>
        public void PushAxisAlignedClip(RectF clip, AntialiasMode mode)
        {
            _clips.Push(Bounds(clip));
        }

        public void PopAxisAlignedClip()
        {
            _clips.Pop();
        }

        public void DrawTextLayout(Point2F origin, DirectWrite.TextLayout layout, SolidColorBrush brush, DrawTextOptions options)
        {
        }

        /// <summary>A device bitmap holding a copy of the imaging bitmap's pixels.</summary>
        public Bitmap1 CreateBitmap1FromWicBitmap(WIC.BitmapSource source, BitmapProperties1 properties)
        {
            GCHandle h = GCHandle.Alloc(source._pixels, GCHandleType.Pinned);
            try
            {
                return Bitmap1.Create(this, new Size2L(source._width, source._height), h.AddrOfPinnedObject(), source._stride, properties);
            }
            finally
            {
                h.Free();
            }
        }
    }
}

namespace C1.Util.DX.DirectWrite
{
    public enum FontWeight { Normal = 400, Bold = 700 }

    public enum FontStyle { Normal = 0, Oblique = 1, Italic = 2 }

    public enum FontStretch { Normal = 5 }

    public enum TextAlignment { Leading = 0, Trailing = 1, Center = 2, Justified = 3 }

    public enum ParagraphAlignment { Near = 0, Far = 1, Center = 2 }

    public enum ReadingDirection { LeftToRight = 0, RightToLeft = 1 }

    /// <summary>A set of fonts; null stands for the system fonts.</summary>
    public class FontCollection : ComObject
    {
    }

    /// <summary>Creates text objects.</summary>
    public class Factory1 : ComObject
    {
        public TextFormat CreateTextFormat(string family, FontCollection fonts, FontWeight weight, FontStyle style,
            FontStretch stretch, float size, string locale)
        {
            return new TextFormat(family, weight, style, size, locale);
        }
    }

    /// <summary>Font and size of a text.</summary>
    public class TextFormat : ComObject
    {
        internal TextFormat(string family, FontWeight weight, FontStyle style, float size, string locale)
        {
            FamilyName = family;
            Weight = weight;
            Style = style;
            Size = size;
            Locale = locale;
        }

        public string FamilyName { get; }
        public FontWeight Weight { get; }
        public FontStyle Style { get; }
        public float Size { get; }
        public string Locale { get; }
    }

    /// <summary>A text laid out in a box.</summary>
    public class TextLayout : ComObject
    {
        public string Text { get; protected set; }
        public TextFormat Format { get; protected set; }
        public float MaxWidth { get; protected set; }
        public float MaxHeight { get; protected set; }
        public TextAlignment TextAlignment { get; private set; }
        public ParagraphAlignment ParagraphAlignment { get; private set; }
        public ReadingDirection ReadingDirection { get; private set; }

        public void SetTextAlignment(TextAlignment value) { TextAlignment = value; }

        public void SetParagraphAlignment(ParagraphAlignment value) { ParagraphAlignment = value; }

        public void SetReadingDirection(ReadingDirection value) { ReadingDirection = value; }
    }

    public class TextLayout1 : TextLayout
    {
        public static TextLayout1 Create(Factory1 factory, string text, TextFormat format, float maxWidth, float maxHeight)
        {
            return new TextLayout1 { Text = text, Format = format, MaxWidth = maxWidth, MaxHeight = maxHeight };
        }
    }
}
