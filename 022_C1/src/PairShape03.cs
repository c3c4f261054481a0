/// <summary>
/// GroupShape2-based shape that reports ShapeKind.kdh and keeps just two points. Each shorter
/// constructor chains to the canvas constructor and passes null for the canvas. With no arguments,
/// the start is (0,0) and the end is (-1,-1).
/// </summary>
internal class PairShape03 : GroupShape2
{
	public PairShape03()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape03(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape03(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape03(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdh;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
