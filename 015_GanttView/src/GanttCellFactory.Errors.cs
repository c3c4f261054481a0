using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.WPF.FlexGrid;

internal partial class GanttCellFactory
{
    private static ImageSource _errorImage;

    /// <summary>
    /// Gets the row header's error mark: a red circle with a white bar, 16 pixels square.
    /// </summary>
    private static ImageSource GetErrorImage()
    {
        if (_errorImage == null)
        {
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawEllipse(Brushes.Red, null, new Point(8, 8), 7, 7);
                dc.DrawRectangle(Brushes.White, null, new Rect(7, 3, 2, 7));
                dc.DrawRectangle(Brushes.White, null, new Rect(7, 11, 2, 2));
            }
            var bmp = new RenderTargetBitmap(16, 16, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(visual);
            bmp.Freeze();
            _errorImage = bmp;
        }
        return _errorImage;
    }

    /// <summary>
    /// Shows the task's error text as the mark's tooltip.
    /// </summary>
    private static void SetErrorTip(C1FlexGrid grid, Border border, string error)
    {
        border.ToolTip = new ToolTip { Content = error, FontFamily = grid.FontFamily, FontSize = grid.FontSize };
    }
}
