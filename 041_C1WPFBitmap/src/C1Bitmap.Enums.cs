using C1.Util.DX.WIC;

namespace C1.WPF.Bitmap
{
    /// <summary>
    /// Represents a type of the image.
    /// </summary>
    public enum ContainerFormat
    {
        /// <summary>
        /// An unknown image format.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A bitmap (.bmp) file.
        /// </summary>
        Bmp,
        /// <summary>
        /// A Graphics Interchange Format (.gif) file.
        /// </summary>
        Gif,
        /// <summary>
        /// A Windows icon (.ico) file.
        /// </summary>
        Ico,
        /// <summary>
        /// A Joint Photographic Experts Group format (.jpg) file.
        /// </summary>
        Jpeg,
        /// <summary>
        /// A JPEG extended range (.jxr) file with image and alpha channels.
        /// </summary>
        JpegXR,
        /// <summary>
        /// A Portable Network Graphics (.png) file.
        /// </summary>
        Png,
        /// <summary>
        /// A Tagged Image File Format (.tif) file.
        /// </summary>
        Tiff
    }

    /// <summary>
    /// Represents an image pixel format.
    /// </summary>
    public enum PixelFormat
    {
        /// <summary>
        /// Unknown pixel format.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 1 bits-per-pixel, with color values of 0 (black) and 1 (white).
        /// </summary>
        FormatBlackWhite,
        /// <summary>
        /// 1 bpp indexed.
        /// </summary>
        Format1bppIndexed,
        /// <summary>
        /// 2 bpp grayscale.
        /// </summary>
        Format2bppGray,
        /// <summary>
        /// 2 bpp indexed.
        /// </summary>
        Format2bppIndexed,
        /// <summary>
        /// 4 bpp grayscale.
        /// </summary>
        Format4bppGray,
        /// <summary>
        /// 4 bpp indexed.
        /// </summary>
        Format4bppIndexed,
        /// <summary>
        /// 8 bpp alpha channel.
        /// </summary>
        Format8bppAlpha,
        /// <summary>
        /// 8 bits-per-pixel, unsigned normalized, representing the blue chroma.
        /// </summary>
        Format8bppCb,
        /// <summary>
        /// 8 bits-per-pixel, unsigned normalized, representing the red chroma.
        /// </summary>
        Format8bppCr,
        /// <summary>
        /// 8 bits per pixel grayscale.
        /// </summary>
        Format8bppGray,
        /// <summary>
        /// 8 bpp indexed.
        /// </summary>
        Format8bppIndexed,
        /// <summary>
        /// 8 bits-per-pixel, unsigned normalized, representing the luminance.
        /// </summary>
        Format8bppY,
        /// <summary>
        /// 16 bpp BGR (5-5-5).
        /// </summary>
        Format16bppBGR555,
        /// <summary>
        /// 16 bpp BGR (5-6-5).
        /// </summary>
        Format16bppBGR565,
        /// <summary>
        /// 16 bpp BGRA (5-5-5-1).
        /// </summary>
        Format16bppBGRA5551,
        /// <summary>
        /// 16 bits-per-pixel, unsigned normalized, representing the blue and red chroma components.
        /// </summary>
        Format16bppCbCr,
        /// <summary>
        /// 16 bits per pixel grayscale.
        /// </summary>
        Format16bppGray,
        /// <summary>
        /// 16 bits per pixel grayscale fixed-point.
        /// </summary>
        Format16bppGrayFixedPoint,
        /// <summary>
        /// 16 bits per pixel grayscale half.
        /// </summary>
        Format16bppGrayHalf,
        /// <summary>
        /// 24 bits-per-pixel, with three 8-bit channels.
        /// </summary>
        Format24bpp3Channels,
        /// <summary>
        /// 24 bpp BGR.
        /// </summary>
        Format24bppBGR,
        /// <summary>
        /// 24 bpp RGB.
        /// </summary>
        Format24bppRGB,
        /// <summary>
        /// 32 bits-per-pixel, with three 8-bit channels and 8 bits of alpha.
        /// </summary>
        Format32bpp3ChannelsAlpha,
        /// <summary>
        /// 32 bits-per-pixel, with four 8-bit channels.
        /// </summary>
        Format32bpp4Channels,
        /// <summary>
        /// 32 bpp BGR (no alpha).
        /// </summary>
        Format32bppBGR,
        /// <summary>
        /// 32 bpp BGR (10-10-10).
        /// </summary>
        Format32bppBGR101010,
        /// <summary>
        /// 32 bpp BGRA (8-8-8-8).
        /// </summary>
        Format32bppBGRA,
        /// <summary>
        /// 32 bits per pixel CMYK.
        /// </summary>
        Format32bppCMYK,
        /// <summary>
        /// 32 bits per pixel grayscale fixed-point.
        /// </summary>
        Format32bppGrayFixedPoint,
        /// <summary>
        /// 32 bits per pixel grayscale float.
        /// </summary>
        Format32bppGrayFloat,
        /// <summary>
        /// Premultiplied 32 bpp BGRA.
        /// </summary>
        Format32bppPBGRA,
        /// <summary>
        /// Premultiplied 32 bpp RGBA.
        /// </summary>
        Format32bppPRGBA,
        /// <summary>
        /// 32 bpp RGB (no alpha).
        /// </summary>
        Format32bppRGB,
        /// <summary>
        /// 32 bpp RGBA (8-8-8-8).
        /// </summary>
        Format32bppRGBA,
        /// <summary>
        /// 32 bits, ten bits per color with two-bit alpha channel. This PixelFormat is not supported for WPF Bitmap.
        /// </summary>
        Format32bppRGBA1010102,
        /// <summary>
        /// 32 bits, ten bits per color with two-bit alpha channel.  
        /// There is a linear color gamut that goes outside of the sRGB gamut.
        /// This PixelFormat is not supported for WPF Bitmap.
        /// </summary>
        Format32bppRGBA1010102XR,
        /// <summary>
        /// 32 bits per pixel RGBE.
        /// </summary>
        Format32bppRGBE,
        /// <summary>
        /// 40 bits-per-pixel, with four 8-bit channels and 8 bits of alpha.
        /// </summary>
        Format40bpp4ChannelsAlpha,
        /// <summary>
        /// 40 bits-per-pixel, with five 8-bit channels.
        /// </summary>
        Format40bpp5Channels,
        /// <summary>
        /// 40 bits-per-pixel, with four 8 bit channels and an 8 bit alpha channel.
        /// </summary>
        Format40bppCMYKAlpha,
        /// <summary>
        /// 48 bits-per-pixel, with three 16-bit channels.
        /// </summary>
        Format48bpp3Channels,
        /// <summary>
        /// 48 bits-per-pixel, with five 16-bit channels and 16 bits of alpha.
        /// </summary>
        Format48bpp5ChannelsAlpha,
        /// <summary>
        /// 48 bits-per-pixel, with six 16-bit channels.
        /// </summary>
        Format48bpp6Channels,
        /// <summary>
        /// 48 bpp BGR.
        /// </summary>
        Format48bppBGR,
        /// <summary>
        /// 48 bpp BGR fixed-point.
        /// </summary>
        Format48bppBGRFixedPoint,
        /// <summary>
        /// 48 bits, 16 bits per color channel.
        /// </summary>
        Format48bppRGB,
        /// <summary>
        /// 48 bpp RGB fixed-point.
        /// </summary>
        Format48bppRGBFixedPoint,
        /// <summary>
        /// 48bpp RGB half.
        /// </summary>
        Format48bppRGBHalf,
        /// <summary>
        /// 56 bits-per-pixel, with 6 16-bit channels and 16 bits of alpha.
        /// </summary>
        Format56bpp6ChannelsAlpha,
        /// <summary>
        /// 56 bits-per-pixel, with seven 16-bit channels.
        /// </summary>
        Format56bpp7Channels,
        /// <summary>
        /// 64 bits-per-pixel, with three 16-bit channels and 16 bits of alpha.
        /// </summary>
        Format64bpp3ChannelsAlpha,
        /// <summary>
        /// 64 bits-per-pixel, with four 16-bit channels.
        /// </summary>
        Format64bpp4Channels,
        /// <summary>
        /// 64 bits-per-pixel, with seven 16-bit channels and 16 bits of alpha.
        /// </summary>
        Format64bpp7ChannelsAlpha,
        /// <summary>
        /// 64 bits-per-pixel, with eight 16-bit channels.
        /// </summary>
        Format64bpp8Channels,
        /// <summary>
        /// 64 bpp BGRA.
        /// </summary>
        Format64bppBGRA,
        /// <summary>
        /// 64 bpp BGRA fixed-point.
        /// </summary>
        Format64bppBGRAFixedPoint,
        /// <summary>
        /// 64 bits per pixel CMYK.
        /// </summary>
        Format64bppCMYK,
        /// <summary>
        /// 64 bpp premultiplied BGR.
        /// </summary>
        Format64bppPBGRA,
        /// <summary>
        /// 64 bpp premultiplied RGB.
        /// </summary>
        Format64bppPRGBA,
        /// <summary>
        /// 64 bpp premultiplied RGB (half).
        /// </summary>
        Format64bppPRGBAHalf,
        /// <summary>
        /// 64 bpp RGB (no alpha).
        /// </summary>
        Format64bppRGB,
        /// <summary>
        /// 64 bpp RGBA (16 bits per channel).
        /// </summary>
        Format64bppRGBA,
        /// <summary>
        /// 64 bpp RGBA fixed-point.
        /// </summary>
        Format64bppRGBAFixedPoint,
        /// <summary>
        /// 64 bpp RGBA half.
        /// </summary>
        Format64bppRGBAHalf,
        /// <summary>
        /// 64 bpp RGB fixed-point.
        /// </summary>
        Format64bppRGBFixedPoint,
        /// <summary>
        /// 64 bpp RGB half.
        /// </summary>
        Format64bppRGBHalf,
        /// <summary>
        /// 72 bits-per-pixel, with eight 16-bit channels and 16 bits of alpha.
        /// </summary>
        Format72bpp8ChannelsAlpha,
        /// <summary>
        /// 80 bits-per-pixel, with four 16-bit channels and 16 bits of alpha.
        /// </summary>
        Format80bpp4ChannelsAlpha,
        /// <summary>
        /// 80 bits-per-pixel, with five 16-bit channels.
        /// </summary>
        Format80bpp5Channels,
        /// <summary>
        /// 80 bits per pixel CMYK alpha.
        /// </summary>
        Format80bppCMYKAlpha,
        /// <summary>
        /// 96 bits-per-pixel, with five 32-bit channels and 32 bits of alpha.
        /// </summary>
        Format96bpp5ChannelsAlpha,
        /// <summary>
        /// 96 bits-per-pixel, with six 32-bit channels.
        /// </summary>
        Format96bpp6Channels,
        /// <summary>
        /// 96 bpp RGB fixed-point (32.32).
        /// </summary>
        Format96bppRGBFixedPoint,
        /// <summary>
        /// 96 bpp RGB float.
        /// </summary>
        Format96bppRGBFloat,
        /// <summary>
        /// 112 bits-per-pixel, with six 32-bit channels and 32 bits of alpha.
        /// </summary>
        Format112bpp6ChannelsAlpha,
        /// <summary>
        /// 112 bits-per-pixel, with seven 32-bit channels.
        /// </summary>
        Format112bpp7Channels,
        /// <summary>
        /// 128 bits-per-pixel, with seven 32-bit channels and 32 bits of alpha.
        /// </summary>
        Format128bpp7ChannelsAlpha,
        /// <summary>
        /// 128 bits-per-pixel, with eight 32-bit channels.
        /// </summary>
        Format128bpp8Channels,
        /// <summary>
        /// 128 bpp float premultiplied RGBA.
        /// </summary>
        Format128bppPRGBAFloat,
        /// <summary>
        /// 128 bpp RGBA fixed-point (32.32).
        /// </summary>
        Format128bppRGBAFixedPoint,
        /// <summary>
        /// 128 bpp float RGBA.
        /// </summary>
        Format128bppRGBAFloat,
        /// <summary>
        /// 128 bpp RGB fixed-point (32.32). This PixelFormat is not supported for WPF Bitmap.
        /// </summary>
        Format128bppRGBFixedPoint,
        /// <summary>
        /// 128 bpp float RGB.
        /// </summary>
        Format128bppRGBFloat,
        /// <summary>
        /// 144 bits-per-pixel, with 8 32-bit channels and 32 bits of alpha.
        /// </summary>
        Format144bpp8ChannelsAlpha
    }
}
