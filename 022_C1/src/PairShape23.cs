/// <summary>
/// Shape on GroupShape2 for ShapeKind.jyz that keeps only its two endpoints. Constructors without a
/// canvas chain into the four-int canvas constructor with null. The parameterless default begins at
/// (0,0) and ends at (-1,-1).
/// </summary>
internal class PairShape23 : GroupShape2
{
	public PairShape23()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape23(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape23(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape23(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.jyz;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
