/// <summary>
/// Shape of kind kbc. All overloads end in the canvas constructor.
/// </summary>
internal class PairShape39 : GroupShape2
{
	public PairShape39()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape39(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape39(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape39(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start goes to StartPoint and end to EndPoint. Equal or reversed points are accepted.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kbc;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
