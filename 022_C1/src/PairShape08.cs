/// <summary>
/// Shape of kind kdm. It shares category fp with its siblings.
/// </summary>
internal class PairShape08 : GroupShape2
{
	public PairShape08()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape08(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape08(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape08(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// StartPoint holds the start and EndPoint the end. Coordinates are stored exactly as given, without
		// checks.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdm;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
