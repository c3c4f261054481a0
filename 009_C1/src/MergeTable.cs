/*
 * Reads a square byte matrix of class pairs and an array of records from a table tagged
 * TableTag.MERG. The class count at offset 2 sets the matrix size. The 16-bit offsets at 4 and 8
 * locate the matrix and the record offset array, both measured from the table start. Either
 * constructor routes its data to the same Read method.
 */
using GrapeCity.Documents.Text;
internal class MergeTable : TableBlock
{
  private byte[] mergeData;
  private OpenTypeTags.MergeRecord[] mergeRecords;
  private int classCount;
  internal unsafe MergeTable(byte* data, int length) : base(data, length, TableTag.MERG)
  {
    this.Read(data);
  }

  internal unsafe MergeTable(byte[] data) : base(data, TableTag.MERG)
  {
    // The managed array is pinned only while Read runs.
    fixed (byte* pointer = data)
    {
      this.Read(pointer);
    }
  }

  public int ClassCount
  {
    get
    {
      return this.classCount;
    }
  }

  public byte[] MergeData
  {
    get
    {
      return this.mergeData;
    }
  }

  public OpenTypeTags.MergeRecord[] MergeRecords
  {
    get
    {
      return this.mergeRecords;
    }
  }

  private unsafe void Read(byte* data)
  {
    int count = BigEndianReader.g(data + 2);
    this.classCount = count;
    // The matrix holds one byte per class pair, so 3 classes give 9 bytes.
    count *= count;
    this.mergeData = FontDataHelper.WriteToBytearray(data + BigEndianReader.g(data + 4), count);
    int recordCount = BigEndianReader.g(data + 6);
    this.mergeRecords = new OpenTypeTags.MergeRecord[recordCount];
    // Record offsets are relative to the table start, not to the offset array, so the start is
    // kept before data moves.
    byte* start = data;
    data += BigEndianReader.g(data + 8);
    for (int i = 0; i < recordCount; i++)
    {
      this.mergeRecords[i] = new OpenTypeTags.MergeRecord(start + BigEndianReader.g(data), true);
      data += 2;
    }
  }
}
