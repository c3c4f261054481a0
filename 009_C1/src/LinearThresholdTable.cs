/*
 * Copies a count-prefixed run of bytes and writes it back as a TableTag.LTSH table. The
 * constructor takes the count at offset 2 and copies that many bytes from offset 4. Write emits a
 * zero, the array length and the bytes, records the table, then pads to four bytes.
 */
using System.Collections.Generic;
using GrapeCity.Documents.Text;
internal class LinearThresholdTable : FontTable
{
  private readonly byte[] thresholds;
  internal unsafe LinearThresholdTable(byte* data)
  {
    int count = BigEndianReader.g(data + 2);
    this.thresholds = FontDataHelper.WriteToBytearray(data + 4, count);
  }

  internal void Write(FontWriter writer, List<TableRecord> records)
  {
    TableRecord record = new TableRecord();
    record.Table = TableTag.LTSH;
    record.Offset = writer.NextPosition;
    int count = this.thresholds.Length;
    // Reserves the 4 header bytes plus one byte per entry.
    writer.EnsureExtraSpace(count + 4);
    writer.WriteUSHORT(0);
    // The count comes from the stored array, so it always matches the bytes written next.
    writer.WriteInt_USHORT(count);
    writer.WriteDATA(this.thresholds);
    record.Length = writer.NextPosition - record.Offset;
    records.Add(record);
    writer.PadToFourBytePosition();
  }

  public byte[] Data
  {
    get
    {
      return this.thresholds;
    }
  }
}
