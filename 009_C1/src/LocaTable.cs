/*
 * Reads a glyph offset array in 16-bit or 32-bit entries, keeping at most glyphCount + 1 entries
 * and no more than length allows. Short entries are doubled, so a stored 100 becomes 200.
 */
using System;
internal class LocaTable : FontTable
{
  private readonly int[] offsets;
  internal unsafe LocaTable(byte* data, int length, int glyphCount, bool longFormat)
  {
    if (!longFormat)
    {
      // For example, length 10 allows at most 5 short entries even if glyphCount is larger.
      int shortCount = Math.Min(length >> 1, glyphCount + 1);
      this.offsets = new int[shortCount];
      for (int i = 0; i < shortCount; i++)
      {
        this.offsets[i] = BigEndianReader.h(data, i << 1) << 1;
      }

      return;
    }

    // For example, length 10 allows only 2 long entries.
    int longCount = Math.Min(length >> 2, glyphCount + 1);
    this.offsets = new int[longCount];
    for (int i = 0; i < longCount; i++)
    {
      this.offsets[i] = BigEndianReader.s(data, i << 2);
    }
  }

  public int[] Offsets
  {
    get
    {
      return this.offsets;
    }
  }
}
