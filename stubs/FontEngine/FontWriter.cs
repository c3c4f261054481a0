// Stand-in for the font engine's FontWriter: writes big-endian font data into a growing buffer (members the tables call).
using System;

public class FontWriter
{
    /// <summary>Origin of LONGDATETIME values.</summary>
    public static readonly DateTime DateBase = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private byte[] buffer = new byte[256];
    private int position;
    private int length;

    /// <summary>Position where the next byte goes; moving it back lets a field be written later.</summary>
    public int NextPosition
    {
        get { return position; }
        set
        {
            EnsureExtraSpace(value - position);
            position = value;
            length = Math.Max(length, position);
        }
    }

    /// <summary>The bytes written so far.</summary>
    public byte[] ToArray()
    {
        byte[] bytes = new byte[length];
        Buffer.BlockCopy(buffer, 0, bytes, 0, length);
        return bytes;
    }

    public void EnsureExtraSpace(int count)
    {
        if (position + count > buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(buffer.Length * 2, position + count));
        }
    }

    private void WriteByte(int value)
    {
        EnsureExtraSpace(1);
        buffer[position++] = (byte)value;
        length = Math.Max(length, position);
    }

    public void WriteUSHORT(ushort value)
    {
        WriteByte(value >> 8);
        WriteByte(value);
    }

    public void WriteSHORT(short value)
    {
        WriteUSHORT((ushort)value);
    }

    public void WriteInt_SHORT(int value)
    {
        WriteUSHORT((ushort)value);
    }

    public void WriteInt_USHORT(int value)
    {
        WriteUSHORT((ushort)value);
    }

    public void WriteULONG(uint value)
    {
        WriteUSHORT((ushort)(value >> 16));
        WriteUSHORT((ushort)value);
    }

    public void WriteLONG(int value)
    {
        WriteULONG((uint)value);
    }

    public void WriteLONGDATETIME(DateTime value)
    {
        long seconds = (long)(value - DateBase).TotalSeconds;
        WriteULONG((uint)(seconds >> 32));
        WriteULONG((uint)seconds);
    }

    public void WriteDATA(byte[] data)
    {
        EnsureExtraSpace(data.Length);
        Buffer.BlockCopy(data, 0, buffer, position, data.Length);
        NextPosition = position + data.Length;
    }

    public void WriteDATA(short[] data)
    {
        EnsureExtraSpace(data.Length * 2);
        for (int i = 0; i < data.Length; i++)
        {
            WriteSHORT(data[i]);
        }
    }

    /// <summary>Pads with zero bytes up to the next multiple of four.</summary>
    public void PadToFourBytePosition()
    {
        while ((position & 3) != 0)
        {
            WriteByte(0);
        }
    }
}
