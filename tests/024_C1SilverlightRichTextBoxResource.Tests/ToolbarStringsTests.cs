/*
 * Culture is a static setting on the resource class; setting it to the invariant culture makes the
 * properties return their neutral texts, which the test compares with fixed strings.
 */
using System.Globalization;
using C1.Silverlight.RichTextBox.Resources;
using Xunit;

namespace C1.Silverlight.RichTextBox.Resources.Tests
{
    public class ToolbarStringsTests
    {
        [Fact]
        public void PropertiesReadTheirTextsFromTheEmbeddedResources()
        {
            C1_Silverlight_RichTextBox_Toolbar.Culture = CultureInfo.InvariantCulture;

            Assert.Equal("Cell", C1_Silverlight_RichTextBox_Toolbar.Cell_Title);
            Assert.Equal("Rows & Columns", C1_Silverlight_RichTextBox_Toolbar.RowsAndColumns_Title);
            Assert.Equal("Line Number", C1_Silverlight_RichTextBox_Toolbar.LineNumber);
        }
    }
}
