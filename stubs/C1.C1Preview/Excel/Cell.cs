// Stand-in for the workbook engine's cell (outside code).

/// <summary>
/// One cell of a worksheet: eyd is its value, frn its style.
/// </summary>
internal class Cell
{
    internal object eyd { get; set; }

    internal CellStyle frn { get; set; }
}
