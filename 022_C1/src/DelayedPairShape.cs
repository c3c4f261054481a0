/// <summary>
/// Shape on a GroupShape2 base that holds a start point, an end point and a delay. The shorter
/// constructors pass a null canvas to the full constructor, and the empty constructor gives a start
/// of (0,0) and an end of (-1,-1). Delay starts at 10923, and its setter turns any negative value
/// into 0, so setting -5 stores 0.
/// </summary>
internal class DelayedPairShape : GroupShape2
{
	private int delay;

	public DelayedPairShape()
		: this(null, 0, 0, -1, -1)
	{
	}

	public DelayedPairShape(System.Drawing.Point start, System.Drawing.Point end)
		: this(null, start.X, start.Y, end.X, end.Y)
	{
	}

	public DelayedPairShape(int startX, int startY, int endX, int endY)
		: this(null, startX, startY, endX, endY)
	{
	}

	public DelayedPairShape(Canvas2 canvas, int startX, int startY, int endX, int endY)
		: base(canvas)
	{
		StartPoint = new System.Drawing.Point(startX, startY);
		EndPoint = new System.Drawing.Point(endX, endY);
		delay = 10923;
	}

	public int Delay
	{
		get
		{
			return delay;
		}
		set
		{
			delay = System.Math.Max(0, value);
		}
	}

	internal override ShapeKind Kind => ShapeKind.jyo;

	internal override ShapeCategory Category => ShapeCategory.fp;
}
