/*
 * Reads the glyph count and, in the full form, thirteen limit values, then writes them back as a
 * TableTag.maxp table. The version read at offset 0 decides the form. A version of 65536 yields
 * the full field set, 20480 yields only the glyph count, and any other value is reported and
 * handled like 20480. Write chooses between the two layouts from that same flag, so the output
 * version matches the form that was read. In the short form the limit getters all return 0,
 * because those fields are never assigned.
 */
using System.Collections.Generic;
using GrapeCity.Documents.Text;
internal class MaxpTable : FontTable
{
  private readonly ushort numGlyphs;
  private readonly ushort maxPoints;
  private readonly ushort maxContours;
  private readonly ushort maxCompositePoints;
  private readonly ushort maxCompositeContours;
  private readonly ushort maxZones;
  private readonly ushort maxTwilightPoints;
  private readonly ushort maxStorage;
  private readonly ushort maxFunctionDefs;
  private readonly ushort maxInstructionDefs;
  private readonly ushort maxStackElements;
  private readonly ushort maxSizeOfInstructions;
  private readonly ushort maxComponentElements;
  private readonly ushort maxComponentDepth;
  private readonly bool hasFullData;
  internal unsafe MaxpTable(byte* data)
  {
    uint version = BigEndianReader.p(data);
    if (version == 65536u)
    {
      this.hasFullData = true;
    }
    else
    {
      if (version == 20480u)
      {
        this.hasFullData = false;
      }
      else
      {
        // If control returns from FontErrors.be, the table is read in the short form.
        FontErrors.be(version);
        this.hasFullData = false;
      }
    }

    // The glyph count at offset 4 is present in both forms.
    this.numGlyphs = BigEndianReader.e(data + 4);
    if (!this.hasFullData)
    {
      return;
    }

    // The thirteen limits are consecutive 16-bit values from offset 6 to offset 30.
    this.maxPoints = BigEndianReader.e(data + 6);
    this.maxContours = BigEndianReader.e(data + 8);
    this.maxCompositePoints = BigEndianReader.e(data + 10);
    this.maxCompositeContours = BigEndianReader.e(data + 12);
    this.maxZones = BigEndianReader.e(data + 14);
    this.maxTwilightPoints = BigEndianReader.e(data + 16);
    this.maxStorage = BigEndianReader.e(data + 18);
    this.maxFunctionDefs = BigEndianReader.e(data + 20);
    this.maxInstructionDefs = BigEndianReader.e(data + 22);
    this.maxStackElements = BigEndianReader.e(data + 24);
    this.maxSizeOfInstructions = BigEndianReader.e(data + 26);
    this.maxComponentElements = BigEndianReader.e(data + 28);
    this.maxComponentDepth = BigEndianReader.e(data + 30);
  }

  internal void Write(FontWriter writer, List<TableRecord> records)
  {
    TableRecord record = new TableRecord();
    record.Table = TableTag.maxp;
    record.Offset = writer.NextPosition;
    if (!this.hasFullData)
    {
      // The short form writes only 6 bytes: the version and the glyph count.
      writer.WriteLONG(20480);
      writer.WriteUSHORT(this.numGlyphs);
    }
    else
    {
      // The full form writes a 4-byte version plus fourteen 16-bit values, 32 bytes in all. Each
      // field lands at the offset it was read from.
      writer.EnsureExtraSpace(32);
      writer.WriteLONG(65536);
      writer.WriteUSHORT(this.numGlyphs);
      writer.WriteUSHORT(this.maxPoints);
      writer.WriteUSHORT(this.maxContours);
      writer.WriteUSHORT(this.maxCompositePoints);
      writer.WriteUSHORT(this.maxCompositeContours);
      writer.WriteUSHORT(this.maxZones);
      writer.WriteUSHORT(this.maxTwilightPoints);
      writer.WriteUSHORT(this.maxStorage);
      writer.WriteUSHORT(this.maxFunctionDefs);
      writer.WriteUSHORT(this.maxInstructionDefs);
      writer.WriteUSHORT(this.maxStackElements);
      writer.WriteUSHORT(this.maxSizeOfInstructions);
      writer.WriteUSHORT(this.maxComponentElements);
      writer.WriteUSHORT(this.maxComponentDepth);
    }

    // Measured before padding, so the length is 6 or 32.
    record.Length = writer.NextPosition - record.Offset;
    records.Add(record);
    writer.PadToFourBytePosition();
  }

  public bool HasFullData
  {
    get
    {
      return this.hasFullData;
    }
  }

  public ushort NumGlyphs
  {
    get
    {
      return this.numGlyphs;
    }
  }

  /// <summary>
  /// This and the other limit getters below return 0 when HasFullData is false.
  /// </summary>
  public int MaxPoints
  {
    get
    {
      return this.maxPoints;
    }
  }

  public int MaxContours
  {
    get
    {
      return this.maxContours;
    }
  }

  public int MaxCompositePoints
  {
    get
    {
      return this.maxCompositePoints;
    }
  }

  public int MaxCompositeContours
  {
    get
    {
      return this.maxCompositeContours;
    }
  }

  public int MaxZones
  {
    get
    {
      return this.maxZones;
    }
  }

  public int MaxTwilightPoints
  {
    get
    {
      return this.maxTwilightPoints;
    }
  }

  public int MaxStorage
  {
    get
    {
      return this.maxStorage;
    }
  }

  public int MaxFunctionDefs
  {
    get
    {
      return this.maxFunctionDefs;
    }
  }

  public int MaxInstructionDefs
  {
    get
    {
      return this.maxInstructionDefs;
    }
  }

  public int MaxStackElements
  {
    get
    {
      return this.maxStackElements;
    }
  }

  public int MaxSizeOfInstructions
  {
    get
    {
      return this.maxSizeOfInstructions;
    }
  }

  public int MaxComponentElements
  {
    get
    {
      return this.maxComponentElements;
    }
  }

  public int MaxComponentDepth
  {
    get
    {
      return this.maxComponentDepth;
    }
  }
}
