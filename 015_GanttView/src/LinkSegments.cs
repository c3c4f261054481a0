using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

/// <summary>
/// Where a link's arrow meets its target bar: Right points right onto its left edge, Left points
/// left onto its right edge, Up points up onto its bottom and Down points down onto its top.
/// </summary>
internal enum LinkSide
{
    Left,
    Right,
    Up,
    Down
}

/// <summary>
/// A piece of a predecessor link drawn inside one chart row, in the row's coordinates (the same
/// as the bars').
/// </summary>
internal abstract class LinkSegment
{
    protected LinkSegment(C1.GanttView.Predecessor predecessor, Color color)
    {
        Predecessor = predecessor;
        Color = color;
    }

    public C1.GanttView.Predecessor Predecessor { get; private set; }
    public Color Color { get; private set; }

    /// <summary>
    /// Adds the piece's shape to <paramref name="grid"/>. The shapes share the bars' coordinates,
    /// which already move with the chart, so <paramref name="scroll"/> needs no further offset.
    /// </summary>
    internal abstract void AddTo(Point scroll, Grid grid);

    protected Brush Brush
    {
        get { return new SolidColorBrush(Color); }
    }

    protected static void Place(Shape shape, Grid grid)
    {
        shape.HorizontalAlignment = HorizontalAlignment.Left;
        shape.VerticalAlignment = VerticalAlignment.Top;
        shape.IsHitTestVisible = false;
        grid.Children.Add(shape);
    }
}

/// <summary>
/// A straight piece from (X1, Y1) to (X2, Y2).
/// </summary>
internal class LinkLine : LinkSegment
{
    internal readonly double X1, Y1, X2, Y2;

    public LinkLine(C1.GanttView.Predecessor predecessor, Color color, double x1, double y1, double x2, double y2) : base(predecessor, color)
    {
        X1 = x1;
        Y1 = y1;
        X2 = x2;
        Y2 = y2;
    }

    internal override void AddTo(Point scroll, Grid grid)
    {
        Place(new Line { X1 = X1, Y1 = Y1, X2 = X2, Y2 = Y2, Stroke = Brush, StrokeThickness = 1 }, grid);
    }
}

/// <summary>
/// The pixel that rounds a bend of the link.
/// </summary>
internal class LinkCorner : LinkSegment
{
    private readonly double _x, _y;

    public LinkCorner(C1.GanttView.Predecessor predecessor, Color color, double x, double y) : base(predecessor, color)
    {
        _x = x;
        _y = y;
    }

    internal override void AddTo(Point scroll, Grid grid)
    {
        Place(new Rectangle { Width = 1, Height = 1, Fill = Brush, Margin = new Thickness(_x, _y, 0, 0) }, grid);
    }
}

/// <summary>
/// The short slanted piece of a bend; the corner pixel stands for it when drawing.
/// </summary>
internal class LinkDiagonal : LinkLine
{
    public LinkDiagonal(C1.GanttView.Predecessor predecessor, Color color, double x1, double y1, double x2, double y2)
        : base(predecessor, color, x1, y1, x2, y2)
    {
    }
}

/// <summary>
/// The arrow head at the target bar.
/// </summary>
internal class LinkEndCap : LinkSegment
{
    private readonly double _x, _y;
    private readonly LinkSide _side;

    public LinkEndCap(C1.GanttView.Predecessor predecessor, Color color, double x, double y, LinkSide side) : base(predecessor, color)
    {
        _x = x;
        _y = y;
        _side = side;
    }

    internal override void AddTo(Point scroll, Grid grid)
    {
        PointCollection points;
        switch (_side)
        {
            case LinkSide.Up: // pointing up onto the bar's bottom
                points = new PointCollection { new Point(_x - 3, _y + 4), new Point(_x + 3, _y + 4), new Point(_x, _y) };
                break;
            case LinkSide.Down: // pointing down onto the bar's top
                points = new PointCollection { new Point(_x - 3, _y - 4), new Point(_x + 3, _y - 4), new Point(_x, _y) };
                break;
            case LinkSide.Left: // pointing left onto the bar's right edge
                points = new PointCollection { new Point(_x + 4, _y - 3), new Point(_x + 4, _y + 3), new Point(_x, _y) };
                break;
            default: // pointing right onto the bar's left edge
                points = new PointCollection { new Point(_x - 4, _y - 3), new Point(_x - 4, _y + 3), new Point(_x, _y) };
                break;
        }
        Place(new Polygon { Points = points, Fill = Brush }, grid);
    }
}
