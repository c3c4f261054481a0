using System.Drawing;
using Xunit;

namespace C1_022.Tests
{
    public class BarcodeTests
    {
        private static bool IsDark(Bitmap bmp, int x, int y)
        {
            return bmp.GetPixel(x, y).GetBrightness() < 0.5f;
        }

        [Fact]
        public void Ean13IsMeasuredAndDrawnModuleByModule()
        {
            TextStyle style = new TextStyle { Symbology = BarcodeSymbology.Ean13, Text = "400638133393" };

            SizeF size;
            Assert.True(style.TryMeasure(out size));
            // 9 quiet + 3 guard + 42 left + 5 centre + 42 right + 3 guard + 9 quiet modules of 3.125.
            Assert.Equal(113 * 3.125f, size.Width, 3);
            Assert.Equal(125f, size.Height, 3);

            using (Bitmap bmp = new Bitmap(120, 50))
            {
                bmp.SetResolution(96, 96);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    Assert.True(style.TryDraw(g, 0, 0));
                }
                // A module is 3.125/300 inch, one pixel at 96 dpi.
                Assert.False(IsDark(bmp, 8, 20));
                // Start guard "nsn".
                Assert.True(IsDark(bmp, 9, 20));
                Assert.False(IsDark(bmp, 10, 20));
                Assert.True(IsDark(bmp, 11, 20));
                // First drawn digit '0' with odd parity: "sssnnsn".
                Assert.False(IsDark(bmp, 14, 20));
                Assert.True(IsDark(bmp, 15, 20));
                Assert.True(IsDark(bmp, 16, 20));
                // The computed check digit 1 in the last right-hand slot: "nnssnns".
                Assert.True(IsDark(bmp, 94, 20));
                Assert.False(IsDark(bmp, 96, 20));
                Assert.True(IsDark(bmp, 99, 20));
                Assert.False(IsDark(bmp, 100, 20));
            }
        }

        [Theory]
        [InlineData("40063813339X")]
        [InlineData("4006381333931")]
        public void Ean13RejectsTextThatIsNotTwelveDigits(string text)
        {
            TextStyle style = new TextStyle { Symbology = BarcodeSymbology.Ean13, Text = text };

            SizeF size;
            Assert.False(style.TryMeasure(out size));
            Assert.Equal(BarcodeErrorCode.InvalidChar, style.ErrorCode);
        }

        [Fact]
        public void ChangingTheSymbologyReplacesTheRendererAndStyle()
        {
            TextStyle style = new TextStyle { Text = "123" };
            Assert.Equal(BarcodeSymbology.Composite, style.Symbology);

            style.Symbology = BarcodeSymbology.Standard2Of5;

            Assert.IsType<Standard2Of5Settings>(style.Style);
            SizeF size;
            Assert.True(style.TryMeasure(out size));
            // Leading bar (2 widths), 4 digits ("123" and check digit 4) of 5 bars of 2 widths, end bar.
            Assert.Equal((2 + 4 * 5 * 2 + 1) * 6.25f, size.Width, 3);
        }

        [Fact]
        public void Gs1SeparatedTextWithAFieldOfFullLengthIsMeasured()
        {
            // FNC1, AI 01 with its 14 digits (16 characters in all), FNC1, AI 10 with a batch.
            TextStyle style = new TextStyle { Symbology = BarcodeSymbology.Gs1128, Text = "\u00CA0112345678901234\u00CA10ABC" };

            SizeF size;
            Assert.True(style.TryMeasure(out size));
        }
    }
}
