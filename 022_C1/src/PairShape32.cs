/// <summary>
/// Two-point shape on GroupShape2 whose kind is ShapeKind.kao. The constructors without a canvas
/// chain into the canvas constructor with null. The empty constructor puts the start at (0,0) and
/// the end at (-1,-1).
/// </summary>
internal class PairShape32 : GroupShape2
{
	public PairShape32()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape32(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape32(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape32(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kao;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
