// Stand-in for the DirectX wrapper library's Windows Imaging Component layer (C1.Util.DX.WIC), which the bitmap part
// (041) calls. WIC is a Windows platform API that does not exist here: bitmaps are plain managed pixel buffers, and
// decoding, encoding and format conversion hand on to WPF's imaging classes (System.Windows.Media.Imaging), which do
// that work over WIC on Windows. Only the members that 041 calls are held.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Wpf = System.Windows.Media.Imaging;
using WpfFormats = System.Windows.Media.PixelFormats;

namespace C1.Util.DX.WIC
{
    #region enums
    public enum BitmapCreateCacheOption { NoCache = 0, OnDemand = 1, OnLoad = 2 }

    [Flags]
    public enum BitmapLockFlags { Read = 1, Write = 2 }

    public enum DecodeOptions { CacheOnDemand = 0, CacheOnLoad = 1 }

    public enum PaletteType
    {
        Custom = 0, FixedBW = 2, FixedHalftone8 = 3, FixedHalftone27 = 4, FixedHalftone64 = 5, FixedHalftone125 = 6,
        FixedHalftone216 = 7, FixedHalftone252 = 8, FixedHalftone256 = 9, FixedGray4 = 10, FixedGray16 = 11, FixedGray256 = 12
    }

    [Flags]
    public enum TransformOptions
    {
        Rotate0 = 0, Rotate90 = 1, Rotate180 = 2, Rotate270 = 3, FlipHorizontal = 8, FlipVertical = 16
    }

    public enum BitmapInterpolationMode { NearestNeighbor = 0, Linear = 1, Cubic = 2, Fant = 3, HighQualityCubic = 4 }

    public enum OverlapOption { NoOverlap = 0, OneLevel = 1, TwoLevels = 2 }

    public enum ChromaSubsampling { Chroma400 = 0, Chroma420 = 1, Chroma422 = 2, Chroma444 = 3 }

    public enum PngInterlaceOption { Default = 0, On = 1, Off = 2 }

    public enum PngFilterOption { Unspecified = 0, None = 1, Sub = 2, Up = 3, Average = 4, Paeth = 5, Adaptive = 6 }

    public enum TIFFCompressionOption { DontCare = 0, None = 1, CCITT3 = 2, CCITT4 = 3, LZW = 4, RLE = 5, ZIP = 6, LZWHDifferencing = 7 }
    #endregion

    #region GUIDs
    /// <summary>
    /// Pixel format identifiers. The values are this stand-in's own, one per name; the bit count is read from the name.
    /// </summary>
    public static class PixelFormat
    {
        public static readonly Guid FormatBlackWhite, Format1bppIndexed, Format2bppGray, Format2bppIndexed, Format4bppGray,
            Format4bppIndexed, Format8bppAlpha, Format8bppCb, Format8bppCr, Format8bppGray, Format8bppIndexed, Format8bppY,
            Format16bppBGR555, Format16bppBGR565, Format16bppBGRA5551, Format16bppCbCr, Format16bppGray, Format16bppGrayFixedPoint,
            Format16bppGrayHalf, Format24bpp3Channels, Format24bppBGR, Format24bppRGB, Format32bpp3ChannelsAlpha, Format32bpp4Channels,
            Format32bppBGR, Format32bppBGR101010, Format32bppBGRA, Format32bppCMYK, Format32bppGrayFixedPoint, Format32bppGrayFloat,
            Format32bppPBGRA, Format32bppPRGBA, Format32bppRGB, Format32bppRGBA, Format32bppRGBA1010102, Format32bppRGBA1010102XR,
            Format32bppRGBE, Format40bpp4ChannelsAlpha, Format40bpp5Channels, Format40bppCMYKAlpha, Format48bpp3Channels,
            Format48bpp5ChannelsAlpha, Format48bpp6Channels, Format48bppBGR, Format48bppBGRFixedPoint, Format48bppRGB,
            Format48bppRGBFixedPoint, Format48bppRGBHalf, Format56bpp6ChannelsAlpha, Format56bpp7Channels, Format64bpp3ChannelsAlpha,
            Format64bpp4Channels, Format64bpp7ChannelsAlpha, Format64bpp8Channels, Format64bppBGRA, Format64bppBGRAFixedPoint,
            Format64bppCMYK, Format64bppPBGRA, Format64bppPRGBA, Format64bppPRGBAHalf, Format64bppRGB, Format64bppRGBA,
            Format64bppRGBAFixedPoint, Format64bppRGBAHalf, Format64bppRGBFixedPoint, Format64bppRGBHalf, Format72bpp8ChannelsAlpha,
            Format80bpp4ChannelsAlpha, Format80bpp5Channels, Format80bppCMYKAlpha, Format96bpp5ChannelsAlpha, Format96bpp6Channels,
            Format96bppRGBFixedPoint, Format96bppRGBFloat, Format112bpp6ChannelsAlpha, Format112bpp7Channels, Format128bpp7ChannelsAlpha,
            Format128bpp8Channels, Format128bppPRGBAFloat, Format128bppRGBAFixedPoint, Format128bppRGBAFloat, Format128bppRGBFixedPoint,
            Format128bppRGBFloat, Format144bpp8ChannelsAlpha;

        static readonly Dictionary<Guid, int> _bits = new Dictionary<Guid, int>();
        static readonly Dictionary<Guid, System.Windows.Media.PixelFormat> _toWpf = new Dictionary<Guid, System.Windows.Media.PixelFormat>();
        static readonly Dictionary<System.Windows.Media.PixelFormat, Guid> _fromWpf = new Dictionary<System.Windows.Media.PixelFormat, Guid>();

        static PixelFormat()
        {
            byte n = 0;
            foreach (FieldInfo f in typeof(PixelFormat).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.FieldType != typeof(Guid))
                    continue;
                Guid g = new Guid(0x6fddc324, 0x4e03, 0x4bfe, 0xb1, 0x85, 0x3d, 0x77, 0x76, 0x8d, 0xc9, n++);
                f.SetValue(null, g);
                string name = f.Name.Substring("Format".Length);
                int bpp = name == "BlackWhite" ? 1 : 0;
                int i = name.IndexOf("bpp", StringComparison.Ordinal);
                if (i > 0)
                    bpp = int.Parse(name.Substring(0, i));
                _bits[g] = bpp;
            }
            Map(Format32bppBGR101010, WpfFormats.Bgr101010); Map(Format24bppBGR, WpfFormats.Bgr24); Map(Format32bppBGR, WpfFormats.Bgr32);
            Map(Format16bppBGR555, WpfFormats.Bgr555); Map(Format16bppBGR565, WpfFormats.Bgr565); Map(Format32bppBGRA, WpfFormats.Bgra32);
            Map(FormatBlackWhite, WpfFormats.BlackWhite); Map(Format32bppCMYK, WpfFormats.Cmyk32); Map(Format16bppGray, WpfFormats.Gray16);
            Map(Format2bppGray, WpfFormats.Gray2); Map(Format32bppGrayFloat, WpfFormats.Gray32Float); Map(Format4bppGray, WpfFormats.Gray4);
            Map(Format8bppGray, WpfFormats.Gray8); Map(Format1bppIndexed, WpfFormats.Indexed1); Map(Format2bppIndexed, WpfFormats.Indexed2);
            Map(Format4bppIndexed, WpfFormats.Indexed4); Map(Format8bppIndexed, WpfFormats.Indexed8); Map(Format32bppPBGRA, WpfFormats.Pbgra32);
            Map(Format128bppPRGBAFloat, WpfFormats.Prgba128Float); Map(Format64bppPRGBA, WpfFormats.Prgba64);
            Map(Format128bppRGBFloat, WpfFormats.Rgb128Float); Map(Format24bppRGB, WpfFormats.Rgb24); Map(Format48bppRGB, WpfFormats.Rgb48);
            Map(Format128bppRGBAFloat, WpfFormats.Rgba128Float); Map(Format64bppRGBA, WpfFormats.Rgba64);
        }

        static void Map(Guid g, System.Windows.Media.PixelFormat wpf)
        {
            _toWpf[g] = wpf;
            _fromWpf[wpf] = g;
        }

        internal static int BitsPerPixel(Guid format)
        {
            int bits;
            if (!_bits.TryGetValue(format, out bits) || bits == 0)
                throw new NotSupportedException("Unsupported pixel format.");
            return bits;
        }

        internal static bool TryToWpf(Guid format, out System.Windows.Media.PixelFormat wpf)
        {
            return _toWpf.TryGetValue(format, out wpf);
        }

        /// <summary>Formats with no counterpart here give Guid.Empty.</summary>
        internal static Guid FromWpf(System.Windows.Media.PixelFormat wpf)
        {
            Guid g;
            return _fromWpf.TryGetValue(wpf, out g) ? g : Guid.Empty;
        }
    }

    /// <summary>Container format identifiers, this stand-in's own values.</summary>
    public static class ContainerFormatGuids
    {
        public static readonly Guid Bmp = new Guid("0af1d87e-fcfe-4188-bdeb-a7906471cbe3");
        public static readonly Guid Png = new Guid("1b7cfaf4-713f-473c-bbcd-6137425faeaf");
        public static readonly Guid Ico = new Guid("a3a860c4-338f-4c17-919a-fba4b5628f21");
        public static readonly Guid Jpeg = new Guid("19e4a5aa-5662-4fc5-a0c0-1758028e1057");
        public static readonly Guid Tiff = new Guid("163bcc30-e2e9-4f0b-961d-a3e9fdb788a3");
        public static readonly Guid Gif = new Guid("1f8a5601-7d4d-4cbd-9c82-1bc8d4eeb9a5");
        public static readonly Guid Wmp = new Guid("57a37caa-367a-4540-916b-f183c5093a4b");
    }
    #endregion

    #region bitmaps
    /// <summary>
    /// A source of pixels. Here every source holds its pixels in a managed buffer, rows padded to 4 bytes.
    /// </summary>
    public class BitmapSource : ComObject
    {
        internal int _width, _height, _stride;
        internal Guid _format;
        internal double _dpiX = 96, _dpiY = 96;
        internal byte[] _pixels;
        internal Palette _palette;

        internal void Allocate(int width, int height, Guid format)
        {
            _width = width;
            _height = height;
            _format = format;
            _stride = ((width * PixelFormat.BitsPerPixel(format) + 31) / 32) * 4;
            _pixels = new byte[_stride * height];
        }

        /// <summary>Takes size, resolution, format and pixels from a WPF source, converted to Bgra32 if its format has no counterpart.</summary>
        internal void LoadFrom(Wpf.BitmapSource wpf)
        {
            Guid format = PixelFormat.FromWpf(wpf.Format);
            if (format == Guid.Empty)
            {
                wpf = new Wpf.FormatConvertedBitmap(wpf, WpfFormats.Bgra32, null, 0);
                format = PixelFormat.Format32bppBGRA;
            }
            Allocate(wpf.PixelWidth, wpf.PixelHeight, format);
            _dpiX = wpf.DpiX;
            _dpiY = wpf.DpiY;
            wpf.CopyPixels(_pixels, _stride, 0);
            if (wpf.Palette != null)
            {
                _palette = new Palette();
                _palette.SetColors(wpf.Palette.Colors);
            }
        }

        /// <summary>Builds the WPF source holding these pixels, or the rectangle of them that rect points to.</summary>
        internal unsafe Wpf.BitmapSource ToWpf(IntPtr rect)
        {
            System.Windows.Media.PixelFormat wpfFormat;
            if (!PixelFormat.TryToWpf(_format, out wpfFormat))
                throw new NotSupportedException("The pixel format has no encoder support.");
            Wpf.BitmapPalette palette = _palette != null && _palette.Colors.Count > 0 ? new Wpf.BitmapPalette(_palette.Colors) : null;
            Wpf.BitmapSource source = Wpf.BitmapSource.Create(_width, _height, _dpiX, _dpiY, wpfFormat, palette, _pixels, _stride);
            if (rect != IntPtr.Zero)
            {
                int* r = (int*)rect;
                source = new Wpf.CroppedBitmap(source, new System.Windows.Int32Rect(r[0], r[1], r[2], r[3]));
            }
            return source;
        }

        public void GetSize(ref int width, ref int height)
        {
            width = _width;
            height = _height;
        }

        public void GetResolution(ref double dpiX, ref double dpiY)
        {
            dpiX = _dpiX;
            dpiY = _dpiY;
        }

        public Guid GetPixelFormat()
        {
            return _format;
        }

        /// <summary>Byte offset of the pixel (x, y); x must fall on a byte boundary.</summary>
        internal int Offset(int x, int y)
        {
            return y * _stride + x * PixelFormat.BitsPerPixel(_format) / 8;
        }

        /// <summary>Copies the rows of a rectangle (x, y, w, h) into a new bitmap.</summary>
        internal Bitmap CopyRect(int x, int y, int w, int h)
        {
            Bitmap b = new Bitmap();
            b.Allocate(w, h, _format);
            b._dpiX = _dpiX;
            b._dpiY = _dpiY;
            b._palette = _palette;
            int line = (w * PixelFormat.BitsPerPixel(_format) + 7) / 8;
            for (int row = 0; row < h; row++)
                Buffer.BlockCopy(_pixels, Offset(x, y + row), b._pixels, row * b._stride, line);
            return b;
        }
    }

    /// <summary>A bitmap held in memory.</summary>
    public class Bitmap : BitmapSource
    {
        public void SetResolution(double dpiX, double dpiY)
        {
            _dpiX = dpiX;
            _dpiY = dpiY;
        }

        /// <summary>Locks the rectangle that rect points to (x, y, width, height as ints), or the whole bitmap for zero.</summary>
        public unsafe BitmapLock Lock(IntPtr rect, BitmapLockFlags flags)
        {
            // The flags and the width at rect are not read here, so any number of read and write
            // locks can be held on one bitmap at the same time; WIC refuses a second lock on a
            // bitmap while a write lock on it is held.
            int x = 0, y = 0, h = _height;
            if (rect != IntPtr.Zero)
            {
                int* r = (int*)rect;
                x = r[0];
                y = r[1];
                h = r[3];
            }
            return new BitmapLock(this, Offset(x, y), h);
        }

        public void SetPalette(Palette palette)
        {
            _palette = new Palette();
            _palette.SetColors(palette.Colors);
            _palette._type = palette._type;
            _palette._hasAlpha = palette._hasAlpha;
        }

        /// <summary>Copies the palette into target; false when the bitmap has none.</summary>
        public bool CopyPalette(Palette target, bool noThrow)
        {
            if (_palette == null)
                return false;
            target.SetColors(_palette.Colors);
            target._type = _palette._type;
            target._hasAlpha = _palette._hasAlpha;
            return true;
        }
    }

    /// <summary>Pins the bitmap's buffer while it is read or written.</summary>
    public class BitmapLock : ComObject
    {
        GCHandle _handle;
        readonly Bitmap _bitmap;
        readonly int _offset;
        readonly int _rows;

        internal BitmapLock(Bitmap bitmap, int offset, int rows)
        {
            _bitmap = bitmap;
            _offset = offset;
            _rows = rows;
            _handle = GCHandle.Alloc(bitmap._pixels, GCHandleType.Pinned);
        }

        public int GetStride()
        {
            return _bitmap._stride;
        }

        public IntPtr GetDataPointer()
        {
            return _handle.AddrOfPinnedObject() + _offset;
        }

        public IntPtr GetDataPointer(out int size)
        {
            size = Math.Min(_bitmap._pixels.Length - _offset, _rows * _bitmap._stride);
            return GetDataPointer();
        }

        public override void Dispose()
        {
            if (_handle.IsAllocated)
                _handle.Free();
            base.Dispose();
        }
    }

    /// <summary>A colour table.</summary>
    public class Palette : ComObject
    {
        internal PaletteType _type = PaletteType.Custom;
        internal bool _hasAlpha;
        internal List<System.Windows.Media.Color> Colors = new List<System.Windows.Media.Color>();

        internal void SetColors(IList<System.Windows.Media.Color> colors)
        {
            Colors = new List<System.Windows.Media.Color>(colors);
            _hasAlpha = Colors.Exists(c => c.A != 255);
        }

        public PaletteType GetTypeInfo() { return _type; }

        public bool HasAlpha() { return _hasAlpha; }

        public int GetColorCount() { return Colors.Count; }

        /// <summary>Writes up to count colours as 32-bit ARGB values; returns how many were written.</summary>
        public unsafe int GetColors(int count, IntPtr colors)
        {
            int n = Math.Min(count, Colors.Count);
            uint* p = (uint*)colors;
            for (int i = 0; i < n; i++)
            {
                System.Windows.Media.Color c = Colors[i];
                p[i] = ((uint)c.A << 24) | ((uint)c.R << 16) | ((uint)c.G << 8) | c.B;
            }
            return n;
        }

        /// <summary>Custom colours given as count 32-bit ARGB values.</summary>
        public unsafe void Initialize(IntPtr colors, int count)
        {
            uint* p = (uint*)colors;
            List<System.Windows.Media.Color> list = new List<System.Windows.Media.Color>(count);
            for (int i = 0; i < count; i++)
                list.Add(System.Windows.Media.Color.FromArgb((byte)(p[i] >> 24), (byte)(p[i] >> 16), (byte)(p[i] >> 8), (byte)p[i]));
            SetColors(list);
            _type = PaletteType.Custom;
        }

        /// <summary>A predefined palette, taken from WPF's matching BitmapPalettes entry.</summary>
        public void Initialize(PaletteType type, bool addTransparentColor)
        {
            Wpf.BitmapPalette wpf;
            switch (type)
            {
                case PaletteType.FixedBW: wpf = addTransparentColor ? Wpf.BitmapPalettes.BlackAndWhiteTransparent : Wpf.BitmapPalettes.BlackAndWhite; break;
                case PaletteType.FixedHalftone8: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone8Transparent : Wpf.BitmapPalettes.Halftone8; break;
                case PaletteType.FixedHalftone27: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone27Transparent : Wpf.BitmapPalettes.Halftone27; break;
                case PaletteType.FixedHalftone64: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone64Transparent : Wpf.BitmapPalettes.Halftone64; break;
                case PaletteType.FixedHalftone125: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone125Transparent : Wpf.BitmapPalettes.Halftone125; break;
                case PaletteType.FixedHalftone216: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone216Transparent : Wpf.BitmapPalettes.Halftone216; break;
                case PaletteType.FixedHalftone252: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone252Transparent : Wpf.BitmapPalettes.Halftone252; break;
                case PaletteType.FixedHalftone256: wpf = addTransparentColor ? Wpf.BitmapPalettes.Halftone256Transparent : Wpf.BitmapPalettes.Halftone256; break;
                case PaletteType.FixedGray4: wpf = addTransparentColor ? Wpf.BitmapPalettes.Gray4Transparent : Wpf.BitmapPalettes.Gray4; break;
                case PaletteType.FixedGray16: wpf = addTransparentColor ? Wpf.BitmapPalettes.Gray16Transparent : Wpf.BitmapPalettes.Gray16; break;
                case PaletteType.FixedGray256: wpf = addTransparentColor ? Wpf.BitmapPalettes.Gray256Transparent : Wpf.BitmapPalettes.Gray256; break;
                default: throw new ArgumentException("A custom palette needs its colors.", nameof(type));
            }
            SetColors(wpf.Colors);
            _type = type;
        }

        /// <summary>Up to count colours chosen from the bitmap's pixels by WPF's palette builder.</summary>
        public void Initialize(Bitmap bitmap, int count, bool addTransparentColor)
        {
            Wpf.BitmapPalette wpf = new Wpf.BitmapPalette(bitmap.ToWpf(IntPtr.Zero), addTransparentColor ? count - 1 : count);
            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>(wpf.Colors);
            if (addTransparentColor)
                colors.Add(System.Windows.Media.Colors.Transparent);
            SetColors(colors);
            _type = PaletteType.Custom;
        }
    }
    #endregion

    #region factory and transforms
    /// <summary>Creates the imaging objects.</summary>
    public class ImagingFactory : ComObject
    {
        public static ImagingFactory Create()
        {
            return new ImagingFactory();
        }

        public Bitmap CreateBitmap(int width, int height, Guid pixelFormat, BitmapCreateCacheOption option)
        {
            Bitmap b = new Bitmap();
            b.Allocate(width, height, pixelFormat);
            return b;
        }

        public Bitmap CreateBitmapFromSource(BitmapSource source, BitmapCreateCacheOption option)
        {
            return source.CopyRect(0, 0, source._width, source._height);
        }

        public Bitmap CreateBitmapFromSourceRect(BitmapSource source, int x, int y, int width, int height)
        {
            return source.CopyRect(x, y, width, height);
        }

        /// <summary>The decoder for a container format; the vendor is not used.</summary>
        public BitmapDecoder CreateDecoder(Guid containerFormat, Guid? vendor)
        {
            return new BitmapDecoder(containerFormat);
        }

        public Palette CreatePalette()
        {
            return new Palette();
        }

        public FormatConverter CreateFormatConverter()
        {
            return new FormatConverter();
        }

        public BitmapScaler CreateBitmapScaler()
        {
            return new BitmapScaler();
        }

        public BitmapClipper CreateBitmapClipper()
        {
            return new BitmapClipper();
        }

        public BitmapFlipRotator CreateBitmapFlipRotator()
        {
            return new BitmapFlipRotator();
        }
    }

    /// <summary>Tells which pixel formats convert into which, as WPF's FormatConvertedBitmap does.</summary>
    public class FormatConverter : ComObject
    {
        /// <summary>Both formats need a WPF counterpart.</summary>
        public bool CanConvert(Guid source, Guid destination)
        {
            System.Windows.Media.PixelFormat a, b;
            return PixelFormat.TryToWpf(source, out a) && PixelFormat.TryToWpf(destination, out b);
        }
    }

    /// <summary>Resizes pixels through WPF's TransformedBitmap.</summary>
    public class BitmapScaler : BitmapSource
    {
        public void Initialize(BitmapSource source, int width, int height, BitmapInterpolationMode mode)
        {
            // The interpolation mode is not read here, so WPF's TransformedBitmap picks the
            // resampling itself; WIC scales with the mode that is passed in.
            Wpf.BitmapSource wpf = source.ToWpf(IntPtr.Zero);
            LoadFrom(new Wpf.TransformedBitmap(wpf, new System.Windows.Media.ScaleTransform(
                (double)width / source._width, (double)height / source._height)));
        }
    }

    /// <summary>Cuts out a rectangle (x, y, width, height as ints at rect).</summary>
    public class BitmapClipper : BitmapSource
    {
        public unsafe void Initialize(BitmapSource source, IntPtr rect)
        {
            int* r = (int*)rect;
            Bitmap b = source.CopyRect(r[0], r[1], r[2], r[3]);
            // Takes over the copy's buffer instead of allocating one of its own.
            _width = b._width;
            _height = b._height;
            _format = b._format;
            _stride = b._stride;
            _dpiX = b._dpiX;
            _dpiY = b._dpiY;
            _palette = b._palette;
            _pixels = b._pixels;
        }
    }

    /// <summary>Rotates by quarter turns and flips through WPF's TransformedBitmap.</summary>
    public class BitmapFlipRotator : BitmapSource
    {
        public void Initialize(BitmapSource source, TransformOptions options)
        {
            System.Windows.Media.TransformGroup group = new System.Windows.Media.TransformGroup();
            group.Children.Add(new System.Windows.Media.RotateTransform(90 * (int)(options & TransformOptions.Rotate270)));
            group.Children.Add(new System.Windows.Media.ScaleTransform(
                (options & TransformOptions.FlipHorizontal) != 0 ? -1 : 1, (options & TransformOptions.FlipVertical) != 0 ? -1 : 1));
            LoadFrom(new Wpf.TransformedBitmap(source.ToWpf(IntPtr.Zero), group));
        }
    }
    #endregion

    #region decoding
    /// <summary>A .NET stream handed to the codecs.</summary>
    public class WicStream : ComObject
    {
        internal Stream Stream;

        public static WicStream Create(ImagingFactory factory, Stream stream)
        {
            return new WicStream { Stream = stream };
        }
    }

    /// <summary>Reads an image container through WPF's decoders.</summary>
    public class BitmapDecoder : ComObject
    {
        readonly Guid _container;
        Wpf.BitmapDecoder _decoder;

        internal BitmapDecoder(Guid container)
        {
            _container = container;
        }

        /// <summary>The decoder chosen from the stream contents.</summary>
        public static BitmapDecoder Create(ImagingFactory factory, WicStream stream, DecodeOptions options)
        {
            BitmapDecoder decoder = new BitmapDecoder(Guid.Empty);
            decoder.Initialize(stream, options);
            return decoder;
        }

        public void Initialize(WicStream stream, DecodeOptions options)
        {
            const Wpf.BitmapCreateOptions create = Wpf.BitmapCreateOptions.PreservePixelFormat;
            const Wpf.BitmapCacheOption cache = Wpf.BitmapCacheOption.OnLoad;
            Stream s = stream.Stream;
            if (_container == ContainerFormatGuids.Bmp) _decoder = new Wpf.BmpBitmapDecoder(s, create, cache);
            else if (_container == ContainerFormatGuids.Gif) _decoder = new Wpf.GifBitmapDecoder(s, create, cache);
            else if (_container == ContainerFormatGuids.Ico) _decoder = new Wpf.IconBitmapDecoder(s, create, cache);
            else if (_container == ContainerFormatGuids.Jpeg) _decoder = new Wpf.JpegBitmapDecoder(s, create, cache);
            else if (_container == ContainerFormatGuids.Wmp) _decoder = new Wpf.WmpBitmapDecoder(s, create, cache);
            else if (_container == ContainerFormatGuids.Png) _decoder = new Wpf.PngBitmapDecoder(s, create, cache);
            else if (_container == ContainerFormatGuids.Tiff) _decoder = new Wpf.TiffBitmapDecoder(s, create, cache);
            else _decoder = Wpf.BitmapDecoder.Create(s, create, cache);
        }

        public Guid GetContainerFormat()
        {
            if (_decoder is Wpf.BmpBitmapDecoder) return ContainerFormatGuids.Bmp;
            if (_decoder is Wpf.GifBitmapDecoder) return ContainerFormatGuids.Gif;
            if (_decoder is Wpf.IconBitmapDecoder) return ContainerFormatGuids.Ico;
            if (_decoder is Wpf.JpegBitmapDecoder) return ContainerFormatGuids.Jpeg;
            if (_decoder is Wpf.WmpBitmapDecoder) return ContainerFormatGuids.Wmp;
            if (_decoder is Wpf.PngBitmapDecoder) return ContainerFormatGuids.Png;
            if (_decoder is Wpf.TiffBitmapDecoder) return ContainerFormatGuids.Tiff;
            return Guid.Empty;
        }

        public BitmapFrameDecode GetFrame(int index)
        {
            Wpf.BitmapFrame frame = _decoder.Frames[index];
            Wpf.BitmapMetadata metadata = null;
            try
            {
                metadata = frame.Metadata as Wpf.BitmapMetadata;
            }
            catch (NotSupportedException)
            {
                // the container has no frame metadata
            }
            BitmapFrameDecode result = new BitmapFrameDecode(metadata);
            result.LoadFrom(frame);
            return result;
        }

        /// <summary>Null when the container has no global metadata.</summary>
        public MetadataQueryReader GetMetadataQueryReader()
        {
            try
            {
                return _decoder.Metadata != null ? new MetadataQueryReader(_decoder.Metadata) : null;
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }
    }

    public class BmpBitmapDecoder : BitmapDecoder
    {
        BmpBitmapDecoder() : base(ContainerFormatGuids.Bmp) { }
        public static BitmapDecoder Create(ImagingFactory factory) { return new BmpBitmapDecoder(); }
    }

    public class GifBitmapDecoder : BitmapDecoder
    {
        GifBitmapDecoder() : base(ContainerFormatGuids.Gif) { }
        public static BitmapDecoder Create(ImagingFactory factory) { return new GifBitmapDecoder(); }
    }

    public class JpegBitmapDecoder : BitmapDecoder
    {
        JpegBitmapDecoder() : base(ContainerFormatGuids.Jpeg) { }
        public static BitmapDecoder Create(ImagingFactory factory) { return new JpegBitmapDecoder(); }
    }

    public class WmpBitmapDecoder : BitmapDecoder
    {
        WmpBitmapDecoder() : base(ContainerFormatGuids.Wmp) { }
        public static BitmapDecoder Create(ImagingFactory factory) { return new WmpBitmapDecoder(); }
    }

    public class PngBitmapDecoder : BitmapDecoder
    {
        PngBitmapDecoder() : base(ContainerFormatGuids.Png) { }
        public static BitmapDecoder Create(ImagingFactory factory) { return new PngBitmapDecoder(); }
    }

    public class TiffBitmapDecoder : BitmapDecoder
    {
        TiffBitmapDecoder() : base(ContainerFormatGuids.Tiff) { }
        public static BitmapDecoder Create(ImagingFactory factory) { return new TiffBitmapDecoder(); }
    }

    /// <summary>One decoded frame.</summary>
    public class BitmapFrameDecode : BitmapSource
    {
        readonly Wpf.BitmapMetadata _metadata;

        internal BitmapFrameDecode(Wpf.BitmapMetadata metadata)
        {
            _metadata = metadata;
        }

        public MetadataQueryReader GetMetadataQueryReader()
        {
            return _metadata != null ? new MetadataQueryReader(_metadata) : null;
        }
    }

    /// <summary>Reads metadata entries by query path.</summary>
    public class MetadataQueryReader : ComObject
    {
        readonly Wpf.BitmapMetadata _metadata;

        internal MetadataQueryReader(Wpf.BitmapMetadata metadata)
        {
            _metadata = metadata;
        }

        public IEnumerable<string> QueryPaths
        {
            get { return _metadata; }
        }

        /// <summary>A failed result when the entry is missing or unreadable.</summary>
        public Result TryGetMetadataByName(string name, ref object value)
        {
            try
            {
                object v = _metadata.GetQuery(name);
                if (v == null)
                    return new Result(-1);
                value = v;
                return new Result(0);
            }
            catch (Exception)
            {
                return new Result(-1);
            }
        }
    }
    #endregion

    #region encoding
    /// <summary>Writes an image container through a WPF encoder.</summary>
    public class BitmapEncoder : ComObject
    {
        internal readonly Wpf.BitmapEncoder Encoder;
        readonly Stream _stream;

        internal BitmapEncoder(Wpf.BitmapEncoder encoder, Stream stream)
        {
            Encoder = encoder;
            _stream = stream;
        }

        public void Commit()
        {
            Encoder.Save(_stream);
        }
    }

    public class BmpBitmapEncoder : BitmapEncoder
    {
        BmpBitmapEncoder(Stream s) : base(new Wpf.BmpBitmapEncoder(), s) { }
        public static BmpBitmapEncoder Create(ImagingFactory factory, Stream stream) { return new BmpBitmapEncoder(stream); }
    }

    public class GifBitmapEncoder : BitmapEncoder
    {
        GifBitmapEncoder(Stream s) : base(new Wpf.GifBitmapEncoder(), s) { }
        public static GifBitmapEncoder Create(ImagingFactory factory, Stream stream) { return new GifBitmapEncoder(stream); }
    }

    public class JpegBitmapEncoder : BitmapEncoder
    {
        JpegBitmapEncoder(Stream s) : base(new Wpf.JpegBitmapEncoder(), s) { }
        public static JpegBitmapEncoder Create(ImagingFactory factory, Stream stream) { return new JpegBitmapEncoder(stream); }
    }

    public class WmpBitmapEncoder : BitmapEncoder
    {
        WmpBitmapEncoder(Stream s) : base(new Wpf.WmpBitmapEncoder(), s) { }
        public static WmpBitmapEncoder Create(ImagingFactory factory, Stream stream) { return new WmpBitmapEncoder(stream); }
    }

    public class PngBitmapEncoder : BitmapEncoder
    {
        PngBitmapEncoder(Stream s) : base(new Wpf.PngBitmapEncoder(), s) { }
        public static PngBitmapEncoder Create(ImagingFactory factory, Stream stream) { return new PngBitmapEncoder(stream); }
    }

    public class TiffBitmapEncoder : BitmapEncoder
    {
        TiffBitmapEncoder(Stream s) : base(new Wpf.TiffBitmapEncoder(), s) { }
        public static TiffBitmapEncoder Create(ImagingFactory factory, Stream stream) { return new TiffBitmapEncoder(stream); }
    }

    /// <summary>Encoder options of a frame; unset ones keep the encoder defaults.</summary>
    public class EncoderOptions
    {
        public bool EnableV5Header32bppBGRA { get; set; }
        public double? ImageQuality { get; set; }
        public TransformOptions? BitmapTransform { get; set; }
        public bool SuppressApp0 { get; set; }
        public bool? AlphaDataDiscard { get; set; }
        public double? AlphaQuality { get; set; }
        public bool? CompressedDomainTranscode { get; set; }
        public bool? FrequencyOrder { get; set; }
        public int? HorizontalTileSlices { get; set; }
        public bool? IgnoreOverlap { get; set; }
        public bool? ImageDataDiscard { get; set; }
        public bool? InterleavedAlpha { get; set; }
        public bool? Lossless { get; set; }
        public OverlapOption? Overlap { get; set; }
        public bool ProgressiveMode { get; set; }
        public double? Quality { get; set; }
        public bool StreamOnly { get; set; }
        public ChromaSubsampling? Subsampling { get; set; }
        public bool? UseCodecOptions { get; set; }
        public int? VerticalTileSlices { get; set; }
        public PngInterlaceOption? InterlaceOption { get; set; }
        public PngFilterOption FilterOption { get; set; }
        public double CompressionQuality { get; set; }
        public TIFFCompressionOption? TiffCompressionMethod { get; set; }
    }

    /// <summary>One frame to encode. Its options are applied to the WPF encoder when the frame is committed.</summary>
    public class BitmapFrameEncode : ComObject
    {
        readonly BitmapEncoder _encoder;
        Wpf.BitmapSource _source;
        bool _initialized;

        BitmapFrameEncode(BitmapEncoder encoder)
        {
            _encoder = encoder;
            Options = new EncoderOptions();
        }

        public static BitmapFrameEncode Create(BitmapEncoder encoder)
        {
            return new BitmapFrameEncode(encoder);
        }

        public EncoderOptions Options { get; }

        /// <summary>Fixes the options; pixels can be written from now on.</summary>
        public void Initialize()
        {
            // Only the flag is set. Options changed after this call still reach the encoder,
            // because Commit reads them. WIC takes a frame's encoder options when the frame is
            // initialized.
            _initialized = true;
        }

        /// <summary>Takes the pixels of source, or of the rectangle that rect points to.</summary>
        public void WriteSource(BitmapSource source, IntPtr rect)
        {
            if (!_initialized)
                throw new InvalidOperationException("The frame is not initialized.");
            _source = source.ToWpf(rect);
        }

        public void Commit()
        {
            if (_source == null)
                throw new InvalidOperationException("No pixels were written to the frame.");
            // Only the JPEG, WMP, PNG and TIFF settings below are read. EnableV5Header32bppBGRA,
            // SuppressApp0, ProgressiveMode, StreamOnly, FilterOption and CompressionQuality have
            // no effect in this stub, unlike WIC, where the matching encoders honour them.
            EncoderOptions o = Options;
            Wpf.BitmapEncoder e = _encoder.Encoder;
            Wpf.JpegBitmapEncoder jpeg = e as Wpf.JpegBitmapEncoder;
            if (jpeg != null)
            {
                if (o.ImageQuality.HasValue)
                    jpeg.QualityLevel = Math.Max(1, (int)Math.Round(o.ImageQuality.Value * 100));
                if (o.BitmapTransform.HasValue)
                {
                    jpeg.Rotation = (Wpf.Rotation)(o.BitmapTransform.Value & TransformOptions.Rotate270);
                    jpeg.FlipHorizontal = (o.BitmapTransform.Value & TransformOptions.FlipHorizontal) != 0;
                    jpeg.FlipVertical = (o.BitmapTransform.Value & TransformOptions.FlipVertical) != 0;
                }
            }
            Wpf.WmpBitmapEncoder wmp = e as Wpf.WmpBitmapEncoder;
            if (wmp != null)
            {
                if (o.ImageQuality.HasValue) wmp.ImageQualityLevel = (float)o.ImageQuality.Value;
                if (o.Lossless.HasValue) wmp.Lossless = o.Lossless.Value;
                if (o.InterleavedAlpha.HasValue) wmp.InterleavedAlpha = o.InterleavedAlpha.Value;
                if (o.CompressedDomainTranscode.HasValue) wmp.CompressedDomainTranscode = o.CompressedDomainTranscode.Value;
                if (o.FrequencyOrder.HasValue) wmp.FrequencyOrder = o.FrequencyOrder.Value;
                if (o.IgnoreOverlap.HasValue) wmp.IgnoreOverlap = o.IgnoreOverlap.Value;
                if (o.HorizontalTileSlices.HasValue) wmp.HorizontalTileSlices = (short)o.HorizontalTileSlices.Value;
                if (o.VerticalTileSlices.HasValue) wmp.VerticalTileSlices = (short)o.VerticalTileSlices.Value;
                if (o.Overlap.HasValue) wmp.OverlapLevel = (byte)o.Overlap.Value;
                if (o.Subsampling.HasValue) wmp.SubsamplingLevel = (byte)o.Subsampling.Value;
                if (o.UseCodecOptions.HasValue) wmp.UseCodecOptions = o.UseCodecOptions.Value;
                if (o.Quality.HasValue) wmp.QualityLevel = (byte)Math.Max(1, (int)Math.Round(o.Quality.Value * 255));
                if (o.AlphaQuality.HasValue) wmp.AlphaQualityLevel = (byte)Math.Max(1, (int)Math.Round(o.AlphaQuality.Value * 255));
                if (o.AlphaDataDiscard.HasValue) wmp.AlphaDataDiscardLevel = (byte)(o.AlphaDataDiscard.Value ? 1 : 0);
                if (o.ImageDataDiscard.HasValue) wmp.ImageDataDiscardLevel = (byte)(o.ImageDataDiscard.Value ? 1 : 0);
                if (o.BitmapTransform.HasValue)
                {
                    wmp.Rotation = (Wpf.Rotation)(o.BitmapTransform.Value & TransformOptions.Rotate270);
                    wmp.FlipHorizontal = (o.BitmapTransform.Value & TransformOptions.FlipHorizontal) != 0;
                    wmp.FlipVertical = (o.BitmapTransform.Value & TransformOptions.FlipVertical) != 0;
                }
            }
            Wpf.PngBitmapEncoder png = e as Wpf.PngBitmapEncoder;
            if (png != null && o.InterlaceOption.HasValue)
                png.Interlace = (Wpf.PngInterlaceOption)o.InterlaceOption.Value;
            Wpf.TiffBitmapEncoder tiff = e as Wpf.TiffBitmapEncoder;
            if (tiff != null && o.TiffCompressionMethod.HasValue)
                tiff.Compression = (Wpf.TiffCompressOption)o.TiffCompressionMethod.Value;
            e.Frames.Add(Wpf.BitmapFrame.Create(_source));
        }
    }
    #endregion
}
