/*
 * Decodes the name records of a font table tagged TableTag.name. The header gives the format, the
 * record count and the storage offset. Fixed 12-byte records follow, each with platform, encoding,
 * language and name IDs plus a length and an offset into the storage area. Each NameRecord decodes
 * its string according to its platform. In format 1 a list of language-tag strings follows the
 * records.
 */
using System.Text;
using GrapeCity.Documents.Text;
internal class NameTable : TableBlock
{
  /// <summary>
  /// A big-endian UTF-16 decoder shared by every record and language tag.
  /// </summary>
  private readonly static UnicodeEncoding unicode = new UnicodeEncoding(true, true);
  private NameTable.NameRecord[] nameRecords;
  private string[] langTagStrings;
  internal unsafe NameTable(byte* data, int length) : base(data, length, TableTag.name)
  {
    this.Read(data);
  }

  internal unsafe NameTable(byte[] data) : base(data, TableTag.name)
  {
    fixed (byte* pointer = data)
    {
      this.Read(pointer);
    }
  }

  public NameTable.NameRecord[] NameRecords
  {
    get
    {
      return this.nameRecords;
    }
  }

  public string[] LangTagStrings
  {
    get
    {
      return this.langTagStrings;
    }
  }

  private unsafe void Read(byte* data)
  {
    int format = BigEndianReader.g(data);
    int count = BigEndianReader.g(data + 2);
    int storageOffset = BigEndianReader.g(data + 4);
    byte* record = data + 6;
    byte* storage = data + storageOffset;
    this.nameRecords = new NameTable.NameRecord[count];
    for (int i = 0; i < count; i++)
    {
      this.nameRecords[i] = new NameTable.NameRecord(record, storage);
      // Each record is 12 bytes, so after the loop the pointer sits just past the last record.
      record += 12;
    }

    // For format 1, the language-tag count and its 4-byte length/offset pairs start right after
    // the name records. For other formats LangTagStrings stays null.
    if (format == 1)
    {
      count = BigEndianReader.g(record);
      this.langTagStrings = new string[count];
      record += 2;
      for (int j = 0; j < count; j++)
      {
        int length = BigEndianReader.g(record);
        int offset = BigEndianReader.g(record + 2);
        // Language tags are always decoded as big-endian UTF-16, at offsets relative to the
        // storage area.
        this.langTagStrings[j] = NameTable.unicode.GetString(storage + offset, length);
        record += 4;
      }
    }
  }

  public class NameRecord
  {
    private readonly ushort platformId;
    private readonly ushort encodingId;
    private readonly ushort languageId;
    private readonly ushort nameId;
    private readonly string value;
    internal unsafe NameRecord(byte* record, byte* storage)
    {
      this.platformId = BigEndianReader.e(record);
      this.encodingId = BigEndianReader.e(record + 2);
      this.languageId = BigEndianReader.e(record + 4);
      this.nameId = BigEndianReader.e(record + 6);
      int length = BigEndianReader.g(record + 8);
      storage += BigEndianReader.g(record + 10);
      // Platforms 0 and 3 decode as big-endian UTF-16. Platform 1 maps one byte to one char.
      // Platform 2 uses UTF-16 only for encoding 1. Any other platform gives an empty string.
      switch (this.platformId)
      {
      case 0:
      case 3:
        this.value = NameTable.unicode.GetString(storage, length);
        break;
      case 1:
        this.value = NameTable.NameRecord.ReadByteString(storage, length);
        break;
      case 2:
        if (this.encodingId == 1)
        {
          this.value = NameTable.unicode.GetString(storage, length);
        }
        else
        {
          this.value = NameTable.NameRecord.ReadByteString(storage, length);
        }

        break;
      default:
        this.value = string.Empty;
        break;
      }
    }

    public int PlatformId
    {
      get
      {
        return this.platformId;
      }
    }

    public int EncodingId
    {
      get
      {
        return this.encodingId;
      }
    }

    public int LanguageId
    {
      get
      {
        return this.languageId;
      }
    }

    public int NameId
    {
      get
      {
        return this.nameId;
      }
    }

    public string Value
    {
      get
      {
        return this.value;
      }
    }

    /// <summary>
    /// Widens each byte straight to a char, so 0x41 becomes 'A' and bytes above 127 become U+0080
    /// to U+00FF. No code page is applied.
    /// </summary>
    private static unsafe string ReadByteString(byte* text, int length)
    {
      StringBuilder builder = new StringBuilder(length);
      for (int i = 0; i < length; i++)
      {
        builder.Append((char)text[i]);
      }

      return builder.ToString();
    }
  }
}
