/// <summary>
/// How the sections of a page are laid out.
/// </summary>
internal enum ColumnMode { None, Columns, Across, Down, Balanced }

/// <summary>
/// The kind of a break between laid-out content.
/// </summary>
internal enum BreakKind { None, Soft, NewColumn, NewPage, PageStart, LogicalPageStart }
