/*
 * Builds small RPL streams with RplStreamBuilder, reads them back through RplReader and checks the
 * page objects that come out. A position is captured just before an element's opening bytes are
 * written, and the element's Measurements and End records later write that offset back, so each
 * position has to be taken before its record. ReadPage is called once per page and returns null
 * after the last one. The constructor checks the signature, while an unsupported version or an
 * unknown record fails only inside ReadPage.
 */
using System.Linq;
using C1.WPF.Ssrs.RplReader;
using C1.WPF.Ssrs.RplReader.Recs;
using Xunit;

namespace C1WPFSsrs.Tests
{
    public class RplReaderTests
    {
        /// <summary>
        /// This is one child box at the origin, 100 wide and 20 high, used for every container
        /// whose child measurements are not asserted.
        /// </summary>
        private static readonly float[] Box = { 0, 0, 100, 20 };

        /// <summary>
        /// Pages of version 10.6: a section, its body area and body with two text boxes, the
        /// second toggling the first; the second page's text box takes its shared properties from
        /// the first page by offset.
        /// </summary>
        [Fact]
        public void ReadPage_ReadsSectionsItemsTogglesAndSharedProperties()
        {
            var b = new RplStreamBuilder("RPLIF", 10, 6);
            b.Bytes(19);
            // End and Measurements refer back to this offset, so it must be read before the
            // opening bytes below.
            long page = b.Position;
            // The 297 written here comes back as the page height checked by the first assertion.
            b.Bytes(3).Float(0x10, 297f).Float(0x11, 210f).Bytes(0xFF);
            long section = b.Position;
            b.Bytes(21);
            long bodyArea = b.Position;
            b.Bytes(20);
            long body = b.Position;
            b.Bytes(6, 15, 0).String(1, "Body").Bytes(0xFF, 0xFF);
            long toggle = b.Position;
            b.Bytes(7);
            // The first text box's properties start here, and the text box on the second page
            // refers back to this offset instead of repeating its name.
            long sharedProps = b.Position;
            b.Bytes(15, 0).String(2, "Tgl").Bytes(0xFF, 1).String(27, "Hello").Bytes(0xFF, 0xFF).End(toggle);
            long detail = b.Position;
            // This box carries a string naming Tgl, and with that link the first box reports
            // IsToggle while this one does not.
            b.Bytes(7, 15, 0).String(2, "Detail").String(8, "Tgl").Bytes(0xFF, 0xFF).End(detail);
            // There are two boxes, one per text box in stream order, and the second box's height
            // of 10 is what items[1].Measurement.Height returns.
            b.Measurements(body, Box, new float[] { 0, 20, 50, 10 }).End(body);
            b.Measurements(bodyArea, Box).End(bodyArea);
            b.Measurements(section, Box).End(section);
            b.Measurements(page, Box).End(page);

            b.Bytes(19);
            page = b.Position;
            // No record separates the second page from its section, so both take the same offset,
            // and their Measurements and End records point at one position.
            section = b.Position;
            b.Bytes(21);
            bodyArea = b.Position;
            b.Bytes(20);
            body = b.Position;
            b.Bytes(6);
            long again = b.Position;
            // The box writes a long offset to the first page's properties and then only its own
            // value, so its name Tgl comes from the first page and World comes from here.
            b.Bytes(7, 15, 2).Long(sharedProps).Bytes(1).String(27, "World").Bytes(0xFF, 0xFF).End(again);
            b.Measurements(body, Box).End(body);
            b.Measurements(bodyArea, Box).End(bodyArea);
            b.Measurements(section, Box).End(section);
            b.Bytes(0xFF).Measurements(page, Box).End(page);
            b.Bytes(18);

            var reader = new RplReader(b.ToStream(), null);
            var first = Assert.IsType<PageContent_10_6>(reader.ReadPage());
            Assert.Equal(297f, first.PageLayoutStart.GetValue(PageLayout.c_PageHeight, 0f));
            var items = BodyOf(first).GetChildren(RplRec.c_RichTextBox).ToList();
            Assert.Equal(2, items.Count);
            Assert.Equal(10f, items[1].Measurement.Height);
            var tgl = (RichTextBox)items[0].Child;
            Assert.Equal("Tgl", tgl.Properties.Name);
            Assert.Equal("Hello", tgl.Properties.GetValue<string>(RichTextBoxProperties.c_Value, null));
            Assert.True(tgl.IsToggle);
            Assert.False(((RichTextBox)items[1].Child).IsToggle);

            var second = Assert.IsType<PageContent_10_6>(reader.ReadPage());
            var shared = (RichTextBox)BodyOf(second).GetChildren(RplRec.c_RichTextBox).Single().Child;
            Assert.Equal("Tgl", shared.Properties.Name);
            Assert.Equal("World", shared.Properties.GetValue<string>(RichTextBoxProperties.c_Value, null));
            // The reader's name table keeps the first page's instance for Tgl, and the second
            // page's box, read through the shared properties, does not replace it.
            Assert.Same(tgl, reader.ReportItems["Tgl"]);

            // Reading past the last page gives null, and a further call gives null again.
            Assert.Null(reader.ReadPage());
            Assert.Null(reader.ReadPage());
        }

        /// <summary>
        /// Walks the page's only section down to its body area and then its body, and Single throws
        /// if the page does not have exactly one section.
        /// </summary>
        private static BodyElement BodyOf(PageContent_10_6 page)
        {
            var area = (BodyAreaElement)page.Sections.Single().Children.FindByRecType(Section.c_BodyAreaElement);
            return (BodyElement)area.Children.FindByRecType(BodyAreaElement.c_BodyElement);
        }

        /// <summary>
        /// Version 10.3 pages are read through the page-content table: page properties and the
        /// body area in stream order.
        /// </summary>
        [Fact]
        public void ReadPage_ReadsVersion10_3Page()
        {
            var b = new RplStreamBuilder("RPLIF", 10, 3);
            b.Bytes(19);
            long page = b.Position;
            // The 215.9 is read back as the page width of the page properties.
            b.Bytes(1, 3).Float(16, 279.4f).Float(17, 215.9f).Bytes(0xFF, 0xFF);
            long bodyArea = b.Position;
            b.Bytes(20);
            long body = b.Position;
            // The End records close the innermost element first: the body, then the body area,
            // then the page.
            b.Bytes(6).End(body).End(bodyArea).End(page).Bytes(18);

            var reader = new RplReader(b.ToStream(), null);
            var content = Assert.IsType<PageContent_10_3>(reader.ReadPage());
            var props = (PageProperties)((Page)content.Children.FindByRecType(PageContent_10_3.c_Page)).Children.FindByRecType(Page.c_PageProperties);
            Assert.Equal(215.9f, props.GetValue(PageProperties.c_PageWidth, 0f));
            Assert.IsType<BodyAreaElement>(content.Children.FindByRecType(PageContent_10_3.c_BodyAreaElement));
            Assert.Null(reader.ReadPage());
        }

        [Fact]
        public void Reader_RejectsWrongSignatureVersionAndRecord()
        {
            // The signature is checked as soon as the reader is built, and the message names the
            // expected one.
            var wrongSignature = Assert.Throws<RplParsingException>(() => new RplReader(new RplStreamBuilder("RPLXX", 10, 6).ToStream(), null));
            Assert.Contains("RPLIF", wrongSignature.Message);

            // Version 9.0 gets past the constructor and fails on the first ReadPage, with the
            // version shown as 9.0.0.
            var reader = new RplReader(new RplStreamBuilder("RPLIF", 9, 0).Bytes(19).ToStream(), null);
            Assert.Contains("9.0.0", Assert.Throws<RplParsingException>(() => reader.ReadPage()).Message);

            // The nested opening records are accepted up to byte 0x63, which the reader reports in
            // hex.
            var unknown = new RplStreamBuilder("RPLIF", 10, 6).Bytes(19, 21, 20, 6, 0x63);
            reader = new RplReader(unknown.ToStream(), null);
            Assert.Contains("0x63", Assert.Throws<RplParsingException>(() => reader.ReadPage()).Message);
        }

        [Fact]
        public void RplSize_ParsesUnitsAndWritesThemBack()
        {
            RplSize size;
            Assert.True(RplSize.TryParse("2.5in", out size));
            Assert.Equal(RplSizeType.@in, size.Type);
            Assert.Equal("2.5in", size.ToString());
            // A space between the number and the unit is accepted, while a bare number and the px
            // unit are both rejected.
            Assert.True(RplSize.TryParse("10 mm", out size));
            Assert.Equal(RplSizeType.mm, size.Type);
            Assert.False(RplSize.TryParse("12", out size));
            Assert.False(RplSize.TryParse("3px", out size));
        }
    }
}
