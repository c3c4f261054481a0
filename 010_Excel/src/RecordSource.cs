using System;
using System.Collections.Generic;
using System.IO;
using C1.WPF.Excel;

/// <summary>
/// Reports how far a record stream has been read or written.
/// </summary>
internal delegate void ProgressHandler(object sender, StreamProgressEventArgs e);

/// <summary>
/// One BIFF8 record: its type and its body bytes.
/// </summary>
internal class RecordPayload
{
	internal RecordType Type;
	internal byte[] Body;

	internal RecordPayload(RecordType type, byte[] body)
	{
		Type = type;
		Body = body;
	}
}

/// <summary>
/// A sequence of BIFF8 records split from a stream, read one after the other.
/// </summary>
internal class RecordSource
{
	private List<RecordPayload> _records = new List<RecordPayload>();

	/// <summary>
	/// Splits every record of the stream (2-byte type, 2-byte length, body).
	/// </summary>
	internal RecordSource(Stream input)
	{
		BinaryReader reader = new BinaryReader(input);
		while (input.Position + 4 <= input.Length)
		{
			RecordType type = (RecordType)reader.ReadUInt16();
			int length = reader.ReadUInt16();
			byte[] body = reader.ReadBytes(length);
			if (body.Length < length)
				throw new EndOfStreamException();
			_records.Add(new RecordPayload(type, body));
		}
	}

	/// <summary>
	/// Position of the next record to read.
	/// </summary>
	internal int Index { get; set; }

	/// <summary>
	/// The record read last.
	/// </summary>
	internal RecordPayload Current { get; private set; }

	/// <summary>
	/// Moves to the next record and returns it, or null past the last one.
	/// </summary>
	internal RecordPayload GetNextRecord()
	{
		if (Index >= _records.Count)
			return null;
		Current = _records[Index++];
		return Current;
	}
}
