using GrapeCity.Documents.Text;
using System.Collections.Generic;

/// <summary>
/// Contains the values of control variables for TrueType (TM) hinting
/// </summary>
class ControlValueTable : FontTable
{
	/// <summary>
	/// Contains the values of control variables.
	/// </summary>
	readonly short[] values;

	/// <summary>Construct a new ControlValueTable instance.</summary>
	internal unsafe ControlValueTable(byte[] data)
	{
		int count = data.Length >> 1;
		short[] cvt = new short[count];

		fixed (short* p = cvt)
		fixed (byte* pa = data)
		{
			BigEndianReader.m(pa, (byte*)p, count);
		}

		this.values = cvt;
	}

	/// <summary>Construct a new ControlValueTable instance.</summary>
	/// <param name="byteLen">Length in bytes of the data.</param>
	internal unsafe ControlValueTable(byte* data, int byteLen)
	{
		byteLen >>= 1;
		short[] cvt = new short[byteLen];

		fixed (short* p = cvt)
		{
			BigEndianReader.m(data, (byte*)p, byteLen);
		}

		this.values = cvt;
	}

	/// <summary>
	/// Control values.
	/// </summary>
	internal short[] Values { get => this.values; }

	/// <param name="writer">Writer.</param>
	/// <param name="records">List to which table position info is added.</param>
	internal void Write(FontWriter writer, List<TableRecord> records)
	{
		TableRecord record = new TableRecord { Table = TableTag.cvt, Offset = writer.NextPosition };
		writer.WriteDATA(this.Values);
		record.Length = writer.NextPosition - record.Offset;
		records.Add(record);
		writer.PadToFourBytePosition();
	}
}
