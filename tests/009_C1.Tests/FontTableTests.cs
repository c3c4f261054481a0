/*
 * Builds small big-endian font tables byte by byte, parses them through pointer-based readers and
 * checks the decoded fields, with a write-and-reread round trip for the head table. It also covers
 * kerning lookups in both subtable formats, choosing a fallback face for a target font's style,
 * reading a small packet through FontReader, and fetching CFF local subroutines with and without
 * the Type 2 index bias. Bytes and SubrsFont supply the raw input, and every pointer-based parse
 * runs inside a fixed block while the array is pinned.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// 009 and 020: font tables read from their bytes, 021: CFF local subroutines.
/// </summary>
public class FontTableTests
{
    /// <summary>
    /// Each int is narrowed to a byte, so only values from 0 to 255 come through unchanged.
    /// </summary>
    private static byte[] Bytes(params int[] values)
    {
        byte[] bytes = new byte[values.Length];
        for (int i = 0; i < values.Length; i++)
            bytes[i] = (byte)values[i];
        return bytes;
    }

    /// <summary>
    /// The 54-byte table is all zeros except the fields noted, with each field placed at its offset
    /// in the head layout.
    /// </summary>
    private static byte[] HeadBytes()
    {
        byte[] head = new byte[54];
        head[1] = 1;                               // version 1.0
        head[4] = 0x00; head[5] = 0x02;            // fontRevision 2.0
        head[18] = 0x08; head[19] = 0x00;          // unitsPerEm 2048
        head[27] = 0x64;                           // created: 100 seconds after 1904-01-01
        head[36] = 0xFF; head[37] = 0x9C;          // xMin -100
        head[40] = 0x07; head[41] = 0xD0;          // xMax 2000
        head[42] = 0x03; head[43] = 0xE8;          // yMax 1000
        head[51] = 1;                              // long loca offsets
        return head;
    }

    [Fact]
    public unsafe void HeadTableReadsAndWritesItsFields()
    {
        byte[] bytes = HeadBytes();
        HeadTable head;
        // The pointer is only valid inside the fixed statement, so the table is constructed there.
        fixed (byte* data = bytes)
            head = new HeadTable(data);
        Assert.Equal(2048, head.UnitsPerEm);
        // FontRevision is the raw 16.16 fixed value, so revision 2.0 reads as 0x20000.
        Assert.Equal(0x20000, head.FontRevision);
        // Created is 100 seconds past the epoch, which is one minute and forty seconds.
        Assert.Equal(new DateTime(1904, 1, 1, 0, 1, 40), head.Created);
        // Width is xMax minus xMin: 2000 - (-100) = 2100.
        Assert.Equal(2100, head.Width);
        Assert.True(head.IndexToLocFormat);

        var writer = new FontWriter();
        var records = new List<TableRecord>();
        // Write appends the table's bytes to the writer and adds one record describing them.
        head.Write(writer, records);
        byte[] written = writer.ToArray();
        Assert.Equal(54, records[0].Length);
        Assert.Equal(TableTag.head, records[0].Table);
        fixed (byte* data = written)
        {
            HeadTable again = new HeadTable(data);
            Assert.Equal(head.UnitsPerEm, again.UnitsPerEm);
            Assert.Equal(head.Created, again.Created);
            Assert.Equal(head.XMin, again.XMin);
            Assert.Equal(head.IndexToLocFormat, again.IndexToLocFormat);
        }
        // Padded to four bytes after the 54 of the table.
        Assert.Equal(56, written.Length);
    }

    [Fact]
    public unsafe void KernTableFindsPairsIncludingLargeGlyphIds()
    {
        // The pairs are listed sorted by left glyph id and then by right glyph id; the high bytes
        // 0x20, 0x01 make glyph 8193.
        byte[] bytes = Bytes(
            0, 0, 0, 1,                    // version 0, one subtable
            0, 0, 0, 38, 0, 1,             // subtable version, length, coverage: horizontal, format 0
            0, 4, 0, 0, 0, 0, 0, 0,        // four pairs, search fields
            0, 5, 0, 7, 0xFF, 0xCE,        // 5,7 : -50
            0, 5, 0, 9, 0, 20,             // 5,9 : 20
            0, 8, 0, 5, 0xFF, 0xF6,        // 8,5 : -10
            0x20, 0x01, 0, 3, 0, 30);      // 8193,3 : 30
        KernTable kern;
        fixed (byte* data = bytes)
            kern = new KernTable(data);
        KernTable.KernSubtable subtable = kern.Subtables[0];
        Assert.True(subtable.Horizontal);
        // GetKerning returns an index into PairValues rather than the kerning value, and it
        // returns -1 when the pair is absent.
        Assert.Equal(-50, subtable.PairValues[subtable.GetKerning(5, 7)]);
        Assert.Equal(20, subtable.PairValues[subtable.GetKerning(5, 9)]);
        Assert.Equal(-10, subtable.PairValues[subtable.GetKerning(8, 5)]);
        Assert.Equal(30, subtable.PairValues[subtable.GetKerning(8193, 3)]);
        Assert.Equal(-1, subtable.GetKerning(5, 8));
        Assert.Equal(-1, subtable.GetKerning(6, 7));
    }

    [Fact]
    public unsafe void KernTableReadsClassPairsFromTheSubtableStart()
    {
        byte[] bytes = new byte[100];
        Bytes(
            0, 0, 0, 1,                    // version 0, one subtable
            0, 0, 0, 42, 2, 1,             // subtable version, length, coverage: horizontal, format 2
            0, 6, 0, 14, 0, 22, 0, 30,     // row width, left and right class tables, array
            0, 5, 0, 2, 0, 30, 0, 36,      // glyphs 5-6: rows at 30 and 36 from the subtable start
            0, 7, 0, 2, 0, 2, 0, 4,        // glyphs 7-8: columns 1 and 2
            0, 0, 0xFF, 0xCE, 0, 20,       // row 5: -50, 20
            0, 0, 0xFF, 0xF6, 0, 40        // row 6: -10, 40
            ).CopyTo(bytes, 0);
        KernTable kern;
        fixed (byte* data = bytes)
            kern = new KernTable(data);
        KernTable.KernSubtable subtable = kern.Subtables[0];
        // Class offsets count from the subtable start at byte 4. For glyphs 5 and 8, the row
        // offset 30 plus the column offset 4 gives 34, which is byte 38 overall and holds 20.
        Assert.Equal(-50, subtable.PairValues[subtable.GetKerning(5, 7)]);
        Assert.Equal(20, subtable.PairValues[subtable.GetKerning(5, 8)]);
        Assert.Equal(-10, subtable.PairValues[subtable.GetKerning(6, 7)]);
        Assert.Equal(40, subtable.PairValues[subtable.GetKerning(6, 8)]);
    }

    [Fact]
    public void FallbackFamilyIsTriedInTheTargetFontsStyle()
    {
        var regular = new GrapeCity.Documents.Text.Font("Fallback", "Fallback", GrapeCity.Documents.Text.FontFlags.None, "fallback.ttf", true, new[] { 0x4E00 });
        var boldItalic = new GrapeCity.Documents.Text.Font("Fallback Bold Italic", "Fallback", GrapeCity.Documents.Text.FontFlags.StyleMask, "fallbackbi.ttf", true, new int[0]);
        var target = new GrapeCity.Documents.Text.Font("Main", "Main", GrapeCity.Documents.Text.FontFlags.None, "main.ttf", true, new int[0]);
        var fonts = new FontFallbackCollection(new List<GrapeCity.Documents.Text.Font> { regular, boldItalic }, new List<string> { "Fallback" });
        // The matching switches do not ask for a bold italic face.
        Assert.Same(regular, fonts.ChooseFallbackFont(0x4E00, target, true, true));
    }

    [Fact]
    public void SizeInfoPacketReadsItsFieldsInOrder()
    {
        var packet = new SizeInfoPacket();
        // The packet's fields are read from the bytes in sequence, and the third byte ends up in
        // Flags.
        new FontReader(Bytes(12, 14, 0x81, 2)).ReadTable(packet);
        Assert.Equal(0x81, packet.Flags);
    }

    /// <summary>A Private DICT at 5 whose Subrs operand (10) points to an INDEX of three subroutines.</summary>
    private static FontReader SubrsFont()
    {
        // Byte 149 is the one-byte CFF operand 10 (149 - 139). Added to the DICT offset 5, it
        // reaches the INDEX at 15, whose offsets 1, 3, 4 and 6 cut the data into two, one and two
        // bytes.
        return new FontReader(Bytes(
            0, 0, 0, 0, 0,
            149, 19,                        // Private DICT: 10 Subrs
            0, 0, 0, 0, 0, 0, 0, 0,
            0, 3, 1, 1, 3, 4, 6,            // INDEX: count 3, offSize 1, offsets
            0xAA, 0xAB, 0xBC, 0xCD, 0xCE)); // subroutines 0, 1, 2
    }

    [Fact]
    public void LocalSubroutineIsFetchedWithTheType2Bias()
    {
        FontReader reader = SubrsFont();
        var provider = new LocalSubrsProvider(5, 2, 2);
        reader.ReadTable(provider);
        // Fewer than 1240 subroutines: the charstring operand is the index less 107.
        Assert.Equal(Bytes(0xBC), provider.GetLocalSubr(reader, unchecked((ushort)(1 - 107))));
        // Operand 2 - 107 unbiases to index 2, which is the last two data bytes.
        Assert.Equal(Bytes(0xCD, 0xCE), provider.GetLocalSubr(reader, unchecked((ushort)(2 - 107))));
        // Operand 0 plus the bias of 107 is index 107, past the three subroutines, so the result
        // is empty.
        Assert.Empty(provider.GetLocalSubr(reader, 0));
    }

    [Fact]
    public void Type1LocalSubroutinesHaveNoBias()
    {
        FontReader reader = SubrsFont();
        var provider = new LocalSubrsProvider(5, 2, 1);
        reader.ReadTable(provider);
        // Without a bias, operand 0 is subroutine 0 itself, the first two data bytes.
        Assert.Equal(Bytes(0xAA, 0xAB), provider.GetLocalSubr(reader, 0));
    }
}
