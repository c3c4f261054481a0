/*
 * Four separate checks: classifying single UTF-16 chars as surrogate halves, looking codes up in a
 * run-encoded RangeLookup, writing a markup annotation through a PdfWriter into memory, and
 * RtfParagraphFormat's shading flag.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace C1_022.Tests
{
    public class MiscTests
    {
        [Fact]
        public void SurrogateHalvesAreTold()
        {
            // Per Unicode, 0xD800–0xDBFF are high halves and 0xDC00–0xDFFF are low halves, so
            // 0xD83D is high and 0xDE00 is low.
            Assert.Equal(SurrogateKind.HighSurrogate, SurrogateClassifier.ClassifySurrogate('\uD83D'));
            Assert.Equal(SurrogateKind.LowSurrogate, SurrogateClassifier.ClassifySurrogate('\uDE00'));
            Assert.Equal(SurrogateKind.Ordinary, SurrogateClassifier.ClassifySurrogate('A'));
        }

        [Fact]
        public void ACodeInARunThatCrossesIntoTheNextBlockIsFound()
        {
            // Codes 0xF0 to 0x10F map from 100 on; the next run starts at 0x120 and maps to 500.
            RangeLookupProvider.RangeLookup lookup = new RangeLookupProvider.RangeLookup("\uF01F" + (char)100 + "\u1000" + (char)500);

            // 0x105 lies 0x15 past the run's first code 0xF0, so it maps to 100 + 0x15 = 121.
            Assert.Equal(100 + 0x15, lookup.Lookup(0x105));
            // 0x120 is the first code of the next run, so it maps to that run's base with no
            // offset.
            Assert.Equal(500, lookup.Lookup(0x120));
        }

        [Fact]
        public void AMarkupIsWrittenThroughAPlainPdfWriter()
        {
            MemoryStream stream = new MemoryStream();
            PdfWriter writer = new PdfWriter(stream);
            MarkupAnnotation markup = new MarkupAnnotation(new SquareAnnotationData(), new PdfPage(writer), new RectangleF(10, 10, 50, 30));
            writer.Annotations.Add(markup);

            markup.WriteMarkupAnnotation(writer);
            // The raw bytes are decoded as single-byte text so the test can search the PDF output
            // for its keywords.
            string pdf = Encoding.GetEncoding(1252).GetString(stream.ToArray());

            // Without a render context the appearance object is still written, with nothing drawn.
            Assert.Contains("/Length 0", pdf.Substring(pdf.IndexOf("Form view (acrofield)")));
        }

        [Fact]
        public void ShadingIsReportedOnlyWhenAColourOrPatternIsSet()
        {
            // A new format with no colour or pattern set reports no shading.
            RtfParagraphFormat cell = new RtfParagraphFormat(null);
            Assert.False(cell.HasShading);

            cell.BackgroundColor = Color.Yellow;
            Assert.True(cell.HasShading);
        }
    }
}
