/// <summary>
/// How text wraps in a shape; the value is the RTF "WrapText" shape property (2 = no wrapping).
/// </summary>
internal enum AnchorMode
{
  FitShape = 0,
  None = 2
}
