/*
 * Exercises report-file helpers on small in-memory inputs. The helpers list report names in a
 * definition document, load and filter XML data, pick fonts by style, mark the Unicode blocks a
 * font covers, and find or replace identifiers in expression text.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using C1.WPF.Document.Util;
using C1.WPF.FlexReport;
using Xunit;
using UnicodeBlock = GrapeCity.Documents.Text.UnicodeBlock;

namespace C1_039.Tests
{
    public class ReportFileTests
    {
        [Fact]
        public void GetReportListNamesTheReportsOfADefinitionFile()
        {
            XDocument doc = XDocument.Parse(
                "<Reports>" +
                "<Report version=\"2.6\"><Name>Sales</Name><Fields/></Report>" +
                "<Report><Name>Customers</Name></Report>" +
                "<Report><Fields/></Report>" +
                "</Reports>");
            // The third report has no Name element, so only two names are listed, in document
            // order.
            Assert.Equal(new[] { "Sales", "Customers" }, C1FlexReport.GetReportList(doc));
        }

        [Fact]
        public void ReadXmlDataSetLoadsTablesAndIgnoresTheDocumentType()
        {
            // The document type declares an entity, yet loading still succeeds and each repeated
            // Item element becomes a row of an Item table.
            string xml = "<?xml version=\"1.0\"?><!DOCTYPE Data [<!ENTITY x \"y\">]>" +
                "<Data><Item><Name>A</Name><Qty>1</Qty></Item><Item><Name>B</Name><Qty>2</Qty></Item></Data>";
            DataSet ds = DbUtils.ReadXmlDataSet(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            DataTable items = ds.Tables["Item"];
            Assert.Equal(2, items.Rows.Count);
            Assert.Equal("B", items.Rows[1]["Name"]);
        }

        [Fact]
        public void PrepareXmlDropsAnXhtmlElementAndKeepsItsNextSibling()
        {
            // The Note element in the xhtml namespace is dropped together with its child, while
            // the Qty after it in the same Item stays.
            string xml = "<Data><Item><Note xmlns=\"xhtml\"><b>x</b></Note><Qty>1</Qty></Item><Item><Qty>2</Qty></Item></Data>";
            using (Stream filtered = DbUtils.PrepareXml(new MemoryStream(Encoding.UTF8.GetBytes(xml))))
            {
                XDocument doc = XDocument.Load(filtered);
                Assert.Equal(new[] { "1", "2" }, doc.Descendants("Qty").Select(q => q.Value));
                Assert.Empty(doc.Descendants("Note"));
            }
        }

        [Fact]
        public void FindFontPrefersTheFontOfTheRequestedStyle()
        {
            FontDataCollection fonts = new FontDataCollection(null);
            Font regular = new Font("Arial", 10);
            Font bold = new Font("Arial", 10, FontStyle.Bold);
            fonts.Add(new FontData(new FontHolder(null, regular)));
            fonts.Add(new FontData(new FontHolder(null, bold)));
            // Both regular and bold Arial are in the collection, and asking for neither bold nor
            // italic returns the regular one.
            Assert.False(fonts.FindFont("Arial", false, false).EffectiveFont.Bold);
            // No 12-point font was added, yet the regular 10-point Arial is still matched.
            Assert.False(fonts.FindFont(new Font("Arial", 12)).EffectiveFont.Bold);
        }

        [Fact]
        public void FontMarkedAfterAResetStillCoversLatinText()
        {
            FontData font = new FontData();
            font.ResetForExport();
            // The text holds two Latin letters and one Cyrillic letter, so both blocks end up
            // marked.
            font.MarkUnicodeBlocks("Ab\u0416");
            Assert.Contains(UnicodeBlock.BasicLatin, font.UnicodeBlocks);
            Assert.Contains(UnicodeBlock.Cyrillic, font.UnicodeBlocks);
        }

        [Fact]
        public void StringParserFindsWholeIdentifiersOutsideQuotes()
        {
            // Brackets around a name still count as the whole identifier, while Quantity contains
            // Qty only inside a longer word and quoted text is skipped.
            Assert.True(StringParser.ContainsIdent("[Qty] * Price", "Qty"));
            Assert.False(StringParser.ContainsIdent("Quantity * Price", "Qty"));
            Assert.False(StringParser.ContainsIdent("\"Qty\" & Price", "Qty"));
            // Bracketed and bare names are both replaced by the new text as given; longer names are kept.
            Assert.Equal("[Amount] * Qty2 + [Amount]", StringParser.ReplaceIdent("[Qty] * Qty2 + qty", "Qty", "[Amount]", StringParser.Params.DefaultIgnoreCase));
        }
    }
}
