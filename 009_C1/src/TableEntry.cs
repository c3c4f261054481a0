#nullable disable
/// <summary>
/// Six-byte big-endian record. If the top bit of the first 24-bit word is clear, it holds a 23-bit
/// offset, a 16-bit length and a kind, and Tag is 255. Otherwise it holds a 23-bit offset, an 8-bit
/// length, a kind and a tag.
/// </summary>
internal struct TableEntry
{
  public int Offset;
  public ushort Length;
  public byte Kind;
  public byte Tag;

  internal unsafe TableEntry(byte* ptr)
  {
    int num = (*ptr << 8) + ptr[1] << 8 | ptr[2];
    if ((num & 8388608) == 0)
    {
      this.Offset = num;
      this.Length = (ushort) ((ptr[3] << 8) + ptr[4]);
      this.Kind = ptr[5];
      this.Tag = byte.MaxValue;
    }
    else
    {
      this.Offset = num & 8388607;
      this.Length = ptr[3];
      this.Kind = ptr[4];
      this.Tag = ptr[5];
    }
  }

  internal int EndOffset => this.Offset + this.Length;

  internal void WriteTo(byte[] ptr)
  {
    uint num = (uint) this.Offset;
    // A Tag of 255 selects the long form, so the long-form Tag can never be stored. In the short
    // form, a Length above 255 is truncated to its low byte.
    if (this.Tag == byte.MaxValue)
    {
      ptr[0] = (byte) (num >> 16 /*0x10*/);
      ptr[1] = (byte) (num >> 8);
      ptr[2] = (byte) num;
      ptr[3] = (byte) (this.Length >> 8);
      ptr[4] = (byte) this.Length;
      ptr[5] = this.Kind;
    }
    else
    {
      uint num1 = num | 8388608U /*0x800000*/;
      ptr[0] = (byte) (num1 >> 16 /*0x10*/);
      ptr[1] = (byte) (num1 >> 8);
      ptr[2] = (byte) num1;
      ptr[3] = (byte) this.Length;
      ptr[4] = this.Kind;
      ptr[5] = this.Tag;
    }
  }
}
