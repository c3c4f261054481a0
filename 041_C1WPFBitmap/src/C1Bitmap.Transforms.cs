using System;
using C1.Util.DX;
using C1.Util.DX.WIC;

namespace C1.WPF.Bitmap
{
    /// <summary>
    /// The base class for transformations applied to an image by <see cref="C1Bitmap.Load(System.IO.Stream, BaseTransform[])"/>
    /// and <see cref="C1Bitmap.Transform"/>.
    /// </summary>
    public abstract class BaseTransform
    {
        /// <summary>
        /// Returns a new source with the transformed image; the caller disposes it.
        /// </summary>
        protected internal abstract BitmapSource TransformImage(ImagingFactory factory, BitmapSource source);
    }

    /// <summary>
    /// Cuts out a rectangle of the image.
    /// </summary>
    public class Clipper : BaseTransform
    {
        /// <summary>
        /// Creates a transform that keeps the given rectangle.
        /// </summary>
        public Clipper(ImageRect imageRect)
        {
            ImageRect = imageRect;
        }

        /// <summary>Gets or sets the rectangle to keep.</summary>
        public ImageRect ImageRect { get; set; }

        /// <inheritdoc/>
        protected internal override unsafe BitmapSource TransformImage(ImagingFactory factory, BitmapSource source)
        {
            BitmapClipper clipper = factory.CreateBitmapClipper();
            ImageRect rect = ImageRect;
            clipper.Initialize(source, (IntPtr)(&rect));
            return clipper;
        }
    }

    /// <summary>
    /// Resizes the image.
    /// </summary>
    public class Scaler : BaseTransform
    {
        /// <summary>
        /// Creates a transform to the given pixel size.
        /// </summary>
        public Scaler(int destWidth, int destHeight, BitmapInterpolationMode interpolationMode)
        {
            DestinationWidth = destWidth;
            DestinationHeight = destHeight;
            InterpolationMode = interpolationMode;
        }

        /// <summary>Gets or sets the new width in pixels.</summary>
        public int DestinationWidth { get; set; }
        /// <summary>Gets or sets the new height in pixels.</summary>
        public int DestinationHeight { get; set; }
        /// <summary>Gets or sets the interpolation mode.</summary>
        public BitmapInterpolationMode InterpolationMode { get; set; }

        /// <inheritdoc/>
        protected internal override BitmapSource TransformImage(ImagingFactory factory, BitmapSource source)
        {
            BitmapScaler scaler = factory.CreateBitmapScaler();
            scaler.Initialize(source, DestinationWidth, DestinationHeight, InterpolationMode);
            return scaler;
        }
    }

    /// <summary>
    /// Rotates the image by quarter turns and flips it.
    /// </summary>
    public class FlipRotator : BaseTransform
    {
        /// <summary>
        /// Creates a transform with the given options.
        /// </summary>
        public FlipRotator(TransformOptions transformOptions)
        {
            TransformOptions = transformOptions;
        }

        /// <summary>Gets or sets the rotation and flip options.</summary>
        public TransformOptions TransformOptions { get; set; }

        /// <inheritdoc/>
        protected internal override BitmapSource TransformImage(ImagingFactory factory, BitmapSource source)
        {
            BitmapFlipRotator rotator = factory.CreateBitmapFlipRotator();
            rotator.Initialize(source, TransformOptions);
            return rotator;
        }
    }
}
