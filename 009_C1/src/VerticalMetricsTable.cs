/*
 * Parses and rewrites a vertical metrics table in which the first longMetricCount glyphs carry an
 * advance height plus top side bearing (4 bytes each) and the remaining glyphs carry only a 2-byte
 * bearing. The constructor clamps both reads to the table length, leaving unread entries zero.
 * Write emits the same layout, and GetAdvanceHeight gives later glyphs the last long entry's
 * advance.
 */
using GrapeCity.Documents.Text;
using System.Collections.Generic;

/// <summary>
/// Contains the advance heights and top side bearings of all glyphs.
/// </summary>
class VerticalMetricsTable : FontTable
{
	// advance heights indexed by glyph ID
	readonly ushort[] advanceHeights;

	// top side bearings indexed by glyph ID
	readonly short[] topSideBearings;

	readonly int lastLongMetricIndex;

	internal unsafe VerticalMetricsTable(byte* data, int glyphCount, int longMetricCount, int length)
	{
		this.advanceHeights = new ushort[longMetricCount];
		this.topSideBearings = new short[glyphCount];

		this.lastLongMetricIndex = longMetricCount - 1;
		// Each long metric takes 4 bytes, so length 10 with 5 long metrics reads only 2 of them.
		int readableLongMetrics = System.Math.Min(longMetricCount, length >> 2);
		for (int i = 0; i < readableLongMetrics; i++)
		{
			this.advanceHeights[i] = BigEndianReader.e(data);
			this.topSideBearings[i] = BigEndianReader.k(data + 2);
			data += 4;
		}

		// Bytes left after the long metrics give one bearing per 2 bytes: length 24 and 4 long
		// metrics allow (24-16)/2+4 = 8 glyphs.
		glyphCount = System.Math.Min(glyphCount, ((length - (longMetricCount << 2)) >> 1) + longMetricCount);
		while (longMetricCount < glyphCount)
		{
			this.topSideBearings[longMetricCount] = BigEndianReader.k(data);
			++longMetricCount;
			data += 2;
		}
	}

	internal void Write(FontWriter writer, List<TableRecord> records, int glyphCount, int longMetricCount)
	{
		// No need to subset. Subsetting, if any, should happen at the glyph level.
		TableRecord record = new TableRecord { Table = TableTag.vmtx, Offset = writer.NextPosition };
		// Reserves 4 bytes per long metric plus 2 per bearing-only glyph before writing.
		writer.EnsureExtraSpace((longMetricCount << 2) + ((glyphCount - longMetricCount) << 1));
		for (int i = 0; i < longMetricCount; i++)
		{
			writer.WriteUSHORT(this.advanceHeights[i]);
			writer.WriteSHORT(this.topSideBearings[i]);
		}

		while (longMetricCount < glyphCount)
		{
			writer.WriteSHORT(this.topSideBearings[longMetricCount]);
			++longMetricCount;
		}

		record.Length = writer.NextPosition - record.Offset;
		records.Add(record);
		writer.PadToFourBytePosition();
	}

	public ushort GetAdvanceHeight(int glyph)
	{
		// Glyphs past the last long metric reuse its advance height.
		if (glyph <= this.lastLongMetricIndex)
		{
			return this.advanceHeights[glyph];
		}
		else
		{
			return this.advanceHeights[this.lastLongMetricIndex];
		}
	}

	public short GetTopSideBearing(int glyph)
	{
		return this.topSideBearings[glyph];
	}
}
