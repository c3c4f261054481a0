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
    uint num1 = (uint) this.Start;
    ptr[0] = (byte) (num1 >> 16 /*0x10*/);
    ptr[1] = (byte) (num1 >> 8);
    ptr[2] = (byte) num1;
    uint num2 = (uint) this.End;
    ptr[3] = (byte) (num2 >> 16 /*0x10*/);
    ptr[4] = (byte) (num2 >> 8);
    ptr[5] = (byte) num2;
    // Any negative target is written as 0xFFFFFF, so it reads back as -1.
    if (this.Target >= 0)
    {
      uint num3 = (uint) this.Target;
      ptr[6] = (byte) (num3 >> 16 /*0x10*/);
      ptr[7] = (byte) (num3 >> 8);
      ptr[8] = (byte) num3;
    }
    else
    {
      ptr[6] = byte.MaxValue;
      ptr[7] = byte.MaxValue;
      ptr[8] = byte.MaxValue;
    }
  }
}
