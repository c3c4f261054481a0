/*
 * Checks that FlexViewerZoomTypeConverter turns percent text into a zoom ratio, such as 150% into
 * 1.5, and gives 1.0 for text it does not accept.
 */
using C1.WPF.FlexViewer;
using Xunit;

namespace C1.WPF.FlexViewer.Tests
{
    public class FlexViewerZoomTypeConverterTests
    {
        [Fact]
        public void ConvertFromPercentTextGivesZoomRatio()
        {
            var converter = new FlexViewerZoomTypeConverter();

            Assert.Equal(1.5, converter.ConvertFrom(null, null, "150%"));
        }

        /// <summary>
        /// Surrounding spaces and a missing % are accepted. A decimal point, a doubled % or null
        /// give the default of 1.0.
        /// </summary>
        [Theory]
        [InlineData(" 75% ", 0.75)]
        [InlineData("200", 2.0)]
        [InlineData("12.5%", 1.0)]
        [InlineData("150%%", 1.0)]
        [InlineData(null, 1.0)]
        public void ConvertFromAcceptsDigitsWithOneTrailingPercentOnly(string text, double expected)
        {
            var converter = new FlexViewerZoomTypeConverter();

            Assert.Equal(expected, converter.ConvertFrom(null, null, text));
        }
    }
}
