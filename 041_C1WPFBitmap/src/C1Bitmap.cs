using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.WIC;
using BitmapPalette = System.Windows.Media.Imaging.BitmapPalette;
using WriteableBitmap = System.Windows.Media.Imaging.WriteableBitmap;

namespace C1.WPF.Bitmap
{
    /// <summary>
    /// Represents a system for manipulating bitmaps, using the principle of Wic.
    /// </summary>
    /// <remarks>
    /// <para>
    /// There are some restrictions when exporting and importing bitmaps in this library:
    /// only whole bytes can be processed.
    /// </para>
    /// <para>
    /// When cropping or copying bitmaps to some new bitmap, no alpha transformation is performed:
    /// source pixels, including the alpha component, are copied to the target area without any changes.
    /// </para>
    /// </remarks>
    public class C1Bitmap : IDisposable
    {
        /// <summary>
        /// Reference count for an imaging factory that several C1Bitmap instances share. The count
        /// starts at 1 for the instance that created the factory. Each bitmap made by the private
        /// copy constructor adds one. The factory is disposed only when Release brings the count
        /// back to zero.
        /// </summary>
        class Ref
        {
            long _count = 1;

            internal void AddRef()
            {
                _count++;
            }

            /// <summary>
            /// Returns true only on the call that takes the count from 1 to 0, and that caller is
            /// the one that disposes the factory. Later calls drive the count negative and never
            /// return true again.
            /// </summary>
            internal bool Release()
            {
                return --_count == 0;
            }
        }

        /// <summary>
        /// Null whenever no pixel data is held: before any load or create, after DiscardImage,
        /// after LoadMetadata, and after an import that discarded the old image and then failed.
        /// Members that need pixels throw while it is null.
        /// </summary>
        C1.Util.DX.WIC.Bitmap? _bitmap;
        ImagingFactory _factory;
        /// <summary>
        /// Null when the factory came from the caller. In that case nothing in this class ever
        /// disposes the factory, and copies made by Transform share it on the same terms.
        /// </summary>
        Ref _factoryRef;
        /// <summary>
        /// These fields describe the last image that was loaded, created or imported. UpdateImage
        /// fills them from a BitmapSource, and DiscardImage resets them only while _hasMetadata is
        /// set.
        /// </summary>
        ContainerFormat _containerFormat;
        Dictionary<string, object>? _globalMetadata;
        Dictionary<string, object>? _frameMetadata;
        int _pixelWidth;
        int _pixelHeight;
        PixelFormat _pixelFormat;
        double _dpiX;
        double _dpiY;
        /// <summary>
        /// Set by CreateImage and UpdateImage, and cleared only by DiscardImage. After LoadMetadata
        /// it can be true while _bitmap is null. CanConvertTo relies on this flag, not on _bitmap.
        /// </summary>
        bool _hasMetadata;
        bool _extendedMetadata;
        bool _disposed;

        /// <summary>
        /// Indexed by the integer value of PixelFormat, so the enum must stay contiguous and start
        /// at Unknown = 0. Slot 0 keeps Guid.Empty.
        /// </summary>
        private static readonly Guid[] _pixelFormatGuids;
        /// <summary>
        /// Reverse lookup of _pixelFormatGuids. It is built from index 1, so Guid.Empty (Unknown)
        /// is never a key.
        /// </summary>
        private static readonly Dictionary<Guid, PixelFormat> _guidPixelFormats;
        /// <summary>
        /// Also indexed by PixelFormat. Unknown reads as 0 bits, and so does any member left
        /// unfilled, which makes every line width computed from it 0.
        /// </summary>
        private static readonly byte[] _bitsPerPixel;
        /// <summary>
        /// Used by FromWPFPixelFormat. It must stay the exact inverse of the switch in
        /// ToWPFPixelFormat so that a format survives a round trip through both.
        /// </summary>
        private static readonly Dictionary<System.Windows.Media.PixelFormat, PixelFormat> _wpfPixelFormats;

        #region ** object model

        /// <summary>
        /// Represents a palette for the bitmap.
        /// </summary>
        public class Palette
        {
            /// <summary>
            /// Copies the colors out of a native palette so this object outlives it; callers
            /// dispose the native palette right afterwards.
            /// </summary>
            internal unsafe Palette(Util.DX.WIC.Palette palette)
            {
                PaletteType = palette.GetTypeInfo();
                HasAlpha = palette.HasAlpha();
                int count = palette.GetColorCount();
                // An empty palette returns early, because fixed on a zero-length array yields a
                // null pointer.
                if (count == 0)
                {
                    Colors = new List<PaletteColor>();
                    return;
                }

                uint[] colors = new uint[count];
                fixed (void* p = colors)
                {
                    // GetColors reports how many entries it wrote. Only that many are kept, which
                    // may be fewer than GetColorCount returned.
                    count = palette.GetColors(count, (IntPtr)p);
                }

                List<PaletteColor> colorList = new List<PaletteColor>(count);
                for (int i = 0; i < count; i++)
                {
                    colorList.Add(new PaletteColor(colors[i]));
                }

                Colors = colorList;
            }

            /// <summary>
            /// Creates an instance of the <see cref="Palette"/> class.
            /// </summary>
            public Palette()
            {
                Colors = new List<PaletteColor>();
            }

            /// <summary>
            /// Writes this palette into a native one. Predefined types are rebuilt from PaletteType
            /// and HasAlpha and ignore Colors; only a Custom palette sends its color list.
            /// </summary>
            internal unsafe void SetNativePalette(Util.DX.WIC.Palette palette)
            {
                if (PaletteType != PaletteType.Custom)
                {
                    palette.Initialize(PaletteType, HasAlpha);
                    return;
                }
                PaletteColor[] colors = Colors.ToArray();
                // The PaletteColor array is pinned and handed over as raw memory, so each element
                // must have the same 32-bit layout the constructor reads into a uint. For example,
                // three colors pass one pointer and a length of 3.
                fixed (void* p = colors)
                {
                    palette.Initialize((IntPtr)p, colors.Length);
                }
            }

            /// <summary>
            /// Gets or sets the type of the palette.
            /// </summary>
            public PaletteType PaletteType { get; set; }
            /// <summary>
            /// Gets or sets a flag indicating whether the palette has alpha.
            /// </summary>
            public bool HasAlpha { get; set; }
            /// <summary>
            /// Gets the list of palette colors.
            /// </summary>
            public List<PaletteColor> Colors { get; }
        }
        #endregion

        #region ** ctor

        /// <summary>
        /// Builds the lookup tables once per process. Every PixelFormat member except Unknown needs
        /// an entry in both arrays. A member that is left out keeps Guid.Empty and 0 bits per
        /// pixel.
        /// </summary>
        static C1Bitmap()
        {
            // One slot per enum member, Unknown included, so a new member must be added to the
            // enum before its table entries.
            int pfCount = System.Enum.GetValues(typeof(PixelFormat)).Length;
            _pixelFormatGuids = new Guid[pfCount];
            _pixelFormatGuids[(int)PixelFormat.FormatBlackWhite] = C1.Util.DX.WIC.PixelFormat.FormatBlackWhite;
            _pixelFormatGuids[(int)PixelFormat.Format1bppIndexed] = C1.Util.DX.WIC.PixelFormat.Format1bppIndexed;
            _pixelFormatGuids[(int)PixelFormat.Format2bppGray] = C1.Util.DX.WIC.PixelFormat.Format2bppGray;
            _pixelFormatGuids[(int)PixelFormat.Format2bppIndexed] = C1.Util.DX.WIC.PixelFormat.Format2bppIndexed;
            _pixelFormatGuids[(int)PixelFormat.Format4bppGray] = C1.Util.DX.WIC.PixelFormat.Format4bppGray;
            _pixelFormatGuids[(int)PixelFormat.Format4bppIndexed] = C1.Util.DX.WIC.PixelFormat.Format4bppIndexed;
            _pixelFormatGuids[(int)PixelFormat.Format8bppAlpha] = C1.Util.DX.WIC.PixelFormat.Format8bppAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format8bppCb] = C1.Util.DX.WIC.PixelFormat.Format8bppCb;
            _pixelFormatGuids[(int)PixelFormat.Format8bppCr] = C1.Util.DX.WIC.PixelFormat.Format8bppCr;
            _pixelFormatGuids[(int)PixelFormat.Format8bppGray] = C1.Util.DX.WIC.PixelFormat.Format8bppGray;
            _pixelFormatGuids[(int)PixelFormat.Format8bppIndexed] = C1.Util.DX.WIC.PixelFormat.Format8bppIndexed;
            _pixelFormatGuids[(int)PixelFormat.Format8bppY] = C1.Util.DX.WIC.PixelFormat.Format8bppY;
            _pixelFormatGuids[(int)PixelFormat.Format16bppBGR555] = C1.Util.DX.WIC.PixelFormat.Format16bppBGR555;
            _pixelFormatGuids[(int)PixelFormat.Format16bppBGR565] = C1.Util.DX.WIC.PixelFormat.Format16bppBGR565;
            _pixelFormatGuids[(int)PixelFormat.Format16bppBGRA5551] = C1.Util.DX.WIC.PixelFormat.Format16bppBGRA5551;
            _pixelFormatGuids[(int)PixelFormat.Format16bppCbCr] = C1.Util.DX.WIC.PixelFormat.Format16bppCbCr;
            _pixelFormatGuids[(int)PixelFormat.Format16bppGray] = C1.Util.DX.WIC.PixelFormat.Format16bppGray;
            _pixelFormatGuids[(int)PixelFormat.Format16bppGrayFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format16bppGrayFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format16bppGrayHalf] = C1.Util.DX.WIC.PixelFormat.Format16bppGrayHalf;
            _pixelFormatGuids[(int)PixelFormat.Format24bpp3Channels] = C1.Util.DX.WIC.PixelFormat.Format24bpp3Channels;
            _pixelFormatGuids[(int)PixelFormat.Format24bppBGR] = C1.Util.DX.WIC.PixelFormat.Format24bppBGR;
            _pixelFormatGuids[(int)PixelFormat.Format24bppRGB] = C1.Util.DX.WIC.PixelFormat.Format24bppRGB;
            _pixelFormatGuids[(int)PixelFormat.Format32bpp3ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format32bpp3ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format32bpp4Channels] = C1.Util.DX.WIC.PixelFormat.Format32bpp4Channels;
            _pixelFormatGuids[(int)PixelFormat.Format32bppBGR] = C1.Util.DX.WIC.PixelFormat.Format32bppBGR;
            _pixelFormatGuids[(int)PixelFormat.Format32bppBGR101010] = C1.Util.DX.WIC.PixelFormat.Format32bppBGR101010;
            _pixelFormatGuids[(int)PixelFormat.Format32bppBGRA] = C1.Util.DX.WIC.PixelFormat.Format32bppBGRA;
            _pixelFormatGuids[(int)PixelFormat.Format32bppCMYK] = C1.Util.DX.WIC.PixelFormat.Format32bppCMYK;
            _pixelFormatGuids[(int)PixelFormat.Format32bppGrayFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format32bppGrayFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format32bppGrayFloat] = C1.Util.DX.WIC.PixelFormat.Format32bppGrayFloat;
            _pixelFormatGuids[(int)PixelFormat.Format32bppPBGRA] = C1.Util.DX.WIC.PixelFormat.Format32bppPBGRA;
            _pixelFormatGuids[(int)PixelFormat.Format32bppPRGBA] = C1.Util.DX.WIC.PixelFormat.Format32bppPRGBA;
            _pixelFormatGuids[(int)PixelFormat.Format32bppRGB] = C1.Util.DX.WIC.PixelFormat.Format32bppRGB;
            _pixelFormatGuids[(int)PixelFormat.Format32bppRGBA] = C1.Util.DX.WIC.PixelFormat.Format32bppRGBA;
            _pixelFormatGuids[(int)PixelFormat.Format32bppRGBA1010102] = C1.Util.DX.WIC.PixelFormat.Format32bppRGBA1010102;
            _pixelFormatGuids[(int)PixelFormat.Format32bppRGBA1010102XR] = C1.Util.DX.WIC.PixelFormat.Format32bppRGBA1010102XR;
            _pixelFormatGuids[(int)PixelFormat.Format32bppRGBE] = C1.Util.DX.WIC.PixelFormat.Format32bppRGBE;
            _pixelFormatGuids[(int)PixelFormat.Format40bpp4ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format40bpp4ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format40bpp5Channels] = C1.Util.DX.WIC.PixelFormat.Format40bpp5Channels;
            _pixelFormatGuids[(int)PixelFormat.Format40bppCMYKAlpha] = C1.Util.DX.WIC.PixelFormat.Format40bppCMYKAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format48bpp3Channels] = C1.Util.DX.WIC.PixelFormat.Format48bpp3Channels;
            _pixelFormatGuids[(int)PixelFormat.Format48bpp5ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format48bpp5ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format48bpp6Channels] = C1.Util.DX.WIC.PixelFormat.Format48bpp6Channels;
            _pixelFormatGuids[(int)PixelFormat.Format48bppBGR] = C1.Util.DX.WIC.PixelFormat.Format48bppBGR;
            _pixelFormatGuids[(int)PixelFormat.Format48bppBGRFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format48bppBGRFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format48bppRGB] = C1.Util.DX.WIC.PixelFormat.Format48bppRGB;
            _pixelFormatGuids[(int)PixelFormat.Format48bppRGBFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format48bppRGBFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format48bppRGBHalf] = C1.Util.DX.WIC.PixelFormat.Format48bppRGBHalf;
            _pixelFormatGuids[(int)PixelFormat.Format56bpp6ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format56bpp6ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format56bpp7Channels] = C1.Util.DX.WIC.PixelFormat.Format56bpp7Channels;
            _pixelFormatGuids[(int)PixelFormat.Format64bpp3ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format64bpp3ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format64bpp4Channels] = C1.Util.DX.WIC.PixelFormat.Format64bpp4Channels;
            _pixelFormatGuids[(int)PixelFormat.Format64bpp7ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format64bpp7ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format64bpp8Channels] = C1.Util.DX.WIC.PixelFormat.Format64bpp8Channels;
            _pixelFormatGuids[(int)PixelFormat.Format64bppBGRA] = C1.Util.DX.WIC.PixelFormat.Format64bppBGRA;
            _pixelFormatGuids[(int)PixelFormat.Format64bppBGRAFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format64bppBGRAFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format64bppCMYK] = C1.Util.DX.WIC.PixelFormat.Format64bppCMYK;
            _pixelFormatGuids[(int)PixelFormat.Format64bppPBGRA] = C1.Util.DX.WIC.PixelFormat.Format64bppPBGRA;
            _pixelFormatGuids[(int)PixelFormat.Format64bppPRGBA] = C1.Util.DX.WIC.PixelFormat.Format64bppPRGBA;
            _pixelFormatGuids[(int)PixelFormat.Format64bppPRGBAHalf] = C1.Util.DX.WIC.PixelFormat.Format64bppPRGBAHalf;
            _pixelFormatGuids[(int)PixelFormat.Format64bppRGB] = C1.Util.DX.WIC.PixelFormat.Format64bppRGB;
            _pixelFormatGuids[(int)PixelFormat.Format64bppRGBA] = C1.Util.DX.WIC.PixelFormat.Format64bppRGBA;
            _pixelFormatGuids[(int)PixelFormat.Format64bppRGBAFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format64bppRGBAFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format64bppRGBAHalf] = C1.Util.DX.WIC.PixelFormat.Format64bppRGBAHalf;
            _pixelFormatGuids[(int)PixelFormat.Format64bppRGBFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format64bppRGBFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format64bppRGBHalf] = C1.Util.DX.WIC.PixelFormat.Format64bppRGBHalf;
            _pixelFormatGuids[(int)PixelFormat.Format72bpp8ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format72bpp8ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format80bpp4ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format80bpp4ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format80bpp5Channels] = C1.Util.DX.WIC.PixelFormat.Format80bpp5Channels;
            _pixelFormatGuids[(int)PixelFormat.Format80bppCMYKAlpha] = C1.Util.DX.WIC.PixelFormat.Format80bppCMYKAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format96bpp5ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format96bpp5ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format96bpp6Channels] = C1.Util.DX.WIC.PixelFormat.Format96bpp6Channels;
            _pixelFormatGuids[(int)PixelFormat.Format96bppRGBFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format96bppRGBFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format96bppRGBFloat] = C1.Util.DX.WIC.PixelFormat.Format96bppRGBFloat;
            _pixelFormatGuids[(int)PixelFormat.Format112bpp6ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format112bpp6ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format112bpp7Channels] = C1.Util.DX.WIC.PixelFormat.Format112bpp7Channels;
            _pixelFormatGuids[(int)PixelFormat.Format128bpp7ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format128bpp7ChannelsAlpha;
            _pixelFormatGuids[(int)PixelFormat.Format128bpp8Channels] = C1.Util.DX.WIC.PixelFormat.Format128bpp8Channels;
            _pixelFormatGuids[(int)PixelFormat.Format128bppPRGBAFloat] = C1.Util.DX.WIC.PixelFormat.Format128bppPRGBAFloat;
            _pixelFormatGuids[(int)PixelFormat.Format128bppRGBAFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format128bppRGBAFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format128bppRGBAFloat] = C1.Util.DX.WIC.PixelFormat.Format128bppRGBAFloat;
            _pixelFormatGuids[(int)PixelFormat.Format128bppRGBFixedPoint] = C1.Util.DX.WIC.PixelFormat.Format128bppRGBFixedPoint;
            _pixelFormatGuids[(int)PixelFormat.Format128bppRGBFloat] = C1.Util.DX.WIC.PixelFormat.Format128bppRGBFloat;
            _pixelFormatGuids[(int)PixelFormat.Format144bpp8ChannelsAlpha] = C1.Util.DX.WIC.PixelFormat.Format144bpp8ChannelsAlpha;

            // These counts drive every line-width computation in this class: bytes per row =
            // (width * bits + 7) >> 3. For example, width 10 at 4 bits gives (40 + 7) >> 3 = 5
            // bytes.
            _bitsPerPixel = new byte[pfCount];
            _bitsPerPixel[(int)PixelFormat.FormatBlackWhite] = 1;
            _bitsPerPixel[(int)PixelFormat.Format1bppIndexed] = 1;
            _bitsPerPixel[(int)PixelFormat.Format2bppGray] = 2;
            _bitsPerPixel[(int)PixelFormat.Format2bppIndexed] = 2;
            _bitsPerPixel[(int)PixelFormat.Format4bppGray] = 4;
            _bitsPerPixel[(int)PixelFormat.Format4bppIndexed] = 4;
            _bitsPerPixel[(int)PixelFormat.Format8bppAlpha] = 8;
            _bitsPerPixel[(int)PixelFormat.Format8bppCb] = 8;
            _bitsPerPixel[(int)PixelFormat.Format8bppCr] = 8;
            _bitsPerPixel[(int)PixelFormat.Format8bppGray] = 8;
            _bitsPerPixel[(int)PixelFormat.Format8bppIndexed] = 8;
            _bitsPerPixel[(int)PixelFormat.Format8bppY] = 8;
            _bitsPerPixel[(int)PixelFormat.Format16bppBGR555] = 16;
            _bitsPerPixel[(int)PixelFormat.Format16bppBGR565] = 16;
            _bitsPerPixel[(int)PixelFormat.Format16bppBGRA5551] = 16;
            _bitsPerPixel[(int)PixelFormat.Format16bppCbCr] = 16;
            _bitsPerPixel[(int)PixelFormat.Format16bppGray] = 16;
            _bitsPerPixel[(int)PixelFormat.Format16bppGrayFixedPoint] = 16;
            _bitsPerPixel[(int)PixelFormat.Format16bppGrayHalf] = 16;
            _bitsPerPixel[(int)PixelFormat.Format24bpp3Channels] = 24;
            _bitsPerPixel[(int)PixelFormat.Format24bppBGR] = 24;
            _bitsPerPixel[(int)PixelFormat.Format24bppRGB] = 24;
            _bitsPerPixel[(int)PixelFormat.Format32bpp3ChannelsAlpha] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bpp4Channels] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppBGR] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppBGR101010] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppBGRA] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppCMYK] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppGrayFixedPoint] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppGrayFloat] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppPBGRA] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppPRGBA] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppRGB] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppRGBA] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppRGBA1010102] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppRGBA1010102XR] = 32;
            _bitsPerPixel[(int)PixelFormat.Format32bppRGBE] = 32;
            _bitsPerPixel[(int)PixelFormat.Format40bpp4ChannelsAlpha] = 40;
            _bitsPerPixel[(int)PixelFormat.Format40bpp5Channels] = 40;
            _bitsPerPixel[(int)PixelFormat.Format40bppCMYKAlpha] = 40;
            _bitsPerPixel[(int)PixelFormat.Format48bpp3Channels] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bpp5ChannelsAlpha] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bpp6Channels] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bppBGR] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bppBGRFixedPoint] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bppRGB] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bppRGBFixedPoint] = 48;
            _bitsPerPixel[(int)PixelFormat.Format48bppRGBHalf] = 48;
            _bitsPerPixel[(int)PixelFormat.Format56bpp6ChannelsAlpha] = 56;
            _bitsPerPixel[(int)PixelFormat.Format56bpp7Channels] = 56;
            _bitsPerPixel[(int)PixelFormat.Format64bpp3ChannelsAlpha] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bpp4Channels] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bpp7ChannelsAlpha] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bpp8Channels] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppBGRA] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppBGRAFixedPoint] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppCMYK] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppPBGRA] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppPRGBA] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppPRGBAHalf] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppRGB] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppRGBA] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppRGBAFixedPoint] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppRGBAHalf] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppRGBFixedPoint] = 64;
            _bitsPerPixel[(int)PixelFormat.Format64bppRGBHalf] = 64;
            _bitsPerPixel[(int)PixelFormat.Format72bpp8ChannelsAlpha] = 72;
            _bitsPerPixel[(int)PixelFormat.Format80bpp4ChannelsAlpha] = 80;
            _bitsPerPixel[(int)PixelFormat.Format80bpp5Channels] = 80;
            _bitsPerPixel[(int)PixelFormat.Format80bppCMYKAlpha] = 80;
            _bitsPerPixel[(int)PixelFormat.Format96bpp5ChannelsAlpha] = 96;
            _bitsPerPixel[(int)PixelFormat.Format96bpp6Channels] = 96;
            _bitsPerPixel[(int)PixelFormat.Format96bppRGBFixedPoint] = 96;
            _bitsPerPixel[(int)PixelFormat.Format96bppRGBFloat] = 96;
            _bitsPerPixel[(int)PixelFormat.Format112bpp6ChannelsAlpha] = 112;
            _bitsPerPixel[(int)PixelFormat.Format112bpp7Channels] = 112;
            _bitsPerPixel[(int)PixelFormat.Format128bpp7ChannelsAlpha] = 128;
            _bitsPerPixel[(int)PixelFormat.Format128bpp8Channels] = 128;
            _bitsPerPixel[(int)PixelFormat.Format128bppPRGBAFloat] = 128;
            _bitsPerPixel[(int)PixelFormat.Format128bppRGBAFixedPoint] = 128;
            _bitsPerPixel[(int)PixelFormat.Format128bppRGBAFloat] = 128;
            _bitsPerPixel[(int)PixelFormat.Format128bppRGBFixedPoint] = 128;
            _bitsPerPixel[(int)PixelFormat.Format128bppRGBFloat] = 128;
            _bitsPerPixel[(int)PixelFormat.Format144bpp8ChannelsAlpha] = 144;

            // Dictionary.Add throws on a duplicate key, so every WIC GUID in the table must be
            // distinct. If two members were both left at Guid.Empty, the type initializer would
            // fail. The capacity pfCount - 1 leaves out Unknown.
            _guidPixelFormats = new Dictionary<Guid, PixelFormat>(pfCount - 1);
            for (int i = 1; i < pfCount; i++)
            {
                _guidPixelFormats.Add(_pixelFormatGuids[i], (PixelFormat)i);
            }

            // The capacity of 25 matches the number of entries added below. Only these WPF formats
            // can be imported; any other maps to Unknown.
            _wpfPixelFormats = new Dictionary<System.Windows.Media.PixelFormat, PixelFormat>(25);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Bgr101010, PixelFormat.Format32bppBGR101010);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Bgr24, PixelFormat.Format24bppBGR);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Bgr32, PixelFormat.Format32bppBGR);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Bgr555, PixelFormat.Format16bppBGR555);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Bgr565, PixelFormat.Format16bppBGR565);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Bgra32, PixelFormat.Format32bppBGRA);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.BlackWhite, PixelFormat.FormatBlackWhite);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Cmyk32, PixelFormat.Format32bppCMYK);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Gray16, PixelFormat.Format16bppGray);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Gray2, PixelFormat.Format2bppGray);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Gray32Float, PixelFormat.Format32bppGrayFloat);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Gray4, PixelFormat.Format4bppGray);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Gray8, PixelFormat.Format8bppGray);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Indexed1, PixelFormat.Format1bppIndexed);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Indexed2, PixelFormat.Format2bppIndexed);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Indexed4, PixelFormat.Format4bppIndexed);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Indexed8, PixelFormat.Format8bppIndexed);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Pbgra32, PixelFormat.Format32bppPBGRA);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Prgba128Float, PixelFormat.Format128bppPRGBAFloat);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Prgba64, PixelFormat.Format64bppPRGBA);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Rgb128Float, PixelFormat.Format128bppRGBFloat);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Rgb24, PixelFormat.Format24bppRGB);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Rgb48, PixelFormat.Format48bppRGB);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Rgba128Float, PixelFormat.Format128bppRGBAFloat);
            _wpfPixelFormats.Add(System.Windows.Media.PixelFormats.Rgba64, PixelFormat.Format64bppRGBA);
        }

        /// <summary>
        /// Creates an instance of the <see cref="C1Bitmap"/> class
        /// based on <see cref="ImagingFactory"/>.
        /// </summary>
        public C1Bitmap()
        {
            // A factory created here is owned through _factoryRef and disposed by the last bitmap
            // that shares it.
            _factory = ImagingFactory.Create();
            _factoryRef = new Ref();
        }

        /// <summary>
        /// Creates an instance of the <see cref="C1Bitmap"/> class
        /// based on the given <see cref="ImagingFactory"/>.
        /// </summary>
        /// <param name="imagingFactory">The source imaging factory.</param>
        /// <remarks>
        /// The imaging factory should not be disposed when it is used in the <see cref="C1Bitmap"/>.
        /// The <see cref="C1Bitmap"/> class does not dispose the given imaging factory.
        /// </remarks>
        public C1Bitmap(ImagingFactory imagingFactory)
        {
            // No Ref is created, so Dispose leaves the caller's factory alone.
            _factory = imagingFactory;
        }

        /// <summary>
        /// Used by Transform. The new instance shares this factory and copies no image data. When
        /// the source owns its factory, the count is raised so the factory outlives both bitmaps
        /// until the last one is disposed.
        /// </summary>
        private C1Bitmap(C1Bitmap c1Bitmap)
        {
            ImagingFactory? imagingFactory = c1Bitmap._factory;
            if (imagingFactory != null)
            {
                _factory = imagingFactory;
                Ref? factoryRef = c1Bitmap._factoryRef;
                if (factoryRef != null)
                {
                    _factoryRef = factoryRef;
                    factoryRef.AddRef();
                }
            }
        }
        #endregion

        #region ** IDisposable interface

        /// <summary>
        /// Gets a value indicating whether this instance has been disposed.
        /// </summary>
        public bool IsDisposed { get { return _disposed; } }

        /// <summary>
        /// Releases all memory consumed by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Executes tasks defined by <c>Dispose</c> method.
        /// </summary>
        /// <param name="disposing">Indicates whether this method was called from the <c>Dispose</c> method.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Native objects are released only on the explicit Dispose path; the finalizer only
            // marks the instance as disposed. Because of _disposed, a second Dispose call skips
            // the whole block.
            if (disposing && !_disposed)
            {
                DiscardImage();
                // Only the last sharer of an owned factory disposes it. A caller-supplied factory
                // has no Ref and is left alone.
                if (_factoryRef != null && _factoryRef.Release())
                {
                    _factory.Dispose();
                }
                // Both references are cleared whether or not the factory was disposed, so this
                // instance no longer points at a factory that other bitmaps may still be using.
                _factory = null!;
                _factoryRef = null!;
            }
            _disposed = true;
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~C1Bitmap()
        {
            Dispose(false);
        }
        #endregion

        #region ** misc

        /// <summary>
        /// Gets the <see cref="Util.DX.WIC.ImagingFactory"/> object, used by this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        public ImagingFactory ImagingFactory { get { return _factory; } }

        /// <summary>
        /// Gets the <see cref="Util.DX.WIC.Bitmap"/> object, corresponding to the internal data
        /// of this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        public C1.Util.DX.WIC.Bitmap? NativeBitmap { get { return _bitmap; } }

        /// <summary>
        /// Gets a value indicating whether an image has been loaded into this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        public bool HasImage { get { return _bitmap != null; } }

        /// <summary>
        /// Gets a value indicating whether this instance of <see cref="C1Bitmap"/> has metadata.
        /// </summary>
        public bool HasMetadata { get { return _hasMetadata; } }

        /// <summary>
        /// Gets the container format of the image.
        /// </summary>
        public ContainerFormat ContainerFormat { get { return _containerFormat; } }

        /// <summary>
        /// Gets the pixel format of the image
        /// </summary>
        public PixelFormat PixelFormat { get { return _pixelFormat; } }

        /// <summary>
        /// Gets the pixel width of the image.
        /// </summary>
        public int PixelWidth { get { return _pixelWidth; } }

        /// <summary>
        /// Gets the pixel height of the image.
        /// </summary>
        public int PixelHeight { get { return _pixelHeight; } }

        /// <summary>
        /// Gets the horizontal DPI of the image.
        /// </summary>
        public double DpiX { get { return _dpiX; } }

        /// <summary>
        /// Gets the vertical DPI of the image.
        /// </summary>
        public double DpiY { get { return _dpiY; } }

        /// <summary>
        /// Gets or sets a value indicating whether reading the extended metadata is required.
        /// </summary>
        /// <remarks>
        /// By default, this flag is set to false. In this case, reading of extended metadata will not occur
        /// when calling the <see cref="Load(Stream, ContainerFormat, System.Nullable{ImageRect}, BaseTransform[])"/> method,
        /// and the <see cref="GlobalMetadata"/> and <see cref="FrameMetadata"/> properties will return null.
        /// </remarks>
        public bool ExtendedMetadata { get { return _extendedMetadata; } set { _extendedMetadata = value; } }

        /// <summary>
        /// Gets a dictionary containing global extended metadata of the image.
        /// </summary>
        /// <remarks>
        /// If the <see cref="ExtendedMetadata"/> property is set to true, the <see cref="Load(Stream, ContainerFormat, System.Nullable{ImageRect}, BaseTransform[])"/> method loads the image and its
        /// extended metadata. In this case, a dictionary with global extended metadata will be placed in this property.
        /// Keys of the dictionary are metadata names, corresponding values are objects with corresponging kind of value.
        /// The dictionary will be empty if the Load method was called for images that do not support extended metadata or
        /// such metadata are absent in the image.
        /// If the <see cref="ExtendedMetadata"/> property is set to false, this property will return null.
        /// This property is also set to null when the image is unloaded with the Load or DiscardImage method.
        /// </remarks>
        /// <seealso cref="FrameMetadata"/>
        public Dictionary<string, object>? GlobalMetadata { get { return _globalMetadata; } }

        /// <summary>
        /// Gets a dictionary containing frame extended metadata of the image.
        /// </summary>
        /// <remarks>
        /// If the <see cref="ExtendedMetadata"/> property is set to true, the <see cref="Load(Stream, ContainerFormat, System.Nullable{ImageRect}, BaseTransform[])"/> method loads the image and its
        /// extended metadata. In this case, a dictionary with frame extended metadata will be placed in this property.
        /// Keys of the dictionary are metadata names, corresponding values are objects with corresponging kind of value.
        /// The dictionary will be empty if the Load method was called for images that do not support extended metadata or
        /// such metadata are absent in the image.
        /// If the <see cref="ExtendedMetadata"/> property is set to false, this property will return null.
        /// This property is also set to null when the image is unloaded with the Load or DiscardImage method.
        /// </remarks>
        /// <seealso cref="GlobalMetadata"/>
        public Dictionary<string, object>? FrameMetadata { get { return _frameMetadata; } }
        #endregion

        #region ** File Methods

        #region ** Create and Discard

        /// <summary>
        /// Creates a new image of the specified size, pixel format and 96x96 DPI.
        /// </summary>
        /// <param name="width">The image width.</param>
        /// <param name="height">The image height.</param>
        /// <param name="pixelFormat">The pixel format of the image.</param>
        /// <remarks>
        /// If an image has already been loaded into this instance, it is discarded.
        /// </remarks>
        public void CreateImage(int width, int height, PixelFormat pixelFormat)
        {
            // The image is discarded before the arguments are checked, so a call that throws still
            // leaves this instance empty.
            DiscardImage();
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Unable to create an image of empty size.",
                    width <= 0 ? nameof(width) : nameof(height));
            }
            if (pixelFormat == PixelFormat.Unknown)
            {
                throw new FormatException(string.Format("PixelFormat ({0}) of the image is unsupported.", pixelFormat));
            }
            // Unknown was rejected above, and PixelFormatToGuid would throw for it anyway.
            _bitmap = _factory.CreateBitmap(width, height, PixelFormatToGuid(pixelFormat), BitmapCreateCacheOption.OnLoad);
            _dpiX = _dpiY = 96.0;
            _bitmap.SetResolution(_dpiX, _dpiY);
            _pixelWidth = width;
            _pixelHeight = height;
            _pixelFormat = pixelFormat;
            // Marks the fields as filled, so a later DiscardImage resets them.
            _hasMetadata = true;
        }

        /// <summary>
        /// Discards all data that have been loaded or created by this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        public void DiscardImage()
        {
            if (_bitmap != null)
            {
                _bitmap.Dispose();
                _bitmap = null;
            }
            // The fields are reset only when something has set them; an instance that was never
            // loaded skips this block.
            if (_hasMetadata)
            {
                _hasMetadata = false;
                _containerFormat = ContainerFormat.Unknown;
                _globalMetadata = null;
                _frameMetadata = null;
                _pixelWidth = _pixelHeight = 0;
                _pixelFormat = PixelFormat.Unknown;
                _dpiX = _dpiY = 0.0;
            }
        }
        #endregion

        #region ** DPI

        /// <summary>
        /// Sets horizontal and vertical resolution of the image.
        /// </summary>
        /// <param name="dpi">Horizontal and vertical resolution of the image.</param>
        public void SetDpi(double dpi)
        {
            SetDpi(dpi, dpi);
        }

        /// <summary>
        /// Sets horizontal and vertical resolution of the image.
        /// </summary>
        /// <param name="dpiX">Horizontal resolution of the image.</param>
        /// <param name="dpiY">Vertical resolution of the image.</param>
        public void SetDpi(double dpiX, double dpiY)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // The native resolution is set first, so the fields change only if that call succeeds.
            _bitmap.SetResolution(dpiX, dpiY);
            _dpiX = dpiX;
            _dpiY = dpiY;
        }
        #endregion

        #region ** misc

        /// <summary>
        /// Gets the image stride.
        /// </summary>
        /// <returns>Stride, measured in bytes.</returns>
        /// <remarks>
        /// The image stride is the number of bytes allocated by one image line in memory.
        /// This value is calculated by the system and is not less than the minimal number of bytes,
        /// required for a single image line given its pixel width and the pixel format.
        /// The stride is used when accessing the image in memory row-by-row, for example,
        /// when exporting the image to a byte array using the <see cref="ToByteArray(out int)"/> method.
        /// </remarks>
        /// <seealso cref="ToByteArray(out int)"/>
        public int GetImageStride()
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            int imageStride;
            // The stride comes from a read lock on the whole bitmap, which is released right away.
            // It can exceed the packed row size: three 24-bit pixels need 9 bytes, but the stride
            // may be larger.
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock(IntPtr.Zero, BitmapLockFlags.Read))
            {
                imageStride = bmpLock.GetStride();
            }
            return imageStride;
        }
        #endregion

        #region ** Load / Save

        /// <summary>
        /// Loads an image from a stream to this instance of <see cref="C1Bitmap"/>
        /// and optionally applies the specified transformations to the loaded image.
        /// </summary>
        /// <param name="stream">The source stream with image data.</param>
        /// <param name="transforms">Transforms that are applied sequentially to the loaded image.</param>
        /// <remarks>
        /// If an image has already been loaded into this instance, it is discarded.
        /// Container format of the loaded image is determined automically.
        /// </remarks>
        public void Load(Stream stream, params BaseTransform[] transforms)
        {
            Load(stream, ContainerFormat.Unknown, null, transforms);
        }

        /// <summary>
        /// Loads an image from a stream to this instance of <see cref="C1Bitmap"/>
        /// and optionally applies the specified transformations to the loaded image.
        /// </summary>
        /// <param name="stream">The source stream with image data.</param>
        /// <param name="containerFormat">Container format of the image data in the source stream.</param>
        /// <param name="imageRect">Source rectangle of the image. If null, the entire image will be loaded.</param>
        /// <param name="transforms">Transforms that are applied sequentially to the loaded image.</param>
        /// <remarks>
        /// <para>
        /// If an image has already been loaded into this instance, it is discarded.
        /// </para>
        /// <para>
        /// The imaging system supports decoding animations based on GIF format.
        /// By default, only the first frame is loaded, but extended metadata reading
        /// can be enabled by setting the <see cref="ExtendedMetadata"/> property to true.
        /// For this purpose, the <see cref="GlobalMetadata"/> and <see cref="FrameMetadata"/>
        /// properties have been added, providing simple access to extended metadata for each frame.
        /// Keys of these dictionaries are names of the corresponding metadata.
        /// </para>
        /// </remarks>
        public void Load(Stream stream, ContainerFormat containerFormat, System.Nullable<ImageRect> imageRect,
            params BaseTransform[] transforms)
        {
            // The previous image is discarded first, so a failed load leaves this instance empty.
            DiscardImage();
            WicStream? pStream = null;
            BitmapFrameDecode? pSource = null;
            BitmapDecoder? pDecoder = null;
            // Unknown, or any value without a case, leaves pDecoder null, and the decoder is then
            // chosen from the stream contents below. A decoder created here is still disposed by
            // the finally block if wrapping the stream fails.
            switch (containerFormat)
            {
                case ContainerFormat.Bmp:
                    pDecoder = BmpBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Gif:
                    pDecoder = GifBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Ico:
                    pDecoder = _factory.CreateDecoder(ContainerFormatGuids.Ico, null);
                    break;
                case ContainerFormat.Jpeg:
                    pDecoder = JpegBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.JpegXR:
                    pDecoder = WmpBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Png:
                    pDecoder = PngBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Tiff:
                    pDecoder = TiffBitmapDecoder.Create(_factory);
                    break;
            }
            try
            {
                pStream = WicStream.Create(_factory, stream);
                // With extended metadata, the decoder reads all metadata while it initializes;
                // otherwise metadata is read only when it is asked for.
                DecodeOptions options = _extendedMetadata ? DecodeOptions.CacheOnLoad : DecodeOptions.CacheOnDemand;
                if (pDecoder == null)
                {
                    // determine decoder from image data
                    pDecoder = BitmapDecoder.Create(_factory, pStream, options);
                }
                else
                {
                    pDecoder.Initialize(pStream, options);
                }
                // Must run before RetrieveFrameExtendedMetadata, which branches on the
                // _containerFormat set here.
                RetrieveDecoderInfo(pDecoder);

                // Only the first frame is used, even for multi-frame GIF or TIFF files.
                pSource = pDecoder.GetFrame(0);
                if (_extendedMetadata)
                {
                    RetrieveFrameExtendedMetadata(pSource);
                }
                // UpdateImage copies the frame into a new WIC bitmap, so the frame, the stream
                // wrapper and the decoder can all be released below.
                UpdateImage(pSource, imageRect, transforms);
            }
            finally
            {
                // Runs on success and on failure alike, releasing the frame, then the stream
                // wrapper, then the decoder.
                DXUtil.Dispose(ref pSource);
                DXUtil.Dispose(ref pStream);
                DXUtil.Dispose(ref pDecoder);
            }
        }

        /// <summary>
        /// Loads an image metadata from a stream to this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        /// <param name="stream">The source stream with image data.</param>
        /// <param name="containerFormat">Container format of the image data in the source stream.</param>
        /// <remarks>
        /// <para>
        /// Currently this method is only supported GIF animation files.
        /// </para>
        /// <para>
        /// If an image has already been loaded into this instance, it is discarded.
        /// </para>
        /// <para>
        /// The imaging system supports decoding animations based on GIF format.
        /// By default, only the first frame is loaded, but extended metadata reading
        /// can be enabled by setting the <see cref="ExtendedMetadata"/> property to true.
        /// For this purpose, the <see cref="GlobalMetadata"/> and <see cref="FrameMetadata"/>
        /// properties have been added, providing simple access to extended metadata for each frame.
        /// Keys of these dictionaries are names of the corresponding metadata.
        /// </para>
        /// </remarks>
        public void LoadMetadata(Stream stream, ContainerFormat containerFormat)
        {
            DiscardImage();
            WicStream? pStream = null;
            BitmapFrameDecode? pSource = null;
            BitmapDecoder? pDecoder = null;
            switch (containerFormat)
            {
                case ContainerFormat.Bmp:
                    pDecoder = BmpBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Gif:
                    pDecoder = GifBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Ico:
                    pDecoder = _factory.CreateDecoder(ContainerFormatGuids.Ico, null);
                    break;
                case ContainerFormat.Jpeg:
                    pDecoder = JpegBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.JpegXR:
                    pDecoder = WmpBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Png:
                    pDecoder = PngBitmapDecoder.Create(_factory);
                    break;
                case ContainerFormat.Tiff:
                    pDecoder = TiffBitmapDecoder.Create(_factory);
                    break;
            }
            try
            {
                pStream = WicStream.Create(_factory, stream);
                // Metadata is always cached at initialization here, whatever ExtendedMetadata is
                // set to.
                if (pDecoder == null)
                {
                    // determine decoder from image data
                    pDecoder = BitmapDecoder.Create(_factory, pStream, DecodeOptions.CacheOnLoad);
                }
                else
                {
                    pDecoder.Initialize(pStream, DecodeOptions.CacheOnLoad);
                }
                RetrieveDecoderInfo(pDecoder);

                pSource = pDecoder.GetFrame(0);
                if (_extendedMetadata)
                {
                    RetrieveFrameExtendedMetadata(pSource);
                }
                // Reads only the size, resolution and pixel format; _bitmap stays null. After this
                // call HasImage is false while HasMetadata, PixelWidth, PixelHeight and the DPI
                // values are set, and members that need pixels throw.
                UpdateImage(pSource);
            }
            finally
            {
                DXUtil.Dispose(ref pSource);
                DXUtil.Dispose(ref pStream);
                DXUtil.Dispose(ref pDecoder);
            }
        }

        /// <summary>
        /// Loads an image from the specified file to this instance of <see cref="C1Bitmap"/>
        /// and optionally applies the specified transformations to the loaded image.
        /// </summary>
        /// <param name="fileName">The source file.</param>
        /// <param name="transforms">Transforms that are applied sequentially to the loaded image.</param>
        /// <remarks>
        /// If an image has already been loaded into this instance, it is discarded.
        /// Container format of the image is determined automically.
        /// </remarks>
        public void Load(string fileName, params BaseTransform[] transforms)
        {
            // The file is opened read-only and closed when the load returns or throws.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                Load(stream, transforms);
            }
        }

        /// <summary>
        /// Loads an image from the specified file to this instance of <see cref="C1Bitmap"/>
        /// and optionally applies the specified transformations to the loaded image.
        /// </summary>
        /// <param name="fileName">The source file.</param>
        /// <param name="containerFormat">Container format of the image in the source file.</param>
        /// <param name="imageRect">Source rectangle of the image. If null, the entire image will be loaded.</param>
        /// <param name="transforms">Transforms that are applied sequentially to the loaded image.</param>
        /// <remarks>
        /// If an image has already been loaded into this instance, it is discarded.
        /// </remarks>
        public void Load(string fileName, ContainerFormat containerFormat, System.Nullable<ImageRect> imageRect,
            params BaseTransform[] transforms)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                Load(stream, containerFormat, imageRect, transforms);
            }
        }

        /// <summary>
        /// Loads an image metadata from a stream to this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        /// <param name="fileName">The source file.</param>
        /// <param name="containerFormat">Container format of the image in the source file.</param>
        /// <remarks>
        /// Currently this method is only supported GIF animation files.
        /// </remarks>
        public void LoadMetadata(string fileName, ContainerFormat containerFormat)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                LoadMetadata(stream, containerFormat);
            }
        }

        /// <summary>
        /// Maps the decoder's container GUID to ContainerFormat; unrecognized containers give
        /// Unknown without an error. Global metadata is collected only for GIF and only with
        /// ExtendedMetadata, so for other formats _globalMetadata stays null.
        /// </summary>
        private void RetrieveDecoderInfo(BitmapDecoder decoder)
        {
            Guid containerFormatGuid = decoder.GetContainerFormat();
            if (containerFormatGuid == ContainerFormatGuids.Png)
            {
                _containerFormat = ContainerFormat.Png;
            }
            else if (containerFormatGuid == ContainerFormatGuids.Jpeg)
            {
                _containerFormat = ContainerFormat.Jpeg;
            }
            else if (containerFormatGuid == ContainerFormatGuids.Gif)
            {
                _containerFormat = ContainerFormat.Gif;
                if (_extendedMetadata)
                {
                    MetadataQueryReader? reader = decoder.GetMetadataQueryReader();
                    if (reader != null)
                    {
                        object outValue = null!;
                        _globalMetadata = new Dictionary<string, object>();
                        // Entries whose value cannot be read are skipped, so a GIF with no
                        // readable entries still gets an empty dictionary. Add would throw if the
                        // reader listed the same path twice.
                        foreach (string query in reader.QueryPaths)
                        {
                            if (reader.TryGetMetadataByName(query, ref outValue).Success)
                            {
                                _globalMetadata.Add(query, outValue);
                            }
                        }
                        reader.Dispose();
                    }
                }
            }
            else if (containerFormatGuid == ContainerFormatGuids.Ico)
            {
                _containerFormat = ContainerFormat.Ico;
            }
            else if (containerFormatGuid == ContainerFormatGuids.Tiff)
            {
                _containerFormat = ContainerFormat.Tiff;
            }
            else if (containerFormatGuid == ContainerFormatGuids.Bmp)
            {
                _containerFormat = ContainerFormat.Bmp;
            }
            else if (containerFormatGuid == ContainerFormatGuids.Wmp)
            {
                _containerFormat = ContainerFormat.JpegXR;
            }
            else
            {
                _containerFormat = ContainerFormat.Unknown;
            }
        }

        /// <summary>
        /// Frame metadata is read only for GIF, PNG, JPEG, JPEG XR and TIFF. BMP, ICO and Unknown
        /// leave _frameMetadata null.
        /// </summary>
        private void RetrieveFrameExtendedMetadata(BitmapFrameDecode frameDecode)
        {
            switch (_containerFormat)
            {
                case ContainerFormat.Gif:
                case ContainerFormat.Png:
                case ContainerFormat.Jpeg:
                case ContainerFormat.JpegXR:
                case ContainerFormat.Tiff:
                    MetadataQueryReader? reader = frameDecode.GetMetadataQueryReader();
                    if (reader != null)
                    {
                        // The dictionary is created lazily, so a frame with no readable entries
                        // leaves _frameMetadata null instead of empty.
                        Dictionary<string, object>? metadata = null;
                        foreach (string query in reader.QueryPaths)
                        {
                            object outValue = null!;
                            if (reader.TryGetMetadataByName(query, ref outValue).Success)
                            {
                                if (metadata == null)
                                {
                                    metadata = new Dictionary<string, object>();
                                }
                                metadata.Add(query, outValue);
                            }
                        }
                        _frameMetadata = metadata;
                        reader.Dispose();
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves the image to the specified stream with data about the image container format and encoder options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="format">The required container format.</param>
        /// <param name="options">The required encoder options.
        /// The encoder specified corresponding to container format has been selected.</param>
        public void Save(Stream stream, ContainerFormat format, BaseOptions? options = null)
        {
            // options is cast to the type that matches format. Null passes through, but options of
            // another subclass throws InvalidCastException. Ico and Unknown have no encoder.
            switch (format)
            {
                case ContainerFormat.Bmp:
                    SaveAsBmp(stream, (BmpOptions?)options);
                    break;
                case ContainerFormat.Gif:
                    SaveAsGif(stream, (GifOptions?)options);
                    break;
                case ContainerFormat.Jpeg:
                    SaveAsJpeg(stream, (JpegOptions?)options);
                    break;
                case ContainerFormat.JpegXR:
                    SaveAsJpegXR(stream, (JpegXROptions?)options);
                    break;
                case ContainerFormat.Png:
                    SaveAsPng(stream, (PngOptions?)options);
                    break;
                case ContainerFormat.Tiff:
                    SaveAsTiff(stream, (TiffOptions?)options);
                    break;
                default:
                    throw new ArgumentException(string.Format("No encoder for {0} format.", format), nameof(format));
            }
        }

        /// <summary>
        /// Saves the image to the specified stream using the BMP encoder with given options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public unsafe void SaveAsBmp(Stream stream, BmpOptions? options)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // Order matters: encoder options are set before frameEncode.Initialize, the pixels are
            // written after it, and the frame is committed before the encoder.
            using (BmpBitmapEncoder encoder = BmpBitmapEncoder.Create(_factory, stream))
            {
                BitmapFrameEncode frameEncode = BitmapFrameEncode.Create(encoder);
                if (options != null)
                {
                    if (options.EnableV5Header32bppBGRA.HasValue)
                    {
                        frameEncode.Options.EnableV5Header32bppBGRA = options.EnableV5Header32bppBGRA.Value;
                    }
                }
                frameEncode.Initialize();
                // Without a SourceRect a zero pointer is passed, which makes WriteSource take the
                // whole image.
                if (options == null || !options.SourceRect.HasValue)
                {
                    frameEncode.WriteSource(_bitmap, IntPtr.Zero);
                }
                else
                {
                    ImageRect sourceRect = options.SourceRect.Value;
                    // The rectangle is passed by the address of a local, which stays valid for the
                    // whole call.
                    frameEncode.WriteSource(_bitmap, (IntPtr)(&sourceRect));
                }
                frameEncode.Commit();
                encoder.Commit();
                frameEncode.Dispose();
            }
        }

        /// <summary>
        /// Saves the image to the specified stream using the GIF encoder with given options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public unsafe void SaveAsGif(Stream stream, GifOptions? options)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            using (GifBitmapEncoder encoder = GifBitmapEncoder.Create(_factory, stream))
            {
                // The GIF path applies no encoder options; only SourceRect is read.
                BitmapFrameEncode frameEncode = BitmapFrameEncode.Create(encoder);
                frameEncode.Initialize();
                if (options == null || !options.SourceRect.HasValue)
                {
                    frameEncode.WriteSource(_bitmap, IntPtr.Zero);
                }
                else
                {
                    ImageRect sourceRect = options.SourceRect.Value;
                    frameEncode.WriteSource(_bitmap, (IntPtr)(&sourceRect));
                }
                frameEncode.Commit();
                encoder.Commit();
                frameEncode.Dispose();
            }
        }

        /// <summary>
        /// Saves the image to the specified stream using the JPEG encoder with given options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public unsafe void SaveAsJpeg(Stream stream, JpegOptions? options)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            using (JpegBitmapEncoder encoder = JpegBitmapEncoder.Create(_factory, stream))
            {
                BitmapFrameEncode frameEncode = BitmapFrameEncode.Create(encoder);
                // Only options that hold a value are sent, so unset ones keep the encoder
                // defaults.
                if (options != null)
                {
                    if (options.ImageQuality.HasValue)
                    {
                        frameEncode.Options.ImageQuality = options.ImageQuality.Value;
                    }
                    if (options.TransformOptions.HasValue)
                    {
                        frameEncode.Options.BitmapTransform = options.TransformOptions.Value;
                    }
                    if (options.SuppressApp0.HasValue)
                    {
                        frameEncode.Options.SuppressApp0 = options.SuppressApp0.Value;
                    }
                }
                frameEncode.Initialize();
                if (options == null || !options.SourceRect.HasValue)
                {
                    frameEncode.WriteSource(_bitmap, IntPtr.Zero);
                }
                else
                {
                    ImageRect sourceRect = options.SourceRect.Value;
                    frameEncode.WriteSource(_bitmap, (IntPtr)(&sourceRect));
                }
                frameEncode.Commit();
                encoder.Commit();
                frameEncode.Dispose();
            }
        }

        /// <summary>
        /// Saves the image to the specified stream using the JPEG XR encoder with given options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public unsafe void SaveAsJpegXR(Stream stream, JpegXROptions? options)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            using (WmpBitmapEncoder encoder = WmpBitmapEncoder.Create(_factory, stream))
            {
                BitmapFrameEncode frameEncode = BitmapFrameEncode.Create(encoder);
                // As with JPEG, each JPEG XR option is sent only when it holds a value.
                if (options != null)
                {
                    if (options.AlphaDataDiscard.HasValue)
                    {
                        frameEncode.Options.AlphaDataDiscard = options.AlphaDataDiscard.Value;
                    }
                    if (options.AlphaQuality.HasValue)
                    {
                        frameEncode.Options.AlphaQuality = options.AlphaQuality.Value;
                    }
                    if (options.TransformOptions.HasValue)
                    {
                        frameEncode.Options.BitmapTransform = options.TransformOptions.Value;
                    }
                    if (options.CompressedDomainTranscode.HasValue)
                    {
                        frameEncode.Options.CompressedDomainTranscode = options.CompressedDomainTranscode.Value;
                    }
                    if (options.FrequencyOrder.HasValue)
                    {
                        frameEncode.Options.FrequencyOrder = options.FrequencyOrder.Value;
                    }
                    if (options.HorizontalTileSlices.HasValue)
                    {
                        frameEncode.Options.HorizontalTileSlices = options.HorizontalTileSlices.Value;
                    }
                    if (options.IgnoreOverlap.HasValue)
                    {
                        frameEncode.Options.IgnoreOverlap = options.IgnoreOverlap.Value;
                    }
                    if (options.ImageDataDiscard.HasValue)
                    {
                        frameEncode.Options.ImageDataDiscard = options.ImageDataDiscard.Value;
                    }
                    if (options.ImageQuality.HasValue)
                    {
                        frameEncode.Options.ImageQuality = options.ImageQuality.Value;
                    }
                    if (options.InterleavedAlpha.HasValue)
                    {
                        frameEncode.Options.InterleavedAlpha = options.InterleavedAlpha.Value;
                    }
                    if (options.Lossless.HasValue)
                    {
                        frameEncode.Options.Lossless = options.Lossless.Value;
                    }
                    if (options.Overlap.HasValue)
                    {
                        frameEncode.Options.Overlap = options.Overlap.Value;
                    }
                    if (options.ProgressiveMode.HasValue)
                    {
                        frameEncode.Options.ProgressiveMode = options.ProgressiveMode.Value;
                    }
                    if (options.Quality.HasValue)
                    {
                        frameEncode.Options.Quality = options.Quality.Value;
                    }
                    if (options.StreamOnly.HasValue)
                    {
                        frameEncode.Options.StreamOnly = options.StreamOnly.Value;
                    }
                    if (options.Subsampling.HasValue)
                    {
                        frameEncode.Options.Subsampling = options.Subsampling.Value;
                    }
                    if (options.UseCodecOptions.HasValue)
                    {
                        frameEncode.Options.UseCodecOptions = options.UseCodecOptions.Value;
                    }
                    if (options.VerticalTileSlices.HasValue)
                    {
                        frameEncode.Options.VerticalTileSlices = options.VerticalTileSlices.Value;
                    }
                }
                frameEncode.Initialize();
                if (options == null || !options.SourceRect.HasValue)
                {
                    frameEncode.WriteSource(_bitmap, IntPtr.Zero);
                }
                else
                {
                    ImageRect sourceRect = options.SourceRect.Value;
                    frameEncode.WriteSource(_bitmap, (IntPtr)(&sourceRect));
                }
                frameEncode.Commit();
                encoder.Commit();
                frameEncode.Dispose();
            }
        }

        /// <summary>
        /// Saves the image to the specified stream using the PNG encoder with given options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public unsafe void SaveAsPng(Stream stream, PngOptions? options)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            using (PngBitmapEncoder encoder = PngBitmapEncoder.Create(_factory, stream))
            {
                BitmapFrameEncode frameEncode = BitmapFrameEncode.Create(encoder);
                // Interlace and filter are sent only when set.
                if (options != null)
                {
                    if (options.Interlace.HasValue)
                    {
                        frameEncode.Options.InterlaceOption = options.Interlace.Value;
                    }
                    if (options.Filter.HasValue)
                    {
                        frameEncode.Options.FilterOption = options.Filter.Value;
                    }
                }
                frameEncode.Initialize();
                if (options == null || !options.SourceRect.HasValue)
                {
                    frameEncode.WriteSource(_bitmap, IntPtr.Zero);
                }
                else
                {
                    ImageRect sourceRect = options.SourceRect.Value;
                    frameEncode.WriteSource(_bitmap, (IntPtr)(&sourceRect));
                }
                frameEncode.Commit();
                encoder.Commit();
                frameEncode.Dispose();
            }
        }

        /// <summary>
        /// Saves the image to the specified stream using the TIFF encoder with given options.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public unsafe void SaveAsTiff(Stream stream, TiffOptions? options)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            using (TiffBitmapEncoder encoder = TiffBitmapEncoder.Create(_factory, stream))
            {
                BitmapFrameEncode frameEncode = BitmapFrameEncode.Create(encoder);
                // Compression quality and method are sent only when set.
                if (options != null)
                {
                    if (options.CompressionQuality.HasValue)
                    {
                        frameEncode.Options.CompressionQuality = options.CompressionQuality.Value;
                    }
                    if (options.TIFFCompressionMethod.HasValue)
                    {
                        frameEncode.Options.TiffCompressionMethod = options.TIFFCompressionMethod.Value;
                    }
                }
                frameEncode.Initialize();
                if (options == null || !options.SourceRect.HasValue)
                {
                    frameEncode.WriteSource(_bitmap, IntPtr.Zero);
                }
                else
                {
                    ImageRect sourceRect = options.SourceRect.Value;
                    frameEncode.WriteSource(_bitmap, (IntPtr)(&sourceRect));
                }
                frameEncode.Commit();
                encoder.Commit();
                frameEncode.Dispose();
            }
        }

        /// <summary>
        /// Saves the image to the specified file with data about the image container format
        /// and encoder options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="format">The required container format.</param>
        /// <param name="options">The required encoder options.
        /// The encoder specified corresponding to container format has been selected.</param>
        public void Save(string fileName, ContainerFormat format, BaseOptions? options = null)
        {
            switch (format)
            {
                case ContainerFormat.Bmp:
                    SaveAsBmp(fileName, (BmpOptions?)options);
                    break;
                case ContainerFormat.Gif:
                    SaveAsGif(fileName, (GifOptions?)options);
                    break;
                case ContainerFormat.Jpeg:
                    SaveAsJpeg(fileName, (JpegOptions?)options);
                    break;
                case ContainerFormat.JpegXR:
                    SaveAsJpegXR(fileName, (JpegXROptions?)options);
                    break;
                case ContainerFormat.Png:
                    SaveAsPng(fileName, (PngOptions?)options);
                    break;
                case ContainerFormat.Tiff:
                    SaveAsTiff(fileName, (TiffOptions?)options);
                    break;
                default:
                    throw new ArgumentException(string.Format("No encoder for {0} format.", format), nameof(format));
            }
        }

        /// <summary>
        /// Saves the image to the specified file using the BMP encoder with given options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public void SaveAsBmp(string fileName, BmpOptions? options)
        {
            // FileMode.Create creates or truncates the file before the stream overload checks for
            // an image, so a call with no image leaves an empty file behind. The same holds for
            // the other SaveAs file overloads.
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveAsBmp(stream, options);
            }
        }

        /// <summary>
        /// Saves the image to the specified file using the GIF encoder with given options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public void SaveAsGif(string fileName, GifOptions? options)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveAsGif(stream, options);
            }
        }

        /// <summary>
        /// Saves the image to the specified file using the JPEG encoder with given options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public void SaveAsJpeg(string fileName, JpegOptions? options)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveAsJpeg(stream, options);
            }
        }

        /// <summary>
        /// Saves the image to the specified file using the JPEG XR encoder with given options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public void SaveAsJpegXR(string fileName, JpegXROptions? options)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveAsJpegXR(stream, options);
            }
        }

        /// <summary>
        /// Saves the image to the specified file using the PNG encoder with given options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public void SaveAsPng(string fileName, PngOptions? options)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveAsPng(stream, options);
            }
        }

        /// <summary>
        /// Saves the image to the specified file using the TIFF encoder with given options.
        /// </summary>
        /// <param name="fileName">The target file.</param>
        /// <param name="options">The encoder options. If null, the default options will be chosen.</param>
        public void SaveAsTiff(string fileName, TiffOptions? options)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                SaveAsTiff(stream, options);
            }
        }
        #endregion

        #region ** Export

        #region ** ToByteArray

        /// <summary>
        /// Exports the loaded image to the byte array.
        /// </summary>
        /// <returns>Byte array containing exported image data.</returns>
        /// <remarks>
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public unsafe byte[] ToByteArray()
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // Rows are packed with no padding. For example, width 10 in Format1bppIndexed gives
            // (10 + 7) >> 3 = 2 bytes per row, so the last 6 bits of each row are copied as they
            // are in the bitmap.
            int lineWidthInBytes = (_pixelWidth * _bitsPerPixel[(int)_pixelFormat] + 7) >> 3;
            byte[] buffer = new byte[lineWidthInBytes * _pixelHeight];
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock(IntPtr.Zero, BitmapLockFlags.Read))
            {
                IntPtr bmpBits = bmpLock.GetDataPointer();
                int bmpStride = bmpLock.GetStride();
                fixed (byte* pBuffer = buffer)
                {
                    IntPtr bufPtr = (IntPtr)pBuffer;
                    // The copy goes row by row because the bitmap stride may be larger than
                    // lineWidthInBytes. Each step skips the padding on the bitmap side only.
                    for (int row = 0; row < _pixelHeight; row++)
                    {
                        DXUtil.CopyMemory(bufPtr, bmpBits, lineWidthInBytes);
                        bmpBits += bmpStride;
                        bufPtr += lineWidthInBytes;
                    }
                }
            }
            return buffer;
        }

        /// <summary>
        /// Exports the loaded image to the byte array.
        /// </summary>
        /// <param name="stride">Stride according to which each line of the image is stored in the byte array, in bytes.</param>
        /// <returns>Byte array containing exported image data.</returns>
        /// <remarks>
        /// The returned stride is equal or greater than the minimum stride,
        /// needed to store one line of the image in the byte array (in bytes).
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        /// <seealso cref="GetImageStride"/>
        public unsafe byte[] ToByteArray(out int stride)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            byte[]? buffer = null;
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock(IntPtr.Zero, BitmapLockFlags.Read))
            {
                IntPtr bmpBits = bmpLock.GetDataPointer();
                stride = bmpLock.GetStride();
                // One block copy of stride * height bytes, so the padding at the end of each row
                // is included. For 3 pixels at 24 bits with a stride of 12, each row carries 9
                // pixel bytes and 3 padding bytes.
                int bufferSize = stride * _pixelHeight;
                buffer = new byte[bufferSize];
                fixed (byte* pBuffer = buffer)
                {
                    DXUtil.CopyMemory((IntPtr)pBuffer, bmpBits, bufferSize);
                }
            }
            return buffer;
        }

        /// <summary>
        /// Exports a fragment of the loaded image to a byte array.
        /// </summary>
        /// <param name="srcRect">Source rectangle of the image to copy.</param>
        /// <returns>Byte array with data of the fragment of the loaded image.</returns>
        /// <remarks>
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public unsafe byte[]? ToByteArray(ImageRect srcRect)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // An empty rectangle returns null, not an empty array.
            if (!srcRect.HasSpace)
            {
                return null;
            }
            if (srcRect.X < 0 || srcRect.Y < 0 || srcRect.Right > _pixelWidth || srcRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the source rectangle.", nameof(srcRect));
            }
            int pixelFormatSize = _bitsPerPixel[(int)_pixelFormat];
            // A fragment must start on a byte boundary. At 4 bits per pixel, X = 2 gives 8 bits
            // and is accepted, while X = 3 gives 12 bits and throws. The width need not be
            // aligned; the last byte of each row is copied whole.
            if ((srcRect.X * pixelFormatSize % 8) != 0)
            {
                throw new ArgumentException("Unable to export the image fragment with given X offset.", nameof(srcRect));
            }
            int lineWidthInBytes = (srcRect.Width * pixelFormatSize + 7) >> 3;
            byte[] buffer = new byte[lineWidthInBytes * srcRect.Height];
            // Locking with the rectangle makes the data pointer start at its top-left pixel, while
            // the stride stays that of the full bitmap rows.
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock((IntPtr)(&srcRect), BitmapLockFlags.Read))
            {
                IntPtr bmpBits = bmpLock.GetDataPointer();
                int bmpStride = bmpLock.GetStride();
                fixed (byte* pBuffer = buffer)
                {
                    IntPtr bufPtr = (IntPtr)pBuffer;
                    for (int row = 0; row < srcRect.Height; row++)
                    {
                        DXUtil.CopyMemory(bufPtr, bmpBits, lineWidthInBytes);
                        bmpBits += bmpStride;
                        bufPtr += lineWidthInBytes;
                    }
                }
            }
            return buffer;
        }
        #endregion

        #region ** ExportFragment

        /// <summary>
        /// Exports a fragment of the loaded image to a memory buffer.
        /// </summary>
        /// <param name="dstPtr">The pointer to the buffer where image will be exported to.</param>
        /// <param name="srcRect">Source rectangle of the image to copy.</param>
        /// <returns>The number of bytes that are written to the target buffer.</returns>
        /// <remarks>
        /// To find out the required memory buffer size before exporting the image, you can call this method
        /// with a dstPtr argument set to zero. In this case, the returned value will be the minimum number
        /// of bytes to allocate, required for the export operation.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public unsafe int ExportFragment(IntPtr dstPtr, ImageRect srcRect)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // An empty rectangle returns 0 and writes nothing.
            if (!srcRect.HasSpace)
            {
                return 0;
            }
            if (srcRect.X < 0 || srcRect.Y < 0 || srcRect.Right > _pixelWidth || srcRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the source rectangle.", nameof(srcRect));
            }
            int pixelFormatSize = _bitsPerPixel[(int)_pixelFormat];
            if ((srcRect.X * pixelFormatSize % 8) != 0)
            {
                throw new ArgumentException("Unable to export the image fragment with given X offset.", nameof(srcRect));
            }
            int lineWidthInBytes = (srcRect.Width * pixelFormatSize + 7) >> 3;
            int exportSize = lineWidthInBytes * srcRect.Height;
            // A zero dstPtr only measures, and the same size is returned either way. Callers can
            // therefore allocate exportSize bytes and call again. The target must hold at least
            // lineWidthInBytes * height bytes.
            if (dstPtr != IntPtr.Zero)
            {
                using (C1.Util.DX.WIC.BitmapLock bitmapLock = _bitmap.Lock((IntPtr)(&srcRect), BitmapLockFlags.Read))
                {
                    IntPtr bmpData = bitmapLock.GetDataPointer();
                    int bmpStride = bitmapLock.GetStride();
                    for (int row = 0; row < srcRect.Height; row++)
                    {
                        DXUtil.CopyMemory(dstPtr, bmpData, lineWidthInBytes);
                        bmpData += bmpStride;
                        dstPtr += lineWidthInBytes;
                    }
                }
            }
            return exportSize;
        }
        #endregion

        #region ** ToWriteableBitmap

        /// <summary>
        /// Exports the loaded image to the <see cref="WriteableBitmap"/> .
        /// </summary>
        /// <returns>
        /// The <see cref="WriteableBitmap"/> object.
        /// </returns>
        /// <remarks>
        /// This method will throw an exception if the image pixel format is not compatible with WriteableBitmap.
        /// </remarks>
        public WriteableBitmap ToWriteableBitmap()
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // Default stands for no WPF equivalent.
            System.Windows.Media.PixelFormat wpfFormat = ToWPFPixelFormat(_pixelFormat);
            if (wpfFormat == System.Windows.Media.PixelFormats.Default)
            {
                throw new FormatException(string.Format("PixelFormat ({0}) of the image is incompatible with WriteableBitmap.",
                    _pixelFormat));
            }
            // wr covers the whole image, starting at (0, 0).
            ImageRect wr = new ImageRect(_pixelWidth, _pixelHeight);
            // The DPI is carried over. Indexed formats receive the image palette; other formats
            // get a null palette.
            WriteableBitmap wb = new System.Windows.Media.Imaging.WriteableBitmap(wr.Width, wr.Height, _dpiX, _dpiY, wpfFormat,
                GetWpfPalette());

            // export the whole bitmap
            CopyPixelsTo(wb, wr);
            return wb;
        }

        /// <summary>
        /// Exports a fragment of the loaded image to the <see cref="WriteableBitmap"/> .
        /// </summary>
        /// <param name="srcRect">Source rectangle of the image to copy.</param>
        /// <returns>
        /// The <see cref="WriteableBitmap"/> object .
        /// </returns>
        /// <remarks>
        /// This method will throw an exception if the image pixel format is not compatible with WriteableBitmap.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public WriteableBitmap? ToWriteableBitmap(ImageRect srcRect)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            if (!srcRect.HasSpace)
            {
                return null;
            }
            if (srcRect.X < 0 || srcRect.Y < 0 || srcRect.Right > _pixelWidth || srcRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the source rectangle.", nameof(srcRect));
            }
            System.Windows.Media.PixelFormat wpfFormat = ToWPFPixelFormat(_pixelFormat);
            if (wpfFormat == System.Windows.Media.PixelFormats.Default)
            {
                throw new FormatException(string.Format("PixelFormat ({0}) of the image is incompatible with WriteableBitmap.",
                    _pixelFormat));
            }
            // The same byte-boundary rule applies to the start of the fragment.
            if ((srcRect.X * _bitsPerPixel[(int)_pixelFormat] % 8) != 0)
            {
                throw new ArgumentException("Unable to export the image fragment with given X offset.", nameof(srcRect));
            }
            WriteableBitmap wb = new System.Windows.Media.Imaging.WriteableBitmap(srcRect.Width, srcRect.Height, _dpiX, _dpiY, wpfFormat,
                GetWpfPalette());
            CopyPixelsTo(wb, srcRect);
            return wb;
        }

        /// <summary>
        /// Exports a fragment of the loaded image to the existing <see cref="WriteableBitmap"/>.
        /// </summary>
        /// <param name="writeableBitmap">Target <see cref="WriteableBitmap"/>.</param>
        /// <param name="srcRect">Source rectangle of the image to copy.</param>
        /// <remarks>
        /// This method will throw an exception if the image pixel format is not compatible with WriteableBitmap.
        /// <para>
        /// This method behaves same as <see cref="WriteableBitmap.WritePixels(Int32Rect, IntPtr, int, int)"/> method.
        /// </para>
        /// <para>
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </para>
        /// </remarks>
        public void ExportFragment(WriteableBitmap writeableBitmap, ImageRect srcRect)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            if (!srcRect.HasSpace)
            {
                return;
            }
            // The target must be exactly the size of the fragment, which is always written at the
            // target's top-left corner.
            if (srcRect.Width != writeableBitmap.PixelWidth || srcRect.Height != writeableBitmap.PixelHeight)
            {
                throw new ArgumentException("The source size does not correspond to the size of the destination WriteableBitmap.",
                    nameof(srcRect));
            }
            if (srcRect.X < 0 || srcRect.Y < 0 || srcRect.Right > _pixelWidth || srcRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the source rectangle.", nameof(srcRect));
            }
            // An image format with no WPF equivalent maps to Default and so never matches a real
            // WriteableBitmap.
            if (ToWPFPixelFormat(_pixelFormat) != writeableBitmap.Format)
            {
                throw new FormatException(string.Format("PixelFormat ({0}) of the source image does not match the format of the target WriteableBitmap.",
                    _pixelFormat));
            }
            if ((srcRect.X * _bitsPerPixel[(int)_pixelFormat] % 8) != 0)
            {
                throw new ArgumentException("Unable to export the image fragment with given X offset.", nameof(srcRect));
            }
            CopyPixelsTo(writeableBitmap, srcRect);
        }

        /// <summary>
        /// Returns null for non-indexed formats, and for an indexed image whose bitmap reports no
        /// palette.
        /// </summary>
        private BitmapPalette? GetWpfPalette()
        {
            BitmapPalette? wPalette = null;
            switch (_pixelFormat)
            {
                case PixelFormat.Format1bppIndexed:
                case PixelFormat.Format2bppIndexed:
                case PixelFormat.Format4bppIndexed:
                case PixelFormat.Format8bppIndexed:
                    Palette? palette = GetPalette();
                    if (palette != null)
                    {
                        List<PaletteColor> colorList = palette.Colors;
                        List<System.Windows.Media.Color> tempColors = new List<System.Windows.Media.Color>(colorList.Count);
                        for (int k = 0; k < colorList.Count; k++)
                        {
                            tempColors.Add(colorList[k].ToColor());
                        }
                        wPalette = new BitmapPalette(tempColors);
                    }
                    break;
            }
            return wPalette;
        }

        /// <summary>
        /// Callers have already checked _bitmap and the rectangle bounds. The lock starts the data
        /// pointer at srcRect's top-left pixel, so the WPF source rectangle is (0, 0, width,
        /// height) relative to that pointer. The pixels land at (0, 0) in the target, and
        /// bmpBufferSize is the size of the locked region as the lock reports it.
        /// </summary>
        private unsafe void CopyPixelsTo(WriteableBitmap writeableBitmap, ImageRect srcRect)
        {
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap!.Lock((IntPtr)(&srcRect), BitmapLockFlags.Read))
            {
                int bmpBufferSize;
                IntPtr bmpBits = bmpLock.GetDataPointer(out bmpBufferSize);
                int bmpStride = bmpLock.GetStride();
                writeableBitmap.WritePixels(new System.Windows.Int32Rect(0, 0, srcRect.Width, srcRect.Height), 
                    bmpBits, bmpBufferSize, bmpStride, 0, 0);
            }
        }
        #endregion

        #region ** ToD2DBitmap1
        /// <summary>
        /// Exports the loaded image to the <see cref="Bitmap1"/> using specified <see cref="BitmapOptions"/> and
        /// given transforms.
        /// </summary>
        /// <param name="context">
        /// The <see cref="DeviceContext"/> object, associated with the resulting <see cref="Bitmap1"/>.
        /// </param>
        /// <param name="bitmapOptions">The options to use in the resulting <see cref="Bitmap1"/>.</param>
        /// <param name="transforms">
        /// Transforms that are applied sequentially to the loaded image.
        /// </param>
        /// <returns>
        /// The <see cref="Bitmap1"/> object.
        /// </returns>
        /// <remarks>
        /// When using this method on Windows 7 platform, avoid setting <paramref name="bitmapOptions"/> to
        /// <see cref="BitmapOptions.GDICompatible"/> |
        /// <see cref="BitmapOptions.Target"/>, because of <see cref="Bitmap1"/> loss data on resize.
        /// If option is <see cref="BitmapOptions.Target"/> |<see cref="BitmapOptions.None"/>,
        /// the <see cref="Bitmap1"/> will work as expected.
        /// <para>
        /// The pixel format of the image (after the transforms) defines the pixel format of D2D.Bitmap1,
        /// and must be one of the following values:
        /// Format8bppAlpha, Format32bppPBGRA, Format32bppPRGBA, Format32bppBGR.
        /// </para>
        /// </remarks>
        public Bitmap1 ToD2DBitmap1(DeviceContext context, BitmapOptions bitmapOptions, params BaseTransform[] transforms)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            Bitmap1? bitmap = null;
            // A params argument passed explicitly as null counts as no transforms.
            int count = transforms != null ? transforms.Length : 0;
            List<ComObject>? tempObjects = null;
            if (count > 0)
            {
                tempObjects = new List<ComObject>(count);
            }
            // The chain starts at _bitmap. It is never added to tempObjects, so it is not disposed
            // here and this image is unchanged.
            C1.Util.DX.WIC.BitmapSource tempBmp = _bitmap;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    // Each transform receives the previous result. Every intermediate, including
                    // the final one, is disposed in the finally block after the Direct2D bitmap
                    // has been created from it.
                    tempBmp = transforms![i].TransformImage(_factory, tempBmp);
                    tempObjects!.Add(tempBmp);
                }

                Util.DX.DXGI.Format pixelFormat = default;
                AlphaMode alphaMode = default;
                // The format after the transforms decides the Direct2D format. Format32bppBGR
                // becomes B8G8R8A8 with the alpha byte ignored, and any other unlisted format
                // throws.
                switch (PixelFormatFromGuid(tempBmp.GetPixelFormat()))
                {
                    case PixelFormat.Format8bppAlpha:
                        pixelFormat = Util.DX.DXGI.Format.A8_UNorm;
                        alphaMode = AlphaMode.Straight;
                        break;
                    case PixelFormat.Format32bppPBGRA:
                        pixelFormat = Util.DX.DXGI.Format.B8G8R8A8_UNorm;
                        alphaMode = AlphaMode.Premultiplied;
                        break;
                    case PixelFormat.Format32bppPRGBA:
                        pixelFormat = Util.DX.DXGI.Format.R8G8B8A8_UNorm;
                        alphaMode = AlphaMode.Premultiplied;
                        break;
                    case PixelFormat.Format32bppBGR:
                        pixelFormat = Util.DX.DXGI.Format.B8G8R8A8_UNorm;
                        alphaMode = AlphaMode.Ignore;
                        break;
                    default:
                        throw new FormatException(string.Format("PixelFormat ({0}) of the image is incompatible with D2D.Bitmap1. Supported pixel formats: Format8bppAlpha, Format32bppPBGRA, Format32bppPRGBA, Format32bppBGR.",
                            _pixelFormat));
                }
                // DPI is narrowed from double to float for Direct2D.
                BitmapProperties1 properties = new BitmapProperties1(
                    new Util.DX.Direct2D.PixelFormat(pixelFormat, alphaMode), (float)_dpiX, (float)_dpiY, bitmapOptions);
                bitmap = context.CreateBitmap1FromWicBitmap(tempBmp, properties);
            }
            finally
            {
                if (tempObjects != null)
                {
                    for (int i = 0; i < tempObjects.Count; i++)
                    {
                        tempObjects[i].Dispose();
                    }
                }
            }
            return bitmap;
        }
        #endregion
        #endregion

        #region ** Import

        #region ** from C1.Bitmap.Image
        /// <summary>
        /// Imports pixel data from another bitmap.
        /// </summary>
        /// <param name="bitmap">The source <see cref="C1Bitmap"/>.</param>
        /// <remarks>
        /// Munual DPI setting is not needed: destination DPI is set automatically to that of the source image.
        /// If both the destination and the source images have the same pixel width, pixel height and pixel format then
        /// the source pixel data will be copied without reallocating memory.
        /// To import pixel data as a fragment of the destination image, use the <see cref="ImportAsFragment"/> method.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public void Import(C1Bitmap bitmap)
        {
            int w = bitmap._pixelWidth;
            int h = bitmap._pixelHeight;
            PixelFormat pf = bitmap._pixelFormat;
            // The line width comes from the source format, which both paths share with the target.
            // For example, width 7 in Format4bppIndexed gives (28 + 7) >> 3 = 4 bytes per row.
            int lineWidthInBytes = (w * _bitsPerPixel[(int)pf] + 7) >> 3;
            // Fast path: when size and format match, the existing memory is reused and only the
            // rows are copied. In every other case a new bitmap is allocated.
            if (_bitmap != null && _pixelWidth == w && _pixelFormat == pf && _pixelHeight == h)
            {
                using (C1.Util.DX.WIC.BitmapLock rlock = bitmap._bitmap!.Lock(IntPtr.Zero, BitmapLockFlags.Read))
                {
                    using (C1.Util.DX.WIC.BitmapLock wlock = _bitmap.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                    {
                        IntPtr srcData = rlock.GetDataPointer();
                        int srcStride = rlock.GetStride();
                        IntPtr dstData = wlock.GetDataPointer();
                        int dstStride = wlock.GetStride();
                        for (int row = 0; row < h; row++)
                        {
                            DXUtil.CopyMemory(dstData, srcData, lineWidthInBytes);
                            srcData += srcStride;
                            dstData += dstStride;
                        }
                    }
                }
                // DPI is written only when it differs, so an identical import makes no resolution
                // call.
                if (_dpiX != bitmap._dpiX || _dpiY != bitmap._dpiY)
                {
                    _dpiX = bitmap._dpiX;
                    _dpiY = bitmap._dpiY;
                    _bitmap.SetResolution(_dpiX, _dpiY);
                }
                return;
            }

            DiscardImage();
            // A source with no image leaves this instance empty instead of throwing.
            if (bitmap._bitmap == null)
            {
                return;
            }

            // The new bitmap becomes _bitmap only after the copy succeeds. On failure it is
            // disposed and this instance stays empty.
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(w, h, PixelFormatToGuid(pf), BitmapCreateCacheOption.OnLoad);
            try
            {
                bmp.SetResolution(bitmap._dpiX, bitmap._dpiY);
                using (C1.Util.DX.WIC.BitmapLock rlock = bitmap._bitmap.Lock(IntPtr.Zero, BitmapLockFlags.Read))
                {
                    using (C1.Util.DX.WIC.BitmapLock wlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                    {
                        IntPtr srcData = rlock.GetDataPointer();
                        int srcStride = rlock.GetStride();
                        IntPtr dstData = wlock.GetDataPointer();
                        int dstStride = wlock.GetStride();
                        for (int row = 0; row < h; row++)
                        {
                            DXUtil.CopyMemory(dstData, srcData, lineWidthInBytes);
                            srcData += srcStride;
                            dstData += dstStride;
                        }
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }
            _bitmap = bmp;
            UpdateImage(bmp);
        }

        /// <summary>
        /// Imports pixel data from another bitmap as a fragment.
        /// </summary>
        /// <param name="bitmap">The source <see cref="C1Bitmap"/>.</param>
        /// <param name="dstX">X position of the destination fragment.</param>
        /// <param name="dstY">Y position of the destination fragment.</param>
        /// <remarks>
        /// The pixel format of the source and the target image should match.
        /// The destination fragment size equals the size of the fragment being copied  --
        /// the source image may be of arbitrary size.
        /// To create a copy of the image with its new pixel format or size, or to import the whole image
        /// from another bitmap, use the <see cref="Import"/> method.
        /// </remarks>
        /// <seealso cref="Import"/>
        /// <seealso cref="PixelFormatToGuid"/>
        /// <seealso cref="BitsPerPixel"/>
        /// <seealso cref="CreateImage"/>
        public unsafe void ImportAsFragment(C1Bitmap bitmap, int dstX, int dstY)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // The fragment is the whole source image, and its size sets the destination rectangle.
            ImageRect dstRect = new ImageRect {X = dstX, Y = dstY, Width = bitmap.PixelWidth, Height = bitmap.PixelHeight};
            if (!dstRect.HasSpace)
            {
                return;
            }
            // Each axis is checked separately, so the exception names the coordinate that is out
            // of range.
            if (dstX < 0 || dstRect.Right > _pixelWidth)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstX));
            }
            if (dstY < 0 || dstRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstY));
            }
            // Pixels are copied byte for byte, so the formats must match exactly and alpha is left
            // as it is.
            if (_pixelFormat != bitmap._pixelFormat)
            {
                throw new FormatException("Pixel format of the source bitmap does not match the format of the target bitmap.");
            }
            int pixelFormatSize = _bitsPerPixel[(int)_pixelFormat];
            if ((dstX * pixelFormatSize % 8) != 0)
            {
                throw new ArgumentException("Unable to import the image fragment with given X offset.", nameof(dstX));
            }
            // The source is locked whole, and the target only over dstRect, whose pointer starts
            // at (dstX, dstY).
            using (C1.Util.DX.WIC.BitmapLock srcLock = bitmap._bitmap!.Lock(IntPtr.Zero, BitmapLockFlags.Read))
            {
                using (C1.Util.DX.WIC.BitmapLock dstLock = _bitmap.Lock((IntPtr)(&dstRect), BitmapLockFlags.Write))
                {
                    IntPtr srcData = srcLock.GetDataPointer();
                    int srcStride = srcLock.GetStride();
                    IntPtr dstData = dstLock.GetDataPointer();
                    int dstStride = dstLock.GetStride();
                    int lineWidthInBytes = (dstRect.Width * pixelFormatSize + 7) >> 3;
                    for (int row = 0; row < dstRect.Height; row++)
                    {
                        DXUtil.CopyMemory(dstData, srcData, lineWidthInBytes);
                        srcData += srcStride;
                        dstData += dstStride;
                    }
                }
            }
        }
        #endregion

        #region ** from Byte Array
        /// <summary>
        /// Imports pixel data from a byte array to the image, allocating new memory.
        /// </summary>
        /// <param name="bytes">Source byte array with pixel data.</param>
        /// <param name="width">New image width in pixels.</param>
        /// <param name="height">New image height in pixels.</param>
        /// <param name="pixelFormat">New image pixel format.</param>
        /// <remarks>
        /// The size of the byte array must equal <c>((<paramref name="width"/> * bitsPerPixel(<paramref name="pixelFormat"/>) + 7) >> 3 * <paramref name="height"/>)</c>.
        /// If an image has already been loaded or created with this instance of <see cref="C1Bitmap"/>,
        /// it is discarded.
        /// Horizontal and vertical resolutions of the image are set to 96 DPI.
        /// To change them, use the <see cref="SetDpi(double, double)"/> method.
        /// The source pixel data is copied to the buffer of the image completely -- 
        /// if you work with a part of it, you have to copy it prior to importing.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public unsafe void Import(byte[] bytes, int width, int height, PixelFormat pixelFormat)
        {
            // The old image is discarded first; a zero or negative size then leaves this instance
            // empty without an error.
            DiscardImage();
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // The array must hold exactly one packed row per line. For example, width 10, height 3
            // in Format4bppIndexed needs 5 * 3 = 15 bytes. Unknown gives 0 bytes per row: a
            // non-empty array then fails this check, and an empty one fails in PixelFormatToGuid.
            int lineWidthInBytes = (width * _bitsPerPixel[(int)pixelFormat] + 7) >> 3;
            if (bytes.Length != lineWidthInBytes * height)
            {
                throw new ArgumentException("Incorrect size of the source byte array.", nameof(bytes));
            }
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(width, height, PixelFormatToGuid(pixelFormat), BitmapCreateCacheOption.OnLoad);
            try
            {
                // Raw pixel data carries no resolution, so 96 DPI is used.
                bmp.SetResolution(96.0, 96.0);
                using (C1.Util.DX.WIC.BitmapLock rlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                {
                    IntPtr rdata = rlock.GetDataPointer();
                    int rstride = rlock.GetStride();
                    fixed (byte* pBytes = bytes)
                    {
                        IntPtr wdata = (IntPtr)pBytes;
                        // Source rows are packed, and target rows follow the bitmap stride.
                        for (int row = 0; row < height; row++)
                        {
                            DXUtil.CopyMemory(rdata, wdata, lineWidthInBytes);
                            wdata += lineWidthInBytes;
                            rdata += rstride;
                        }
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }
            _bitmap = bmp;
            UpdateImage(bmp);
        }

        /// <summary>
        /// Imports pixel data from a byte array to the image, allocating new memory.
        /// </summary>
        /// <param name="bytes">Source byte array with pixel data.</param>
        /// <param name="stride">The stride according to which each line of the image is stored in the byte array, in bytes.</param>
        /// <param name="width">New image width in pixels.</param>
        /// <param name="height">New image height in pixels.</param>
        /// <param name="pixelFormat">New image pixel format.</param>
        /// <remarks>
        /// The stride should be equal or greater than the (<c><paramref name="width"/> * bitsPerPixel(<paramref name="pixelFormat"/>) + 7) >> 3</c>.
        /// The size of the byte array must equal the (<paramref name="stride"/> * <paramref name="height"/>).
        /// If an image has already been loaded or created with this instance of <see cref="C1Bitmap"/>,
        /// it is discarded.
        /// Horizontal and vertical resolutions of the image are set to 96 DPI.
        /// To change them, use the SetDpi (double, double) method.
        /// The source pixel data is copied to the buffer of the image completely --
        /// if you work with a part of it, you have to copy it prior to importing.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// To find out the minimum required source byte array size, you can use the GetImageStride method.
        /// </remarks>
        /// <seealso cref="GetImageStride"/>
        public unsafe void Import(byte[] bytes, int stride, int width, int height, PixelFormat pixelFormat)
        {
            DiscardImage();
            if (width <= 0 || height <= 0)
            {
                return;
            }
            // The length must be exactly stride * height, padding after the last row included. A
            // stride of 12 with height 3 needs 36 bytes even when each row uses only 9.
            if (bytes.Length != stride * height)
            {
                throw new ArgumentException("Incorrect size of the source byte array.", nameof(bytes));
            }
            int lineWidthInBytes = (width * _bitsPerPixel[(int)pixelFormat] + 7) >> 3;
            if (stride < lineWidthInBytes)
            {
                throw new ArgumentException("The stride is less than the width of an image line.", nameof(stride));
            }
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(width, height, PixelFormatToGuid(pixelFormat), BitmapCreateCacheOption.OnLoad);
            try
            {
                bmp.SetResolution(96.0, 96.0);
                using (C1.Util.DX.WIC.BitmapLock rlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                {
                    IntPtr rdata = rlock.GetDataPointer();
                    int rstride = rlock.GetStride();
                    fixed (byte* pBytes = bytes)
                    {
                        IntPtr wdata = (IntPtr)pBytes;
                        for (int row = 0; row < height; row++)
                        {
                            DXUtil.CopyMemory(rdata, wdata, lineWidthInBytes);
                            // Only lineWidthInBytes are read from each source row; the rest of the
                            // stride is skipped.
                            wdata += stride;
                            rdata += rstride;
                        }
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }
            _bitmap = bmp;
            UpdateImage(bmp);
        }

        /// <summary>
        /// Imports pixel data from a byte array to the image as a fragment.
        /// </summary>
        /// <param name="bytes">Source byte array with pixel data.</param>
        /// <param name="dstRect">A <see cref="ImageRect" /> structure that specifies the target image fragment.</param>
        /// <remarks>
        /// The size of the destination fragment must match the <paramref name="bytes"/> array size.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        /// <seealso cref="Import(byte[], int, int, C1.WPF.Bitmap.PixelFormat)"/>
        /// <seealso cref="Import(byte[], int, int, int, C1.WPF.Bitmap.PixelFormat)"/>
        /// <seealso cref="PixelFormatToGuid"/>
        /// <seealso cref="BitsPerPixel"/>
        public unsafe void ImportAsFragment(byte[] bytes, ImageRect dstRect)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            if (!dstRect.HasSpace)
            {
                return;
            }
            if (dstRect.X < 0 || dstRect.Y < 0 || dstRect.Right > _pixelWidth || dstRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstRect));
            }
            int pixelFormatSize = _bitsPerPixel[(int)_pixelFormat];
            if ((dstRect.X * pixelFormatSize % 8) != 0)
            {
                throw new ArgumentException("Unable to import the image fragment with given X offset.", nameof(dstRect));
            }
            // The source bytes are packed rows of the fragment. For example, a 6 by 2 fragment at
            // 24 bits needs 18 * 2 = 36 bytes.
            int lineWidthInBytes = (dstRect.Width * pixelFormatSize + 7) >> 3;
            if (bytes.Length != lineWidthInBytes * dstRect.Height)
            {
                throw new ArgumentException("Incorrect size of the source byte array.", nameof(bytes));
            }
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock((IntPtr)(&dstRect), BitmapLockFlags.Write))
            {
                IntPtr bmpData = bmpLock.GetDataPointer();
                int bmpStride = bmpLock.GetStride();
                fixed (byte* pBytes = bytes)
                {
                    IntPtr bufPtr = (IntPtr)pBytes;
                    for (int row = 0; row < dstRect.Height; row++)
                    {
                        DXUtil.CopyMemory(bmpData, bufPtr, lineWidthInBytes);
                        bufPtr += lineWidthInBytes;
                        bmpData += bmpStride;
                    }
                }
            }
        }
        #endregion

        #region ** from pointer
        /// <summary>
        /// Imports pixel data from a memory buffer to the image, allocating new memory.
        /// </summary>
        /// <param name="srcPtr">The pointer to the buffer to copy source bits from.</param>
        /// <param name="width">New image width in pixels.</param>
        /// <param name="height">New image height in pixels.</param>
        /// <param name="pixelFormat">New image pixel format.</param>
        /// <remarks>
        /// If an image has already been loaded or created with this instance of <see cref="C1Bitmap"/>,
        /// it is discarded.
        /// Horizontal and vertical resolutions of the image are set to 96 DPI.
        /// To change them, use the <see cref="SetDpi(double, double)"/> method.
        /// The source pixel data is copied to the buffer of the image completely -- 
        /// if you work with a part of it, you have to copy it prior to importing.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public void Import(IntPtr srcPtr, int width, int height, PixelFormat pixelFormat)
        {
            DiscardImage();
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // The buffer size cannot be checked. It must hold at least lineWidthInBytes * height
            // packed bytes; width 4 at 24 bits with height 2 reads 12 * 2 = 24 bytes.
            int lineWidthInBytes = (width * _bitsPerPixel[(int)pixelFormat] + 7) >> 3;
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(width, height, PixelFormatToGuid(pixelFormat), BitmapCreateCacheOption.OnLoad);
            try
            {
                bmp.SetResolution(96.0, 96.0);
                using (C1.Util.DX.WIC.BitmapLock rlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                {
                    IntPtr rdata = rlock.GetDataPointer();
                    int rstride = rlock.GetStride();
                    for (int row = 0; row < height; row++)
                    {
                        DXUtil.CopyMemory(rdata, srcPtr, lineWidthInBytes);
                        // srcPtr is a by-value copy, so advancing it does not affect the caller's
                        // pointer.
                        srcPtr += lineWidthInBytes;
                        rdata += rstride;
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }
            _bitmap = bmp;
            UpdateImage(bmp);
        }

        /// <summary>
        /// Imports pixel data from a memory buffer to the image, allocating new memory.
        /// </summary>
        /// <param name="srcPtr">The pointer to the buffer to copy source bits from.</param>
        /// <param name="stride">The stride according to which each line of the image is stored in the source buffer, in bytes.</param>
        /// <param name="width">New image width in pixels.</param>
        /// <param name="height">New image height in pixels.</param>
        /// <param name="pixelFormat">New image pixel format.</param>
        /// <remarks>
        /// The stride must be equal or greater than the (<c><paramref name="width"/> * bitsPerPixel(<paramref name="pixelFormat"/>) + 7) >> 3</c>.
        /// The source buffer size must equal the (<paramref name="stride"/> * <paramref name="height"/>).
        /// If an image has already been loaded or created with this instance of <see cref="C1Bitmap"/>,
        /// it is discarded.
        /// Horizontal and vertical resolutions of the image are set to 96 DPI.
        /// To change them, use the <see cref="SetDpi(double, double)"/> method.
        /// The source pixel data is copied to the buffer of the image completely -- 
        /// if you work with a part of it, you have to copy it prior to importing.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public void Import(IntPtr srcPtr, int stride, int width, int height, PixelFormat pixelFormat)
        {
            DiscardImage();
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // In total (height - 1) * stride + lineWidthInBytes bytes are read. With stride 16,
            // width 4 at 24 bits and height 2, that is 16 + 12 = 28 bytes.
            int lineWidthInBytes = (width * _bitsPerPixel[(int)pixelFormat] + 7) >> 3;
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(width, height, PixelFormatToGuid(pixelFormat), BitmapCreateCacheOption.OnLoad);
            try
            {
                bmp.SetResolution(96.0, 96.0);
                using (C1.Util.DX.WIC.BitmapLock rlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                {
                    IntPtr rdata = rlock.GetDataPointer();
                    int rstride = rlock.GetStride();
                    for (int row = 0; row < height; row++)
                    {
                        DXUtil.CopyMemory(rdata, srcPtr, lineWidthInBytes);
                        srcPtr += stride;
                        rdata += rstride;
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }
            _bitmap = bmp;
            UpdateImage(bmp);
        }

        /// <summary>
        /// Imports pixel data from a memory buffer as a fragment of the existing image.
        /// </summary>
        /// <param name="srcPtr">The pointer to the buffer to copy source bits from.</param>
        /// <param name="dstRect">A <see cref="ImageRect"/> structure that specifies the target image fragment.</param>
        /// <remarks>
        /// The size of the destination fragment must equal to the corresponding source buffer size.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        /// <seealso cref="Import(IntPtr, int, int, C1.WPF.Bitmap.PixelFormat)"/>
        /// <seealso cref="Import(IntPtr, int, int, int, C1.WPF.Bitmap.PixelFormat)"/>
        /// <seealso cref="PixelFormatToGuid"/>
        /// <seealso cref="BitsPerPixel"/>
        public unsafe void ImportAsFragment(IntPtr srcPtr, ImageRect dstRect)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            if (!dstRect.HasSpace)
            {
                return;
            }
            if (dstRect.X < 0 || dstRect.Y < 0 || dstRect.Right > _pixelWidth || dstRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstRect));
            }
            int pixelFormatSize = _bitsPerPixel[(int)_pixelFormat];
            if ((dstRect.X * pixelFormatSize % 8) != 0)
            {
                throw new ArgumentException("Unable to import the image fragment with given X offset.", nameof(dstRect));
            }
            // Reads lineWidthInBytes * height packed bytes from srcPtr.
            int lineWidthInBytes = (dstRect.Width * pixelFormatSize + 7) >> 3;
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock((IntPtr)(&dstRect), BitmapLockFlags.Write))
            {
                IntPtr bmpData = bmpLock.GetDataPointer();
                int bmpStride = bmpLock.GetStride();
                for (int row = 0; row < dstRect.Height; row++)
                {
                    DXUtil.CopyMemory(bmpData, srcPtr, lineWidthInBytes);
                    srcPtr += lineWidthInBytes;
                    bmpData += bmpStride;
                }
            }
        }
        #endregion

        #region ** from WriteableBitmap
        /// <summary>
        /// Imports pixel data from a WriteableBitmap.
        /// </summary>
        /// <param name="writeableBitmap">The source <see cref="WriteableBitmap"/>.</param>
        /// <remarks>
        /// If an image has already been loaded or created with this instance of <see cref="C1Bitmap"/>,
        /// it is discarded.
        /// The source pixel data is copied to the buffer of the image completely -- 
        /// if you work with a part of it, you have to copy it prior to importing.
        /// Image export and import operations are only supported for images
        /// whose pixel format and width are aligned to whole bytes
        /// (for example, for pixel format Format1bppIndexed image width should be a multiple of 8).
        /// </remarks>
        public unsafe void Import(WriteableBitmap writeableBitmap)
        {
            DiscardImage();
            int w = writeableBitmap.PixelWidth;
            int h = writeableBitmap.PixelHeight;
            // A WPF format without an equivalent gives Unknown. PixelFormatToGuid then throws
            // before any bitmap is created, and by then the instance is already empty.
            PixelFormat pf = FromWPFPixelFormat(writeableBitmap.Format);
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(w, h, PixelFormatToGuid(pf), BitmapCreateCacheOption.OnLoad);
            try
            {
                // The DPI is taken from the WriteableBitmap rather than set to 96.
                bmp.SetResolution(writeableBitmap.DpiX, writeableBitmap.DpiY);
                switch (pf)
                {
                    case PixelFormat.Format1bppIndexed:
                    case PixelFormat.Format2bppIndexed:
                    case PixelFormat.Format4bppIndexed:
                    case PixelFormat.Format8bppIndexed:
                        // For indexed formats, the WPF palette is converted to a native one and
                        // attached before the pixels are copied. If the source has no palette,
                        // none is set.
                        BitmapPalette palette = writeableBitmap.Palette;
                        if (palette != null)
                        {
                            Palette tempPalette = new Palette();
                            IList<System.Windows.Media.Color> wColors = palette.Colors;
                            for (int i = 0; i < wColors.Count; i++)
                            {
                                tempPalette.Colors.Add(new PaletteColor(wColors[i]));
                            }
                            C1.Util.DX.WIC.Palette nativePalette = _factory.CreatePalette();
                            try
                            {
                                tempPalette.SetNativePalette(nativePalette);
                                bmp.SetPalette(nativePalette);
                            }
                            finally
                            {
                                // The native palette is a temporary and is released whether or not
                                // SetPalette succeeds.
                                nativePalette.Dispose();
                            }
                        }
                        break;
                }
                // Rows are read straight from the back buffer at its own stride.
                IntPtr alphaPixels = writeableBitmap.BackBuffer;
                int alphaPixelsStride = writeableBitmap.BackBufferStride;
                using (C1.Util.DX.WIC.BitmapLock rlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                {
                    IntPtr rdata = rlock.GetDataPointer();
                    int rstride = rlock.GetStride();
                    int lineWidthInBytes = (w * _bitsPerPixel[(int)pf] + 7) >> 3;
                    for (int row = 0; row < h; row++)
                    {
                        DXUtil.CopyMemory(rdata, alphaPixels, lineWidthInBytes);
                        alphaPixels += alphaPixelsStride;
                        rdata += rstride;
                    }
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }

            _bitmap = bmp;
            UpdateImage(_bitmap);
        }

        /// <summary>
        /// Imports pixel data from a WriteableBitmap as a fragment of the existing image.
        /// </summary>
        /// <param name="writeableBitmap">The source <see cref="WriteableBitmap"/>.</param>
        /// <param name="dstX">X position of the destination fragment.</param>
        /// <param name="dstY">Y position of the destination fragment.</param>
        /// <remarks>
        /// The pixel format of the source and the target image should match.
        /// The destination fragment size equals the size of the source buffer.
        /// </remarks>
        public unsafe void ImportAsFragment(WriteableBitmap writeableBitmap, int dstX, int dstY)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            ImageRect dstRect = new ImageRect
            {
                X = dstX,
                Y = dstY,
                Width = writeableBitmap.PixelWidth,
                Height = writeableBitmap.PixelHeight
            };
            if (!dstRect.HasSpace)
            {
                return;
            }
            if (dstX < 0 || dstRect.Right > _pixelWidth)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstX));
            }
            if (dstY < 0 || dstRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstY));
            }
            // An image format with no WPF equivalent maps to Default and never matches, so such
            // images cannot take fragments from a WriteableBitmap.
            if (ToWPFPixelFormat(_pixelFormat) != writeableBitmap.Format)
            {
                throw new FormatException("Pixel format of the source WriteableBitmap does not match the format of the target image.");
            }
            int pixelFormatSize = _bitsPerPixel[(int)_pixelFormat];
            if ((dstX * pixelFormatSize % 8) != 0)
            {
                throw new ArgumentException("Unable to import the image fragment with given X offset.", nameof(dstX));
            }
            IntPtr sourceBits = writeableBitmap.BackBuffer;
            int sourceStride = writeableBitmap.BackBufferStride;
            using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock((IntPtr)(&dstRect), BitmapLockFlags.Write))
            {
                IntPtr bmpData = bmpLock.GetDataPointer();
                int bmpStride = bmpLock.GetStride();
                int lineWidthInBytes = (dstRect.Width * pixelFormatSize + 7) >> 3;
                for (int row = 0; row < dstRect.Height; row++)
                {
                    DXUtil.CopyMemory(bmpData, sourceBits, lineWidthInBytes);
                    sourceBits += sourceStride;
                    bmpData += bmpStride;
                }
            }
        }
        #endregion

        #region ** from Direct2D.Bitmap1
        /// <summary>
        /// Imports pixel data from a <see cref="Bitmap1" />. The <see cref="Bitmap1"/> must be created with
        /// <see cref="BitmapOptions.CpuRead"/> option.
        /// </summary>
        /// <param name="d2dBitmap">The source <see cref="Bitmap1"/>.</param>
        public void Import(Bitmap1 d2dBitmap)
        {
            // The old image is discarded before the checks, so a rejected source still leaves this
            // instance empty.
            DiscardImage();
            // Map needs CpuRead. A bitmap without it has to go through the overload that copies by
            // way of a DeviceContext.
            if ((d2dBitmap.GetOptions() & BitmapOptions.CpuRead) == 0)
            {
                throw new FormatException("For D2D.Bitmap1 without D2D.BitmapOptions.CpuRead flag use the Import method that accepts D2D.DeviceContext.");
            }

            PixelFormat pixelFormat = PixelFormatFromPixelFormat(d2dBitmap.GetPixelFormat());
            if (pixelFormat == PixelFormat.Unknown)
            {
                throw new FormatException("Incompatible pixel format of the source D2D.Bitmap1.");
            }
            Util.DX.Size2L size = d2dBitmap.GetPixelSize();
            C1.Util.DX.WIC.Bitmap bmp = _factory.CreateBitmap(size.Width, size.Height, PixelFormatToGuid(pixelFormat), BitmapCreateCacheOption.OnLoad);
            float dpiX = 0, dpiY = 0;
            MappedRectangle data = default;
            try
            {
                d2dBitmap.GetDpi(ref dpiX, ref dpiY);
                bmp.SetResolution(dpiX, dpiY);
                // Unmap runs in finally, so the source is not left mapped if a copy fails.
                d2dBitmap.Map(MapOptions.Read, ref data);
                try
                {
                    using (C1.Util.DX.WIC.BitmapLock rlock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                    {
                        IntPtr rdata = rlock.GetDataPointer();
                        int rstride = rlock.GetStride();
                        // No rounding up is needed here, because every format
                        // PixelFormatFromPixelFormat returns has 8 or 32 bits per pixel. For
                        // example, width 5 at 32 bits gives 160 >> 3 = 20 bytes.
                        int lineWidthInBytes = (size.Width * _bitsPerPixel[(int)pixelFormat]) >> 3;
                        IntPtr wdata = data.Bits;
                        for (int row = 0; row < size.Height; row++)
                        {
                            DXUtil.CopyMemory(rdata, wdata, lineWidthInBytes);
                            // Source rows follow the mapped pitch, and target rows follow the WIC
                            // stride.
                            wdata += data.Pitch;
                            rdata += rstride;
                        }
                    }
                }
                finally
                {
                    d2dBitmap.Unmap();
                }
            }
            catch
            {
                bmp.Dispose();
                throw;
            }
            _bitmap = bmp;
            UpdateImage(bmp);
        }

        /// <summary>
        /// Imports pixel data from a fragment of a <see cref="Bitmap1" />.
        /// </summary>
        /// <param name="d2dBitmap">The source <see cref="Bitmap1"/>.</param>
        /// <param name="context">
        /// A <see cref="DeviceContext"/> defining the device, which is used to copy the source
        /// <paramref name="d2dBitmap"/>. 
        /// </param>
        /// <param name="srcRect">Source rectangle of the <paramref name="d2dBitmap"/> to copy.</param>
        public void Import(Bitmap1 d2dBitmap, Util.DX.Direct2D.DeviceContext context, Util.DX.RectL srcRect)
        {
            DiscardImage();
            // An empty rectangle returns after the discard, leaving this instance empty.
            if (!srcRect.HasSpace)
            {
                return;
            }
            Util.DX.Size2L srcSize = d2dBitmap.GetPixelSize();
            if (srcRect.Left < 0 || srcRect.Right > srcSize.Width ||
                srcRect.Top < 0 || srcRect.Bottom > srcSize.Height)
            {
                throw new ArgumentException("Incorrect position of the source rectangle.", nameof(srcRect));
            }
            Util.DX.Direct2D.PixelFormat d2dPixelFormat = d2dBitmap.GetPixelFormat();
            PixelFormat pixelFormat = PixelFormatFromPixelFormat(d2dPixelFormat);
            if (pixelFormat == PixelFormat.Unknown)
            {
                throw new FormatException("Incompatible pixel format of the source D2D.Bitmap1.");
            }
            float dpiX = 0, dpiY = 0;
            d2dBitmap.GetDpi(ref dpiX, ref dpiY);
            // The temporary bitmap has the source's format and DPI but adds CpuRead, so it can be
            // mapped whatever options the source was created with. Direct2D requires CannotDraw
            // together with CpuRead.
            BitmapProperties1 properties = new BitmapProperties1(
                d2dPixelFormat, dpiX, dpiY, BitmapOptions.CannotDraw | BitmapOptions.CpuRead); 
            using (Bitmap1 temp = Bitmap1.Create(context, new Util.DX.Size2L(srcRect.Width, srcRect.Height),
                    properties))
            {
                // Copies srcRect of the source to (0, 0) of the temporary, so row 0 of the mapped
                // data is the top row of the rectangle.
                temp.CopyFromBitmap(d2dBitmap, srcRect);
                // Declared outside the try so the catch can dispose it. It is still null only if
                // CreateBitmap itself threw.
                C1.Util.DX.WIC.Bitmap? bmp = null;
                try
                {
                    bmp = _factory.CreateBitmap(srcRect.Width, srcRect.Height, PixelFormatToGuid(pixelFormat),
                        BitmapCreateCacheOption.OnLoad);
                    bmp.SetResolution(dpiX, dpiY);
                    MappedRectangle dstBits = default;
                    temp.Map(MapOptions.Read, ref dstBits);
                    try
                    {
                        using (C1.Util.DX.WIC.BitmapLock bitmapLock = bmp.Lock(IntPtr.Zero, BitmapLockFlags.Write))
                        {
                            IntPtr bitmapData = bitmapLock.GetDataPointer();
                            int bmpStride = bitmapLock.GetStride();
                            int lineWidthInBytes = (srcRect.Width * _bitsPerPixel[(int)pixelFormat]) >> 3;
                            IntPtr rdata = dstBits.Bits;
                            for (int row = 0; row < srcRect.Height; row++)
                            {
                                DXUtil.CopyMemory(bitmapData, rdata, lineWidthInBytes);
                                rdata += dstBits.Pitch;
                                bitmapData += bmpStride;
                            }
                        }
                    }
                    finally
                    {
                        temp.Unmap();
                    }
                }
                catch
                {
                    bmp?.Dispose();
                    throw;
                }
                // Assigned after Unmap and before the using block disposes the temporary. The WIC
                // bitmap holds its own copy of the pixels.
                _bitmap = bmp;
                UpdateImage(bmp);
            }
        }

        /// <summary>
        /// Imports pixel data from a <see cref="Bitmap1" /> as a fragment of the existing image.
        /// </summary>
        /// <param name="d2dBitmap">The source <see cref="Bitmap1"/>.</param>
        /// <param name="context">
        /// A <see cref="DeviceContext"/> defining the device, which is used to copy the source
        /// <paramref name="d2dBitmap"/>. 
        /// </param>
        /// <param name="srcRect">Source rectangle of the <paramref name="d2dBitmap"/> to copy.</param>
        /// <param name="dstX">X position of the destination fragment.</param>
        /// <param name="dstY">Y position of the destination fragment.</param>
        public unsafe void ImportAsFragment(Bitmap1 d2dBitmap, Util.DX.Direct2D.DeviceContext context, 
            Util.DX.RectL srcRect, int dstX, int dstY)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // The destination size is taken from srcRect, and the position from dstX and dstY.
            ImageRect dstRect = new ImageRect { X = dstX, Y = dstY, Width = srcRect.Width, Height = srcRect.Height };
            if (!dstRect.HasSpace)
            {
                return;
            }
            Util.DX.Size2L srcSize = d2dBitmap.GetPixelSize();
            if (srcRect.Left < 0 || srcRect.Right > srcSize.Width ||
                srcRect.Top < 0 || srcRect.Bottom > srcSize.Height)
            {
                throw new ArgumentException("Incorrect position of the source rectangle.", nameof(srcRect));
            }
            if (dstRect.X < 0 || dstRect.Right > _pixelWidth)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstX));
            }
            if (dstRect.Y < 0 || dstRect.Bottom > _pixelHeight)
            {
                throw new ArgumentException("Incorrect position of the destination rectangle.", nameof(dstY));
            }
            Util.DX.Direct2D.PixelFormat d2dPixelFormat = d2dBitmap.GetPixelFormat();
            PixelFormat pixelFormat = PixelFormatFromPixelFormat(d2dPixelFormat);
            // Bytes are copied unchanged, so the formats must match exactly. An unrecognized
            // Direct2D format gives Unknown and is rejected here.
            if (pixelFormat != _pixelFormat)
            {
                throw new FormatException("Pixel format of the source D2D.Bitmap1 does not match the format of the target image.");
            }
            float dpiX = 0, dpiY = 0;
            d2dBitmap.GetDpi(ref dpiX, ref dpiY);
            BitmapProperties1 properties = new BitmapProperties1(
                d2dPixelFormat, dpiX, dpiY, BitmapOptions.CannotDraw | BitmapOptions.CpuRead);
            // Same approach as Import: the source area is first copied into a CPU-readable
            // temporary bitmap, which is then mapped.
            using (Bitmap1 temp = Bitmap1.Create(context, new Util.DX.Size2L(dstRect.Width, dstRect.Height),
                    properties))
            {
                temp.CopyFromBitmap(d2dBitmap, srcRect);
                MappedRectangle dstBits = default;
                temp.Map(MapOptions.Read, ref dstBits);
                try
                {
                    using (C1.Util.DX.WIC.BitmapLock bmpLock = _bitmap.Lock((IntPtr)(&dstRect), BitmapLockFlags.Write))
                    {
                        IntPtr bmpData = bmpLock.GetDataPointer();
                        int bmpStride = bmpLock.GetStride();
                        // No rounding is needed for the same reason as in Import: the matched
                        // formats are 8 or 32 bits per pixel.
                        int lineWidthInBytes = (dstRect.Width * _bitsPerPixel[(int)pixelFormat]) >> 3;
                        IntPtr rdata = dstBits.Bits;
                        for (int row = 0; row < dstRect.Height; row++)
                        {
                            DXUtil.CopyMemory(bmpData, rdata, lineWidthInBytes);
                            rdata += dstBits.Pitch;
                            bmpData += bmpStride;
                        }
                    }
                }
                finally
                {
                    temp.Unmap();
                }
            }
        }

        /// <summary>
        /// Only four DXGI formats are recognized; everything else gives Unknown. For B8G8R8A8 and
        /// R8G8B8A8, any alpha mode other than premultiplied maps to the 32-bit format without
        /// alpha. Straight alpha values are then carried in the fourth byte, but the format treats
        /// that byte as unused.
        /// </summary>
        private static PixelFormat PixelFormatFromPixelFormat(Util.DX.Direct2D.PixelFormat d2dPixelFormat)
        {
            PixelFormat pixelFormat = PixelFormat.Unknown;
            switch (d2dPixelFormat.Format)
            {
                case Util.DX.DXGI.Format.B8G8R8A8_UNorm:
                    if (d2dPixelFormat.AlphaMode == AlphaMode.Premultiplied)
                    {
                        pixelFormat = PixelFormat.Format32bppPBGRA;
                    }
                    else
                    {
                        pixelFormat = PixelFormat.Format32bppBGR;
                    }
                    break;
                case Util.DX.DXGI.Format.R8G8B8A8_UNorm:
                    if (d2dPixelFormat.AlphaMode == AlphaMode.Premultiplied)
                    {
                        pixelFormat = PixelFormat.Format32bppPRGBA;
                    }
                    else
                    {
                        pixelFormat = PixelFormat.Format32bppRGB;
                    }
                    break;
                case Util.DX.DXGI.Format.A8_UNorm:
                    pixelFormat = PixelFormat.Format8bppAlpha;
                    break;
                case Util.DX.DXGI.Format.B8G8R8X8_UNorm:
                    pixelFormat = PixelFormat.Format32bppBGR;
                    break;
            }
            return pixelFormat;
        }
        #endregion
        #endregion

        #region ** Palette
        /// <summary>
        /// Creates a palette with a given set of predefined colors.
        /// </summary>
        /// <param name="paletteType">Type of the palette to create.</param>
        /// <param name="addTransparentColor">A value indicating whether the palette should contain transparent color.</param>
        /// <returns>The <see cref="Palette"/> object.</returns>
        public Palette CreatePredefinedPalette(PaletteType paletteType, bool addTransparentColor)
        {
            Palette? tempPalette = null;
            // The native palette lives only for this call; the returned Palette holds a copy of
            // its colors.
            Util.DX.WIC.Palette nativePalette = _factory.CreatePalette();
            try
            {
                nativePalette.Initialize(paletteType, addTransparentColor);
                tempPalette = new Palette(nativePalette);
            }
            finally
            {
                nativePalette.Dispose();
            }
            return tempPalette;
        }

        /// <summary>
        /// Creates a new palette from the colors that are represented in the loaded or created with this instance
        /// of <see cref="C1Bitmap"/>.
        /// </summary>
        /// <param name="colorCount">Maximum number of colors to have in the new palette.</param>
        /// <param name="addTransparentColor">A value indicating whether the new palette should contain transparent color.</param>
        /// <returns>The <see cref="Palette"/> object.</returns>
        public Palette CreatePaletteFromBitmap(int colorCount, bool addTransparentColor)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            Palette? tempPalette = null;
            Util.DX.WIC.Palette nativePalette = _factory.CreatePalette();
            try
            {
                // Colors are chosen from the current pixels, and colorCount is an upper bound on
                // the number of entries.
                nativePalette.Initialize(_bitmap, colorCount, addTransparentColor);
                tempPalette = new Palette(nativePalette);
            }
            finally
            {
                nativePalette.Dispose();
            }
            return tempPalette;
        }

        /// <summary>
        /// Gets the palette of the loaded or created with this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        /// <returns>The <see cref="Palette"/> object, representing palette of this image.</returns>
        /// <remarks>
        /// If the pixel format of the image does not require palettes (for example, for image with Format32bppBGR format),
        /// this method returns null.
        /// </remarks>
        public Palette? GetPalette()
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            Palette? tempPalette = null;
            Util.DX.WIC.Palette nativePalette = _factory.CreatePalette();
            try
            {
                // CopyPalette returns false when the bitmap has no palette, as with a
                // Format32bppBGR image, and the method then returns null.
                if(_bitmap.CopyPalette(nativePalette, true))
                {
                    tempPalette = new Palette(nativePalette);
                }
            }
            finally
            {
                nativePalette.Dispose();
            }
            return tempPalette;
        }

        /// <summary>
        /// Sets the palette of the loaded or created with this instance of <see cref="C1Bitmap"/>.
        /// </summary>
        /// <param name="palette">The <see cref="Palette"/> object.</param>
        /// <remarks>
        /// If an image has already been loaded into this instance, its memory is reused. 
        /// </remarks>
        public void SetPalette(Palette palette)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            Util.DX.WIC.Palette nativePalette = _factory.CreatePalette();
            try
            {
                // For non-Custom palettes only PaletteType and HasAlpha matter, and the native
                // temporary is released afterwards in any case.
                palette.SetNativePalette(nativePalette);
                _bitmap.SetPalette(nativePalette);
            }
            finally
            {
                nativePalette.Dispose();
            }
        }
        #endregion

        #region ** PixelFormat

        /// <summary>
        /// Gets the pixel size (in bits) of the specified pixel format.
        /// </summary>
        /// <param name="pixelFormat">The pixel format of the image.</param>
        /// <returns>The pixel size of the pixel format in bits.</returns>
        /// <remarks>
        /// When exporting and importing bitmaps, only byte-aligned images can be processed.
        /// Hence, before using the <paramref name="pixelFormat"/> value pixel sizes which are not multiples
        /// of eight bits per pixel should be checked.
        /// </remarks>
        public static int BitsPerPixel(PixelFormat pixelFormat)
        {
            // Unknown gives 0, and a value outside the enum throws IndexOutOfRangeException.
            return _bitsPerPixel[(int)pixelFormat];
        }
        #endregion

        #region ** Predefined Guids and Formats
        /// <summary>
        /// Converts the specified pixel format to GUID.
        /// </summary>
        /// <param name="pixelFormat">The image pixel format.</param>
        /// <returns>The respective GUID.</returns>
        public static System.Guid PixelFormatToGuid(PixelFormat pixelFormat)
        {
            int fmt = (int)pixelFormat;
            // Unknown is rejected because its slot holds Guid.Empty.
            if (fmt == 0)
            {
                throw new ArgumentException("No GUID for Unknown pixel format.");
            }
            return _pixelFormatGuids[fmt];
        }

        /// <summary>
        /// Converts the specified GUID to the pixel format.
        /// </summary>
        /// <param name="pfGuid">The image pixel format GUID.</param>
        /// <returns>The respective enum value.</returns>
        public static PixelFormat PixelFormatFromGuid(System.Guid pfGuid)
        {
            PixelFormat pixelFormat;
            // GUIDs not in the table, Guid.Empty included, give Unknown instead of throwing.
            if (_guidPixelFormats.TryGetValue(pfGuid, out pixelFormat))
            {
                return pixelFormat;
            }
            return PixelFormat.Unknown;
        }
        #endregion

        #region ** PixelFormat conversion

        /// <summary>
        /// Converts the specified pixel format to the equivalent WPF pixel format.
        /// </summary>
        /// <param name="pixelFormat">The image pixel format.</param>
        /// <returns>The equivalent WPF pixel format.</returns>
        /// <remarks>
        /// If there is no equivalent WPF pixel format for the given pixel format,
        /// this method returns the <see cref="System.Windows.Media.PixelFormats.Default"/> value.
        /// </remarks>
        public static System.Windows.Media.PixelFormat ToWPFPixelFormat(PixelFormat pixelFormat)
        {
            // Must stay in step with _wpfPixelFormats, which lists the same 25 pairs in the other
            // direction.
            switch (pixelFormat)
            {
                case PixelFormat.Format32bppBGR101010:
                    return System.Windows.Media.PixelFormats.Bgr101010;
                case PixelFormat.Format24bppBGR:
                    return System.Windows.Media.PixelFormats.Bgr24;
                case PixelFormat.Format32bppBGR:
                    return System.Windows.Media.PixelFormats.Bgr32;
                case PixelFormat.Format16bppBGR555:
                    return System.Windows.Media.PixelFormats.Bgr555;
                case PixelFormat.Format16bppBGR565:
                    return System.Windows.Media.PixelFormats.Bgr565;
                case PixelFormat.Format32bppBGRA:
                    return System.Windows.Media.PixelFormats.Bgra32;
                case PixelFormat.FormatBlackWhite:
                    return System.Windows.Media.PixelFormats.BlackWhite;
                case PixelFormat.Format32bppCMYK:
                    return System.Windows.Media.PixelFormats.Cmyk32;
                case PixelFormat.Format16bppGray:
                    return System.Windows.Media.PixelFormats.Gray16;
                case PixelFormat.Format2bppGray:
                    return System.Windows.Media.PixelFormats.Gray2;
                case PixelFormat.Format32bppGrayFloat:
                    return System.Windows.Media.PixelFormats.Gray32Float;
                case PixelFormat.Format4bppGray:
                    return System.Windows.Media.PixelFormats.Gray4;
                case PixelFormat.Format8bppGray:
                    return System.Windows.Media.PixelFormats.Gray8;
                case PixelFormat.Format1bppIndexed:
                    return System.Windows.Media.PixelFormats.Indexed1;
                case PixelFormat.Format2bppIndexed:
                    return System.Windows.Media.PixelFormats.Indexed2;
                case PixelFormat.Format4bppIndexed:
                    return System.Windows.Media.PixelFormats.Indexed4;
                case PixelFormat.Format8bppIndexed:
                    return System.Windows.Media.PixelFormats.Indexed8;
                case PixelFormat.Format32bppPBGRA:
                    return System.Windows.Media.PixelFormats.Pbgra32;
                case PixelFormat.Format128bppPRGBAFloat:
                    return System.Windows.Media.PixelFormats.Prgba128Float;
                case PixelFormat.Format64bppPRGBA:
                    return System.Windows.Media.PixelFormats.Prgba64;
                case PixelFormat.Format128bppRGBFloat:
                    return System.Windows.Media.PixelFormats.Rgb128Float;
                case PixelFormat.Format24bppRGB:
                    return System.Windows.Media.PixelFormats.Rgb24;
                case PixelFormat.Format48bppRGB:
                    return System.Windows.Media.PixelFormats.Rgb48;
                case PixelFormat.Format128bppRGBAFloat:
                    return System.Windows.Media.PixelFormats.Rgba128Float;
                case PixelFormat.Format64bppRGBA:
                    return System.Windows.Media.PixelFormats.Rgba64;
                default:
                    return System.Windows.Media.PixelFormats.Default;
            }
        }

        /// <summary>
        /// Converts the specified WPF pixel format to the equivalent pixel format.
        /// </summary>
        /// <param name="pixelFormat">The WPF pixel format.</param>
        /// <returns>The equivalent pixel format.</returns>
        /// <remarks>
        /// If there is no equivalent pixel format for the given WPF pixel format,
        /// this method returns the PixelFormat.Unknown value.
        /// </remarks>
        public static PixelFormat FromWPFPixelFormat(System.Windows.Media.PixelFormat pixelFormat)
        {
            PixelFormat result;
            if (_wpfPixelFormats.TryGetValue(pixelFormat, out result))
            {
                return result;
            }
            return PixelFormat.Unknown;
        }

        #endregion

        /// <summary>
        /// Converts the specified pixel format of this instance to the specified target pixel format,
        /// in case if the conversion is possible.
        /// </summary>
        /// <param name="pixelFormat">The target pixel format.</param>
        /// <returns>
        /// true if the conversion is possible; otherwise, false.
        /// </returns>
        /// <remarks>
        /// If an image has not been loaded into this instance of <see cref="C1Bitmap"/>, this method returns false.
        /// </remarks>
        public bool CanConvertTo(PixelFormat pixelFormat)
        {
            // Checks _hasMetadata rather than _bitmap, so it also gives an answer after
            // LoadMetadata.
            if (!_hasMetadata || pixelFormat == PixelFormat.Unknown)
            {
                return false;
            }
            using (FormatConverter converter = _factory.CreateFormatConverter())
            {
                return converter.CanConvert(_pixelFormatGuids[(int)_pixelFormat], _pixelFormatGuids[(int)pixelFormat]);
            }
        }

        #region ** Transform

        /// <summary>
        /// Applies the specified transformations to the loaded image and returns the results in a new
        /// instance of <see cref="C1Bitmap"/> class.
        /// </summary>
        /// <param name="transforms">Transforms which are applied sequentially to the specified image.</param>
        /// <returns>
        /// The <see cref="C1Bitmap"/> object representing the transformed image.
        /// </returns>
        /// <remarks>
        /// To determine whether an image is loaded into this instance of <see cref="C1Bitmap"/>, you can use
        /// the <see cref="HasImage"/> property. Also, you can get information about the loaded image
        /// (such as pixel format, width and height, DPI) using the respective properties of this class.
        /// To export the loaded image to a byte array, use the <see cref="ToByteArray()"/> method.
        /// Also, for some pixel formats (those that are supported by WPF) you can export the image to one of wpf-classes:
        /// a new WriteableBitmap object using the <see cref="ToWriteableBitmap()"/> and <see cref="ToWriteableBitmap(ImageRect)"/> methods,
        /// or to an existing WriteableBitmap object using the <see cref="ExportFragment(WriteableBitmap, ImageRect)"/> method.
        /// </remarks>
        /// <seealso cref="ToByteArray()"/>
        /// <seealso cref="ToWriteableBitmap()"/>
        /// <seealso cref="ToWriteableBitmap(ImageRect)"/>
        /// <seealso cref="ExportFragment(WriteableBitmap, ImageRect)"/>
        public C1Bitmap Transform(params BaseTransform[] transforms)
        {
            if (_bitmap == null)
            {
                throw new Exception("Image was not loaded into C1Bitmap.");
            }
            // The result shares this instance's factory. On failure it is disposed, which releases
            // its hold on that shared factory.
            C1Bitmap result = new C1Bitmap(this);
            try
            {
                // _bitmap is only the starting point of the chain and is not disposed, so this
                // image is unchanged.
                result.UpdateImage(_bitmap, null, transforms);
            }
            catch
            {
                result.Dispose();
                throw;
            }
            return result;
        }

        #endregion
        #endregion

        /// <summary>
        /// Builds _bitmap from source with the transforms applied in order, then refreshes the
        /// fields. The source object itself is never disposed here, only the intermediate results.
        /// </summary>
        private void UpdateImage(C1.Util.DX.WIC.BitmapSource source, System.Nullable<ImageRect> sourceRect, BaseTransform[]? transforms)
        {
            C1.Util.DX.WIC.BitmapSource tempSource = source;
            // A params argument passed explicitly as null gives a count of 0, so no transforms are
            // applied.
            int transformCount = transforms != null ? transforms.Length : 0;
            List<ComObject>? tempObjects = null;
            if (transformCount > 0)
            {
                tempObjects = new List<ComObject>(transformCount);
            }
            try
            {
                for (int i = 0; i < transformCount; i++)
                {
                    tempSource = transforms![i].TransformImage(_factory, tempSource);
                    tempObjects!.Add(tempSource);
                }
                // The rectangle is applied after the transforms, so its coordinates refer to the
                // transformed image, not to the decoded frame.
                if (!sourceRect.HasValue)
                {
                    // With OnLoad the pixels are copied into the new bitmap now. That lets the
                    // intermediates, and the decoder objects in Load, be released right after this
                    // call.
                    _bitmap = _factory.CreateBitmapFromSource(tempSource, BitmapCreateCacheOption.OnLoad);
                }
                else
                {
                    ImageRect sr = sourceRect.Value;
                    // This also produces a separate bitmap holding only the requested area, so the
                    // source can be released afterwards.
                    _bitmap = _factory.CreateBitmapFromSourceRect(tempSource, sr.X, sr.Y, sr.Width, sr.Height);
                }

                UpdateImage(_bitmap);
            }
            finally
            {
                if (tempObjects != null)
                {
                    for (int i = 0; i < tempObjects.Count; i++)
                    {
                        tempObjects[i].Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the fields from any BitmapSource and never touches _bitmap, which LoadMetadata
        /// relies on. A pixel format GUID missing from the table gives Unknown.
        /// </summary>
        private void UpdateImage(C1.Util.DX.WIC.BitmapSource source)
        {
            source.GetSize(ref _pixelWidth, ref _pixelHeight);
            source.GetResolution(ref _dpiX, ref _dpiY);
            _pixelFormat = PixelFormatFromGuid(source.GetPixelFormat());
            _hasMetadata = true;
        }
    }
}
