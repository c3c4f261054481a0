using GrapeCity.Documents.Text;
using System;
using System.Collections.Generic;

/// <summary>
/// Contains the vertical origins of glyphs.
/// </summary>
class VerticalOriginTable : FontTable
{
	/// <summary>
	/// Signed font-unit value represents the y coordinate of the vertical origin of all glyphs without
	/// a specific value in this table.
	/// </summary>       
	readonly short defaultOrigin;

	/// <summary>
	/// The number of glyphs in the table.
	/// </summary>	        
	readonly int recordCount;

	/// <summary>	        
	/// An array of glyph indices for glyphs in the font that have a vertical origin different from defaultVertOriginY.
	/// The array is sorted in the increasing order of glyph indices
	/// </summary>
	readonly ushort[] glyphIndices;

	/// <summary>
	/// Signed font-unit values indexed as vertOriginYMetrics. Each value represents the y coordinate of the vertical origin
	/// of the glyph indicated by the elements in vertOriginYMetrics
	/// </summary>
	readonly short[] originYs;

	/// <summary>	        
	/// Constructs a new instance by reading data beginning at address data
	/// </summary>
	unsafe internal VerticalOriginTable(byte* data)
	{
		this.defaultOrigin = BigEndianReader.k(data + 4);
		int count = BigEndianReader.g(data + 6);
		this.recordCount = count;
		this.glyphIndices = new ushort[count];
		this.originYs = new short[count];
		data += 8;
		for (int i = 0; i < count; i++)
		{
			this.glyphIndices[i] = BigEndianReader.e(data);
			this.originYs[i] = BigEndianReader.k(data + 2);
			data += 4;
		}
	}

	/// <param name="writer">The writer.</param>
	/// <param name="records">List to which table info is added.</param>
	/// <param name="glyphs">If non-null, only glyphs in this collection are written, as subsetted ones.</param>
	internal void Write(FontWriter writer, List<TableRecord> records, HashSet<ushort> glyphs)
	{
		TableRecord record = new TableRecord { Table = TableTag.VORG, Offset = writer.NextPosition };
		writer.WriteUSHORT(1); // major version
		writer.WriteUSHORT(0); // minor version
		writer.WriteSHORT(this.defaultOrigin);
		int pos = writer.NextPosition;
		writer.NextPosition += 2;

		int count = 0;
		for (int i = 0; i < this.recordCount; i++)
		{
			ushort gid = this.glyphIndices[i];
			if (glyphs == null || glyphs.Contains(gid))
			{
				writer.WriteUSHORT(gid);
				writer.WriteSHORT(this.originYs[i]);
				count++;
			}
		}

		int endPos = writer.NextPosition;
		writer.NextPosition = pos;
		writer.WriteInt_USHORT(count);
		writer.NextPosition = endPos;
		record.Length = writer.NextPosition - record.Offset;
		records.Add(record);
	}

	public short DefaultOrigin { get => this.defaultOrigin; }
	public int RecordCount { get => this.recordCount; }
	public ushort[] GlyphIndices { get => this.glyphIndices; }
	public short[] OriginYs { get => this.originYs; }

	public short GetOriginY(int glyph)
	{
		int i = 0;
		int j = this.recordCount - 1;
		while (i <= j)
		{
			int k = (i + j) >> 1;
			int n = this.glyphIndices[k];
			if (n < glyph)
			{
				i = k + 1;
			}
			else if (n > glyph)
			{
				j = k - 1;
			}
			else
			{
				return this.originYs[k];
			}
		}
		return this.defaultOrigin;
	}

}
