/*
 * Reads and writes BIFF record streams, where each record is a little-endian 16-bit opcode, a
 * 16-bit length and a body. BiffReader takes records from a raw stream or from a RecordSource and
 * exposes the current body as a MemoryStream. Its typed readers advance to the next record when
 * the current body runs out, which is how values split across records are rejoined. BiffWriter
 * buffers one body between BeginRecord and EndRecord, then writes header and body; long arrays and
 * strings spill into XLCONTINUE records. Both raise a progress event with StreamProgressEventArgs
 * after records.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using C1.WPF.Excel;

/// <summary>
/// Reports a byte position against a total; the writer substitutes an estimated total when none was
/// given.
/// </summary>
internal class StreamProgressEventArgs : EventArgs
{
	#region Internal Methods
	internal StreamProgressEventArgs(long position, long total)
	{
		Total = total;
		Position = position;
	}
	#endregion

	#region Internal Properties
	public long Total { get; private set; }
	public long Position { get; private set; }
	#endregion
}

/// <summary>
/// BIFF8 record for reading.
/// </summary>
internal class BiffReader
{
	#region Internal Fields
	/// <summary>
	/// Raw record stream. It is null for the single-body and sequence constructors, so ReadRecord
	/// must take data elsewhere or has nothing to advance to.
	/// </summary>
	internal Stream Source;
	/// <summary>
	/// Stream over the current record body that every typed read goes through; ReadRecord replaces
	/// it with a new MemoryStream over Data.
	/// </summary>
	internal Stream Body;
	internal ushort Opcode;
	internal short DataLength;
	/// <summary>
	/// Reused across raw-stream records and only ever grown, so it can be longer than the current
	/// body; only the first DataLength bytes are valid.
	/// </summary>
	internal byte[] Data;
	internal RecordSource Sequence;
	/// <summary>
	/// Total passed to progress handlers; raw-stream reads raise no progress when it is zero or
	/// negative.
	/// </summary>
	internal long ProgressSize;
	#endregion

	#region Private Fields
	private ProgressHandler _progress;
	/// <summary>
	/// Single-byte encoding for compressed strings; falls back to the platform default when code
	/// page 1252 cannot be obtained.
	/// </summary>
	private static Encoding Encoding1252;
	#endregion

	#region Static constructor
	static BiffReader()
	{
		try
		{
			Encoding1252 = Encoding.GetEncoding(1252);
		}
		catch
		{
			Encoding1252 = Encoding.Default;
		}
	}
	#endregion

	#region Internal Event
	/// <summary>
	/// Subscribers are combined and removed in a compare-exchange retry loop, so concurrent add and
	/// remove calls do not overwrite each other's changes.
	/// </summary>
	internal event ProgressHandler Progress
	{
		add
		{
			ProgressHandler oldHandler;
			ProgressHandler newHandler;
			do {
				oldHandler = _progress;
				newHandler = (ProgressHandler)System.Delegate.Combine(oldHandler, value);
			} while (System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref _progress, newHandler, oldHandler) != oldHandler);
		}
		remove
		{
			ProgressHandler oldHandler;
			ProgressHandler newHandler;
			do {
				oldHandler = _progress;
				newHandler = (ProgressHandler)System.Delegate.Remove(oldHandler, value);
			} while (System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref _progress, newHandler, oldHandler) != oldHandler);
		}
	}
	#endregion

	#region Internal Ctor
	/// <summary>
	/// Associates the BiffReader with the specified stream.
	/// </summary>
	/// <param name="input">Stream from which to read the record from.</param>
	/// <param name="progressSize">Total reported by the progress event.</param>
	internal BiffReader(Stream input, long progressSize = -1L)
	{
		// Body starts as the input itself, so anything read before the first ReadRecord comes
		// straight from the raw stream.
		Source = Body = input;
		ProgressSize = progressSize;
	}
	#endregion

	#region Internal Ctor
	/// <summary>
	/// Associates the BiffReader with the specified stream.
	/// </summary>
	/// <param name="input">Stream for input.</param>
	/// <param name="recordType">Type of the record.</param>
	internal BiffReader(System.IO.Stream input, RecordType recordType)
	{
		// Wraps a single body with neither Source nor Sequence, so ReadRecord has nothing to
		// advance to.
		Body = input;
		Opcode = (ushort)recordType;
		DataLength = (short)input.Length;
	}
	#endregion

	/// <summary>
	/// Starts on the source's current record; later ReadRecord calls take the following records
	/// from the same source.
	/// </summary>
	internal BiffReader(System.IO.Stream input, RecordSource source)
	{
		Body = input;
		Sequence = source;
		Opcode = (ushort)source.Current.Type;
		DataLength = (short)input.Length;
	}

	#region Internal Methods
	/// <summary>
	/// Makes the next record current: from a sequence it takes the next payload, from a raw stream
	/// it reads a four-byte header and then the body. With neither, nothing changes.
	/// </summary>
	internal void ReadRecord()
	{
		if (Sequence != null)
		{
			RecordPayload rec = Sequence.GetNextRecord();
			Opcode = (ushort)rec.Type;
			// Payloads with this opcode have their first 14 bytes dropped; e.g. a 20-byte payload
			// yields a 6-byte body, and one shorter than 14 bytes yields an empty body.
			if (Opcode == 2150)
			{
				int bodyLength = rec.Body.Length - 14;
				if (bodyLength < 0)
					bodyLength = 0;
				if (bodyLength > short.MaxValue)
					throw new InvalidDataException("Record length exceeds the supported size.");
				DataLength = (short)bodyLength;
				Data = new byte[DataLength];
				Array.Copy(rec.Body, 14, Data, 0, DataLength);
			}
			else
			{
				Data = rec.Body;
				DataLength = (short)Data.Length;
			}
			Body = new MemoryStream(Data, 0, DataLength);
			return;
		}
		else if (Source != null)
		{
			int b0 = Source.ReadByte();
			int b1 = Source.ReadByte();
			int b2 = Source.ReadByte();
			int b3 = Source.ReadByte();
			// ReadByte returns -1 at end of stream, so any missing header byte makes the OR
			// negative and is caught by one test.
			if ((b0 | b1 | b2 | b3) < 0)
				throw new EndOfStreamException();
			// Little-endian: header bytes 0x3C,0x00,0x10,0x20 give opcode 0x003C and length 0x2010
			// = 8208.
			Opcode = (ushort)(b0 + (b1 << 8));
			int length = b2 + (b3 << 8);
			if (length > short.MaxValue)
				throw new InvalidDataException("Record length exceeds the supported size.");
			DataLength = (short)length;
			// A zero-length record skips the body read and the progress event, leaving Body and
			// Data as they were.
			if (DataLength > 0)
			{
				if (Data == null || Data.Length < DataLength)
					Data = new byte[DataLength];
				int read = 0;
				// Stream.Read may return fewer bytes than asked, so this loops until the body is
				// full; a zero return means the stream ended inside the record.
				while (read < DataLength)
				{
					int n = Source.Read(Data, read, DataLength - read);
					if (n <= 0)
						throw new EndOfStreamException();
					read += n;
				}
				Body = new MemoryStream(Data, 0, DataLength);
				if (_progress != null && ProgressSize > 0)
					_progress(this, new StreamProgressEventArgs(Source.Position, ProgressSize));
			}
		}
	}
	#endregion
	#region Internal Methods
	/// <summary>
	/// Copies only the first DataLength bytes, since Data may be a larger reused buffer.
	/// </summary>
	internal byte[] CopyData()
	{
		byte[] copy = new byte[DataLength];
		Array.Copy(Data, copy, copy.Length);
		return copy;
	}

	/// <summary>
	/// Returns the next record's type without consuming it: a sequence is rewound by restoring its
	/// Index, a raw stream by seeking back two bytes. An exhausted sequence reports XLBOF.
	/// </summary>
	internal RecordType PeekType()
	{
		if (Sequence != null)
		{
			int index = Sequence.Index;
			RecordPayload rec = Sequence.GetNextRecord();
			Sequence.Index = index;
			if (rec == null)
				return RecordType.XLBOF;
			return rec.Type;
		}
		// Reads only the two opcode bytes, leaving the length bytes unread, and needs a seekable
		// Source to step back.
		ushort type = (ushort)(Source.ReadByte() + (Source.ReadByte() << 8));
		Source.Position -= 2;
		return (RecordType)type;
	}
	#endregion
	#region Internal Properties
	internal RecordType Type { get { return (RecordType)Opcode; } }
	internal short Length { get { return DataLength; } }
	/// <summary>
	/// Position inside the current record body, not inside the whole file.
	/// </summary>
	internal long Position { get { return Body.Position; } set { Body.Position = value; } }
	/// <summary>
	/// Bytes left in the current body, clamped at zero; e.g. DataLength 10 at position 7 gives 3.
	/// </summary>
	internal short Remaining { get { return (short)Math.Max(0, DataLength - Body.Position); } }
	#endregion
	#region Internal Methods
	/// <summary>
	/// Advances to the next record first when the current body is used up, so byte-by-byte reads
	/// flow across record boundaries.
	/// </summary>
	internal byte ReadByte()
	{
		if (Length - Position < 1) ReadRecord();
		return (byte)Body.ReadByte();
	}

	internal byte[] ReadBytes(int len)
	{
		return ReadBytes(len, true);
	}

	/// <summary>
	/// Gathers len bytes from what the current body holds, then, when shiftToContinue is set, calls
	/// ReadRecord and keeps going. E.g. len 6 with 4 bytes remaining reads 4, advances, then reads
	/// 2. With shiftToContinue false the result can be shorter than len.
	/// </summary>
	internal byte[] ReadBytes(int len, bool shiftToContinue)
	{
		using (MemoryStream res = new MemoryStream(len))
		{
			byte[] buffer = new byte[Math.Min(len, 8224)];
			while (true)
			{
				int lenToRead = Math.Min(len, (int)Remaining);
				Body.Read(buffer, 0, lenToRead);
				res.Write(buffer, 0, lenToRead);
				len -= lenToRead;
				if (len <= 0 || !shiftToContinue)
					break;
				ReadRecord();
			}
			return res.ToArray();
		}
	}

	/// <summary>
	/// The fixed-size readers all go through ReadBytes, so a value split across two records is
	/// reassembled before BinaryReader decodes it little-endian.
	/// </summary>
	internal short ReadInt16()
	{
		using (MemoryStream memoryStream = new MemoryStream(ReadBytes(2)))
		{
			using (BinaryReader reader = new BinaryReader(memoryStream))
			{
				return reader.ReadInt16();
			}
		}
	}

	internal int ReadInt32()
	{
		using (MemoryStream memoryStream = new MemoryStream(ReadBytes(4)))
		{
			using (BinaryReader reader = new BinaryReader(memoryStream))
			{
				return reader.ReadInt32();
			}
		}
	}

	internal ushort ReadUInt16()
	{
		using (MemoryStream memoryStream = new MemoryStream(ReadBytes(2)))
		{
			using (BinaryReader reader = new BinaryReader(memoryStream))
			{
				return reader.ReadUInt16();
			}
		}
	}

	internal uint ReadUInt32()
	{
		using (MemoryStream memoryStream = new MemoryStream(ReadBytes(4)))
		{
			using (BinaryReader reader = new BinaryReader(memoryStream))
			{
				return reader.ReadUInt32();
			}
		}
	}

	internal double ReadDouble()
	{
		using (MemoryStream memoryStream = new MemoryStream(ReadBytes(8)))
		{
			using (BinaryReader reader = new BinaryReader(memoryStream))
			{
				return reader.ReadDouble();
			}
		}
	}

	internal double ReadRkNumber()
	{
		return DecodeRk(ReadInt32());
	}

	internal string ReadString()
	{
		return ReadString(null, false, -1);
	}

	/// <summary>
	/// Reads the character count from a single byte instead of two.
	/// </summary>
	internal string ReadString(bool isMultyByte)
	{
		return ReadString(null, true, -1);
	}

	/// <summary>
	/// lenMax is taken as the character count itself, so no count is read from the stream.
	/// </summary>
	internal string ReadString(int lenMax)
	{
		return ReadString(null, false, lenMax);
	}

	internal string ReadString(C1XLBook book)
	{
		return ReadString(book, false, -1);
	}

	internal ushort ReadUShort()
	{
		return ReadUInt16();
	}

	/// <summary>
	/// Reads the character count unless charsLen is given, then an option byte. In that byte, bit 0
	/// selects 2-byte characters, bit 3 adds a 16-bit formatting-run count, and bit 2 adds a 32-bit
	/// extension size. Then come the characters, the runs and the extension bytes. Text cut off at
	/// a record end resumes in the next record, which begins with its own option byte.
	/// </summary>
	private string ReadString(C1XLBook book, bool usesCompressedCharsLen, int charsLen)
	{
		// An empty current body yields an empty string without reading anything.
		if (DataLength == 0)
			return string.Empty;
		if (charsLen < 0)
		{
			charsLen = usesCompressedCharsLen ? ReadByte() : ReadInt16();
			// A zero count at the very end of the body means no option byte follows.
			if (charsLen == 0 && Length == Position)
				return string.Empty;
		}

		byte options = ReadByte();
		bool unicode = (options & 0x0001) != 0;
		bool extended = (options & 0x0004) != 0;
		bool rich = (options & 0x0008) != 0;

		int richLen = rich ? (int)ReadInt16() : 0;
		int extRstLen = extended ? ReadInt32() : 0;

		string result = ReadStringBody(unicode, charsLen);
		// ReadStringBody stops at the record end, so the rest comes from the next record by
		// recursion; e.g. 10 characters with 6 in this record recurse for 4.
		if (result.Length < charsLen)
		{
			ReadRecord();
			result += ReadString(book, usesCompressedCharsLen, charsLen - result.Length);
		}
		// With a book, each run is a pair of 16-bit values fed to the converter and the result
		// becomes RTF; without one, the 4-byte runs are skipped.
		if (richLen > 0 && book != null)
		{
			RichTextConverter text = new RichTextConverter(book);
			for (int i = 0; i < richLen; i++)
				text.Formatting.Add(ReadUInt16(), ReadUInt16());
			text.PlainText = result;
			result = text.RtfText;
		}
		else if (richLen > 0)
			ReadBytes(richLen * 4);
		if (extRstLen > 0)
			ReadBytes(extRstLen);
		return result;
	}

	internal string ReadStringBody(bool is2Byte, int chCnt)
	{
		// chCnt counts characters, so 2-byte text needs twice as many bytes; reading never crosses
		// into the next record.
		int bytesCnt = is2Byte ? 2 * chCnt : chCnt;
		byte[] buf = ReadBytes(bytesCnt, false);
		if (!is2Byte)
			return Encoding1252.GetString(buf);
		return System.Text.Encoding.Unicode.GetString(buf);
	}
	#endregion

	/// <summary>
	/// Bit 1 set means the upper 30 bits are a signed integer; otherwise they form the high word of
	/// a double whose low 32 bits are zero. Bit 0 then divides by 100. E.g. 0x0A gives 10 &gt;&gt;
	/// 2 = 2, and 0x0B gives 2 / 100 = 0.02.
	/// </summary>
	internal static double DecodeRk(int rkNumber)
	{
		double realValue = 0;
		if ((rkNumber & 0x02) != 0)
		{
			realValue = rkNumber >> 2;
		}
		else
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				BinaryWriter writer = new BinaryWriter(memoryStream);
				// Writing a zero int and then the masked value little-endian puts the RK bits in
				// the double's high word.
				writer.Write(0);
				writer.Write((int)(rkNumber & 0xFFFFFFFC));
				memoryStream.Position = 0;
				BinaryReader reader = new BinaryReader(memoryStream);
				realValue = reader.ReadDouble();
			}
		}

		if ((rkNumber & 0x01) != 0)
			realValue /= 100;

		return realValue;
	}
}
/// <summary>
/// BIFF8 record for writing.
/// </summary>
internal class BiffWriter
{
	#region Internal Fields
	internal Stream Output;
	/// <summary>
	/// Writer for the body in progress; null outside a BeginRecord/EndRecord pair.
	/// </summary>
	internal BinaryWriter Writer;
	internal ushort Opcode;
	internal long ProgressSize;
	#endregion

	#region Private Fields
	private ProgressHandler _progress;
	private static Encoding Encoding1252;
	#endregion

	#region Static constructor
	static BiffWriter()
	{
		try
		{
			Encoding1252 = Encoding.GetEncoding(1252);
		}
		catch
		{
			Encoding1252 = Encoding.Default;
		}
	}
	#endregion

	#region Internal Event
	internal event ProgressHandler Progress
	{
		add
		{
			ProgressHandler oldHandler;
			ProgressHandler newHandler;
			do {
				oldHandler = _progress;
				newHandler = (ProgressHandler)System.Delegate.Combine(oldHandler, value);
			} while (System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref _progress, newHandler, oldHandler) != oldHandler);
		}
		remove
		{
			ProgressHandler oldHandler;
			ProgressHandler newHandler;
			do {
				oldHandler = _progress;
				newHandler = (ProgressHandler)System.Delegate.Remove(oldHandler, value);
			} while (System.Threading.Interlocked.CompareExchange<ProgressHandler>(ref _progress, newHandler, oldHandler) != oldHandler);
		}
	}
	#endregion

	#region Internal Ctor
	/// <summary>
	/// Associates the BiffWriter with the specified stream.
	/// </summary>
	/// <param name="output">Stream to write the record into.</param>
	/// <param name="progressSize">Total reported by the progress event.</param>
	internal BiffWriter(Stream output, long progressSize = -1L)
	{
		ProgressSize = progressSize;
		Output = output;
	}
	#endregion

	#region Internal Methods
	/// <summary>
	/// Starts a fresh in-memory body; a second call before EndRecord replaces the unfinished body.
	/// </summary>
	internal void BeginRecord(RecordType recordType)
	{
		MemoryStream body = new MemoryStream();
		Writer = new BinaryWriter(body);
		Opcode = (ushort)recordType;
	}

	/// <summary>
	/// Writes the opcode and body length as little-endian 16-bit values, then the body, and clears
	/// Writer, so every BeginRecord needs one EndRecord before further writes.
	/// </summary>
	internal void EndRecord()
	{
		MemoryStream body = (Writer.BaseStream as MemoryStream);
		byte[] bytes = body.ToArray();
		Output.WriteByte((byte)(Opcode & 0xFF));
		Output.WriteByte((byte)(Opcode >> 8));
		Output.WriteByte((byte)(bytes.Length & 0xFF));
		Output.WriteByte((byte)(bytes.Length >> 8));
		Output.Write(bytes, 0, bytes.Length);
		Writer = null;
		body.Dispose();
		if (_progress != null)
		{
			long len = ProgressSize;
			// Without a known total, progress reports 16384 bytes past the current position as the
			// total, e.g. position 50000 reports 66384.
			if (len <= 0) len = Output.Position + 16384;
			_progress(this, new StreamProgressEventArgs(Output.Position, len));
		}
	}
	#endregion

	internal void Write(byte val)
	{
		Writer.Write(val);
	}

	internal void Write(byte[] val)
	{
		Writer.Write(val);
	}

	internal void Write(byte[] buf, int offset, int length)
	{
		Writer.Write(buf, offset, length);
	}

	internal void Write(short val)
	{
		Writer.Write(val);
	}

	internal void Write(int val)
	{
		Writer.Write(val);
	}

	internal void Write(ushort val)
	{
		Writer.Write(val);
	}

	internal void Write(uint val)
	{
		Writer.Write(val);
	}

	internal void Write(double val)
	{
		Writer.Write(val);
	}

	internal void Write(string str)
	{
		WriteString(null, str, false);
	}

	internal void WriteByteLengthString(string str)
	{
		WriteString(null, str, true);
	}

	internal void Write(C1XLBook book, string str)
	{
		WriteString(book, str, false);
	}

	/// <summary>
	/// Spreads fullBytes over the current record and as many XLCONTINUE records as needed, each
	/// carrying up to 8224 - componentLen bytes. The first chunk is adjusted by 8 minus the bytes
	/// already in the body. E.g. componentLen 24 with 12 bytes written gives a first chunk of 8200
	/// + 8 - 12 = 8196.
	/// </summary>
	internal void Write(byte[] fullBytes, int componentLen)
	{
		int contentLen = 8224 - componentLen;
		int idx = 0;
		while (idx < fullBytes.Length)
		{
			int len = Math.Min(fullBytes.Length - idx, contentLen);
			if (idx > 0)
			{
				EndRecord();
				BeginRecord(RecordType.XLCONTINUE);
			}
			else
				len += 8 - (int)(Writer.BaseStream.Position);
			Writer.Write(fullBytes, idx, len);
			idx += len;
		}
	}

	/// <summary>
	/// Writes a one- or two-byte character count, then chunks of up to 8214 bytes. Each chunk
	/// starts with an option byte (bit 0 for 2-byte text, bit 3 when formatting runs exist) and,
	/// with runs, their count. Run pairs follow the last chunk, and chunks after the first open
	/// XLCONTINUE records.
	/// </summary>
	private void WriteString(C1XLBook book, string str, bool usesCompressdCharsLen)
	{
		Dictionary<int, int> formattingRuns = new Dictionary<int, int>();
		// RTF input with a book is reduced to plain text plus formatting runs; an empty result
		// becomes one space.
		if (str.StartsWith("{\\rtf1") && book != null)
		{
			RichTextConverter text = new RichTextConverter(book) { RtfText = str };
			str = text.PlainText;
			formattingRuns = text.Formatting;
			if (str.Length == 0)
				str = " ";
		}

		// 32767 is the largest count a signed 16-bit value holds.
		if (str.Length > 32767)
			str = str.Substring(0, 32767);
		bool isCompressed;
		byte[] buffer = GetBytes(str, false, out isCompressed);
		// Bytes needed for text, option byte and count; e.g. 100 text bytes with a 2-byte count
		// need 103. If these would push a non-empty body past 8214 bytes, the string starts in a
		// new XLCONTINUE record.
		int minLen = (buffer.Length + 1 + (buffer.Length == 0 ? 0 : usesCompressdCharsLen ? 1: 2));
		if (Writer.BaseStream.Length > 0 && (int)Writer.BaseStream.Length + minLen > 8214)
		{
			EndRecord();
			BeginRecord(RecordType.XLCONTINUE);
		}
		if (usesCompressdCharsLen)
			Writer.Write((byte)str.Length);
		else
			Writer.Write((short)str.Length);
		// 8214 is even, so a chunk of 2-byte text never ends in the middle of a character.
		int maxLen = 8214;
		int idx = 0;
		// An empty string still gets its option byte, as the reader expects one.
		do
		{
			if (idx > 0)
			{
				EndRecord();
				BeginRecord(RecordType.XLCONTINUE);
			}
			int len = Math.Min(maxLen, buffer.Length - idx);
			byte options = (byte)(isCompressed ? 0 : 1);
			if (formattingRuns.Count > 0)
				options = (byte)(options | 0x8);
			Writer.Write(options);
			if (formattingRuns.Count > 0)
				Writer.Write((ushort)formattingRuns.Count);
			Writer.Write(buffer, idx, len);
			// idx moves by the full chunk size even after a shorter last chunk, which ends the
			// loop.
			idx += maxLen;
		} while (idx < buffer.Length);
		if (formattingRuns.Count > 0)
		{
			// Runs are written in the dictionary's enumeration order as pairs of 16-bit key and
			// value.
			foreach (int ch in formattingRuns.Keys)
			{
				Writer.Write((ushort)ch);
				Writer.Write((ushort)formattingRuns[ch]);
			}
		}
	}

	/// <summary>
	/// The single-byte form is chosen only when each character's code page 1252 byte equals the low
	/// byte of its UTF-16 code and the high byte is zero. E.g. 'A' gives 0x41 both ways and stays
	/// compressed, while any character with a non-zero UTF-16 high byte forces UTF-16.
	/// </summary>
	private static byte[] GetBytes(string str, bool forceUnicode, out bool isCompressed)
	{
		byte[] unicodeBuf = System.Text.Encoding.Unicode.GetBytes(str);
		byte[] compressedBuf = Encoding1252.GetBytes(str);
		isCompressed = false;
		if (!forceUnicode && unicodeBuf.Length == 2 * compressedBuf.Length)
		{
			isCompressed = true;
			for (int i = 0; i < compressedBuf.Length; i++)
				if (unicodeBuf[2 * i] != compressedBuf[i] || unicodeBuf[2 * i + 1] != 0)
				{
					isCompressed = false;
					break;
				}
		}
		if (isCompressed)
			return compressedBuf;
		else
			return unicodeBuf;
	}

	/// <summary>
	/// True when GetBytes would fall back to UTF-16 for this text.
	/// </summary>
	internal static bool NeedsUnicode(string str)
	{
		bool isCompressed;
		GetBytes(str, false, out isCompressed);
		return !isCompressed;
	}

	/// <summary>
	/// Writes only the encoded characters, with no count or option byte; isMultibyte forces UTF-16,
	/// otherwise GetBytes' compression rule applies.
	/// </summary>
	internal void WriteRawString(string str, bool isMultibyte)
	{
		bool isCompressed;
		byte[] buffer = GetBytes(str, isMultibyte, out isCompressed);
		Writer.Write(buffer, 0, buffer.Length);
	}
}
