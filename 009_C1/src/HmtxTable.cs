/*
 * Holds per-glyph advance widths and left side bearings. The first metricCount entries are 4-byte
 * width/bearing pairs, and each remaining glyph has only a 2-byte bearing. Reads are bounded by
 * the table length, and unread entries stay 0. Write emits the same two-part layout for counts
 * given by the caller. GetAdvanceWidth lets glyphs past the pairs reuse the last width.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Documents.Text;
internal class HmtxTable : FontTable
{
  private readonly ushort[] advanceWidths;
  private readonly short[] leftSideBearings;
  private readonly int lastIndex;
  internal unsafe HmtxTable(byte* data, int glyphCount, int metricCount, int length)
  {
    this.advanceWidths = new ushort[metricCount];
    this.leftSideBearings = new short[glyphCount];
    this.lastIndex = metricCount - 1;
    // Caps the reads at the number of whole 4-byte pairs in length, and reads none for a negative
    // length. For example, metricCount 10 and length 30 read 7 pairs and leave the other widths at
    // 0.
    int readableMetrics = Math.Min(metricCount, Math.Max(length, 0) >> 2);
    for (int index = 0; index < readableMetrics; index++)
    {
      this.advanceWidths[index] = BigEndianReader.e(data);
      this.leftSideBearings[index] = BigEndianReader.k(data + 2);
      data += 4;
    }

    // Limits the trailing bearings to what fits after the pairs. For example, metricCount 2 and
    // length 14 give (14 - 8) >> 1 = 3 extra, so glyphCount is capped at 5.
    glyphCount = Math.Min(glyphCount, (length - (metricCount << 2) >> 1) + metricCount);
    while (metricCount < glyphCount)
    {
      this.leftSideBearings[metricCount] = BigEndianReader.k(data);
      metricCount++;
      data += 2;
    }
  }

  internal int LastIndex
  {
    get
    {
      return this.lastIndex;
    }
  }

  internal void Write(FontWriter writer, List<TableRecord> records, int glyphCount, int metricCount)
  {
    TableRecord record = new TableRecord();
    record.Table = TableTag.hmtx;
    record.Offset = writer.NextPosition;
    // Reserves 4 bytes per pair plus 2 per trailing bearing. For 10 glyphs with 3 metrics this is
    // 12 + 14 = 26 bytes.
    writer.EnsureExtraSpace(metricCount * 4 + (glyphCount - metricCount) * 2);
    for (int index = 0; index < metricCount; index++)
    {
      writer.WriteUSHORT(this.advanceWidths[index]);
      writer.WriteSHORT(this.leftSideBearings[index]);
    }

    while (metricCount < glyphCount)
    {
      writer.WriteSHORT(this.leftSideBearings[metricCount]);
      metricCount++;
    }

    record.Length = writer.NextPosition - record.Offset;
    records.Add(record);
    writer.PadToFourBytePosition();
  }

  public ushort GetAdvanceWidth(int glyph)
  {
    // Glyphs past the pairs share the final width. With 3 metrics, glyph 7 returns
    // advanceWidths[2].
    if (glyph <= this.lastIndex)
    {
      return this.advanceWidths[glyph];
    }

    return this.advanceWidths[this.lastIndex];
  }

  public short GetLeftSideBearing(int glyph)
  {
    return this.leftSideBearings[glyph];
  }
}
