/// <summary>
/// Abstract Shape2 subclass that adds nothing; both constructors only pass the owner through.
/// </summary>
internal abstract class PlainShape : Shape2
{
	internal PlainShape() : this(null)
	{
	}

	internal PlainShape(Canvas2 owner) : base(owner)
	{
	}
}
