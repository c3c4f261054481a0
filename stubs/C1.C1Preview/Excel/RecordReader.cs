// Stand-in for the workbook engine's record reader (outside code): reads the records RecordWriter
// writes, each one a 16-bit id, a 16-bit length and its data, through a BinaryReader.
using System;
using System.IO;
using System.Text;

/// <summary>
/// Reads one workbook record at a time. Next() moves to the next record; the Read members read the
/// current record's data in little-endian order.
/// </summary>
internal class RecordReader : BinaryReader
{
    private RecordKind _kind;
    private long _end;

    internal RecordReader(Stream stream) : base(stream, Encoding.Unicode)
    {
    }

    /// <summary>
    /// Reads the next record header; false at the end of the stream. Data left unread in the current
    /// record is skipped.
    /// </summary>
    internal bool Next()
    {
        if (_end > 0 && BaseStream.Position < _end)
            BaseStream.Position = _end;
        if (BaseStream.Position + 4 > BaseStream.Length)
            return false;
        _kind = (RecordKind)ReadUInt16();
        int length = ReadUInt16();
        _end = BaseStream.Position + length;
        return true;
    }

    /// <summary>The id of the current record.</summary>
    internal RecordKind Kind
    {
        get { return _kind; }
    }

    /// <summary>
    /// Reads a string: a 16-bit character count, then (when the flag byte is present) a byte whose
    /// bit 0 says the characters are 16-bit, then the characters.
    /// </summary>
    internal string ReadString(bool hasFlags)
    {
        int count = ReadUInt16();
        bool wide = true;
        if (hasFlags)
            wide = (ReadByte() & 1) != 0;
        StringBuilder sb = new StringBuilder(count);
        for (int i = 0; i < count; i++)
            sb.Append(wide ? (char)ReadUInt16() : (char)ReadByte());
        return sb.ToString();
    }

    internal string ReadString(ColorPalette palette)
    {
        return ReadString(true);
    }
}
