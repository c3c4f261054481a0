/// <summary>
/// Shape of kind jyx in category fp.
/// </summary>
internal class PairShape21 : GroupShape2
{
	public PairShape21()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape21(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape21(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape21(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Reversed points are stored as given.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyx;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
