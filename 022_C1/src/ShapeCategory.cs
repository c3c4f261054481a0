/// <summary>
/// The group a canvas shape belongs to (Shape2.Category).
/// </summary>
internal enum ShapeCategory
{
  Basic,
  Drawing,
  Image,
  Shape,
  fp
}
