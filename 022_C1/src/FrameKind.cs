/// <summary>
/// The frame drawn around a canvas shape (Shape2.FrameType).
/// </summary>
internal enum FrameKind
{
  None
}
