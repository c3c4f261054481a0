using System.Data;
using System.IO;
using System.Text;
using System.Xml.Linq;
using C1.WPF.FlexReport;
using Xunit;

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
            Assert.Equal(new[] { "Sales", "Customers" }, C1FlexReport.GetReportList(doc));
        }

        [Fact]
        public void ReadXmlDataSetLoadsTablesAndIgnoresTheDocumentType()
        {
            string xml = "<?xml version=\"1.0\"?><!DOCTYPE Data [<!ENTITY x \"y\">]>" +
                "<Data><Item><Name>A</Name><Qty>1</Qty></Item><Item><Name>B</Name><Qty>2</Qty></Item></Data>";
            DataSet ds = DbUtils.ReadXmlDataSet(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            DataTable items = ds.Tables["Item"];
            Assert.Equal(2, items.Rows.Count);
            Assert.Equal("B", items.Rows[1]["Name"]);
        }

        [Fact]
        public void StringParserFindsWholeIdentifiersOutsideQuotes()
        {
            Assert.True(StringParser.ContainsIdent("[Qty] * Price", "Qty"));
            Assert.False(StringParser.ContainsIdent("Quantity * Price", "Qty"));
            Assert.False(StringParser.ContainsIdent("\"Qty\" & Price", "Qty"));
            // Bracketed and bare names are both replaced by the new text as given; longer names are kept.
            Assert.Equal("[Amount] * Qty2 + [Amount]", StringParser.ReplaceIdent("[Qty] * Qty2 + qty", "Qty", "[Amount]", StringParser.Params.DefaultIgnoreCase));
        }
    }
}
