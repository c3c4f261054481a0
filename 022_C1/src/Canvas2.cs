/// <summary>
/// Marks what can own canvas shapes: Shape2.Owner is the shape node (Shape) whose data it is.
/// </summary>
internal interface Canvas2
{
}
