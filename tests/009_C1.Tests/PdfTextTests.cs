/*
 * Tests standard-font width lookup, single-byte encodings and Differences arrays that map codes to
 * text through glyph names, CMaps parsed from stream programs or taken by predefined name, and LZW
 * decoding, both directly and through a stream whose dictionary names the filter. CMapStream wraps
 * a CMap program in a stream object so that CMap.FromPdfObject can parse it. Each test builds its
 * own input.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using C1.WPF.Pdf;
using Xunit;

/// <summary>
/// 020: standard-font widths, glyph encodings, CMaps and LZW.
/// </summary>
public class PdfTextTests
{
    [Fact]
    public void StandardFontWidthsAreFoundByFontAndGlyphName()
    {
        // Count on a metric entry carries the glyph's width, so the same glyph name gives
        // different widths in different faces.
        Assert.Equal(278, FontMetrics.Find("Helvetica-Oblique").FindEntry("space").Count);
        Assert.Equal(250, FontMetrics.Find("Times-Roman").FindEntry("space").Count);
        // The upright and bold monospaced faces carry the same glyphs, all 600 wide.
        Assert.Equal("Courier", FontMetrics.Find("Courier").Name);
        Assert.Equal(600, FontMetrics.Find("Courier").FindEntry("W").Count);
        Assert.Equal(600, FontMetrics.Find("Courier-Bold").FindEntry("ampersand").Count);
        // A missing glyph and a font outside the standard set both return null rather than
        // throwing.
        Assert.Null(FontMetrics.Find("Courier").FindEntry("no-such-glyph"));
        Assert.Null(FontMetrics.Find("Arial"));
    }

    [Fact]
    public void EncodingsMapCodesToTextByGlyphName()
    {
        string text;
        Assert.True(GlyphEncoding.FromName("/WinAnsiEncoding").TryGetName(0xE9, out text));
        Assert.Equal("\u00E9", text);
        // In WinAnsi, 0x80 is the Euro sign, so the text comes from the table rather than from the
        // code's Latin-1 meaning.
        Assert.True(GlyphEncoding.FromName("/WinAnsiEncoding").TryGetName(0x80, out text));
        Assert.Equal("\u20AC", text);
        // Code 39 in the standard encoding is a right single quote, not an apostrophe.
        Assert.True(GlyphEncoding.FromName("/StandardEncoding").TryGetName(39, out text));
        Assert.Equal("\u2019", text);
        Assert.True(GlyphEncoding.FromName("/MacRomanEncoding").TryGetName(0x8E, out text));
        Assert.Equal("\u00E9", text);
        Assert.True(GlyphEncoding.FromName("/PdfDocEncoding").TryGetName(0x84, out text));
        Assert.Equal("\u2014", text);
        // 0x81 has no glyph in WinAnsi, so TryGetName returns false.
        Assert.False(GlyphEncoding.FromName("/WinAnsiEncoding").TryGetName(0x81, out text));
        Assert.Null(GlyphEncoding.FromName("/Unknown"));
    }

    [Fact]
    public void DifferencesReplaceRunsOfCodesAndLeaveTheBaseAlone()
    {
        GlyphEncoding win = GlyphEncoding.FromName("/WinAnsiEncoding");
        // A starting code given as a parser object, then two names for 65 and 66, then a new run.
        var differences = new List<object> { new PdfObject("65", null, null), "/Euro", "/eacute", 200, "/alpha" };
        var encoding = new DifferencesEncoding(win, differences);
        string text;
        Assert.True(encoding.TryGetName(65, out text));
        Assert.Equal("\u20AC", text);
        Assert.True(encoding.TryGetName(66, out text));
        Assert.Equal("\u00E9", text);
        Assert.True(encoding.TryGetName(200, out text));
        Assert.Equal("\u03B1", text);
        // 67 is not in the differences, so it falls back to the base encoding's C. The base
        // encoding itself still maps 65 to A, so it was left unchanged.
        Assert.True(encoding.TryGetName(67, out text));
        Assert.Equal("C", text);
        Assert.True(win.TryGetName(65, out text));
        Assert.Equal("A", text);
    }

    private static PdfObject CMapStream(string program, Dictionary<string, object> dictionary = null)
    {
        return new PdfObject(null, dictionary ?? new Dictionary<string, object>(), Encoding.ASCII.GetBytes(program));
    }

    [Fact]
    public void ToUnicodeCMapDecodesCharsAndRanges()
    {
        // In the range starting at <10>, code 0x12 is two past the start and maps to 0x61 + 2,
        // 'c'. In the array range, 0x21 takes the second entry, "YY". The unmapped 0x7F comes out
        // as '?' while decoding still succeeds.
        CMap cmap = CMap.FromPdfObject(CMapStream(
            "/CIDInit /ProcSet findresource begin 12 dict begin begincmap\n" +
            "/CMapName /Test-UCS def\n" +
            "1 begincodespacerange <00> <FF> endcodespacerange\n" +
            "2 beginbfchar <01> <0048> <02> <0069> endbfchar\n" +
            "1 beginbfrange <10> <12> <0061> endbfrange\n" +
            "1 beginbfrange <20> <21> [<0058> <00590059>] endbfrange\n" +
            "endcmap end end"));
        string text;
        Assert.True(cmap.TryDecode(new byte[] { 1, 2, 0x12, 0x21, 0x7F }, out text));
        Assert.Equal("Hic\u0059\u0059?", text);
        // CMapName keeps the leading slash.
        Assert.Equal("/Test-UCS", cmap.CMapName);
    }

    [Fact]
    public void CidRangesMapFromTheirFirstCid()
    {
        CMap cmap = CMap.FromPdfObject(CMapStream(
            "begincmap /CIDSystemInfo << /Registry (Adobe) /Ordering (Test) /Supplement 2 >> def\n" +
            "1 begincodespacerange <0000> <FFFF> endcodespacerange\n" +
            "1 begincidrange <0100> <01FF> 500 endcidrange endcmap"));
        uint cid;
        Assert.True(cmap.TryMapCid(0x0105, out cid));
        // 0x0105 is 5 past the range start 0x0100, so the CID is 500 + 5.
        Assert.Equal(505u, cid);
        // A code outside every cidrange does not map.
        Assert.False(cmap.TryMapCid(0x0005, out cid));
        Assert.Equal("Adobe", cmap.SystemInfo.Registry);
        Assert.Equal(2, cmap.SystemInfo.Supplement);
    }

    [Fact]
    public void ManyBfRangesAllMapAfterTheirSort()
    {
        // Twenty two-code ranges <00>-<01> -> "AB", <02>-<03> -> "CD", ... in order, but the next-to-last one first.
        var program = new StringBuilder("1 begincodespacerange <00> <FF> endcodespacerange\n20 beginbfrange\n");
        for (int n = 0; n < 20; n++)
        {
            int i = n == 0 ? 18 : n == 19 ? 19 : n - 1;
            // Range i covers codes 2i and 2i+1 and starts at 'A' + 2i, so each code c decodes to
            // 'A' + c. For i = 18 that is codes 0x24 and 0x25, giving 'e' and 'f'.
            program.AppendFormat("<{0:X2}> <{1:X2}> <{2:X4}>\n", 2 * i, 2 * i + 1, 'A' + 2 * i);
        }
        // Only if every out-of-order range is still found does decoding all forty codes give the
        // expected string.
        CMap cmap = CMap.FromPdfObject(CMapStream(program.Append("endbfrange endcmap").ToString()));
        var codes = new byte[40];
        var expected = new StringBuilder();
        for (int i = 0; i < 40; i++)
        {
            codes[i] = (byte)i;
            expected.Append((char)('A' + i));
        }
        string text;
        Assert.True(cmap.TryDecode(codes, out text));
        Assert.Equal(expected.ToString(), text);
    }

    [Fact]
    public void NotDefRangesMapEveryCodeToTheirCidInAnyOrder()
    {
        CMap cmap = CMap.FromPdfObject(CMapStream(
            "1 begincodespacerange <0000> <FFFF> endcodespacerange\n" +
            "2 beginnotdefrange <0080> <00FF> 231 <0000> <001F> 1 endnotdefrange endcmap"));
        uint cid;
        // Every code in a notdef range maps to the range's single CID, so 0x85 gives 231 rather
        // than 231 + 5. The ranges are also listed with the higher codes first.
        Assert.True(cmap.TryMapNotDef(0x0085, out cid));
        Assert.Equal(231u, cid);
        Assert.True(cmap.TryMapNotDef(0x0005, out cid));
        Assert.Equal(1u, cid);
        Assert.False(cmap.TryMapNotDef(0x0041, out cid));
    }

    [Fact]
    public void PredefinedIdentityCMapDecodesTwoByteCodes()
    {
        CMap cmap = CMap.GetPredefined("/Identity-H");
        string text;
        // Each pair of bytes is read big-endian as one code, and the identity mapping turns code
        // 0x0416 into U+0416.
        Assert.True(cmap.TryDecode(new byte[] { 0x00, 0x41, 0x04, 0x16 }, out text));
        Assert.Equal("A\u0416", text);
        Assert.True(cmap.IsPredefined);
        // The vertical identity CMap reports writing mode 1.
        Assert.Equal(1, CMap.GetPredefined("/Identity-V").WritingMode);
        Assert.Null(CMap.GetPredefined("/No-Such-CMap"));
        // An odd trailing byte fits no two-byte code.
        Assert.False(cmap.TryDecode(new byte[] { 0x00, 0x41, 0x00 }, out text));
    }

    /// <summary>The sample of the PDF reference's LZW section.</summary>
    private static readonly byte[] LzwSample = { 0x80, 0x0B, 0x60, 0x50, 0x22, 0x0C, 0x0C, 0x85, 0x01 };

    [Fact]
    public void LzwDecodesTheKnownSample()
    {
        var output = new MemoryStream();
        new LzwDecoder().Decode(LzwSample, output);
        Assert.Equal("-----A---B", Encoding.ASCII.GetString(output.ToArray()));
    }

    [Fact]
    public void LzwFilteredStreamIsDecodedForTheCMapParser()
    {
        var dictionary = new Dictionary<string, object> { { "/Filter", "/LZWDecode" } };
        // Because the dictionary names the LZW filter, GetStreamData decodes the raw bytes first
        // and gives the same text as the direct decode.
        Assert.Equal("-----A---B", Encoding.ASCII.GetString(new PdfObject(null, dictionary, LzwSample).GetStreamData()));
    }
}
