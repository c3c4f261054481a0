/// <summary>
/// Two-point shape on GroupShape2 of kind ShapeKind.jyu. The overloads without a canvas forward
/// their coordinates with a null canvas to the full constructor. The default instance starts at
/// (0,0) and ends at (-1,-1).
/// </summary>
internal class PairShape19 : GroupShape2
{
	public PairShape19()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape19(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape19(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape19(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyu;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
