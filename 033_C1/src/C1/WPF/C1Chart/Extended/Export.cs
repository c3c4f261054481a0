using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Provides extension methods for C1Chart for exporting the content to an output image.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public static class Export
    {
        /// <summary>
        /// Export the content of this chart to an output image with specified resolution:
        /// dpi = 96 for the X direction and
        /// dpi = 96 for the Y direction.
        /// </summary>
        /// <param name="chart"><see cref="C1Chart"/> instance.</param>
        /// <param name="stream">Target stream.</param>
        /// <param name="imageFormat">The output image format.</param>
        public static void SaveImage(this C1Chart chart, Stream stream, ImageFormat imageFormat)
        {
            // Resolution of 96 dpi in both directions gives one image pixel per device-independent
            // unit, so the image has the chart's layout size.
            SaveImage(chart, stream, imageFormat, 96d, 96d);
        }

        /// <summary>
        /// Export the content of this chart to an output <see cref="BitmapSource"/> with specified resolution:
        /// </summary>
        /// <param name="chart"><see cref="C1Chart"/> instance.</param>
        /// <param name="stream">Target stream.</param>
        /// <param name="imageFormat">The output image format.</param>
        /// <param name="dpiX">The horizontal resolution (dpi) for resulting image.</param>
        /// <param name="dpiY">The vertical resolution (dpi) for resulting image.</param>
        public static void SaveImage(this C1Chart chart, Stream stream, ImageFormat imageFormat, double dpiX, double dpiY)
        {
            // Stays null for an ImageFormat value not listed below, and the encoder overload then
            // throws ArgumentNullException for "encoder".
            BitmapEncoder encoder = null;
            switch (imageFormat)
            {
                case ImageFormat.Bmp:
                    encoder = new BmpBitmapEncoder();
                    break;
                case ImageFormat.Gif:
                    encoder = new GifBitmapEncoder();
                    break;
                case ImageFormat.Jpeg:
                    encoder = new JpegBitmapEncoder();
                    break;
                case ImageFormat.Png:
                    encoder = new PngBitmapEncoder();
                    break;
                case ImageFormat.Tiff:
                    encoder = new TiffBitmapEncoder();
                    break;
                case ImageFormat.Wmp:
                    encoder = new WmpBitmapEncoder();
                    break;
            }

            // Each call builds a fresh encoder, so repeated saves never accumulate frames from
            // earlier calls.
            SaveImage(chart, stream, encoder, dpiX, dpiY);
        }

        /// <summary>
        /// Export the content of this chart to an output <see cref="BitmapSource"/> with specified resolution:
        /// </summary>
        /// <param name="chart"><see cref="C1Chart"/> instance.</param>
        /// <param name="stream">Target stream.</param>
        /// <param name="encoder">The input <see cref="BitmapEncoder"/> instance.</param>
        /// <param name="dpiX">The horizontal resolution (dpi) for resulting image.</param>
        /// <param name="dpiY">The vertical resolution (dpi) for resulting image.</param>
        public static void SaveImage(this C1Chart chart, Stream stream, BitmapEncoder encoder, double dpiX, double dpiY)
        {
            if(chart == null)
            {
                throw new ArgumentNullException("chart");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (encoder == null)
            {
                throw new ArgumentNullException("encoder");
            }

            // The chart is rendered at the requested dpi; for example, 192 dpi on a 300-unit-wide
            // chart yields a 600-pixel-wide bitmap.
            BitmapSource source = CreateBitmapSource(chart, dpiX, dpiY);
            // The encoder is written with exactly one frame; a caller-supplied encoder that
            // already holds frames keeps them too.
            encoder.Frames.Add(BitmapFrame.Create(source));
            encoder.Save(stream);
        }

        private static BitmapSource CreateBitmapSource(FrameworkElement element, double dpiX, double dpiY)
        {
            if (element == null)
            {
                return null;
            }

            // Descendant bounds cover everything the chart draws, including content outside its
            // own layout box.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(element);

            // Bounds are empty when nothing has rendered yet, so the explicit Width/Height is
            // tried first, then the measured ActualWidth/ActualHeight.
            if (bounds.IsEmpty)
            {
                if (element.Width > 0 && element.Height > 0)
                    bounds = new Rect(0, 0, element.Width, element.Height);
                else if (element.ActualWidth > 0 && element.ActualHeight > 0)
                    bounds = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            }

            // Render target bitmap
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)(bounds.Width * dpiX / 96.0),
                (int)(bounds.Height * dpiY / 96.0),
                dpiX,
                dpiY,
                PixelFormats.Pbgra32);

            // Drawing through a VisualBrush into a rectangle at the origin removes any offset the
            // chart has within its parent, so the image starts at its top-left corner.
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext context = drawingvisual.RenderOpen())
            {
                VisualBrush visualBrush = new VisualBrush(element);
                context.DrawRectangle(visualBrush, null, new Rect(new Point(), bounds.Size));
            }
            // The rectangle is in device-independent units; the bitmap's dpi scales it to fill the
            // pixel size computed above.
            bitmap.Render(drawingvisual);
            return bitmap;
        }
    }
}
