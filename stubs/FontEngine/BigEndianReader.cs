// Stand-in for the font engine's BigEndianReader: reads big-endian font values from raw table bytes (members the font tables call).
using System;

public static class BigEndianReader
{
    /// <summary>Reads a USHORT.</summary>
    public static unsafe ushort e(byte* data)
    {
        return (ushort)((data[0] << 8) | data[1]);
    }

    /// <summary>Reads a USHORT (count and offset fields).</summary>
    public static unsafe ushort g(byte* data)
    {
        return (ushort)((data[0] << 8) | data[1]);
    }

    /// <summary>Reads a USHORT at a byte offset.</summary>
    public static unsafe ushort h(byte* data, int offset)
    {
        return g(data + offset);
    }

    /// <summary>Reads a SHORT.</summary>
    public static unsafe short k(byte* data)
    {
        return (short)((data[0] << 8) | data[1]);
    }

    /// <summary>Reads a SHORT at a byte offset.</summary>
    public static unsafe short l(byte* data, int offset)
    {
        return k(data + offset);
    }

    /// <summary>Copies <paramref name="count"/> big-endian 16-bit values from <paramref name="source"/> to <paramref name="target"/> in machine order.</summary>
    public static unsafe void m(byte* source, byte* target, int count)
    {
        for (int i = 0; i < count; i++)
        {
            *(short*)(target + (i << 1)) = k(source + (i << 1));
        }
    }

    /// <summary>Reads a ULONG.</summary>
    public static unsafe uint p(byte* data)
    {
        return ((uint)data[0] << 24) | ((uint)data[1] << 16) | ((uint)data[2] << 8) | data[3];
    }

    /// <summary>Reads a Fixed or ULONG value as its 32 bits.</summary>
    public static unsafe uint r(byte* data)
    {
        return p(data);
    }

    /// <summary>Reads a LONG at a byte offset.</summary>
    public static unsafe int s(byte* data, int offset)
    {
        return (int)p(data + offset);
    }

    /// <summary>Reads a LONGDATETIME: seconds since 1904-01-01 00:00 UTC.</summary>
    public static unsafe DateTime x(byte* data)
    {
        long seconds = ((long)p(data) << 32) | p(data + 4);
        return FontWriter.DateBase.AddSeconds(seconds);
    }
}
