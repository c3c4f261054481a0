/*
 * Writes shapes, tables and style sheets with RtfWriter and reads them back with RtfReader.
 * WriteRtf serialises one node into a MemoryStream as UTF-8. ReaderOn advances a new reader to the
 * first token with a given name, so the Read method under test starts on that token. The checks
 * cover shape properties written as name and value groups, shape type numbers, stopping at the
 * group end, style names with escapes or nested groups, table depth and code pages.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace C1_022.Tests
{
    public class RtfShapeTests
    {
        private static string WriteRtf(RtfNode2 node)
        {
            MemoryStream stream = new MemoryStream();
            using (RtfWriter writer = new RtfWriter(DocumentSettings.Default, stream))
            {
                node.WriteRtf(writer);
            }
            // MemoryStream.ToArray still returns the bytes after the stream is closed, so this
            // works whether or not disposing the writer closes it.
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static RtfReader ReaderOn(string rtf, string controlWord)
        {
            RtfReader reader = new RtfReader(DocumentSettings.Default, new MemoryStream(Encoding.UTF8.GetBytes(rtf)));
            while (reader.Read(false, false))
            {
                if (reader.Name == controlWord)
                    return reader;
            }
            // Returns null when the input ends before the name is found.
            return null;
        }

        [Fact]
        public void AShapeIsWrittenAsRtfAndReadBack()
        {
            Shape written = new Shape(null, ShapeKind.Rectangle);
            written.FlipH = true;
            written.Filled = true;
            written.FillColor = Color.FromArgb(255, 10, 20, 30);
            written.LineColor = Color.FromArgb(255, 200, 0, 0);

            string rtf = WriteRtf(written);

            Assert.StartsWith("{\\shp{\\*\\shplid", rtf);
            Assert.Contains("{\\sp{\\sn shapeType}{\\sv 1}}", rtf);

            // The object starts as a Table, so the Rectangle asserted below can only come from the
            // RTF.
            Shape read = new Shape(null, ShapeKind.Table);
            read.ReadRtf(ReaderOn(rtf, "shp"));

            Assert.Equal(ShapeKind.Rectangle, read.ShapeType);
            Assert.True(read.FlipH);
            Assert.True(read.Filled);
            // Colours are compared through ToArgb because Color equality also compares how a
            // colour was made, not just its value.
            Assert.Equal(written.FillColor.ToArgb(), read.FillColor.ToArgb());
            Assert.Equal(written.LineColor.ToArgb(), read.LineColor.ToArgb());
        }

        private static ShapeKind ReadShapeType(int number)
        {
            Shape read = new Shape(null, ShapeKind.Table);
            // Builds a minimal shape group whose shpinst destination holds only the shapeType
            // property with the given number.
            read.ReadRtf(ReaderOn("{\\shp{\\*\\shpinst{\\sp{\\sn shapeType}{\\sv " + number + "}}}}", "shp"));
            return read.ShapeType;
        }

        [Fact]
        public void AWordProcessorsShapeTypesAreRead()
        {
            Assert.Equal(ShapeKind.Rectangle, ReadShapeType(1));
            Assert.Equal(ShapeKind.Oval, ReadShapeType(3));
            Assert.Equal(ShapeKind.Line, ReadShapeType(20));
        }

        [Fact]
        public void AShapeWithoutAFillReadAsFilledIsWritten()
        {
            Shape read = new Shape(null, ShapeKind.StyledPair01);
            // Only fFilled is set here, yet writing the shape back must still emit fFilled 1 even
            // though no fill colour was read.
            read.ReadRtf(ReaderOn("{\\shp{\\*\\shpinst{\\sp{\\sn fFilled}{\\sv 1}}}}", "shp"));

            string rtf = WriteRtf(read);

            Assert.Contains("{\\sp{\\sn fFilled}{\\sv 1}}", rtf);
        }

        [Fact]
        public void ReadingStopsAtTheEndOfTheShapeGroup()
        {
            string rtf = WriteRtf(new Shape(null, ShapeKind.Oval)) + "{\\par after}";
            RtfReader reader = ReaderOn(rtf, "shp");

            Shape read = new Shape(null, ShapeKind.Table);
            read.ReadRtf(reader);

            Assert.Equal(ShapeKind.Oval, read.ShapeType);
            // The next tokens are the group start and the par of the appended group, which shows
            // that ReadRtf consumed the shape's closing brace and nothing after it.
            Assert.True(reader.Read(false, false));
            Assert.Equal(TokenKind.GroupStart, reader.Kind);
            Assert.True(reader.Read(false, false));
            Assert.Equal("par", reader.Name);
        }

        [Fact]
        public void AStyleSheetIsReadIntoStyles()
        {
            DocumentRoot document = new DocumentRoot();
            RtfReader reader = ReaderOn("{\\stylesheet{\\s0 Normal;}{\\s1\\sbasedon0 heading 1;}}", "stylesheet");

            document.Styles.Read(reader);

            Assert.Equal(2, document.Styles.Length);
            // The name leaves out the trailing semicolon, and the id comes from \s1.
            Assert.Equal("heading 1", document.Styles[1].Name);
            Assert.Equal(1, document.Styles[1].StyleId);
        }

        [Fact]
        public void StyleNamesWithEscapesAreReadWhole()
        {
            DocumentRoot document = new DocumentRoot();
            RtfReader reader = ReaderOn("{\\stylesheet{\\s0 Normal;}{\\s1 \\u-30325?\\u20986?\\u12375? 1;}{\\s2 Quote \\{x\\};}}", "stylesheet");

            document.Styles.Read(reader);

            Assert.Equal("\u898B\u51FA\u3057 1", document.Styles[1].Name);
            Assert.Equal("Quote {x}", document.Styles[2].Name);
        }

        [Fact]
        public void AStyleWithANestedGroupIsRead()
        {
            DocumentRoot document = new DocumentRoot();
            RtfReader reader = ReaderOn("{\\stylesheet{\\s0 Normal;}{\\s1{\\keycode \\shift n}\\sbasedon0 heading 1;}{\\s2 Quote;}}", "stylesheet");

            document.Styles.Read(reader);

            // The nested keycode group inside \s1 must not end the style early, so all three
            // styles are read and the third keeps its own name.
            Assert.Equal(3, document.Styles.Length);
            Assert.Equal("Quote", document.Styles[2].Name);
        }

        [Fact]
        public void ATableInACellOfANestedTableWritesItsLevel()
        {
            RtfParagraphFormat outer = new RtfParagraphFormat(null);
            RtfParagraphFormat inner = new RtfParagraphFormat(outer.Children);

            string rtf = WriteRtf(new Table2(inner.Children));

            // The table sits among the children of a format that is itself a child of another, and
            // this depth is written as \itap2 after \intbl.
            Assert.Contains("\\intbl\\itap2", rtf);
        }

        [Fact]
        public void CharacterSetsMapToTheirCodePages()
        {
            Assert.Equal(932, RtfReaderBase.GetEncoding(128, null).CodePage);
            Assert.Equal(1251, RtfReaderBase.GetEncoding(204, null).CodePage);
            // Character set 0 gives the code page of Encoding.Default.
            Assert.Equal(Encoding.Default.CodePage, RtfReaderBase.GetEncoding(0, null).CodePage);
        }
    }
}
