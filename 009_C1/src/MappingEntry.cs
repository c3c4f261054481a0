#nullable disable
/// <summary>
/// Nine-byte big-endian record of three 24-bit values. A stored 0xFFFFFF target reads as -1.
/// </summary>
internal struct MappingEntry
{
  public int Start;
  public int End;
  public int Target;

  internal unsafe MappingEntry(byte* ptr)
  {
    this.Start = ((int) *ptr << 8) + (int) ptr[1] << 8 | (int) ptr[2];
    this.End = ((int) ptr[3] << 8) + (int) ptr[4] << 8 | (int) ptr[5];
    this.Target = ((int) ptr[6] << 8) + (int) ptr[7] << 8 | (int) ptr[8];
    if (this.Target != 16777215 /*0xFFFFFF*/)
      return;
    this.Target = -1;
  }

  internal void WriteTo(byte[] ptr)
  {
    uint start = (uint) this.Start;
    ptr[0] = (byte) (start >> 16 /*0x10*/);
    ptr[1] = (byte) (start >> 8);
    ptr[2] = (byte) start;
    uint end = (uint) this.End;
    ptr[3] = (byte) (end >> 16 /*0x10*/);
    ptr[4] = (byte) (end >> 8);
    ptr[5] = (byte) end;
    // Any negative target is written as 0xFFFFFF, so it reads back as -1.
    if (this.Target >= 0)
    {
      uint target = (uint) this.Target;
      ptr[6] = (byte) (target >> 16 /*0x10*/);
      ptr[7] = (byte) (target >> 8);
      ptr[8] = (byte) target;
    }
    else
    {
      ptr[6] = byte.MaxValue;
      ptr[7] = byte.MaxValue;
      ptr[8] = byte.MaxValue;
    }
  }
}
