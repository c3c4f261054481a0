/// <summary>
/// Shape deriving from GroupShape2 of kind ShapeKind.kar that holds two points. All constructor
/// paths end in the canvas constructor, which receives null unless a canvas is given. The
/// parameterless default gives a start of (0,0) and an end of (-1,-1).
/// </summary>
internal class PairShape35 : GroupShape2
{
	public PairShape35()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape35(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape35(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape35(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kar;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
