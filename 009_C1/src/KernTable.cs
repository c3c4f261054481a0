/*
 * Parses kerning subtables and answers pair lookups. The table header gives a count of subtables,
 * each found by adding the previous one's length field. Each KernSubtable flattens either a pair
 * list or a class-based layout into parallel arrays of keys and values. Each key holds the left
 * glyph in its high 16 bits and the right glyph in its low 16 bits. The subtable then builds an
 * index from left glyphs below 8192 to the slice of keys that start with them. GetKerning
 * binary-searches only that slice and returns a position in PairValues, not the adjustment itself.
 */
using System.Collections.Generic;
internal class KernTable : FontTable
{
  private readonly KernTable.KernSubtable[] subtables;
  internal unsafe KernTable(byte* data)
  {
    // A non-zero value in the first two bytes yields an empty subtable array, and nothing further
    // is parsed.
    if (BigEndianReader.g(data) != 0)
    {
      this.subtables = new KernTable.KernSubtable[0];
      return;
    }

    int count = BigEndianReader.g(data + 2);
    data += 4;
    this.subtables = new KernTable.KernSubtable[count];
    for (int i = 0; i < count; i++)
    {
      this.subtables[i] = new KernTable.KernSubtable(data);
      // The 16-bit length at offset 2 of the current subtable moves data to the next one.
      data += BigEndianReader.g(data + 2);
    }
  }

  public KernTable.KernSubtable[] Subtables
  {
    get
    {
      return this.subtables;
    }
  }

  public class KernSubtable
  {
    /// <summary>
    /// GetKerning's binary search needs these keys in ascending order. ReadFormat2 builds them
    /// ascending, while ReadFormat0 keeps the order found in the data.
    /// </summary>
    private uint[] pairKeys;
    private short[] pairValues;
    /// <summary>
    /// Indexed by left glyph below 8192. Each entry holds a position in rangeStarts, and GetKerning
    /// treats a negative entry as meaning there are no pairs.
    /// </summary>
    private readonly int[] rangeByFirstGlyph;
    private readonly int[] rangeStarts;
    private int pairCount;
    /// <summary>
    /// Position of the first key whose left glyph is 8192 or more, or pairCount when there is none.
    /// </summary>
    private readonly int largeGlyphStart;
    private readonly ushort coverage;
    internal unsafe KernSubtable(byte* data)
    {
      this.coverage = BigEndianReader.e(data + 4);
      // A high coverage byte of 2 selects the class-based reader. Every other value goes to
      // ReadFormat0.
      if (this.coverage >> 8 == 2)
      {
        this.ReadFormat2(data);
      }
      else
      {
        this.ReadFormat0(data);
      }

      List<int> starts = new List<int>();
      this.rangeByFirstGlyph = new int[8192];
      fixed (int* table = this.rangeByFirstGlyph)
      {
        FontDataHelper.i((long*)table);
        int lastGlyph = -1;
        uint[] keys = this.pairKeys;
        this.largeGlyphStart = -1;
        for (int i = 0; i < keys.Length; i++)
        {
          int firstGlyph = (int)(keys[i] >> 16);
          // Only a left glyph larger than any seen so far opens a new range. For example, keys
          // with left glyphs 5, 5, 9 set table[5] = 0 and table[9] = 1 and give starts [0, 2], and
          // the end sentinel 3 is appended after the loop.
          if (lastGlyph < firstGlyph)
          {
            // At the first left glyph of 8192 or more the scan stops. Its index closes the last
            // small range and marks where the large-glyph block begins.
            if (firstGlyph >= 8192)
            {
              starts.Add(i);
              this.largeGlyphStart = i;
              break;
            }

            lastGlyph = firstGlyph;
            table[firstGlyph] = starts.Count;
            starts.Add(i);
          }
        }

        if (this.largeGlyphStart < 0)
        {
          // With no large glyphs, pairCount is appended so that the last range still has an end
          // bound.
          this.largeGlyphStart = this.pairCount;
          starts.Add(this.pairCount);
        }
      }

      this.rangeStarts = starts.ToArray();
    }

    public int PairCount
    {
      get
      {
        return this.pairCount;
      }
    }

    public uint[] PairKeys
    {
      get
      {
        return this.pairKeys;
      }
    }

    public short[] PairValues
    {
      get
      {
        return this.pairValues;
      }
    }

    public bool Horizontal
    {
      get
      {
        return (this.coverage & 1) != 0;
      }
    }

    public bool Minimum
    {
      get
      {
        return (this.coverage & 2) != 0;
      }
    }

    public bool CrossStream
    {
      get
      {
        return (this.coverage & 4) != 0;
      }
    }

    public bool OverrideValues
    {
      get
      {
        return (this.coverage & 8) != 0;
      }
    }

    /// <summary>
    /// Returns the index of the pair in PairKeys and PairValues, or -1 when the pair is absent.
    /// With the ranges above, left 5 searches indices 0 to 1, and left 9000 searches from
    /// largeGlyphStart to the end.
    /// </summary>
    public int GetKerning(ushort left, ushort right)
    {
      int low, high;
      if (left < 8192)
      {
        high = this.rangeByFirstGlyph[left];
        if (high < 0)
        {
          return -1;
        }

        low = this.rangeStarts[high];
        // The next range's start minus one is this range's last index, which is why a sentinel is
        // always appended.
        high = this.rangeStarts[high + 1] - 1;
      }
      else
      {
        low = this.largeGlyphStart;
        high = this.pairCount - 1;
      }

      uint[] keys = this.pairKeys;
      // For example, left 5 and right 7 give key 0x00050007.
      uint key = ((uint)left << 16) + (uint)right;
      while (low <= high)
      {
        // Addition binds tighter than the shift, so this is (low + high) / 2.
        int middle = low + high >> 1;
        uint current = keys[middle];
        if (key < current)
        {
          high = middle - 1;
        }
        else
        {
          if (current < key)
          {
            low = middle + 1;
          }
          else
          {
            return middle;
          }
        }
      }

      return -1;
    }

    private unsafe void ReadFormat0(byte* data)
    {
      // The pair count sits at offset 6. The first 6-byte record starts 8 bytes later, at offset
      // 14, and holds a 32-bit key followed by a signed value at +4.
      data += 6;
      int count = BigEndianReader.g(data);
      this.pairCount = count;
      this.pairKeys = new uint[count];
      this.pairValues = new short[count];
      data += 8;
      for (int i = 0; i < count; i++)
      {
        this.pairKeys[i] = BigEndianReader.p(data);
        this.pairValues[i] = BigEndianReader.k(data + 4);
        data += 6;
      }
    }

    /// <summary>
    /// The 16-bit offsets at 8, 10 and 12 are measured from the subtable start. Each class table
    /// holds a first glyph, a count, then one 16-bit class per glyph. Glyphs whose class is 0 get
    /// no pairs, so the result holds usedLeft * usedRight pairs. For example, left classes 0, 4, 8
    /// and right classes 2, 0 give 2 pairs.
    /// </summary>
    private unsafe void ReadFormat2(byte* data)
    {
      byte* leftTable = data + BigEndianReader.g(data + 8);
      byte* rightTable = data + BigEndianReader.g(data + 10);
      byte* values = data + BigEndianReader.g(data + 12);
      int firstLeft = BigEndianReader.g(leftTable);
      int leftCount = BigEndianReader.g(leftTable + 2);
      leftTable += 4;
      int firstRight = BigEndianReader.g(rightTable);
      int rightCount = BigEndianReader.g(rightTable + 2);
      rightTable += 4;
      ushort[] leftClasses = new ushort[leftCount];
      ushort[] rightClasses = new ushort[rightCount];
      int usedLeft = 0;
      int usedRight = 0;
      for (int i = 0; i < leftCount; i++)
      {
        ushort leftClass = BigEndianReader.e(leftTable);
        if (leftClass != 0)
        {
          leftClasses[i] = leftClass;
          usedLeft += 1;
        }

        leftTable += 2;
      }

      for (int i = 0; i < rightCount; i++)
      {
        ushort rightClass = BigEndianReader.e(rightTable);
        if (rightClass != 0)
        {
          rightClasses[i] = rightClass;
          usedRight += 1;
        }

        rightTable += 2;
      }

      int total = usedLeft * usedRight;
      this.pairCount = total;
      this.pairKeys = new uint[total];
      this.pairValues = new short[total];
      int index = 0;
      for (int i = 0; i < leftCount; i++)
      {
        int leftClass = leftClasses[i];
        if (leftClass != 0)
        {
          // The shift applies to the sum, giving (firstLeft + i) << 16.
          uint leftKey = (uint)(firstLeft + i << 16);
          for (int j = 0; j < rightCount; j++)
          {
            int rightClass = rightClasses[j];
            if (rightClass != 0)
            {
              this.pairKeys[index] = (uint)(firstRight + j) | leftKey;
              // The two class values are summed and passed with the subtable start to
              // BigEndianReader.l.
              this.pairValues[index] = BigEndianReader.l(data, leftClass + rightClass);
              index += 1;
            }
          }
        }
      }
    }
  }
}
