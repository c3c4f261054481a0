/*
 * Holds header fields read from big-endian font data and writes them back as a TableTag.head
 * table. The constructor copies each field from a fixed byte offset into a readonly field. Write
 * emits the same fields in the same positions, filling the bytes the constructor does not keep
 * with constants. It then records the table's start and byte length in a TableRecord added to the
 * caller's list, and pads the writer to a four-byte boundary. The getters return the stored
 * values, plus a width and height derived from the bounds.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Documents.Text;
internal class HeadTable : FontTable
{
  private readonly int fontRevision;
  private readonly ushort flags;
  private readonly ushort unitsPerEm;
  private readonly DateTime created;
  private readonly DateTime modified;
  private readonly short xMin;
  private readonly short yMin;
  private readonly short xMax;
  private readonly short yMax;
  private readonly ushort macStyle;
  private readonly ushort lowestRecPpem;
  private readonly bool longLocaFormat;
  internal unsafe HeadTable(byte* data)
  {
    // Of bytes 0 to 15, only the value at offset 4 is kept. Write regenerates the rest as
    // constants.
    this.fontRevision = (int)BigEndianReader.r(data + 4);
    this.flags = BigEndianReader.e(data + 16);
    this.unitsPerEm = BigEndianReader.e(data + 18);
    this.created = BigEndianReader.x(data + 20);
    this.modified = BigEndianReader.x(data + 28);
    this.xMin = BigEndianReader.k(data + 36);
    this.yMin = BigEndianReader.k(data + 38);
    this.xMax = BigEndianReader.k(data + 40);
    this.yMax = BigEndianReader.k(data + 42);
    this.macStyle = BigEndianReader.e(data + 44);
    this.lowestRecPpem = BigEndianReader.e(data + 46);
    // Only a value of exactly 1 at offset 50 sets the flag. Any other value, including 0, leaves
    // it false.
    this.longLocaFormat = BigEndianReader.g(data + 50) == 1;
  }

  internal void Write(FontWriter writer, List<TableRecord> records)
  {
    TableRecord record = new TableRecord();
    record.Table = TableTag.head;
    // The offset is taken before the first write, so Length below counts exactly the bytes this
    // method emits.
    record.Offset = writer.NextPosition;
    // These four writes fill offsets 0 to 15. Only the second comes from the source data; the
    // others are fixed for every output.
    writer.WriteULONG(65536u);
    writer.WriteLONG(this.fontRevision);
    writer.WriteLONG(0);
    writer.WriteLONG(1594834165);
    writer.WriteUSHORT(this.flags);
    writer.WriteUSHORT(this.unitsPerEm);
    writer.WriteLONGDATETIME(this.created);
    writer.WriteLONGDATETIME(this.modified);
    writer.WriteSHORT(this.xMin);
    writer.WriteSHORT(this.yMin);
    writer.WriteSHORT(this.xMax);
    writer.WriteSHORT(this.yMax);
    writer.WriteUSHORT(this.macStyle);
    writer.WriteUSHORT(this.lowestRecPpem);
    // The writes lay out 54 bytes, with every stored field at the offset the constructor read it
    // from. Offsets 48 and 52 get constants instead.
    writer.WriteSHORT(2);
    writer.WriteInt_SHORT(this.longLocaFormat ? 1 : 0);
    writer.WriteSHORT(0);
    // Length is measured before padding, so the pad bytes are not counted in the record.
    record.Length = writer.NextPosition - record.Offset;
    records.Add(record);
    writer.PadToFourBytePosition();
  }

  public int FontRevision
  {
    get
    {
      return this.fontRevision;
    }
  }

  public int Flags
  {
    get
    {
      return this.flags;
    }
  }

  public ushort UnitsPerEm
  {
    get
    {
      return this.unitsPerEm;
    }
  }

  public DateTime Created
  {
    get
    {
      return this.created;
    }
  }

  public DateTime Modified
  {
    get
    {
      return this.modified;
    }
  }

  public short Width
  {
    get
    {
      // Computed in int and cast back to short. For example, xMin -100 and xMax 900 give 1000. A
      // span above 32767 comes back negative after the cast.
      return (short)(this.xMax - this.xMin);
    }
  }

  public short Height
  {
    get
    {
      return (short)(this.yMax - this.yMin);
    }
  }

  public short XMin
  {
    get
    {
      return this.xMin;
    }
  }

  public short YMin
  {
    get
    {
      return this.yMin;
    }
  }

  public short XMax
  {
    get
    {
      return this.xMax;
    }
  }

  public short YMax
  {
    get
    {
      return this.yMax;
    }
  }

  public int MacStyle
  {
    get
    {
      return this.macStyle;
    }
  }

  public ushort LowestRecPpem
  {
    get
    {
      return this.lowestRecPpem;
    }
  }

  public bool IndexToLocFormat
  {
    get
    {
      // True only when the source held 1 at offset 50.
      return this.longLocaFormat;
    }
  }
}
