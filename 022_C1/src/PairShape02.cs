/// <summary>
/// Shape of kind kdg. It shares category fp with the other pair shapes.
/// </summary>
internal class PairShape02 : GroupShape2
{
	public PairShape02()
		: this(null, 0, 0, -1, -1)
	{
	}

	public PairShape02(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public PairShape02(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public PairShape02(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		// Start is stored in StartPoint and end in EndPoint. No ordering between them is enforced.
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
	}

	internal override ShapeKind Kind => ShapeKind.kdg;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
