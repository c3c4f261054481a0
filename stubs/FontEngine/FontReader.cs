// Stand-in for the font engine's FontReader: reads font data from a stream (members the tables call).
using System.IO;

public class FontReader
{
    private readonly Stream stream;

    public FontReader(Stream stream)
    {
        this.stream = stream;
    }

    public FontReader(byte[] data)
        : this(new MemoryStream(data, false))
    {
    }

    public long Position
    {
        get { return stream.Position; }
        set { stream.Position = value; }
    }

    /// <summary>Reads one byte (BYTE/Card8).</summary>
    public byte m()
    {
        int value = stream.ReadByte();
        if (value < 0)
        {
            throw new EndOfStreamException();
        }
        return (byte)value;
    }

    /// <summary>Reads one unsigned byte (uint8 fields).</summary>
    public byte p()
    {
        return m();
    }

    public byte[] ReadBytes(int count)
    {
        byte[] bytes = new byte[count];
        int done = 0;
        while (done < count)
        {
            int read = stream.Read(bytes, done, count - done);
            if (read <= 0)
            {
                throw new EndOfStreamException();
            }
            done += read;
        }
        return bytes;
    }

    /// <summary>Moves to the table's offset and lets the table read itself.</summary>
    public void ReadTable(FontTable table)
    {
        Position = table.Offset;
        table.ReadFrom(this);
    }
}
