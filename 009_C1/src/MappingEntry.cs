/*
 * Reads and writes a nine-byte record of three big-endian 24-bit integers: Start, End and Target.
 * A Target of 0xFFFFFF is held as -1 and written back as three 0xFF bytes.
 */
#nullable disable
internal struct MappingEntry
{
  public int Start;
  public int End;
  public int Target;

  internal unsafe MappingEntry(byte* ptr)
  {
    // Addition binds tighter than shift, so the bytes 00 01 02 read as 0x000102 = 258.
    this.Start = (*ptr << 8) + ptr[1] << 8 | ptr[2];
    this.End = (ptr[3] << 8) + ptr[4] << 8 | ptr[5];
    this.Target = (ptr[6] << 8) + ptr[7] << 8 | ptr[8];
    if (this.Target != 0xFFFFFF)
      return;
    this.Target = -1;
  }

  internal void WriteTo(byte[] bytes)
  {
    uint start = (uint) this.Start;
    bytes[0] = (byte) (start >> 16);
    bytes[1] = (byte) (start >> 8);
    bytes[2] = (byte) start;
    uint end = (uint) this.End;
    bytes[3] = (byte) (end >> 16);
    bytes[4] = (byte) (end >> 8);
    bytes[5] = (byte) end;
    if (this.Target >= 0)
    {
      uint target = (uint) this.Target;
      bytes[6] = (byte) (target >> 16);
      bytes[7] = (byte) (target >> 8);
      bytes[8] = (byte) target;
    }
    else
    {
      bytes[6] = byte.MaxValue;
      bytes[7] = byte.MaxValue;
      bytes[8] = byte.MaxValue;
    }
  }
}
