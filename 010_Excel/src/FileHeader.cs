/// <summary>
/// Holds the six fields of an XLBOF record. The first constructor fills them with fixed values and
/// the given workbook kind, for writing. The second reads them from a BiffReader, reading the
/// second pair only when the record length is at least 4 and the two 32-bit fields only when it is
/// at least 16. WriteTo emits all six in one record, and IsBiff8 tests the first field against
/// 0x0600.
/// </summary>
internal class FileHeader
{
	private short _beiff;
	private short _xlType;
	private short _xlBuild;
	private short _xlYear;
	private uint _xlHistory;
	private uint _xlVersion;

	internal FileHeader(WorkbookKind docType)
	{
		_beiff = 0x0600;
		_xlType = (short)docType;
		_xlBuild = 0x0DBB;
		_xlYear = 0x07CC;
		_xlHistory = 0x000040C1;
		_xlVersion = 0x00000106;
	}

	internal FileHeader(BiffReader stream)
	{
		_beiff = stream.ReadInt16();
		_xlType = stream.ReadInt16();
		if (stream.Length >= 4)
		{
			_xlBuild = stream.ReadInt16();
			_xlYear = stream.ReadInt16();
		}
		if (stream.Length >= 16)
		{
			_xlHistory = stream.ReadUInt32();
			_xlVersion = stream.ReadUInt32();
		}
	}
	internal void WriteTo(BiffWriter stream)
	{
		stream.BeginRecord(RecordType.XLBOF);
		stream.Write(_beiff);
		stream.Write(_xlType);
		stream.Write(_xlBuild);
		stream.Write(_xlYear);
		stream.Write(_xlHistory);
		stream.Write(_xlVersion);
		stream.EndRecord();
	}

	internal WorkbookKind Kind { get { return (WorkbookKind)_xlType; } }
	internal bool IsBiff8 { get { return (_beiff == 0x0600); } }
}
