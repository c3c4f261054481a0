// Stand-in for the workbook engine's record writer (outside code): writes records as a 16-bit id,
// a 16-bit length and the data, the layout RecordReader reads.
using System;
using System.IO;
using System.Text;

/// <summary>
/// Writes workbook records. BeginRecord starts one, the Write members add its data to a buffer
/// (Writer) and EndRecord writes the record to the stream: its id, its length and the data. Without
/// a stream (built with null) the buffer just collects the data, which the caller takes from
/// Writer.BaseStream.
/// </summary>
internal class RecordWriter
{
    private readonly Stream _output;
    private BinaryWriter _writer;
    private RecordKind _kind;

    internal RecordWriter(Stream stream, int version)
    {
        _output = stream;
        _writer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
    }

    /// <summary>The data of the record being written.</summary>
    internal BinaryWriter Writer
    {
        get { return _writer; }
    }

    internal void BeginRecord(RecordKind kind)
    {
        _kind = kind;
        _writer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
    }

    internal void EndRecord()
    {
        if (_output == null)
            return;
        byte[] data = ((MemoryStream)_writer.BaseStream).ToArray();
        BinaryWriter output = new BinaryWriter(_output);
        output.Write((ushort)_kind);
        output.Write((ushort)data.Length);
        output.Write(data);
        output.Flush();
        _writer = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
    }

    internal void Write(byte value) { _writer.Write(value); }
    internal void Write(short value) { _writer.Write(value); }
    internal void Write(ushort value) { _writer.Write(value); }
    internal void Write(int value) { _writer.Write(value); }
    internal void Write(uint value) { _writer.Write(value); }
    internal void Write(double value) { _writer.Write(value); }
    internal void Write(byte[] value) { _writer.Write(value); }

    /// <summary>
    /// Writes a 16-bit character count, a flag byte of 1 (16-bit characters) and the characters.
    /// </summary>
    internal void WriteString(string value)
    {
        value = value ?? string.Empty;
        _writer.Write((ushort)value.Length);
        _writer.Write((byte)1);
        foreach (char ch in value)
            _writer.Write((ushort)ch);
    }

    internal void WriteString(ColorPalette palette, string value) { WriteString(value); }
}
