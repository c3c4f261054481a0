/*
 * Reads and writes a six-byte record whose first three bytes hold a big-endian offset, with the
 * top bit picking the layout. Clear means a 16-bit length and a kind, with Tag set to 255; set
 * means a 23-bit offset, 8-bit length, kind and tag.
 */
#nullable disable
internal struct TableEntry
{
  public int Offset;
  public ushort Length;
  public byte Kind;
  public byte Tag;

  internal unsafe TableEntry(byte* ptr)
  {
    int word = (*ptr << 8) + ptr[1] << 8 | ptr[2];
    if ((word & 0x800000) == 0)
    {
      this.Offset = word;
      this.Length = (ushort) ((ptr[3] << 8) + ptr[4]);
      this.Kind = ptr[5];
      this.Tag = byte.MaxValue;
    }
    else
    {
      this.Offset = word & 0x7FFFFF;
      this.Length = ptr[3];
      this.Kind = ptr[4];
      this.Tag = ptr[5];
    }
  }

  internal int EndOffset => this.Offset + this.Length;

  internal void WriteTo(byte[] bytes)
  {
    uint offset = (uint) this.Offset;
    // A Tag of 255 selects the 16-bit-length layout on write, matching the reader; the other
    // layout keeps only the low byte of Length.
    if (this.Tag == byte.MaxValue)
    {
      bytes[0] = (byte) (offset >> 16);
      bytes[1] = (byte) (offset >> 8);
      bytes[2] = (byte) offset;
      bytes[3] = (byte) (this.Length >> 8);
      bytes[4] = (byte) this.Length;
      bytes[5] = this.Kind;
    }
    else
    {
      uint markedOffset = offset | 0x800000U;
      bytes[0] = (byte) (markedOffset >> 16);
      bytes[1] = (byte) (markedOffset >> 8);
      bytes[2] = (byte) markedOffset;
      bytes[3] = (byte) this.Length;
      bytes[4] = this.Kind;
      bytes[5] = this.Tag;
    }
  }
}
