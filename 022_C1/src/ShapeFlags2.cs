using System;

/// <summary>
/// The editing permissions of a canvas shape (GroupShape2.Selectable, Movable, Resizable).
/// </summary>
[Flags]
internal enum ShapeFlags2
{
  None = 0,
  Selectable = 1,
  Movable = 2,
  Resizable = 4
}
