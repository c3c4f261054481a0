// Stand-in for the workbook engine's cell (outside code).

/// <summary>
/// One cell of a worksheet: Value is its value, Style its style.
/// </summary>
internal class Cell
{
    internal object Value { get; set; }

    internal CellStyle Style { get; set; }
}
