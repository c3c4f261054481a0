/// <summary>
/// The direction text runs in; the value is the RTF "txflTextFlow" shape property (0 horizontal, 1 top to bottom).
/// Auto lets the layout choose from the rotation angle.
/// </summary>
internal enum TextDirection
{
  Horizontal = 0,
  Vertical = 1,
  Default,
  Auto
}
