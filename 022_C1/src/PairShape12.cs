/// <summary>
/// Shape on GroupShape2 for ShapeKind.cil that stores a start and an end point. The shorter
/// constructors forward with a null canvas. Its parameterless constructor passes (0,0,0,0), so both
/// points start at the origin rather than ending at (-1,-1).
/// </summary>
internal class PairShape12 : GroupShape2
{
	public PairShape12()
		: this(null, 0, 0, 0, 0)
	{
	}

	public PairShape12(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape12(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape12(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.cil;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
