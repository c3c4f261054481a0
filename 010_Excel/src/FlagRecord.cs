/*
 * Holds a 16-bit index and two byte values, read in that order or built from ints narrowed by
 * casts, and writes them back as an XLPANE record.
 */
using System;

internal class FlagRecord
{
	internal ushort Index;
	internal byte Level;
	internal byte Rank;

	internal FlagRecord(BiffReader stream)
	{
		Index = stream.ReadUShort();
		Level = stream.ReadByte();
		Rank = stream.ReadByte();
	}

	internal FlagRecord(uint index, int level, int rank)
	{
		Index = (ushort)index;
		Level = (byte)level;
		Rank = (byte)rank;
	}
	internal void WriteTo(BiffWriter stream)
	{
		stream.BeginRecord(RecordType.XLPANE);
		stream.Write(Index);
		stream.Write(Level);
		stream.Write(Rank);
		stream.EndRecord();
	}
}
