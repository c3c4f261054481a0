/*
 * GroupShape2 subclass reporting ShapeKind.Parallelogram in the Shape category; every constructor
 * chains to the owner overload, which sets the start point and then the end point.
 */
using System.Drawing;

internal class ParallelogramShape : GroupShape2
{
	/// <summary>
	/// Unowned, with corners (0,0) and (-1,-1), so Width and Height are both 1.
	/// </summary>
	public ParallelogramShape() : this(null, 0, 0, -1, -1) { }
	public ParallelogramShape(Point from, Point to) : this(null, from.X, from.Y, to.X, to.Y) { }
	public ParallelogramShape(int x1, int y1, int x2, int y2) : this(null, x1, y1, x2, y2) { }
	public ParallelogramShape(Canvas2 owner, int x1, int y1, int x2, int y2) : base(owner)
	{
		StartPoint = new Point(x1, y1);
		EndPoint = new Point(x2, y2);
	}
	internal override ShapeKind Kind
	{
		get { return ShapeKind.Parallelogram; }
	}
	internal override ShapeCategory Category
	{
		get { return ShapeCategory.Shape; }
	}
}
