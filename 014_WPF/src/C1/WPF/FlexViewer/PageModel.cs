using C1.Document;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.WPF.Bitmap;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// One page of the document shown in a pane: its index, size and cached thumbnail.
    /// </summary>
    internal class PageModel : System.IDisposable
    {
        private C1Bitmap _thumbnail;

        internal PageModel(C1FlexViewerPane pane, C1DocumentSource document, int index)
        {
            bbj = pane;
            bbe = document;
            bbf = index;
            System.Windows.Size size = document.GetPageSize(index);
            bbg = (float)size.Width;
            bbh = (float)size.Height;
        }

        /// <summary>The page index, from 0.</summary>
        internal int bbf { get; private set; }

        /// <summary>The pane showing the page.</summary>
        internal C1FlexViewerPane bbj { get; private set; }

        /// <summary>The document the page belongs to; null once the page is released.</summary>
        internal C1DocumentSource bbe { get; private set; }

        /// <summary>The page width and height in device-independent pixels.</summary>
        internal float bbg { get; private set; }
        internal float bbh { get; private set; }

        /// <summary>
        /// Draws the page: its paper in the pane's page colour, then the document's content.
        /// </summary>
        internal void aic(DeviceContext context)
        {
            SolidColorBrush brush = bbj.coq;
            brush.SetColor(new ColorF(bbj.cbu));
            context.FillRectangle(new RectF(0f, 0f, bbg, bbh), brush);
            if (bbe != null)
            {
                bbe.RenderPage(bbf, context);
            }
        }

        /// <summary>
        /// Stores a new thumbnail, releasing the previous one.
        /// </summary>
        internal void bau(C1Bitmap thumbnail)
        {
            if (_thumbnail != null)
            {
                _thumbnail.Dispose();
            }
            _thumbnail = thumbnail;
        }

        /// <summary>
        /// The thumbnail as a device bitmap of the context, or null before it is rendered. The
        /// caller disposes it.
        /// </summary>
        internal Bitmap1 bav(DeviceContext context)
        {
            if (_thumbnail == null || !_thumbnail.HasImage)
            {
                return null;
            }
            return _thumbnail.ToD2DBitmap1(context, BitmapOptions.None);
        }

        public void Dispose()
        {
            bau(null);
            bbe = null;
        }
    }
}
