/*
 * Checks length conversion and parsing, path building and flattening into prepared figures with
 * bounds, integer range sets, an in-place list's range search and insert, a number tree loaded
 * from nested dictionaries, and Unicode code-point sets built from blocks and exclusions. Each
 * test builds its own input and asserts on the computed result, so the tests share no state.
 */
using System.Drawing;
using System.Linq;
using GrapeCity.Documents.Text;
using Xunit;

/// <summary>
/// 009: lengths, paths, integer ranges, the number tree and Unicode code sets.
/// </summary>
public class GeometryAndRangeTests
{
    [Fact]
    public void LengthsConvertThroughInches()
    {
        Assert.Equal(72f, new LengthValue(1f, LengthUnit.Inch).ConvertTo(LengthUnit.TypographicPoint), 3);
        // 150 Doc units give 36 points, which makes Doc 1/300 inch: 150 / 300 = 0.5 inch, and 0.5
        // × 72 = 36.
        Assert.Equal(36f, new LengthValue(150f, LengthUnit.Doc).ConvertTo(LengthUnit.TypographicPoint), 3);
        LengthValue parsed = LengthValue.Parse("2.54CM");
        Assert.Equal(LengthUnit.Centimeter, parsed.Unit);
        // 2.54 cm is one inch, or 1440 twips, and the upper-case CM suffix still parses.
        Assert.Equal(1440f, parsed.ConvertTo(LengthUnit.Twip), 1);
        Assert.Equal("dip", LengthValue.GetSuffix(LengthUnit.DependencyPixel));
        LengthValue failed;
        // An unknown suffix makes TryParse return false rather than throw.
        Assert.False(LengthValue.TryParse("12furlongs", out failed));
    }

    [Fact]
    public void BuiltPathFlattensItsFiguresWithTheirTransform()
    {
        var builder = new PathBuilder();
        builder.StartFigure(0f, 0f);
        builder.AddLine(10f, 0f);
        builder.AddLine(10f, 10f);
        builder.AddLine(10f, 10f);
        builder.EndFigure(true);
        builder.StartFigure(0f, 0f);
        builder.AddBezier(new PointF(0f, 10f), new PointF(10f, 10f), new PointF(10f, 0f));
        builder.EndFigure(false);

        PathGeometry geometry = builder.Build();
        Assert.Equal(ToggleKind.Alternate, geometry.Kind);
        IBoundedPath triangle = geometry.Figures[0];
        Assert.True(triangle.Prepare());
        // The repeated corner is dropped.
        Assert.Equal(new[] { new PointF(0f, 0f), new PointF(10f, 0f), new PointF(10f, 10f) }, triangle.Points);
        Assert.True(triangle.IsClosed);

        IBoundedPath curve = geometry.Figures[1];
        // The matrix doubles and shifts right by 5, so the end point (10,0) becomes (25,0). The
        // peak (5, 7.5) becomes (15,15).
        Assert.True(curve.Prepare(new Matrix(2f, 0f, 0f, 2f, 5f, 0f)));
        // Seventeen points mean 16 equal steps, so point 8 is the curve's midpoint.
        Assert.Equal(17, curve.Points.Length);
        Assert.Equal(new PointF(25f, 0f), curve.Points[16]);
        // The cubic peaks at three quarters of its control height, at its middle.
        Assert.Equal(15f, curve.Points[8].X, 3);
        Assert.Equal(15f, curve.Points[8].Y, 3);
        // Bottom is the largest y, which here is the transformed peak.
        Assert.Equal(15f, curve.Bottom, 3);

        // Radii that just reach both ends give a half circle round the chord's middle, even where
        // rounding puts the radii a hair short.
        builder = new PathBuilder();
        builder.StartFigure(0f, 0f);
        float radius = (float)(System.Math.Sqrt(10) / 2);
        // The arc ends at Location and takes its radii from Size. The chord from (0,0) to (1,3) is
        // √10 long, so radii of half that just span it, and the centre lands at (0.5, 1.5), where
        // the assert measures from.
        builder.AddArc(new LayoutBox { Location = new PointF(1f, 3f), Size = new SizeF(radius, radius), Baseline = 15f });
        builder.EndFigure(false);
        IBoundedPath arc = builder.Build().Figures[0];
        arc.Prepare();
        Assert.True(arc.Points.Length > 2);
        Assert.All(arc.Points, p => Assert.Equal(radius, (float)System.Math.Sqrt((p.X - 0.5f) * (p.X - 0.5f) + (p.Y - 1.5f) * (p.Y - 1.5f)), 2));
    }

    [Fact]
    public void PreparedFiguresReportTheirBoundsBySide()
    {
        var builder = new PathBuilder();
        builder.StartFigure(1f, 2f);
        builder.AddLine(5f, 2f);
        builder.AddLine(5f, 9f);
        builder.EndFigure(true);
        // The ellipse is given as x, y, width and height, so its box matches the triangle's: 1 + 4
        // = 5 and 2 + 7 = 9.
        builder.Add(new EllipseFigure(1f, 2f, 4f, 7f));
        foreach (IBoundedPath figure in builder.Build().Figures)
        {
            figure.Prepare();
            Assert.Equal(new[] { 1f, 2f, 5f, 9f }, new[] { figure.Left, figure.Top, figure.Right, figure.Bottom });
        }
    }

    [Fact]
    public void RangeSetsParseContainAndPrint()
    {
        // ToString keeps the input order, and an open-ended item such as 9- contains every larger
        // number.
        var set = new IntRangeSet("7, 1-3, 9-");
        Assert.True(set.Contains(2));
        Assert.False(set.Contains(5));
        Assert.True(set.Contains(1000));
        Assert.Equal("7,1-3,9-", set.ToString());
        // A reversed range is normalized, so 5-2 enumerates 2 to 5.
        Assert.Equal(new[] { 2, 3, 4, 5 }, Enumerate(new IntRangeSet("5-2")));
        // A bare dash with no bound is rejected.
        Assert.ThrowsAny<System.Exception>(() => new IntRangeSet("-"));
    }

    private static int[] Enumerate(IntRangeSet set)
    {
        return set.Cast<int>().ToArray();
    }

    [Fact]
    public void StructListSearchesBackInsideTheRangeAndInsertsItsOwnItem()
    {
        // Capacity 10 leaves spare room after eight items, which the Insert below relies on.
        var list = new StructList<int>(10);
        for (int i = 0; i < 8; i++)
            list.Add(i);
        // From index 7 back over 7 items covers indices 1-7, not 0.
        Assert.Equal(-1, list.FindLastIndex(7, 7, (in int v) => v == 0));
        Assert.Equal(1, list.FindLastIndex(7, 7, (in int v) => v == 1));

        // With spare capacity the item is read from the list's own array before the shift.
        list.Insert(0, in list[2]);
        Assert.Equal(new[] { 2, 0, 1, 2, 3, 4, 5, 6, 7 }, list.Items.Take(list.Count).ToArray());
    }

    [Fact]
    public void NumberTreeLoadsItsKidsAndFindsTheNearestLowerEntry()
    {
        var leafA = new PageContent();
        // Each Nums array holds number-value pairs: leafA gives keys 1 and 5, while leafB gives 9
        // followed by a lone 12 with no value, and only 9 is loaded from it.
        leafA.Entries["Nums"] = new PageLayout(1, new PageContent(), 5, new PageContent());
        var leafB = new PageContent();
        leafB.Entries["Nums"] = new PageLayout(9, new PdfIndirectRef { Target = new PageContent() }, 12);
        var root = new PageContent();
        // The root holds only Kids, given as indirect references whose targets are the leaf
        // dictionaries, so loading has to follow those references.
        root.Entries["Kids"] = new PageLayout(new PdfIndirectRef { Target = leafA }, new PdfIndirectRef { Target = leafB });

        var tree = new NumberTreeIndex();
        tree.LoadFromDictionary(new DocumentContext(), root);
        Assert.Equal(new[] { 1, 5, 9 }, tree.Entries.Keys.ToArray());
        // 7 has no entry, so the nearest lower key, 5, is returned. An exact key returns its own
        // entry, and anything below the smallest key gives null.
        Assert.Same(tree.Entries[5], tree.FindNearestEntry(7));
        Assert.Same(tree.Entries[9], tree.FindNearestEntry(9));
        Assert.Same(tree.Entries[9], tree.FindNearestEntry(100));
        Assert.Null(tree.FindNearestEntry(0));
    }

    [Fact]
    public void CodeSetsApplyBlocksAndExclusionsInOrder()
    {
        var set = new Utf32CodeSet(UnicodeBlock.BasicLatin).Exclude(65, 90).Append(UnicodeBlock.Cyrillic);
        var codes = set.ToHashSet();
        // Basic Latin's 128 codes lose A-Z (65 to 90, 26 codes), and Cyrillic adds 256, giving
        // 358.
        Assert.Equal(128 - 26 + 256, codes.Count);
        Assert.Contains(0x416, codes);
        Assert.DoesNotContain(66, codes);
        // Intervals keeps one entry per step in order: the block, the exclusion, and then Cyrillic
        // at index 2.
        Assert.Equal(UnicodeBlock.Cyrillic, set.Intervals[2].UnicodeBlock);
        // Both enum names stand for the same value.
        Assert.Equal(UnicodeBlock.Latin1_Supplement, UnicodeBlock.Latin1Supplement);
    }
}
