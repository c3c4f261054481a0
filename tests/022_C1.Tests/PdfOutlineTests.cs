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
            PdfPage page = new PdfPage(writer) { ObjectNumber = 40 };
            writer.Pages.Add(page);
            writer.Outline.AddUnique(new Bookmark("Chapter", 0, page, 700, true));
            writer.Outline.AddUnique(new Bookmark("Section", 1, page, 648, true));
            // Same page, title, level and top/4: a duplicate that is left out.
            writer.Outline.AddUnique(new Bookmark("Section", 1, page, 649, true));

            writer.Outline.WriteOutline();
            string pdf = Encoding.GetEncoding(1252).GetString(stream.ToArray());

            Assert.Equal(2, writer.Outline.Count);
            Assert.Contains("1 0 obj", pdf);
            Assert.Contains("/Count 2", pdf);
            // The root's first and last top-level bookmark is the chapter (object 2).
            string root = pdf.Substring(0, pdf.IndexOf("/Title (Chapter)"));
            Assert.Contains("/First 2 0 R", root);
            Assert.Contains("/Last 2 0 R", root);
            Assert.Contains("/Title (Chapter)", pdf);
            Assert.Contains("/Dest [ 40 0 R /XYZ null 700 null ]", pdf);
            // The section's parent is the chapter (object 2), whose first child it is (object 3).
            int section = pdf.IndexOf("/Title (Section)");
            Assert.Contains("/Parent 2 0 R", pdf.Substring(section));
            Assert.Contains("/First 3 0 R", pdf.Substring(0, section));
        }
    }
}
