using System.Collections.Generic;
using GrapeCity.Documents.Text;

/// <summary>
/// Wraps the raw bytes of one font table so it can be copied unchanged into an output font under
/// the given tag.
/// </summary>
internal class TableBlock : FontTable
{
    /// <summary>
    /// Byte array containing the data of the table.
    /// </summary>
    private readonly byte[] _bytes;

    /// <summary>
    /// The table tag.
    /// </summary>
    private readonly TableTag _tableTag;

    /// <summary>
    /// Initializes an instance of <see cref="TableBlock"/> with byte array and table tag.
    /// </summary>
    /// <param name="theBytes"></param>
    /// <param name="theTag"></param>
    internal TableBlock(byte[] theBytes, TableTag theTag)
    {
        _bytes = theBytes;
        _tableTag = theTag;
    }

    /// <summary>
    /// Initializes an instance of <see cref="TableBlock"/> with byte pointer, length and table tag. 
    /// </summary>
    /// <param name="theBytes"></param>
    /// <param name="theLength"></param>
    /// <param name="theTag"></param>
    internal unsafe TableBlock(byte* theBytes, int theLength, TableTag theTag)
    {
        // The pointer data is copied into a managed array, so this instance keeps no reference to
        // the native memory afterwards.
        _bytes = FontDataHelper.WriteToBytearray(theBytes, theLength);
        _tableTag = theTag;
    }

    /// <summary>
    ///  Get the table bytes in a byte array.
    /// </summary>
    internal byte[] Bytes => _bytes;

    /// <summary>
    ///  Write the table.
    /// </summary>
    internal void WriteTable(FontWriter output, List<TableRecord> tableEntries)
    {
        // The offset is read before writing so the record points at the first byte of this table's
        // data.
        var record = new TableRecord
        {
            Table = _tableTag,
            Offset = output.NextPosition
        };
        output.WriteDATA(Bytes);
        // The length is measured before padding, so it covers only the table data; e.g. 10 bytes
        // give a length of 10 even though the next table then starts 12 bytes on.
        record.Length = output.NextPosition - record.Offset;
        tableEntries.Add(record);

        // Padding follows recording, so the next table begins on a four-byte boundary without the
        // pad bytes being counted in this table's length.
        output.PadToFourBytePosition();
    }
}
