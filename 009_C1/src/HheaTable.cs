/*
 * Keeps the horizontal header values read from big-endian data and writes them back as a 36-byte
 * TableTag.hhea table. The constructor reads signed and unsigned 16-bit fields from offsets 4 to
 * 23 and the metric count from offset 34. Write reproduces that layout, writing constants for the
 * version bytes and zeros for the skipped range. The start offset and length go into a
 * TableRecord, and the writer is then padded to four bytes.
 */
using System.Collections.Generic;
using GrapeCity.Documents.Text;
internal class HheaTable : FontTable
{
  private readonly short ascender;
  private readonly short descender;
  private readonly short lineGap;
  private readonly ushort advanceWidthMax;
  private readonly short minLeftSideBearing;
  private readonly short minRightSideBearing;
  private readonly short xMaxExtent;
  private readonly short caretSlopeRise;
  private readonly short caretSlopeRun;
  private readonly short caretOffset;
  private readonly ushort numberOfHMetrics;
  internal unsafe HheaTable(byte* data)
  {
    this.ascender = BigEndianReader.k(data + 4);
    this.descender = BigEndianReader.k(data + 6);
    this.lineGap = BigEndianReader.k(data + 8);
    this.advanceWidthMax = BigEndianReader.e(data + 10);
    this.minLeftSideBearing = BigEndianReader.k(data + 12);
    this.minRightSideBearing = BigEndianReader.k(data + 14);
    this.xMaxExtent = BigEndianReader.k(data + 16);
    this.caretSlopeRise = BigEndianReader.k(data + 18);
    this.caretSlopeRun = BigEndianReader.k(data + 20);
    this.caretOffset = BigEndianReader.k(data + 22);
    // Bytes 24 through 33 are skipped here. Write emits them as zeros.
    this.numberOfHMetrics = BigEndianReader.e(data + 34);
  }

  internal void Write(FontWriter writer, List<TableRecord> records)
  {
    TableRecord record = new TableRecord();
    record.Table = TableTag.hhea;
    record.Offset = writer.NextPosition;
    // Exactly 36 bytes follow: twelve 16-bit values, two 32-bit zeros, one 16-bit zero and the
    // metric count. This puts numberOfHMetrics back at offset 34.
    writer.EnsureExtraSpace(36);
    // The first four bytes are always written as 1 and 0, whatever the source held.
    writer.WriteUSHORT(1);
    writer.WriteUSHORT(0);
    writer.WriteSHORT(this.ascender);
    writer.WriteSHORT(this.descender);
    writer.WriteSHORT(this.lineGap);
    writer.WriteUSHORT(this.advanceWidthMax);
    writer.WriteSHORT(this.minLeftSideBearing);
    writer.WriteSHORT(this.minRightSideBearing);
    writer.WriteSHORT(this.xMaxExtent);
    writer.WriteSHORT(this.caretSlopeRise);
    writer.WriteSHORT(this.caretSlopeRun);
    writer.WriteSHORT(this.caretOffset);
    // These two 32-bit zeros and the 16-bit zero below cover offsets 24 to 33, which the
    // constructor does not keep.
    writer.WriteULONG(0u);
    writer.WriteULONG(0u);
    writer.WriteUSHORT(0);
    writer.WriteUSHORT(this.numberOfHMetrics);
    // Measured before padding, so the record length stays 36.
    record.Length = writer.NextPosition - record.Offset;
    records.Add(record);
    writer.PadToFourBytePosition();
  }

  public short Ascender
  {
    get
    {
      return this.ascender;
    }
  }

  public short Descender
  {
    get
    {
      return this.descender;
    }
  }

  public short LineGap
  {
    get
    {
      return this.lineGap;
    }
  }

  public int AdvanceWidthMax
  {
    get
    {
      return this.advanceWidthMax;
    }
  }

  public short MinLeftSideBearing
  {
    get
    {
      return this.minLeftSideBearing;
    }
  }

  public short MinRightSideBearing
  {
    get
    {
      return this.minRightSideBearing;
    }
  }

  public short XMaxExtent
  {
    get
    {
      return this.xMaxExtent;
    }
  }

  public short CaretSlopeRise
  {
    get
    {
      return this.caretSlopeRise;
    }
  }

  public short CaretSlopeRun
  {
    get
    {
      return this.caretSlopeRun;
    }
  }

  public short CaretOffset
  {
    get
    {
      return this.caretOffset;
    }
  }

  public ushort NumberOfHMetrics
  {
    get
    {
      return this.numberOfHMetrics;
    }
  }
}
