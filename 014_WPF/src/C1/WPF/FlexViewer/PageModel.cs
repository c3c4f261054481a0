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
            Pane = pane;
            Document = document;
            Index = index;
            System.Windows.Size size = document.GetPageSize(index);
            Width = (float)size.Width;
            Height = (float)size.Height;
        }

        /// <summary>The page index, from 0.</summary>
        internal int Index { get; private set; }

        /// <summary>The pane showing the page.</summary>
        internal C1FlexViewerPane Pane { get; private set; }

        /// <summary>The document the page belongs to; null once the page is released.</summary>
        internal C1DocumentSource Document { get; private set; }

        /// <summary>The page width and height in device-independent pixels.</summary>
        internal float Width { get; private set; }
        internal float Height { get; private set; }

        /// <summary>
        /// Draws the page: its paper in the pane's page colour, then the document's content.
        /// </summary>
        internal void Draw(DeviceContext context)
        {
            SolidColorBrush brush = Pane.SharedBrush;
            brush.SetColor(new ColorF(Pane.PageColor));
            context.FillRectangle(new RectF(0f, 0f, Width, Height), brush);
            if (Document != null)
            {
                Document.RenderPage(Index, context);
            }
        }

        /// <summary>
        /// Stores a new thumbnail, releasing the previous one.
        /// </summary>
        internal void SetThumbnail(C1Bitmap thumbnail)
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
        internal Bitmap1 GetThumbnailBitmap(DeviceContext context)
        {
            if (_thumbnail == null || !_thumbnail.HasImage)
            {
                return null;
            }
            return _thumbnail.ToD2DBitmap1(context, BitmapOptions.None);
        }

        public void Dispose()
        {
            SetThumbnail(null);
            Document = null;
        }
    }
}
