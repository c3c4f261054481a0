using System;
using C1.Util.DX.WIC;

namespace C1.WPF.Bitmap
{
    /// <summary>
    /// Contains base options for all types of image formats.
    /// </summary>
    public class BaseOptions
    {
    }

    /// <summary>
    /// Contains options for saving any image in BMP image format.
    /// </summary>
    /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsBmp(System.IO.Stream, C1.WPF.Bitmap.BmpOptions)"/>
    public class BmpOptions : BaseOptions
    {
        /// <summary>
        /// Gets or sets the source rectangle of the saving image. If null, the entire image will be saved.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsBmp(System.IO.Stream, BmpOptions)"/>
        public ImageRect? SourceRect { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the alpha channel should be represented
        /// using BITMAPV5HEADER structure.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsBmp(System.IO.Stream, BmpOptions)"/>
        public bool? EnableV5Header32bppBGRA { get; set; }
    }

    /// <summary>
    /// Contains options for saving any image in GIF image format.
    /// </summary>
    /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsGif(System.IO.Stream, GifOptions)"/>
    public class GifOptions : BaseOptions
    {
        /// <summary>
        /// Gets or sets the source rectangle of the saving image. If null, the entire image will be saved.
        /// <para>
        /// Note: The GIF encoder does not encode specified rectangle but encodes whole image.
        /// </para>
        /// </summary> 
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsGif(System.IO.Stream, GifOptions)"/>
        public ImageRect? SourceRect { get; set; }
    }

    /// <summary>
    /// Contains options for saving any image in JPEG image format.
    /// </summary>
    /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpeg(System.IO.Stream, JpegOptions)"/>
    public class JpegOptions : BaseOptions
    {
        /// <summary>
        /// Gets or sets the source rectangle of the saving image. If null, the entire image will be saved.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpeg(System.IO.Stream, JpegOptions)"/>
        public ImageRect? SourceRect { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the quality level of the image. The default value is 1.0.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value is not in range between 0.0 and 1.0.
        /// </exception>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpeg(System.IO.Stream, JpegOptions)"/>
        public double? ImageQuality { get; set; }

        /// <summary>
        /// Gets or sets the image transformation options. The default value is None.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpeg(System.IO.Stream, JpegOptions)"/>
        public TransformOptions? TransformOptions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to suppress the JPEG file header.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpeg(System.IO.Stream, JpegOptions)"/>
        public bool? SuppressApp0 { get; set; }
    }

    /// <summary>
    /// Contains options for saving any image in JPEG XR image format.
    /// </summary>
    /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
    public class JpegXROptions : BaseOptions
    {
        /// <summary>
        /// Gets or sets the source rectangle of the saving image. If null, the entire image will be saved.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public ImageRect? SourceRect { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether to discard metadata when image quality loss.
        /// The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? AlphaDataDiscard { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the quality level of the image alpha channel.
        /// The default value is 1.0.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value is not in range between 0.0 and 1.0.
        /// </exception>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public double? AlphaQuality { get; set; }

        /// <summary>
        /// Gets or sets the image transformation options. The default value is None.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public TransformOptions? TransformOptions { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether to enable lossless crop and rotation
        /// using the compressed domain. The default value is True.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? CompressedDomainTranscode { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the coefficients are in the spatial domain or
        /// frequency order. The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? FrequencyOrder { get; set; }

        /// <summary>
        /// Gets or sets the value indicating number of horizontal tile slices per tile. Bitstream partitioning
        /// can be separate scan passes or indexed spatial sections for each individual image tile or MB row.
        /// The default value is 1.
        /// </summary>
        /// <remarks>
        /// Setting a value greater than 1 results in a spatially-indexed code stream. The codec inserts
        /// resynchronization markers to support a spatially-random-access property for the output bitstream.
        /// </remarks>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value is not in range between 0 and 256.
        /// </exception>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public int? HorizontalTileSlices { get; set; }
        
        /// <summary>
        /// Gets or sets the value indicating whether to apply fixed quantization and
        /// low-pass/high-pass filtering in order to conceal tile boundaries. Setting this option to True might
        /// result in lower image quality or higher file size. The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? IgnoreOverlap { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the codec should remove overlap and tile boundaries
        /// blocking before decoding. The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? ImageDataDiscard { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the quality level of the image. The default value is 1.0.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value is not in range between 0.0 and 1.0.
        /// </exception>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public double? ImageQuality { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the JPEG XR codec should use interleaved or planar
        /// alpha. The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? InterleavedAlpha { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the image would be compressed in lossless mode.
        /// The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? Lossless { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates the amount of overlap requested. The default value is OneLevel.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public OverlapOption? Overlap { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the output image should be progressive or not.
        /// The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? ProgressiveMode { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the quality level of the image. The default value is 1.0.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value is not in range between 0.0 and 1.0.
        /// </exception>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public double? Quality { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the decoder is only invoked once on the underlying IStream.
        /// The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? StreamOnly { get; set; }

        /// <summary>
        /// Gets or sets the chroma subsampling value for the image. The default value is Chroma420.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public ChromaSubsampling? Subsampling { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether spatial domain values produced by the Photoshop JXR 
        /// plug-in can be encoded. The default value is False.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public bool? UseCodecOptions { get; set; }

        /// <summary>
        /// Gets or sets the value indicating number of vertical tile slices per tile.
        /// The default value is 1.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsJpegXR(System.IO.Stream, JpegXROptions)"/>
        public int? VerticalTileSlices { get; set; }
}

/// <summary>
/// Contains options for saving any image in PNG image format.
/// </summary>
/// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsPng(System.IO.Stream, PngOptions)"/>
public class PngOptions : BaseOptions
{
        /// <summary>
        /// Gets or sets the source rectangle of the saving image. If null, the entire image will be saved.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsPng(System.IO.Stream, PngOptions)"/>
        public ImageRect? SourceRect { get; set; }

        /// <summary>
        /// Gets or sets the interlace option. The default value is Off.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsPng(System.IO.Stream, PngOptions)"/>
        public PngInterlaceOption? Interlace { get; set; }

        /// <summary>
        /// Gets or sets the type of PNG filter. The default value is Unspecified.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsPng(System.IO.Stream, PngOptions)"/>
        public PngFilterOption? Filter { get; set; }
    }

    /// <summary>
    /// Contains options for saving any image in TIFF image format.
    /// </summary>
    /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsTiff(System.IO.Stream, TiffOptions)"/>
    public class TiffOptions : BaseOptions
    {
        /// <summary>
        /// Gets or sets the source rectangle of the saving image. If null, the entire image will be saved.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsTiff(System.IO.Stream, TiffOptions)"/>
        public ImageRect? SourceRect { get; set; }

        /// <summary>
        /// Gets or sets the compression quality level. The default value is 1.0.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value is not in range between 0.0 and 1.0.
        /// </exception>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsTiff(System.IO.Stream, TiffOptions)"/>
        public double? CompressionQuality { get; set; }

        /// <summary>
        /// Gets or sets the TIFF compression method. The default value is None.
        /// </summary>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.Save(System.IO.Stream, ContainerFormat, BaseOptions)"/>
        /// <seealso cref="C1.WPF.Bitmap.C1Bitmap.SaveAsTiff(System.IO.Stream, TiffOptions)"/>
        public TIFFCompressionOption? TIFFCompressionMethod { get; set; }
    }
}
