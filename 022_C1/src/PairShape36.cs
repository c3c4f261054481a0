/// <summary>
/// Shape of kind kas in category fp.
/// </summary>
internal class PairShape36 : GroupShape2
{
	public PairShape36()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape36(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape36(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape36(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// StartPoint holds the start and EndPoint the end. Coordinates are kept without bounds checks.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kas;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
