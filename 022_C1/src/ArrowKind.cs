/// <summary>
/// The dash style of a shape's line; the value is the RTF "lineDashing" shape property (Shape.LineDashing).
/// </summary>
internal enum ArrowKind
{
  Solid = 0,
  Dash = 1,
  Dot = 2,
  DashDot = 3,
  DashDotDot = 4
}
