/*
 * ToString HTML-encodes <, &, double quotes and the zero-width space, the last as a hexadecimal
 * character reference, while Text keeps the raw string.
 */
using C1.WPF.RichTextBox.Documents;
using Xunit;

namespace C1.WPF.RichTextBox.Documents.Tests
{
    public class C1HtmlTextTests
    {
        [Fact]
        public void ToStringEncodesTextAndZeroWidthSpace()
        {
            var text = new C1HtmlText("a<b & \"c\" d\u200Be");

            Assert.Equal("a&lt;b &amp; &quot;c&quot; d&#x200b;e", text.ToString());
            Assert.Equal("a<b & \"c\" d\u200Be", text.Text);
        }
    }
}
