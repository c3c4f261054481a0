/// <summary>
/// The height rule of a shape's row and the wrap type of a shape group (Shape.RowHeightRule, the RTF "dhgt" value).
/// </summary>
internal enum LayoutRule
{
  None = 0,
  Auto = 1
}
