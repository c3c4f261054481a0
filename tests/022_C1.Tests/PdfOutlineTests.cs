/*
 * Checks that bookmarks added to a PdfWriter's outline are written as PDF outline objects, with a
 * root, parent and child links and page destinations. It also checks that a near-duplicate
 * bookmark is dropped, that a grayscale writer and a negative level still produce output, and that
 * a text annotation writes its text, colour and date. Each test writes into a MemoryStream and
 * decodes the bytes with code page 1252, so the PDF syntax can be searched as a string.
 */
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace C1_022.Tests
{
    public class PdfOutlineTests
    {
        [Fact]
        public void TheOutlineIsWrittenAsLinkedBookmarkObjects()
        {
            MemoryStream stream = new MemoryStream();
            PdfWriter writer = new PdfWriter(stream);
            // The page's object number is fixed at 40 so that the destination written for each
            // bookmark, "40 0 R", can be matched exactly.
            PdfPage page = new PdfPage(writer) { ObjectNumber = 40 };
            writer.Pages.Add(page);
            writer.Outline.AddUnique(new Bookmark("Chapter", 0, page, 700, true));
            writer.Outline.AddUnique(new Bookmark("Section", 1, page, 648, true));
            // Same page, title, level and top/4: a duplicate that is left out.
            writer.Outline.AddUnique(new Bookmark("Section", 1, page, 649, true));

            writer.Outline.WriteOutline();
            string pdf = Encoding.GetEncoding(1252).GetString(stream.ToArray());

            // Only two entries are kept: 648 and 649 both give 162 when divided by 4 and
            // truncated, so the third call matches the section.
            Assert.Equal(2, writer.Outline.Count);
            Assert.Contains("1 0 obj", pdf);
            Assert.Contains("/Count 2", pdf);
            // The root's first and last top-level bookmark is the chapter (object 2).
            string root = pdf.Substring(0, pdf.IndexOf("/Title (Chapter)"));
            Assert.Contains("/First 2 0 R", root);
            Assert.Contains("/Last 2 0 R", root);
            Assert.Contains("/Title (Chapter)", pdf);
            // The bookmark's top of 700 becomes the top of the XYZ destination, and left and zoom
            // are written as null.
            Assert.Contains("/Dest [ 40 0 R /XYZ null 700 null ]", pdf);
            // The section's parent is the chapter (object 2), whose first child it is (object 3).
            int section = pdf.IndexOf("/Title (Section)");
            Assert.Contains("/Parent 2 0 R", pdf.Substring(section));
            Assert.Contains("/First 3 0 R", pdf.Substring(0, section));
        }

        /// <summary>
        /// Writes the outline into the writer's stream and decodes the whole stream, so the result
        /// holds every object written so far.
        /// </summary>
        private static string WriteOutline(PdfWriter writer, MemoryStream stream)
        {
            writer.Outline.WriteOutline();
            return Encoding.GetEncoding(1252).GetString(stream.ToArray());
        }

        [Fact]
        public void AGrayscaleTopLevelBookmarkStillLinksToTheRoot()
        {
            MemoryStream stream = new MemoryStream();
            PdfWriter writer = new PdfWriter(stream) { ColorMode = PdfColorMode.Grayscale };
            PdfPage page = new PdfPage(writer) { ObjectNumber = 40 };
            writer.Pages.Add(page);
            writer.Outline.AddUnique(new Bookmark("Chapter", 0, page, 700, true));

            string pdf = WriteOutline(writer, stream);

            // Searching only from the chapter's title onwards ties the parent link to the chapter
            // object and not to anything written before it; object 1 is the root, as in the first
            // test.
            Assert.Contains("/Parent 1 0 R", pdf.Substring(pdf.IndexOf("/Title (Chapter)")));
        }

        [Fact]
        public void ABookmarkWithANegativeLevelDoesNotStopTheOutline()
        {
            MemoryStream stream = new MemoryStream();
            PdfWriter writer = new PdfWriter(stream);
            PdfPage page = new PdfPage(writer) { ObjectNumber = 40 };
            writer.Pages.Add(page);
            writer.Outline.AddUnique(new Bookmark("Chapter", 0, page, 700, true));
            // The test requires only that both titles are written; where the -1 entry is placed is
            // not checked.
            writer.Outline.AddUnique(new Bookmark("Loose", -1, page, 600, true));

            string pdf = WriteOutline(writer, stream);

            Assert.Contains("/Title (Chapter)", pdf);
            Assert.Contains("/Title (Loose)", pdf);
        }

        [Fact]
        public void ATextAnnotationWritesItsTextAndColour()
        {
            MemoryStream stream = new MemoryStream();
            PdfWriter writer = new PdfWriter(stream);
            TextAnnotation note = new TextAnnotation("Check this", default(AnnotationStyle), null, new PdfPage(writer), new RectangleF(10, 20, 30, 40));

            note.WriteTextAnnotation(writer);
            string pdf = Encoding.GetEncoding(1252).GetString(stream.ToArray());

            Assert.Contains("/Contents (Check this)", pdf);
            // The default colour is yellow.
            Assert.Contains("/C [1 1 0]", pdf);
            // Only the prefix up to the seconds is matched, so anything written after them in the
            // date string is not checked.
            Assert.Contains("/M (D:" + note.ModifiedDate.ToString("yyyyMMddHHmmss"), pdf);
        }
    }
}
